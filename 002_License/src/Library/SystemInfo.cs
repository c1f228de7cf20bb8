namespace License.Library;

/// <summary>
/// Erzeugt die Hardware-ID dieses Rechners für den angegebenen Namen.
/// </summary>
public static class SystemInfo
{
	public static string GetSystemInfo(string name)
	{
		string raw = string.Join("|", name, Environment.MachineName, Environment.ProcessorCount,
			Environment.Is64BitOperatingSystem, Environment.GetFolderPath(Environment.SpecialFolder.Windows));

		return LicenseDefinitions.Hash(raw);
	}
}
