/*
 * Sends one InstallmentBin entity to be saved, and SaveInstallmentBinRes answers it with a long
 * Id.
 */
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;
using System.Runtime.Serialization;

namespace Common.Message.InstallmentBinMessages
{
    [DataContract]
    public class SaveInstallmentBinReq : TransformRequestBase
    {
        [DataMember]
        public InstallmentBin InstallmentBin { get; set; }
    }
}
