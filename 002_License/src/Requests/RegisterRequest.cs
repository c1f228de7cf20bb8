/*
 * Registration and demo request: base fields plus activation name and an email sent as
 * customer_email.
 */
using System.Text.Json.Serialization;

namespace License.Requests;

public class RegisterRequest : BaseRequest
{
    [JsonPropertyName("customer_activation_name")]
    public string CustomerActivationName { get; set; } = string.Empty;

    [JsonPropertyName("customer_email")] public string Email { get; set; } = string.Empty;
}
