/*
 * An empty data contract that carries no members.
 */
using System.Runtime.Serialization;

namespace PayInterface.Messages
{
    [DataContract]
    public class CheckStatusRes
    {
    }
}
