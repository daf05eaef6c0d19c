// Stands in for the two payment servers that the plug-ins talk to:
//  - CardLink: the bank's payment page (POST /cardlink/vpos), which checks the request digest and
//    posts a signed reply to the shop's confirmUrl (Pay) or cancelUrl (Cancel);
//  - Nexi: the gateway's REST API under /nexi (orders/hpp, orders/{orderId},
//    operations/{id}/refunds, where a repeated Idempotency-Key gets the first answer again) and its
//    hosted page (/nexi/hpp).
// Its merchant values are its own settings (appsettings.json).
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();
var cardLink = app.Configuration.GetSection("CardLink");
var nexiApiKey = app.Configuration["Nexi:ApiKey"];
var nexiPayments = new ConcurrentDictionary<long, NexiPayment>();
var nexiOperations = new ConcurrentQueue<NexiOperation>();
var nexiRefunds = new ConcurrentDictionary<string, IResult>();
long lastId = 0;

string Digest(string text) => Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(text)));
IResult Page(string body, int status = 200) => Results.Content($"<!DOCTYPE html><html><head><meta charset=\"utf-8\" /><title>Bank</title></head><body>{body}</body></html>", "text/html", Encoding.UTF8, status);
string Form(string action, string button, IEnumerable<KeyValuePair<string, string>> fields) =>
    $"<form method=\"post\" action=\"{WebUtility.HtmlEncode(action)}\">"
    + string.Concat(fields.Select(f => $"<input type=\"hidden\" name=\"{f.Key}\" value=\"{WebUtility.HtmlEncode(f.Value)}\" />"))
    + $"<button type=\"submit\">{button}</button></form>";

// CardLink: the fields of the request, in the order of its digest
string[] requestFields = ["version", "mid", "lang", "orderid", "orderDesc", "orderAmount", "currency", "payerEmail", "trType",
    "extInstallmentoffset", "extInstallmentperiod", "billCountry", "billZip", "billCity", "billAddress", "confirmUrl", "cancelUrl"];

List<KeyValuePair<string, string>> CardLinkReply(IFormCollection form, string status, string message)
{
    var reply = new List<KeyValuePair<string, string>>
    {
        new("version", "2"), new("mid", cardLink["Mid"]), new("orderid", form["orderid"]), new("status", status),
        new("orderAmount", form["orderAmount"]), new("currency", form["currency"]), new("paymentTotal", form["orderAmount"]),
        new("message", message), new("riskScore", "0"), new("payMethod", "visa"),
        new("txId", Interlocked.Increment(ref lastId).ToString()), new("paymentRef", Guid.NewGuid().ToString("N")[..8])
    };
    reply.Add(new("digest", Digest(string.Concat(reply.Select(f => f.Value)) + cardLink["ConfirmationPwd"])));
    return reply;
}

app.MapPost("/cardlink/vpos", (HttpRequest request) =>
{
    var form = request.Form;
    if (Digest(string.Concat(requestFields.Select(f => form[f].ToString())) + cardLink["SharedSecret"]) != form["digest"])
        return Page("<h1>Wrong digest</h1>", 400);
    var status = form["trType"] == "2" ? "AUTHORIZED" : "CAPTURED";
    return Page($"<h1>CardLink: order {WebUtility.HtmlEncode(form["orderid"])}, {WebUtility.HtmlEncode(form["orderAmount"])} {WebUtility.HtmlEncode(form["currency"])}</h1>"
        + $"<p>Instalments: {WebUtility.HtmlEncode(form["extInstallmentperiod"])}</p>"
        + Form(form["confirmUrl"], "Pay", CardLinkReply(form, status, "Approved"))
        + Form(form["cancelUrl"], "Cancel", CardLinkReply(form, "CANCELED", "Canceled by the customer")));
});

// Nexi: every API call carries the merchant's X-API-KEY
IResult Refused() => Results.Json(new { errors = new[] { new { code = "GW0001", description = "Invalid X-API-KEY" } } }, statusCode: 401);
bool KeyMatches(HttpRequest request) => request.Headers["X-API-KEY"] == nexiApiKey;

app.MapPost("/nexi/orders/hpp", async (HttpRequest request) =>
{
    if (!KeyMatches(request))
        return Refused();
    var body = await JsonNode.ParseAsync(request.Body);
    var order = body["order"];
    var amount = (string)order["amount"];
    if (!long.TryParse(amount, out var cents) || cents <= 0)
        return Results.Json(new { hostedPage = (string)null, securityToken = (string)null, warnings = new[] { $"Amount {amount} is not a positive number of cents" } });
    var id = Interlocked.Increment(ref lastId);
    nexiPayments[id] = new NexiPayment((string)order["orderId"], amount, (string)order["currency"],
        (string)body["paymentSession"]["resultUrl"], (string)body["paymentSession"]["cancelUrl"]);
    return Results.Json(new { hostedPage = $"{request.Scheme}://{request.Host}/nexi/hpp?paymentid={id}", securityToken = Guid.NewGuid().ToString("N"), warnings = Array.Empty<string>() });
});

app.MapGet("/nexi/hpp", (long paymentid) => nexiPayments.TryGetValue(paymentid, out var payment)
    ? Page($"<h1>Nexi: order {WebUtility.HtmlEncode(payment.OrderId)}, {payment.Amount} cents {payment.Currency}</h1>"
        + Form($"/nexi/hpp/pay?paymentid={paymentid}", "Pay", []) + Form($"/nexi/hpp/cancel?paymentid={paymentid}", "Cancel", []))
    : Page("<h1>Unknown payment</h1>", 404));

IResult Return(long paymentid, string result, Func<NexiPayment, string> url)
{
    if (!nexiPayments.TryGetValue(paymentid, out var payment))
        return Page("<h1>Unknown payment</h1>", 404);
    nexiOperations.Enqueue(new NexiOperation(paymentid.ToString(), "CAPTURE", result, payment.OrderId, payment.Amount, payment.Currency, null));
    return Results.Redirect($"{url(payment)}?paymentid={paymentid}");
}

app.MapPost("/nexi/hpp/pay", (long paymentid) => Return(paymentid, "EXECUTED", p => p.ResultUrl));
app.MapPost("/nexi/hpp/cancel", (long paymentid) => Return(paymentid, "CANCELED", p => p.CancelUrl));

app.MapGet("/nexi/orders/{orderId}", (HttpRequest request, string orderId) =>
{
    if (!KeyMatches(request))
        return Refused();
    var operations = nexiOperations.Where(o => o.OrderId == orderId).ToList();
    if (!nexiPayments.Values.Any(p => p.OrderId == orderId))
        return Results.Json(new { errors = new[] { new { code = "GW0404", description = $"Order {orderId} not found" } } }, statusCode: 404);
    return Results.Json(new { orderStatus = new { order = new { orderId } }, operations });
});

app.MapPost("/nexi/operations/{id}/refunds", async (HttpRequest request, string id) =>
{
    if (!KeyMatches(request))
        return Refused();
    var idempotencyKey = request.Headers["Idempotency-Key"].ToString();
    if (nexiRefunds.TryGetValue(idempotencyKey, out var earlier))
        return earlier;
    var captured = nexiOperations.FirstOrDefault(o => o.OperationId == id && o.OperationType == "CAPTURE" && o.OperationResult == "EXECUTED");
    if (captured == null)
        return Results.Json(new { errors = new[] { new { code = "GW0404", description = $"Operation {id} not found" } } }, statusCode: 404);
    var amount = (string)(await JsonNode.ParseAsync(request.Body))["amount"];
    var left = long.Parse(captured.OperationAmount) - nexiOperations.Where(o => o.CancelledOperationId == id).Sum(o => long.Parse(o.OperationAmount));
    if (!long.TryParse(amount, out var cents) || cents <= 0 || cents > left)
        return Results.Json(new { errors = new[] { new { code = "GW0422", description = $"Refund of {amount} cents is not within the {left} cents left" } } }, statusCode: 422);
    var refund = new NexiOperation(Interlocked.Increment(ref lastId).ToString(), "REFUND", "EXECUTED", captured.OrderId, amount, captured.OperationCurrency, id);
    nexiOperations.Enqueue(refund);
    return nexiRefunds[idempotencyKey] = Results.Json(new { operationId = refund.OperationId, operationTime = DateTime.UtcNow.ToString("s") });
});

app.Run();

record NexiPayment(string OrderId, string Amount, string Currency, string ResultUrl, string CancelUrl);

record NexiOperation(string OperationId, string OperationType, string OperationResult, string OrderId,
    string OperationAmount, string OperationCurrency, string CancelledOperationId);
