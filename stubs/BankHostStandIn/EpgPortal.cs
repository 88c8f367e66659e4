// Stand-in for the banks' HTTP gateways (not the product): EPG's registered (hosted) payments. A Registration keeps the
// order and answers the payment portal; the portal page (/epg/portal, posted the TransactionID) takes the card, its expiry
// and CVV and, for a card in 3-D Secure, the holder's password (the card's PIN), then posts the TransactionID back to the
// order's ReturnPath; the Finalization of the transaction makes the payment on the ledger (0 approves, else the code).
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Globalization;
using System.Text.Json.Nodes;

namespace BankHostStandIn;

public sealed partial class HttpHost
{
    sealed class EpgOrder
    {
        public string Id, OrderId, Amount, Currency, ReturnPath, Pan;
        public Outcome? Outcome;
        public int Attempts;
        public bool Finalized;
    }

    readonly ConcurrentDictionary<string, EpgOrder> epgOrders = new();

    JsonNode EpgRegistration(JsonNode body)
    {
        var order = new EpgOrder
        {
            Id = NewId(), OrderId = (string)body["OrderID"], Amount = (string)body["Amount"], Currency = (string)body["Currency"],
            ReturnPath = (string)body["ReturnPath"],
        };
        bool valid = !string.IsNullOrEmpty(order.ReturnPath) && Minor(body["Amount"]) > 0;
        if (valid)
            epgOrders[order.Id] = order;
        return new JsonObject
        {
            ["Transaction"] = new JsonObject
            {
                ["ResponseCode"] = valid ? "0" : "30", ["ResponseDescription"] = valid ? "Request Processed Successfully" : "Invalid amount or return path",
                ["TransactionID"] = valid ? order.Id : null, ["PaymentPortal"] = $"http://127.0.0.1:{port}/epg/portal",
                ["PaymentPage"] = $"http://127.0.0.1:{port}/epg/portal",
            },
        };
    }

    JsonNode EpgFinalization(JsonNode body)
    {
        Result result;
        if (!epgOrders.TryGetValue((string)body["TransactionID"] ?? "", out var order) || order.Outcome == null || order.Finalized)
            result = new Result { Outcome = Outcome.NotFound };
        else
        {
            order.Finalized = true;
            result = order.Outcome == Outcome.Approved ? ledger.Purchase(order.Pan, null, Minor(JsonValue.Create(order.Amount)), "EPG", order.OrderId)
                : new Result { Outcome = order.Outcome.Value };
        }
        return new JsonObject
        {
            ["Transaction"] = new JsonObject
            {
                ["TransactionID"] = order?.Id, ["ResponseCode"] = int.Parse(IsoCode(result.Outcome)).ToString(),
                ["ResponseDescription"] = result.Outcome.ToString(), ["ApprovalCode"] = result.AuthCode,
                ["CardNumber"] = order?.Pan == null ? null : order.Pan[..6] + "******" + order.Pan[^4..],
                ["Amount"] = order?.Amount, ["OrderID"] = order?.OrderId,
            },
        };
    }

    /// <summary>The payment portal: the card, then back to the merchant's ReturnPath with the transaction's id.</summary>
    string EpgPortal(NameValueCollection form)
    {
        if (!epgOrders.TryGetValue(form["TransactionID"] ?? "", out var order) || order.Outcome != null)
            return Page("<p>This payment is not known or is over.</p>");
        string note = "";
        if (form["CardNumber"] != null)
        {
            string pan = form["CardNumber"].Replace(" ", "");
            var card = ledger.Find(pan);
            var outcome = ledger.CheckNotPresent(pan, form["ExpiryYear"] + form["ExpiryMonth"], form["CVV"]);
            if (outcome == Outcome.Approved && card.Enrolled && form["Password"] != card.Pin && ++order.Attempts < PasswordAttempts)
                note = $"<p style=\"color:#b00\">Wrong 3-D Secure password: {PasswordAttempts - order.Attempts} attempt(s) left.</p>";
            else
            {
                order.Pan = pan;
                order.Outcome = outcome == Outcome.Approved && card.Enrolled && form["Password"] != card.Pin ? Outcome.NotAuthenticated : outcome;
                return Page($"<form id=\"f\" method=\"post\" action=\"{Html(order.ReturnPath)}\">{Hidden("TransactionID", order.Id)}"
                            + "<p>Returning to the merchant...</p><button type=\"submit\">Continue</button></form>"
                            + "<script>document.getElementById('f').submit();</script>");
            }
        }
        return Page($"<h3>EPG payment</h3><p>Order {Html(order.OrderId)}: {Html(order.Amount)} {Html(order.Currency)}</p>{note}"
                    + $"<form method=\"post\" action=\"/epg/portal\">{Hidden("TransactionID", order.Id)}"
                    + "<label>Card number <input name=\"CardNumber\" /></label> <label>Expiry month <input name=\"ExpiryMonth\" size=\"2\" /></label> "
                    + "<label>year <input name=\"ExpiryYear\" size=\"2\" /></label> <label>CVV <input name=\"CVV\" size=\"4\" /></label> "
                    + "<label>3-D Secure password <input type=\"password\" name=\"Password\" /></label> <button type=\"submit\">Pay</button></form>");
    }
}
