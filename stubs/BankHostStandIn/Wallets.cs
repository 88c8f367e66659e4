// Stand-in for the wallets' servers (not the product), beside the card gateways whose payments they feed.
// Samsung Pay's web checkout: a transaction is created for the merchant's service (/samsung/transactions), its SDK script
// (/samsung/sdk.js) opens the wallet's payment sheet (/samsung/sheet/{id}), where the payer picks a card of the ledger and
// confirms with the card's PIN; the sheet returns to the merchant's callback with ref_id, and the payment credential of
// ref_id (/samsung/transactions/paymentCredential/{id}) gives the card, its expiry and a 3-D Secure cryptogram that the card
// gateways take once (sent base64 here, not encrypted with the merchant's key).
// Apple Pay: the merchant session that Apple Pay JS validates the merchant with (/applepay/paymentSession: initiative web,
// the domain as initiative context), signed by this stand-in; /applepay/token plays the payer's device: the payment token
// of a card of the ledger (its PIN confirms), which the Apple Pay host's gateway (MPGS here) takes once, by its transaction
// id (its payment data is not encrypted here).
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace BankHostStandIn;

public sealed partial class HttpHost
{
    sealed class SamsungTransaction
    {
        public string Id, Service, Callback, Merchant, Amount, Currency, Pan, Cryptogram;
        public string[] Brands;
    }

    readonly ConcurrentDictionary<string, SamsungTransaction> samsungTransactions = new();
    static readonly RSA SamsungKey = RSA.Create(2048);
    static readonly byte[] AppleSigningKey = RandomNumberGenerator.GetBytes(32);

    JsonNode SamsungCreate(JsonNode request)
    {
        var details = request["paymentDetails"];
        var transaction = new SamsungTransaction
        {
            Id = NewId(), Callback = (string)request["callback"], Service = (string)details?["service"]?["id"],
            Merchant = (string)details?["merchant"]?["name"], Amount = details?["amount"]?["total"]?.ToString(),
            Currency = (string)details?["amount"]?["currency"],
            Brands = details?["allowedBrands"]?.AsArray().Select(b => (string)b).ToArray() ?? [],
        };
        if (string.IsNullOrEmpty(transaction.Service) || string.IsNullOrEmpty(transaction.Callback) || Minor(details?["amount"]?["total"]) <= 0)
            return new JsonObject { ["resultCode"] = "OPM1N1001", ["resultMessage"] = "Invalid service, callback or amount" };
        samsungTransactions[transaction.Id] = transaction;
        var key = SamsungKey.ExportParameters(false);
        return new JsonObject
        {
            ["resultCode"] = "0", ["resultMessage"] = "SUCCESS", ["id"] = transaction.Id,
            ["href"] = $"http://127.0.0.1:{port}/samsung/sheet/{transaction.Id}",
            ["encInfo"] = new JsonObject
            {
                ["mod"] = Convert.ToBase64String(key.Modulus), ["exp"] = Convert.ToBase64String(key.Exponent), ["keyId"] = transaction.Service,
            },
        };
    }

    static string SamsungSdk() =>
        "window.SamsungPay = { connect: function (id, href, serviceId, callback, cancel, countryCode) {\n"
        + "  location.href = href + '?callback=' + encodeURIComponent(callback) + '&cancel=' + encodeURIComponent(cancel) + '&country=' + countryCode; } };\n";

    /// <summary>The payment sheet: a card of the ledger of an allowed brand and its PIN; back to the callback with ref_id.</summary>
    (int, string, string) SamsungSheet(string id, NameValueCollection query, NameValueCollection form)
    {
        if (!samsungTransactions.TryGetValue(id, out var transaction) || transaction.Pan != null)
            return (200, "text/html; charset=utf-8", Page("<p>This Samsung Pay payment is not known or is over.</p>"));
        string back = query["callback"] ?? transaction.Callback, cancel = query["cancel"] ?? back;
        if (form["Cancel"] != null)
            return (302, cancel, null);
        string note = "";
        if (form["CardNumber"] != null)
        {
            string pan = form["CardNumber"].Replace(" ", "");
            var card = ledger.Find(pan);
            string brand = pan.StartsWith('4') ? "VI" : pan.StartsWith('5') ? "MC" : "";
            if (card == null || card.Expiry == null || !transaction.Brands.Contains(brand))
                note = "<p style=\"color:#b00\">This card can not pay here.</p>";
            else if (form["Pin"] != card.Pin)
                note = "<p style=\"color:#b00\">Wrong PIN.</p>";
            else
            {
                transaction.Pan = pan;
                transaction.Cryptogram = Convert.ToBase64String(RandomNumberGenerator.GetBytes(20));
                authentications[transaction.Id] = new Attempt { Id = transaction.Id, Pan = pan, Status = "Y", Token = transaction.Cryptogram };
                return (302, back + (back.Contains('?') ? "&" : "?") + "ref_id=" + transaction.Id, null);
            }
        }
        string action = $"/samsung/sheet/{id}?callback={Uri.EscapeDataString(back)}&cancel={Uri.EscapeDataString(cancel)}";
        return (200, "text/html; charset=utf-8", Page($"<h3>Samsung Pay</h3><p>{Html(transaction.Merchant)}: {Html(transaction.Amount)} {Html(transaction.Currency)}</p>{note}"
            + $"<form method=\"post\" action=\"{Html(action)}\"><label>Card <input name=\"CardNumber\" /></label> "
            + "<label>PIN <input type=\"password\" name=\"Pin\" /></label> <button type=\"submit\">Pay</button> "
            + "<button type=\"submit\" name=\"Cancel\" value=\"1\">Cancel</button></form>"));
    }

    JsonNode SamsungCredential(string id, string service)
    {
        if (!samsungTransactions.TryGetValue(id, out var transaction) || transaction.Pan == null || transaction.Service != service)
            return new JsonObject { ["resultCode"] = "OPM1N1002", ["resultMessage"] = "No payment credential for " + id };
        var card = ledger.Find(transaction.Pan);
        var payload = new JsonObject
        {
            ["dpan"] = transaction.Pan, ["expiry"] = card.Expiry, ["cryptogram"] = transaction.Cryptogram,
            ["eci"] = transaction.Pan.StartsWith('4') ? "05" : "02",
        };
        return new JsonObject
        {
            ["resultCode"] = "0", ["method"] = "3DS", ["card_brand"] = transaction.Pan.StartsWith('4') ? "VI" : "MC",
            ["card_last4digits"] = transaction.Pan[^4..],
            ["3DS"] = new JsonObject { ["type"] = "S", ["version"] = "100", ["data"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(payload.ToJsonString())) },
        };
    }

    /// <summary>Apple Pay's merchant session for a merchant identifier on a web domain.</summary>
    static JsonNode ApplePaySession(JsonNode request)
    {
        string merchant = (string)request["merchantIdentifier"], domain = (string)request["initiativeContext"];
        if ((string)request["initiative"] != "web" || string.IsNullOrEmpty(merchant) || string.IsNullOrEmpty(domain))
            return new JsonObject { ["statusCode"] = "400", ["statusMessage"] = "Payment Services Exception merchantIdentifier, initiative or initiativeContext invalid" };
        long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        var session = new JsonObject
        {
            ["epochTimestamp"] = now, ["expiresAt"] = now + 3600000, ["merchantSessionIdentifier"] = "SSH" + NewId(),
            ["nonce"] = Convert.ToHexString(RandomNumberGenerator.GetBytes(4)).ToLower(),
            ["merchantIdentifier"] = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(merchant))),
            ["domainName"] = domain, ["displayName"] = (string)request["displayName"] ?? merchant, ["retries"] = 0,
            ["operationalAnalyticsIdentifier"] = ((string)request["displayName"] ?? merchant) + ":" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(merchant))),
        };
        session["signature"] = Convert.ToBase64String(HMACSHA256.HashData(AppleSigningKey, Encoding.UTF8.GetBytes(session.ToJsonString())));
        return session;
    }

    /// <summary>The payer's device: the Apple Pay payment token of a card of the ledger, confirmed by the card's PIN.</summary>
    JsonNode ApplePayToken(JsonNode request)
    {
        string pan = (string)request["card"];
        var card = ledger.Find(pan);
        if (card == null || card.Expiry == null || (string)request["pin"] != card.Pin)
            return new JsonObject { ["error"] = "This card can not pay with Apple Pay" };
        string id = NewId();
        authentications[id] = new Attempt { Id = id, Pan = pan, Status = "Y", Token = Convert.ToBase64String(RandomNumberGenerator.GetBytes(20)) };
        return new JsonObject
        {
            ["paymentData"] = new JsonObject
            {
                ["version"] = "EC_v1", ["data"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(id)),
                ["signature"] = Convert.ToBase64String(HMACSHA256.HashData(AppleSigningKey, Encoding.UTF8.GetBytes(id))),
                ["header"] = new JsonObject { ["transactionId"] = id },
            },
            ["paymentMethod"] = new JsonObject { ["displayName"] = (pan.StartsWith('4') ? "Visa " : "MasterCard ") + pan[^4..], ["network"] = pan.StartsWith('4') ? "Visa" : "MasterCard", ["type"] = "debit" },
            ["transactionIdentifier"] = id,
        };
    }

    /// <summary>The card of an Apple Pay payment token issued here and not yet paid (then it is used).</summary>
    Attempt WalletCard(string token)
    {
        if (string.IsNullOrEmpty(token))
            return null;
        string id = (string)JsonNode.Parse(token)?["paymentData"]?["header"]?["transactionId"];
        if (id == null || !authentications.TryGetValue(id, out var auth) || auth.Used || auth.Status != "Y")
            return null;
        auth.Used = true;
        return auth;
    }
}
