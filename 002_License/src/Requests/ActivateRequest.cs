/*
 * Adds the license key and customer activation name to the base request fields; also used for
 * deactivation.
 */
using System.Text.Json.Serialization;

namespace License.Requests;

public class ActivateRequest : BaseRequest
{
    [JsonPropertyName("license")] public string License { get; set; } = string.Empty;

    [JsonPropertyName("customer_activation_name")]
    public string CustomerActivationName { get; set; } = string.Empty;
}
