// Stand-in for Azure Key Vault, written for this project: it serves the secrets of the JSON file named
// first on its command line at GET /secrets/{name} as {"value": "..."}, 404 for an unknown name. No sign-in.
// Start: dotnet run --project stubs/KeyVault -- <secrets.json> --urls http://127.0.0.1:<port>
using System.Text.Json;

var secrets = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(args[0]));
var app = WebApplication.Create(args.Skip(1).ToArray());
app.MapGet("/secrets/{name}", (string name) =>
    secrets.TryGetValue(name, out var value) ? Results.Ok(new { value }) : Results.NotFound());
app.Run();
