/*
 * Model with no members, used for the bulk refund upload view.
 */
namespace Portal.Areas.MerchantManagement.ViewModels
{
    public class BulkRefundUploadViewModel
    {
    }
}
