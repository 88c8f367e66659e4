/*
 * Names the route to fetch by an int Id, whereas the delete request uses a long.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.TransactionRouteMessages
{
    [DataContract]
    public class FetchTransactionRouteReq : TransformRequestBase
    {
        [DataMember]
        public int Id { get; set; }
    }
}
