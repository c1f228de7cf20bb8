/*
 * Reply to demo requests: the demo's end date, its license key, and the allowed software ids and
 * name.
 */
using System.Text.Json.Serialization;

namespace License.Responses;

public class DemoResponse : ApiResponse
{
    [JsonPropertyName("runs_until")] public DateTime RunsUntil { get; set; }

    [JsonPropertyName("license")] public string License { get; set; } = string.Empty;

    [JsonPropertyName("software_ids")] public List<int> SoftwareIds { get; set; } = [];

    [JsonPropertyName("software_name")] public string SoftwareName { get; set; } = string.Empty;
}
