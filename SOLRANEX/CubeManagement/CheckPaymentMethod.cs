/*
 * Computes the terminal's channel bit mask and intersects it with the method the order asks for,
 * then fills the pay page's settings from the merchant, terminal and bank. Card and Wallet are
 * bits, so Both is their union.
 */
using Common.Constants;
using Common.Exceptions;
using Common.Message.CubeMessages.PayLink;
using Framework.Core;
using SOLRANEX.DBHelper;
using PayInterface.Messages.Cube;

namespace SOLRANEX.CubeManagement
{
    /// <summary>
    /// The channels the merchant's terminal takes for the pay page (1 card, 2 wallet: Tahweel or mVisa, 3 both), its
    /// public key, domain and the merchant's pay-page settings. Refuses a terminal that takes none of the channels the
    /// order asks for; an inactive merchant or terminal is answered as such (IsMerchantOrTerminalInactive).
    /// </summary>
    public class CheckPaymentMethod : PayLinkOperationBase<CheckPaymentMethodReq, CheckPaymentMethodResponse>
    {
        private const int Card = 1;
        private const int Wallet = 2;
        private const int Both = 3;

        protected override void ExecuteInternal(CheckPaymentMethodReq requestParameter, CheckPaymentMethodResponse responseParameter)
        {
            bool isTahweel = requestTerminal.IsTahweel && !requestTerminal.SuspendTahweel;
            bool ismVisa = requestTerminal.IsMVisa && !requestTerminal.SuspendmVisa;
            // A wallet counts when Tahweel or mVisa is enabled and not suspended. For example, a
            // card terminal with Tahweel suspended but mVisa active gives 1|2 = 3.
            int channels = (requestTerminal.IsCard ? Card : 0) | (isTahweel || ismVisa ? Wallet : 0);
            int asked = requestParameter.PaymentMethod.GetValueOrDefault();
            // A requested value outside 1..3, such as null, 0 or 7, means no preference. For
            // example, asking for 2 on a card-only terminal gives 2&1 = 0, and the request is
            // refused.
            if (channels == 0 || (asked > 0 && asked <= Both && (asked & channels) == 0))
            {
                throw new SOLRANEXBusinessException(MwServerConstants.InvalidRequest);
            }

            // For example, asking for 3 on a card-only terminal answers 1, and asking for nothing
            // answers the terminal's full mask.
            responseParameter.PaymentMethod = asked > 0 && asked <= Both ? asked & channels : channels;
            // An inactive merchant or terminal is not refused here; it is only flagged for the
            // page.
            responseParameter.IsMerchantOrTerminalInactive = !requestMerchant.IsTerminalsActive || requestTerminal.Status != (int)TerminalStatus.Active;
            responseParameter.MerchantName = requestMerchant.MerchantName;
            responseParameter.TerminalPublicKey = requestTerminal.WT_PublicKey;
            responseParameter.Domain = requestTerminal.WT_Domain;
            responseParameter.Is3DS = requestMerchant.Enforce3DSecure;
            responseParameter.IsTahweel = isTahweel;
            responseParameter.IsmVisa = ismVisa;
            responseParameter.IsMoMoPay = requestMerchant.IsMoMoPay;
            responseParameter.IsPayOnDelivery = requestTerminal.IsPayOnDelivery;
            responseParameter.IsAnonymousSecureHash = requestMerchant.IsLBAnonymousSecureHash;
            responseParameter.IsAnonymousSecureHashVersionTwo = requestMerchant.IsLBAnonymousSecureHashVersionTwo;
            var bank = requestMerchant.BankId.HasValue ? BankConfigurationDBHelper.GetBankConfigurationByBankId(requestMerchant.BankId.Value) : null;
            // Benefit is offered only when the bank enables it and BenefitGateway finds both the
            // Benefit host and the merchant's Benefit account.
            responseParameter.IsBenefit = bank != null && bank.IsBenefit && new BenefitGateway(requestMerchant).IsAvailable;
            responseParameter.Success = true;
        }
    }
}
