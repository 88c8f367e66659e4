/*
 * A named, labelled message format belonging to one message type by its int id.
 */
namespace Common.DbPropertyLayer
{
    public class CommunicationMessageFormat
    {
        public virtual int Id { get; set; }

        public virtual string Name { get; set; }

        public virtual string Label { get; set; }

        public virtual int MessageTypeId { get; set; }
    }
}
