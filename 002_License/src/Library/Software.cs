using Microsoft.Win32;
using System.Runtime.Versioning;
using System.Text;
using System.Text.Json.Serialization;
using License.Responses;
using License.Library.Exceptions;

namespace License.Library;

[SupportedOSPlatform("windows")]
public class Software
{
	[JsonPropertyName("software_id")]
	public int SoftwareId { get; set; }

	[JsonPropertyName("name")]
	public string Name { get; set; } = string.Empty;

	[JsonIgnore]
	public string Hash { get; set; } = string.Empty;

	/// <summary>
	/// Hash input is SoftwareId directly followed by Name, e.g. 12 and "Editor" give "12Editor".
	/// </summary>
	internal string FetchHash()
	{
		var sb = new StringBuilder();

		sb.Append(SoftwareId);
		sb.Append(Name);

		return LicenseDefinitions.Hash(sb.ToString(),"HASH_SALT_PLACEHOLDER");
	}

	public void Write(RegistryKey key)
	{
		var rh = new RegistryManager(key);

		rh.WriteValue(SoftwareId, "Id");
		rh.WriteValue(Name, "Name");

		// Recomputed from the values just written, so the stored hash matches them at write time.
		Hash = FetchHash();

		rh.WriteValue(Hash, "Color");
	}

	public static Software Read(RegistryKey key)
	{
		var rh = new RegistryManager(key);

		var tempSoftware = new Software();

		// Missing values read as 0 and empty; a missing hash then fails ValdiateIntegrity.
		tempSoftware.SoftwareId = Convert.ToInt32(rh.GetValue("Id") ?? 0);
		tempSoftware.Name = rh.GetValue("Name")?.ToString() ?? string.Empty;
		tempSoftware.Hash = rh.GetValue("Color")?.ToString() ?? string.Empty;

		return tempSoftware;
	}

	public void ValdiateIntegrity()
	{
		// Die Softwaredaten in der Lizenz beim Einlesen zu prüfen, macht keinen Sinn,
		// da mittels chained exceptions nicht sauber zwischen den Fehlern unterschieden werden kann.
		// Daher wird diese Methode genutzt, um durch direkten Methodenaufruf einen harten Exit des Programms zu provozieren.

		if (string.IsNullOrWhiteSpace(Hash) || Hash != FetchHash())
		{
			// Thrown when the stored hash is blank or differs from one recomputed from SoftwareId
			// and Name.
			throw new InvalidHashException();
		}
	}
}
