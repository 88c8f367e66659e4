/*
 * A BulkOrderFile with an added TotalCount field.
 */
namespace Common.DbPropertyLayer
{
    public class BulkOrdersUploadFileSearch : BulkOrderFile
    {
        public virtual int TotalCount { get; set; }
    }
}
