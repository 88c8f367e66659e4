using System.Runtime.Serialization;
using Framework.Definitions.Cube;

namespace Common.Message.CubeMessages.InvoiceCloudMessages
{
    /// <summary>
    /// Asks for the invoice balance of the POS's merchant.
    /// </summary>
    [DataContract]
    public class GetMerchantInvoiceBalanceReq : CubeRequestBase
    {
    }
}
