/*
 * Builds a payable dynamic EMV QR for a merchant and terminal. After checking that both are active
 * and the amount is positive, it saves a Transaction and uses the saved id in the QR, so the save
 * must come before the text is composed. ComposeQR nests the merchant account template (26) and
 * the additional data template (62) as values of outer fields. It then appends the CRC tag and its
 * checksum. Field, Truncate and Crc16 are static helpers that build each data object and the
 * checksum.
 */
using System;
using System.Globalization;
using System.Text;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.CubeMessages.PayLink;
using Framework.Core;
using SOLRANEX.DBHelper;
using SOLRANEX.Utilities;

namespace SOLRANEX.CubeManagement
{
    /// <summary>
    /// Issues a dynamic QR (EMV merchant presented mode) for a merchant and terminal: stores the transaction that
    /// waits for the QR's payment (ResponseCode not yet set) and answers the QR text, which carries the transaction id
    /// as its reference label (tag 62, sub-tag 05). CheckTxnStatusService tells whether it was paid.
    /// </summary>
    public class GenerateQRService : PayLinkOperationBase<GenerateQRReq, GenerateQRRes>
    {
        protected override void ExecuteInternal(GenerateQRReq requestParameter, GenerateQRRes responseParameter)
        {
            // The InActiveMerchantOrTerminal flag is set before the throw, so it tells the caller
            // which check failed.
            if (!requestMerchant.IsTerminalsActive || requestTerminal.Status != (int)TerminalStatus.Active)
            {
                responseParameter.InActiveMerchantOrTerminal = true;
                throw new SOLRANEXBusinessException(MwServerConstants.InvalidRequest);
            }
            // Zero and negative amounts are refused.
            if (requestParameter.Amount <= 0)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.InvalidRequest);
            }

            // The amount is stored in minor units of the fixed QR currency. OrderId prefers
            // BillNumber and falls back to OrderId.
            var transaction = new Transaction
            {
                Date = DateTime.Now,
                Amount = AmountConverter.ConvertToPiaster(requestParameter.Amount, CurrencyManagement.GetDecimalFraction(QRConstants.TransactionCurrency)),
                MerchantId = requestMerchant.MerchantId,
                MerchantRefId = requestMerchant.MerchantRefId,
                MerchantName = requestMerchant.MerchantName,
                AggregatorId = requestMerchant.AggregatorId,
                TerminalId = requestTerminal.TerminalId,
                TerminalNodeId = requestTerminal.NodeId,
                TerminalTypeId = requestTerminal.TerminalTypeId.GetValueOrDefault(),
                CurrencyId = short.Parse(QRConstants.TransactionCurrency, CultureInfo.InvariantCulture),
                OrderId = string.IsNullOrWhiteSpace(requestParameter.BillNumber) ? requestParameter.OrderId : requestParameter.BillNumber,
                InvoiceReference1 = requestParameter.MerchantReference,
                Mobile = requestParameter.ConsumerMobileNumber,
                ExtraInformation = requestParameter.PurposeOfTransaction
            };
            // An id of zero or less is treated as a failed save.
            long txnId = Convert.ToInt64(TransactionDBHelper.SaveTransaction(transaction));
            if (txnId <= 0)
            {
                throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
            }

            responseParameter.TxnId = txnId;
            responseParameter.ISOQR = ComposeQR(requestParameter, txnId);
            responseParameter.Success = true;
        }

        /// <summary>
        /// Each nested template is built as text first, so its length prefix counts the inner ids
        /// and lengths too.
        /// </summary>
        private string ComposeQR(GenerateQRReq request, long txnId)
        {
            var merchantAccount = new StringBuilder()
                .Append(Field("00", QRConstants.MerchantAccountGuid))
                .Append(Field("01", requestMerchant.MerchantId.ToString("0", CultureInfo.InvariantCulture)))
                .Append(Field("02", requestTerminal.TerminalId.ToString("0", CultureInfo.InvariantCulture)));

            var additionalData = new StringBuilder()
                .Append(Field("01", request.BillNumber))
                .Append(Field("02", request.ConsumerMobileNumber))
                .Append(Field("03", request.StoreLabel))
                .Append(Field("04", request.LoyaltyNumber))
                .Append(Field("05", txnId.ToString(CultureInfo.InvariantCulture)))
                .Append(Field("06", request.CustomerLabel))
                .Append(Field("07", requestTerminal.TerminalId.ToString("0", CultureInfo.InvariantCulture)))
                .Append(Field("08", request.PurposeOfTransaction));

            // Tag 62 carries the saved transaction id under sub-tag 05. The merchant name is cut
            // to 25 characters, and the address to 15 characters with the country code used when
            // it is blank.
            var qr = new StringBuilder()
                .Append(Field("00", "01"))
                .Append(Field("01", "12"))
                .Append(Field("26", merchantAccount.ToString()))
                .Append(Field("52", "0000"))
                .Append(Field("53", QRConstants.TransactionCurrency))
                .Append(Field("54", request.Amount.ToString("0.00", CultureInfo.InvariantCulture)))
                .Append(Field("58", QRConstants.CountryCode))
                .Append(Field("59", Truncate(requestMerchant.MerchantName, 25)))
                .Append(Field("60", Truncate(string.IsNullOrWhiteSpace(requestMerchant.Address1) ? QRConstants.CountryCode : requestMerchant.Address1, 15)))
                .Append(Field("62", additionalData.ToString()))
                .Append("6304");
            // The "6304" tag header is part of the text the CRC covers, and the result is written
            // as four uppercase hex digits.
            return qr + Crc16(qr.ToString()).ToString("X4");
        }

        /// <summary>An EMV QR data object: id, two-digit length, value; nothing when the value is empty.</summary>
        internal static string Field(string id, string value)
        {
            // An empty or null value drops the whole object, so a request without a StoreLabel has
            // no sub-tag 03.
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }
            // The length prefix has two digits, so values are cut to 99. For example, Field("52",
            // "0000") gives "52040000".
            value = Truncate(value, 99);
            return id + value.Length.ToString("00", CultureInfo.InvariantCulture) + value;
        }

        internal static string Truncate(string value, int length)
        {
            // A null value becomes empty instead of throwing.
            value = value ?? string.Empty;
            return value.Length > length ? value.Substring(0, length) : value;
        }

        /// <summary>CRC-16/CCITT-FALSE (polynomial 1021, initial FFFF) the EMV QR ends with.</summary>
        internal static int Crc16(string data)
        {
            // The CRC runs over the UTF-8 bytes, so with no bytes the result stays FFFF.
            int crc = 0xFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(data))
            {
                // Each byte is XORed into the high byte of the register.
                crc ^= b << 8;
                for (int i = 0; i < 8; i++)
                {
                    // The register shifts left each step, is XORed with 0x1021 when its top bit
                    // was set, and is masked back to 16 bits.
                    crc = (crc & 0x8000) != 0 ? ((crc << 1) ^ 0x1021) & 0xFFFF : (crc << 1) & 0xFFFF;
                }
            }
            return crc;
        }
    }
}
