/*
 * Carries only IsValid, the result of the check, beside the ResponseBase members.
 */
using Framework.Definitions;

namespace Common.Message.Framework.core
{
    /// <summary>
    /// Answer of CheckActivityMerchantAndTerminal.
    /// </summary>
    public class CheckActivityMerchantAndTerminalRes : ResponseBase
    {
        public bool IsValid { get; set; }
    }
}
