/*
 * Creates a single-payment QR request through PayLink's GenerateQRService. It returns both the ISO
 * QR text and a bit-packed image of that text's QR code. In live environments it first checks the
 * bank's digital-QR flags and the currency. Elsewhere it fills a missing currency from the
 * merchant bank's default. The amount is converted using that currency's decimal fraction. The
 * returned ISOQR is then encoded with CodeDescriptor, centred in a 64x64 grid when smaller, packed
 * eight cells per byte and Base64-encoded.
 */
using Common.Constants;

using Common.DbPropertyLayer;

using SOLRANEX.DBHelper;

using Common.Message.CubeMessages.PWMS;


using Framework.Core;

using SOLRANEX.HostsCommunicatorEngine;

using Common.Message.IntegrationMessages.PWMS;

using Framework.Manager;

using System;

using Common.Message.CubeMessages.PayLink;

using Common.Exceptions;

using Newtonsoft.Json;

using SOLRANEX.Security;



namespace SOLRANEX.CubeManagement.PWMS

{

	public class GenerateQR : GenerateQR<Common.Message.CubeMessages.PWMS.GenerateQRReq, Common.Message.CubeMessages.PWMS.GenerateQRRes>

        {

        }



    public class GenerateQR<T, R> : PWMSOperationBase<T, R>

        where T : Common.Message.CubeMessages.PWMS.GenerateQRReq, new()

        where R : Common.Message.CubeMessages.PWMS.GenerateQRRes, new()

    {

        protected override void CallPWMSHost(T requestParameter, R responseParameter)

        {

            if (Common.Constants.Resources.SOLRANEX_App_GlobalResources.EnvironmentName.Equals(EnvironmentName.Live.ToString()))

            {

                // A live request needs IsDigQR, or else at least one of the Tahweel and mVisa
                // digital-QR flags.
                if (!requestBankConfiguration.IsDigQR)

                {

                    if (!requestBankConfiguration.DigQR_IsTahweel && !requestBankConfiguration.DigQR_IsmVisa)

                    {

                        throw new SOLRANEXException("No digital QR channel/s enabled");

                    }

                    

                }

                // In live, a currency of 0 passes unchanged, and any other value must equal
                // QRConstants.TransactionCurrency.
                if (requestParameter.CurrencyCodeTrxn > 0)

                {

                    if (requestParameter.CurrencyCodeTrxn != int.Parse(Common.Constants.QRConstants.TransactionCurrency))

                        throw new SOLRANEXException("Invalid Currency");

                }



            }

            else

            {

                // Outside live, currency 0 is replaced by the default currency of the merchant's
                // bank.
                if (requestParameter.CurrencyCodeTrxn == 0)

                {

                    var curr = SysConfigurationManager.GetDefaultCurrency(MerchantDBHelper.GetMerchantByMerchantId(requestMerchant.MerchantId).BankId.Value);

                    requestParameter.CurrencyCodeTrxn =Convert.ToInt32(curr.ParamValue);

                }

            }

            int decimalFraction = CurrencyManagement.GetDecimalFraction(requestParameter.CurrencyCodeTrxn);

            var cubeOperation = new GenerateQRService();

            cubeOperation.AllowAnonymous = true;

            var request = new Common.Message.CubeMessages.PayLink.GenerateQRReq();

            request.Amount = SOLRANEX.Utilities.AmountConverter.ConvertFromPiaster(requestParameter.AmountTrxn, decimalFraction);

            request.MerchantId = requestMerchant.MerchantId.ToString("0");

            request.TerminalId = requestParameter.CardAcceptorTerminalID;

            request.BillNumber = requestParameter.OrderId;

            request.ConsumerMobileNumber = requestParameter.ConsumerMobileNumber;

            request.StoreLabel = requestParameter.StoreLabel;

            request.LoyaltyNumber = requestParameter.LoyaltyNumber;

            request.CustomerLabel = requestParameter.CustomerLabel;

            request.PurposeOfTransaction = requestParameter.PurposeOfTransaction;

            request.DateTimeLocalTrxn = DateTime.Now.ToString("yyyyMMddHHmmssffffff");

            request.mVisaQR = true;

            request.TahweelQR= true;

            request.MaxNumberOfPayment = 1;

            var response = cubeOperation.ExecuteOperation(request);



            // On failure only Success and Message are copied, and no QR is built.
            if (!response.Success)

            {

                responseParameter.Success = response.Success.ToString();

                responseParameter.Message = response.Message;

                return;

            }

            responseParameter.TxnId = response.TxnId.ToString();

            responseParameter.ISOQR = response.ISOQR;



            CodeDescriptor codeDes = CodeDescriptor.Init(response.ISOQR);

            if (codeDes == null || !codeDes.TryEncode())

            {

                throw new SOLRANEXSystemException("Error Generating QR");

            }

            // version holds the side length of the square matrix, for example 25 for 625 cells.
            int version = (int)Math.Sqrt(codeDes.Matrix.InternalArray.Length);

            bool[,] dataMatrix = codeDes.Matrix.InternalArray;

            // Smaller matrices are centred. For a side of 25, halfEmptySpace=(64-25)/2=19 and
            // rowOffset=19*64=1216, so block i starts at cell i*64+19+1216. BlockCopy counts
            // bytes, and each bool takes one byte, so byte offsets equal cell indexes. A side of
            // 64 or more is used as is.
            if (64 - version > 0)

            {

                dataMatrix = new bool[64, 64];

                int halfEmptySpace = (64 - version) / 2;

                int rowOffset = halfEmptySpace * 64;

                for (int i = 0; i < version; i++)

                    Buffer.BlockCopy(codeDes.Matrix.InternalArray, i * version, dataMatrix, i * 64 + (halfEmptySpace) + rowOffset, version);

            }

            // BitArray packs the cells eight per byte with the first cell in the lowest bit, so
            // 4096 cells give 512 bytes.
            var myarray = new bool[dataMatrix.Length];

            Buffer.BlockCopy(dataMatrix, 0, myarray, 0, myarray.Length);

            var myBits = new System.Collections.BitArray(myarray);

            var bytes = new byte[(int)Math.Ceiling(myarray.Length / 8.0)];

            myBits.CopyTo(bytes, 0);



            responseParameter.QRImage = Convert.ToBase64String(bytes);

            // Width carries the matrix side length before any padding.
            responseParameter.Width = Convert.ToString(version);

            responseParameter.Success = true.ToString();

        }



    }

}
