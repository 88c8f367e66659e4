/*
 * Answers an installment BIN deletion and adds nothing to its base response.
 */
using Framework.Definitions.Transform;
using System.Runtime.Serialization;

namespace Common.Message.InstallmentBinMessages
{
    [DataContract]
    public class DeleteInstallmentBinRes : TransformResponseBase
    {
    }
}
