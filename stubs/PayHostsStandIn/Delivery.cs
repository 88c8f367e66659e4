// Stand-in for the YellowBird delivery host (not the product): a delivery request (action "delivery", the adapter's
// DeliveryReq) from a pick-up to a drop-off contact, each with a name, phone and address, is accepted with a request id;
// the requests are listed by GET /deliveries.
using System.Collections.Concurrent;
using System.Text.Json.Nodes;

namespace PayHostsStandIn;

public sealed class Delivery
{
    readonly ConcurrentDictionary<string, JsonObject> requests = new();
    int sequence;

    public JsonNode Handle(JsonNode request)
    {
        string action = (string)request["action"];
        if (action != "delivery")
            throw new InvalidOperationException("action " + action + " is not served");
        foreach (var contact in new[] { "pickUpContactInfo", "dropOffContactInfo" })
            foreach (var field in new[] { "name", "phone", "address" })
                if (string.IsNullOrWhiteSpace((string)request[contact]?[field]))
                    throw new InvalidOperationException(contact + "." + field + " is required");
        string id = "YB" + DateTime.UtcNow.ToString("yyMMdd") + Interlocked.Increment(ref sequence).ToString("D5");
        var accepted = new JsonObject
        {
            ["requestID"] = id, ["status"] = "PENDING", ["countryCode"] = (string)request["countryCode"],
            ["vehicleType"] = (string)request["vehicleType"] ?? "bike",
            ["pickUpContactInfo"] = request["pickUpContactInfo"].DeepClone(), ["dropOffContactInfo"] = request["dropOffContactInfo"].DeepClone(),
            ["createdAt"] = DateTime.UtcNow.ToString("o"),
        };
        requests[id] = accepted;
        return accepted.DeepClone();
    }

    public JsonNode List() => new JsonArray(requests.Values.OrderBy(r => (string)r["requestID"]).Select(r => r.DeepClone()).ToArray());
}
