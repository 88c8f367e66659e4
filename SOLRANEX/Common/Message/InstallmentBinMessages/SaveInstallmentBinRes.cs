/*
 * Answers SaveInstallmentBinReq with the long Id of the saved installment BIN.
 */
using Framework.Definitions.Transform;
using System.Runtime.Serialization;

namespace Common.Message.InstallmentBinMessages
{
    [DataContract]
    public class SaveInstallmentBinRes : TransformResponseBase
    {
        [DataMember]
        public long Id { get; set; }
    }
}
