/*
 * Defines the JSON shapes exchanged with the registration site and a client that posts them. Each
 * public call serializes its request object, posts it to Manifest.RegistrationSite plus a fixed
 * path, and deserializes the reply into the matching info type. The site address is read again on
 * every call, so a change to REGISTRATION_SITE takes effect at once. Failures come back as a
 * RestResponse whose Succeeded is false and whose Content is left at its default.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace Fenbenix.Registration
{
  public class VersionRestData
  {
    public int Type { get; set; }

    public DateTimeOffset Time { get; set; }
  }

  public class SubscriptionRestData
  {
    public string Username { get; set; }

    public DateTimeOffset Time { get; set; }
  }

  public class VersionInfo
  {
    public string Fenbenix_Verstion { get; set; }

    public bool Valid { get; set; }
  }

  public class SubscriptionInfo
  {
    public long SubKeySig { get; set; }

    public string Substrate { get; set; }

    /// <summary>
    /// Unix seconds.
    /// </summary>
    public long ExpirationDate { get; set; }

    /// <summary>
    /// Hexadecimal.
    /// </summary>
    public string SubKey { get; set; }
  }

  public class RestResponse<T>
  {
    public bool Succeeded { get; set; }

    public T Content { get; set; }
  }

  /// <summary>
  /// JSON POSTs to the registration site; Succeeded is false when the site refuses or cannot be reached.
  /// </summary>
  public class FenbenixRestClient
  {
    /// <summary>
    /// One static HttpClient serves every instance. A call that runs past 30 seconds ends as a
    /// TaskCanceledException, which the filter below catches.
    /// </summary>
    private static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

    public Task<RestResponse<VersionInfo>> GetUpdateAsync(VersionRestData data) => PostAsync<VersionInfo>("update", data);

    public Task<RestResponse<SubscriptionInfo>> GetSubscriptionAsync(SubscriptionRestData data) => PostAsync<SubscriptionInfo>("subscription", data);

    public Task<RestResponse<SubscriptionInfo>> RenewSubscriptionAsync(SubscriptionRestData data) => PostAsync<SubscriptionInfo>("subscription/renew", data);

    private static async Task<RestResponse<T>> PostAsync<T>(string path, object data)
    {
      try
      {
        var body = new StringContent(JsonSerializer.Serialize(data), Encoding.UTF8, "application/json");
        var response = await Http.PostAsync($"{Manifest.RegistrationSite}/{path}", body);

        // A non-success status returns without reading the body, leaving Succeeded false and
        // Content at its default.
        if (!response.IsSuccessStatusCode)
          return new RestResponse<T>();

        // A success reply whose body is not valid JSON throws JsonException, which the filter
        // below turns into a failed response.
        return new RestResponse<T> { Succeeded = true, Content = JsonSerializer.Deserialize<T>(await response.Content.ReadAsStringAsync()) };
      }
      catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is JsonException)
      {
        // Only request, timeout and JSON errors are caught here; any other exception reaches the
        // caller.
        return new RestResponse<T>();
      }
    }
  }
}

namespace Fenbenix.Registration.Updates
{
  public enum Channel
  {
    Latest = 0,
    Canary = 1,
  }

  /// <summary>
  /// The two update channels.
  /// </summary>
  public static class Version
  {
    /// <summary>
    /// The channel's integer value is what callers send as VersionRestData.Type: 0 for Latest and 1
    /// for Canary.
    /// </summary>
    public static Channel Latest() => Channel.Latest;

    public static Channel Canary() => Channel.Canary;
  }
}

namespace Fenbenix.Registration.GetSubscription
{
  public class EndorsementData
  {
    public long S { get; set; }

    public long V { get; set; }

    public DateTimeOffset T { get; set; }
  }

  public static class SubKeys
  {
    public const long Secondary = 1;
  }
}
