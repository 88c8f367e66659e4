/*
 * Saves an approval pipeline record, either as a new pending request from a maker or as a
 * checker's decision on an existing one. A new pipeline is stored as UnChecked. For an existing
 * pipeline, Execute loads the stored record and checks the caller's approval-module access. It
 * then accepts a decision only while the record is UnChecked or in Error. On Approved or Rejected
 * it rebuilds the stored serialized request, runs the matching merchant, user or debit/credit
 * operation for approvals, and writes the checker's stamp, audit diff and resulting entity id back
 * onto the stored record.
 */
#region USING

using System;
using Framework.Core;
using Common.Constants;
using Common.Message.ApprovalPipelineMessages;
using System.Collections.Generic;
using System.Linq;
using Framework.Definitions;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Newtonsoft.Json;
using SOLRANEX.UserManagement;
using SOLRANEX.MerchantManagement;
using System.IO;
using Common.Message.UserMessages;
using Common.Message.MerchantMessages;
using Common.Message.TransactionMessages;
using SOLRANEX.DBHelper;
using SOLRANEX.TransactionManagement;

#endregion

namespace SOLRANEX.ApprovalPipelineManagement
{
    /// <summary>
    /// Add New Approval Pipeline
    /// </summary>
    public class SaveApprovalPipeline : SaveApprovalPipeline<SaveApprovalPipelineReq, SaveApprovalPipelineRes>
    {
    }

    /// <summary>
    /// Add New Approval Pipeline
    /// </summary>
    public class SaveApprovalPipeline<T, R> : TransformOperationBase<T, R>
        where T : SaveApprovalPipelineReq, new()
        where R : SaveApprovalPipelineRes, new()
    {
        #region Property

        /// <summary>
        /// Set when a stored request cannot be deserialized or when the replayed operation reports
        /// failure; Execute checks it before doing any work and again after the replay to choose
        /// between the error path and the save path.
        /// </summary>
        private bool notValidRequest = false;
        #endregion

        #region Method
        // A request without its pipeline is not valid.
        protected override void ValidateRequest(T requestParameter)
        {
            if (requestParameter.Pipeline == null)
            {
                // Rejected here before Execute runs, so Execute can dereference Pipeline without a
                // null check.
                throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
            }
        }

        /// <summary>
        /// No preparation is needed before Execute; the override is left empty.
        /// </summary>
        protected override void BeforeExecute(T requestParameter,
            R responseParameter)
        {
        }

        /// <summary>
        /// An Id above zero means a checker is deciding on an existing pipeline; otherwise a new
        /// pending pipeline is being submitted. Only the checker path loads, authorizes, replays
        /// and audits.
        /// </summary>
        protected override void Execute(T requestParameter,
            R responseParameter)
        {
            // errors collects the comma-joined messages of a failed replay, magicfieldId holds the
            // id of the entity the replay created or changed, and dataForAudit holds the
            // field-level diff; all three stay empty for new pipelines.
            string errors = "";
            string magicfieldId = null;
            List<DataAudit> dataForAudit = null;
            if (!notValidRequest)
            {
                if (requestParameter.Pipeline.Id > 0)
                {

                    // The lookup is scoped by both Id and BankId, so an Id from another bank
                    // yields null and ends in DataNotFoundException.
                    var oldApprovalPipeline = ApprovalPipelineDBHelper.GetApprovalPipeline(requestParameter.Pipeline.Id, requestParameter.Pipeline.BankId);
                    if (oldApprovalPipeline == null)
                    {
                        throw new DataNotFoundException("Not Found Pipeline");

                    }

                    // Access starts as granted and each failing rule below turns it off; only a
                    // single check at the end throws.
                    bool accessApproval = true;
                    List<ApprovalModuleAccess> approvalAccess = null;
                    if (profile != null)
                    {
                        approvalAccess = ApprovalModuleAccessDBHelper.GetApprovalModuleAccessByUserId(profile.UserId);
                    }


                    // A caller with no profile, or with no approval-module access entries, is
                    // denied outright.
                    if (profile == null || approvalAccess == null || approvalAccess.Any() == false)
                    {
                        accessApproval = false;
                    }
                    // For any operation other than RegisterUser, the caller needs an access entry
                    // whose PipelineOperation equals the stored pipeline's OperationType.
                    if (oldApprovalPipeline.OperationType != (int)PipelineOperations.RegisterUser)
                    {
                        if (approvalAccess.All(s => s.PipelineOperation != oldApprovalPipeline.OperationType))
                        {
                            accessApproval = false;
                        }
                    }
                    else
                    {
                        // For user registration, the decision depends on the user type of the
                        // maker who created the pipeline. If that profile is not found, only the
                        // earlier rules apply.
                        var createdUserType = UserProfileDBHelper.GetUserProfile(oldApprovalPipeline.MakerId, false);
                        if (createdUserType != null)
                        {
                            // Makers of these four merchant-side types need a checker with an
                            // access entry whose PipelineOperation is 0 and a matching checker
                            // user type. Merchant and both aggregator admin types need
                            // BankAggregatorApprover, and BankMerchantsAdministrator needs
                            // Approver. Example: a Merchant maker and an Approver checker holding
                            // entry 0 is denied.
                            if (createdUserType.UserType == "BankMerchantsAdministrator" || createdUserType.UserType == "Merchant" || (createdUserType.UserType == "AggregatorMerchantAdmin" || createdUserType.UserType == "AggregatorAccountAdmin"))
                            {
                                if (approvalAccess.Any(s => s.PipelineOperation == 0) == false || ((createdUserType.UserType == "Merchant" && profile.UserType != "BankAggregatorApprover") || (createdUserType.UserType == "AggregatorMerchantAdmin" && profile.UserType != "BankAggregatorApprover") || (createdUserType.UserType == "AggregatorAccountAdmin" && profile.UserType != "BankAggregatorApprover") || (createdUserType.UserType == "BankMerchantsAdministrator" && profile.UserType != "Approver")))
                                {
                                    accessApproval = false;
                                }
                            }
                            else
                            {
                                // Makers of any other user type need a checker holding an access
                                // entry whose PipelineOperation is 1.
                                if (approvalAccess.Any(s => s.PipelineOperation == 1) == false)
                                {
                                    accessApproval = false;
                                }
                            }
                        }

                    }

                    if (accessApproval == false)
                    {
                        throw new SOLRANEXNotAuthorizedException("Not Authorized Approval Module Access");
                    }

                    // Only UnChecked or Error pipelines accept a decision; any other stored status
                    // throws with its enum name, e.g. "This pipeline is already Approved".
                    if (oldApprovalPipeline.Status != (int)PipelineStatus.UnChecked && oldApprovalPipeline.Status != (int)PipelineStatus.Error)
                    {
                        throw new SOLRANEXBusinessException(string.Format("This pipeline is already {0}", ((PipelineStatus)oldApprovalPipeline.Status).ToString()));
                    }
                    // Only Approved or Rejected trigger the replay below; any other requested
                    // status skips straight to stamping the checker's decision.
                    if (requestParameter.Pipeline.Status == (int)PipelineStatus.Approved || requestParameter.Pipeline.Status == (int)PipelineStatus.Rejected)
                    {
                        #region Execute Requests

                        // Copied from the stored record onto this operation before the branches
                        // run, so they describe the replayed request rather than the pipeline save
                        // itself.
                        PipelineOperation = (PipelineOperations)oldApprovalPipeline.OperationType;
                        PipelineAction = (PipelineActions)oldApprovalPipeline.ActionType;
                        if ((PipelineOperations)oldApprovalPipeline.OperationType == PipelineOperations.SaveMerchant)
                        {
                            SaveMerchantReq merchantReq = null;
                            try
                            {
                                // A deserialization failure leaves merchantReq null, which skips
                                // the branch and sends control to the error path through
                                // notValidRequest.
                                merchantReq = JsonConvert.DeserializeObject<SaveMerchantReq>(oldApprovalPipeline.SerializedRequest);
                            }
                            catch (Exception)
                            {
                                notValidRequest = true;
                            }
                            if (merchantReq != null)
                            {
                                //Redjenerate Logo
                                if (!string.IsNullOrWhiteSpace(merchantReq.LogoPath) &&
                                    File.Exists(merchantReq.LogoPath))
                                {
                                    // The logo bytes are reloaded from the saved path, but only
                                    // when that file still exists; otherwise Logo keeps whatever
                                    // the serialized request carried.
                                    merchantReq.Merchant.Logo = File.ReadAllBytes(merchantReq.LogoPath);
                                }
                                // Session and current user come from the checker's request, while
                                // creator and maker date are taken from the Pipeline supplied in
                                // this request.
                                merchantReq.SessionId = requestParameter.SessionId;
                                merchantReq.CurrentUserId = requestParameter.CurrentUserId;
                                merchantReq.CreatedUserID = requestParameter.Pipeline.MakerId;
                                merchantReq.MakerDate = requestParameter.Pipeline.CreationDate;
                                // The child operation inherits this operation's background-task
                                // and anonymous-access settings.
                                SaveMerchant operation = new SaveMerchant()
                                {
                                    IsBackgroundTask = IsBackgroundTask,
                                    AllowAnonymous = AllowAnonymous,
                                };
                                operation.PipelineAction = (PipelineActions)oldApprovalPipeline.ActionType;
                                // Both audit calls run on the same operation instance in this
                                // order; merchantForAudit, read below for the old logo, belongs to
                                // that instance.
                                operation.FillCurrentDataForAudit(merchantReq);
                                dataForAudit =
                                    operation.GetChangingForAudit(merchantReq, false, profile.BankId);

                                // The logo diff is rewritten as data URIs so the whole image is
                                // one readable entry. Example: logo bytes 01 02 03 become
                                // "data:image/gif;base64,AQID".
                                var logoAudit =
                                    dataForAudit.FirstOrDefault(
                                        s => s.FieldName == Common.Constants.Resources.DataAuditFields.Merchant_Logo.ToString());
                                if (logoAudit != null)
                                {

                                    if (merchantReq.Merchant.Logo != null)
                                    {
                                        logoAudit.FieldNewValue = $"data:image/gif;base64,{Convert.ToBase64String(merchantReq.Merchant.Logo)}";

                                    }
                                    if (operation.merchantForAudit != null && operation.merchantForAudit.Logo != null)
                                    {
                                        logoAudit.FieldOldValue =
                                            $"data:image/gif;base64,{Convert.ToBase64String(operation.merchantForAudit.Logo)}";
                                    }
                                    // Entries named Merchant.Logo[...] are dropped; the
                                    // Merchant_Logo entry survives because an enum name cannot
                                    // contain a bracket.
                                    dataForAudit = dataForAudit.Where(s => !s.FieldName.StartsWith("Merchant.Logo[")).ToList();
                                }
                                if (requestParameter.Pipeline.Status == (int)PipelineStatus.Approved)
                                {
                                    // Only an approval actually performs the merchant save; a
                                    // rejection only records the diff.
                                    SaveMerchantRes saveMerchantRes = operation.ExecuteOperation(merchantReq);


                                    if (saveMerchantRes.Success != SuccessEnum.Successful)
                                    {
                                        notValidRequest = true;
                                        // On failure the operation's messages are comma-joined and
                                        // the diff is discarded, so nothing is audited for a
                                        // change that did not happen.
                                        errors = string.Join(",", saveMerchantRes.Errors);
                                        dataForAudit = null;
                                    }
                                    else if (operation.PipelineAction != PipelineActions.Delete)
                                    {
                                        // After a successful add or edit, the merchant reference
                                        // id becomes the pipeline's MagicField; a delete leaves it
                                        // empty.
                                        magicfieldId = saveMerchantRes.MerchantRefId.ToString();
                                    }
                                }
                                else
                                {
                                    // On rejection of an edit or delete, the existing merchant
                                    // data is unlocked; rejecting an add touches no merchant data.
                                    if (operation.PipelineAction != PipelineActions.Add)
                                    {
                                        var merchantData = MerchantDataDBHelper.GetMerchantDataByMerchantRefId(merchantReq.Merchant.MerchantRefId);
                                        merchantData.IsLocked = false;
                                        MerchantDataDBHelper.SaveMerchantData(merchantData);
                                    }
                                }
                            }
                        }
                        else if (oldApprovalPipeline.OperationType == (int)PipelineOperations.RegisterUser)
                        {
                            // User pipelines are replayed by action: Add through RegisterUser,
                            // Edit through UpdateUser, Delete through SaveUser. Any other action
                            // runs nothing and records no diff.
                            if (oldApprovalPipeline.ActionType == (int)PipelineActions.Add)
                            {
                                RegisterUserReq registerUserReq = null;
                                try
                                {
                                    registerUserReq = JsonConvert.DeserializeObject<RegisterUserReq>(oldApprovalPipeline.SerializedRequest);
                                }
                                catch (Exception)
                                {
                                    notValidRequest = true;
                                }
                                if (registerUserReq != null)
                                {
                                    registerUserReq.SessionId = requestParameter.SessionId;
                                    registerUserReq.CurrentUserId = requestParameter.CurrentUserId;
                                    // Only the Add branch carries the maker over as creator; the
                                    // Edit and Delete branches leave CreatedUserID as
                                    // deserialized.
                                    registerUserReq.CreatedUserID = requestParameter.Pipeline.MakerId;
                                    RegisterUser operation = new RegisterUser()
                                    {
                                        IsBackgroundTask = IsBackgroundTask,
                                        AllowAnonymous = AllowAnonymous,
                                    };
                                    operation.PipelineAction = (PipelineActions)oldApprovalPipeline.ActionType;
                                    operation.FillCurrentDataForAudit(registerUserReq);
                                    // User operations are diffed with a null bank id, while
                                    // merchant and transaction operations pass the checker's
                                    // BankId.
                                    dataForAudit =
                                        operation.GetChangingForAudit(registerUserReq, false, null);
                                    if (requestParameter.Pipeline.Status == (int)PipelineStatus.Approved)
                                    {
                                        // As with merchants, a user operation runs only on
                                        // approval; on rejection only the diff is kept.
                                        var registerUserRes = operation.ExecuteOperation(registerUserReq);
                                        if (registerUserRes.Success != SuccessEnum.Successful)
                                        {
                                            notValidRequest = true;
                                            errors = string.Join(",", registerUserRes.Errors);
                                            dataForAudit = null;
                                        }
                                        else
                                        {
                                            // The created user's id is stored as the pipeline's
                                            // MagicField.
                                            magicfieldId = registerUserRes.UserId.ToString();

                                        }

                                    }
                                }
                            }
                            else if (oldApprovalPipeline.ActionType == (int)PipelineActions.Edit)
                            {
                                UpdateUserReq updateUserReq = null;
                                try
                                {
                                    // Same pattern as the Add branch, using the update request and
                                    // operation; a bad payload goes to the error path.
                                    updateUserReq = JsonConvert.DeserializeObject<UpdateUserReq>(oldApprovalPipeline.SerializedRequest);
                                }
                                catch (Exception)
                                {
                                    notValidRequest = true;
                                }
                                if (updateUserReq != null)
                                {
                                    updateUserReq.SessionId = requestParameter.SessionId;
                                    updateUserReq.CurrentUserId = requestParameter.CurrentUserId;

                                    UpdateUser operation = new UpdateUser()
                                    {
                                        IsBackgroundTask = IsBackgroundTask,
                                        AllowAnonymous = AllowAnonymous,
                                    };
                                    operation.PipelineAction = (PipelineActions)oldApprovalPipeline.ActionType;
                                    operation.FillCurrentDataForAudit(updateUserReq);
                                    dataForAudit =
                                        operation.GetChangingForAudit(updateUserReq, false, null);
                                    if (requestParameter.Pipeline.Status == (int)PipelineStatus.Approved)
                                    {
                                        var updateUserRes = operation.ExecuteOperation(updateUserReq);
                                        if (updateUserRes.Success != SuccessEnum.Successful)
                                        {
                                            notValidRequest = true;
                                            errors = string.Join(",", updateUserRes.Errors);
                                            dataForAudit = null;
                                        }
                                        else
                                        {
                                            magicfieldId = updateUserRes.UserId.ToString();

                                        }

                                    }
                                }
                            }
                            else if (oldApprovalPipeline.ActionType == (int)PipelineActions.Delete)
                            {
                                SaveUserReq saveUserReq = null;
                                try
                                {
                                    // Deletions are replayed through SaveUser with the stored
                                    // action type, which is Delete here.
                                    saveUserReq = JsonConvert.DeserializeObject<SaveUserReq>(oldApprovalPipeline.SerializedRequest);
                                }
                                catch (Exception)
                                {
                                    notValidRequest = true;
                                }
                                if (saveUserReq != null)
                                {
                                    saveUserReq.SessionId = requestParameter.SessionId;
                                    saveUserReq.CurrentUserId = requestParameter.CurrentUserId;

                                    SaveUser operation = new SaveUser()
                                    {
                                        IsBackgroundTask = IsBackgroundTask,
                                        AllowAnonymous = AllowAnonymous,
                                    };
                                    operation.PipelineAction = (PipelineActions)oldApprovalPipeline.ActionType;
                                    operation.FillCurrentDataForAudit(saveUserReq);
                                    dataForAudit =
                                        operation.GetChangingForAudit(saveUserReq, false, null);
                                    if (requestParameter.Pipeline.Status == (int)PipelineStatus.Approved)
                                    {
                                        var saveUserRes = operation.ExecuteOperation(saveUserReq);
                                        if (saveUserRes.Success != SuccessEnum.Successful)
                                        {
                                            notValidRequest = true;
                                            errors = string.Join(",", saveUserRes.Errors);
                                            dataForAudit = null;
                                        }
                                        else
                                        {
                                            magicfieldId = saveUserRes.UserId.ToString();

                                        }

                                    }
                                }

                            }
                        }
                        else if (oldApprovalPipeline.OperationType == (int)PipelineOperations.DebitCreditTransaction)
                        {
                            // Debit/credit requests follow the same deserialize, diff and
                            // execute-on-approval pattern. On success the transaction id becomes
                            // the MagicField. Operation types with no branch here are not replayed
                            // at all.
                            DebitCreditTransactionReq debitCreditTransactionReq = null;
                            try
                            {
                                debitCreditTransactionReq = JsonConvert.DeserializeObject<DebitCreditTransactionReq>(oldApprovalPipeline.SerializedRequest);
                            }
                            catch (Exception)
                            {
                                notValidRequest = true;
                            }
                            if (debitCreditTransactionReq != null)
                            {
                                debitCreditTransactionReq.SessionId = requestParameter.SessionId;
                                debitCreditTransactionReq.CurrentUserId = requestParameter.CurrentUserId;
                                DebitCreditTransaction operation = new DebitCreditTransaction()
                                {
                                    IsBackgroundTask = IsBackgroundTask,
                                    AllowAnonymous = AllowAnonymous,
                                };
                                operation.PipelineAction = (PipelineActions)oldApprovalPipeline.ActionType;
                                operation.FillCurrentDataForAudit(debitCreditTransactionReq);
                                dataForAudit =
                                    operation.GetChangingForAudit(debitCreditTransactionReq, false, profile.BankId);
                                if (requestParameter.Pipeline.Status == (int)PipelineStatus.Approved)
                                {
                                    var debitCreditTransactionRes = operation.ExecuteOperation(debitCreditTransactionReq);
                                    if (debitCreditTransactionRes.Success != SuccessEnum.Successful)
                                    {
                                        notValidRequest = true;
                                        errors = string.Join(",", debitCreditTransactionRes.Errors);
                                        dataForAudit = null;
                                    }
                                    else
                                    {
                                        magicfieldId = debitCreditTransactionRes.TransactionId.ToString();

                                    }

                                }
                            }
                        }
                        #endregion
                    }
                    // Failure path: record the error, return the stored pipeline to UnChecked so
                    // it can be decided again, then throw so no checker stamp, response success or
                    // audit log is written.
                    if (notValidRequest)
                    {
                        if (string.IsNullOrWhiteSpace(errors))
                        {
                            // Used when deserialization failed, since that path sets no messages.
                            errors = "Can't save Approve Pipeline";
                        }
                        #region Save Error
                        // The error row is tied to the stored pipeline and the checker who
                        // attempted the decision.
                        ApprovalPipelineErrorsDBHelper.SaveApprovalPipelineError(new ApprovalPipelineErrors()
                        {
                            MessageError = errors,
                            PipelineId = oldApprovalPipeline.Id,
                            RequestDate = DateTime.Now,
                            CheckerId = profile.UserId,
                        });

                        #endregion

                        #region Save Unchecked Status
                        oldApprovalPipeline.Status = (int)PipelineStatus.UnChecked;
                        ApprovalPipelineDBHelper.SaveApprovalPipeline(oldApprovalPipeline);
                        #endregion
                        throw new SOLRANEXBusinessException(errors);
                    }
                    // Success path: the checker's id, the time, the requested status and the
                    // reject reason are written onto the stored record, not the incoming one.
                    oldApprovalPipeline.CheckerId = profile.UserId;
                    oldApprovalPipeline.CheckingDate = DateTime.Now;
                    oldApprovalPipeline.Status = requestParameter.Pipeline.Status;
                    oldApprovalPipeline.RejectReason = requestParameter.Pipeline.RejectReason;
                    if (dataForAudit != null)
                    {
                        // The diff is kept as JSON on the record; it is null when no replay ran,
                        // so a previously stored value is left as it was.
                        oldApprovalPipeline.OldDataUpdateSerialized =
                            JsonConvert.SerializeObject(dataForAudit);
                    }
                    // Swapping in the stored record makes the save below write the loaded pipeline
                    // with only these fields changed, ignoring everything else the checker sent.
                    requestParameter.Pipeline = oldApprovalPipeline;
                    if (!string.IsNullOrWhiteSpace(magicfieldId))
                    {
                        requestParameter.Pipeline.MagicField = magicfieldId;
                    }

                }
                else
                {

                    // A newly submitted pipeline is always stored as UnChecked, whatever status
                    // the request carried.
                    requestParameter.Pipeline.Status = (int)PipelineStatus.UnChecked;
                }
                // Both paths end here; the id returned by the save is what the response and the
                // audit log refer to.
                responseParameter.PipelineId = ApprovalPipelineDBHelper.SaveApprovalPipeline(requestParameter.Pipeline);

                responseParameter.Success = SuccessEnum.Successful;
                // For a new pipeline magicfieldId and dataForAudit are still null, so only the
                // pipeline id is logged with the caller's bank.
                SaveAuditLogData(requestParameter, profile, responseParameter.PipelineId, true, magicfieldId, dataForAudit, profile.BankId);
            }
        }
        #endregion
    }

    /// <summary>
    /// Closes the generic search operation over its own request and response message types, the
    /// same way SaveApprovalPipeline closes its generic base.
    /// </summary>
    public class SearchApprovalBatchDetail : SearchApprovalBatchDetail<SearchApprovalBatchDetailReq, SearchApprovalBatchDetailRes>
    {

    }
}
