/*
 * Shared request fields: software id, hardware id and the version split into four numbered parts.
 * ToDict skips Version itself and sends only those parts.
 */
using System.Text.Json.Serialization;

namespace License.Requests;

public class BaseRequest
{
    [JsonIgnore] public Version Version { get; set; } = new(1, 0);

    [JsonPropertyName("software_id")] public int SoftwareId { get; set; }

    [JsonPropertyName("major")] public int Major => Version.Major;

    [JsonPropertyName("minor")] public int Minor => Version.Minor;

    /// <summary>
    /// The default Version(1, 0) has Build and Revision -1, so patch and revision are sent as -1.
    /// </summary>
    [JsonPropertyName("patch")] public int Patch => Version.Build;

    [JsonPropertyName("revision")] public int Revision => Version.Revision;

    [JsonPropertyName("hardware_id")] public string HardwareId { get; set; } = string.Empty;
}
