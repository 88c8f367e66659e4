/*
 * Looks up one bank by id, code or name and fills the response with that bank and the data tied to
 * it. The response always gets an SMS template, and ends marked as a success. Hosts, configuration
 * parameters, scheme, bank configuration, data transfer file and bin list are added only when a
 * bank with a positive id was found. The non-generic class fixes the request and response types.
 * The generic class holds the logic in the Execute override.
 */
using System.Linq;
using SOLRANEX.Utilities;

namespace SOLRANEX.BankManagement
{
    /// <summary>
    /// Get bank information by bank id or bank code or bank name. (Information related to bank details, bank configuration info, current bank hosts , all bank hosts, merchant app name, default currency, linked app name and other critical information.)
    /// </summary>
    public class FetchBank : FetchBank<Common.Message.BankMessages.FetchBankReq, Common.Message.BankMessages.FetchBankRes>
    {
    }
    /// <summary>
    /// FetchBank operation accepts request message type(<typeparamref name="T"/>) as Common.Message.BankMessages.FetchBankReq and response message type(<typeparamref name="R"/>) as Common.Message.BankMessages.FetchBankRes. Get bank information by bank id or bank code or bank name. (Information related to bank details, bank configuration info, current bank hosts , all bank hosts, merchant app name, default currency, linked app name and other critical information.)
    /// </summary>
    public class FetchBank<T, R> : Framework.Core.TransformOperationBase<T, R>
        where T : Common.Message.BankMessages.FetchBankReq, new()
        where R : Common.Message.BankMessages.FetchBankRes, new()
    {
        /// <summary>
        /// Primary place to execute operation processing logic.
        /// </summary>
        protected override void Execute(T requestParameter, R responseParameter)
        {
            // A positive BankId takes priority even when a code or name is also given. For
            // example, BankId 0 with BankCode set uses the code lookup. With no positive id and a
            // blank code, the name lookup runs on whatever BankName holds.
            if (requestParameter.BankId > 0L)
            {
                responseParameter.Bank = SOLRANEX.DBHelper.BankDBHelper.GetBank(requestParameter.BankId);
            }
            else if (!string.IsNullOrWhiteSpace(requestParameter.BankCode))
            {
                responseParameter.Bank = SOLRANEX.DBHelper.BankDBHelper.GetBankByCode(requestParameter.BankCode);
            }
            else
            {
                responseParameter.Bank = SOLRANEX.DBHelper.BankDBHelper.GetBankByName(requestParameter.BankName);
            }

            // This is the same object as responseParameter, viewed as the base response type, and
            // is used only to set SMSTemplate.
            Common.Message.BankMessages.FetchBankRes fetchBankRes = (Common.Message.BankMessages.FetchBankRes)responseParameter;

            // Only the Sale transaction type picks the sale template key. Every other value picks
            // the void template key.
            System.String SmsParamKey = (requestParameter.TransactionType.ToEnum<Common.Constants.TransactionTypeEnum>() == Common.Constants.TransactionTypeEnum.Sale) ? Common.Constants.ConfParameterConstants.TransactionSMSTemplate : Common.Constants.ConfParameterConstants.TransactionSMSTemplateVoid;
            // The resolved bank's id is preferred, so a lookup by code or name still reads that
            // bank's template. If no bank was resolved, the request BankId is used, which may be
            // zero or negative.
            var smsBankId = (responseParameter.Bank != null && responseParameter.Bank.Id > 0L) ? responseParameter.Bank.Id : requestParameter.BankId;
            Common.DbPropertyLayer.ConfParameter SMSTemplate = SOLRANEX.DBHelper.ConfParamDBHelper.GetConfParameterByParamKey(smsBankId, SmsParamKey);
            // When no stored parameter exists, an unsaved one is built here. Its value comes from
            // the system configuration for the same key and bank, so the response never gets a
            // null SMSTemplate.
            if (SMSTemplate == null)
            {
                SMSTemplate = new Common.DbPropertyLayer.ConfParameter();
                SMSTemplate.BankId = smsBankId;
                SMSTemplate.ParamKey = SmsParamKey;
                SMSTemplate.ParamValue = Framework.Manager.SysConfigurationManager.GetConfParameterValue(SmsParamKey, smsBankId);
            }
            fetchBankRes.SMSTemplate = SMSTemplate;

            // All later lookups need the resolved bank's id. Without a bank they are skipped, and
            // those response fields keep their defaults.
            if (responseParameter.Bank != null && responseParameter.Bank.Id > 0L)
            {
                responseParameter.BankHostList = SOLRANEX.DBHelper.BankHostsDBHelper.GetBankHostByBankId(responseParameter.Bank.Id);

                // The full host list is filled only when the environment name differs from the
                // Development enum name. In Development only BankHostList is set.
                if (Common.Constants.Resources.SOLRANEX_App_GlobalResources.EnvironmentName != Common.Constants.EnvironmentName.Development.ToString())
                {
                    responseParameter.BankHostAllList = SOLRANEX.DBHelper.BankHostsDBHelper.GetAllBankHostByBankId(responseParameter.Bank.Id);
                }

                responseParameter.MerchantAppName = Framework.Manager.SysConfigurationManager.GetMerchantAppName(responseParameter.Bank.Id).ParamValue;

                // The default currency is copied only when a parameter exists. Otherwise
                // DefaultCurrencyCode keeps its default.
                Common.DbPropertyLayer.ConfParameter confDefaultCurrency = Framework.Manager.SysConfigurationManager.GetDefaultCurrency(responseParameter.Bank.Id);
                if (confDefaultCurrency != null)
                {
                    responseParameter.DefaultCurrencyCode = confDefaultCurrency.ParamValue;
                }

                // Among all of the bank's parameters, the first one whose key equals LinkedAppName
                // is used.
                Common.DbPropertyLayer.ConfParameter confLinkParam = (from x in Framework.Manager.SysConfigurationManager.GetConfParametersByBank(responseParameter.Bank.Id)
                                                                      where x.ParamKey == Common.Constants.ConfParameterConstants.LinkedAppName
                                                                      select x).FirstOrDefault();
                if (confLinkParam != null)
                {
                    responseParameter.LinkedAppName = confLinkParam.ParamValue;
                }

                responseParameter.IsMDRExceptional = Framework.Manager.SysConfigurationManager.GetConfParameterValue(Common.Constants.ConfParameterConstants.IsMDRExceptional, responseParameter.Bank.Id);

                Common.DbPropertyLayer.TahweelScheme scheme = SOLRANEX.DBHelper.TahweelSchemeDBHelper.GetTahweelSchemeByBankId(responseParameter.Bank.Id);
                // The scheme and the cached bank configuration are attached only when they exist
                // with a positive id.
                if (scheme != null && scheme.Id > 0L)
                {
                    responseParameter.BankTahweelScheme = scheme;
                }

                Common.DbPropertyLayer.BankConfiguration config = Framework.Manager.CacheManager.Instance.GetBankConfiguration(responseParameter.Bank.Id);
                if (config != null && config.Id > 0L)
                {
                    responseParameter.BankConfiguration = config;
                }

                Common.DbPropertyLayer.DataTransferFile dataTransferFile = SOLRANEX.DBHelper.DataTransferFileDbHelper.GetDataTransferFileByBankId(responseParameter.Bank.Id);
                // The SFTP password is decrypted in place on the fetched object before it is
                // attached. A blank password is left as it is.
                if (dataTransferFile != null)
                {
                    if (!string.IsNullOrWhiteSpace(dataTransferFile.SftpPassword))
                    {
                        dataTransferFile.SftpPassword = SOLRANEX.Security.RC4DataEncryption.DecryptData(dataTransferFile.SftpPassword);
                    }
                    responseParameter.DataTransferFile = dataTransferFile;
                }
                responseParameter.BankOnusBinList = SOLRANEX.DBHelper.BankBinOnusDBHelper.GetBankOnusBinByBankId(responseParameter.Bank.Id);
            }
            // Success is set whether or not a bank was resolved, so callers must check Bank
            // themselves.
            responseParameter.Success = Framework.Definitions.SuccessEnum.Success;
        }

    }
}
