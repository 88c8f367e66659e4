/*
 * Builds and caches the SMS sender for each bank. Get keys the cache by the bank id when that bank
 * sends through its own API, and by 0 otherwise. Create picks the manager from the ActiveSMSApi
 * parameter read for that key. Reset empties the cache, so the next Get reads the parameter again.
 */
using System;
using System.Collections.Concurrent;
using Common.Constants;
using Framework.Core.SMS;
using Framework.Interfaces;
using Framework.Manager;

namespace Framework.Core
{
    /// <summary>
    /// The SMS gateway in use: the one the ActiveSMSApi conf parameter names (an SMSAPIType), the bank's own when
    /// the bank has one configured. Kept until the parameter changes (Reset).
    /// </summary>
    internal static class SmsGateway
    {
        private static readonly ConcurrentDictionary<long, ISms> gateways = new ConcurrentDictionary<long, ISms>();

        public static ISms Get(long? bankId = null)
        {
            long? configBankId = SOLRANEXOperationBase<Framework.Definitions.RequestBase, Framework.Definitions.ResponseBase>.WillSendFromBankApi(bankId) ? bankId : null;
            // A null configBankId maps to key 0, so every bank without its own API shares one
            // instance.
            return gateways.GetOrAdd(configBankId.GetValueOrDefault(), _ => Create(configBankId));
        }

        public static void Reset()
        {
            gateways.Clear();
        }

        private static ISms Create(long? bankId)
        {
            SMSAPIType api;
            // An unparsable value leaves api at the enum's zero value, and any value not listed
            // below gets the Vodafone manager.
            Enum.TryParse(SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.ActiveSMSApi, bankId), true, out api);
            switch (api)
            {
                case SMSAPIType.TwilioSMS:
                    return new TwilioSmsManager();
                case SMSAPIType.IvasSMS:
                    return new IvasSmsManager();
                case SMSAPIType.MOMOPay:
                    return new BankNotificationSMSManager();
                case SMSAPIType.SmartSMSGateway:
                    return new SmartSMSGatewayManager();
                default:
                    return new VodafoneSMSManager();
            }
        }
    }
}
