/*
 * Reply wrapping a full library license object under the license JSON field.
 */
using System.Runtime.Versioning;
using System.Text.Json.Serialization;
using License.Library;

namespace License.Responses;
[SupportedOSPlatform("windows")]
public class LicenseResponse : ApiResponse
{
    [JsonPropertyName("license")] public License.Library.License License { get; set; } = new();
}
