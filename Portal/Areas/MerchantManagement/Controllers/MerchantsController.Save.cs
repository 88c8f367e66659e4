/*
 * The POST EditRecord reads the Merchant.* fields by hand and encrypts the gateway accounts. It
 * fills any MDR data left null from defaults and, when a ref id is posted, loads the stored
 * merchant after a data-authority check. It copies the form onto that merchant and validates the
 * limits, MDR and files. When valid, it builds a SaveMerchantReq and sends it through
 * SecureExecute. Success redirects to Index; any other outcome shows _Update again. Documents are
 * written to disk while the request is built, before DoSaveMerchant runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Common.DbPropertyLayer;
using Common.Message.MerchantMessages;
using CommunicationHelper;
using Framework.Definitions;
using Portal.Areas.MerchantManagement.ViewModels;
using Portal.Base;
using SOLRANEX.Security;

namespace Portal.Areas.MerchantManagement.Controllers
{
    /// <summary>
    /// Saving the merchant of the _Update form (EditRecord): its fields over the merchant as stored, its limits,
    /// settlement and MDR (ComposeMDRReg), and the documents uploaded with it (virus-scanned, kept under App_Data).
    /// </summary>
    public partial class MerchantsController
    {
        /// <summary>
        /// Virtual root of the stored documents; SaveMerchantDocument adds one folder per merchant
        /// id and maps the path with Server.MapPath.
        /// </summary>
        private const string MerchantDocumentsFolder = "~/App_Data/MerchantDocuments";

        /// <summary>
        /// IsValidFile compares these case-insensitively, so ".PDF" passes as well.
        /// </summary>
        private static readonly List<string> MerchantDocumentExtensions = new List<string> { ".pdf", ".png", ".jpg", ".jpeg", ".doc", ".docx" };

        [HttpPost]
        [ValidateAntiForgeryToken]
        [AuthorizeRoles(PortalRoles.Admin, PortalRoles.BankAdmin, PortalRoles.BankMerchantsAdministrator, PortalRoles.AccountingAdmin,
            PortalRoles.AggregatorMerchantAdmin, PortalRoles.AggregatorAccountAdmin)]
        public ActionResult EditRecord([Bind(Exclude = "Merchant")] MerchantViewModel model, IEnumerable<HttpPostedFileBase> documents)
        {
            // Runs before the ModelState checks, so any conversion errors it records make
            // ModelState.IsValid false.
            var form = PostedMerchant();
            // The accounts are encrypted in place before validation, so a re-shown _Update form
            // receives the encrypted values.
            EncryptGatewayAccounts(model);
            // Both objects are made to exist so the checks and the save below can set their ids
            // without null tests.
            model.MerchantLimits = model.MerchantLimits ?? new TransactionLimit();
            model.MerchantSettlementAccount = model.MerchantSettlementAccount ?? new MerchantSettlement();
            // A fresh model filled by GetValueMDR supplies the default for each MDRData property
            // that the post left null.
            var defaults = new MerchantViewModel();
            GetValueMDR(defaults);
            // Reflection covers every property of type MDRData, so an added MDR property gets its
            // default without changing this loop.
            foreach (var property in typeof(MerchantViewModel).GetProperties().Where(p => p.PropertyType == typeof(MDRData)))
            {
                if (property.GetValue(model) == null)
                    property.SetValue(model, property.GetValue(defaults));
            }

            Merchant merchant;
            FetchMerchantRes stored = null;
            // A positive ref id means an edit: the form fields are written over the stored
            // merchant, and fields the form does not carry are kept.
            if (form.MerchantRefId > 0)
            {
                stored = SecureExecute(MerchantManagementHelper.Instance.GetMerchant, new FetchMerchantReq { MerchantRefId = form.MerchantRefId });
                // An unknown merchant, or a failed call that SecureExecute turned into null, goes
                // back to the list.
                if (stored == null || stored.Merchant == null)
                    return RedirectToAction("Index");
                // Throws DataAuthException, which is not caught here.
                CheckDataAuth(stored.Merchant.BankId, stored.Merchant.MerchantRefId);
                merchant = stored.Merchant;
            }
            else
            {
                // For a new merchant MerchantRefId stays at its default, so
                // settlement.MerchantRefId becomes null below.
                merchant = new Merchant { CreationDate = DateTime.Now };
            }
            // The posted BankId is used only when the user's profile has no BankId.
            merchant.BankId = CurrentUser.Profile.BankId ?? form.BankId;
            merchant.MerchantId = form.MerchantId;
            merchant.MerchantName = form.MerchantName;
            merchant.MerchantNameAr = form.MerchantNameAr;
            merchant.AcquirerId = form.AcquirerId;
            merchant.CategoryCodeId = form.CategoryCodeId;
            // A template id of 0 or below keeps the current one: for example, 0 on an edit leaves
            // the stored template in place.
            merchant.BankMDRTemplateId = form.BankMDRTemplateId > 0 ? form.BankMDRTemplateId : merchant.BankMDRTemplateId;
            merchant.ContactPersonName = form.ContactPersonName;
            merchant.ContactPersonPhone = form.ContactPersonPhone;
            merchant.ContactPersonNationalId = form.ContactPersonNationalId;
            merchant.CommercialRegNo = form.CommercialRegNo;
            merchant.Address1 = form.Address1;
            merchant.IsTahweel = form.IsTahweel;
            merchant.IsTerminalsActive = form.IsTerminalsActive;
            merchant.IsDocumentsReceived = form.IsDocumentsReceived;
            // CanRefund is taken from the view model, not from the Merchant.* fields.
            merchant.CanRefund = model.MerChantUserCanRefund;
            // Set after the copy, so the validators and a re-shown view see the merged merchant.
            model.Merchant = merchant;

            if (!IsValidTransactionLimits(model))
                ModelState.AddModelError("MerchantLimits.MinTxnAmount", "The minimum transaction amount must not exceed the maximum transaction limit.");
            // The MDR range is checked only when no value is negative, so the page shows at most
            // one MDR error.
            if (!CheckeMDRValues(model))
                ModelState.AddModelError(string.Empty, "MDR values must not be negative.");
            else if (!IsValidMDR(model))
                ModelState.AddModelError(string.Empty, "The maximum MDR must not be below the minimum MDR.");
            // Null or empty inputs are dropped, so a post with no chosen document skips the file
            // check.
            var files = (documents ?? Enumerable.Empty<HttpPostedFileBase>()).Where(f => f != null && f.ContentLength > 0).ToList();
            // Each file may be at most 5 MB and is virus-scanned; errorMessageDescription holds
            // the reason IsValidFile gives.
            if (files.Any() && !IsValidFile(files, 5, MerchantDocumentExtensions, true))
                ModelState.AddModelError("documents", errorMessageDescription);

            if (ModelState.IsValid)
            {
                var limits = model.MerchantLimits;
                // The limits and settlement rows are tied to the merchant's existing rows by id,
                // or 0 when the merchant has none.
                limits.Id = merchant.TransactionLimitId ?? 0;
                var settlement = model.MerchantSettlementAccount;
                settlement.Id = merchant.SettlementId ?? 0;
                // Null when the ref id is not positive, which is the case for a new merchant.
                settlement.MerchantRefId = merchant.MerchantRefId > 0 ? merchant.MerchantRefId : (long?)null;
                // The number is trimmed and RC4-encrypted only after validation; a blank number
                // becomes null.
                settlement.SettBankAccNumber = string.IsNullOrWhiteSpace(settlement.SettBankAccNumber) ? null : RC4DataEncryption.EncryptData(settlement.SettBankAccNumber.Trim());
                // Building the document list writes every accepted file to disk before the save
                // call.
                var saveRequest = new SaveMerchantReq
                {
                    Merchant = merchant,
                    MerchantTransactionLimit = limits,
                    MerchantSettlementData = settlement,
                    MerchantDocuments = files.Select(f => SaveMerchantDocument(merchant.MerchantId, f)).ToList()
                };
                ComposeMDRReg(model, saveRequest);
                // the accounts of the bank's MPGS and CyberSource hosts; a host's row left empty adds no account
                saveRequest.MerchantMPGSAccount = (model.MPGSAccount ?? new List<MPGSAccountVM>()).Where(a => a.Id > 0 || !string.IsNullOrEmpty(a.UserName)).ToList();
                saveRequest.MerchantCyberSourceAccount = (model.CyberSourceAccount ?? new List<CyberSourceAccountVM>()).Where(a => a.Id > 0 || !string.IsNullOrEmpty(a.MerchantId)).ToList();
                // A null response or a result other than success falls through and shows the form
                // again with the errors SecureExecute added.
                var response = SecureExecute(MerchantManagementHelper.Instance.DoSaveMerchant, saveRequest);
                if (response != null && response.Success == SuccessEnum.Success)
                {
                    // TempData keeps the message across the redirect.
                    TempData["Success"] = string.Format("The merchant {0} was saved.", merchant.MerchantName);
                    return RedirectToAction("Index");
                }
            }

            // Shows the documents already stored again; a new merchant gets an empty list.
            model.MerchantDocuments = stored == null ? new List<MerchantDocuments>() : stored.MerchantDocuments;
            model.WalletAccount = model.WalletAccount ?? new WalletAccount();
            FillLookUps(model);
            return View("_Update", model);
        }

        /// <summary>
        /// The merchant fields of the form ("Merchant.*"), read by hand: the model binder refuses Merchant, whose
        /// IsMoMoPay and IsMomoPay differ only by case.
        /// </summary>
        private Merchant PostedMerchant()
        {
            var merchant = new Merchant();
            // Only writable properties with a posted key are set; the rest keep the defaults of a
            // new Merchant, such as 0 for a missing MerchantRefId.
            foreach (var property in typeof(Merchant).GetProperties().Where(p => p.CanWrite && Request.Form.GetValues("Merchant." + p.Name) != null))
            {
                // Only the first value is used, e.g. "true" from the "true,false" that a checkbox
                // posts together with its hidden field.
                var value = Request.Form.GetValues("Merchant." + property.Name)[0];
                // A Nullable<T> is converted as T, so "12" for a long? becomes 12.
                var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                try
                {
                    // The invariant culture makes "1.5" parse the same whatever the server's
                    // culture; a blank value is set as null.
                    property.SetValue(merchant, string.IsNullOrWhiteSpace(value) ? null : Convert.ChangeType(value.Trim(), type, CultureInfo.InvariantCulture));
                }
                catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
                {
                    // A bad value becomes a model error on that field instead of an exception;
                    // other exception types still propagate.
                    ModelState.AddModelError("Merchant." + property.Name, string.Format("The value '{0}' is not valid for {1}.", value, property.Name));
                }
            }
            return merchant;
        }

        /// <summary>
        /// The MPGS and CyberSource accounts of the form, RC4-encrypted as the Cube reads them (ExecuteTranscationBase,
        /// ExecuteTransaction's CyberSource configuration); EditRecord's GET decrypts them for the form.
        /// </summary>
        private static void EncryptGatewayAccounts(MerchantViewModel model)
        {
            // A blank value becomes null; other values are trimmed before they are encrypted.
            Func<string, string> encrypt = value => string.IsNullOrWhiteSpace(value) ? null : RC4DataEncryption.EncryptData(value.Trim());
            // A null list is skipped; each account is changed in place.
            foreach (var account in model.MPGSAccount ?? new List<MPGSAccountVM>())
            {
                account.MerchantName = encrypt(account.MerchantName);
                account.UserName = encrypt(account.UserName);
                account.Password = encrypt(account.Password);
                account.URL = encrypt(account.URL);
            }
            foreach (var account in model.CyberSourceAccount ?? new List<CyberSourceAccountVM>())
            {
                account.MerchantId = encrypt(account.MerchantId);
                account.KeyId = encrypt(account.KeyId);
                account.SecretKey = encrypt(account.SecretKey);
            }
        }

        /// <summary>Writes an uploaded document under the merchant's folder (App_Data/MerchantDocuments/{merchant id}/).</summary>
        private MerchantDocuments SaveMerchantDocument(decimal merchantId, HttpPostedFileBase file)
        {
            // Keeps only the name, dropping any client path: C:\docs\a.pdf becomes a.pdf.
            var fileName = Path.GetFileName(file.FileName);
            // The GUID prefix keeps two uploads with the same name apart; {1:0} prints the decimal
            // id without a fraction, e.g. 123.0 gives
            // ~/App_Data/MerchantDocuments/123/<guid>_a.pdf.
            var virtualPath = string.Format("{0}/{1:0}/{2:N}_{3}", MerchantDocumentsFolder, merchantId, Guid.NewGuid(), fileName);
            // Creates the merchant's folder on its first upload; nothing happens when the folder
            // already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(Server.MapPath(virtualPath)));
            file.SaveAs(Server.MapPath(virtualPath));
            // The virtual path is stored, not the mapped disk path.
            return new MerchantDocuments { FilePath = virtualPath, FileName = fileName, CreationDate = DateTime.Now };
        }
    }
}
