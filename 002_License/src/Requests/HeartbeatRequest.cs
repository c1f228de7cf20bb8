/*
 * Heartbeat request: base fields plus license key and customer email.
 */
using System.Text.Json.Serialization;

namespace License.Requests;

public class HeartbeatRequest : BaseRequest
{
    [JsonPropertyName("license")] public string License { get; set; } = string.Empty;

    [JsonPropertyName("customer_email")] public string CustomerEmail { get; set; } = string.Empty;
}
