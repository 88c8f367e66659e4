/*
 * A model with no properties at all.
 */
namespace Portal.ViewModels
{
    public class BulkDisputeUploadViewModel
    {
    }
}
