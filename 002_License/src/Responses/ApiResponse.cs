/*
 * Maps the licence server's JSON keys status_code, success and message onto typed properties.
 */
using System.Text.Json.Serialization;

namespace License.Responses;

public class ApiResponse
{
    [JsonPropertyName("status_code")] public int StatusCode { get; set; }

    [JsonPropertyName("success")] public bool IsSuccess { get; set; }

    [JsonPropertyName("message")] public string? Message { get; set; }
}
