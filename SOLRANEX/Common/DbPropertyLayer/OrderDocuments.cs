/*
 * Describes one document file of an order: its name, path and description.
 */
namespace Common.DbPropertyLayer
{
    public class OrderDocuments
    {
        public virtual long OrderId { get; set; }

        public virtual string DocumentFileName { get; set; }

        public virtual string DocumentFilePath { get; set; }

        public virtual string FileDescription { get; set; }
    }
}
