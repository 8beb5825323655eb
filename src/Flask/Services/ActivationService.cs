/*
 * Sends the email to the device in a LicenseEmailRequest and reports the outcome as a bool: true
 * once the device answers 2xx, false on ApiException.
 */
using DRARIDEXFlaskClient;
using MelmeZo.Flask.Config;
using Serilog;

namespace MelmeZo.Flask.Services;

/// <summary>
/// The first step of activation: the device asks the licensing service to email a token.
/// </summary>
public static class ActivationService
{
    public static async Task<bool> SendActivateLicenseEmail(string email)
    {
        // Only ApiException is caught below, so a failure to reach the device at all, such as
        // HttpRequestException, still reaches the caller.
        try
        {
            using var httpClient = HttpClient.GetHttpClient();
            var client = new Client(ApiPaths.DeviceURI, httpClient);
            Log.Information("Requesting an activation token for " + email + "...");
            await client.LicenseEmailPOSTAsync(new LicenseEmailRequest { Email = email });
            Log.Information("The device accepted the request for an activation token.");
            return true;
        }
        catch (ApiException e)
        {
            Log.Error("Failed to request an activation token with error: " + e.ToString());
            return false;
        }
    }
}
