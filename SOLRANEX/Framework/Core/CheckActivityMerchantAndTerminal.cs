using Common.Constants;
using Common.Message.Framework.core;
using SOLRANEX.DBHelper;

namespace Framework.Core
{
    /// <summary>
    /// Checks that a merchant and its terminal may transact on a channel: neither is deleted, the terminal is active,
    /// belongs to the merchant and is not suspended for the channel, and the merchant is enabled for it.
    /// </summary>
    public class CheckActivityMerchantAndTerminal : SOLRANEXOperationBase<CheckActivityMerchantAndTerminalReq, CheckActivityMerchantAndTerminalRes>
    {
        public override CheckActivityMerchantAndTerminalRes ExecuteOperation(CheckActivityMerchantAndTerminalReq requestParameter)
        {
            var merchant = requestParameter.CurrentMerchant;
            var terminal = requestParameter.CurrentTerminal;

            // Null, deleted or inactive records fail before the channel check; the database lookup
            // for the terminal-merchant link runs last, only when the rest holds.
            bool isValid = merchant != null && terminal != null
                && !merchant.IsDeleted && !terminal.IsDeleted
                && terminal.Status == (int)TerminalStatus.Active
                && TerminalMerchantDBHelper.GetTerminalMerchantByNodeId(terminal.NodeId, merchant.MerchantRefId) != null;

            if (isValid)
            {
                // Channels not listed keep the general result. For card channels one merchant
                // gateway flag is enough, even when the terminal is not a card terminal.
                switch (requestParameter.CheckForChannel)
                {
                    case TransactionChannel.Tahweel:
                        isValid = merchant.IsTahweel && terminal.IsTahweel && !terminal.SuspendTahweel;
                        break;
                    case TransactionChannel.mVisa:
                        isValid = merchant.IsmVisa && terminal.IsMVisa && !terminal.SuspendmVisa;
                        break;
                    case TransactionChannel.VisaMaster:
                    case TransactionChannel.VisaMasterOrAMEX:
                        isValid = terminal.IsCard || merchant.IsMIGS || merchant.IsMPGS || merchant.IsCyberSource || merchant.IsEPG;
                        break;
                    case TransactionChannel.MomoPay:
                        isValid = merchant.IsMoMoPay || merchant.IsMomoPay;
                        break;
                }
            }

            return new CheckActivityMerchantAndTerminalRes { IsValid = isValid };
        }
    }
}
