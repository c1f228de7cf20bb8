/*
 * Validation request: activation fields plus a license type id.
 */
using System.Text.Json.Serialization;

namespace License.Requests;

public class ValidateRequest : ActivateRequest
{
    [JsonPropertyName("license_type_id")] public int LicenseTypeId { get; set; }
}
