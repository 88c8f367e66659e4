// Stand-in for the banks' HTTP gateways (not the product): answers each request in the shape the product's message
// classes read, computed on the ledger.
using System.Collections.Concurrent;
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace BankHostStandIn;

public sealed partial class HttpHost(int port, Ledger ledger)
{
    /// <summary>MPGS: the sale (ledger reference) of each order and transaction id.</summary>
    readonly ConcurrentDictionary<string, string> mpgsSales = new();

    public async Task RunAsync()
    {
        // Listens only on the loopback address over plain HTTP at the given port, while the real
        // gateways are reached over HTTPS.
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        while (true)
        {
            var context = await listener.GetContextAsync();
            _ = Task.Run(() => Serve(context));
        }
    }

    void Serve(HttpListenerContext context)
    {
        int status = 200;
        JsonNode answer;
        try
        {
            string body = new StreamReader(context.Request.InputStream).ReadToEnd();
            var path = context.Request.Url.AbsolutePath.Trim('/').Split('/');
            if (path[0] == "acs" || path[0] == "epg")
            {
                var form = System.Web.HttpUtility.ParseQueryString(body);
                Reply(context, 200, "text/html; charset=utf-8", path[0] == "acs" ? Acs(form) : EpgPortal(form));
                return;
            }
            if (path[0] == "samsung" && path.Length > 1 && path[1] is "sdk.js" or "sheet")
            {
                var (code, text, html) = path[1] == "sdk.js" ? (200, "text/javascript", SamsungSdk())
                    : SamsungSheet(path[^1], context.Request.QueryString, System.Web.HttpUtility.ParseQueryString(body));
                if (code == 302)
                    context.Response.RedirectLocation = text;
                Reply(context, code, code == 302 ? "text/plain" : text, html ?? "");
                return;
            }
            var request = string.IsNullOrWhiteSpace(body) ? new JsonObject() : JsonNode.Parse(body);
            if (path[0] is "risk" or "pts")
            {
                answer = CyberSource(path, request, body, context.Request.Headers["Digest"]);
                status = answer == null ? 404 : (string)answer["status"] == "INVALID_REQUEST" ? 400 : 201;
                Reply(context, status, "application/json", (answer ?? new JsonObject()).ToJsonString());
                return;
            }
            answer = path[0] == "samsung" && path.Length > 2 && path[^2] == "paymentCredential" ? SamsungCredential(path[^1], context.Request.QueryString["serviceId"])
                : path[0] == "samsung" ? SamsungCreate(request)
                : path[0] == "applepay" && path.Length > 1 && path[1] == "token" ? ApplePayToken(request)
            : path[0] == "applepay" ? ApplePaySession(request)
                : path.Length >= 8 && path[0] == "api" && path[6] == "3DSecureId" ? CheckEnrollment(path[5], path[7], request)
                : path.Length >= 10 && path[0] == "api" && context.Request.HttpMethod == "GET" ? Authentication(path[9])
                : path.Length >= 8 && path[0] == "api" && path[6] == "order" ? Mpgs(path[5], path[7], path.Length > 9 ? path[9] : null, request)
                : path[0] == "UpdateServicesList" ? BeeServicesList()
                : path[0] == "" && request["TransactionNo"] != null ? BeePayment(request)
                : path[0] == "" && request["Registration"] != null ? EpgRegistration(request["Registration"])
                : path[0] == "" && request["Finalization"] != null ? EpgFinalization(request["Finalization"])
                : path[0] == "" && (request["Authorization"] ?? request["Refund"] ?? request["Reversal"]) != null ? Epg(request)
                : null;
            if (answer == null)
            {
                status = 404;
                answer = new JsonObject { ["error"] = new JsonObject { ["cause"] = "INVALID_REQUEST", ["explanation"] = "Unknown resource " + context.Request.Url.AbsolutePath } };
            }
        }
        catch (Exception e) when (e is JsonException or FormatException or InvalidOperationException or NullReferenceException)
        {
            status = 400;
            answer = new JsonObject { ["result"] = "ERROR", ["error"] = new JsonObject { ["cause"] = "INVALID_REQUEST", ["explanation"] = e.Message } };
        }
        Reply(context, status, "application/json", answer.ToJsonString());
    }

    static void Reply(HttpListenerContext context, int status, string type, string text)
    {
        var bytes = Encoding.UTF8.GetBytes(text);
        context.Response.StatusCode = status;
        context.Response.ContentType = type;
        context.Response.OutputStream.Write(bytes);
        context.Response.Close();
    }

    /// <summary>MPGS (PUT .../merchant/{m}/order/{order}/transaction/{txn}): AUTHORIZE or PAY debits the card, CAPTURE
    /// takes what was authorized, REFUND credits part of the order, VOID gives back its target transaction.</summary>
    JsonNode Mpgs(string merchant, string order, string txn, JsonNode request)
    {
        // No merchant credentials are checked, so any merchant id in the path is accepted. MPGS
        // itself rejects calls that lack the merchant's API password.
        string operation = (string)request["apiOperation"];
        var card = request["sourceOfFunds"]?["provided"]?["card"];
        string pan = (string)card?["number"] ?? ((string)card?["track2"])?.Split('=', 'D')[0].TrimStart(';');
        string pin = (string)card?["pin"]?["payload"];
        var wallet = WalletCard((string)card?["devicePayment"]?["paymentToken"]);
        pan ??= wallet?.Pan;
        long amount = Minor(request["order"]?["amount"] ?? request["transaction"]?["amount"]);
        string terminal = "MPGS " + merchant;
        mpgsSales.TryGetValue(order, out var sale);
        // CAPTURE here ignores the requested amount and moves no money. It only needs an approved
        // AUTHORIZE or PAY recorded for the order, because AUTHORIZE already debits the ledger
        // balance. MPGS instead captures the amount given, up to what was authorized.
        Result result = operation switch
        {
            "AUTHORIZE" or "PAY" when card?["devicePayment"] != null && wallet == null => new Result { Outcome = Outcome.NotAuthenticated },
            "AUTHORIZE" or "PAY" when wallet == null && NotPresentRefusal(pan, card, request) is { } refused => new Result { Outcome = refused },
            "AUTHORIZE" or "PAY" => ledger.Purchase(pan, pin, amount, terminal, txn),
            "CAPTURE" => sale == null ? new Result { Outcome = Outcome.NotFound } : new Result { Outcome = Outcome.Approved, Rrn = sale },
            "REFUND" => sale == null ? new Result { Outcome = Outcome.NotFound } : ledger.Refund(ledger.PanOf(sale), null, amount, terminal, sale),
            "VOID" => mpgsSales.TryGetValue(order + "/" + (string)request["transaction"]?["targetTransactionId"], out var target)
                ? ledger.Void(target, 0, terminal) : new Result { Outcome = Outcome.NotFound },
            _ => throw new InvalidOperationException("apiOperation " + operation + " is not served"),
        };
        if (result.Approved && operation is "AUTHORIZE" or "PAY")
        {
            mpgsSales[order] = result.Rrn;
            mpgsSales[order + "/" + txn] = result.Rrn;
        }
        string code = IsoCode(result.Outcome);
        string amountText = (amount / 100m).ToString("0.00", CultureInfo.InvariantCulture);
        return new JsonObject
        {
            ["result"] = result.Approved ? "SUCCESS" : "FAILURE",
            ["merchant"] = merchant,
            ["response"] = new JsonObject
            {
                ["gatewayCode"] = result.Outcome switch
                {
                    Outcome.Approved => "APPROVED", Outcome.InsufficientFunds => "INSUFFICIENT_FUNDS", _ => "DECLINED",
                },
                ["acquirerCode"] = code,
                ["acquirerMessage"] = result.Outcome.ToString(),
            },
            ["authorizationResponse"] = new JsonObject
            {
                ["responseCode"] = code, ["stan"] = result.Rrn?[^6..], ["transactionIdentifier"] = result.Rrn,
            },
            ["transaction"] = new JsonObject
            {
                ["id"] = txn, ["type"] = operation, ["amount"] = amountText, ["authorizationCode"] = result.AuthCode, ["receipt"] = result.Rrn,
            },
            ["order"] = new JsonObject
            {
                ["id"] = order, ["amount"] = amountText,
                ["status"] = !result.Approved ? "FAILED" : operation switch
                {
                    "AUTHORIZE" => "AUTHORIZED", "REFUND" => "REFUNDED", "VOID" => "CANCELLED", _ => "CAPTURED",
                },
            },
        };
    }

    /// <summary>The BEE server's biller services; their list's version is a checksum of them.</summary>
    static readonly string[] BeeServices = ["Electricity", "Water", "Telephone"];

    static JsonNode BeeServicesList() => new JsonObject
    {
        ["status"] = "0", ["statusText"] = string.Join(", ", BeeServices),
        ["ListVersion"] = string.Join("|", BeeServices).Aggregate(0, (sum, c) => (sum * 31 + c) % 1000000).ToString(),
    };

    /// <summary>A BEE bill payment debits the card (status "0", else the ISO 8583 response code).</summary>
    JsonNode BeePayment(JsonNode request)
    {
        string pan = (string)request["PAN"] ?? ((string)request["Track2Data"])?.Split('=', 'D')[0];
        var result = ledger.Purchase(pan, (string)request["PinBlock"], long.Parse((string)request["Amount"] ?? "0"),
            (string)request["TerminalId"], (string)request["SystemTraceNr"]);
        return new JsonObject
        {
            ["status"] = result.Approved ? "0" : IsoCode(result.Outcome), ["statusText"] = result.Outcome.ToString(),
            ["BEETransactionNo"] = result.Rrn, ["ApprovalCode"] = result.AuthCode,
        };
    }

    /// <summary>EPG: an Authorization debits the card, a Refund credits part of its transaction, a Reversal gives the
    /// transaction back; the code is a number (0 approves).</summary>
    JsonNode Epg(JsonNode request)
    {
        JsonNode body;
        Result result;
        if ((body = request["Authorization"]) != null)
            result = ledger.Purchase((string)body["CardNumber"] ?? (string)body["AccountNumber"], null, Minor(body["Amount"]), "EPG", (string)body["OrderID"]);
        else if ((body = request["Refund"]) != null)
        {
            string sale = (string)body["TransactionID"];
            result = ledger.Refund(ledger.PanOf(sale), null, Minor(body["Amount"]), "EPG", sale);
        }
        else
            result = ledger.Void((string)(body = request["Reversal"])["TransactionID"], 0, "EPG");
        return new JsonObject
        {
            ["Transaction"] = new JsonObject
            {
                ["TransactionID"] = result.Rrn, ["ResponseCode"] = int.Parse(IsoCode(result.Outcome)).ToString(),
                ["ResponseDescription"] = result.Outcome.ToString(), ["ApprovalCode"] = result.AuthCode,
                ["Amount"] = (string)body["Amount"], ["OrderID"] = (string)body["OrderID"],
            },
        };
    }

    static string IsoCode(Outcome outcome) => outcome switch
    {
        Outcome.Approved => "00", Outcome.InvalidCard => "14", Outcome.WrongPin => "55", Outcome.ExpiredCard => "54",
        Outcome.WrongCvv => "05", Outcome.NotAuthenticated => "57",
        Outcome.InsufficientFunds => "51", Outcome.NotFound => "25", _ => "12",
    };

    /// <summary>An amount in major units (a JSON number or text) in minor units.</summary>
    static long Minor(JsonNode amount) =>
        amount == null ? 0 : (long)Math.Round(decimal.Parse(amount.ToString(), CultureInfo.InvariantCulture) * 100);
}
