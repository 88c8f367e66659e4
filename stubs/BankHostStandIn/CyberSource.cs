// Stand-in for the banks' HTTP gateways (not the product): CyberSource's REST API as the Cube's CyberSource communicator
// posts it (the message's Digest header checked). Payer authentication: the enrollment check of an enrolled card answers
// the ACS (this stand-in's /acs page, shared with MPGS) and its PaReq; the result of the holder's password answers the
// authentication data (CAVV or UCAF, ECI, XID). A payment on the web is approved only with the expiry and CVV of the card,
// and for an enrolled card (or a wallet's card, without its CVV) with the CAVV of a successful authentication of it, used once.
using System.Collections.Concurrent;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace BankHostStandIn;

public sealed partial class HttpHost
{
    /// <summary>CyberSource payments: the ledger reference of each payment id.</summary>
    readonly ConcurrentDictionary<string, string> cyberSourcePayments = new();

    JsonNode CyberSource(string[] path, JsonNode request, string body, string digest)
    {
        string expected = "SHA-256=" + Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(body)));
        if (digest != expected)
            return CyberSourceError("INVALID_DATA", "The message digest does not match its body");
        string resource = string.Join('/', path.Skip(2));
        return resource switch
        {
            "authentications" => CyberSourceEnrollment(request),
            "authentication-results" => CyberSourceAuthenticationResult(request),
            "payments" => CyberSourcePayment(request),
            _ when path.Length == 5 && path[2] == "payments" && path[4] is "refunds" or "voids" => CyberSourceFollowUp(path[3], path[4], request),
            _ => null,
        };
    }

    static JsonNode CyberSourceError(string reason, string message) =>
        new JsonObject { ["status"] = "INVALID_REQUEST", ["reason"] = reason, ["message"] = message };

    /// <summary>Check enrollment: an enrolled card gets an authentication at the ACS (status PENDING_AUTHENTICATION).</summary>
    JsonNode CyberSourceEnrollment(JsonNode request)
    {
        var card = request["paymentInformation"]?["card"];
        string pan = (string)card?["number"];
        var known = ledger.Find(pan);
        string enrolled = known == null ? "U" : known.Enrolled ? "Y" : "N";
        var info = new JsonObject { ["veresEnrolled"] = enrolled, ["specificationVersion"] = "1.0.2" };
        if (enrolled != "Y")
            return new JsonObject { ["id"] = NewId(), ["status"] = "AUTHENTICATION_SUCCESSFUL", ["consumerAuthenticationInformation"] = info };
        string id = NewId();
        authentications[id] = new Attempt
        {
            Id = id, Pan = pan, Merchant = (string)request["merchantDescriptor"]?["name"],
            Amount = (string)request["orderInformation"]?["amountDetails"]?["totalAmount"],
            Currency = (string)request["orderInformation"]?["amountDetails"]?["currency"],
        };
        info["acsUrl"] = $"http://127.0.0.1:{port}/acs";
        info["pareq"] = PaReq(id);
        info["xid"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(id));
        info["authenticationTransactionId"] = id;
        return new JsonObject { ["id"] = id, ["status"] = "PENDING_AUTHENTICATION", ["consumerAuthenticationInformation"] = info };
    }

    /// <summary>Validate the authentication from the ACS's signed PaRes: a Visa card's CAVV and ECI 05, a Mastercard's UCAF.</summary>
    JsonNode CyberSourceAuthenticationResult(JsonNode request)
    {
        string paRes = (string)request["consumerAuthenticationInformation"]?["signedPares"];
        var result = paRes == null ? null : JsonNode.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(paRes)));
        if (result == null || !authentications.TryGetValue((string)result["id"], out var auth))
            return CyberSourceError("INVALID_DATA", "Unknown authentication");
        bool ok = auth.Status == "Y";
        bool master = auth.Pan.StartsWith('5') || auth.Pan.StartsWith('2');
        var info = new JsonObject
        {
            ["paresStatus"] = auth.Status, ["veresEnrolled"] = "Y", ["specificationVersion"] = "1.0.2",
            ["xid"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(auth.Id)),
            ["indicator"] = !ok ? "internet" : master ? "spa" : "vbv",
            ["eci"] = ok ? "05" : "07", ["eciRaw"] = ok ? (master ? "02" : "05") : "07",
        };
        if (ok && master)
        {
            info["ucafAuthenticationData"] = auth.Token;
            info["ucafCollectionIndicator"] = "2";
        }
        else if (ok)
            info["cavv"] = auth.Token;
        return new JsonObject
        {
            ["id"] = NewId(), ["status"] = ok ? "AUTHENTICATION_SUCCESSFUL" : "AUTHENTICATION_FAILED", ["consumerAuthenticationInformation"] = info,
        };
    }

    /// <summary>A payment (sale): the card's expiry and CVV, or the CAVV/UCAF/cryptogram of its successful authentication.</summary>
    JsonNode CyberSourcePayment(JsonNode request)
    {
        var payment = request["paymentInformation"];
        var card = payment?["card"] ?? payment?["tokenizedCard"];
        string pan = (string)card?["number"];
        string year = (string)card?["expirationYear"] ?? "", month = (string)card?["expirationMonth"] ?? "";
        string expiry = (year.Length >= 2 ? year[^2..] : year) + month;
        var authentication = request["consumerAuthenticationInformation"];
        string cavv = (string)authentication?["cavv"] ?? (string)authentication?["ucafAuthenticationData"] ?? (string)card?["cryptogram"];
        long amount = Minor(request["orderInformation"]?["amountDetails"]?["totalAmount"]);
        var known = ledger.Find(pan);
        string cvv = (string)card?["securityCode"];
        Outcome? refused = known == null ? Outcome.InvalidCard : known.Expiry != null && expiry != known.Expiry ? Outcome.ExpiredCard
            : cvv != null && known.Cvv != null && cvv != known.Cvv ? Outcome.WrongCvv : null;
        if (refused == null && cavv != null)
        {
            var auth = authentications.Values.FirstOrDefault(a => a.Token != null && a.Token == cavv && a.Pan == pan && !a.Used);
            if (auth == null) refused = Outcome.NotAuthenticated;
            else auth.Used = true;
        }
        else if (refused == null)
        {
            refused = ledger.CheckNotPresent(pan, expiry, cvv) is var o && o != Outcome.Approved ? o
                : known.Enrolled ? Outcome.NotAuthenticated : null;
        }
        var result = refused is { } r ? new Result { Outcome = r } : ledger.Purchase(pan, null, amount, "CyberSource", null);
        string id = NewId();
        if (result.Approved)
            cyberSourcePayments[id] = result.Rrn;
        return CyberSourceAnswer(id, result, result.Approved ? "AUTHORIZED" : "DECLINED", request);
    }

    /// <summary>A refund (part of the payment) or void (all of it) of an approved payment.</summary>
    JsonNode CyberSourceFollowUp(string paymentId, string operation, JsonNode request)
    {
        if (!cyberSourcePayments.TryGetValue(paymentId, out var rrn))
            return CyberSourceAnswer(NewId(), new Result { Outcome = Outcome.NotFound }, "DECLINED", request);
        var result = operation == "voids" ? ledger.Void(rrn, 0, "CyberSource")
            : ledger.Refund(ledger.PanOf(rrn), null, Minor(request["orderInformation"]?["amountDetails"]?["totalAmount"]), "CyberSource", rrn);
        return CyberSourceAnswer(NewId(), result, !result.Approved ? "DECLINED" : operation == "voids" ? "VOIDED" : "PENDING", request);
    }

    static JsonNode CyberSourceAnswer(string id, Result result, string status, JsonNode request)
    {
        var answer = new JsonObject
        {
            ["id"] = id, ["status"] = status,
            ["clientReferenceInformation"] = new JsonObject { ["code"] = (string)request["clientReferenceInformation"]?["code"] },
            ["processorInformation"] = new JsonObject
            {
                ["approvalCode"] = result.AuthCode, ["responseCode"] = IsoCode(result.Outcome), ["transactionId"] = result.Rrn,
            },
        };
        if (!result.Approved)
            answer["errorInformation"] = new JsonObject { ["reason"] = result.Outcome.ToString(), ["message"] = "Declined: " + result.Outcome + " (" + IsoCode(result.Outcome) + ")" };
        return answer;
    }

    static string NewId() => DateTime.UtcNow.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + RandomNumberGenerator.GetInt32(1000000).ToString("D6");
}
