/*
 * Redirects the static save locations of GeneralOptions and DesignTemplate into a uniquely named
 * temporary folder for one instance's lifetime, with templates nested under settings; Dispose
 * restores the earlier locations, then deletes the folder.
 */
using ElveZo.Templates;

namespace ElveZo.Tests;

/// <summary>
/// Points the program's settings and design folders at a fresh temporary folder and restores them afterwards.
/// </summary>
public sealed class TestFolder : IDisposable
{
    /// <summary>
    /// Field initializers run before the constructor overwrites these static paths, so the previous
    /// values are captured here.
    /// </summary>
    private readonly string _settings = GeneralOptions.SaveLocation;
    private readonly string _designs = DesignTemplate.SaveLocation;

    public string Root { get; } = Path.Combine(Path.GetTempPath(), "elvezo-test-" + Guid.NewGuid().ToString("N"));

    public TestFolder()
    {
        GeneralOptions.SaveLocation = Path.Combine(Root, "Settings");
        DesignTemplate.SaveLocation = Path.Combine(GeneralOptions.SaveLocation, "Templates");
        Directory.CreateDirectory(GeneralOptions.SaveLocation);
    }

    public string File(string name, string content = "data")
    {
        var path = Path.Combine(Root, "media", name);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        System.IO.File.WriteAllText(path, content);
        return path;
    }

    public void Dispose()
    {
        GeneralOptions.SaveLocation = _settings;
        DesignTemplate.SaveLocation = _designs;
        // An IOException while deleting is ignored, so cleanup never fails a test.
        try { Directory.Delete(Root, true); } catch (IOException) { }
    }
}
