// Stand-in for the banks' HTTP gateways (not the product): MPGS's 3-D Secure. The enrollment check of a card
// (PUT .../3DSecureId/{id}) answers where its holder authenticates: the issuer's access control server (ACS), this
// stand-in's /acs page, which asks for the holder's password (the card's PIN in cards.txt) and posts the result (PaRes)
// back to the merchant's page (TermUrl); the gateway then answers the authentication (GET .../transaction/{id}), and a
// payment of an enrolled card on the web is approved only with the token of a successful authentication of it.
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace BankHostStandIn;

public sealed partial class HttpHost
{
    sealed class Attempt
    {
        public string Id, Pan, Merchant, Amount, Currency, Status = "C", Token;
        public int Attempts;
        public bool Used;
    }

    /// <summary>The 3-D Secure authentications by their 3DSecureId.</summary>
    readonly ConcurrentDictionary<string, Attempt> authentications = new();

    const int PasswordAttempts = 3;

    /// <summary>CHECK_3DS_ENROLLMENT: an enrolled card gets the ACS address and the PaReq to post there.</summary>
    JsonNode CheckEnrollment(string merchant, string id, JsonNode request)
    {
        string pan = (string)request["sourceOfFunds"]?["provided"]?["card"]?["number"];
        var card = ledger.Find(pan);
        string enrolled = card == null ? "U" : card.Enrolled ? "Y" : "N";
        var secure = new JsonObject { ["veResEnrolled"] = enrolled };
        if (enrolled == "Y")
        {
            authentications[id] = new Attempt
            {
                Id = id, Pan = pan, Merchant = merchant,
                Amount = request["order"]?["amount"]?.ToString(), Currency = (string)request["order"]?["currency"],
            };
            secure["xid"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(id));
            secure["authenticationRedirect"] = new JsonObject
            {
                ["customized"] = new JsonObject { ["acsUrl"] = $"http://127.0.0.1:{port}/acs", ["paReq"] = PaReq(id) },
            };
        }
        return new JsonObject
        {
            ["result"] = "SUCCESS", ["merchant"] = merchant, ["3DSecureId"] = id, ["3DSecure"] = secure,
            ["response"] = new JsonObject
            {
                ["gatewayRecommendation"] = "PROCEED",
                ["3DSecure"] = new JsonObject { ["gatewayCode"] = enrolled == "Y" ? "CARD_ENROLLED" : enrolled == "N" ? "CARD_NOT_ENROLLED" : "ENROLLMENT_STATUS_UNDETERMINED" },
            },
        };
    }

    /// <summary>The ACS page: the PaReq, TermUrl and MD that the merchant's page posted, then the holder's password.</summary>
    string Acs(NameValueCollection form)
    {
        string paReq = form["PaReq"], termUrl = form["TermUrl"], md = form["MD"];
        string id = paReq == null ? null : Encoding.UTF8.GetString(Convert.FromBase64String(paReq));
        if (id == null || !authentications.TryGetValue(id, out var auth) || auth.Status != "C" || string.IsNullOrEmpty(termUrl))
            return Page("<p>This authentication is not known or is over.</p>");
        string note = "";
        if (form["Password"] != null || form["Cancel"] != null)
        {
            auth.Attempts++;
            if (form["Cancel"] == null && form["Password"] == ledger.Find(auth.Pan)?.Pin)
            {
                auth.Status = "Y";
                auth.Token = Convert.ToBase64String(RandomNumberGenerator.GetBytes(20));
            }
            else if (form["Cancel"] != null || auth.Attempts >= PasswordAttempts)
                auth.Status = "N";
            else
                note = $"<p style=\"color:#b00\">Wrong password: {PasswordAttempts - auth.Attempts} attempt(s) left.</p>";
            if (auth.Status != "C")
            {
                string paRes = Convert.ToBase64String(Encoding.UTF8.GetBytes(new JsonObject { ["id"] = id, ["status"] = auth.Status }.ToJsonString()));
                return Page($"<form id=\"f\" method=\"post\" action=\"{Html(termUrl)}\">{Hidden("PaRes", paRes)}{Hidden("MD", md)}"
                            + "<p>Returning to the merchant...</p><button type=\"submit\">Continue</button></form>"
                            + "<script>document.getElementById('f').submit();</script>");
            }
        }
        string pan = auth.Pan;
        return Page($"<h3>Verify your payment</h3><p>{Html(auth.Merchant)}: {Html(auth.Amount)} {Html(auth.Currency)}, card {pan[..6]}******{pan[^4..]}</p>{note}"
                    + $"<form method=\"post\" action=\"/acs\">{Hidden("PaReq", paReq)}{Hidden("TermUrl", termUrl)}{Hidden("MD", md)}"
                    + "<label>Password <input type=\"password\" name=\"Password\" autocomplete=\"off\" /></label> "
                    + "<button type=\"submit\">Submit</button> <button type=\"submit\" name=\"Cancel\" value=\"1\">Cancel</button></form>");
    }

    /// <summary>RETRIEVE of the authentication's transaction: PROCEED with its token when the holder authenticated.</summary>
    JsonNode Authentication(string id)
    {
        if (!authentications.TryGetValue(id, out var auth))
            return null;
        bool ok = auth.Status == "Y";
        return new JsonObject
        {
            ["result"] = ok ? "SUCCESS" : "FAILURE",
            ["response"] = new JsonObject { ["gatewayRecommendation"] = ok ? "PROCEED" : "DO_NOT_PROCEED" },
            ["3DSecure"] = new JsonObject { ["xid"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(id)) },
            ["authentication"] = new JsonObject
            {
                ["3ds"] = new JsonObject { ["transactionId"] = id, ["acsEci"] = ok ? "05" : "07", ["authenticationToken"] = auth.Token },
                ["3ds1"] = new JsonObject { ["veResEnrolled"] = "Y", ["paResStatus"] = auth.Status },
            },
        };
    }

    /// <summary>Why a payment on the web (source INTERNET) of a card that has an expiry and CVV is refused: another
    /// expiry or CVV, or an enrolled card without the token of its successful authentication (used once).</summary>
    Outcome? NotPresentRefusal(string pan, JsonNode card, JsonNode request)
    {
        var known = ledger.Find(pan);
        if ((string)request["transaction"]?["source"] != "INTERNET" || known?.Expiry == null)
            return null;
        string expiry = (string)card?["expiry"]?["year"] + (string)card?["expiry"]?["month"];
        var outcome = ledger.CheckNotPresent(pan, expiry, (string)card?["securityCode"]);
        if (outcome != Outcome.Approved)
            return outcome;
        if (!known.Enrolled)
            return null;
        string token = (string)request["authentication"]?["3ds"]?["authenticationToken"];
        var auth = authentications.Values.FirstOrDefault(a => a.Token != null && a.Token == token && a.Pan == pan && !a.Used);
        if (auth == null)
            return Outcome.NotAuthenticated;
        auth.Used = true;
        return null;
    }

    static string PaReq(string id) => Convert.ToBase64String(Encoding.UTF8.GetBytes(id));

    static string Html(string text) => WebUtility.HtmlEncode(text ?? "");

    static string Hidden(string name, string value) => $"<input type=\"hidden\" name=\"{name}\" value=\"{Html(value)}\" />";

    static string Page(string body) =>
        "<!DOCTYPE html><html><head><meta charset=\"utf-8\" /><title>3-D Secure</title></head>"
        + $"<body style=\"font-family:sans-serif\">{body}</body></html>";
}
