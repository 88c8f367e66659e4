/*
 * Model with no members, used for the bulk R2P upload view.
 */
namespace Portal.Areas.MerchantManagement.ViewModels
{
    public class BulkR2PUploadViewModel
    {
    }
}
