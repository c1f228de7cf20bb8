/*
 * Exception types for license handling; InvalidHashException is thrown when a stored hash is empty
 * or differs from its recomputed value.
 */
namespace License.Library.Exceptions;

/// <summary>
/// Status 401 with message "Denied" gives "[401] Denied"; a null message leaves "[401] ".
/// </summary>
public class ApiException(int status, string? message) : Exception($"[{status}] {message}")
{
	public int Status { get; set; } = status;
}

public class InvalidHashException() : Exception();

public class InvalidResponseHashException(string expected, string received) : Exception()
{
	public string ExpectedHash { get; set; } = expected;
	public string ReceivedHash { get; set; } = received;
}

public class LicenseIpBlockedException() : Exception();

public class LicenseResponseInvalidException() : Exception();
