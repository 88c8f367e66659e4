using System;
using System.Globalization;
using System.Text;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.MerchantMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.CubeManagement;
using SOLRANEX.DBHelper;
using SOLRANEX.Security;

namespace SOLRANEX.MerchantManagement
{
    /// <summary>
    /// Merchant/GetBraroNiaCode: a merchant's code tag: its static QR (EMV merchant presented mode, no amount) that carries
    /// its merchant id for Meeza Digital and its mVisa account, with its bank's logo and the QR's size.
    /// </summary>
    public class GetBraroNiaCode : GetBraroNiaCode<GetBraroNiaCodeReq, GetBraroNiaCodeRes>
    {
        /// <summary>Size (pixels) of a printed code tag's QR.</summary>
        internal const int CodeTagQRSize = 300;

        /// <summary>The static QR text of the merchant (tag 02: its mVisa account; tag 26: its merchant id at Meeza Digital).</summary>
        internal static string ComposeStaticQR(Merchant merchant, string mVisaAccountId)
        {
            var merchantAccount = merchant.IsTahweel || merchant.WalletAccountId.HasValue
                ? GenerateQRService.Field("00", QRConstants.MerchantAccountGuid) + GenerateQRService.Field("01", merchant.MerchantId.ToString("0", CultureInfo.InvariantCulture))
                : string.Empty;
            var qr = new StringBuilder()
                .Append(GenerateQRService.Field("00", "01"))
                .Append(GenerateQRService.Field("01", "11"))
                .Append(GenerateQRService.Field("02", mVisaAccountId))
                .Append(GenerateQRService.Field("26", merchantAccount))
                .Append(GenerateQRService.Field("52", merchant.CategoryCodeId.GetValueOrDefault().ToString("0000", CultureInfo.InvariantCulture)))
                .Append(GenerateQRService.Field("53", QRConstants.TransactionCurrency))
                .Append(GenerateQRService.Field("58", QRConstants.CountryCode))
                .Append(GenerateQRService.Field("59", Left(merchant.MerchantName, 25)))
                .Append(GenerateQRService.Field("60", Left(string.IsNullOrWhiteSpace(merchant.Address1) ? QRConstants.CountryCode : merchant.Address1, 15)))
                .Append("6304");
            return qr + GenerateQRService.Crc16(qr.ToString()).ToString("X4");
        }

        /// <summary>The merchant's mVisa account number (decrypted), or null.</summary>
        internal static string MVisaAccountId(Merchant merchant)
        {
            var account = merchant.mVisaAccountId.HasValue ? mVisaAccountDBHelper.GetmVisaAccount(merchant.mVisaAccountId.Value) : null;
            return account == null || string.IsNullOrWhiteSpace(account.AccountId) ? null : RC4DataEncryption.DecryptData(account.AccountId);
        }

        private static string Left(string value, int length)
        {
            value = value ?? string.Empty;
            return value.Length > length ? value.Substring(0, length) : value;
        }
    }

    public class GetBraroNiaCode<T, R> : TransformOperationBase<T, R>
        where T : GetBraroNiaCodeReq, new()
        where R : GetBraroNiaCodeRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            var merchant = MerchantDBHelper.GetMerchant(requestParameter.MerchantRefId);
            if (merchant == null)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.MerchantNotExistsError);
            }
            var mVisaAccountId = GetBraroNiaCode.MVisaAccountId(merchant);
            responseParameter.MerchantId = merchant.MerchantId.ToString("0", CultureInfo.InvariantCulture);
            responseParameter.MerchantName = merchant.MerchantName;
            responseParameter.TahweelMerchantId = merchant.IsTahweel || merchant.WalletAccountId.HasValue ? responseParameter.MerchantId : null;
            responseParameter.mVisaMerchantId = mVisaAccountId;
            responseParameter.ISOQR = GetBraroNiaCode.ComposeStaticQR(merchant, mVisaAccountId);
            responseParameter.BankId = merchant.BankId.GetValueOrDefault();
            var bank = merchant.BankId.HasValue ? BankDBHelper.GetBank(merchant.BankId.Value) : null;
            if (bank != null && bank.Logo != null && bank.Logo.Length > 0)
            {
                responseParameter.BankLogo = "data:image/png;base64," + Convert.ToBase64String(bank.Logo);
                responseParameter.BankLogoFormat = "png";
            }
            responseParameter.CodeTagQRHeight = responseParameter.CodeTagQRWidth = GetBraroNiaCode.CodeTagQRSize;
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
