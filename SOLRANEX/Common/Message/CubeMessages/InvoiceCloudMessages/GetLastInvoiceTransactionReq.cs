using System.Runtime.Serialization;
using Framework.Definitions.Cube;

namespace Common.Message.CubeMessages.InvoiceCloudMessages
{
    /// <summary>
    /// Asks for the last invoice payment made on the terminal.
    /// </summary>
    [DataContract]
    public class GetLastInvoiceTransactionReq : CubeRequestBase
    {
    }
}
