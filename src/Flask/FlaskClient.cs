/*
 * Wraps the device's REST API in one typed method per endpoint, each a thin call to one of two
 * SendAsync overloads. The string overload joins the trimmed base URL and the path, attaches a
 * JSON body when one is given, and reads the whole answer as text. It throws ApiException on any
 * status outside 200 to 299. The generic overload then deserializes that text into the requested
 * contract type. All calls share the HttpClient passed in, which Client never disposes, so cookies
 * and handlers live there.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;

namespace DRARIDEXFlaskClient;

/// <summary>
/// Client of the device's REST API. Every answer outside 2xx throws ApiException.
/// </summary>
public class Client
{
    private readonly string baseUrl;
    private readonly System.Net.Http.HttpClient httpClient;

    public Client(string baseUrl, System.Net.Http.HttpClient httpClient)
    {
        // Trimming trailing slashes keeps exactly one slash between base and path: a base ending
        // in "/api/v1/" and the path "health" give ".../api/v1/health".
        this.baseUrl = baseUrl.TrimEnd('/');
        this.httpClient = httpClient;
    }

    public Task<Health> HealthAsync() => SendAsync<Health>(HttpMethod.Get, "health");
    public Task<License> LicenseGETAsync() => SendAsync<License>(HttpMethod.Get, "license");
    public Task<Login> LicensePOSTAsync(LicenseRegisterRequest body) => SendAsync<Login>(HttpMethod.Post, "license", body);
    public Task LicenseDELETEAsync() => SendAsync(HttpMethod.Delete, "license");

    /// <summary>
    /// Asks the licensing service to email an activation token.
    /// </summary>
    public Task LicenseEmailPOSTAsync(LicenseEmailRequest body) => SendAsync(HttpMethod.Post, "license/email", body);

    public Task<User> SessionGETAsync() => SendAsync<User>(HttpMethod.Get, "session");
    public Task SessionPOSTAsync(Login body) => SendAsync(HttpMethod.Post, "session", body);
    public Task<ICollection<User>> UsersAllAsync() => SendAsync<ICollection<User>>(HttpMethod.Get, "users");
    public Task<Login> UsersPOSTAsync(UserCreation body) => SendAsync<Login>(HttpMethod.Post, "users", body);
    /// <summary>
    /// The id is percent-escaped so that a value containing '/' or '?' stays one path segment
    /// instead of changing the route.
    /// </summary>
    public Task UsersDELETE2Async(string id) => SendAsync(HttpMethod.Delete, "users/" + Uri.EscapeDataString(id));
    public Task<ICollection<Network>> NetworksAllAsync() => SendAsync<ICollection<Network>>(HttpMethod.Get, "networks");
    public Task<Network> NetworksPUTAsync(NewNetwork body) => SendAsync<Network>(HttpMethod.Put, "networks", body);
    public Task NetworksDELETEAsync(int id) => SendAsync(HttpMethod.Delete, "networks/" + id);
    public Task<Connection> ConnectionGETAsync() => SendAsync<Connection>(HttpMethod.Get, "connection");
    public Task ConnectionPUTAsync(ConnectionRequest body) => SendAsync(HttpMethod.Put, "connection", body);
    public Task ConnectionDELETEAsync() => SendAsync(HttpMethod.Delete, "connection");
    public Task ActionsAsync(Action body) => SendAsync(HttpMethod.Post, "actions", body);
    public Task PurgeDataAutomaticAsync() => SendAsync(HttpMethod.Post, "purge_data/automatic");
    public Task PurgeDataManualAsync(ManualPurgeRequest body) => SendAsync(HttpMethod.Post, "purge_data/manual", body);

    private async Task<T> SendAsync<T>(HttpMethod method, string path, object? body = null)
    {
        string response = await SendAsync(method, path, body);
        try
        {
            // Default serializer options are case-sensitive, so answer keys must match the
            // JsonPropertyName names exactly.
            return JsonSerializer.Deserialize<T>(response)!;
        }
        catch (JsonException e)
        {
            // A body that is not valid JSON for T is reported with a fixed status of 200 and the
            // raw text, even when the answer was another 2xx. Callers therefore catch one
            // exception type for both status and parse failures.
            throw new ApiException("Could not deserialize the response body: " + e.Message, 200, response);
        }
    }

    private async Task<string> SendAsync(HttpMethod method, string path, object? body = null)
    {
        using var request = new HttpRequestMessage(method, baseUrl + "/" + path);
        if (body != null)
        {
            // Passing the runtime type makes JsonContent serialize the actual contract class
            // instead of object, so its JsonPropertyName names are used. Without a body the
            // request carries no content at all.
            request.Content = JsonContent.Create(body, body.GetType());
        }

        using var response = await httpClient.SendAsync(request);
        // The body is read before the status check so that an error answer keeps its text in
        // ApiException.Response.
        string text = await response.Content.ReadAsStringAsync();
        int status = (int)response.StatusCode;
        if (status < 200 || status > 299)
        {
            throw new ApiException("The HTTP status code of the response was not expected (" + status + ").", status, text);
        }

        return text;
    }
}

public class ApiException : Exception
{
    public int StatusCode { get; }
    public string Response { get; }

    public ApiException(string message, int statusCode, string response) : base(message)
    {
        StatusCode = statusCode;
        Response = response;
    }

    public override string ToString()
    {
        // Puts the raw answer ahead of the usual message and stack trace, which is what
        // ActivationService writes to the log.
        return "HTTP Response: \n\n" + Response + "\n\n" + base.ToString();
    }
}
