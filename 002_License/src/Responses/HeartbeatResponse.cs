/*
 * Reply to heartbeat requests with the last-seen time and when the next heartbeat is due.
 */
using System.Text.Json.Serialization;

namespace License.Responses;

public class HeartbeatResponse : ApiResponse
{
    [JsonPropertyName("last_seen")] public DateTime LastSeen { get; set; }

    [JsonPropertyName("next_heartbeat")] public DateTime NextHeartbeat { get; set; }
}
