/*
 * Response carrying the wallets as one string in ListWallets, plus QR width and height as plain
 * integers that default to 0.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class GetParentChildWalletRes : TransformResponseBase
    {
        [DataMember]
        public int CodeTagQRHeight { get; set; }

        [DataMember]
        public int CodeTagQRWidth { get; set; }

        [DataMember]
        public string ListWallets { get; set; }
    }
}
