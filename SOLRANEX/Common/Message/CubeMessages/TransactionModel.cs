using System.Runtime.Serialization;

namespace Common.Message.CubeMessages
{
    /// <summary>
    /// A transaction record of a POS batch upload.
    /// </summary>
    [DataContract(Name = "Transaction")]
    public class TransactionModel
    {
    }
}
