// Stand-in for the Torn server: not Torn's, a small local server answering the three pages that TCM's Torn.cs asks for,
// from a JSON data file read afresh on every request. Usage: TornServer DATA_FILE URL
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

WebApplication app = WebApplication.Create();

Task Reply(HttpContext context, Func<JsonNode, string, JsonNode> page) {
    JsonNode data = JsonNode.Parse(File.ReadAllText(args[0]));
    IQueryCollection query = context.Request.Query;
    JsonNode reply = query["key"] == (string)data["key"]
        ? page(data, query["selection"])
        : JsonNode.Parse("{\"error\":{\"code\":2,\"error\":\"Incorrect key\"}}");

    return context.Response.WriteAsync(reply.ToJsonString());
}

app.MapGet("/user_inventory.php", context => Reply(context, (data, selection) =>
    selection == "inventory" ? new JsonObject { ["inventory"] = data["inventory"].DeepClone() } : data["profile"]));

// the listings of an item cheapest first, or null when it has none
app.MapGet("/item_market.php", context => Reply(context, (data, selection) => {
    JsonNode listings = data["bazaars"][(string)context.Request.Query["item"]];
    return new JsonObject {
        [selection] = listings == null ? null : new JsonArray(listings.AsArray().OrderBy(listing => (long)listing["cost"]).Select(listing => listing.DeepClone()).ToArray())
    };
}));

app.MapGet("/torn_items.php", context => Reply(context, (data, selection) => new JsonObject { ["items"] = data["items"].DeepClone() }));

app.Run(args[1]);
