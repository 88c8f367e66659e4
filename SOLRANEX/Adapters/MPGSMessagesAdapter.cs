/*
 * Converts the platform's internal transaction request into MPGS gateway request objects and maps
 * the gateway's reply back onto the internal response. ConvertToExternalRequest drives the
 * outbound path: CheckEntryMode normalises card data by POS entry mode, SetCapabilities and
 * SetCardholderActivated record terminal traits in instance fields, and the fee and tip are folded
 * into one amount string. The request then goes to one builder, chosen by message type, processing
 * code, 3-D Secure flags, web origin, the merchant channel's auth-capture setting and entry mode.
 * The EMV and magnetic builders read the fields set earlier, so those setters must run first
 * within the same conversion. ConvertFromExternalResponse reads an MPGSRes, picks a display
 * message from the result, gateway and acquirer codes, and copies 3-D Secure, reference and EMV
 * data; a gateway error object is applied last so it takes precedence.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.CubeMessages;
using Common.Message.Framework.core;
using Common.Message.IntegrationMessages;
using Common.Message.IntegrationMessages.MPGS;
using Framework.Manager;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;
using SOLRANEX.TLVParser;
using SOLRANEX.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace SOLRANEX.Adapters
{
    /// <summary>
    /// The three string fields are per-instance state written during ConvertToExternalRequest and
    /// read later by the builders in the same call, so two conversions running at once on one
    /// instance would see each other's values.
    /// </summary>
    public class MPGSMessagesAdapter : HTTPMessagesAdapter
    {     
        /// <summary>
        /// Written only by SetCapabilities, from bits 12 and 14 of TermCapa; it is not cleared
        /// between conversions, so a blank TermCapa leaves whatever an earlier call on this
        /// instance stored.
        /// </summary>
        private string pinEntryCapability;

        /// <summary>
        /// Written by SetCapabilities and copied into posTerminal.inputCapability by the EMV and
        /// magnetic builders; when TermCapa is blank SetCapabilities is skipped, and the field
        /// keeps its earlier value or stays null.
        /// </summary>
        private string inputCapability;

        /// <summary>
        /// NOT_CARDHOLDER_ACTIVATED - Default payment attempt without Cardholder involvement
        /// AUTOMATED_DISPENSING_MACHINE_WITH_PIN  - when a Cardholder enters a PIN on an Unattended Device, Terminal or Fuel Pump
        /// ELECTRONIC_COMMERCE - when a Cardholder makes an online purchase, or as an E-Commerce or Mail Order Telephone Order (MOTO) transaction
        /// IN_FLIGHT_COMMERCE - Does not support the use of a PIN during the transaction
        /// LIMITED_AMOUNT_TERMINAL - Cardholders using vending machines, payphones or Self-Pay postpay transactions
        /// SELF_SERVICE_TERMINAL - w/ physical card
        /// </summary>
        private string cardholderActivated;

        /// <summary>
        /// Accepts every transaction without examining it, so no terminal-to-merchant check happens
        /// for this gateway.
        /// </summary>
        public override bool CheckTerminalWithMerchant(ExecuteTransactionReq transaction)
        {
            return true;
        }

        /// <summary>
        /// Normalises card-present data in place and returns the same instance it was given; the
        /// chip branch also copies cardholder and application details out of the ICC data, so
        /// ConvertToExternalRequest's later steps see the enriched request.
        /// </summary>
        private ExecuteTransactionReq CheckEntryMode(ExecuteTransactionReq request)
        {
            // Web requests skip every normalisation below, so their PAN and Track2Data are used
            // exactly as supplied.
            if (IsWebRequest)
            {
                return request;
            }

            // With no entry mode there is nothing to switch on, so the request is returned
            // untouched rather than rejected here.
            if (string.IsNullOrWhiteSpace(request.POSEntryMode))
            {
                return request;
            }

            // Only the first two digits select the case: "21" pads to "021" and yields "02", while
            // "051" yields "05"; the third digit is ignored here but matters to
            // getPanEntryFormPosEntry.
            switch (request.POSEntryMode.PadLeft(3, '0').Substring(0, 2))
            {
                // Swiped card: Track2Data must be present, or the Split call fails with a null
                // reference.
                case "02":
                    request.TerminalInputCapability = "MAGNETIC_STRIPE";
                    // The PAN is everything before the '=' separator, minus a leading sentinel:
                    // ";1234=5678?" gives PAN "1234" and Track2Data "1234=5678".
                    request.PAN = request.Track2Data.Split('=')[0].TrimStart(';');
                    request.Track2Data = request.Track2Data.TrimStart(';').TrimEnd('?');
                    break;
                // Same track handling as the swipe case; only the reported input capability
                // differs.
                case "80":
                    request.TerminalInputCapability = "CHIP_AND_MAGNETIC_STRIPE";
                    request.PAN = request.Track2Data.Split('=')[0].TrimStart(';');
                    request.Track2Data = request.Track2Data.TrimStart(';').TrimEnd('?');
                    break;
                // "05" and "07" share this branch, so contactless and contact chip both record
                // "CHIP" here; SetCapabilities later overrides the input capability for "07".
                case "05":
                case "07":
                    request.TerminalInputCapability = "CHIP";

                    EMVInfoWrapper ewrapperResult;
                    ewrapperResult = new EMVInfoPlainWrapper();
                    // Chip data is mandatory for these modes; a null value stops the conversion
                    // instead of sending a chip request without EMV tags.
                    if (request.ICCardSystemRelatedData == null)
                        throw new SOLRANEXSystemException("IC Card System Related Data Is empty");

                    // LoadData parses the ICC data so the wrapper's properties can be copied onto
                    // the request below.
                    ewrapperResult.LoadData(request.ICCardSystemRelatedData);

                    request.CardHolderName = ewrapperResult.CardHolderName;
                    request.ApplicationID = ewrapperResult.ApplicationID;
                    request.ApplicationName = ewrapperResult.ApplicationName;
                    request.ApplicationLabel = ewrapperResult.ApplicationLabel;
                    request.SignatureRequired = ewrapperResult.SignatureRequired;

                    // A sequence number from the chip wins over one already on the request and is
                    // padded to three digits, so "1" becomes "001".
                    if (!string.IsNullOrWhiteSpace(ewrapperResult.CardSeqNum))
                    {
                        request.CardSequenceNr = ewrapperResult.CardSeqNum;
                        request.CardSequenceNr = request.CardSequenceNr.PadLeft(3, '0');
                    }

                    // Runs after the chip copy, so the default applies only when neither the chip
                    // nor the incoming request supplied a sequence number; this keeps
                    // CardSequenceNr non-empty for the EMV builder's PadLeft.
                    if (string.IsNullOrWhiteSpace(request.CardSequenceNr))
                    {
                        request.CardSequenceNr = MiGSConstants.CardSeqNumDefault;
                    }
                    request.PAN = request.Track2Data.Split('=')[0].TrimStart(';');
                    // The interpolated string is the same trimmed Track2Data as in the swipe
                    // cases; it still needs Track2Data to be non-null.
                    request.Track2Data = $"{request.Track2Data.TrimStart(';').TrimEnd('?')}";
                    break;
                // Keyed entry has no track or chip data to normalise, so the request passes
                // through unchanged.
                case "01":
                    break;
                default:
                    // Any other prefix, such as "09", aborts the conversion; the message is
                    // concatenated without a separator, so the code follows the text directly.
                    throw new SOLRANEXSystemException("Unkown POS Entry Mode" + request.POSEntryMode);
            }
            return request;
        }

        /// <summary>
        /// Reads the terminal capability bytes as a BitArray, where index 0 is the lowest bit of
        /// the first byte; bits 5 to 7 set the input capability and bits 12 and 14 set the PIN
        /// capability.
        /// </summary>
        public void SetCapabilities(ExecuteTransactionReq request)
        {
            // For TermCapa bytes E0 B8 C8, indexes 5, 6 and 7 map to 0x20, 0x40 and 0x80 of the
            // first byte, and indexes 12 and 14 map to 0x10 and 0x40 of the second byte.
            BitArray myBA = new BitArray(HexConverter.StringToByteArray(request.TermCapa));


            //CDL 
            var contact =  myBA.Get(5);

            // With first byte E0 (binary 1110 0000), bits 5, 6 and 7 are all set, so contact,
            // magnetic and keyEntry are all true.
            var magnetic =  myBA.Get(6);

            var keyEntry =  myBA.Get(7);

            //PIN
            var noPin = myBA.Get(14);//IF TRUE, Send only ON-LINE PIN
            var offline = myBA.Get(12);//IF TRUE, Send both ONLINE PIN + OFFLINE

            // Four outcomes from two bits: both set gives PIN_SUPPORTED, neither gives
            // PIN_NOT_SUPPORTED, only bit 12 gives OFFLINE_PIN_ONLY, and only bit 14 falls to
            // UNKNOWN; second byte B8 has 0x10 set and 0x40 clear, so it yields OFFLINE_PIN_ONLY.
            if (noPin && offline)
            {
                pinEntryCapability = "PIN_SUPPORTED";
            }
            else if (!offline && !noPin)
            {
                pinEntryCapability = "PIN_NOT_SUPPORTED";
            }

            else if (!noPin && offline)
            {
                pinEntryCapability = "OFFLINE_PIN_ONLY";
            }
            else
            {
                pinEntryCapability = "UNKNOWN";
            }


            // Contactless is decided by entry mode before any bit test, so "07" always produces
            // CONTACTLESS_CHIP; POSEntryMode must be non-null here even though the caller only
            // checks TermCapa.
            if(request.POSEntryMode.PadLeft(3, '0').Substring(0, 2) == "07")
            {
                inputCapability = "CONTACTLESS_CHIP";
                return;
            }

            // Only six bit combinations are named; any other, such as contact and key entry
            // without magnetic stripe, or all three clear, falls to UNKNOWN. First byte E0 matches
            // this first branch.
            if (contact && keyEntry && magnetic)
            {
                inputCapability = "CHIP_AND_KEY_ENTRY_AND_MAGNETIC_STRIPE";
                return;

            }
            else if (contact && !magnetic && !keyEntry)
            {
                inputCapability = "CHIP";
                return;

            }

            else if (contact && magnetic && !keyEntry)
            {
                inputCapability = "CHIP_AND_MAGNETIC_STRIPE";
                return;
            }

            else if (!contact && !magnetic && keyEntry)
            {
                inputCapability = "KEY_ENTRY";
                return;

            }

            else if (!contact && magnetic && keyEntry)
            {
                inputCapability = "KEY_ENTRY_AND_MAGNETIC_STRIPE";
                return;

            }

            else if (!contact && magnetic && !keyEntry)
            {
                inputCapability = "MAGNETIC_STRIPE";
                return;

            }
            else
            {
                inputCapability = "UNKNOWN";
                return;
            }

        }

        /// <summary>
        /// Builds the single outbound MPGS request for one internal transaction. The order is
        /// fixed: normalise entry mode, set capability and activation fields, compute the amount,
        /// then route. Refund and void are checked before the 3-D Secure and web branches, so those
        /// processing codes win even on web or 3-D Secure requests.
        /// </summary>
        public override ExternalRequestBase ConvertToExternalRequest(ExecuteTransactionReq internalRequest, MessageFormat format)
        {
            try
            {
                #region Check Entry Mode
                // CheckEntryMode returns the same object it receives, so request and
                // internalRequest refer to one instance from here on.
                var request = CheckEntryMode(internalRequest);
                #region Capabilites
                // Capabilities are set only when the terminal sent them; otherwise inputCapability
                // keeps its previous value on this instance.
                if (!string.IsNullOrWhiteSpace(request.TermCapa))
                {
                    SetCapabilities(request);
                }
                #endregion

                #region Cardholder Activation

                // A blank reason code skips the mapping, leaving cardholderActivated as previously
                // set or null for the EMV and magnetic builders.
                if (!string.IsNullOrWhiteSpace(request.MsgReasonCode))
                {
                    SetCardholderActivated(request.MsgReasonCode);
                }
                #endregion

                #endregion

                #region Amount
                // Stays empty when AmountTrxn is blank; builders that call Convert.ToDecimal on
                // it, such as the refund builder, then fail, so those paths need an amount.
                string totalAmount = string.Empty;
                if (!string.IsNullOrWhiteSpace(request.AmountTrxn))
                {
                    decimal amount;
                    // A value that does not parse leaves amount at 0, and the currency conversion
                    // below is then skipped.
                    decimal.TryParse(request.AmountTrxn, out amount);

                    decimal count;
                    // Fee and tip are added only when they parse and are positive; for example
                    // AmountTrxn "10000", FeeAmount "250" and TipAmount "0" give 10250 before
                    // conversion.
                    if (decimal.TryParse(request.FeeAmount, out count) && count > 0)
                    {
                        amount = amount + count;
                    }
                    if (decimal.TryParse(request.TipAmount, out count) && count > 0)
                    {
                        amount = amount + count;
                    }


                    // The currency code must exist in the cached list, or reading DecimalPlace on
                    // the missing entry throws; that currency's decimal places are passed to
                    // ConvertFromPiaster for the positive total.
                    if (amount > 0)
                    {
                        int decimalPlace = CacheManager.Instance.CurrencyList.FirstOrDefault(s => s.Id == Convert.ToInt32(internalRequest.CurrencyCodeTrxn)).DecimalPlace;
                        amount = AmountConverter.ConvertFromPiaster(amount, decimalPlace);
                    }
                    // The result is rounded up to two places and turned into the string every
                    // builder receives as totalAmount.
                    var roundedAmounnt = AmountConverter.RoundUp(amount, 2);
                    totalAmount = roundedAmounnt.ToString();


                }
                #endregion

                // Checked first, so a 0200 message with this processing code is always a refund,
                // whatever the channel or 3-D Secure state.
                if (request.MessageTypeID == MessageTypeConstants.MT0200 && request.ProcessingCode == ProcessingCodeConstants.PC200000)
                {
                    return MPGSRefundReq(request, totalAmount);
                }

                #region void
                // Either of two processing codes on a 0200 message makes a void; the void carries
                // only the target transaction id.
                if (request.MessageTypeID == MessageTypeConstants.MT0200 && (request.ProcessingCode == ProcessingCodeConstants.PC020000 || request.ProcessingCode == ProcessingCodeConstants.PC200300))
                {
                    return MPGSVoidReq(request, totalAmount);
                }
                #endregion

                // The 3-D Secure check and the ACS result step are tested before the web branch,
                // so a web request in either step never reaches pay, authorize or capture.
                if (IsCheck3DS)
                {
                    return MPGSCheck3DSReq(request, totalAmount);
                }
                if (IsProcess3DS)
                {
                    return MPGSProcessACSReq(request, totalAmount);
                }
                // Web requests are routed by the channel flag: without auth-capture every web
                // request is a single Pay, and with it the processing code chooses between capture
                // and authorize.
                if (IsWebRequest)
                {
                    if (!MerchantChannel.IsAuthCaptureMPGS)
                    {
                        return MPGSManualPay(request, totalAmount);
                    }

                    // Any web request that is not this capture code becomes an authorize,
                    // including 0200 messages with other processing codes.
                    if (request.MessageTypeID == MessageTypeConstants.MT0200 && request.ProcessingCode == ProcessingCodeConstants.PC200200)
                    {
                        return MPGSManualCapture(request, totalAmount);
                    }
                    else
                    {
                        return MPGSManualAuthorize(request, totalAmount);
                    }

                }

                // Recomputed from the normalised request; a null POSEntryMode on a non-web request
                // fails here with a null reference.
                string pefValue = internalRequest.POSEntryMode.PadLeft(3, '0').Substring(0, 2);

                // Channels without auth-capture send Pay for every entry mode, so the entry-mode
                // branches below apply only to auth-capture channels.
                if (!MerchantChannel.IsAuthCaptureMPGS)
                {
                    return MPGSManualPay(request, totalAmount);
                }
                else if (pefValue == "01")
                {
                    return MPGSManualAuthorize(request, totalAmount);
                }
                else if (pefValue == "05" || pefValue == "07")
                {
                    return MPGSEmvAuthReq(request, totalAmount);
                }
                else if (pefValue == "02" || pefValue == "80")
                {
                    return MPGSMagneticAuthReq(request, totalAmount);
                }
                else
                {
                    // Entry modes outside 01, 02, 05, 07 and 80 have no MPGS request form here.
                    throw new SOLRANEXException("POSEntryMode is not supported with MPGS");
                }

            }
            catch (Exception ex)
            {
                // Logs and rethrows with the original stack, so callers still see the failure.
                LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Maps the numeric reason code to an MPGS cardholder-activated value and stores it in the
        /// field used by the EMV and magnetic builders.
        /// </summary>
        private void SetCardholderActivated(string requestMsgReasonCode)
        {
            int cardholderActVal;
            // A code that does not parse leaves 0, which maps to NOT_CARDHOLDER_ACTIVATED rather
            // than failing.
            int.TryParse(requestMsgReasonCode, out cardholderActVal);

            // Leading zeros do not matter because the code is parsed first: "06" becomes 6 and
            // maps to ELECTRONIC_COMMERCE; 0 and 9 both map to NOT_CARDHOLDER_ACTIVATED.
            switch (cardholderActVal)
            {
                case 0:
                    cardholderActivated = "NOT_CARDHOLDER_ACTIVATED";
                    break;
                case 1:
                    cardholderActivated = "AUTOMATED_DISPENSING_MACHINE_WITH_PIN";
                    break;
                case 6:
                    cardholderActivated = "ELECTRONIC_COMMERCE";
                    break;
                case 4:
                    cardholderActivated = "IN_FLIGHT_COMMERCE";
                    break;
                case 3:
                    cardholderActivated = "LIMITED_AMOUNT_TERMINAL";
                    break;
                case 9:
                    cardholderActivated = "NOT_CARDHOLDER_ACTIVATED";
                    break;
                case 2:
                    cardholderActivated = "SELF_SERVICE_TERMINAL";
                    break;
                case 7:
                    cardholderActivated = "TRANSPONDER_TRANSACTION";
                    break;
            }

            // Codes without a case, such as 5 or 8, leave the field unchanged; the check tests the
            // field, so it throws only when no earlier call on this instance stored a value.
            if (string.IsNullOrEmpty(cardholderActivated))
            {
                throw new SOLRANEXSystemException("Card holder Activated is not matched with MsgResCode");
            }
        }

        /// <summary>
        /// Builds a refund carrying only amount and currency; totalAmount must be a numeric string
        /// for Convert.ToDecimal.
        /// </summary>
        private MPGSRefundReq MPGSRefundReq(ExecuteTransactionReq request, string totalAmount)
        {
            MPGSRefundReq _request = new MPGSRefundReq()
            {
                apiOperation = MPGSConstants.OperationRefund,
                transaction = new RefundTransaction()
                {
                    currency = MPGSConstants.Currency,
                    amount = Convert.ToDecimal(totalAmount)
                }

            };

            // CurrencyCodeTrxn must be numeric and fit in a 16-bit integer; when the cache has no
            // match, the default currency constant set above stays in place.
            var currencyCodeTrxn = Convert.ToInt16(request.CurrencyCodeTrxn);
            var transCurrency = CacheManager.Instance.CurrencyList.FirstOrDefault(s => s.Id == currencyCodeTrxn);
            if (transCurrency != null)
            {
                _request.transaction.currency = transCurrency.Describtion;
            }
            return _request;
        }

        /// <summary>
        /// The void identifies its target only by TargetTransactionId; totalAmount is not placed in
        /// this request.
        /// </summary>
        private MPGSVoidReq MPGSVoidReq(ExecuteTransactionReq request, string totalAmount)
        {

            MPGSVoidReq _request = new MPGSVoidReq()
            {
                apiOperation = MPGSConstants.OperationVoid,              
                transaction = new TransactionVoidReq()
                {                   
                    targetTransactionId = request.TargetTransactionId
                }

            };


            return _request;
        }
        /// <summary>
        /// Builds the 3-D Secure enrolment check request: device and browser data, redirect
        /// settings, order amount, card number with expiry, and session id. Browser details come
        /// from the posted fingerprint JSON when present, otherwise from the current HTTP request.
        /// </summary>
        private MPGS3DSCheckSReq MPGSCheck3DSReq(ExecuteTransactionReq request, string totalAmount)
        {
            // DateExpiration is read as YYMM: "2512" gives year "25" from the first two characters
            // and month "12" from the next two, so it needs at least four characters.
            MPGS3DSCheckSReq _request = new MPGS3DSCheckSReq()
            {
                device = new Device()
                {
                    ipAddress = request.EComIp,
                    browserDetails = new BrowserDetails()
                },
                ThreeDSecure = new ThreeDSecure()
                {
                    authenticationRedirect = new AuthenticationRedirect()
                    {
                        pageGenerationMode = MPGSConstants.PageGenerationMode,
                        responseUrl = request.ResponseUrl
                    }
                },
                order = new DSorder()
                {
                    amount = totalAmount,
                    currency = MPGSConstants.Currency
                },
                sourceOfFunds = new sourceOfFunds()
                {
                    provided = new provided()
                    {
                        card = new card()
                        {
                            number = request.PAN,
                            expiry = new expiry()
                            {
                                month = request.DateExpiration.Substring(2, 2),
                                year = request.DateExpiration.Substring(0, 2),
                            }

                        }
                    }
                },
                session = new DSSession()
                {
                    id = request.SessionId
                }

            };

            // Replaces the default currency constant with the cached description when the code is
            // found.
            var currencyCodeTrxn = Convert.ToInt16(request.CurrencyCodeTrxn);
            var transCurrency = CacheManager.Instance.CurrencyList.FirstOrDefault(s => s.Id == currencyCodeTrxn);
            if (transCurrency != null)
            {
                _request.order.currency = transCurrency.Describtion;
            }


            // The fingerprint must be a flat JSON object of string values; each recognised key
            // fills one browser field, and missing keys leave that field unset.
            if (!string.IsNullOrWhiteSpace(request.DeviceFingerPrint))
            {
                try
                {
                    Dictionary<string, string> jsonObject = Newtonsoft.Json.JsonConvert
                        .DeserializeObject<Dictionary<string, string>>(request.DeviceFingerPrint);



                    if (jsonObject.ContainsKey("browserName"))
                    {
                        _request.device.browser = jsonObject["browserName"];
                    }
                    if (jsonObject.ContainsKey("scrColorDepth"))
                    {
                        _request.device.browserDetails.colorDepth = jsonObject["scrColorDepth"];
                    }
                    if (jsonObject.ContainsKey("javaEnabled"))
                    {
                        // Convert.ToBoolean accepts only "true" or "false" in any case; any other
                        // text throws, the catch below logs it, and the keys after this one stay
                        // unset.
                        _request.device.browserDetails.javaEnabled = Convert.ToBoolean(jsonObject["javaEnabled"]);
                    }
                    if (jsonObject.ContainsKey("browserLanguage"))
                    {
                        string browserLanguage = jsonObject["browserLanguage"];
                        // Keeps the primary language subtag, so "en-US" becomes "en"; a value with
                        // no hyphen is kept whole.
                        _request.device.browserDetails.language = browserLanguage.Split('-')[0];
                    }
                    if (jsonObject.ContainsKey("sizeScreenH"))
                    {
                        _request.device.browserDetails.screenHeight = jsonObject["sizeScreenH"];
                    }
                    if (jsonObject.ContainsKey("sizeScreenW"))
                    {
                        _request.device.browserDetails.screenWidth = jsonObject["sizeScreenW"];
                    }
                    if (jsonObject.ContainsKey("timezone"))
                    {
                        _request.device.browserDetails.timeZone = jsonObject["timezone"];
                    }
                    if (jsonObject.ContainsKey("browserAcceptHeader"))
                    {
                        _request.device.browserDetails.acceptHeaders = jsonObject["browserAcceptHeader"];
                    }
                }
                catch (Exception ex)
                {
                    // Fingerprint problems are logged and swallowed, so the request is still sent
                    // with whatever device fields were set before the failure.
                    LogManager.LogException(ex, 0);
                }
            }
            else
            {
                // Without a fingerprint the browser data comes from HttpContext.Current, which
                // must be non-null, so this path works only while handling an ASP.NET request.
                System.Web.HttpContext context;
                context = System.Web.HttpContext.Current;
                System.Web.HttpBrowserCapabilities browser = context.Request.Browser;

                _request.device.browser = browser.Browser.ToString();
                _request.device.browserDetails.colorDepth = browser.ScreenBitDepth.ToString();
                _request.device.browserDetails.javaEnabled = browser.JavaScript;
                // The language is fixed to "en" here because the request's browser capabilities
                // are not consulted for it.
                _request.device.browserDetails.language = "en";
                _request.device.browserDetails.screenHeight = browser.ScreenPixelsHeight.ToString();
                _request.device.browserDetails.screenWidth = browser.ScreenPixelsWidth.ToString();
                // The offset comes from the server's local time zone, not the browser's, and is
                // negated: a server at UTC+2 sends "-2".
                _request.device.browserDetails.timeZone = (TimeZoneInfo.Local.BaseUtcOffset.Hours * -1).ToString();
                _request.device.browserDetails.acceptHeaders = browser.PreferredRenderingMime;
            }
            return _request;

        }

        /// <summary>
        /// The ACS processing step sends only the PaRes value returned from the card issuer's
        /// authentication page; amount and card data are not included.
        /// </summary>
        private MPGS3DSProcessACSReq MPGSProcessACSReq(ExecuteTransactionReq request, string totalAmount)
        {
            MPGS3DSProcessACSReq _request = new MPGS3DSProcessACSReq()
            {
                _3DSecure = new _3DSecureACS()
                {
                    paRes = request.PaRes
                }
            };

            return _request;
        }

        /// <summary>
        /// Builds a single-step Pay request. Web requests send the security code and the internet
        /// source; card-present requests send the card sequence number and track 2 instead.
        /// Sub-merchant details, 3-D Secure results, MOTO handling and currency are layered on
        /// afterwards in that order.
        /// </summary>
        private MPGSManualPayReq MPGSManualPay(ExecuteTransactionReq request, string totalAmount)
        {
            MPGSManualPayReq _request = new MPGSManualPayReq()
            {
                apiOperation = MPGSConstants.OperationPAY,
                order = new MPGSPayOrder()
                {
                    amount = totalAmount
                },
                sourceOfFunds = new MPGSManualPaySourceOfFunds()
                {
                    type = MPGSConstants.SourceOfFundType,
                    provided = new MPGSManualPayProvided()
                    {
                        card = new Card()
                        {
                            number = request.PAN,                           
                            securityCode = IsWebRequest ? request.cvv2 : null,
                            expiry = new MPGReqExpiry()
                            {
                                month = request.DateExpiration.Substring(2, 2),
                                year = request.DateExpiration.Substring(0, 2),
                            },
                            sequenceNumber = !IsWebRequest ? request.CardSequenceNr : null,
                            track2 = !IsWebRequest ? request.Track2Data : null
                        },

                    }
                },
                transaction = new MPGSPayTransaction()
                {
                    source = IsWebRequest ? MPGSConstants.TransactionSourceInternet : MPGSConstants.TransactionSource
                },
            };

            // Sub-merchant data is added only when the adapter's AdditionalData is an
            // MPGSConfigurations with IsSubMerchant true; city and country are looked up in the
            // cache by the channel's state and country ids and become null when not found.
            if (AdditionalData != null && AdditionalData is MPGSConfigurations configuration)
            {
                if (configuration.IsSubMerchant == true)
                {
                    _request.order.subMerchant = new MPGSOrderSubMerchant()
                    {
                        bankIndustryCode = MerchantChannel?.CategoryCodeId.ToString(),
                        identifier = MerchantChannel?.MerchantAcqIdForSupportServices.ToString(),
                        phone = TransactionMerchant?.ContactPersonPhone ,
                        registeredName = MerchantChannel?.MerchantName,
                        tradingName = MerchantChannel?.MerchantName,
                        address = new MPGSOrderSubMerchantAddress()
                        {
                            city = CacheManager.Instance.StateList.FirstOrDefault(x => x.Id == MerchantChannel.StateId)?.Name,
                            company = MerchantChannel?.MerchantName,
                            country = CacheManager.Instance.CountryList.FirstOrDefault(x => x.Id == MerchantChannel.CountryId)?.Iso,
                            street = MerchantChannel?.Address1
                        }
                    };
                }
            }

            var trminalInventory = InventoryTerminalDBHelper.GetInventoryTerminalByNodeId(TransactionTerminal.NodeId);

            //It's a web request and should be secured with 3DSecure
            if (IsWebRequest && MerchantChannel.Enforce3DSecure)
            {
                // On web requests for channels that enforce 3-D Secure, an authentication block is
                // always attached, even if none of the three result groups below is filled.
                _request.authentication = new MPGSAuthentication();

                // Each 3-D Secure group is added independently, based on its own key field: the
                // token for the main block, the enrolment flag for version 1, and the
                // specification version for version 2.
                if (!string.IsNullOrWhiteSpace(request.vpc_VerToken))
                {
                    _request.authentication._3ds = new MPGS3DSecure()
                    {
                        transactionId = request.vpc_3DSXID,
                        acsEci = request.vpc_3DSECI,
                        authenticationToken = request.vpc_VerToken
                    };
                }
                if (!string.IsNullOrWhiteSpace(request.vpc_3DSenrolled))
                {
                    _request.authentication._3ds1 = new MPGS3DSecure1()
                    {
                        veResEnrolled = request.vpc_3DSenrolled,
                        paResStatus = request.vpc_3DSstatus
                    };
                }
                if (!string.IsNullOrWhiteSpace(request.vpc_specificationVersion))
                {
                    _request.authentication._3ds2 = new MPGS3DSecure2()
                    {
                        protocolVersion = request.vpc_specificationVersion,
                        transactionStatus = request.vpc_3DSstatus
                    };
                }
            }


            // A MOTO flag of "1" switches the source to MOTO and clears the security code, even on
            // web requests where cvv2 was set above.
            if (!string.IsNullOrWhiteSpace(request.MotoFlag) && request.MotoFlag == "1")
            {
                //Over the Phone by Agent for Web Request using Code
                _request.transaction.source = MPGSConstants.TransactionSourceMoto;
                _request.sourceOfFunds.provided.card.securityCode = null;
            }

            // Currency is set last, from the cache; when the code is not found, order.currency
            // stays unset because this builder has no default.
            var currencyCodeTrxn = Convert.ToInt16(request.CurrencyCodeTrxn);
            var transCurrency = CacheManager.Instance.CurrencyList.FirstOrDefault(s => s.Id == currencyCodeTrxn);
            if (transCurrency != null)
            {
                _request.order.currency = transCurrency.Describtion;
            }
            return _request;
        }

        /// <summary>
        /// Builds an authorize request from keyed card data, always including cvv2 as the security
        /// code. It adds sub-merchant data and 3-D Secure results like the Pay builder, then
        /// attaches an encrypted PIN only when both the PIN block and the key serial number are
        /// present.
        /// </summary>
        private MPGSManualAuthReq MPGSManualAuthorize(ExecuteTransactionReq request, string totalAmount)
        {
            MPGSManualAuthReq mAuth = new MPGSManualAuthReq()
            {
                apiOperation = MPGSConstants.OperationAUTHORIZE,
                order = new mAuthOrder()
                {
                    amount = totalAmount
                },
                sourceOfFunds = new mAuthSourceOfFunds()
                {
                    provided = new mAuthProvided()
                    {
                        card = new mAuthCard()
                        {
                            expiry = new mAuthExpiry()
                            {
                                month = request.DateExpiration.Substring(2, 2),
                                year = request.DateExpiration.Substring(0, 2),
                            },
                            number = request.PAN,
                            securityCode = Convert.ToString(request.cvv2)
                        }
                    },
                    type = "CARD"
                },
                transaction = new mAuthTransaction()
                {
                    source = IsWebRequest ? MPGSConstants.TransactionSourceInternet : MPGSConstants.TransactionSource
                },

            };

            if (AdditionalData != null && AdditionalData is MPGSConfigurations configuration)
            {
                if (configuration.IsSubMerchant == true)
                {
                    mAuth.order.subMerchant = new MPGSOrderSubMerchant()
                    {
                        bankIndustryCode = MerchantChannel?.CategoryCodeId.ToString(),
                        identifier = MerchantChannel?.MerchantAcqIdForSupportServices.ToString(),
                        phone = TransactionMerchant?.ContactPersonPhone,
                        registeredName = MerchantChannel?.MerchantName,
                        tradingName = MerchantChannel?.MerchantName,
                        address = new MPGSOrderSubMerchantAddress()
                        {
                            city = CacheManager.Instance.StateList.FirstOrDefault(x => x.Id == MerchantChannel.StateId)?.Name,
                            company = MerchantChannel?.MerchantName,
                            country = CacheManager.Instance.CountryList.FirstOrDefault(x => x.Id == MerchantChannel.CountryId)?.Iso,
                            street = MerchantChannel?.Address1
                        }
                    };
                }
            }

            //It's a web request and should be secured with 3DSecure
            if (IsWebRequest && MerchantChannel.Enforce3DSecure && !string.IsNullOrWhiteSpace(request.vpc_VerToken))
            {
                // Unlike the Pay builder, all three 3-D Secure groups are created together once a
                // token is present, so version 1 and 2 fields may be sent with null values.
                mAuth.authentication = new MPGSAuthentication()
                {
                    _3ds = new MPGS3DSecure()
                    {
                        transactionId = request.vpc_3DSXID,
                        acsEci = request.vpc_3DSECI,
                        authenticationToken = request.vpc_VerToken
                    },
                    _3ds1 = new MPGS3DSecure1()
                    {
                        veResEnrolled = request.vpc_3DSenrolled,
                        paResStatus = request.vpc_3DSstatus
                    },
                    _3ds2 = new MPGS3DSecure2()
                    {
                        protocolVersion = request.vpc_specificationVersion,
                        transactionStatus = request.vpc_3DSstatus
                    }
                };
            }

            var currencyCodeTrxn = Convert.ToInt16(request.CurrencyCodeTrxn);
            var transCurrency = CacheManager.Instance.CurrencyList.FirstOrDefault(s => s.Id == currencyCodeTrxn);
            if (transCurrency != null)
            {
                mAuth.order.currency = transCurrency.Describtion;
            }

            // PIN fields must come as a pair: both blank returns without a PIN, both present
            // attaches the PIN block, and exactly one present throws.
            if (string.IsNullOrWhiteSpace(request.PinBlock) && string.IsNullOrWhiteSpace(request.KeySerialNumber))
                return mAuth;

            if (!string.IsNullOrWhiteSpace(request.PinBlock) && !string.IsNullOrWhiteSpace(request.KeySerialNumber))
            {
                mAuth.sourceOfFunds.provided.card.pin = new SourceOfFundsProvidedCardPin()
                {
                    encryptionState = "VALID",
                    keySerialNumber = request.KeySerialNumber,
                    payload = request.PinBlock
                };
            }
            else
                throw new Exception("An error occurred while validation PIN Block");

            return mAuth;
        }

        /// <summary>
        /// Builds a capture carrying only the amount and, when the code is found in the cache, the
        /// currency description; there is no default currency.
        /// </summary>
        private MPGSCaptureReq MPGSManualCapture(ExecuteTransactionReq request, string totalAmount)
        {
            MPGSCaptureReq mCapture = new MPGSCaptureReq()
            {
                apiOperation = MPGSConstants.OperationCAPTURE,
                transaction = new transaction()
                {
                    amount = totalAmount
                }
            };

            var currencyCodeTrxn = Convert.ToInt16(request.CurrencyCodeTrxn);
            var transCurrency = CacheManager.Instance.CurrencyList.FirstOrDefault(s => s.Id == currencyCodeTrxn);
            if (transCurrency != null)
            {
                mCapture.transaction.currency = transCurrency.Describtion;
            }
            return mCapture;
        }

        /// <summary>
        /// Builds an authorize request for contact or contactless chip transactions. It reads the
        /// inputCapability and cardholderActivated fields set earlier in ConvertToExternalRequest,
        /// parses the ICC data into EMV tags, and adds a PIN under the same paired-field rule as
        /// the other authorize builders.
        /// </summary>
        public MPGSEmvAuthReq MPGSEmvAuthReq(ExecuteTransactionReq request, string totalAmount)
        {
            var currencyCodeTrxn = Convert.ToInt16(request.CurrencyCodeTrxn);
            var transCurrency = CacheManager.Instance.CurrencyList.FirstOrDefault(s => s.Id == currencyCodeTrxn);
            // The terminal inventory record is used only for the POS serial number; a missing
            // record sends a null serial number.
            var terminalInventory = InventoryTerminalDBHelper.GetInventoryTerminalByNodeId(TransactionTerminal.NodeId);

            // Serial numbers longer than 16 characters are cut to their first 16; the currency
            // falls back to the default constant when the cache has no match; the card number is
            // taken again from Track2Data before the '='.
            MPGSEmvAuthReq MPGSEmvReq = new MPGSEmvAuthReq
            {

                apiOperation = MPGSConstants.OperationAUTHORIZE,
                transaction = new Common.Message.IntegrationMessages.MPGS.Transaction()
                {
                    source = MPGSConstants.TransactionSource
                },
                order = new Order
                {
                    currency = transCurrency != null ? transCurrency.Describtion : MPGSConstants.Currency,
                    amount = totalAmount
                },
                posTerminal = new PosTerminal
                {
                    inputCapability = inputCapability,
                    panEntryMode = getPanEntryFormPosEntry(request.POSEntryMode),
                    location = MPGSConstants.posTerminalLocationON,
                    lane = MPGSConstants.posTerminalLane,
                    attended = MPGSConstants.posTerminalAttened,
                    serialNumber = terminalInventory != null && terminalInventory.SerialNumber.Length > 16 ? terminalInventory.SerialNumber.Substring(0, 16) : terminalInventory?.SerialNumber,
                    onlineReasonCode = MPGSConstants.onlineReasonCode,
                    cardPresenceCapability = MPGSConstants.cardPresenceCapability,
                    cardholderActivated = cardholderActivated
                },

                sourceOfFunds = new SourceOfFunds
                {
                    type = MPGSConstants.SourceOfFundType,
                    provided = new Provided
                    {
                        card = new CardEmv
                        {
                            number = request.Track2Data.Split('=')[0].TrimStart(';'),
                            expiry = new Expiry
                            {
                                month = request.DateExpiration.Substring(2, 2),
                                year = request.DateExpiration.Substring(0, 2)

                            },
                            sequenceNumber = request.CardSequenceNr,
                            track2 = request.Track2Data
                        }

                    },
                },
            };

            if (AdditionalData != null && AdditionalData is MPGSConfigurations configuration)
            {
                if (configuration.IsSubMerchant == true)
                {
                    MPGSEmvReq.order.subMerchant = new MPGSOrderSubMerchant()
                    {
                        bankIndustryCode = MerchantChannel?.CategoryCodeId.ToString(),
                        identifier = MerchantChannel?.MerchantAcqIdForSupportServices.ToString(),
                        phone = TransactionMerchant?.ContactPersonPhone,
                        registeredName = MerchantChannel?.MerchantName,
                        tradingName = MerchantChannel?.MerchantName,
                        address = new MPGSOrderSubMerchantAddress()
                        {
                            city = CacheManager.Instance.StateList.FirstOrDefault(x => x.Id == MerchantChannel.StateId)?.Name,
                            company = MerchantChannel?.MerchantName,
                            country = CacheManager.Instance.CountryList.FirstOrDefault(x => x.Id == MerchantChannel.CountryId)?.Iso,
                            street = MerchantChannel?.Address1
                        }
                    };
                }
            }

            // ParseEmv throws when ICCardSystemRelatedData is null, although CheckEntryMode has
            // already enforced this for chip entry modes.
            MPGSEmvReq.sourceOfFunds.provided.card.emvRequest = ParseEmv(request.ICCardSystemRelatedData);
            if (MPGSEmvReq.sourceOfFunds.provided.card.emvRequest.EMV84 != null)
            {
                MPGSEmvReq.sourceOfFunds.provided.card.emvRequest.EMV84 = MPGSEmvReq.sourceOfFunds.provided.card.emvRequest.EMV84;
            }

            // The sequence number from tag 5F34 takes priority over the request's value; both are
            // padded to three digits, so tag value "1" is sent as "001".
            if (MPGSEmvReq.sourceOfFunds.provided.card.emvRequest.Emv5F34 != null)
            {
                MPGSEmvReq.sourceOfFunds.provided.card.sequenceNumber = MPGSEmvReq.sourceOfFunds.provided.card.emvRequest.Emv5F34.PadLeft(3, '0');
            }
            else
            {
                MPGSEmvReq.sourceOfFunds.provided.card.sequenceNumber = request.CardSequenceNr.PadLeft(3, '0');
            }


            // The same paired PIN rule applies: no PIN fields means no PIN, and a lone PIN block
            // or key serial number throws.
            if (string.IsNullOrWhiteSpace(request.PinBlock) && string.IsNullOrWhiteSpace(request.KeySerialNumber))
                return MPGSEmvReq;

            if (!string.IsNullOrWhiteSpace(request.PinBlock) && !string.IsNullOrWhiteSpace(request.KeySerialNumber))
            {
                MPGSEmvReq.sourceOfFunds.provided.card.pin = new SourceOfFundsProvidedCardPin()
                {
                    encryptionState = "VALID",
                    keySerialNumber = request.KeySerialNumber,
                    payload = request.PinBlock
                };
            }
            else
                throw new Exception("An error occurred while validation PIN Block");

            return MPGSEmvReq;
        }

        /// <summary>
        /// Builds an authorize request from track 2 data for swiped and "80" entries, reading the
        /// same instance fields as the EMV builder and adding a PIN under the paired-field rule.
        /// </summary>
        public MPGSMagneticAuthReq MPGSMagneticAuthReq(ExecuteTransactionReq request, string totalAmount)
        {
            var currencyCodeTrxn = Convert.ToInt16(request.CurrencyCodeTrxn);
            // Unlike the EMV builder, there is no fallback: a currency code missing from the cache
            // makes the Describtion access below throw.
            var transCurrency = CacheManager.Instance.CurrencyList.FirstOrDefault(s => s.Id == currencyCodeTrxn);

            MPGSMagneticAuthReq MPGSMReq = new MPGSMagneticAuthReq
            {
                apiOperation = MPGSConstants.OperationAUTHORIZE,
                transaction = new Common.Message.IntegrationMessages.MPGS.Transaction()
                {
                    source = MPGSConstants.TransactionSource
                },
                order = new Order
                {
                    currency = transCurrency.Describtion,
                    amount = totalAmount
                },
                sourceOfFunds = new SourceOfFundsMagneticReq()
                {
                    provided = new ProvidedMagneticReq()
                    {
                        card = new CardMagneticAuthReq()
                        {
                            expiry = new MPGReqExpiry()
                            {
                                month = request.DateExpiration.Substring(2, 2),
                                year = request.DateExpiration.Substring(0, 2)
                            },
                            number = request.Track2Data.Split('=')[0].TrimStart(';'),
                            track2 = request.Track2Data
                        }
                    },
                    type = MPGSConstants.SourceOfFundType
                },
                posTerminal = new PosTerminalMagneticReq()
                {
                    lane = MPGSConstants.posTerminalLane,
                    panEntryMode = getPanEntryFormPosEntry(request.POSEntryMode),
                    attended = MPGSConstants.posTerminalAttened,
                    cardholderActivated = cardholderActivated,
                    inputCapability = inputCapability,
                    location = "MERCHANT_TERMINAL_OFF_PREMISES",
                    onlineReasonCode = MPGSConstants.onlineReasonCode
                }
            };
            // Sub-merchant data is added under the same MPGSConfigurations and IsSubMerchant
            // condition as the other builders.
            if (AdditionalData != null && AdditionalData is MPGSConfigurations configuration)
            {
                if (configuration.IsSubMerchant == true)
                {
                    MPGSMReq.order.subMerchant = new MPGSOrderSubMerchant()
                    {
                        bankIndustryCode = MerchantChannel?.CategoryCodeId.ToString(),
                        identifier = MerchantChannel?.MerchantAcqIdForSupportServices.ToString(),
                        phone = TransactionMerchant?.ContactPersonPhone,
                        registeredName = MerchantChannel?.MerchantName,
                        tradingName = MerchantChannel?.MerchantName,
                        address = new MPGSOrderSubMerchantAddress()
                        {
                            city = CacheManager.Instance.StateList.FirstOrDefault(x => x.Id == MerchantChannel.StateId)?.Name,
                            company = MerchantChannel?.MerchantName,
                            country = CacheManager.Instance.CountryList.FirstOrDefault(x => x.Id == MerchantChannel.CountryId)?.Iso,
                            street = MerchantChannel?.Address1
                        }
                    };
                }
            }
            // Both PIN fields blank returns without a PIN; exactly one present throws below.
            if (string.IsNullOrWhiteSpace(request.PinBlock) && string.IsNullOrWhiteSpace(request.KeySerialNumber))
                return MPGSMReq;

            if (!string.IsNullOrWhiteSpace(request.PinBlock) && !string.IsNullOrWhiteSpace(request.KeySerialNumber))
            {

                MPGSMReq.sourceOfFunds.provided.card.pin = new SourceOfFundsProvidedCardPin()
                {
                    encryptionState = "VALID",
                    keySerialNumber = request.KeySerialNumber,
                    payload = request.PinBlock
                };
            }
            else
                throw new Exception("An error occurred while validation PIN Block");

            return MPGSMReq;
        }

        /// <summary>
        /// Maps an MPGSRes onto the internal response: first a display message, then reference, 3-D
        /// Secure and EMV fields, then overrides from numeric acquirer codes, an "error" message
        /// and a gateway error object, in that order. Every exception, including a failed cast, is
        /// logged and swallowed, so the caller gets whatever was set before the failure.
        /// </summary>
        public override void ConvertFromExternalResponse(ExternalResponseBase externalResponse, ExecuteTransactionRes internalResponse)
        {
            try
            {
                // The direct cast throws InvalidCastException for any other response type, and the
                // outer catch absorbs it.
                MPGSRes mapper = (MPGSRes)externalResponse;
                int temp;
                if (mapper is not null)
                {
                    // Counts as success when a response block exists, result is missing or
                    // "SUCCESS", and gatewayCode is missing or "APPROVED", all compared
                    // case-insensitively.
                    if (mapper.response is not null
                        && (mapper.result == null || mapper.result.ToUpper() == "SUCCESS")
                        && (mapper.response.gatewayCode == null ||
                            (mapper.response.gatewayCode != null && mapper.response.gatewayCode.ToUpper() == "APPROVED")))
                    {
                        // A successful acquirer code shows the acquirer's own message; any other
                        // code is shown as "Response code 05 - message" style text; with no code,
                        // the gateway code or the overall result is used.
                        if (mapper.response.acquirerCode == MPGSConstants.SuccessActionCode)
                        {
                            internalResponse.Message = mapper.response.acquirerMessage;
                        }
                        else if (mapper.response is not null && !string.IsNullOrWhiteSpace(mapper.response.acquirerCode))
                        {
                            internalResponse.Message = "Response code " + mapper.response.acquirerCode + " - " + mapper.response.acquirerMessage;
                        }
                        else
                        {
                            internalResponse.Message =
                               mapper.response is not null && !string.IsNullOrWhiteSpace(mapper.response.gatewayCode)
                               ? mapper.response.gatewayCode : mapper.result;
                        }
                    }
                    else if (mapper.response is not null && !string.IsNullOrWhiteSpace(mapper.response.acquirerCode))
                    {
                        // On failure, a non-empty acquirer code gives "Response code <code> -
                        // <message>"; otherwise the gateway code, or the overall result, becomes
                        // the message.
                        internalResponse.Message = "Response code " + mapper.response.acquirerCode + " - " + mapper.response.acquirerMessage;
                    }
                    else
                    {
                        internalResponse.Message =
                            mapper.response is not null && !string.IsNullOrWhiteSpace(mapper.response.gatewayCode)
                            ? mapper.response.gatewayCode : mapper.result;
                    }

                    // ApprovalCode is set here from the acquirer code and set again further down
                    // from transaction.authorizationCode, so the later value is the one kept.
                    internalResponse.ApprovalCode = mapper.response?.acquirerCode;
                    internalResponse.ActionCode = mapper.authorizationResponse != null
                        ? mapper.authorizationResponse.responseCode : null;
                    internalResponse.TxnResponseCode = mapper.authorizationResponse != null
                        ? mapper.authorizationResponse.responseCode : null;

                    internalResponse.SystemTraceNr = mapper.authorizationResponse != null
                        ? mapper.authorizationResponse.stan : null;
                    // TransactionNo is set here from transaction.id and set again further down
                    // from transaction.receipt, so the receipt is the value kept.
                    internalResponse.TransactionNo = mapper.transaction != null
                        ? mapper.transaction.id : null;
                    // The ACS URL and PaReq are read from the customized redirect of the _3DSecure
                    // block; any missing level in that chain gives null.
                    internalResponse.AcsUrl = mapper._3DSecure != null && mapper._3DSecure.authenticationRedirect != null
                        && mapper._3DSecure.authenticationRedirect.customized != null && mapper._3DSecure.authenticationRedirect.customized.acsUrl != null
                        ? mapper._3DSecure.authenticationRedirect.customized.acsUrl : null;
                    internalResponse.RedirectHtml = mapper.authentication != null && mapper.authentication.redirectHtml != null
                        ? mapper.authentication.redirectHtml : null;
                    internalResponse.PaReq = mapper._3DSecure != null && mapper._3DSecure.authenticationRedirect != null
                        && mapper._3DSecure.authenticationRedirect.customized != null && mapper._3DSecure.authenticationRedirect.customized.paReq != null
                        ? mapper._3DSecure.authenticationRedirect.customized.paReq : null;
                    internalResponse.ResponseProceed = mapper.response != null
                        ? mapper.response.gatewayRecommendation : null;
                    // MD and ThreeDSecureId both carry the gateway's 3-D Secure id.
                    internalResponse.MD = mapper._3DSecureId;

                    internalResponse.ThreeDSecureId = mapper._3DSecureId;
                    // The newer authentication._3ds values are preferred when non-empty, falling
                    // back to the _3DSecure block; the token, PaRes status and enrolment fields
                    // below use the same order.
                    internalResponse.AcsEci = mapper.authentication != null && mapper.authentication._3ds != null
                        && !string.IsNullOrWhiteSpace(mapper.authentication._3ds.acsEci) ? mapper.authentication._3ds.acsEci :
                        mapper._3DSecure != null ? mapper._3DSecure.acsEci : null;
                    internalResponse.TransactionId = mapper.authentication != null && mapper.authentication._3ds != null
                        && !string.IsNullOrWhiteSpace(mapper.authentication._3ds.transactionId) ? mapper.authentication._3ds.transactionId : null;
                    internalResponse.ProtocolVersion = mapper.authentication != null && mapper.authentication._3ds2 != null
                        && !string.IsNullOrWhiteSpace(mapper.authentication._3ds2.protocolVersion) ? mapper.authentication._3ds2.protocolVersion : null;
                    internalResponse.TransactionStatus = mapper.authentication != null && mapper.authentication._3ds2 != null
                        && !string.IsNullOrWhiteSpace(mapper.authentication._3ds2.transactionStatus) ? mapper.authentication._3ds2.transactionStatus : null;
                    internalResponse.AuthenticationToken = mapper.authentication != null && mapper.authentication._3ds != null
                        && !string.IsNullOrWhiteSpace(mapper.authentication._3ds.authenticationToken) ? mapper.authentication._3ds.authenticationToken :
                        mapper._3DSecure != null ? mapper._3DSecure.authenticationToken : null;
                    internalResponse.PaResStatus = mapper.authentication != null && mapper.authentication._3ds1 != null
                        && !string.IsNullOrWhiteSpace(mapper.authentication._3ds1.paResStatus) ? mapper.authentication._3ds1.paResStatus :
                        mapper._3DSecure != null ? mapper._3DSecure.paResStatus : null;
                    internalResponse.VeResEnrolled = mapper.authentication != null && mapper.authentication._3ds1 != null
                        && !string.IsNullOrWhiteSpace(mapper.authentication._3ds1.veResEnrolled) ? mapper.authentication._3ds1.veResEnrolled :
                        mapper._3DSecure != null ? mapper._3DSecure.veResEnrolled : null;
                    internalResponse.Xid = mapper._3DSecure != null ? mapper._3DSecure.xid : null;

                    internalResponse.ApprovalCode = mapper.transaction != null ? mapper.transaction.authorizationCode : null;
                    // The retrieval reference is the authorization's transactionIdentifier when
                    // present, otherwise the transaction receipt, otherwise null.
                    internalResponse.RetrievalRefNr = mapper.authorizationResponse != null && !string.IsNullOrEmpty(mapper.authorizationResponse.transactionIdentifier) ?
                        mapper.authorizationResponse.transactionIdentifier : (mapper.transaction != null && !string.IsNullOrEmpty(mapper.transaction.receipt) ?
                        mapper.transaction.receipt : null);


                    internalResponse.TransactionNo = mapper.transaction != null ? mapper.transaction.receipt : null;
                    internalResponse.SystemTraceNr = mapper.authorizationResponse != null ? mapper.authorizationResponse.stan : null;


                    // A missing order gives an empty status string rather than null.
                    internalResponse.orderResult = mapper.result;
                    internalResponse.orderStatus = mapper.order != null ? mapper.order.status : string.Empty;
                    internalResponse.MPGSOrderId = mapper.OrderId;
                    internalResponse.MPGSTransactionId = mapper.TransactionId;

                    // Response EMV data is copied back into ICCardSystemRelatedData only when the
                    // full sourceOfFunds, provided, card and emvResponse chain is present.
                    if (mapper != null && mapper.sourceOfFunds != null && mapper.sourceOfFunds.provided != null &&
                        mapper.sourceOfFunds.provided.card != null && mapper.sourceOfFunds.provided.card.emvResponse != null)
                    {
                        internalResponse.ICCardSystemRelatedData = GetEMVFromEMVRequest(mapper.sourceOfFunds.provided.card.emvResponse);
                    }
                }
                else
                {
                    internalResponse.Message = mapper.error != null ? mapper.error.cause : string.Empty;
                }
                // A numeric acquirer code replaces the message chosen above: action code "6"
                // forces "Error", otherwise the code is looked up in the cached response list, and
                // the message is unchanged when no entry matches.
                if (mapper != null && mapper.response != null && !string.IsNullOrWhiteSpace(mapper.response.acquirerCode) && int.TryParse(mapper.response.acquirerCode, out temp))
                {
                    if (internalResponse.ActionCode == "6")
                    {
                        internalResponse.Message = "Error";
                    }
                    else
                    {
                        var code = CacheManager.Instance.TransactionResponseList.FirstOrDefault(t => t.Code == temp);
                        // Code 0 shows only the description; any other code keeps the gateway's
                        // text: acquirerCode "05" parses to 5 and gives "Response code 05 - "
                        // followed by entry 5's description.
                        internalResponse.Message = (code is null) ? internalResponse.Message : temp == 0 ? code.Description : "Response code " + mapper.response.acquirerCode + " - " + code.Description;
                    }


                }
                // A message equal to "error" in any case, including the one forced above, sets the
                // middleware action code to the PINFORMATFLAG value and copies the message.
                if (internalResponse is not null && internalResponse.Message is not null)
                {
                    if (internalResponse.Message.ToLower().Equals("error"))
                    {
                        internalResponse.MWActionCode = Convert.ToString((int)SOLRANEX.TLVParser.ActionCodes.PINFORMATFLAG);
                        internalResponse.MWMessage = internalResponse.Message;
                    }
                }

                // Runs last, so a gateway error object overrides every message and action code set
                // above with "cause - explanation".
                if (mapper is not null && mapper.error is not null)
                {
                    //external response contains errors
                    internalResponse.MWActionCode = Convert.ToString((int)SOLRANEX.TLVParser.ActionCodes.PINFORMATFLAG);
                    internalResponse.MWMessage = string.Format("{0} - {1}", mapper.error.cause, mapper.error.explanation);
                    internalResponse.Message = string.Format("{0} - {1}", mapper.error.cause, mapper.error.explanation);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged but not rethrown, so a partly filled internalResponse
                // reaches the caller.
                LogException(ex);
            }
        }

        /// <summary>
        /// Turns a hex string, optionally with dashes, into bytes two characters at a time: "0A-FF"
        /// becomes "0AFF" and then bytes 0x0A and 0xFF.
        /// </summary>
        public static byte[] ConvertFromStringToHex(string inputHex)
        {
            inputHex = inputHex.Replace("-", "");
            // Integer division drops a trailing odd character, so "0AF" yields one byte; a non-hex
            // pair makes Convert.ToByte throw.
            byte[] resultantArray = new byte[inputHex.Length / 2];
            for (int i = 0; i < resultantArray.Length; i++)
            {
                resultantArray[i] = Convert.ToByte(inputHex.Substring(i * 2, 2), 16);
            }
            return resultantArray;
        }

        /// <summary>
        /// Builds the SMS notification model for a completed transaction; when the condition below
        /// does not hold, the default SMSModel is returned, and exceptions are logged with the
        /// partly filled model returned.
        /// </summary>
        public override SMSModel GenerateSMSTemplate(ExecuteTransactionReq inRequest, ExecuteTransactionRes inResponse, ExternalRequestBase exRequest, ExternalResponseBase exResponse, long? bankId)
        {
            SMSModel sms = new SMSModel();
            try
            {
                string action = string.Empty;
                string pan = string.Empty;
                ExecuteTransactionRes _mappedData = inResponse;
                ExecuteTransactionReq request = inRequest;
                // Both the success action code and the capture operation must match before any SMS
                // field is filled.
                if (_mappedData.ActionCode == MPGSConstants.SuccessActionCode && action == MPGSConstants.OperationCAPTURE)
                {
                    // The sale flag chooses both the config key that enables sending and the
                    // template key, picking the void variants when it is false.
                    bool isTransactionSale = action == MPGSConstants.OperationCAPTURE ? true : false;
                    string confParameterConstant = isTransactionSale ? ConfParameterConstants.SendSMSWithTransactionSale : ConfParameterConstants.SendSMSWithTransactionVoid;
                    string _sms = isTransactionSale ? SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.TransactionSMSTemplate, bankId) : SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.TransactionSMSTemplateVoid, bankId);
                    bool withTransactionSale = false;
                    // A missing or non-boolean configuration value leaves IsSendSMS false.
                    bool.TryParse(SysConfigurationManager.GetConfParameterValue(confParameterConstant, bankId), out withTransactionSale);
                    sms.IsSendSMS = withTransactionSale;
                    sms.TransactionSMSTemplate = _sms;
                    sms.toMobileNumber = request.MobileNo;
                    sms.PAN = pan;
                    sms.Amount = request.AmountTrxn;
                    Merchant merchant = TransactionMerchant;
                    if (merchant is not null)
                    {
                        sms.MerchantName = merchant.MerchantName;
                        sms.MerchantID = merchant.MerchantId.ToString();
                    }
                    sms.ReferenceNumber = _mappedData.TransactionNo;
                    sms.CommunicationLogId = CommunicationLogId;
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
            return sms;
        }

        /// <summary>
        /// Parses ICC data into the fixed set of EMV fields that MPGS accepts; tags outside the
        /// switch are ignored, and a tag that appears twice keeps its last value.
        /// </summary>
        public EmvRequest ParseEmv(string ICCardSystemRelatedData)
        {
            EmvRequest emvRequest = new EmvRequest();
            EMVInfoWrapper ewrapperResult;
            ewrapperResult = new EMVInfoPlainWrapper();
            if (ICCardSystemRelatedData == null)
                throw new SOLRANEXSystemException("IC Card System Related Data Is empty");

            ewrapperResult.LoadData(ICCardSystemRelatedData);

            // Matching uses each tag's hex string form, so "9F02" must match exactly as written.
            foreach (var item in ewrapperResult.ExtractedTLVList)
            {
                switch (item.TagStr)
                {
                    case "84":
                        emvRequest.EMV84 = item.Value; break;
                    case "5F34":
                        emvRequest.Emv5F34 = item.Value; break;
                    case "82":
                        emvRequest.Emv82 = item.Value; break;
                    case "95":
                        emvRequest.Emv95 = item.Value; break;
                    case "9F02":
                        emvRequest.Emv9F02 = item.Value; break;
                    case "9A":
                        emvRequest.Emv9A = item.Value; break;
                    case "5F2A":
                        // Four-character currency and country code values lose their first
                        // character, so "0123" is sent as "123"; other lengths pass through
                        // unchanged.
                        emvRequest.Emv5F2A = item.Value.Length == 4 ? item.Value.Substring(1, 3) : item.Value; break;
                    case "9F1A":
                        emvRequest.Emv9F1A = item.Value.Length == 4 ? item.Value.Substring(1, 3) : item.Value; break;
                    case "9F10":
                        emvRequest.Emv9F10 = item.Value; break;
                    case "9F34":
                        emvRequest.Emv9F34 = item.Value; break;
                    case "9F36":
                        emvRequest.Emv9F36 = item.Value; break;
                    case "9F26":
                        emvRequest.Emv9F26 = item.Value; break;
                    case "9F27":
                        emvRequest.Emv9F27 = item.Value; break;
                    case "9F33":
                        emvRequest.Emv9F33 = item.Value; break;
                    case "9C":
                        emvRequest.Emv9C = item.Value; break;
                    case "9F37":
                        emvRequest.Emv9F37 = item.Value; break;
                }
            }
            return emvRequest;
        }

        /// <summary>
        /// Maps a full three-character POS entry mode to an MPGS PAN entry mode constant; unknown
        /// modes throw.
        /// </summary>
        public string getPanEntryFormPosEntry(string POSEntry)
        {
            string PanEntryMode = "";
            try
            {

                // The whole string is matched without padding, unlike the two-character prefix
                // used elsewhere, so "51" falls to the default while "051" maps to chip; a null
                // value also reaches the default.
                switch (POSEntry)
                {
                    case "011":
                        PanEntryMode = MPGSConstants.PanEnteryKEYED;
                        break;
                    case "021":
                        PanEntryMode = MPGSConstants.PanEnterySWIPE;
                        break;
                    case "801":
                        PanEntryMode = MPGSConstants.PanEnteryCHIPFALLBACK;
                        break;
                    case "802":
                        PanEntryMode = MPGSConstants.PanEnteryCHIPFALLBACK;
                        break;
                    case "051":
                        PanEntryMode = MPGSConstants.PanEnteryCHIP;
                        break;
                    case "052":
                        PanEntryMode = MPGSConstants.PanEnteryCHIP;
                        break;
                    case "071":
                    case "072":
                        PanEntryMode = MPGSConstants.PanEnteryCONTACTLESS;
                        break;
                    default:
                        throw new SOLRANEXSystemException("POS Entery Mode is not found");
                }
                return PanEntryMode;
            }
            catch (System.Exception)
            {
                // Every failure, including the default case's own exception, is rethrown as a new
                // exception with the same message, so callers see one error text for any unmatched
                // mode.
                throw new SOLRANEXSystemException("POS Entery Mode is not found");
            }
        }
    }
}
