/*
 * Turns merchant form and search data into service requests for merchant discount-rate (MDR)
 * records. A static check rejects a minimum transaction amount above the maximum, but only when
 * both are positive. A second static helper flattens the view model's per-scheme, per-channel MDR
 * groups into the list sent with a save request; a few extra groups are added only in production.
 * The export action maps search filters and the current user's bank and aggregator scope onto an
 * exceptional-merchant request. It then asks the merchant management service for an MDR export and
 * returns the file location as JSON, or a failure flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web.Mvc;

using Portal.Base;
using Common.DbPropertyLayer;
using Common.Message.MerchantMessages;
using Framework.Definitions;
using Telerik.Web.Mvc;
using Common.Message.UserMessages;
using Portal.Areas.MerchantManagement.ViewModels;
using Portal.Models;
using Common.Exceptions;
using CommunicationHelper;
using Common.Constants;

using CTMS.Constants;
using Framework.Definitions.Transform;
using Common.Message.TerminalMessages;

namespace Portal.Areas.MerchantManagement.Controllers
{
    public partial class MerchantsController : BaseController
    {
         /// <summary>
         /// Returns true when the merchant's minimum and maximum transaction limits can coexist. A
         /// non-positive value on either side counts as no limit, so the pair is then accepted
         /// without comparing. A null MerchantLimits throws rather than returning false.
         /// </summary>
         private static bool IsValidTransactionLimits(MerchantViewModel model)
         {
             // The first clause passes whenever either limit is zero or negative; the second
             // passes when min does not exceed max. Example: min 500, max 100 gives false; min
             // 500, max 0 gives true; min 100, max 100 gives true because equal limits are
             // allowed.
             return
                 !(model.MerchantLimits.MinTxnAmount > decimal.Zero && model.MerchantLimits.MaxTxnLimit > decimal.Zero)
                 || !(model.MerchantLimits.MinTxnAmount > model.MerchantLimits.MaxTxnLimit);
         }

        /// <summary>
        /// Builds the MDR rows for a merchant save from sixteen fixed view-model groups: four
        /// card-scheme groups for each of the WebTerminal, POS, MPOS and QR channels. Production
        /// adds four VPOS groups, giving 20 rows there and 16 elsewhere. Every row copies Id, rate,
        /// flat fee, min/max limits and TerminalTypeId from its group. MDRType is hard-coded per
        /// scheme: 1 for Visa_MasterCard, 2 for DomesticCard, 3 for Wallet_Tahweel and 4 for mVisa.
        /// A null group throws a NullReferenceException.
        /// </summary>
        private static void ComposeMDRReg(MerchantViewModel model, SaveMerchantReq saveRequest)
        {
            // A fresh list replaces anything already on the request, so calling this twice does
            // not duplicate rows.
            saveRequest.MerchantMDRListData = new List<MerchantMDR>();
            // WebTerminal channel, schemes in the order 1, 2, 3, 4. A null Merchant.SettlementId
            // is sent as 0 here and in every later row.
            saveRequest.MerchantMDRListData.Add(new MerchantMDR()
            {
                Id = model._MDRVisa_MasterCardWebTerminal.Id,
                MDRType = 1,
                MDRValue = model._MDRVisa_MasterCardWebTerminal.MDRValue,
                MDRFlat = model._MDRVisa_MasterCardWebTerminal.MDRFlat,
                MinMDRLimits = model._MDRVisa_MasterCardWebTerminal.MinMDRLimits,
                MaxMDRLimits = model._MDRVisa_MasterCardWebTerminal.MaxMDRLimits,
                MerchantSettlement_Id = model.Merchant.SettlementId ?? 0,
                TerminalTypeId = model._MDRVisa_MasterCardWebTerminal.TerminalTypeId
            });
            saveRequest.MerchantMDRListData.Add(new MerchantMDR()
            {
                Id = model._MDRDomesticCardWebTerminal.Id,
                MDRType = 2,
                MDRValue = model._MDRDomesticCardWebTerminal.MDRValue,
                MDRFlat = model._MDRDomesticCardWebTerminal.MDRFlat,
                MinMDRLimits = model._MDRDomesticCardWebTerminal.MinMDRLimits,
                MaxMDRLimits = model._MDRDomesticCardWebTerminal.MaxMDRLimits,
                MerchantSettlement_Id = model.Merchant.SettlementId ?? 0,
                TerminalTypeId = model._MDRDomesticCardWebTerminal.TerminalTypeId
            });
            // The wallet scheme uses MDRType 3 in every channel that includes it.
            saveRequest.MerchantMDRListData.Add(new MerchantMDR()
            {
                Id = model._MDRWallet_TahweelWebTerminal.Id,
                MDRType = 3,
                MDRValue = model._MDRWallet_TahweelWebTerminal.MDRValue,
                MDRFlat = model._MDRWallet_TahweelWebTerminal.MDRFlat,
                MinMDRLimits = model._MDRWallet_TahweelWebTerminal.MinMDRLimits,
                MaxMDRLimits = model._MDRWallet_TahweelWebTerminal.MaxMDRLimits,
                MerchantSettlement_Id = model.Merchant.SettlementId ?? 0,
                TerminalTypeId = model._MDRWallet_TahweelWebTerminal.TerminalTypeId
            });
            saveRequest.MerchantMDRListData.Add(new MerchantMDR()
            {
                Id = model._MDRmVisaWebTerminal.Id,
                MDRType = 4,
                MDRValue = model._MDRmVisaWebTerminal.MDRValue,
                MDRFlat = model._MDRmVisaWebTerminal.MDRFlat,
                MinMDRLimits = model._MDRmVisaWebTerminal.MinMDRLimits,
                MaxMDRLimits = model._MDRmVisaWebTerminal.MaxMDRLimits,
                MerchantSettlement_Id = model.Merchant.SettlementId ?? 0,
                TerminalTypeId = model._MDRmVisaWebTerminal.TerminalTypeId
            });
            // POS channel, same scheme order and MDRType values as the WebTerminal block. Rows
            // differ only by their source group, so their TerminalTypeId values tell channels
            // apart.
            saveRequest.MerchantMDRListData.Add(new MerchantMDR()
            {
                Id = model._MDRVisa_MasterCardPOS.Id,
                MDRType = 1,
                MDRValue = model._MDRVisa_MasterCardPOS.MDRValue,
                MDRFlat = model._MDRVisa_MasterCardPOS.MDRFlat,
                MinMDRLimits = model._MDRVisa_MasterCardPOS.MinMDRLimits,
                MaxMDRLimits = model._MDRVisa_MasterCardPOS.MaxMDRLimits,
                MerchantSettlement_Id = model.Merchant.SettlementId ?? 0,
                TerminalTypeId = model._MDRVisa_MasterCardPOS.TerminalTypeId
            });
            saveRequest.MerchantMDRListData.Add(new MerchantMDR()
            {
                Id = model._MDRDomesticCardPOS.Id,
                MDRType = 2,
                MDRValue = model._MDRDomesticCardPOS.MDRValue,
                MDRFlat = model._MDRDomesticCardPOS.MDRFlat,
                MinMDRLimits = model._MDRDomesticCardPOS.MinMDRLimits,
                MaxMDRLimits = model._MDRDomesticCardPOS.MaxMDRLimits,
                MerchantSettlement_Id = model.Merchant.SettlementId ?? 0,
                TerminalTypeId = model._MDRDomesticCardPOS.TerminalTypeId
            });
            saveRequest.MerchantMDRListData.Add(new MerchantMDR()
            {
                Id = model._MDRWallet_TahweelPOS.Id,
                MDRType = 3,
                MDRValue = model._MDRWallet_TahweelPOS.MDRValue,
                MDRFlat = model._MDRWallet_TahweelPOS.MDRFlat,
                MinMDRLimits = model._MDRWallet_TahweelPOS.MinMDRLimits,
                MaxMDRLimits = model._MDRWallet_TahweelPOS.MaxMDRLimits,
                MerchantSettlement_Id = model.Merchant.SettlementId ?? 0,
                TerminalTypeId = model._MDRWallet_TahweelPOS.TerminalTypeId
            });
            saveRequest.MerchantMDRListData.Add(new MerchantMDR()
            {
                Id = model._MDRmVisaPOS.Id,
                MDRType = 4,
                MDRValue = model._MDRmVisaPOS.MDRValue,
                MDRFlat = model._MDRmVisaPOS.MDRFlat,
                MinMDRLimits = model._MDRmVisaPOS.MinMDRLimits,
                MaxMDRLimits = model._MDRmVisaPOS.MaxMDRLimits,
                MerchantSettlement_Id = model.Merchant.SettlementId ?? 0,
                TerminalTypeId = model._MDRmVisaPOS.TerminalTypeId
            });
            // MPOS channel, again types 1 to 4.
            saveRequest.MerchantMDRListData.Add(new MerchantMDR()
            {
                Id = model._MDRVisa_MasterCardMPOS.Id,
                MDRType = 1,
                MDRValue = model._MDRVisa_MasterCardMPOS.MDRValue,
                MDRFlat = model._MDRVisa_MasterCardMPOS.MDRFlat,
                MinMDRLimits = model._MDRVisa_MasterCardMPOS.MinMDRLimits,
                MaxMDRLimits = model._MDRVisa_MasterCardMPOS.MaxMDRLimits,
                MerchantSettlement_Id = model.Merchant.SettlementId ?? 0,
                TerminalTypeId = model._MDRVisa_MasterCardMPOS.TerminalTypeId
            });
            saveRequest.MerchantMDRListData.Add(new MerchantMDR()
            {
                Id = model._MDRDomesticCardMPOS.Id,
                MDRType = 2,
                MDRValue = model._MDRDomesticCardMPOS.MDRValue,
                MDRFlat = model._MDRDomesticCardMPOS.MDRFlat,
                MinMDRLimits = model._MDRDomesticCardMPOS.MinMDRLimits,
                MaxMDRLimits = model._MDRDomesticCardMPOS.MaxMDRLimits,
                MerchantSettlement_Id = model.Merchant.SettlementId ?? 0,
                TerminalTypeId = model._MDRDomesticCardMPOS.TerminalTypeId
            });
            saveRequest.MerchantMDRListData.Add(new MerchantMDR()
            {
                Id = model._MDRWallet_TahweelMPOS.Id,
                MDRType = 3,
                MDRValue = model._MDRWallet_TahweelMPOS.MDRValue,
                MDRFlat = model._MDRWallet_TahweelMPOS.MDRFlat,
                MinMDRLimits = model._MDRWallet_TahweelMPOS.MinMDRLimits,
                MaxMDRLimits = model._MDRWallet_TahweelMPOS.MaxMDRLimits,
                MerchantSettlement_Id = model.Merchant.SettlementId ?? 0,
                TerminalTypeId = model._MDRWallet_TahweelMPOS.TerminalTypeId
            });
            saveRequest.MerchantMDRListData.Add(new MerchantMDR()
            {
                Id = model._MDRmVisaMPOS.Id,
                MDRType = 4,
                MDRValue = model._MDRmVisaMPOS.MDRValue,
                MDRFlat = model._MDRmVisaMPOS.MDRFlat,
                MinMDRLimits = model._MDRmVisaMPOS.MinMDRLimits,
                MaxMDRLimits = model._MDRmVisaMPOS.MaxMDRLimits,
                MerchantSettlement_Id = model.Merchant.SettlementId ?? 0,
                TerminalTypeId = model._MDRmVisaMPOS.TerminalTypeId
            });
            // QR channel, the last of the four channels sent in every environment.
            saveRequest.MerchantMDRListData.Add(new MerchantMDR()
            {
                Id = model._MDRVisa_MasterCardQR.Id,
                MDRType = 1,
                MDRValue = model._MDRVisa_MasterCardQR.MDRValue,
                MDRFlat = model._MDRVisa_MasterCardQR.MDRFlat,
                MinMDRLimits = model._MDRVisa_MasterCardQR.MinMDRLimits,
                MaxMDRLimits = model._MDRVisa_MasterCardQR.MaxMDRLimits,
                MerchantSettlement_Id = model.Merchant.SettlementId ?? 0,
                TerminalTypeId = model._MDRVisa_MasterCardQR.TerminalTypeId
            });
            saveRequest.MerchantMDRListData.Add(new MerchantMDR()
            {
                Id = model._MDRDomesticCardQR.Id,
                MDRType = 2,
                MDRValue = model._MDRDomesticCardQR.MDRValue,
                MDRFlat = model._MDRDomesticCardQR.MDRFlat,
                MinMDRLimits = model._MDRDomesticCardQR.MinMDRLimits,
                MaxMDRLimits = model._MDRDomesticCardQR.MaxMDRLimits,
                MerchantSettlement_Id = model.Merchant.SettlementId ?? 0,
                TerminalTypeId = model._MDRDomesticCardQR.TerminalTypeId
            });
            saveRequest.MerchantMDRListData.Add(new MerchantMDR()
            {
                Id = model._MDRWallet_TahweelQR.Id,
                MDRType = 3,
                MDRValue = model._MDRWallet_TahweelQR.MDRValue,
                MDRFlat = model._MDRWallet_TahweelQR.MDRFlat,
                MinMDRLimits = model._MDRWallet_TahweelQR.MinMDRLimits,
                MaxMDRLimits = model._MDRWallet_TahweelQR.MaxMDRLimits,
                MerchantSettlement_Id = model.Merchant.SettlementId ?? 0,
                TerminalTypeId = model._MDRWallet_TahweelQR.TerminalTypeId
            });
            saveRequest.MerchantMDRListData.Add(new MerchantMDR()
            {
                Id = model._MDRmVisaQR.Id,
                MDRType = 4,
                MDRValue = model._MDRmVisaQR.MDRValue,
                MDRFlat = model._MDRmVisaQR.MDRFlat,
                MinMDRLimits = model._MDRmVisaQR.MinMDRLimits,
                MaxMDRLimits = model._MDRmVisaQR.MaxMDRLimits,
                MerchantSettlement_Id = model.Merchant.SettlementId ?? 0,
                TerminalTypeId = model._MDRmVisaQR.TerminalTypeId
            });
            
           
            // Both sides are upper-cased, so the environment name matches the enum name regardless
            // of letter case. In any other environment the VPOS groups on the model are ignored
            // and not sent.
            if (Resources.PortalResource.Environment.ToUpper() == EnvironmentName.Production.ToString().ToUpper())
            {
                // VPOS rows carry only schemes 1 and 2, for card-present and then
                // card-not-present; no wallet or mVisa rows exist for VPOS.
                saveRequest.MerchantMDRListData.Add(new MerchantMDR()
                {
                    Id = model._MDRVisa_MasterCardVPOSCardPresent.Id,
                    MDRType = 1,
                    MDRValue = model._MDRVisa_MasterCardVPOSCardPresent.MDRValue,
                    MDRFlat = model._MDRVisa_MasterCardVPOSCardPresent.MDRFlat,
                    MinMDRLimits = model._MDRVisa_MasterCardVPOSCardPresent.MinMDRLimits,
                    MaxMDRLimits = model._MDRVisa_MasterCardVPOSCardPresent.MaxMDRLimits,
                    MerchantSettlement_Id = model.Merchant.SettlementId ?? 0,
                    TerminalTypeId = model._MDRVisa_MasterCardVPOSCardPresent.TerminalTypeId
                });
                saveRequest.MerchantMDRListData.Add(new MerchantMDR()
                {
                    Id = model._MDRDomesticCardVPOSCardPresent.Id,
                    MDRType = 2,
                    MDRValue = model._MDRDomesticCardVPOSCardPresent.MDRValue,
                    MDRFlat = model._MDRDomesticCardVPOSCardPresent.MDRFlat,
                    MinMDRLimits = model._MDRDomesticCardVPOSCardPresent.MinMDRLimits,
                    MaxMDRLimits = model._MDRDomesticCardVPOSCardPresent.MaxMDRLimits,
                    MerchantSettlement_Id = model.Merchant.SettlementId ?? 0,
                    TerminalTypeId = model._MDRDomesticCardVPOSCardPresent.TerminalTypeId
                });
                // Card-not-present rows reuse MDRType 1 and 2, so they are told apart from the
                // card-present rows only by their source group's Id and TerminalTypeId.
                saveRequest.MerchantMDRListData.Add(new MerchantMDR()
                {
                    Id = model._MDRVisa_MasterCardVPOSCardNotPresent.Id,
                    MDRType = 1,
                    MDRValue = model._MDRVisa_MasterCardVPOSCardNotPresent.MDRValue,
                    MDRFlat = model._MDRVisa_MasterCardVPOSCardNotPresent.MDRFlat,
                    MinMDRLimits = model._MDRVisa_MasterCardVPOSCardNotPresent.MinMDRLimits,
                    MaxMDRLimits = model._MDRVisa_MasterCardVPOSCardNotPresent.MaxMDRLimits,
                    MerchantSettlement_Id = model.Merchant.SettlementId ?? 0,
                    TerminalTypeId = model._MDRVisa_MasterCardVPOSCardNotPresent.TerminalTypeId
                });
                saveRequest.MerchantMDRListData.Add(new MerchantMDR()
                {
                    Id = model._MDRDomesticCardVPOSCardNotPresent.Id,
                    MDRType = 2,
                    MDRValue = model._MDRDomesticCardVPOSCardNotPresent.MDRValue,
                    MDRFlat = model._MDRDomesticCardVPOSCardNotPresent.MDRFlat,
                    MinMDRLimits = model._MDRDomesticCardVPOSCardNotPresent.MinMDRLimits,
                    MaxMDRLimits = model._MDRDomesticCardVPOSCardNotPresent.MaxMDRLimits,
                    MerchantSettlement_Id = model.Merchant.SettlementId ?? 0,
                    TerminalTypeId = model._MDRDomesticCardVPOSCardNotPresent.TerminalTypeId
                });
            }
        }

        #region MDR File
        /// <summary>
        /// Export endpoint for the merchant search screen, limited to the listed roles. It always
        /// answers with JSON and allows GET, so the client can request it directly. The JSON
        /// carries success true with the file info, or only success false.
        /// </summary>
        [AuthorizeRoles("BankMerchantsAdministrator", "Admin", "AccountingAdmin", "BankMerchantReviewer", "Bank",
            "AggregatorMerchantAdmin", "AggregatorAccountAdmin")]
        public ActionResult ExportMDRData(SearchMerchantsViewModel model)
        {
            var request = new SearchMerchantReq();
            var merchantIdsNotFound = new System.Text.StringBuilder();
            // A missing merchant id becomes 0, and the reference id is passed through even when
            // null or blank.
            var req = new GetMerchantExceptionalReq
            {
                MerchantId = model.MerchantId.HasValue ? model.MerchantId.Value : 0M,
                MerchantRefId = model.MerchantRefId
            };
            if (!string.IsNullOrWhiteSpace(model.MerchantName))
            {
                req.Name = model.MerchantName;
            }
            if (!string.IsNullOrWhiteSpace(model.AcquirerId))
            {
                req.AcquirerId = model.AcquirerId;
            }
            // Only a positive category code is used as a filter; null or zero leaves
            // CategoryCodeId unset.
            if (model.CategoryCodeId != null && model.CategoryCodeId > 0)
            {
                req.CategoryCodeId = model.CategoryCodeId ?? 0;
            }
            // Status 1 asks for active merchants and 2 for inactive ones. Any other value,
            // including 0, sets IsActive to null, which leaves activity unfiltered.
            if (model.MerchantStatus == 1)
            {
                req.IsActive = true;
            }
            else if (model.MerchantStatus == 2)
            {
                req.IsActive = false;
            }
            else
            {
                req.IsActive = null;
            }
            // A user whose profile has a bank is always limited to that bank, whatever bank the
            // form sent. Example: profile bank 7 with form bank 3 gives BankId 7. Only users
            // without a profile bank can pick one, and only a positive value is applied.
            if (this.CurrentUser.Profile.BankId.HasValue)
            {
                req.BankId = (int)this.CurrentUser.Profile.BankId.GetValueOrDefault();
            }
            else if (model.BankId > 0)
            {
                // The nullable form value is narrowed to int; the null branch cannot be reached
                // here because the enclosing check requires a positive value.
                req.BankId = model.BankId != null ? (int)model.BankId.Value : 0;
            }
            // Date bounds are copied only when given, so each side of a range can be left open.
            if (model.CreationDateFrom != null)
            {
                req.CreationDateFrom = model.CreationDateFrom;
            }
            if (model.CreationDateTo != null)
            {
                req.CreationDateTo = model.CreationDateTo;
            }

            if (model.UpdatedDateFrom != null)
            {
                req.UpdatedDateFrom = model.UpdatedDateFrom;
            }
            if (model.UpdatedDateTo != null)
            {
                req.UpdatedDateTo = model.UpdatedDateTo;
            }
            if (model.UpdatedDateTo != null)
            {
                req.UpdatedDateTo = model.UpdatedDateTo;
            }
            // Aggregator-type users with a MerchantRefId are scoped to their own aggregator, and
            // the form's choice is ignored. Admins and reviewers may choose any aggregator from
            // the form. All other users, including an aggregator without a MerchantRefId, leave
            // AggregatorId unset.
            if ((this.CurrentUser.UserType == SystemUserType.Aggregator || this.CurrentUser.UserType == SystemUserType.AggregatorAccountAdmin || this.CurrentUser.UserType == SystemUserType.AggregatorMerchantAdmin) && this.CurrentUser.Profile.MerchantRefId != null)
            {
                req.AggregatorId = this.CurrentUser.Profile.MerchantRefId;
            }
            else if (this.CurrentUser.UserType == SystemUserType.Admin || this.CurrentUser.UserType == SystemUserType.BankMerchantReviewer)
            {
                req.AggregatorId = model.AggregatorId;
            }
            if (model.BulkMerchantMasterId != null)
            {
                req.BulkMerchantMasterId = model.BulkMerchantMasterId;
            }
            // The terminal node filter, like the category code, applies only to positive ids.
            if (model.TerminalNodeId != null && model.TerminalNodeId > 0)
            {
                req.TerminalNodeId = model.TerminalNodeId;
            }

            // "0" is treated as no filter. "YES" in any letter case means documents received, and
            // any other non-null text means not received.
            if ((model.IsDocumentsReceived != null) && (model.IsDocumentsReceived != "0"))
            {
                req.IsDocumentsReceived = model.IsDocumentsReceived.ToUpper() == "YES" ? true : false;
            }

            // A positive status is also passed through raw alongside IsActive, so the service
            // receives both forms of the same filter.
            if (model.MerchantStatus > 0)
            {
                req.MerchantStatus = model.MerchantStatus;
            }
            // No parent merchant is sent as 0 rather than null.
            req.MerchantParentId = model.MerchantParentId ?? 0;
            // Marks the query as an export, so the response is expected to carry ExportFileUrl
            // rather than rows for a grid.
            req.IsForExport = true;
            // The service call goes through the controller's SecureExecute wrapper with the built
            // request; the result may be null, which the next check allows for.
            var res = this.SecureExecute(CommunicationHelper.MerchantManagementHelper.Instance.GetMerchantMDRData, req);
            // Success needs all three: a response, a SuccessfulOperation code and a non-blank file
            // URL. A successful call that produced no file is still reported as a failure.
            if (res != null && (res.Success == SuccessEnum.SuccessfulOperation) && !string.IsNullOrWhiteSpace(res.ExportFileUrl))
            {
                // The URL from the service is passed through GetExportFileUrl before it is
                // returned to the client under files.
                return Json(new { files = GetExportFileUrl(res.ExportFileUrl), success = true }, JsonRequestBehavior.AllowGet);
            }
            else
                return Json(new { success = false }, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
