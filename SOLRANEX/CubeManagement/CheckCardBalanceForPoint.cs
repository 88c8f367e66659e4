/*
 * Asks the touch points host for the card's balance, then splits the order total (amount plus tip,
 * in minor units) between points and card. Success is set first, so every outcome short of an
 * exception answers success. IsAllowDorreNoPoint becomes true only once a positive balance is
 * parsed.
 */
using System;
using System.Globalization;
using Common.Constants;
using Common.Message.CubeMessages;
using Common.Message.CubeMessages.PayLink;
using Framework.Core;
using PayInterface.Messages.Cube;
using SOLRANEX.Utilities;

namespace SOLRANEX.CubeManagement
{
    /// <summary>
    /// A card's touch points at the merchant's loyalty points host and what of the amount they pay; a merchant without
    /// touch points, or a card without points, is answered as not allowed to pay by points.
    /// </summary>
    public class CheckCardBalanceForPoint : PayLinkOperationBase<TouchPointsCardReq, CheckCardBalanceForPointRes>
    {
        protected override string GetRequestForLog(TouchPointsCardReq requestParameter)
        {
            // Only the masked PAN and the amount are logged; the expiry date and the holder's name
            // are left out.
            return string.Format("{{\"PAN\":\"{0}\",\"AmountTrxn\":\"{1}\"}}", requestParameter.PAN.MaskCard(), requestParameter.AmountTrxn);
        }

        protected override void ExecuteInternal(TouchPointsCardReq requestParameter, CheckCardBalanceForPointRes responseParameter)
        {
            responseParameter.Success = true;
            var points = new TouchPointsHost(requestMerchant, requestTerminal);
            if (!points.IsAvailable)
            {
                return;
            }
            var card = new ExecuteTransactionReq { PAN = requestParameter.PAN, DateExpiration = requestParameter.DateExpiration, CardHolderName = requestParameter.CardHolderName };
            var balance = points.Send(TransactionType.BALANCE_ENQ, card);
            decimal worth;
            // The balance is rejected when there is no answer, when an error code is present, or
            // when the balance is unparsable, zero or negative. The message is then a connection
            // error or the host's errorDesc.
            if (balance == null || !string.IsNullOrWhiteSpace(balance.errorCode)
                || !decimal.TryParse(balance.balance, NumberStyles.Number, CultureInfo.InvariantCulture, out worth) || worth <= 0)
            {
                responseParameter.Message = balance == null ? MwServerConstants.ServerConnectionError : balance.errorDesc;
                return;
            }
            // Assumes two minor digits. For example, AmountTrxn "1500" and TipAmount "250" give
            // 17.50; a worth of 10.00 then pays 10.00 by points and 7.50 by card, and
            // CanPayTotalAmountByPoint is false.
            decimal amount = (ParseLong(requestParameter.AmountTrxn) + ParseLong(requestParameter.TipAmount)) / 100m;
            decimal byPoints = Math.Min(worth, amount);
            responseParameter.IsAllowDorreNoPoint = true;
            responseParameter.HostID = points.HostId;
            responseParameter.TotalTouchPoints = balance.redeemedTouchPoints;
            // For example, "12345" points format as "12,345", while an unparsable count formats as
            // "0".
            responseParameter.TotalTouchPointsFormatted = ParseLong(balance.redeemedTouchPoints).ToString("N0", CultureInfo.InvariantCulture);
            responseParameter.EquivalentAmount = worth.ToString(CultureInfo.InvariantCulture);
            responseParameter.EquivalentAmountFormatted = worth.ToString("N2", CultureInfo.InvariantCulture);
            responseParameter.CanPayTotalAmountByPoint = worth >= amount;
            responseParameter.TotalAmountFromPoint = byPoints;
            responseParameter.TotalAmountFromCard = amount - byPoints;
            responseParameter.TotalAmountWithTips = amount;
            responseParameter.TotalAmountWithTipsFormatted = amount.ToString("N2", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Null, empty, non-numeric or out-of-range text yields 0, so a missing tip adds nothing.
        /// </summary>
        private static long ParseLong(string value)
        {
            long number;
            return long.TryParse(value, out number) ? number : 0;
        }
    }
}
