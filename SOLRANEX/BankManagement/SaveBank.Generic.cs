/*
 * Saves a bank and its configuration inside one transaction scope. It then brings the related
 * records in line with the request: host links, transaction routes, configuration parameters,
 * on-us BINs, data transfer settings, default fees for a new bank, and a Tahweel scheme held by
 * the PWMS service. The class overrides the TransformOperationBase hooks: ValidateRequest checks
 * only the mVisaBin format, Execute does the saving, and AfterExecute reloads configuration.
 * Execute saves the bank first because every later step keys its rows on the returned BankId. Any
 * throw, and the early returns on a failed scheme delete, leave the scope without Complete, so the
 * ambient transaction is not committed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using Framework.Core;
using Common.Message;
using Common.Message.BankMessages;
using Framework.Definitions;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;
using SOLRANEX.DBHelper;
using Common.Exceptions;
using System.Transactions;
using Framework.Manager;
using Common.Constants;
using Common.Constants.Resources;
using Common.Message.TransactionRouteMessages;
using Common.Message.IntegrationMessages.PWMS;
using SOLRANEX.Utilities;
using SOLRANEX.HostsCommunicatorEngine;
using SOLRANEX.Security;

namespace SOLRANEX.BankManagement
{
    /// <summary>
    /// T and R are constrained to the save-bank request and response types with public
    /// parameterless constructors, so the base class can create them.
    /// </summary>
    public class SaveBank<T, R> : TransformOperationBase<T, R>
        where T : SaveBankReq, new()
        where R : SaveBankRes, new()
    {
        /// <summary>
        /// Validate requestParameter
        /// Throw SOLRANEXSystemException in case mVisaBin is set and is not 8 digits
        /// </summary>
        /// <param name="requestParameter"></param>
        protected override void ValidateRequest(T requestParameter)
        {

            // BankConfiguration is dereferenced without a null check, so this validation expects
            // every request to carry a configuration object.
            string mVisaBin = requestParameter.BankConfiguration.mVisaBin;

            // Null, empty and whitespace-only values all return here, so a bank may be saved with
            // no mVisaBin; "   " passes as if it were empty.
            if (string.IsNullOrWhiteSpace(mVisaBin))
            {
                // Allow empty mVisaBin
                return;
            }

            // Both rules must hold. "12345678" passes, "1234567" fails on length, and "1234abcd"
            // fails because 'a' is not a digit.
            bool isValidmVisaBin = mVisaBin.Length == 8 && mVisaBin.All(char.IsDigit);
            if (!isValidmVisaBin)
            {
                // Throwing here stops the operation before Execute runs, so nothing has been
                // written yet.
                throw new SOLRANEXSystemException(MwServerConstants.InvalidmVisaBin);
            }
        }

        /// <summary>
        /// Perform generic preparation methods before executing the service
        /// </summary>
        protected override void BeforeExecute(T requestParameter, R responseParameter)
        {
            // Adds nothing beyond the base preparation; it exists only as an override point.
            base.BeforeExecute(requestParameter, responseParameter);
        }

        /// <summary>
        /// Perform required steps on the request parameter and fill response parameter
        /// </summary>
        protected override void Execute(T requestParameter, R responseParameter)
        {
            // Every database write below runs under this scope and is committed only if
            // scope.Complete() is reached at the end. Leaving the block by an exception or by
            // return disposes the scope uncompleted.
            using (var scope = new TransactionScope()) // Rollback Scope
            {

                // A bank with Id 0 is treated as new throughout Execute: it skips the
                // old-configuration lookup here and gets default parameters and fees further down.
                Bank bank = requestParameter.Bank;
                string oldmVisaBin = null;
                // Existing banks read their current configuration from the cache, not from the
                // request, so the mVisaBin uniqueness check later can tell whether the BIN is
                // being changed.
                if (bank.Id > 0)
                {
                    BankConfiguration oldConfiguration = CacheManager.Instance.GetBankConfiguration(bank.Id);
                    if (oldConfiguration != null)
                    {
                        // If the cache has no configuration for this id, oldmVisaBin stays null
                        // and any non-blank BIN in the request counts as changed.
                        oldmVisaBin = oldConfiguration.mVisaBin;
                    }
                    // The points host must be one of the hosts already linked to this bank. For
                    // example, with linked HostRefIds {5, 7}, a HostRefIdForPoints of 9 is cleared
                    // to null instead of being saved.
                    if (requestParameter.BankConfiguration != null && requestParameter.BankConfiguration.HostRefIdForPoints != null)
                    {
                        var hostbyBank = BankHostsDBHelper.GetAllBankHostByBankId(requestParameter.Bank.Id);
                        // A null or empty host list also clears the value, because no host can
                        // then match.
                        if (hostbyBank == null || !hostbyBank.Any() || !hostbyBank.Any(s => s.HostRefId == requestParameter.BankConfiguration.HostRefIdForPoints.Value))
                            requestParameter.BankConfiguration.HostRefIdForPoints = null;
                    }
                }

                // The host list is rebuilt only when the global environment name equals UAT; in
                // other environments the BankHostsEnabled list sent by the caller is used as is.
                if (Common.Constants.Resources.SOLRANEX_App_GlobalResources.EnvironmentName == Common.Constants.EnvironmentName.UAT.ToString())
                {
                    // Overwrites whatever host list the request carried with the hosts stored for
                    // this bank, so the MiGS handling below starts from the database state.
                    requestParameter.BankHostsEnabled = BankHostsDBHelper.GetBankHostByBankId(requestParameter.Bank.Id);
                    // When either the e-commerce or the POS MiGS flag is on, both MiGS host
                    // entries that exist are appended as enabled hosts, so the later host sync
                    // will link them to the bank.
                    if (requestParameter.BankConfiguration.Ecommerce_ICS_IsMiGS || requestParameter.BankConfiguration.Pos_ICS_IsMiGS)
                    {
                        // A MiGS entry is added only if a host master with that message format
                        // exists; a missing one is skipped silently.
                        var hostConfiguration = HostsDBHelper.GetHostMasterByMessageFormat((int)Common.Constants.MessageFormat.MIGSV2);
                        if (hostConfiguration != null)
                        {
                            requestParameter.BankHostsEnabled.Add(new BankHostVM
                            {
                                BankId = (int)requestParameter.Bank.Id,
                                IsEnabled = true,
                                CommunicationMessageFormatId = (int)Common.Constants.MessageFormat.MIGSV2,
                                CreateDate = DateTime.Now,
                                HostName = hostConfiguration.HostName,
                                HostRefId = hostConfiguration.HostRefId
                            });
                        }
                        var migsHostConfiguration = HostsDBHelper.GetHostMasterByMessageFormat((int)Common.Constants.MessageFormat.ICSMIGSEData);
                        if (migsHostConfiguration != null)
                        {
                            requestParameter.BankHostsEnabled.Add(new BankHostVM
                            {
                                BankId = (int)requestParameter.Bank.Id,
                                IsEnabled = true,
                                CommunicationMessageFormatId = (int)Common.Constants.MessageFormat.ICSMIGSEData,
                                CreateDate = DateTime.Now,
                                HostName = migsHostConfiguration.HostName,
                                HostRefId = migsHostConfiguration.HostRefId
                            });
                        }
                    }
                    else if (!requestParameter.BankConfiguration.Ecommerce_ICS_IsMiGS && !requestParameter.BankConfiguration.Pos_ICS_IsMiGS)
                    {
                        // With both MiGS flags off, the bank must have no enabled hosts left. If
                        // any enabled host remains, the whole save is refused before the bank row
                        // is written.
                        if (requestParameter.BankHostsEnabled.Any(x => x.IsEnabled))
                        {
                            throw new SOLRANEXBusinessException("Can't disable both Ecommerce and POS on this bank. There are hosts already assigned to merchants.");
                        }
                        // Marks every loaded host disabled, so the enabled-host sets used in the
                        // sync further down become empty.
                        requestParameter.BankHostsEnabled.ForEach(t => { t.IsEnabled = false; });
                    }
                }

                // Saves the bank row and returns its id. For a new bank this is the freshly
                // assigned id, and every following insert uses it.
                responseParameter.BankId = BankDBHelper.SaveBank(bank);

                // The uniqueness query runs only for a non-blank BIN that differs from the cached
                // one. Re-saving a bank with its unchanged BIN "12345678" skips the check, so the
                // bank is not rejected against its own row.
                if (
                    // check that bin is not empty
                    !string.IsNullOrWhiteSpace(requestParameter.BankConfiguration.mVisaBin)

                    // Check if bin is changed (or set for the first time)
                    && oldmVisaBin != requestParameter.BankConfiguration.mVisaBin

                    // bin should be checked to be unique
                    && !BankConfigurationDBHelper.CheckmVisaBinUnique(requestParameter.BankConfiguration.mVisaBin)
                )
                {
                    // This throw comes after SaveBank, so the bank write is undone only because
                    // the scope is never completed.
                    throw new SOLRANEXBusinessException(string.Format("{0} already Exist", mVisaConstants.mVisaBin));
                }

                // Links the configuration to the id returned above; for a new bank the request
                // could not carry this id beforehand.
                requestParameter.BankConfiguration.BankId = responseParameter.BankId;
                // The configuration is saved with HostRefIdForPoints possibly cleared earlier in
                // this method.
                BankConfigurationDBHelper.SaveBankConfiguration(requestParameter.BankConfiguration);


                // The steps in this block run only when SaveBank returned a positive id.
                if (responseParameter.BankId > 0)
                {
                    // Each of the three named parameters is updated only when the request gives a
                    // non-blank value and a parameter row already exists for the bank. No row is
                    // created here, and a blank value leaves the stored one unchanged.
                    if (!string.IsNullOrWhiteSpace(requestParameter.MerchantAppName))
                    {
                        ConfParameter confParameterApp = Framework.Manager.SysConfigurationManager.GetMerchantAppName(requestParameter.Bank.Id);
                        if (confParameterApp != null)
                        {
                            confParameterApp.ParamValue = Convert.ToString(requestParameter.MerchantAppName);
                            ConfParamDBHelper.SaveConfParameter(confParameterApp);
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(requestParameter.DefaultCurrencyCode))
                    {
                        ConfParameter confParameterConf = Framework.Manager.SysConfigurationManager.GetDefaultCurrency(requestParameter.Bank.Id);
                        if (confParameterConf != null)
                        {
                            confParameterConf.ParamValue = Convert.ToString(requestParameter.DefaultCurrencyCode);
                            ConfParamDBHelper.SaveConfParameter(confParameterConf);
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(requestParameter.LinkedAppName))
                    {
                        // The linked-app parameter has no dedicated getter, so it is picked by key
                        // from all of the bank's parameters; FirstOrDefault yields null when the
                        // key is absent.
                        ConfParameter confParameterLinkedApp = Framework.Manager.SysConfigurationManager.GetConfParametersByBank(requestParameter.Bank.Id)
                            .Where(x => x.ParamKey == ConfParameterConstants.LinkedAppName).FirstOrDefault();
                        if (confParameterLinkedApp != null)
                        {
                            confParameterLinkedApp.ParamValue = Convert.ToString(requestParameter.LinkedAppName);
                            ConfParamDBHelper.SaveConfParameter(confParameterLinkedApp);
                        }
                    }

                    // Host synchronisation runs only when the request lists hosts and the bank
                    // already has stored hosts. A bank with no stored hosts gets no host rows from
                    // this block.
                    if (requestParameter.BankHostsEnabled != null && requestParameter.BankHostsEnabled.Count > 0)
                    {
                        var activeHostsInDb = BankHostsDBHelper.GetBankHostByBankId(responseParameter.BankId);
                        if (activeHostsInDb != null && activeHostsInDb.Count > 0)
                        {
                            #region Disable Inactive Bank Host
                            // Set difference of enabled HostRefIds: stored hosts that the request
                            // no longer enables. For example, stored {10, 20, 30} and requested
                            // {20, 40} give {10, 30}. Except also removes duplicates.
                            var otherBanksHostWithSameHostRefIds = (activeHostsInDb.Where(t => t.IsEnabled).Select(s => s.HostRefId))
                                                   .Except(requestParameter.BankHostsEnabled.Where(t => t.IsEnabled).Select(s => s.HostRefId)).ToList();
                            // Routes are deleted before the bank-host rows, so no route is left
                            // pointing at a host the bank no longer has.
                            if (otherBanksHostWithSameHostRefIds.Any())
                            {
                                // Loads this bank's routes once and filters them in memory for
                                // each removed host.
                                var transactionRoutes = TransactionRouteDBHelper.GetTransactionRoutes(null, requestParameter.Bank.Id);
                                if (transactionRoutes != null)
                                {
                                    foreach (int hostRefId in otherBanksHostWithSameHostRefIds)
                                    {
                                        var deletedHostTransactionRouteList = transactionRoutes.Where(x => x.HostRefId == hostRefId);
                                        foreach (var item in deletedHostTransactionRouteList)
                                        {
                                            TransactionRouteDBHelper.DeleteTransactionRoute(item.Id);
                                        }
                                    }
                                }
                            }
                            // Runs even when the route list came back null, so the host links are
                            // removed in either case.
                            foreach (int hostRefId in otherBanksHostWithSameHostRefIds)
                            {
                                BankHostsDBHelper.DeleteBankHost(hostRefId, responseParameter.BankId);
                            }
                            #endregion

                            #region Add or Update Bank Host
                            // Requested enabled hosts minus stored enabled ones. With the example
                            // above, {20, 40} minus {10, 20, 30} leaves {40} to be added.
                            var activeHostsInMessage = requestParameter.BankHostsEnabled.Where(t => t.IsEnabled).Select(s => s.HostRefId);

                            var bankHostsToBeAdded = activeHostsInMessage.Except(activeHostsInDb.Where(t => t.IsEnabled).Select(s => s.HostRefId));

                            SearchTransactionRouteReq searchTransactionRouteReq = new SearchTransactionRouteReq { BankId = responseParameter.BankId };
                            // DisplayLength set to int.MaxValue makes the paged search return
                            // every route of the bank in one list.
                            searchTransactionRouteReq.DisplayLength = int.MaxValue;
                            var oldtransactionRouteList = TransactionRouteDBHelper.SearchRoutes(searchTransactionRouteReq);

                            foreach (var item in bankHostsToBeAdded)
                            {
                                // Each BIN of a newly added host needs a route from this bank to
                                // that host.
                                var binHosts = HostBINsDBHelper.SelectHostBINListByHostRefId(item);
                                foreach (var BinHost in binHosts)
                                {
                                    // A BIN may route to only one host per bank. If BIN 400000
                                    // already routes to host 20 while host 40 is being added with
                                    // the same BIN, the save fails and the scope is not completed.
                                    if (oldtransactionRouteList.Any(x => x.BankId == responseParameter.BankId && x.HostRefId != item && x.Bin == BinHost.BIN.ToString()))
                                    {
                                        throw new SOLRANEXBusinessException("This BIN " + BinHost.BIN + " is already exist in transaction routes with another host");

                                    }
                                    else if (!oldtransactionRouteList.Any(x => x.BankId == responseParameter.BankId && x.HostRefId == item && x.Bin == BinHost.BIN.ToString()))
                                    {
                                        // A route is inserted only when no route for the same
                                        // bank, host and BIN exists, so rerunning the save does
                                        // not create duplicates.
                                        TransactionRouteDBHelper.SaveTransactionRoute(new TransactionRoute { BankId = responseParameter.BankId, Bin = BinHost.BIN.ToString(), HostRefId = item });
                                    }
                                }
                                // The host link is stored after all of its BINs pass, so a BIN
                                // conflict throws before the link is written.
                                BankHostsDBHelper.SaveBankHost(new BankHost
                                {
                                    BankId = (int)responseParameter.BankId,
                                    HostRefId = item,
                                    CreateDate = DateTime.Now
                                });
                            }
                            #endregion
                        }
                    }

                    // The MDR-exceptional flag is written as its string form, and only into a
                    // parameter row that already exists for the bank.
                    var exceptionalParamInDb = Framework.Manager.SysConfigurationManager.GetBankMDRExp(responseParameter.BankId);
                    if (exceptionalParamInDb != null)
                    {
                        exceptionalParamInDb.ParamValue = Convert.ToString(requestParameter.IsMDRExceptional);
                        ConfParamDBHelper.SaveConfParameter(exceptionalParamInDb);
                    }

                    // Transfer settings are saved only when auto-generation is enabled; otherwise
                    // the request's DataTransferFile is ignored.
                    if (requestParameter.DataTransferFile != null && requestParameter.DataTransferFile.AutoGeneratedEnabled)
                    {
                        requestParameter.DataTransferFile.BankId = responseParameter.BankId;
                        // Encrypt Sftp Passowrd with key
                        if (!String.IsNullOrWhiteSpace(requestParameter.DataTransferFile.SftpPassword))
                        {
                            // The entered password is replaced by the output of EncryptData before
                            // saving, so the stored record never holds the entered text. A blank
                            // password is saved unchanged.
                            requestParameter.DataTransferFile.SftpPassword = RC4DataEncryption.EncryptData(requestParameter.DataTransferFile.SftpPassword);
                        }
                        DataTransferFileDbHelper.SaveDataTransferFile(requestParameter.DataTransferFile);
                    }

                    // A second pass over the hosts re-reads the stored host rows and computes the
                    // removed and added sets again against those rows.
                    if (requestParameter.BankHostsEnabled != null && requestParameter.BankHostsEnabled.Count > 0)
                    {
                        // The read happens after the earlier deletes and inserts, so the sets here
                        // reflect the rows as they now stand.
                        var activeHostsInDb = BankHostsDBHelper.GetBankHostByBankId(responseParameter.BankId);
                        if (activeHostsInDb != null && activeHostsInDb.Count > 0)
                        {
                            var bankHostsToBeDeleted = (activeHostsInDb.Where(t => t.IsEnabled).Select(s => s.HostRefId))
                                                        .Except(requestParameter.BankHostsEnabled.Where(t => t.IsEnabled).Select(s => s.HostRefId));

                            // Unlike the earlier region, this loop removes the host links without
                            // touching their transaction routes.
                            foreach (int hostRefId in bankHostsToBeDeleted)
                            {
                                BankHostsDBHelper.DeleteBankHost(hostRefId, responseParameter.BankId);
                            }

                            // Same set difference as above: requested enabled hosts not yet
                            // enabled in the stored rows.
                            var bankHostsToBeAdded = requestParameter.BankHostsEnabled.Where(t => t.IsEnabled).Select(s => s.HostRefId)
                                                        .Except(activeHostsInDb.Where(t => t.IsEnabled).Select(s => s.HostRefId));
                            SearchTransactionRouteReq searchTransactionRouteReq = new SearchTransactionRouteReq { BankId = responseParameter.BankId };
                            searchTransactionRouteReq.DisplayLength = int.MaxValue;
                            var oldtransactionRouteList = TransactionRouteDBHelper.SearchRoutes(searchTransactionRouteReq);

                            foreach (var item in bankHostsToBeAdded)
                            {
                                var binHosts = HostBINsDBHelper.SelectHostBINListByHostRefId(item);
                                foreach (var BinHost in binHosts)
                                {
                                    // Inserts a route for any BIN of an added host that has no
                                    // route for this bank and host yet.
                                    if (!oldtransactionRouteList.Any(x => x.BankId == responseParameter.BankId && x.HostRefId == item && x.Bin == BinHost.BIN.ToString()))
                                    {
                                        TransactionRouteDBHelper.SaveTransactionRoute(new TransactionRoute { BankId = responseParameter.BankId, Bin = BinHost.BIN.ToString(), HostRefId = item });
                                    }
                                    else if (!oldtransactionRouteList.Any(x => x.BankId == responseParameter.BankId && x.HostRefId == item && x.Bin == BinHost.BIN.ToString())
                                        && oldtransactionRouteList.Any(x => x.BankId == responseParameter.BankId && x.HostRefId != item && x.Bin == BinHost.BIN.ToString()))
                                    {
                                        throw new SOLRANEXBusinessException("This BIN " + BinHost.BIN + " is already exist in transaction routes with another host");

                                    }

                                }
                                // Links each added host to the bank once its BINs have been
                                // processed.
                                BankHostsDBHelper.SaveBankHost(new BankHost
                                {
                                    BankId = (int)responseParameter.BankId,
                                    HostRefId = item,
                                    CreateDate = DateTime.Now
                                });
                            }
                        }

                    }
                }

                // On-us BINs are saved only when the configuration flags the bank as on-us and the
                // list is non-empty. Each entry is stamped with the saved bank id first.
                if (requestParameter.BankConfiguration.ISBinOnus && requestParameter.OnusBinList != null && requestParameter.OnusBinList.Any())
                {
                    foreach (var onusBinList in requestParameter.OnusBinList)
                    {
                        onusBinList.BankId = responseParameter.BankId;
                        BankBinOnusDBHelper.SaveBankOnusBin(onusBinList);
                    }
                }
                // Setup for a new bank: the bank-less (global) parameter set is copied into rows
                // owned by the new id.
                if (bank.Id == 0)
                {
                    foreach (var parameter in SysConfigurationManager.GetConfParametersByBank(null))
                    {
                        // Two keys take the request's value instead of the global one. The default
                        // currency is overridden only when the environment name is Production;
                        // elsewhere the global currency is copied.
                        if (parameter.ParamKey == ConfParameterConstants.MerchantAppName)
                            parameter.ParamValue = requestParameter.MerchantAppName;
                        else if (parameter.ParamKey == ConfParameterConstants.DefaultCurrencyCode &&
                            Common.Constants.Resources.SOLRANEX_App_GlobalResources.EnvironmentName == Common.Constants.EnvironmentName.Production.ToString())
                            parameter.ParamValue = requestParameter.DefaultCurrencyCode;
                        // A new ConfParameter is built for each copy rather than reusing the
                        // global object, so the global rows keep their own BankId.
                        ConfParamDBHelper.SaveConfParameter(new ConfParameter { BankId = responseParameter.BankId, ParamKey = parameter.ParamKey, ParamValue = parameter.ParamValue, IsEncrypted = parameter.IsEncrypted });
                    }

                    // Runs after the parameter copies above, so it acts on parameter rows that now
                    // exist for this bank.
                    ConfParamDBHelper.UpdateMerchantIdsRange(responseParameter.BankId);

                    // Payment Methods
                    Fees fees = new Fees()
                    {
                        BankId = responseParameter.BankId,PercentMax = 0,FlatFee = 0,PercentMin = 0,Percentage = 0,IsSystem = true
                    };
                    // Two all-zero fee templates are saved for every fee type value, one with
                    // IsSystem true and one with IsSystem false. The same two objects are reused,
                    // with only TypeValue changed per value.
                    Fees feesMerchant = new Fees()
                    {
                        BankId = responseParameter.BankId,PercentMax = 0,FlatFee = 0,PercentMin = 0,Percentage = 0,IsSystem = false
                    };
                    // One assignment sets the Type on both templates, so the system and merchant
                    // rows always agree.
                    fees.Type = feesMerchant.Type = (int)FeesType.TransactionFee;

                    // Enum.GetValues walks every member of the enum. An enum with 3 members leads
                    // to 6 SaveFees calls, merchant first and then system.
                    foreach (FeesConstants.FessPosTransactionType transactionType in Enum.GetValues(typeof(FeesConstants.FessPosTransactionType)))
                    {
                        feesMerchant.TypeValue = fees.TypeValue = (int)transactionType;
                        FeesDBHelper.SaveFees(feesMerchant);
                        FeesDBHelper.SaveFees(fees);
                    }

                    foreach (FeesConstants.FessTahweelTransactionType transactionType in Enum.GetValues(typeof(FeesConstants.FessTahweelTransactionType)))
                    {
                        feesMerchant.TypeValue = fees.TypeValue = (int)transactionType;
                        FeesDBHelper.SaveFees(feesMerchant);
                        FeesDBHelper.SaveFees(fees);
                    }

                    foreach (FeesConstants.FessmVisaTransactionType transactionType in Enum.GetValues(typeof(FeesConstants.FessmVisaTransactionType)))
                    {
                        feesMerchant.TypeValue = fees.TypeValue = (int)transactionType;
                        FeesDBHelper.SaveFees(feesMerchant);
                        FeesDBHelper.SaveFees(fees);
                    }

                    foreach (FeesConstants.FessMeezaTransactionType transactionType in Enum.GetValues(typeof(FeesConstants.FessMeezaTransactionType)))
                    {
                        feesMerchant.TypeValue = fees.TypeValue = (int)transactionType;
                        FeesDBHelper.SaveFees(feesMerchant);
                        FeesDBHelper.SaveFees(fees);
                    }

                    foreach (FeesConstants.FeesSMSType smsType in Enum.GetValues(typeof(FeesConstants.FeesSMSType)))
                    {
                        feesMerchant.TypeValue = fees.TypeValue = (int)smsType;
                        FeesDBHelper.SaveFees(feesMerchant);
                        FeesDBHelper.SaveFees(fees);
                    }
                    fees.Type = feesMerchant.Type = (int)FeesType.SMS;

                    foreach (FeesConstants.FessSubscriptionType TransactionType in Enum.GetValues(typeof(FeesConstants.FessSubscriptionType)))
                    {
                        feesMerchant.TypeValue = fees.TypeValue = (int)TransactionType;
                        FeesDBHelper.SaveFees(feesMerchant);
                        FeesDBHelper.SaveFees(fees);
                    }
                }

                // A missing scheme is replaced by an empty one so CubeBankId can always be set and
                // passed to the delete and save calls below.
                if (requestParameter.SchemeInfo == null)
                {
                    requestParameter.SchemeInfo = new TahweelScheme();
                }
                requestParameter.SchemeInfo.CubeBankId = responseParameter.BankId;
                // Save or Delete Scheme
                if (requestParameter.IsDeleteScheme)
                {
                    // Deleting a scheme starts at PWMS; the local scheme row is removed only after
                    // PWMS reports success.
                    DeleteTahweelSchemeReq deleteTahweelSchemeReq = new DeleteTahweelSchemeReq();
                    deleteTahweelSchemeReq.CubeBankId = responseParameter.BankId;
                    deleteTahweelSchemeReq.ChannelId = CubePwmsChannelId;
                    // The hash input holds exactly the bank id and channel id; ComposeData builds
                    // the string that is hashed with the secret key, so these must match what PWMS
                    // expects for a delete.
                    var secureHashDic = new Dictionary<string, string>();
                    secureHashDic.Add(SecureHashKeys.CubeBankId.ToString(), responseParameter.BankId.ToString());
                    secureHashDic.Add(SecureHashKeys.ChannelId.ToString(), CubePwmsChannelId.ToString());
                    var secureHashData = SecureHashGenerator.ComposeData(secureHashDic);
                    deleteTahweelSchemeReq.SecureHash = SecureHash.GenerateSecureHash(secureHashData, CubePwmsSecretKey);
                    var deleteTahweelSchemeRes = PWMSCommunicator.Instance.SendRequest<DeleteTahweelSchemeRes>(deleteTahweelSchemeReq, PWMSCommunicatorActions.TahweelSchemeDelete, Common.Constants.CUBELang.EN);
                    if (deleteTahweelSchemeRes != null && deleteTahweelSchemeRes.Success)
                    {
                        //Delete Tahweel Scheme
                        TahweelSchemeDBHelper.DeleteTahweelSchemeByBankId(requestParameter.SchemeInfo.CubeBankId);
                    }
                    else if (deleteTahweelSchemeRes != null)
                    {
                        responseParameter.Errors = new List<string>();
                        responseParameter.Errors.Add(deleteTahweelSchemeRes.Message);
                        responseParameter.Success = SuccessEnum.Failure;
                        return;
                    }
                    else
                    {
                        // No response at all is reported as Failure with no error text, and the
                        // transaction is likewise left uncommitted.
                        responseParameter.Success = SuccessEnum.Failure;
                        return;
                    }
                }
                else if (requestParameter.SchemeInfo != null && requestParameter.SchemeInfo.SchemeClientId != null && requestParameter.BankConfiguration != null && requestParameter.BankConfiguration.DigQR_IsTahweel)
                {
                    // Send Save Scheme to PWMS
                    SaveTahweelSchemeReq saveTahweelSchemeReq = new SaveTahweelSchemeReq();
                    // Saving goes to PWMS only when a SchemeClientId is given and the
                    // configuration has DigQR_IsTahweel set. The request copies the scheme fields,
                    // with the saved bank id as CubeBankId.
                    saveTahweelSchemeReq.CubeBankId = responseParameter.BankId;
                    saveTahweelSchemeReq.SchemeClientId = requestParameter.SchemeInfo.SchemeClientId;
                    saveTahweelSchemeReq.TahweelBankId = requestParameter.SchemeInfo.TahweelBankId;
                    saveTahweelSchemeReq.TahweelSchemeId = requestParameter.SchemeInfo.TahweelSchemeId;
                    saveTahweelSchemeReq.TahweelSchemeName = requestParameter.SchemeInfo.TahweelSchemeName;
                    saveTahweelSchemeReq.ChannelId = CubePwmsChannelId;
                    saveTahweelSchemeReq.ZMKKey = requestParameter.SchemeInfo.ZMKKey;
                    // The save hash covers bank id, scheme client id and channel id. Other fields
                    // such as ZMKKey are sent but are not part of the hash.
                    var secureHashDic = new Dictionary<string, string>();
                    secureHashDic.Add(SecureHashKeys.CubeBankId.ToString(), responseParameter.BankId.ToString());
                    secureHashDic.Add(SecureHashKeys.SchemeClientId.ToString(), requestParameter.SchemeInfo.SchemeClientId);
                    secureHashDic.Add(SecureHashKeys.ChannelId.ToString(), CubePwmsChannelId.ToString());
                    var secureHashData = SecureHashGenerator.ComposeData(secureHashDic);
                    saveTahweelSchemeReq.SecureHash = SecureHash.GenerateSecureHash(secureHashData, CubePwmsSecretKey);
                    // The local scheme row is written only after PWMS accepts the scheme, so the
                    // local copy follows the remote state.
                    var saveSchemeRes = PWMSCommunicator.Instance.SendRequest<SaveTahweelSchemeRes>(saveTahweelSchemeReq, PWMSCommunicatorActions.SaveTahweelScheme, Common.Constants.CUBELang.EN);
                    if (saveSchemeRes != null && saveSchemeRes.Success)
                    {
                        // Save Tahweel Scheme
                        TahweelSchemeDBHelper.SaveTahweelScheme(requestParameter.SchemeInfo);
                    }
                    else
                    {
                        // A rejection with no message falls back to this fixed text. The throw
                        // ends the operation with every write in the scope uncommitted.
                        string error = "Error in saving Meeza Digital scheme.";
                        if (saveSchemeRes != null && !String.IsNullOrWhiteSpace(saveSchemeRes.Message))
                        {
                            error = saveSchemeRes.Message;
                        }
                        throw new SOLRANEXBusinessException(error);
                    }
                }

                // The only point where the transaction is marked to commit; it is reached only
                // when every step above succeeded or was skipped.
                scope.Complete();
            }
            // Set after the scope is disposed, so it runs only on the path that reached Complete;
            // the early returns above skip it.
            responseParameter.Success = SuccessEnum.Success;
        }

        /// <summary>
        /// Perform generic preparation methods after executing the service
        /// </summary>
        protected override void AfterExecute(T requestParameter, R responseParameter)
        {
            // Reloads the configuration parameters after the save so the values written above,
            // including a new bank's copied parameters, are picked up.
            SysConfigurationManager.ReloadAllConfParameters();
            // Re-initialises the server instance from the application's physical path so its state
            // reflects the saved bank.
            MWServer.Instance.InitMWServer(System.Web.Hosting.HostingEnvironment.ApplicationPhysicalPath);
        }

    }
}
