/*
 * Drives Client against FakeDevice, a local HTTP listener, and checks both directions of the wire.
 * One theory sends every endpoint that carries a request and compares method, path and JSON body
 * with the contract names. One fact feeds canned JSON to each GET and reads back the parsed
 * fields. Others check that a non-2xx status raises ApiException with its status and text, and
 * that a session cookie set by signing in travels with a later client.
 */
using System.Text.Json.Nodes;
using DRARIDEXFlaskClient;
using Action = DRARIDEXFlaskClient.Action;

namespace MelmeZo.Tests;

/// <summary>
/// The device API client as the services use it, over the app's shared HTTP client.
/// </summary>
public class ClientTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test and disposes it afterwards, so every test gets
    /// its own FakeDevice on a fresh port.
    /// </summary>
    private readonly FakeDevice device = new();

    /// <summary>
    /// A new Client on each call means any session state the tests see must live in what
    /// GetHttpClient returns, not in Client.
    /// </summary>
    private Client NewClient() => new Client(device.Url, MelmeZo.Flask.Services.HttpClient.GetHttpClient());

    public void Dispose() => device.Dispose();

    /// <summary>
    /// Each row holds a job name for failure messages, the call to make, and the expected method,
    /// path and body. A null body means the request must carry no content.
    /// </summary>
    public static TheoryData<string, Func<Client, Task>, string, string, string?> Requests => new()
    {
        { "license", c => c.LicensePOSTAsync(new LicenseRegisterRequest { Email = "a@b.io", Token = "ABCDEFGHIJKL", Operating_system = "Windows 11", Friendly_name = "Desk", Machine_name = "PC", Custom = "PC" }),
            "POST", "/api/v1/license", """{"email":"a@b.io","token":"ABCDEFGHIJKL","operating_system":"Windows 11","friendly_name":"Desk","machine_name":"PC","custom":"PC"}""" },
        { "license email", c => c.LicenseEmailPOSTAsync(new LicenseEmailRequest { Email = "a@b.io" }), "POST", "/api/v1/license/email", """{"email":"a@b.io"}""" },
        { "license delete", c => c.LicenseDELETEAsync(), "DELETE", "/api/v1/license", null },
        { "sign in", c => c.SessionPOSTAsync(new Login { Id = Guid.Parse("6a0c7a35-5b43-4e1b-9d0b-2c1f4b8f2e11"), Password = "pw" }),
            "POST", "/api/v1/session", """{"id":"6a0c7a35-5b43-4e1b-9d0b-2c1f4b8f2e11","password":"pw"}""" },
        { "user by token", c => c.UsersPOSTAsync(new UserCreation { Token = "tok", Token_id = Guid.Parse("6a0c7a35-5b43-4e1b-9d0b-2c1f4b8f2e11"), Machine_name = "PC", Operating_system = "Windows 10", Custom = "Desk" }),
            "POST", "/api/v1/users", """{"token":"tok","token_id":"6a0c7a35-5b43-4e1b-9d0b-2c1f4b8f2e11","machine_name":"PC","operating_system":"Windows 10","custom":"Desk"}""" },
        { "user delete", c => c.UsersDELETE2Async("6a0c7a35-5b43-4e1b-9d0b-2c1f4b8f2e11"), "DELETE", "/api/v1/users/6a0c7a35-5b43-4e1b-9d0b-2c1f4b8f2e11", null },
        { "network save", c => c.NetworksPUTAsync(new NewNetwork { Ssid = "Home", Password = null, Bssid_whitelist = new List<string> { "aa:bb" }, Priority = 0, Hidden = true }),
            "PUT", "/api/v1/networks", """{"ssid":"Home","password":null,"bssid_whitelist":["aa:bb"],"priority":0,"hidden":true}""" },
        { "network forget", c => c.NetworksDELETEAsync(7), "DELETE", "/api/v1/networks/7", null },
        { "connect", c => c.ConnectionPUTAsync(new ConnectionRequest { Network_id = 7 }), "PUT", "/api/v1/connection", """{"network_id":7}""" },
        { "disconnect", c => c.ConnectionDELETEAsync(), "DELETE", "/api/v1/connection", null },
        { "scan", c => c.ActionsAsync(new Action { Action1 = "scan" }), "POST", "/api/v1/actions", """{"action":"scan"}""" },
        { "automatic purge", c => c.PurgeDataAutomaticAsync(), "POST", "/api/v1/purge_data/automatic", null },
        { "manual purge", c => c.PurgeDataManualAsync(new ManualPurgeRequest { Token = "reset-1" }), "POST", "/api/v1/purge_data/manual", """{"token":"reset-1"}""" },
    };

    [Theory]
    [MemberData(nameof(Requests))]
    public async Task SendsTheRequestTheContractNames(string job, Func<Client, Task> call, string method, string path, string? body)
    {
        // Every request gets 200 with a body the call can deserialize: a PUT to networks gets a
        // Network, everything else a Login, which the calls without a result ignore.
        device.Answer = request => new FakeDevice.Reply(200, request.Method == "PUT" && request.Path.EndsWith("networks") ? """{"network_id":7,"ssid":"Home","bssid_whitelist":[]}""" : """{"id":"6a0c7a35-5b43-4e1b-9d0b-2c1f4b8f2e11","password":"pw"}""");

        await call(NewClient());

        // Assert.Single also proves the client sent exactly one request for the call.
        var sent = Assert.Single(device.Requests);
        Assert.Equal((method, path), (sent.Method, sent.Path));
        if (body == null)
        {
            // Calls without a body must send nothing, because SendAsync sets Content only when a
            // body is given.
            Assert.True(sent.Body.Length == 0, job);
        }
        else
        {
            // Comparing parsed JSON makes formatting differences irrelevant. The job name and the
            // sent body explain any failure.
            Assert.True(JsonNode.DeepEquals(JsonNode.Parse(body), JsonNode.Parse(sent.Body)), job + ": " + sent.Body);
        }
    }

    [Fact]
    public async Task ParsesTheAnswers()
    {
        // Routes by method and path. Any request not listed gets 500 with an empty body, so a call
        // to a wrong path fails with ApiException instead of passing.
        device.Answer = request => (request.Method + " " + request.Path) switch
        {
            "GET /api/v1/health" => new(200, """{"licensed":true}"""),
            "GET /api/v1/license" => new(200, """{"licensed":true,"trusted_name":"DRX-0001","friendly_name":"Desk"}"""),
            "GET /api/v1/session" => new(200, """{"id":"6a0c7a35-5b43-4e1b-9d0b-2c1f4b8f2e11","machine_name":"PC","operating_system":"Windows 11","custom":"Desk","created":"2026-12-01T10:00:00","last_login":null}"""),
            "GET /api/v1/users" => new(200, """[{"id":"6a0c7a35-5b43-4e1b-9d0b-2c1f4b8f2e11","machine_name":"PC","operating_system":"Windows 11","custom":"","created":"2026-12-01T10:00:00","last_login":"2026-12-02T08:30:00"}]"""),
            "GET /api/v1/networks" => new(200, """[{"network_id":3,"ssid":"Home","bssid_whitelist":["aa:bb","cc:dd"]}]"""),
            "GET /api/v1/connection" => new(200, """{"network":{"network_id":3,"ssid":"Home","bssid_whitelist":[]},"bss":{"bssid":"aa:bb","signal_strength":-61},"forwarding":true}"""),
            _ => new(500),
        };
        var client = NewClient();

        Assert.True((await client.HealthAsync()).Licensed);
        var license = await client.LicenseGETAsync();
        Assert.Equal(("DRX-0001", "Desk", true), (license.TrustedName, license.FriendlyName, license.Licensed));

        var user = await client.SessionGETAsync();
        // The created time has no offset, and DateTime equality compares ticks only, so it matches
        // the value built here. The JSON null for last_login reads as null.
        Assert.Equal((Guid.Parse("6a0c7a35-5b43-4e1b-9d0b-2c1f4b8f2e11"), "PC", "Windows 11", new DateTime(2026, 12, 1, 10, 0, 0), (DateTime?)null),
            (user.Id, user.Machine_name, user.Operating_system, user.Created, user.Last_login));
        // This answer carries a non-null last_login, covering the other side of the nullable
        // field.
        Assert.Equal(new DateTime(2026, 12, 2, 8, 30, 0), Assert.Single(await client.UsersAllAsync()).Last_login);

        var network = Assert.Single(await client.NetworksAllAsync());
        // Joining the whitelist checks both entries and their order in one comparison.
        Assert.Equal((3, "Home", "aa:bb cc:dd"), (network.Network_id, network.Ssid, string.Join(" ", network.Bssid_whitelist)));

        var connection = await client.ConnectionGETAsync();
        // Bss is nullable, hence the '!'; this answer includes it, so it must parse.
        Assert.Equal(("Home", "aa:bb", -61, true), (connection.Network.Ssid, connection.Bss!.Bssid, connection.Bss.Signal_strength, connection.Forwarding));
    }

    [Fact]
    public async Task AnAnswerOutside2xxThrowsApiExceptionWithItsStatus()
    {
        // Connection paths get 404 and all others 401, so each call below sees a distinct status.
        device.Answer = request => request.Path.EndsWith("connection") ? new(404, "not connected") : new(401, "no session");
        var client = NewClient();

        var notConnected = await Assert.ThrowsAsync<ApiException>(() => client.ConnectionGETAsync());
        // Response holds the answer's text unchanged, because SendAsync reads it before checking
        // the status.
        Assert.Equal((404, "not connected"), (notConnected.StatusCode, notConnected.Response));
        var unauthorized = await Assert.ThrowsAsync<ApiException>(() => client.PurgeDataAutomaticAsync());
        Assert.Equal(401, unauthorized.StatusCode);
    }

    [Fact]
    public async Task TheSessionCookieOfSigningInGoesWithTheNextClient()
    {
        // Only the sign-in POST sets a session cookie. The later GET gets an empty array so
        // UsersAllAsync can deserialize it.
        device.Answer = request => request.Method == "POST" ? new(200, SetCookie: "session=s3cr3t; Path=/") : new(200, """[]""");

        await NewClient().SessionPOSTAsync(new Login { Id = Guid.NewGuid(), Password = "pw" });
        // A second Client is used deliberately: the cookie can reach this request only through the
        // HTTP client GetHttpClient returns, so the test fails if that client keeps no cookies
        // between calls.
        await NewClient().UsersAllAsync();

        // The Cookie header carries only name=value; the Path attribute belongs to the cookie
        // store and is not sent back.
        Assert.Equal("session=s3cr3t", device.Requests.Last().Cookie);
    }
}
