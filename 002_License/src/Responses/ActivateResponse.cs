/*
 * Reply to activation: license type, run and update end dates, allowed software ids, activation
 * limit and names.
 */
using System.Text.Json.Serialization;

namespace License.Responses;

public class ActivateResponse : ApiResponse
{
    [JsonPropertyName("license_type_id")] public int LicenseTypeId { get; set; }

    /// <summary>
    /// Defaults apply only when the JSON lacks the field; DateTime.Now is taken when the object is
    /// constructed.
    /// </summary>
    [JsonPropertyName("runs_until")] public DateTime RunsUntil { get; set; } = DateTime.Now;

    [JsonPropertyName("updates_until")] public DateTime UpdatesUntil { get; set; }  = DateTime.Now;

    [JsonPropertyName("software_ids")] public List<int> SoftwareIds { get; set; } = [];

    [JsonPropertyName("max_activations")] public int MaxActivations { get; set; } = 1;

    [JsonPropertyName("customer_activation_name")]
    public string CustomerActivationName { get; set; } = string.Empty;

    [JsonPropertyName("software_name")] public string SoftwareName { get; set; } = string.Empty;
}
