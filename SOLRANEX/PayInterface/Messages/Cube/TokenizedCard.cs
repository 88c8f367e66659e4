using System.Runtime.Serialization;

namespace PayInterface.Messages.Cube
{
    /// <summary>A saved card of a customer as the pay page lists it.</summary>
    [DataContract]
    public class TokenizedCard
    {
        [DataMember]
        public long CardId { get; set; }

        [DataMember]
        public string DisplayName { get; set; }
    }
}
