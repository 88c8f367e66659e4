/*
 * Renders the merchant registration result page, picking one success message from the registration
 * flags on the model, with earlier checks taking precedence.
 */
using Portal.Areas.MerchantManagement.ViewModels;
using Portal.Base;
using System.Web.Mvc;

namespace Portal.Areas.MerchantManagement.Controllers
{
    public partial class MerchantsController : BaseController
    {
        public ActionResult RegistrationInfo(WalletRegisterViewModel model)
        {
            // Order matters: if WalletRegistered and VPOSTerminalRegistered are both true, only
            // the wallet message shows.
            if (model.WebTerminalRegistered && model.VPOSTerminalRegistered)
            {
                ViewBag.Success = "Web Terminal and VPOS Terminal has been created for this Merchant";
            }
            else if (model.WebTerminalRegistered)
            {
                ViewBag.Success = "Web Terminal has been created for this Merchant";
            }
            else if (model.WalletRegistered)
            {
                ViewBag.Success = "Merchant has been registered at Meeza Digital";
            }
            else if (model.VPOSTerminalRegistered)
            {
                ViewBag.Success = "VPOS Terminal has been created for this Merchant";
            }
            // If no flag is set, ViewBag.Success stays unset and the view gets no message.
            return View(model);
        }
    }
}
