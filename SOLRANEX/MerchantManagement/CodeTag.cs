/*
 * Static helpers that build a terminal's or merchant's code tag. Fill loads the wallet's bank and
 * mVisa account and writes ids, names, the decrypted mVisa id, the QR text from Compose, the
 * configured QR size and the bank logo as a data URI into the response. Pdf then takes that filled
 * response and draws it on a one-page A6 PDF. A static constructor installs a font resolver before
 * any member runs.
 */
using System;
using System.Globalization;
using System.IO;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.MerchantMessages;
using Framework.Manager;
using Gma.QrCodeNet.Encoding.Windows.Render;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using PdfSharp.Snippets.Font;
using SOLRANEX.CubeManagement;
using SOLRANEX.CubeManagement.PWMS;
using SOLRANEX.DBHelper;
using SOLRANEX.Security;

namespace SOLRANEX.MerchantManagement
{
    /// <summary>
    /// A terminal's code tag: the static QR (EMV merchant presented mode, no amount) that pays its merchant at that
    /// terminal, with the merchant's wallet and mVisa accounts, and its printed page (PDF).
    /// </summary>
    public static class CodeTag
    {
        /// <summary>
        /// Used when the configured size is missing, not a number, or not positive.
        /// </summary>
        private const int DefaultQRSize = 200;

        /// <summary>
        /// Runs once before the first use of any member; a resolver already set elsewhere is kept.
        /// </summary>
        static CodeTag()
        {
            if (GlobalFontSettings.FontResolver == null)
            {
                GlobalFontSettings.FontResolver = new FailsafeFontResolver(); // PDFsharp's own fonts: no system fonts are needed
            }
        }

        /// <summary>The code tag's QR size in pixels (conf parameters CodeTagQRWidth and CodeTagQRHeight, per bank).</summary>
        public static int QRSize(string key, long? bankId)
        {
            int size;
            // For example, "300" gives 300, while "abc", "0" or "-5" give 200.
            return int.TryParse(SysConfigurationManager.GetConfParameterValue(key, bankId), out size) && size > 0 ? size : DefaultQRSize;
        }

        /// <summary>Fills the code of the terminal (NodeId 0: of the merchant) into the response.</summary>
        public static void Fill(GetBraroNiaCodeRes response, ParentChildWallet wallet)
        {
            // A wallet without a bank id gets no bank, and so no logo.
            var bank = wallet.BankId.HasValue ? BankDBHelper.GetBank(wallet.BankId.Value) : null;
            // Loaded only for mVisa wallets that have an account id.
            var mVisa = wallet.IsMVisa && wallet.mVisaAccountId.HasValue ? mVisaAccountDBHelper.GetmVisaAccount(wallet.mVisaAccountId.Value) : null;
            response.BankId = wallet.BankId.GetValueOrDefault();
            // Format "0" writes the number without group separators or decimals, for example
            // 12345.
            response.MerchantId = wallet.MerchantId.ToString("0", CultureInfo.InvariantCulture);
            response.MerchantName = wallet.MerchantName;
            // Set only for Tahweel wallets that have a wallet account.
            response.TahweelMerchantId = wallet.IsTahweel && wallet.WalletAccountId.HasValue ? wallet.WalletAccountId.Value.ToString(CultureInfo.InvariantCulture) : null;
            // The stored account id is encrypted; the decrypted value goes both into the response
            // and, through Compose, into tag 02 of the QR.
            response.mVisaMerchantId = mVisa == null || string.IsNullOrWhiteSpace(mVisa.AccountId) ? null : RC4DataEncryption.DecryptData(mVisa.AccountId);
            // Must follow the mVisaMerchantId assignment, because Compose reads that value.
            response.ISOQR = Compose(wallet, response.mVisaMerchantId);
            response.CodeTagQRWidth = QRSize(ConfParameterConstants.CodeTagQRWidth, wallet.BankId);
            response.CodeTagQRHeight = QRSize(ConfParameterConstants.CodeTagQRHeight, wallet.BankId);
            if (bank != null && bank.Logo != null && bank.Logo.Length > 0)
            {
                // The format is chosen from the first byte: 0xFF gives jpeg, 'G' gives gif, 'B'
                // gives bmp, and anything else is treated as png.
                response.BankLogoFormat = bank.Logo[0] == 0xFF ? "jpeg" : bank.Logo[0] == 'G' ? "gif" : bank.Logo[0] == 'B' ? "bmp" : "png";
                // Pdf later decodes the text after the first comma of this data URI.
                response.BankLogo = "data:image/" + response.BankLogoFormat + ";base64," + Convert.ToBase64String(bank.Logo);
            }
        }

        /// <summary>
        /// The QR's text: format 01, static (11), the mVisa merchant (tag 02), the Cube's account template (tag 26: the
        /// Cube's id, merchant id, terminal id, wallet account), category, currency, country, name, city, the terminal
        /// (tag 62, sub-tag 07) and the CRC.
        /// </summary>
        private static string Compose(ParentChildWallet wallet, string mVisaMerchantId)
        {
            // With NodeId 0 (merchant level) there is no terminal id, so the terminal parts of tag
            // 26 and tag 62 get null.
            string terminalId = wallet.NodeId > 0 ? wallet.TerminalId.ToString("0", CultureInfo.InvariantCulture) : null;
            string account = GenerateQRService.Field("00", QRConstants.MerchantAccountGuid)
                + GenerateQRService.Field("01", wallet.MerchantId.ToString("0", CultureInfo.InvariantCulture))
                + GenerateQRService.Field("02", terminalId)
                + GenerateQRService.Field("03", wallet.WalletAccountId.HasValue ? wallet.WalletAccountId.Value.ToString(CultureInfo.InvariantCulture) : null);
            // "6304" is the CRC field's id and length; it is appended before the CRC is computed,
            // because the checksum covers everything up to and including it. The name is cut to 25
            // characters and the city to 15, and a blank address falls back to the country code.
            string qr = GenerateQRService.Field("00", "01") + GenerateQRService.Field("01", "11")
                + GenerateQRService.Field("02", mVisaMerchantId)
                + GenerateQRService.Field("26", account)
                + GenerateQRService.Field("52", "0000")
                + GenerateQRService.Field("53", QRConstants.TransactionCurrency)
                + GenerateQRService.Field("58", QRConstants.CountryCode)
                + GenerateQRService.Field("59", GenerateQRService.Truncate(wallet.MerchantName, 25))
                + GenerateQRService.Field("60", GenerateQRService.Truncate(string.IsNullOrWhiteSpace(wallet.Address) ? QRConstants.CountryCode : wallet.Address, 15))
                + GenerateQRService.Field("62", GenerateQRService.Field("07", terminalId))
                + "6304";
            // The CRC is appended as four uppercase hex digits, for example 0x1A2B becomes "1A2B".
            return qr + GenerateQRService.Crc16(qr).ToString("X4");
        }

        /// <summary>The code tag printed on a PDF page: bank logo (unless unthemed), merchant, terminal and the QR.</summary>
        public static byte[] Pdf(GetBraroNiaCodeRes code, decimal terminalId, bool unthemed)
        {
            // The QR is encoded with 8-pixel modules and a four-module quiet zone; an encoding
            // failure stops the PDF with a system exception.
            var qr = CodeDescriptor.Init(code.ISOQR);
            qr.QuietZones = QuietZoneModules.Four;
            qr.ModuleSize = 8;
            if (!qr.TryEncode())
            {
                throw new SOLRANEXSystemException("Error Generating QR");
            }
            using (var document = new PdfDocument())
            using (var image = new MemoryStream())
            using (var file = new MemoryStream())
            {
                document.Info.Title = code.MerchantName + " " + terminalId.ToString("0", CultureInfo.InvariantCulture);
                // On Mono PDFsharp's Flate streams lack their zlib checksum (readers warn): only the image stays compressed.
                document.Options.NoCompression = true;
                document.Options.CompressContentStreams = false;
                var page = document.AddPage();
                // The page is A6, 105 by 148 millimetres.
                page.Width = XUnit.FromMillimeter(105);
                page.Height = XUnit.FromMillimeter(148);
                using (var gfx = XGraphics.FromPdfPage(page))
                {
                    // y is the running top offset in points; each drawn block is placed relative
                    // to it.
                    double width = page.Width.Point, y = 20;
                    if (!unthemed && code.BankLogo != null)
                    {
                        // The logo is drawn only when themed; the base64 part after the data URI's
                        // comma is decoded.
                        using (var logo = XImage.FromStream(new MemoryStream(Convert.FromBase64String(code.BankLogo.Substring(code.BankLogo.IndexOf(',') + 1)))))
                        {
                            // The logo is drawn 120 points wide and centred, with its height kept
                            // in proportion; Math.Max avoids dividing by zero. y then moves by
                            // 130/120 of that height, leaving a gap: a 240×120 px logo is drawn 60
                            // points high and y goes from 20 to 85.
                            gfx.DrawImage(logo, (width - 120) / 2, y, 120, 120.0 * logo.PixelHeight / Math.Max(1, logo.PixelWidth));
                            y += 130.0 * logo.PixelHeight / Math.Max(1, logo.PixelWidth);
                        }
                    }
                    var title = new XFont("Arial", 14, XFontStyleEx.Bold);
                    var text = new XFont("Arial", 10, XFontStyleEx.Regular);
                    // The title goes at y, the merchant id at y+22, and the terminal line at y+36,
                    // which is drawn only when terminalId is positive.
                    gfx.DrawString(code.MerchantName ?? "", title, XBrushes.Black, new XRect(0, y, width, 20), XStringFormats.TopCenter);
                    gfx.DrawString("Merchant ID " + code.MerchantId, text, XBrushes.Black, new XRect(0, y + 22, width, 14), XStringFormats.TopCenter);
                    if (terminalId > 0)
                    {
                        gfx.DrawString("Terminal ID " + terminalId.ToString("0", CultureInfo.InvariantCulture), text, XBrushes.Black, new XRect(0, y + 36, width, 14), XStringFormats.TopCenter);
                    }
                    // The QR is rendered into the stream, which is rewound so that XImage reads it
                    // from the start.
                    qr.Render(image);
                    image.Position = 0;
                    using (var picture = XImage.FromStream(image))
                    {
                        // The side is the smaller of the width minus 40 and the height left below
                        // y minus 90. With no logo (y 20) on about 297.6 by 419.5 points, that
                        // gives min(257.6, 309.5) = 257.6. The caption sits 6 points below the QR.
                        double size = Math.Min(width - 40, page.Height.Point - y - 90);
                        gfx.DrawImage(picture, (width - size) / 2, y + 56, size, size);
                        gfx.DrawString("Scan to pay", text, XBrushes.Black, new XRect(0, y + 62 + size, width, 14), XStringFormats.TopCenter);
                    }
                }
                // false leaves the stream open, so ToArray can still read it inside the using
                // block.
                document.Save(file, false);
                return file.ToArray();
            }
        }
    }
}
