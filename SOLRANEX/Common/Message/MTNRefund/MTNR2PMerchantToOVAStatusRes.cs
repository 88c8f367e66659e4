using Framework.Definitions.Transform;

namespace Common.Message.MTNRefund
{
    /// <summary>
    /// Answer of MTNR2PMerchantToOVAStatusService.
    /// </summary>
    public class MTNR2PMerchantToOVAStatusRes : TransformResponseBase
    {
    }
}
