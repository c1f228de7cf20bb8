using Microsoft.Win32;
using System.Reflection;
using System.Runtime.Versioning;
using System.Security.Cryptography;

using License.Requests;
using License.Responses;
using License.Library.Exceptions;

namespace License.Library;

/// <summary>
/// All license state lives under RegistryBase at RegistryPath followed by Name, plus the file-based
/// copy.
/// </summary>
[SupportedOSPlatform("windows")]
/// <summary>
/// Diese Klasse stellt das eigentliche Interface für die Arbeit mit Lizenzen dar.
/// Es werden assoziierte Lizenzen, sowie die Logik für die Verwaltung der Lizenz im Kontext der Registry bereitgestellt.
/// Diese Klasse integriert außerdem die API-Anfragen.
/// </summary>
public class Manager
{
	/// <summary>
	/// Static: changing it redirects registry access for every Manager instance, including ones
	/// already constructed.
	/// </summary>
	public static RegistryKey RegistryBase { get; set; } = Registry.CurrentUser;

	public License? Lizenz { get; set; }

	public string? Name { get; }
	public string? HardwareId { get; }

	/// <summary>
	/// Only consulted for non-full versions; IsValid returns true for a Vollversion regardless of
	/// this flag.
	/// </summary>
	private bool _isValid { get; set; } = false;

	/// <summary>
	/// This property checks if the currently loaded License is valid
	/// The validity is determined by the license type and the state of its validation
	/// </summary>
	public bool IsValid
	{
		get
		{
			// Full version is always valid
			if (Lizenz?.LicenseType.LicenseTypeId == (int)LicenseTypes.Vollversion)
			{
				return true;
			}

			return _isValid;
		}
	}

	/// <summary>
	/// This method checks if the license has a given featureId with an amount greater than 0.
	/// Used for boolean checks ("is feature enabled?").
	/// </summary>
	public bool HasFeature(int featureId)
	{
		// Full version has every feature
		if (Lizenz?.LicenseType.LicenseTypeId == (int)LicenseTypes.Vollversion)
		{
			return true;
		}

		// Demo License Failsafe. If the API is not available, the license is granted but regular validation must be performed!
		if (Lizenz?.LicenseType.LicenseTypeId == (int)LicenseTypes.Testversion)
		{
			// If the status of the last validation is positive and the license is not expired, return true
			if (!HasExpired() && _lastApiValidationSuccess)
			{
				// A test license grants every featureId, but only while unexpired and after a
				// successful API validation in this instance; its Features list is ignored.
				return true;
			}

			return false;
		}

		// Other types rely on the Features list alone; unlike GetFeatureCount, neither IsValid nor
		// per-feature integrity is checked here.
		if(Lizenz == null || Lizenz.Features == null)
		{
			return false;
		}

		// One matching entry with Amount > 0 suffices; amounts of duplicate entries are not summed
		// here.
		return Lizenz.Features.Any(f => f.FeatureId == featureId && f.Amount > 0);
	}

	/// <summary>
	/// Speichert das Ergebnis der letzten API Validierung.
	/// </summary>
	/// <param name="success"></param>
	public void SetApiValidationSuccess(bool success)
	{
		_lastApiValidationSuccess = success;
	}

	/// <summary>
	/// Enthält das Ergebnis der letzten API Validierung.
	/// Gibt true zurück, wenn die letzte Validierung erfolgreich war.
	/// </summary>
	public bool LastApiValidationSuccess => _lastApiValidationSuccess;
	/// <summary>
	/// Starts false per instance, so a Testversion has no features until an API call succeeds or
	/// SetApiValidationSuccess(true) is called.
	/// </summary>
	private bool _lastApiValidationSuccess = false;


	/// <summary>
	/// Erzeugt eine neue Instanz von Lizenz.
	/// </summary>
	/// <param name="name">Der Name, der in der Registry Pfad verwendet werden soll</param>
	/// <param name="registryPath">Der Pfad in der Registry, in dem die Lizenz gespeichert werden soll</param>
	public Manager(string name, params string[] registryPath)
	{
		Name = name;

		// Must be assigned before Load, because RegKeyExists and CreateIfNotExists build the key
		// path from it.
		RegistryPath = registryPath;

		HardwareId = SystemInfo.GetSystemInfo(Name);
		// A missing license leaves Lizenz null; construction never contacts the API.
		Load();
	}

	private string[] RegistryPath { get; }


	/// <summary>
	/// Lädt die Lizenz automatisch aus der Datei oder der Registry.
	/// </summary>
	private void Load()
	{
		// Try file-based license first
		if (FileBasedLicenseManager.LicenseFileExists())
		{
			// A file that exists but fails to load falls through to the registry instead of
			// failing construction.
			if (FileBasedLicenseManager.LoadFromFile(this))
			{
				return;
			}
		}

		// Fall back to registry
		if (RegKeyExists())
		{
			// The key was just confirmed to exist, so CreateIfNotExists only opens it here.
			Lizenz = License.Read(CreateIfNotExists());
		}
	}

	private bool RegKeyExists()
	{
		var rh = new RegistryManager(RegistryBase);

		// Copies RegistryPath so appending Name leaves the stored array unchanged.
		var nameArr = RegistryPath.Select(x => x).ToList();

		nameArr.Add(Name);

		var arr = nameArr.ToArray();

		return rh.RegistryKeyExists(arr);
	}

	private RegistryKey CreateIfNotExists()
	{
		var rh = new RegistryManager(RegistryBase);

		var nameArr = RegistryPath.Select(x => x).ToList();
		nameArr.Add(Name);
		var arr = nameArr.ToArray();

		RegistryKey? key = null;

		if (!rh.RegistryKeyExists(arr))
		{
			key = rh.CreateRegistryKey(arr);
		}
		else
		{
			key = rh.GetRegistryKey(arr);
		}

		// Error handling: If there is a problem with the Registry, throw an exception
		if (key == null)
		{
			// Callers write through the returned key, so a null key must fail here rather than
			// later.
			throw new Exception("Der Registry Pfad konnte nicht eingelesen werden!");
		}

		return key;
	}

	/// <summary>
	/// Versucht einen Wert in die Registry zu schreiben.
	/// </summary>
	/// <returns>True, wenn Schreiben erfolgreich war.</returns>
	private bool RegistryTryWrite(string name)
	{
		var rh = new RegistryManager(RegistryBase);

		var nameArr = RegistryPath.Select(x => x).ToList();
		// The subkey is named by the argument, not by Name.
		nameArr.Add(name);
		var arr = nameArr.ToArray();
		try
		{
			if (!rh.RegistryKeyExists(arr))
			{
				rh.CreateRegistryKey(arr);
			}

			// UTC timestamp in month/day/year-hourminutesecond form.
			return rh.WriteValue("Letzteapierneuerung", $"{DateTime.UtcNow:MM/dd/yyyy-HHmmss}");
		}
		catch (Exception)
		{
			// Any registry failure becomes false; the caller decides whether to throw.
			return false;
		}
	}

	/// <summary>
	/// Überprüft die Lizenz gegen die API.
	/// </summary>
	public async Task ValidateAsync(bool forcevalidate = false, Version? softwareversion = null)
	{
		// Any exception escaping this method resets _isValid to false and is rethrown. With Lizenz
		// null the local checks are skipped and the API is still called with empty fields.
		try
		{
			// Set only for an expired Testversion; it decides whether an unreachable API leads to
			// the offline extension below.
			var failOnValidationError = false;

			if (Lizenz != null)
			{
				// Full version always works
				if (Lizenz.LicenseType.LicenseTypeId == (int)LicenseTypes.Vollversion)
				{
					_isValid = true;
					return;
				}

				// Check file integrity of the current license
				bool integrityValid = true;

				try
				{
					// Failure does not return: the online check decides, and _isValid stays false
					// unless the API succeeds.
					Lizenz.ValidateIntegrity(HardwareId);
				}
				catch (Exception)
				{
					// Local license data cannot be relied upon, the online check decides
					integrityValid = false;
					_isValid = false;
				}

				bool needsValidation = true;

				if (Lizenz.LicenseType.LicenseTypeId == (int)LicenseTypes.Testversion ||
				    Lizenz.LicenseType.LicenseTypeId == (int)LicenseTypes.Mietversion)
				{
					// Test and rental licenses are always revalidated online; the local date only
					// sets the provisional result kept if the API is unreachable.
					needsValidation = true;

					if (!integrityValid)
					{
						_isValid = false;
					}
					else if (Lizenz.RunsUntil >= DateTime.Now.Date)
					{
						_isValid = true;
					}
					else
					{
						// Demo/Mietversion expired
						if (Lizenz.LicenseType.LicenseTypeId == (int)LicenseTypes.Mietversion)
						{
							// An expired rental license stays invalid unless the API renews it
							// below.
							_isValid = false;
						}
						else
						{
							// Demo läuft ab => online prüfen
							failOnValidationError = true;
						}
					}
				}

				// Free versions are always valid
				if (integrityValid &&
				    (Lizenz.LicenseType.LicenseTypeId == (int)LicenseTypes.Kostenlos ||
				     Lizenz.LicenseType.LicenseTypeId == (int)LicenseTypes.KostenlosDemoBenutzt))
				{
					// Free types skip the API unless forcevalidate is set, but only with intact
					// integrity; a broken free license goes online.
					_isValid = true;
					needsValidation = false;
				}

				// Validate the software version
				if (softwareversion != null && softwareversion.Major > Lizenz.Version.Major)
				{
					// For free types without forcevalidate this is the final result; otherwise the
					// check after this block throws before any API call.
					_isValid = false;
				}

				// Skip further validation if not needed
				if (!needsValidation && !forcevalidate)
				{
					return;
				}

			}

			// Only Major is compared: a license for 2.x accepts 2.9 but rejects 3.0.
			if (Lizenz != null && softwareversion != null && softwareversion.Major > Lizenz.Version.Major)
				throw new RegistryException("Software-Version ist neuer als die lizenzierte Version");


			using APIClient client = new APIClient();

			LicenseResponse? response = null;

			try
			{
				// Version reports the entry assembly, not softwareversion, and defaults to
				// 1.0.0.0. Without a license, empty strings and zero ids are sent.
				response = await client.ValidateAsync<LicenseResponse>(new ValidateRequest()
				{
					CustomerActivationName = Lizenz?.CustomerName ?? "",
					HardwareId = HardwareId,
					License = Lizenz?.Key ?? "",
					LicenseTypeId = Lizenz?.LicenseType.LicenseTypeId ?? 0,
					SoftwareId = Lizenz?.Software.SoftwareId ?? 0,
					Version = Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(1, 0, 0, 0)
				});
			}
			catch (Exception ex)
			{
				// no Internet?
				// Full version sure is Valid
				if (Lizenz?.LicenseType.LicenseTypeId == (int)LicenseTypes.Vollversion)
				{
					_isValid = true;
					return;
				}

				// If the license already IS valid, and it's actually a test
				if (Lizenz!=null && _isValid && (Lizenz.LicenseType.LicenseTypeId == (int)LicenseTypes.Testversion || Lizenz.LicenseType.LicenseTypeId == (int)LicenseTypes.Mietversion) )
				{
					// If it then is a test license, we don't have to check anything in the registry
					// and then we can assume the API call was ok for a while
					return;
				}

				// Without this flag the exception is dropped, response stays null and the
				// null-response branch below throws instead.
				if (failOnValidationError)
				{
					// The registry write must succeed before any extension; otherwise the original
					// exception becomes the inner exception.
					if (!RegistryTryWrite("AnhangExporter"))
						throw new RegistryException("Fehler beim schreiben in die Registry", ex);

					if (Lizenz != null)
					{
						// Counts consecutive offline extensions; every successful API response
						// resets it to 0.
						Lizenz.Erneuert += 1;
					}

					// At most three offline extensions of two days each: Erneuert 1, 2 and 3 pass,
					// the fourth failure throws.
					if (Lizenz != null && Lizenz.Erneuert <= 3)
					{
						Lizenz.RunsUntil = DateTime.Now.AddDays(2);
						// Persisted to registry and file so the new date and counter survive
						// restarts; _isValid is left unchanged here.
						Lizenz.Write(CreateIfNotExists());

						// Update file-based license
						FileBasedLicenseManager.SaveToFile(this);

						return;
					}
					else
					{
						throw new ApiHttpException("Fehler in der API Abfrage", ex);
					}
				}
			}

			if (response != null)
			{
				// Invalid licenses lead to removing the local license
				if (response.StatusCode == 401)
				{
					// A 401 removes the local license from registry and files, so later calls see
					// no license.
					var rh = new RegistryManager(RegistryBase);
					var key = rh.GetRegistryKey(RegistryPath);

					// false: a missing subkey does not throw.
					if (key != null)
						key.DeleteSubKeyTree(Name!, false);

					// Also delete file-based license
					FileBasedLicenseManager.DeleteLicenseFiles();

					Lizenz = null;
					_isValid = false;

					return;
				}

				// Update the license in registry if success
				if (response.IsSuccess)
				{
					// The server license replaces the local one entirely; Version becomes the
					// entry assembly version, which later major-version checks compare against.
					Lizenz = response.License;

					Lizenz.Active = true;
					Lizenz.Erneuert = 0;
					Lizenz.Version = Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(1, 0, 0, 0);

					// Written before the expiry check, so an expired server license is still
					// persisted.
					Lizenz.Write(CreateIfNotExists());

					// Also save to file for better persistence
					FileBasedLicenseManager.SaveToFile(this);

					// Set before the expiry check: an expired but confirmed license still reports
					// LastApiValidationSuccess true.
					_lastApiValidationSuccess = true;

					if (HasExpired())
					{
						_isValid = false;

						throw new Exception("Die Lizenz ist abgelaufen!");
					}

					_isValid = true;
					return;
				}

				// Set the state of the license if failure
				// ignore full version
				if (Lizenz != null && Lizenz.LicenseType.LicenseTypeId == (int)LicenseTypes.Vollversion)
				{
					_isValid = true;
					return;
				}

				// Any other failed response surfaces the server status and message; the outer
				// catch resets _isValid.
				throw new ApiException(response.StatusCode, response.Message);
			}
			else
			{
				// Full version: OK even with response == null
				if (Lizenz != null && Lizenz.LicenseType.LicenseTypeId == (int)LicenseTypes.Vollversion)
				{
					_isValid = true;
					return;
				}

				// Reached when the API call threw and no earlier branch returned.
				throw new Exception("Die Antwort ist NULL. Fehler bei der Verbindung");
			}
		}
		catch (Exception)
		{
			// Every failure path leaves _isValid false; a Vollversion still reports valid through
			// IsValid.
			_isValid = false;

			throw;
		}
	}

	/// <summary>
	/// Löscht die Lizenzdaten aus der Registry.
	/// </summary>
	public async Task ResetLicense()
	{
		// Unlike DeactivateAsync, Lizenz stays loaded in memory after the stored data is removed.
		await Task.CompletedTask;

		var rh = new RegistryManager(RegistryBase);
		var key = rh.GetRegistryKey(RegistryPath);

		if (key != null)
			key.DeleteSubKeyTree(Name!, false);

		// Also delete file-based license
		FileBasedLicenseManager.DeleteLicenseFiles();
	}

	/// <summary>
	/// Führt die API Requests aus, die für diese Instanz spezifisch sind. In diesem Fall: Aktivieren.
	/// </summary>
	/// <param name="request"></param>
	/// <returns></returns>
	public async Task ActivateAsync(ActivateRequest request)
	{
		using var client = new APIClient();

		var response = await client.ActivateAsync<LicenseResponse>(request);

		if (response.IsSuccess)
		{
			// Unlike DemoAsync and RegisterAsync, activation sets neither _isValid nor
			// _lastApiValidationSuccess; ValidateAsync must follow.
			Lizenz = response.License;

			Lizenz.Active = true;
			Lizenz.Erneuert = 0;
			Lizenz.Version = Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(1, 0, 0, 0);

			Lizenz.Write(CreateIfNotExists());

			// Also save to file for better persistence
			FileBasedLicenseManager.SaveToFile(this);

			return;
		}

		throw new ApiException(response.StatusCode, response.Message);
	}

	/// <summary>
	/// Startet die API zum Erstellen einer Demo Instanz. (Nicht für Berechtigungsabfragen zu verwenden!)
	/// </summary>
	/// <param name="request"></param>
	/// <returns></returns>
	public async Task DemoAsync(BaseRequest request)
	{
		using var client = new APIClient();

		var response = await client.DemoAsync<LicenseResponse>(request);

		if (response.IsSuccess)
		{
			Lizenz = response.License;

			Lizenz.Active = true;
			Lizenz.Erneuert = 0;
			Lizenz.Version = Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(1, 0, 0, 0);

			Lizenz.Write(CreateIfNotExists());

			// Also save to file for better persistence
			FileBasedLicenseManager.SaveToFile(this);

			// Mark the license as valid and as verified
			_isValid = true;
			_lastApiValidationSuccess = true;
			return;
		}

		throw new ApiException(response.StatusCode, response.Message);
	}

	/// <summary>
	/// Startet die API zum Verfolgen der Aktivierung von anonymen Instanzen.
	/// </summary>
	/// <returns></returns>
	public async Task ReportUsageAsync()
	{
		// Nothing is reported without a loaded license; exceptions from the client propagate to
		// the caller.
		if (Lizenz == null)
			return;

		using var client = new APIClient();

		var request = new BaseRequest()
		{
			HardwareId = HardwareId,
			SoftwareId = Lizenz.Software.SoftwareId,
			Version = Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(1, 0, 0, 0)
		};

		await client.UsageAsync(request);
	}

	/// <summary>
	/// Startet die API zum Registrieren einer Instanz im Kontext eines bestimmten Nutzers.
	/// </summary>
	/// <param name="request"></param>
	/// <returns></returns>
	public async Task RegisterAsync(RegisterRequest request)
	{
		using var client = new APIClient();

		var response = await client.RegisterAsync<LicenseResponse>(request);

		if (response.IsSuccess)
		{
			Lizenz = response.License;

			Lizenz.Active = true;
			Lizenz.Erneuert = 0;
			Lizenz.Version = Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(1, 0, 0, 0);

			Lizenz.Write(CreateIfNotExists());

			// Also save to file for better persistence
			FileBasedLicenseManager.SaveToFile(this);

			// Mark the license as valid and as verified
			_isValid = true;
			_lastApiValidationSuccess = true;
			return;
		}

		throw new ApiException(response.StatusCode, response.Message);
	}

	/// <summary>
	/// Deaktiviert die aktuell geladene Lizenz.
	/// </summary>
	/// <returns></returns>
	public async Task DeactivateAsync()
	{
		await Task.CompletedTask;

		var rh = new RegistryManager(RegistryBase);
		var key = rh.GetRegistryKey(RegistryPath);

		if (key != null)
			key.DeleteSubKeyTree(Name!, false);

		// Also delete file-based license
		FileBasedLicenseManager.DeleteLicenseFiles();

		// IsValid then falls back to _isValid, which this method leaves unchanged.
		Lizenz = null;
	}

	/// <summary>
	/// Gibt die Anzahl der Berechtigung für ein Feature in einer gültigen Lizenz wieder.
	/// Wenn die Lizenz ungültig ist, kommt 0 zurück.
	/// </summary>
	/// <param name="featureId"></param>
	/// <returns></returns>
	public int GetFeatureCount(int featureId)
	{
		// If no license is valid
		if (!IsValid)
			return 0;

		// If the license expired
		if (HasExpired())
			return 0;

		// Full version has absolute freedom
		if (Lizenz?.LicenseType.LicenseTypeId == (int)LicenseTypes.Vollversion)
		{
			// int.MaxValue stands for unlimited.
			return int.MaxValue;
		}

		// Demo License is always treated as editor
		if (IstDemo())
		{
			// Expiry was already excluded above, so every Testversion reaching here counts as a
			// demo.
			return int.MaxValue;
		}

		// Entries failing their own integrity check count as absent; matching entries are summed,
		// e.g. amounts 2 and 3 give 5. No license or no Features gives 0.
		return Lizenz?.Features?.Where(x =>
		{
			try
			{
				x.ValidateIntegrity();
			}
			catch (Exception)
			{
				return false;
			}

			return x.FeatureId == featureId;
		}).Sum(x => x.Amount) ?? 0;
	}

	/// <summary>
	/// Gibt zurück, ob die Lizenz abgelaufen ist.
	/// </summary>
	/// <returns></returns>
	public bool HasExpired()
	{
		// Tests/Mietversionen können ablaufen
		if (Lizenz != null && Lizenz.LicenseType.TimeLimited)
		{
			// Compared by date only: a license running until today stays valid for the whole day.
			// Types without TimeLimited never expire, whatever RunsUntil holds.
			return Lizenz.RunsUntil.Date < DateTime.Now.Date;
		}

		return false;
	}

	/// <summary>
	/// Gibt an, wie viele Tage noch die Lizenz gültig sein soll.
	/// Prüft zuerst, ob die Lizenz überhaupt ablaufen kann.
	/// Gibt == Max Wert zurück, wenn die Lizenz nicht ablaufen kann oder wenn keine Lizenz vorliegt.
	/// Gibt 0 zurück, wenn die Lizenz bereits abgelaufen ist.
	/// </summary>
	/// <returns></returns>
	public int GetRemainingDays()
	{
		if (Lizenz != null && Lizenz.LicenseType.TimeLimited)
		{
			// Dates only: Tage berechnen
			var diff = Lizenz.RunsUntil.Date - DateTime.Now.Date;

			// Whole days between dates, clamped at 0: RunsUntil tomorrow gives 1, today gives 0,
			// the same as expired.
			return Math.Max(0, (int)diff.TotalDays);
		}

		return int.MaxValue;
	}

	/// <summary>
	/// Gibt zurück, ob die aktuell geladene Lizenz eine Demo ist.
	/// </summary>
	/// <returns></returns>
	public bool IstDemo()
	{
		// An expired Testversion is not a demo here, so it loses the unlimited feature counts.
		return Lizenz != null && (Lizenz.LicenseType.LicenseTypeId == (int)LicenseTypes.Testversion && !HasExpired());
	}

	/// <summary>
	/// Gibt zurück, ob die aktuell geladene Lizenz mit dem gewünschten Ivalidierungsfeature gültig ist.
	/// </summary>
	public bool HasIntegrity()
	{
		// No loaded license counts as lacking integrity.
		if (Lizenz != null)
		{
			// Vollversionen sind nie korrumpiert
			if (Lizenz.LicenseType.LicenseTypeId == (int)LicenseTypes.Vollversion)
			{
				return true;
			}

			try
			{
				Lizenz.ValidateIntegrity(HardwareId);
			}
			catch (Exception)
			{
				return false;
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Sends heartbeat for abandonment prevention.
	/// </summary>
	/// <returns></returns>
	public async Task<bool> SendHeartbeatAsync()
	{
		// Only full versions send heartbeats; any failure, including network errors, returns
		// false.
		if (Lizenz == null || Lizenz.LicenseType.LicenseTypeId != (int)LicenseTypes.Vollversion)
			return false;

		try
		{
			using var client = new APIClient();

			var heartbeatRequest = new HeartbeatRequest
			{
				HardwareId = HardwareId,
				SoftwareId = Lizenz.Software.SoftwareId,
				License = Lizenz.Key,
				CustomerEmail = Lizenz.CustomerEmail,
				Version = Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(1, 0, 0, 0)
			};

			var response = await client.HeartbeatAsync<HeartbeatResponse>(heartbeatRequest);
			return response.IsSuccess;
		}
		catch (Exception)
		{
			return false;
		}
	}

	/// <summary>
	/// Checks if heartbeat should be sent (once per month).
	/// </summary>
	public bool ShouldSendHeartbeat()
	{
		if (Lizenz == null || Lizenz.LicenseType.LicenseTypeId != (int)LicenseTypes.Vollversion)
			return false;

		try
		{
			var rh = new RegistryManager(RegistryBase);
			// Same key as CreateIfNotExists, which SaveHeartbeatDate writes to.
			var key = rh.GetRegistryKey(RegistryPath.Append(Name!).ToArray());

			if (key != null)
			{
				var lastHeartbeat = key.GetValue("LastHeartbeat");
				if (lastHeartbeat != null && DateTime.TryParse(lastHeartbeat.ToString(), out var lastDate))
				{
					// SaveHeartbeatDate stores local time as yyyy-MM-dd HH:mm:ss; thirty or more
					// days since then trigger a new heartbeat.
					return (DateTime.Now - lastDate).TotalDays >= 30;
				}
			}
		}
		catch { }

		// A missing key, a missing or unparsable value, or any registry error all mean send now.
		return true;
	}

	/// <summary>
	/// Saves heartbeat date to registry.
	/// </summary>
	public void SaveHeartbeatDate()
	{
		try
		{
			// Errors are swallowed, so a failed save makes ShouldSendHeartbeat return true again.
			CreateIfNotExists().SetValue("LastHeartbeat", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
		}
		catch { }
	}
}
