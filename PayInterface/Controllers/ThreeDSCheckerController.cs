/*
 * Drives card 3-D Secure and wallet pages between the browser and the Cube back end. Check3DS
 * fetches the stored transaction by token, MID and TID. For 3DS2 it renders the Setup3DS partial
 * with a hashed DorreNoCard request serialized in ViewBag; otherwise it posts gateway-specific
 * fields to the payment server. Process3DS packs PaRes or the query string into a hashed request,
 * and Process3DSResult deserializes and sends such a request, then redirects or shows its message.
 * Setup3DSComplete sends the 3DS2 request with a device fingerprint and answers with JSON, while
 * CheckWallet builds a Samsung Pay model and OnException logs every action failure with a ticket
 * id.
 */
using Newtonsoft.Json;
using PayInterface.Communicators;
using PayInterface.Extentions;
using PayInterface.Helpers;
using PayInterface.Messages;
using PayInterface.Messages.Cube;
using PayInterface.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace PayInterface.Controllers
{
    public class ThreeDSCheckerController : BaseContoller
    {
        /// <summary>
        /// Only the token is validated. MID and TID pass through unchecked, so a blank value
        /// reaches Cube as is.
        /// </summary>
        public async Task<ActionResult> Check3DS(string token, string MID, string TID)
        {
            if (string.IsNullOrWhiteSpace(token))
                throw new Exception("Token is not valid");

            var fetch3DTransactionReq = new Fetch3DTransactionRequest();
            fetch3DTransactionReq.TransactionToken = token;
            fetch3DTransactionReq.TerminalId = TID;
            fetch3DTransactionReq.MerchantId = MID;

            // Hashing runs only after all three fields are set, so the request is complete when
            // GenerateRequestSecureHash sees it.
            CubeCommunicator.GenerateRequestSecureHash(fetch3DTransactionReq);


            var fetch3DTransactionRes = await PayInterface.Communicators.CubeCommunicator.Instance.SendAsync
                <Fetch3DTransactionRequest, Fetch3DTransactionResponse>
                    (fetch3DTransactionReq, CubeCommunicatorActions.Fetch3DTransaction, RequestLanguage.ToString());

            // A null response and an unsuccessful one are treated alike, and both end in
            // OnException via the thrown exception.
            if (fetch3DTransactionRes == null || !fetch3DTransactionRes.Success)
                throw new Exception("An error occured while Check 3DS");

            // Collects the form fields for whichever gateway branch runs. An unmatched gateway
            // type leaves it empty, so the setup model or the redirect post carries no fields.
            Dictionary<String, Object> objData = new Dictionary<string, Object>();

            //is 3ds2

            if (fetch3DTransactionRes.ThreeDSTrxn.Is3ds2)
            {
                // The chained assignment nulls all three card fields before the response is
                // serialized into ViewBag.ThreeDSTxn, and before the request below copies them
                // into PAN, cvv2 and DateExpiration.
                fetch3DTransactionRes.CardNumber = fetch3DTransactionRes.CVV = fetch3DTransactionRes.ExpDate = null;
                ViewBag.ThreeDSTxn = JsonConvert.SerializeObject(fetch3DTransactionRes);

                // This request is prepared and hashed but not sent here. It is serialized into
                // ViewBag.DorreNoCardForCheck3DS, the same DorreNoCardRequest shape that
                // Setup3DSComplete deserializes.
                var dorreNoCardRequest = new DorreNoCardRequest();
                dorreNoCardRequest.ThreeDSTxnId = token;
                dorreNoCardRequest.TerminalId = TID;
                dorreNoCardRequest.MerchantId = MID;
                dorreNoCardRequest.PAN = fetch3DTransactionRes.CardNumber;
                dorreNoCardRequest.cvv2 = fetch3DTransactionRes.CVV;
                dorreNoCardRequest.DateExpiration = fetch3DTransactionRes.ExpDate;
                CubeCommunicator.GenerateRequestSecureHash(dorreNoCardRequest);

                ViewBag.DorreNoCardForCheck3DS = JsonConvert.SerializeObject(dorreNoCardRequest);

                // ToUpper makes the match case-insensitive. A null GatewayType throws here and is
                // handled by OnException.
                switch (fetch3DTransactionRes.ThreeDSTrxn.GatewayType.ToUpper())             
                {
                    case "CYBERSOURCE":
                        objData.Add("JWT", fetch3DTransactionRes.ThreeDSTrxn.Command);
                        break;

                    case "MPGS":

                        // When TxnStatus is 0, Command goes out as threeDSMethodData. Any other
                        // status sends it as creq, but only when it is non-blank, so status 1 with
                        // an empty Command leaves objData empty.
                        if (fetch3DTransactionRes.ThreeDSTrxn.TxnStatus == 0)
                            objData.Add("threeDSMethodData", fetch3DTransactionRes.ThreeDSTrxn.Command);
                        else if (!string.IsNullOrWhiteSpace(fetch3DTransactionRes.ThreeDSTrxn.Command))
                            objData.Add("creq", fetch3DTransactionRes.ThreeDSTrxn.Command);
                        break;
                }
                

                // GatewayType is upper-cased again, so the model carries the same normalized value
                // the switch matched on.
                var setup3DSModel = new Setup3DSModel
                {
                    ObjData = objData,
                    URL = fetch3DTransactionRes.ThreeDSTrxn.PaymentServerURL,
                    GatewayType = fetch3DTransactionRes.ThreeDSTrxn.GatewayType.ToUpper(),
                    TxnStatus = fetch3DTransactionRes.ThreeDSTrxn.TxnStatus
                };

                return PartialView("Setup3DS", setup3DSModel);
            }

            // This is the non-3DS2 path, where the card number, expiry and CVV are still on the
            // response. The fields built here are handed to RedirectAndPost together with
            // PaymentServerURL.
            switch (fetch3DTransactionRes.ThreeDSTrxn.GatewayType.ToUpper())
            {
                case "MIGS":
                    objData.Add("vpc_AccessCode", fetch3DTransactionRes.ThreeDSTrxn.AccessCode);
                    objData.Add("vpc_Amount", fetch3DTransactionRes.ThreeDSTrxn.Amount);
                    objData.Add("vpc_Card", fetch3DTransactionRes.ThreeDSTrxn.CardType);
                    objData.Add("vpc_CardExp", fetch3DTransactionRes.ExpDate);
                    objData.Add("vpc_CardNum", fetch3DTransactionRes.CardNumber);
                    objData.Add("vpc_CardSecurityCode", fetch3DTransactionRes.CVV);
                    objData.Add("vpc_Command", fetch3DTransactionRes.ThreeDSTrxn.Command);
                    objData.Add("vpc_Currency", fetch3DTransactionRes.IsoCurrency);
                    objData.Add("vpc_Gateway", fetch3DTransactionRes.ThreeDSTrxn.Gateway);
                    objData.Add("vpc_MerchTxnRef", fetch3DTransactionRes.ThreeDSTrxn.MerchTxnRef);
                    objData.Add("vpc_Merchant", fetch3DTransactionRes.ThreeDSTrxn.MerchantAccount);
                    objData.Add("vpc_ReturnURL", fetch3DTransactionRes.ThreeDSTrxn.ResponseURL);
                    objData.Add("vpc_Version", fetch3DTransactionRes.ThreeDSTrxn.Version);
                    objData.Add("vpc_SecureHash", fetch3DTransactionRes.ThreeDSTrxn.SecureHash);
                    objData.Add("vpc_SecureHashType", fetch3DTransactionRes.ThreeDSTrxn.SecureHashType);

                    // vpc_OrderInfo is added only when non-blank, so an empty value is omitted
                    // rather than sent as an empty field.
                    if (!string.IsNullOrWhiteSpace(fetch3DTransactionRes.ThreeDSTrxn.OrderInfo))
                        objData.Add("vpc_OrderInfo", fetch3DTransactionRes.ThreeDSTrxn.OrderInfo);
                    break;
                case "MPGS":
                    // MPGS and CYBERSOURCE below build the same three fields: Command as PaReq,
                    // ResponseURL as TermUrl and MerchTxnRef as MD.
                    objData.Add("PaReq", fetch3DTransactionRes.ThreeDSTrxn.Command);
                    objData.Add("TermUrl", fetch3DTransactionRes.ThreeDSTrxn.ResponseURL);
                    objData.Add("MD", fetch3DTransactionRes.ThreeDSTrxn.MerchTxnRef);
                    break;
                case "NPS":
                    objData.Add("AcsTransID", fetch3DTransactionRes.ThreeDSTrxn.ThreeDSId);
                    // TxnGuid is sent in its string form. Lang, like vpc_OrderInfo, is included
                    // only when non-blank.
                    objData.Add("ThreeDSServerTransID", fetch3DTransactionRes.ThreeDSTrxn.TxnGuid.ToString());

                    if (!string.IsNullOrWhiteSpace(fetch3DTransactionRes.ThreeDSTrxn.Lang))
                        objData.Add("Lang", fetch3DTransactionRes.ThreeDSTrxn.Lang);
                    break;
                case "CYBERSOURCE":
                    objData.Add("PaReq", fetch3DTransactionRes.ThreeDSTrxn.Command);
                    objData.Add("TermUrl", fetch3DTransactionRes.ThreeDSTrxn.ResponseURL);
                    objData.Add("MD", fetch3DTransactionRes.ThreeDSTrxn.MerchTxnRef);
                    break;
                case "EPG":
                    objData.Add("TransactionID", fetch3DTransactionRes.ThreeDSTrxn.ThreeDSXID);
                    break;
            }

            return this.RedirectAndPost(fetch3DTransactionRes.ThreeDSTrxn.PaymentServerURL, objData);

        }

        /// <summary>
        /// Serializes any object to JSON and Base64-encodes its ASCII bytes. Encoding.ASCII turns
        /// each non-ASCII character into '?', so a value containing "é" decodes back with "?".
        /// </summary>
        public static string Base64Encode(object obj)
        {
            var plainTextJson = JsonConvert.SerializeObject(obj);


            var plainTextBytes = Encoding.ASCII.GetBytes(plainTextJson);
            return Convert.ToBase64String(plainTextBytes);
        }

        /// <summary>
        /// Builds a DorreNoCard request from the returned 3DS data and renders the default partial
        /// with that hashed request serialized in ViewBag.PaymentRequest.
        /// </summary>
        public ActionResult Process3DS(string token, string MID, string TID)
        {
            string PaRes = Request.Form["PaRes"];
            string MD = Request.Form["MD"];

            // SortedList keeps the parameters ordered by key, so the JSON lists them the same way
            // whatever the query order. Add throws on a duplicate: "amp;MID" and "MID" both become
            // "MID", and the second one throws.
            var dic = new SortedList<string, string>();
            foreach (string key in Request.QueryString)
            {
                // A value-only query part such as "?abc" with no "=" yields a null key in ASP.NET,
                // and those entries are skipped.
                if (key ==null)
                    continue;
                // Stripping "amp;" recovers names from an HTML-escaped URL. For example,
                // "?MID=1&amp;TID=2" arrives with the key "amp;TID" and is stored as "TID".
                var paramName = key?.Replace("amp;", "");
                var val = Request.QueryString[key];
                dic.Add(paramName, val);
                // Non-blank MID and TID arguments win, and query values fill them only when they
                // are blank.
                if (string.IsNullOrWhiteSpace(MID)
                    && paramName == "MID")
                {
                    MID = val;
                }
                else if (string.IsNullOrWhiteSpace(TID)
                   && paramName == "TID")
                {
                    TID = val;
                }
            }

            string jsonStr = JsonConvert.SerializeObject(dic);


            var req = new DorreNoCardRequest();
            req.ThreeDSTxnId = token;
            req.TerminalId = TID;
            req.MerchantId = MID;
            // A posted PaRes is used as is; `??` falls back only on null, so an empty PaRes field
            // is kept. Otherwise the sorted query parameters are serialized, for example
            // {"MID":"1","TID":"2"}, and Base64-encoded.
            req.ThreeDSResponseData = PaRes?? Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(jsonStr));
            // The hash is generated after ThreeDSResponseData is set, so the request is complete
            // when GenerateRequestSecureHash sees it.
            CubeCommunicator.GenerateRequestSecureHash(req);
            ViewBag.PaymentRequest = JsonConvert.SerializeObject(req);

            return PartialView();
        }

        /// <summary>
        /// Sends a DorreNoCardRequest deserialized from the posted JSON to Cube, then either
        /// redirects to the returned URL or renders the result message.
        /// </summary>
        public async Task<ActionResult> Process3DSResult(string PaymentRequest)
        {

            // Malformed JSON throws from JsonConvert itself, and a null result is rejected below;
            // both cases end in OnException.
            var fetch3DTransactionReq = JsonConvert.DeserializeObject<DorreNoCardRequest>(PaymentRequest);

            if (fetch3DTransactionReq == null)
                throw new Exception("Error fetch 3ds request");

            DorreNoCardResponse DorreNoCardRes = await CubeCommunicator.Instance.SendAsync<DorreNoCardRequest, DorreNoCardResponse>
                    (fetch3DTransactionReq, CubeCommunicatorActions.DorreNoCard, RequestLanguage.ToString());

            PaymentRequest = null;

            if (DorreNoCardRes == null)
                throw new Exception("Error while processing 3ds transaction");

            // A non-blank ReturnURL takes precedence over Success, so the message view is reached
            // only when it is blank.
            if (!string.IsNullOrWhiteSpace(DorreNoCardRes.ReturnURL))
            {
                // Only 3DS2 CYBERSOURCE or MPGS results go back through Setup3DS, with RedirectURL
                // set to the string "True". A missing GatewayType gives null through ?. and simply
                // fails both comparisons.
                if ((DorreNoCardRes.GatewayType?.ToUpper()== "CYBERSOURCE" ||
                    DorreNoCardRes.GatewayType?.ToUpper()=="MPGS") && DorreNoCardRes.Is3ds2)
                {
           
                    ViewBag.RedirectURL = true.ToString();
                    ViewBag.URL = DorreNoCardRes.ReturnURL;
                    var setup3DSModel = new Setup3DSModel
                    {
                        RedirectURL = true.ToString(),
                        URL= DorreNoCardRes.ReturnURL
                    };

                    return PartialView("Setup3DS", setup3DSModel);
                }

                // Other gateways and non-3DS2 results get a plain HTTP redirect.
                return Redirect(DorreNoCardRes.ReturnURL);
            }


            // On success the system reference is appended: Message "OK" and SystemReference "123"
            // give "OK : 123". On failure only the message is shown.
            if (!DorreNoCardRes.Success)
                ViewBag.Message = DorreNoCardRes.Message;
            else
                ViewBag.Message = $"{DorreNoCardRes.Message} : {DorreNoCardRes.SystemReference}"; 

            return PartialView();
        }


        /// <summary>
        /// Runs for exceptions thrown by this controller's actions. It appends the time, a fresh
        /// GUID ticket id and the full exception text to a daily file named by formatting
        /// LogFilePath with yyyyMMdd. It then marks the exception handled and shows the Error
        /// partial with that ticket id.
        /// </summary>
        protected override void OnException(ExceptionContext filterContext)
        {
            var ticketId = Guid.NewGuid().ToString();

            System.IO.File.AppendAllText(Server.MapPath(string.Format(LogFilePath, DateTime.Now.ToString("yyyyMMdd"))), string.Format("At: {0}, TicketId:{1}, Details: {2}{3}",
                    DateTime.Now, ticketId, filterContext.Exception.ToString(), Environment.NewLine));

            // Marking the exception handled stops it propagating further, so the response becomes
            // the Error partial set below.
            filterContext.ExceptionHandled = true;

            ViewBag.ticketId = ticketId;
            filterContext.Result = PartialView("Error");

        }

        /// <summary>
        /// Takes JSON of the DorreNoCardForCheck3DS shape, adds the device fingerprint and sends it
        /// to Cube. It answers with JSON for a challenge or a redirect, and otherwise renders the
        /// Process3DSResult partial.
        /// </summary>
        public async Task<ActionResult> Setup3DSComplete(string DorreNoCardForCheck3DS, string deviceFingerPrint)
        {
            var fetch3DTransactionReq = JsonConvert.DeserializeObject<DorreNoCardRequest>(DorreNoCardForCheck3DS);

            if (fetch3DTransactionReq == null)
                throw new Exception("Error fetch 3ds request");


            fetch3DTransactionReq.DeviceFingerPrint = deviceFingerPrint;

            DorreNoCardResponse DorreNoCardRes = await CubeCommunicator.Instance.SendAsync<DorreNoCardRequest, DorreNoCardResponse>
                    (fetch3DTransactionReq, CubeCommunicatorActions.DorreNoCard, RequestLanguage.ToString());

            // A required challenge takes precedence over ReturnURL. The client receives the 3DS
            // transaction id, the challenge URL and the MID/TID taken from the request.
            if (DorreNoCardRes.ChallengeRequired)
            {
                var challengedData = new
                {
                    threedsTxnId = DorreNoCardRes.ThreeDSTxnId,
                    threedsUrl = DorreNoCardRes.ThreeDSUrl,
                    mid = fetch3DTransactionReq.MerchantId,
                    tid = fetch3DTransactionReq.TerminalId
                };

                return Json(challengedData);
            }
            else
            {
                // Without a challenge, a non-blank ReturnURL is sent with redirectURL as a boolean
                // true, not the "True" string used in Setup3DSModel.
                if (!string.IsNullOrWhiteSpace(DorreNoCardRes.ReturnURL))
                {
                    var redirectData = new
                    {
                        redirectURL = true,
                        url = DorreNoCardRes.ReturnURL
                    };
                    return Json(redirectData);
            
                }
            }

            if (!DorreNoCardRes.Success)
                ViewBag.Message = DorreNoCardRes.Message;
            else
                ViewBag.Message = $"{DorreNoCardRes.Message} : {DorreNoCardRes.SystemReference}";

            // Reuses the Process3DSResult partial, so both actions show the message the same way.
            return PartialView("Process3DSResult");
        }


        /// <summary>
        /// Performs the same token fetch as Check3DS, but with the synchronous Send, and renders
        /// _SamsungPay.
        /// </summary>
        public ActionResult CheckWallet(string token, string MID, string TID)
        {
            if (string.IsNullOrWhiteSpace(token))
                throw new Exception("Token is not valid");

            var fetch3DTransactionReq = new Fetch3DTransactionRequest();
            fetch3DTransactionReq.TransactionToken = token;
            fetch3DTransactionReq.TerminalId = TID;
            fetch3DTransactionReq.MerchantId = MID;

            CubeCommunicator.GenerateRequestSecureHash(fetch3DTransactionReq);


            var fetch3DTransactionRes = Communicators.CubeCommunicator.Instance.Send
                <Fetch3DTransactionRequest, Fetch3DTransactionResponse>
                    (fetch3DTransactionReq, CubeCommunicatorActions.Fetch3DTransaction, RequestLanguage.ToString());

            if (fetch3DTransactionRes == null || !fetch3DTransactionRes.Success)
                throw new Exception("An error occured while Check 3DS");

            var model = new SamsungPayModel();

            // Any gateway type other than SAMSUNG leaves the model at its defaults. For SAMSUNG,
            // ThreeDSTrxn fields are reused: PaymentServerURL as the SDK script, MerchTxnRef as
            // the service id, ResponseURL as the callback and OrderInfo as the country code.
            switch (fetch3DTransactionRes.ThreeDSTrxn.GatewayType.ToUpper())
            {
                case "SAMSUNG":
                    model.SamsungSDKJS = fetch3DTransactionRes.ThreeDSTrxn.PaymentServerURL;
                    model.ServiceId = fetch3DTransactionRes.ThreeDSTrxn.MerchTxnRef;
                    model.CallBack = fetch3DTransactionRes.ThreeDSTrxn.ResponseURL;
                    model.CountryCode = fetch3DTransactionRes.ThreeDSTrxn.OrderInfo;

                    // Command holds SamsungDataReq JSON. Blank JSON, a null result or a missing
                    // encInfo each leave the matching model fields unset rather than failing.
                    var json = fetch3DTransactionRes.ThreeDSTrxn.Command;

                    if (!string.IsNullOrWhiteSpace(json))
                    {
                        var samsungDataReq = JsonConvert.DeserializeObject<SamsungDataReq>(json);
                        if (samsungDataReq != null)
                        {
                            model.Id = samsungDataReq.id;
                            model.href = samsungDataReq.href;
                            if (samsungDataReq.encInfo != null)
                            {
                                model.Mod = samsungDataReq.encInfo.mod;
                                model.Exp = samsungDataReq.encInfo.exp;
                                model.KeyId = samsungDataReq.encInfo.keyId;
                            }
                        }
                    }
                    break;
            }

            // The model is passed only through ViewBag.ModelTest; View("_SamsungPay") is called
            // with no model argument.
            ViewBag.ModelTest = model;

            return View("_SamsungPay");
        }


    }
}
