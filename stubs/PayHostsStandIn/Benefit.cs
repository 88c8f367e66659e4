// Stand-in for the Benefit payment gateway (not the product), over the debit cards of its cards file (lines "PAN PIN
// BALANCE EXPIRY", balance in minor units, expiry YYMM). POST /benefit with a merchant's tranportal id and password:
// action 1 (amt, currencycode, trackId, responseURL, the merchant's udf1-udf5) answers the payment page's address (result); action 8 answers the
// payment of the trackId (result CAPTURED, NOT CAPTURED with errorText, or PENDING while the payer is on the page). The
// payment page (/benefit/pay/{paymentId}) takes the card, its expiry and PIN and sends the payer back to responseURL.
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace PayHostsStandIn;

public sealed class Benefit
{
    sealed class Payment
    {
        public string PaymentId, TrackId, Amount, Currency, MerchantReference, Order, ResponseUrl, Result = "PENDING", ErrorText, TransId, AuthCode;
    }

    readonly int port;
    readonly ConcurrentDictionary<string, (string Pin, long Balance, string Expiry)> cards = new();
    readonly ConcurrentDictionary<string, Payment> payments = new();
    readonly object sync = new();

    public Benefit(int port, string cardsFile)
    {
        this.port = port;
        if (cardsFile == null || !File.Exists(cardsFile)) return;
        foreach (var line in File.ReadAllLines(cardsFile))
        {
            var parts = line.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 4) cards[parts[0]] = (parts[1], long.Parse(parts[2]), parts[3]);
        }
    }

    public JsonNode Handle(JsonNode request)
    {
        // The tranportal id and password are only checked to be non-empty; no merchant list is
        // kept, so any pair is accepted.
        if (string.IsNullOrWhiteSpace((string)request["id"]) || string.IsNullOrWhiteSpace((string)request["password"]))
            return Error("IPAY0100001", "Missing tranportal id or password");
        string trackId = (string)request["trackId"];
        switch ((string)request["action"])
        {
            case "1":
                if (!decimal.TryParse((string)request["amt"], NumberStyles.Number, CultureInfo.InvariantCulture, out var amount) || amount <= 0)
                    return Error("IPAY0100013", "Invalid amount");
                if (string.IsNullOrWhiteSpace(trackId) || string.IsNullOrWhiteSpace((string)request["responseURL"]))
                    return Error("IPAY0100008", "Missing track id or response URL");
                var payment = new Payment
                {
                    PaymentId = RandomNumberGenerator.GetInt32(100000000, int.MaxValue).ToString() + RandomNumberGenerator.GetInt32(0, 1000000000),
                    TrackId = trackId, Amount = (string)request["amt"], Currency = (string)request["currencycode"],
                    MerchantReference = (string)request["udf3"], Order = (string)request["udf4"], ResponseUrl = (string)request["responseURL"],
                };
                payments[payment.PaymentId] = payment;
                return new JsonObject { ["result"] = $"http://127.0.0.1:{port}/benefit/pay/{payment.PaymentId}", ["paymentId"] = payment.PaymentId };
            case "8":
                var found = payments.Values.LastOrDefault(p => p.TrackId == trackId);
                if (found == null)
                    return Error("IPAY0100263", "Payment not found");
                return new JsonObject
                {
                    ["result"] = found.Result, ["errorText"] = found.ErrorText, ["paymentId"] = found.PaymentId, ["trackId"] = found.TrackId,
                    ["transId"] = found.TransId, ["authCode"] = found.AuthCode, ["amt"] = found.Amount, ["currencycode"] = found.Currency,
                    ["udf3"] = found.MerchantReference, ["udf4"] = found.Order,
                };
            default:
                throw new InvalidOperationException("action " + (string)request["action"] + " is not served");
        }
    }

    /// <summary>The payment page, and the payer's card posted to it.</summary>
    public string Page(string paymentId, NameValueCollection form)
    {
        if (!payments.TryGetValue(paymentId, out var payment))
            return Html("<p>This payment is not known.</p>");
        if (form == null || payment.Result != "PENDING")
            return payment.Result != "PENDING" ? Back(payment) : Html(
                $"<h3>Benefit</h3><p>Pay {Encode(payment.Amount)} ({Encode(payment.Currency)})</p><form method=\"post\">"
                + "<label>Card number <input name=\"card\" inputmode=\"numeric\" /></label> <label>Expiry (MMYY) <input name=\"expiry\" size=\"4\" /></label> "
                + "<label>PIN <input type=\"password\" name=\"pin\" size=\"4\" /></label> <button type=\"submit\">Pay</button> "
                + "<button type=\"submit\" name=\"cancel\" value=\"1\">Cancel</button></form>");
        lock (sync)
        {
            string pan = form["card"], expiry = form["expiry"] ?? "";
            long amount = (long)Math.Round(decimal.Parse(payment.Amount, CultureInfo.InvariantCulture) * 100);
            payment.ErrorText = form["cancel"] != null ? "Cancelled by the payer"
                : pan == null || !cards.TryGetValue(pan, out var card) ? "Invalid card number"
                : expiry.Length != 4 || expiry[2..] + expiry[..2] != card.Expiry ? "Expired card"
                : form["pin"] != card.Pin ? "Incorrect PIN"
                : amount > card.Balance ? "Insufficient funds" : null;
            if (payment.ErrorText == null)
            {
                cards[pan] = (cards[pan].Pin, cards[pan].Balance - amount, cards[pan].Expiry);
                payment.TransId = DateTime.UtcNow.ToString("yyMMddHHmmss") + RandomNumberGenerator.GetInt32(0, 1000).ToString("D3");
                payment.AuthCode = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
            }
            payment.Result = payment.ErrorText == null ? "CAPTURED" : "NOT CAPTURED";
        }
        return Back(payment);
    }

    /// <summary>
    /// The payer is sent back by a plain GET to responseURL after three seconds, carrying no
    /// payment data; the merchant learns the outcome only by asking with action 8.
    /// </summary>
    static string Back(Payment payment) => Html(
        $"<meta http-equiv=\"refresh\" content=\"3;url={Encode(payment.ResponseUrl)}\" />"
        + $"<h3>{(payment.Result == "CAPTURED" ? "Payment approved" : "Payment declined: " + Encode(payment.ErrorText))}</h3>"
        + $"<p><a href=\"{Encode(payment.ResponseUrl)}\">Back to the merchant</a></p>");

    static string Encode(string text) => WebUtility.HtmlEncode(text ?? "");

    static string Html(string body) =>
        $"<!DOCTYPE html><html><head><meta charset=\"utf-8\" /><title>Benefit</title></head><body style=\"font-family:sans-serif\">{body}</body></html>";

    static JsonNode Error(string code, string text) => new JsonObject { ["errorCode"] = code, ["errorText"] = text };
}
