// Stand-in for the vendor's account service (the host in mo_saml_host_name), which can't be had here.
// It answers the calls that melroNix.saml.CustomerDetails.Customer makes, keeping its customers and
// support queries in memory.
using System.Collections.Concurrent;

var app = WebApplication.Create(args);

app.MapGet("/", () => "Account service stand-in");

app.MapPost("/moas/rest/customer/check-if-exists", (Dictionary<string, string> body) =>
    Results.Json(new { status = Vendor.Customers.ContainsKey(body["email"]) ? "SUCCESS" : "CUSTOMER_NOT_FOUND" }));

app.MapPost("/moas/rest/customer/add", (Dictionary<string, string> body) =>
{
    var customer = new Vendor.Customer(body["email"], body["password"], Random.Shared.Next(100000, 999999).ToString(),
        Guid.NewGuid().ToString("N"), Guid.NewGuid().ToString("N"));
    if (!Vendor.Customers.TryAdd(customer.email, customer))
    {
        return Results.Json(new { status = "CUSTOMER_USERNAME_ALREADY_EXISTS" });
    }
    return Results.Json(new { status = "SUCCESS", customer.id, customer.apiKey, customer.token });
});

app.MapPost("/moas/rest/customer/key", (Dictionary<string, string> body) =>
    Vendor.Customers.TryGetValue(body["email"], out var customer) && customer.password == body["password"]
        ? Results.Json(new { status = "SUCCESS", customer.id, customer.apiKey, customer.token })
        : Results.Json(new { status = "ERROR", message = "Invalid username or password." }, statusCode: 401));

app.MapPost("/moas/rest/customer/contact-us", (Dictionary<string, string> body) =>
{
    Vendor.Queries.Enqueue(body);
    return "Query submitted.";
});

app.Run();

public static class Vendor
{
    public record Customer(string email, string password, string id, string apiKey, string token);

    public static readonly ConcurrentDictionary<string, Customer> Customers = new();
    public static readonly ConcurrentQueue<Dictionary<string, string>> Queries = new();
}
