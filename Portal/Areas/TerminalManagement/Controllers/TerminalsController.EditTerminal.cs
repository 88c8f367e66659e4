/*
 * EditTerminal (GET) loads a terminal by its node id and throws DataNotFoundException when the
 * terminal or its merchant list is missing. It checks the user's data authority on the terminal's
 * bank, copies the response into an EditTerminalViewModel and fills the lookups before rendering.
 */
using System.Linq;
using System.Web.Mvc;
using Common.Constants;
using Common.Exceptions;
using Portal.Areas.TerminalManagement.ViewModels;
using Portal.Base;

namespace Portal.Areas.TerminalManagement.Controllers
{
    /// <summary>The edit page of a deployed terminal, which EditTerminal(EditTerminalViewModel) saves.</summary>
    public partial class TerminalsController : BaseController
    {
        [AuthorizeRoles(new[] { "BankMerchantsAdministrator", "AggregatorMerchantAdmin", "AggregatorAccountAdmin", "BankAdmin", "Admin" })]
        public ActionResult EditTerminal(int nodeId)
        {
            var response = FetchTerminalData(nodeId);
            // All three must be present; a terminal with no merchant list is treated as not found.
            if (response == null || response.Terminal == null || response.TerminalMerchants == null)
            {
                throw new DataNotFoundException();
            }
            // Only the bank is checked here, not the merchant or node; on failure this throws
            // DataAuthException.
            CheckDataAuth(response.BankId);

            // PrimaryMerchantRefId is the first IsPrimary merchant, or the default when there is
            // none; a null type id is named as TerminalTypes value 0.
            var model = new EditTerminalViewModel
            {
                Terminal = response.Terminal,
                TerminalMerchants = response.TerminalMerchants,
                PrimaryMerchantRefId = response.TerminalMerchants.Where(m => m.IsPrimary).Select(m => m.MerchantRefId).FirstOrDefault(),
                BankName = response.BankName,
                TerminalTypeName = ((TerminalTypes)response.Terminal.TerminalTypeId.GetValueOrDefault()).ToString(),
                TerminalSerial = response.TerminalSerial,
                TerminalTemplateName = response.TerminalTemplateName,
                TerminalEmail = response.TerminalEmail,
                TerminalmVisaAccount = response.TerminalmVisaAccount,
                CanBeDeleted = response.CanBeDeleted,
                MeezaId = response.MeezaId
            };
            FillEditLookups(model, response.BankId);
            return View(model);
        }
    }
}
