using System.Runtime.Serialization;
using Framework.Definitions.Cube;

namespace Common.Message.CubeMessages.InvoiceCloudMessages
{
    /// <summary>
    /// Asks for the first invoice due to the biller the POS's merchant is.
    /// </summary>
    [DataContract]
    public class GetLastInvoiceReq : CubeRequestBase
    {
    }
}
