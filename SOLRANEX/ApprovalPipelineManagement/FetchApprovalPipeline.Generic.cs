/*
 * Loads one approval pipeline entry for a bank and turns it into a review response: it rebuilds
 * the stored request, works out the change list shown to the approver, and fills in the maker's
 * name, the lock state and the target record. Execute fetches the pipeline and runs the access
 * check in CheckUserPermissionForApproval. It then branches on the pipeline's operation type
 * (merchant, user or transaction) and deserializes SerializedRequest into the matching request
 * type. Canceled pipelines reuse the audit list stored with them, while the others pass the
 * request to the matching operation class, which computes the list. Merchant requests that fail to
 * parse in the current shape are read in the older shape and copied across by the Map helpers.
 */
using Common.Constants;
using Common.Constants.Resources;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.ApprovalPipelineMessages;
using Common.Message.MerchantMessages;
using Common.Message.TransactionMessages;
using Common.Message.UserMessages;
using Framework.Core;
using Framework.Definitions;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;
using SOLRANEX.MerchantManagement;
using SOLRANEX.TransactionManagement;
using SOLRANEX.UserManagement;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;

namespace SOLRANEX.ApprovalPipelineManagement
{
  /// <summary>
  /// Generic over request and response so that derived request and response types can reuse the
  /// same flow; the constraints require both to have parameterless constructors.
  /// </summary>
  public class FetchApprovalPipeline<T, R> : TransformOperationBase<T, R>
    where T : FetchApprovalPipelineReq, new()
    where R : FetchApprovalPipelineRes, new()
  {
    /// <summary>
    /// When no pipeline matches the id and bank, Pipeline is left null and every other step is
    /// skipped, but the response is still marked successful. Callers must therefore test Pipeline,
    /// not Success, to detect a miss.
    /// </summary>
    protected override void Execute(T requestParameter, R responseParameter)
    {
      var approvalPipeline = ApprovalPipelineDBHelper.GetApprovalPipeline(requestParameter.PipelineId, requestParameter.BankId);
      responseParameter.Pipeline = approvalPipeline;
      if (approvalPipeline != null)
      {
        // The access check runs before any further data is read for the response, so a caller
        // without access gets an exception instead of a partly filled response; only Pipeline has
        // been assigned by this point.
        CheckUserPermissionForApproval(requestParameter, approvalPipeline);
        // ChildId comes from a separate lookup keyed by the pipeline's own Id rather than from the
        // pipeline row.
        responseParameter.ChildId = ApprovalPipelineDBHelper.GetChildId(approvalPipeline.Id);
        // The maker's profile supplies the name shown to the reviewer. If it isn't found,
        // MakerFullName stays unset and the maker-type rule below is not applied.
        var makerProfile = UserProfileDBHelper.GetUserProfile(approvalPipeline.MakerId, true);
        if (makerProfile != null)
        {
          // The rule is skipped when the viewer is the maker of this pipeline, and also when
          // `profile` is null.
          if (profile != null && profile.UserId != approvalPipeline.MakerId)
          {
            // Merchant-side makers here are Merchant, AggregatorMerchantAdmin and
            // AggregatorAccountAdmin. A BankAggregatorApprover may only view pipelines made by
            // merchant-side makers, and every other viewer may only view pipelines made by other
            // makers. Both of these throw: a BankAggregatorApprover opening a pipeline made by an
            // Approver, and an Approver opening one made by an AggregatorAccountAdmin.
            if (profile.UserType == UserTypes.BankAggregatorApprover.ToString() && makerProfile.UserType != UserTypes.Merchant.ToString() && makerProfile.UserType != UserTypes.AggregatorMerchantAdmin.ToString() && makerProfile.UserType != UserTypes.Merchant.ToString() && makerProfile.UserType != UserTypes.AggregatorAccountAdmin.ToString() ||
                profile.UserType != UserTypes.BankAggregatorApprover.ToString() && (makerProfile.UserType == UserTypes.Merchant.ToString() || makerProfile.UserType == UserTypes.AggregatorMerchantAdmin.ToString() || makerProfile.UserType == UserTypes.Merchant.ToString() || makerProfile.UserType == UserTypes.AggregatorAccountAdmin.ToString()))
            {
              throw new SOLRANEXNotAuthorizedException("Not Authorized Approval Module Access");
            }
          }
          responseParameter.MakerFullName = makerProfile.FullName;
        }
        // Stays null for operation types other than the three handled below; in that case the
        // response's DataAuditList is left as it was.
        List<DataAudit> dataAuditList = null;
        if (responseParameter.Pipeline.OperationType == (int)OperationTypes.Merchant)
        {
          // Created up front so that, if the current-shape parse throws, the Map helpers fill this
          // fresh instance instead of a null reference.
          var saveMerchantReq = new SaveMerchantReq();
          try
          {
            // Requests stored in the current shape parse here. A parse exception sends control to
            // the older-shape path below.
            saveMerchantReq = JsonConvert.DeserializeObject<SaveMerchantReq>(approvalPipeline.SerializedRequest);
          }
          catch (Exception)
          {
            // If this second parse also throws, the exception leaves Execute. If it yields null,
            // saveMerchantReq stays the empty instance created above.
            var oldReq = JsonConvert.DeserializeObject<SaveMerchantOldReq>(approvalPipeline.SerializedRequest);
            if (oldReq != null)
            {
              // MapOldMerchantToMerchant builds saveMerchantReq.Merchant. The three account
              // mappers read oldReq.Merchant directly, but the later logo, lock and audit steps in
              // Execute read saveMerchantReq.Merchant.
              MapOldMerchantToMerchant(saveMerchantReq, oldReq);
              MapOldCyberSourceToCyberSource(oldReq, saveMerchantReq);
              MapOldMiGSToMiGS(oldReq, saveMerchantReq);
              MapOldMPGSToMPGS(oldReq, saveMerchantReq);
              // The remaining sections are assigned directly from the older shape without any
              // conversion.
              saveMerchantReq.MerchantWalletAccount = oldReq.MerchantWalletAccount;
              saveMerchantReq.MerchantmVisaAccount = oldReq.MerchantmVisaAccount;
              saveMerchantReq.MerchantMasterPassAccount = oldReq.MerchantMasterPassAccount;
              saveMerchantReq.MerchantTransactionLimit = oldReq.MerchantTransactionLimit;
              saveMerchantReq.MerchantSettlementData = oldReq.MerchantSettlementData;
              saveMerchantReq.MerchantAggregatorAccount = oldReq.MerchantAggregatorAccount;
              saveMerchantReq.MerchantMDRListData = oldReq.MerchantMDRListData;
              saveMerchantReq.MerchantUserFullName = oldReq.MerchantUserFullName;
              saveMerchantReq.MerchantUserName = oldReq.MerchantUserName;
              saveMerchantReq.MerchantUserEmail = oldReq.MerchantUserEmail;
              saveMerchantReq.MerchantNotificationMethod = oldReq.MerchantNotificationMethod;
              saveMerchantReq.MerchantMDRExpTemplate = oldReq.MerchantMDRExpTemplate;
              saveMerchantReq.MerchantMDRExceptional = oldReq.MerchantMDRExceptional;
              saveMerchantReq.MaxBalanceLimit = oldReq.MaxBalanceLimit;
              saveMerchantReq.MerchantDocuments = oldReq.MerchantDocuments;
              saveMerchantReq.BulkMerchantMasterId = oldReq.BulkMerchantMasterId;
              saveMerchantReq.TouchPointAccount = oldReq.TouchPointAccount;
              saveMerchantReq.CYDARELAccountData = oldReq.CYDARELAccountData;
              saveMerchantReq.EPGAccount = oldReq.EPGAccount;
              saveMerchantReq.CreatedUserID = oldReq.CreatedUserID;
            }
          }
          // Used here only to carry PipelineAction and to run the audit calls below.
          var saveMerchant = new SaveMerchant();

          // When LogoPath names an existing file, its bytes replace Merchant.Logo before the audit
          // runs, so the change list reflects that file rather than the serialized logo.
          if (!string.IsNullOrWhiteSpace(saveMerchantReq.LogoPath) && File.Exists(saveMerchantReq.LogoPath))
            saveMerchantReq.Merchant.Logo = File.ReadAllBytes(saveMerchantReq.LogoPath);
          // Canceled pipelines take their change list from OldDataUpdateSerialized instead of
          // comparing against current data.
          if (responseParameter.Pipeline.Status == (int)PipelineStatuses.Canceled)
          {
            dataAuditList = JsonConvert.DeserializeObject<List<DataAudit>>(approvalPipeline.OldDataUpdateSerialized);
          }
          else
          {
            // PipelineAction is set before FillCurrentDataForAudit and GetChangingForAudit, the
            // same order used for every operation type in this method. The bank id passed to the
            // audit is the viewer's, from `profile`.
            saveMerchant.PipelineAction = (PipelineActions)responseParameter.Pipeline.ActionType;
            saveMerchant.FillCurrentDataForAudit(saveMerchantReq);
            dataAuditList = saveMerchant.GetChangingForAudit(saveMerchantReq, requestParameter.NotAllowLocalization, profile.BankId);

            // set logo audit data 
            var logoAudit = dataAuditList.FirstOrDefault(s => s.FieldName == DataAuditFields.Merchant_Logo.ToString());
            // When a logo change is listed, both sides are rewritten as data URIs for display. The
            // new value comes from the request's logo bytes and the old value from
            // saveMerchant.merchantForAudit when it holds a logo. A side with no bytes keeps the
            // value GetChangingForAudit gave it.
            if (logoAudit != null)
            {
              if (saveMerchantReq.Merchant.Logo != null)
                logoAudit.FieldNewValue = $"data:image/gif;base64,{Convert.ToBase64String(saveMerchantReq.Merchant.Logo)}";

              if (saveMerchant.merchantForAudit != null && saveMerchant.merchantForAudit.Logo != null)
              {
                logoAudit.FieldOldValue = $"data:image/gif;base64,{Convert.ToBase64String(saveMerchant.merchantForAudit.Logo)}";
              }

              // Drops every entry whose field name starts with "Merchant.Logo["; this filter runs
              // only when the Merchant_Logo entry was found.
              dataAuditList = dataAuditList.Where(s => !s.FieldName.StartsWith("Merchant.Logo[")).ToList();
            }
          }
          // Only edits and deletes are checked for a lock, keyed by the merchant's MerchantRefId
          // and bank.
          if (responseParameter.Pipeline.ActionType == (int)PipelineActions.Edit || responseParameter.Pipeline.ActionType == (int)PipelineActions.Delete)
          {
            // Check if pipeline is locked for actions
            var merchantPipelines = ApprovalPipelineDBHelper.GetApprovalPipelineByMagicField(saveMerchantReq.Merchant.MerchantRefId.ToString(), saveMerchantReq.Merchant.BankId.GetValueOrDefault(), (int)OperationTypes.Merchant);
            // Set to true when the lookup finds a different pipeline for the same merchant.
            // Example: viewing pipeline 10 while the lookup returns 12 gives true; a result of 10
            // or null gives false.
            responseParameter.IsLockForPipelineApproval = merchantPipelines != null && merchantPipelines.Id != approvalPipeline.Id;
          }
          // Get Merchant Destination
          if (!string.IsNullOrWhiteSpace(approvalPipeline.MagicField))
          {
            var merchantRefId = 0;
            // MagicField holds the target merchant's reference id; a blank or non-numeric value
            // leaves Destination unset. With MerchantId M1 and name Shop, Destination becomes
            // "M1-Shop".
            if (int.TryParse(approvalPipeline.MagicField, out merchantRefId))
            {
              var merchant = MerchantDBHelper.GetMerchant(merchantRefId, true);
              if (merchant != null)
              {
                responseParameter.Destination = $"{merchant.MerchantId}-{merchant.MerchantName}";
              }
            }
          }
        }
        else if (responseParameter.Pipeline.OperationType == (int)OperationTypes.User)
        {
          // User pipelines deserialize into a different request type per action: RegisterUserReq
          // for Add, UpdateUserReq for Edit, and SaveUserReq for any other action.
          if (responseParameter.Pipeline.ActionType == (int)PipelineActions.Add)
          {
            var saveUserReq = JsonConvert.DeserializeObject<RegisterUserReq>(approvalPipeline.SerializedRequest);
            var registerUser = new RegisterUser();
            if (responseParameter.Pipeline.Status == (int)PipelineStatuses.Canceled)
            {
              dataAuditList = JsonConvert.DeserializeObject<List<DataAudit>>(approvalPipeline.OldDataUpdateSerialized);
            }
            else
            {
              // FillPipelineData runs ahead of the audit pair on both the Add and Edit paths; the
              // fallback SaveUser path does not call it.
              registerUser.FillPipelineData(saveUserReq);
              registerUser.PipelineAction = (PipelineActions)responseParameter.Pipeline.ActionType;
              registerUser.FillCurrentDataForAudit(saveUserReq);
              dataAuditList = registerUser.GetChangingForAudit(saveUserReq, requestParameter.NotAllowLocalization);
            }
          }
          else if (responseParameter.Pipeline.ActionType == (int)PipelineActions.Edit)
          {
            var updateUserReq = JsonConvert.DeserializeObject<UpdateUserReq>(approvalPipeline.SerializedRequest);
            var updateUser = new UpdateUser();
            if (responseParameter.Pipeline.Status == (int)PipelineStatuses.Canceled)
            {
              dataAuditList = JsonConvert.DeserializeObject<List<DataAudit>>(approvalPipeline.OldDataUpdateSerialized);
            }
            else
            {
              updateUser.FillPipelineData(updateUserReq);
              updateUser.PipelineAction = (PipelineActions)responseParameter.Pipeline.ActionType;
              updateUser.FillCurrentDataForAudit(updateUserReq);
              dataAuditList = updateUser.GetChangingForAudit(updateUserReq, requestParameter.NotAllowLocalization);
            }
            // Check if pipeline is locked for actions
            var merchantPipelines = ApprovalPipelineDBHelper.GetApprovalPipelineByMagicField(updateUserReq.UserId.ToString(), updateUserReq.BankId.GetValueOrDefault(), (int)OperationTypes.User);
            // Edit and the fallback path check for a lock by the user's id; Add does not, so
            // IsLockForPipelineApproval keeps its default for Add.
            responseParameter.IsLockForPipelineApproval = merchantPipelines != null && merchantPipelines.Id != approvalPipeline.Id;
          }
          else
          {
            // On this path the user id and bank used for the lock check come from the nested User
            // object, not from flat fields as in UpdateUserReq.
            var saveUserReq = JsonConvert.DeserializeObject<SaveUserReq>(approvalPipeline.SerializedRequest);
            var saveUser = new SaveUser();
            if (responseParameter.Pipeline.Status == (int)PipelineStatuses.Canceled)
            {
              dataAuditList = JsonConvert.DeserializeObject<List<DataAudit>>(approvalPipeline.OldDataUpdateSerialized);
            }
            else
            {
              saveUser.PipelineAction = (PipelineActions)responseParameter.Pipeline.ActionType;
              saveUser.FillCurrentDataForAudit(saveUserReq);
              dataAuditList = saveUser.GetChangingForAudit(saveUserReq, requestParameter.NotAllowLocalization);
            }
            // Check if pipeline is locked for actions
            var merchantPipelines = ApprovalPipelineDBHelper.GetApprovalPipelineByMagicField(saveUserReq.User.UserId.ToString(), saveUserReq.User.BankId.GetValueOrDefault(), (int)OperationTypes.User);
            responseParameter.IsLockForPipelineApproval = merchantPipelines != null && merchantPipelines.Id != approvalPipeline.Id;
          }
          if (!string.IsNullOrWhiteSpace(approvalPipeline.MagicField))
          {
            var userRefId = 0;
            // Destination for user pipelines is "UserId-UserName" from the profile whose id is
            // MagicField; for example, user 42 named ops1 gives "42-ops1".
            if (int.TryParse(approvalPipeline.MagicField, out userRefId))
            {
              var userProfile = UserProfileDBHelper.GetUserProfile(userRefId, true);
              if (userProfile != null)
              {
                responseParameter.Destination = $"{userProfile.UserId}-{userProfile.UserName}";
              }
            }
          }
        }
        else if (responseParameter.Pipeline.OperationType == (int)OperationTypes.Transaction)
        {
          // Transaction pipelines use a single request type whatever the action.
          var debitCreditTransactionReq = JsonConvert.DeserializeObject<DebitCreditTransactionReq>(approvalPipeline.SerializedRequest);
          var debitCreditTransaction = new DebitCreditTransaction();
          if (responseParameter.Pipeline.Status == (int)PipelineStatuses.Canceled)
          {
            dataAuditList = JsonConvert.DeserializeObject<List<DataAudit>>(approvalPipeline.OldDataUpdateSerialized);
          }
          else
          {
            debitCreditTransaction.PipelineAction = (PipelineActions)responseParameter.Pipeline.ActionType;
            debitCreditTransaction.FillCurrentDataForAudit(debitCreditTransactionReq);
            // As with merchants, the bank id passed to the audit is the viewer's, from `profile`.
            dataAuditList = debitCreditTransaction.GetChangingForAudit(debitCreditTransactionReq, requestParameter.NotAllowLocalization, profile.BankId);
          }
          // BankId entries are removed from the change list. An empty list skips the filter, and a
          // null list passes through unchanged.
          if (dataAuditList != null && dataAuditList.Any())
          {
            dataAuditList = dataAuditList.Where(x => x.FieldName != DataAuditFields.BankId).ToList();
          }
          // Get Merchant Destination
          if (!string.IsNullOrWhiteSpace(approvalPipeline.MagicField))
          {
            var transactionId = 0L;
            // Here MagicField is a transaction id parsed as a long. Destination is the merchant
            // that owns that transaction, found through its MerchantRefId; a null MerchantRefId
            // becomes 0 before the merchant lookup.
            if (long.TryParse(approvalPipeline.MagicField, out transactionId))
            {
              var transaction = TransactionDBHelper.GetTransaction(transactionId);
              if (transaction != null)
              {
                var merchant = MerchantDBHelper.GetMerchant((int)transaction.MerchantRefId.GetValueOrDefault(), true);
                if (merchant != null)
                {
                  responseParameter.Destination = $"{merchant.MerchantId}-{merchant.MerchantName}";
                }
              }
            }
          }
        }
        // A null list leaves the response's DataAuditList as it was, while any non-null list
        // replaces it, even an empty one.
        if (dataAuditList != null)
        {
          responseParameter.DataAuditList = dataAuditList;
        }
      }
      // Reached on both the found and the not-found paths; only a thrown exception prevents it.
      responseParameter.Success = SuccessEnum.True;
    }

    /// <summary>
    /// Converts the single MPGS account of the older request shape into the one-element list used
    /// by the current shape. Ids and credentials are copied and IsDeleted is forced to false.
    /// HostRefId and BankHostId are looked up for the EpgMpgs host and the merchant's bank, with a
    /// missing bank id or bank host Id treated as 0. Reads oldReq.Merchant, so that must be set;
    /// when there is no older MPGS account, MerchantMPGSAccount is not touched.
    /// </summary>
    private static void MapOldMPGSToMPGS(SaveMerchantOldReq oldReq, SaveMerchantReq saveMerchantReq)
    {
      if (oldReq.MerchantMPGSAccount != null)
      {
        saveMerchantReq.MerchantMPGSAccount =
                  new List<MPGSAccountVM>
                  {
                  new MPGSAccountVM
                  {
                    Id = oldReq.MerchantMPGSAccount.Id,
                    BankId = oldReq.Merchant.BankId.GetValueOrDefault(),
                    IsDeleted = false,
                    MerchantRefId = oldReq.Merchant.MerchantRefId,
                    HostRefId = HostsDBHelper.GetHostMasterByMessageFormat((int)Hosts.EpgMpgs).HostRefId,
                    BankHostId = BankHostsDBHelper.GetBankHostMaster((int)Hosts.EpgMpgs, oldReq.Merchant.BankId.GetValueOrDefault()).Id.GetValueOrDefault(),
                    MerchantName = oldReq.MerchantMPGSAccount.MerchantName,
                    Password = oldReq.MerchantMPGSAccount.Password,
                    URL = oldReq.MerchantMPGSAccount.URL,
                    IsSubMerchant = oldReq.MerchantMPGSAccount.IsSubMerchant,
                    UserName = oldReq.MerchantMPGSAccount.UserName
                  }
                  };
      }
    }
    /// <summary>
    /// Performs the same conversion as the MPGS helper, but for the EpgMigs host, carrying the AMA
    /// access fields over unchanged. MerchantMiGSAccount is left alone when the older request has
    /// no MiGS account.
    /// </summary>
    private static void MapOldMiGSToMiGS(SaveMerchantOldReq oldReq, SaveMerchantReq saveMerchantReq)
    {
      if (oldReq.MerchantMiGSAccount != null)
      {
        saveMerchantReq.MerchantMiGSAccount =
                  new List<MiGSAccountVM>
                  {
                  new MiGSAccountVM
                  {
                    Id = oldReq.MerchantMiGSAccount.Id,
                    BankId = oldReq.Merchant.BankId.GetValueOrDefault(),
                    IsDeleted = false,
                    MerchantRefId = oldReq.Merchant.MerchantRefId,
                    HostRefId = HostsDBHelper.GetHostMasterByMessageFormat((int)Hosts.EpgMigs).HostRefId,
                    AMAAccessCode = oldReq.MerchantMiGSAccount.AMAAccessCode,
                    AMAMerchantId = oldReq.MerchantMiGSAccount.AMAMerchantId,
                    AMAPassword = oldReq.MerchantMiGSAccount.AMAPassword,
                    AMASecretHashKey = oldReq.MerchantMiGSAccount.AMASecretHashKey,
                    AMAUser = oldReq.MerchantMiGSAccount.AMAUser,
                    BankHostId = BankHostsDBHelper.GetBankHostMaster((int)Hosts.EpgMigs, oldReq.Merchant.BankId.GetValueOrDefault()).Id.GetValueOrDefault()
                  }
                  };
      }
    }
    /// <summary>
    /// Follows the same pattern for the CyberSource host. The source property is
    /// CyberSourceAccount, while the target is MerchantCyberSourceAccount; keys, ids and the 3DS
    /// and DM flags are copied unchanged.
    /// </summary>
    private static void MapOldCyberSourceToCyberSource(SaveMerchantOldReq oldReq, SaveMerchantReq saveMerchantReq)
    {
      if (oldReq.CyberSourceAccount != null)
      {
        saveMerchantReq.MerchantCyberSourceAccount =
                  new List<CyberSourceAccountVM>
                  {
                  new CyberSourceAccountVM
                  {
                    Id = oldReq.CyberSourceAccount.Id,
                    BankId = oldReq.Merchant.BankId.GetValueOrDefault(),
                    IsDeleted = false,
                    MerchantRefId = oldReq.Merchant.MerchantRefId,
                    HostRefId = HostsDBHelper.GetHostMasterByMessageFormat((int)Hosts.CyberSource).HostRefId,
                    SecretKey = oldReq.CyberSourceAccount.SecretKey,
                    KeyId = oldReq.CyberSourceAccount.KeyId,
                    MerchantId = oldReq.CyberSourceAccount.MerchantId,
                    APIKey = oldReq.CyberSourceAccount.APIKey,
                    APIKeyIdentifier = oldReq.CyberSourceAccount.APIKeyIdentifier,
                    OrgUnitId = oldReq.CyberSourceAccount.OrgUnitId,
                    FingerPrintOrgId = oldReq.CyberSourceAccount.FingerPrintOrgId,
                    SamsungPayServiceId = oldReq.CyberSourceAccount.SamsungPayServiceId,
                    Is3ds2 = oldReq.CyberSourceAccount.Is3ds2,
                    IsIgnoreDM = oldReq.CyberSourceAccount.IsIgnoreDM,
                    IsCallDMwithTxn = oldReq.CyberSourceAccount.IsCallDMwithTxn,
                    BankHostId = BankHostsDBHelper.GetBankHostMaster((int)Hosts.CyberSource, oldReq.Merchant.BankId.GetValueOrDefault()).Id.GetValueOrDefault()
                  }
                  };
      }
    }
    /// <summary>
    /// Builds a new Merchant from oldReq.Merchant field by field and replaces any Merchant already
    /// on saveMerchantReq. Properties left out of the initializer keep Merchant's defaults.
    /// </summary>
    private static void MapOldMerchantToMerchant(SaveMerchantReq saveMerchantReq, SaveMerchantOldReq oldReq)
    {
      // When this condition holds, the logo named by oldReq.LogoPath is mapped to a disk path
      // through the current HTTP request and loaded into oldReq.Merchant.Logo. This happens before
      // the copy below so that Logo carries those bytes, and it relies on HttpContext.Current
      // being available.
      if (!string.IsNullOrWhiteSpace(saveMerchantReq.LogoPath) && !Directory.Exists(oldReq.LogoPath))
      {
        var absolutePath = HttpContext.Current.Server.MapPath(oldReq.LogoPath);
        oldReq.Merchant.Logo = File.ReadAllBytes(absolutePath);
      }

      saveMerchantReq.Merchant = new Merchant
      {
        BulkMerchantMasterId = oldReq.Merchant.BulkMerchantMasterId,
        BankId = oldReq.Merchant.BankId,
        IsDeleted = oldReq.Merchant.IsDeleted,
        AcquirerId = oldReq.Merchant.AcquirerId,
        Address1 = oldReq.Merchant.Address1,
        Address2 = oldReq.Merchant.Address2,
        AggregatorAccountId = oldReq.Merchant.AggregatorAccountId,
        AggregatorId = oldReq.Merchant.AggregatorId,
        AllowCashIn = oldReq.Merchant.AllowCashIn,
        AllowCashOut = oldReq.Merchant.AllowCashOut,
        AllowM2M = oldReq.Merchant.AllowM2M,
        BankMDRTemplateId = oldReq.Merchant.BankMDRTemplateId,
        BankName = oldReq.Merchant.BankName,
        CanRefund = oldReq.Merchant.CanRefund,
        CategoryCodeId = oldReq.Merchant.CategoryCodeId,
        CategoryCodeName = oldReq.Merchant.CategoryCodeName,
        CommercialRegNo = oldReq.Merchant.CommercialRegNo,
        ContactPersonName = oldReq.Merchant.ContactPersonName,
        ContactPersonNationalId = oldReq.Merchant.ContactPersonNationalId,
        ContactPersonPhone = oldReq.Merchant.ContactPersonPhone,
        ContractRefNo = oldReq.Merchant.ContractRefNo,
        CountryId = oldReq.Merchant.CountryId,
        CreationDate = oldReq.Merchant.CreationDate,
        TouchPointAccountId = oldReq.Merchant.TouchPointAccountId,
        EPGAccountId = oldReq.Merchant.EPGAccountId,
        Enforce3DSecure = oldReq.Merchant.Enforce3DSecure,
        IsAggregator = oldReq.Merchant.IsAggregator,
        IsAuthCapture = oldReq.Merchant.IsAuthCapture,
        IsAuthCaptureCyberSource = oldReq.Merchant.IsAuthCaptureCyberSource,
        IsAuthCaptureEPG = oldReq.Merchant.IsAuthCaptureEPG,
        IsAuthCaptureMPGS = oldReq.Merchant.IsAuthCaptureMPGS,
        IsAuthCaptureOneShotMPGS = oldReq.Merchant.IsAuthCaptureOneShotMPGS,
        IsCyberSource = oldReq.Merchant.IsCyberSource,
        IsDeclineNot3DS = oldReq.Merchant.IsDeclineNot3DS,
        IsDocumentsReceived = oldReq.Merchant.IsDocumentsReceived,
        IsDomesticRoute = oldReq.Merchant.IsDomesticRoute,
        IsEPG = oldReq.Merchant.IsEPG,
        IsInvoiceCloud = oldReq.Merchant.IsInvoiceCloud,
        IsLBAnonymousSecureHash = oldReq.Merchant.IsLBAnonymousSecureHash,
        IsLBAnonymousSecureHashVersionTwo = oldReq.Merchant.IsLBAnonymousSecureHashVersionTwo,
        IsMDRExp = oldReq.Merchant.IsMDRExp,
        IsMIGS = oldReq.Merchant.IsMIGS,
        IsMPGS = oldReq.Merchant.IsMPGS,
        IsMeeza = oldReq.Merchant.IsMeeza,
        IsMeezaPreAuth = oldReq.Merchant.IsMeezaPreAuth,
        IsMerchantApp = oldReq.Merchant.IsMerchantApp,
        IsMobileSDK = oldReq.Merchant.IsMobileSDK,
        IsPayLink = oldReq.Merchant.IsPayLink,
        IsPayMobEnabled = oldReq.Merchant.IsPayMobEnabled,
        IsPresentment = oldReq.Merchant.IsPresentment,
        IsR2PBulk = oldReq.Merchant.IsR2PBulk,
        IsSVAAccount = oldReq.Merchant.IsSVAAccount,
        IsSetmVisaBinRange = oldReq.Merchant.IsSetmVisaBinRange,
        IsSettledByAggregator = oldReq.Merchant.IsSettledByAggregator,
        IsSingleMessageForMeeza = oldReq.Merchant.IsSingleMessageForMeeza,
        IsTahweel = oldReq.Merchant.IsTahweel,
        IsTerminalsActive = oldReq.Merchant.IsTerminalsActive,
        IsCYDAREL = oldReq.Merchant.IsCYDAREL,
        IsmVisa = oldReq.Merchant.IsmVisa,
        Lang = oldReq.Merchant.Lang,
        LastUpdateDate = oldReq.Merchant.LastUpdateDate,
        Lat = oldReq.Merchant.Lat,
        Logo = oldReq.Merchant.Logo,
        MasterPathAccountId = oldReq.Merchant.MasterPathAccountId,
        MerchantId = oldReq.Merchant.MerchantId,
        MerchantName = oldReq.Merchant.MerchantName,
        MerchantNameAr = oldReq.Merchant.MerchantNameAr,
        MerchantParentId = oldReq.Merchant.MerchantParentId,
        MerchantPayLinkUrl = oldReq.Merchant.MerchantPayLinkUrl,
        MerchantRefId = oldReq.Merchant.MerchantRefId,
        MerchantSecureKey = oldReq.Merchant.MerchantSecureKey,
        NotifySecretKey = oldReq.Merchant.NotifySecretKey,
        NotifyURL = oldReq.Merchant.NotifyURL,
        SettlementId = oldReq.Merchant.SettlementId,
        StateId = oldReq.Merchant.StateId,
        Terminals = oldReq.Merchant.Terminals,
        TermsAndConditions = oldReq.Merchant.TermsAndConditions,
        TermsAndConditionsEnabled = oldReq.Merchant.TermsAndConditionsEnabled,
        TransactionLimitId = oldReq.Merchant.TransactionLimitId,
        CYDARELAccountId = oldReq.Merchant.CYDARELAccountId,
        VPOSEnabled = oldReq.Merchant.VPOSEnabled,
        WalletAccountId = oldReq.Merchant.WalletAccountId,
        YallaPay = oldReq.Merchant.YallaPay,
        mVisaAccountId = oldReq.Merchant.mVisaAccountId,
        IsManualSettlement = oldReq.Merchant.IsManualSettlement,
        SubMerchnatSettledTypeId = oldReq.Merchant.SubMerchnatSettledTypeId,
        CreditorAccountNumber = oldReq.Merchant.CreditorAccountNumber,
        CreditorBank = oldReq.Merchant.CreditorBank,
        AmountEnforce3DS = oldReq.Merchant.AmountEnforce3DS
      };
    }

    /// <summary>
    /// Throws SOLRANEXNotAuthorizedException when the caller may not view this pipeline, and
    /// otherwise returns without side effects. Nothing is checked when AllowAnonymous is set, when
    /// the request has no CurrentUserId, or when no profile is found for that user.
    /// </summary>
    private void CheckUserPermissionForApproval(T requestParameter, ApprovalPipeline requestPipeline)
    {
      if (!AllowAnonymous)
      {
        if (requestParameter.CurrentUserId.HasValue && requestPipeline != null)
        {
          var currentProfile = UserProfileDBHelper.GetUserProfile(requestParameter.CurrentUserId.GetValueOrDefault(), false);
          if (currentProfile != null)
          {
            // Access starts out granted, and each failed rule below turns it off; a single throw
            // at the end covers all of them.
            var hasAccessToPipeline = true;
            // Approvers are judged by their approval module access rows, while any other user type
            // may only view pipelines they made themselves.
            if (currentProfile.UserType == UserTypes.Approver.ToString() || currentProfile.UserType == UserTypes.BankAggregatorApprover.ToString())
            {
              // If user is Approver then check if user has permission for show pipeline
              var approvalModuleAccesses = ApprovalModuleAccessDBHelper.GetApprovalModuleAccessByUserId(currentProfile.UserId);
              if (approvalModuleAccesses == null || !approvalModuleAccesses.Any())
              {
                hasAccessToPipeline = false;
              }
              // For non-user operations, at least one access row must match the pipeline's
              // operation type. Example: access rows for Merchant only and a Transaction pipeline
              // give no access.
              if (requestPipeline.OperationType != (int)OperationTypes.User)
              {
                if (approvalModuleAccesses.All(s => s.PipelineOperation != requestPipeline.OperationType))
                {
                  hasAccessToPipeline = false;
                }
              }
              else
              {
                // User pipelines are split by who made them: makers of type
                // BankMerchantsAdministrator, AggregatorMerchantAdmin or AggregatorAccountAdmin
                // require Merchant access, and other makers require User access. If the maker's
                // profile isn't found, neither rule applies and access stays as set above.
                var pipelineMaker = UserProfileDBHelper.GetUserProfile(requestPipeline.MakerId, false);
                if (pipelineMaker != null)
                {
                  if (pipelineMaker.UserType == UserTypes.BankMerchantsAdministrator.ToString()
                      || pipelineMaker.UserType == UserTypes.AggregatorMerchantAdmin.ToString() || pipelineMaker.UserType == UserTypes.AggregatorAccountAdmin.ToString())
                  {
                    if (!approvalModuleAccesses.Any(s => s.PipelineOperation == (int)OperationTypes.Merchant))
                      hasAccessToPipeline = false;
                  }
                  else
                  {
                    if (!approvalModuleAccesses.Any(s => s.PipelineOperation == (int)OperationTypes.User))
                      hasAccessToPipeline = false;
                  }
                }
              }
            }
            else
            {
              // For example, user 7 opening a pipeline whose MakerId is 9 is refused.
              if (currentProfile.UserId != requestPipeline.MakerId)
                hasAccessToPipeline = false;
            }
            if (!hasAccessToPipeline)
              throw new SOLRANEXNotAuthorizedException("Not Authorized Approval Module Access");
          }
        }
      }
    }
  }
}
