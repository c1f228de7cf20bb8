/*
 * Tests the licence Manager and APIClient against local HTTP listeners. RefusingLicenceServer
 * refuses every request, and a one-shot listener sends a chosen raw answer. The tests check that a
 * refusal at start deletes the stored licence, and that activation, registration and demo throw
 * ApiException and store nothing. They also check that forged, hashless or blocked answers raise
 * distinct exceptions. Other tests cover the licence file round trip, the rules for expiry, days,
 * demo and features, and the integrity check.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using ElveZo;
using License;
using License.Library;
using License.Library.Exceptions;
using License.Requests;
using License.Responses;
using LicenceServer;
using Xunit;
using Lizenz = License.Library.License;

namespace ElveZo.Tests;

public class LicenceTests : IDisposable
{
    /// <summary>
    /// CreateManager writes the licence here, and a new Manager reads it back from this file, as
    /// the reload test shows.
    /// </summary>
    private static readonly string LicenseFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "license.json");
    private static readonly string KeyFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "license.key");
    /// <summary>
    /// Captured before a test changes the static APIClient.Base, so Dispose can restore it for the
    /// next test.
    /// </summary>
    private readonly string _originalBase = APIClient.Base;

    public void Dispose()
    {
        APIClient.Base = _originalBase;
        // File.Delete does nothing when the file is absent, so tests that never wrote one pass
        // here too.
        File.Delete(LicenseFile);
        File.Delete(KeyFile);
    }

    /// <summary>
    /// RunsUntil is today's date plus daysLeft, so -1 means yesterday and 5 means five days ahead.
    /// No Hash is set.
    /// </summary>
    private static Lizenz CreateLicense(LicenseTypes type, bool timeLimited, int daysLeft)
    {
        return new Lizenz
        {
            Key = "TEST-KEY",
            Active = true,
            CustomerName = "Testkunde",
            CustomerEmail = "test@example.com",
            RunsUntil = DateTime.Now.Date.AddDays(daysLeft),
            LicenseType = new LicenseType { LicenseTypeId = (int)type, Name = type.ToString(), TimeLimited = timeLimited },
            Software = new Software { SoftwareId = ElveZoDefinitions.SOFTWARE_ID, Name = "ElveZo" }
        };
    }

    /// <summary>
    /// The program's Manager, constructed as at start, loading the licence from a file (Linux has no registry).
    /// </summary>
    private static Manager CreateManager(Lizenz license)
    {
        File.WriteAllText(LicenseFile, System.Text.Json.JsonSerializer.Serialize(license));
        return new Manager(ElveZoDefinitions.SOFTWARE_NAME);
    }

    [Fact]
    public async Task ValidateAtStart_RefusedByServer_DeletesLocalLicence()
    {
        using var server = new RefusingLicenceServer();
        // Must be set before the manager sends anything, or the request goes to the previous
        // address.
        APIClient.Base = server.BaseAddress;
        var manager = CreateManager(CreateLicense(LicenseTypes.Testversion, true, 10));
        Assert.NotNull(manager.Lizenz);

        await manager.ValidateAsync();

        // One valid request shows the hash checked out, so the removal follows from the refusal
        // itself rather than from a malformed request.
        Assert.Equal(1, server.ValidRequests);
        Assert.Equal("license/validate", server.Endpoints.Single());
        Assert.Null(manager.Lizenz);
        Assert.False(manager.IsValid);
        Assert.False(File.Exists(LicenseFile));
        Assert.False(File.Exists(KeyFile));
    }

    [Fact]
    public async Task ActivateRegisterDemo_Refused_ThrowApiExceptionAndStoreNothing()
    {
        using var server = new RefusingLicenceServer();
        APIClient.Base = server.BaseAddress;
        // Building the manager and then deleting both files and nulling Lizenz gives a manager
        // that starts without any licence.
        var manager = CreateManager(CreateLicense(LicenseTypes.Testversion, true, 10));
        File.Delete(LicenseFile);
        File.Delete(KeyFile);
        manager.Lizenz = null;

        var activate = await Assert.ThrowsAsync<ApiException>(() => manager.ActivateAsync(new ActivateRequest { License = "ABC", CustomerActivationName = "Kunde" }));
        var register = await Assert.ThrowsAsync<ApiException>(() => manager.RegisterAsync(new RegisterRequest { CustomerActivationName = "Kunde", Email = "a@b.de" }));
        var demo = await Assert.ThrowsAsync<ApiException>(() => manager.DemoAsync(new BaseRequest()));

        foreach (var ex in new[] { activate, register, demo })
        {
            // The server answers every licence request with status 401 and the message "Die Lizenz
            // wurde abgelehnt.".
            Assert.Equal(401, ex.Status);
            Assert.Contains("abgelehnt", ex.Message);
        }
        Assert.Equal(3, server.ValidRequests);
        Assert.Null(manager.Lizenz);
        Assert.False(File.Exists(LicenseFile));
    }

    [Fact]
    public async Task Heartbeat_Refused_ReturnsFalse()
    {
        using var server = new RefusingLicenceServer();
        APIClient.Base = server.BaseAddress;
        var manager = CreateManager(CreateLicense(LicenseTypes.Vollversion, false, 0));

        Assert.False(await manager.SendHeartbeatAsync());
        Assert.Equal("license/heartbeat", server.Endpoints.Single());
        Assert.Equal(1, server.ValidRequests);
    }

    [Fact]
    public async Task Client_RejectsForgedMissingHashAndBlockedResponses()
    {
        // The three answers are a URL-encoded body with a non-matching hash part, the same body
        // without the <HASH> separator, and an HTTP 403 with an empty body.
        await Assert.ThrowsAsync<InvalidResponseHashException>(() => CallWithAnswer(HttpStatusCode.OK, "%7B%7D<HASH>Zm9yZ2Vk"));
        await Assert.ThrowsAsync<LicenseResponseInvalidException>(() => CallWithAnswer(HttpStatusCode.OK, "%7B%7D"));
        await Assert.ThrowsAsync<LicenseIpBlockedException>(() => CallWithAnswer(HttpStatusCode.Forbidden, ""));
    }

    /// <summary>
    /// Sends one validate request through APIClient to a listener that answers with the given raw response.
    /// </summary>
    private async Task<LicenseResponse> CallWithAnswer(HttpStatusCode status, string body)
    {
        // Binding to port 0 lets the system pick a free port, which the HttpListener then reuses
        // after the probe stops.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        using var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        // Serves exactly one request. It is awaited in finally, so a listener error surfaces and
        // the listener is not disposed while answering.
        var answer = Task.Run(async () =>
        {
            var context = await listener.GetContextAsync();
            var bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = (int)status;
            context.Response.OutputStream.Write(bytes);
            context.Response.Close();
        });

        APIClient.Base = $"http://127.0.0.1:{port}/";
        using var client = new APIClient();
        try
        {
            return await client.ValidateAsync<LicenseResponse>(new ValidateRequest());
        }
        finally
        {
            await answer;
        }
    }

    [Fact]
    public void LicenceFile_SavedAndLoaded()
    {
        var manager = CreateManager(CreateLicense(LicenseTypes.Mietversion, true, 30));
        manager.Lizenz.Features.Add(new LicenseFeature { Id = 1, FeatureId = 7, Amount = 2, Name = "Drucken" });

        // The key file holds only the licence key, as the next assertion shows.
        Assert.True(manager.SaveToFile());
        Assert.Equal("TEST-KEY", File.ReadAllText(KeyFile));

        var reloaded = new Manager(ElveZoDefinitions.SOFTWARE_NAME);
        Assert.Equal("Testkunde", reloaded.Lizenz.CustomerName);
        // An exact date comparison, so the JSON round trip must keep RunsUntil unchanged.
        Assert.Equal(DateTime.Now.Date.AddDays(30), reloaded.Lizenz.RunsUntil);
        Assert.Equal((int)LicenseTypes.Mietversion, reloaded.Lizenz.LicenseType.LicenseTypeId);
        Assert.Equal(7, reloaded.Lizenz.Features.Single().FeatureId);
    }

    [Fact]
    public void LicenceRules_ExpiryDaysDemoAndFeatures()
    {
        var demo = CreateManager(CreateLicense(LicenseTypes.Testversion, true, 5));
        Assert.False(demo.HasExpired());
        Assert.Equal(5, demo.GetRemainingDays());
        Assert.True(demo.IstDemo());
        // A demo grants its features only after a successful online check
        Assert.False(demo.HasFeature(7));
        demo.SetApiValidationSuccess(true);
        Assert.True(demo.HasFeature(7));

        // With one day past expiry, the remaining days floor at 0, the licence no longer counts as
        // a demo, and validation grants no feature.
        var expiredDemo = CreateManager(CreateLicense(LicenseTypes.Testversion, true, -1));
        Assert.True(expiredDemo.HasExpired());
        Assert.Equal(0, expiredDemo.GetRemainingDays());
        Assert.False(expiredDemo.IstDemo());
        expiredDemo.SetApiValidationSuccess(true);
        Assert.False(expiredDemo.HasFeature(7));

        // Not time-limited, so the past RunsUntil is ignored. Days and feature count become
        // int.MaxValue, and feature 7 counts as present without any listed feature.
        var full = CreateManager(CreateLicense(LicenseTypes.Vollversion, false, -100));
        Assert.False(full.HasExpired());
        Assert.Equal(int.MaxValue, full.GetRemainingDays());
        Assert.True(full.HasFeature(7));
        Assert.Equal(int.MaxValue, full.GetFeatureCount(7));

        var rentLicense = CreateLicense(LicenseTypes.Mietversion, true, 30);
        rentLicense.Features.Add(new LicenseFeature { FeatureId = 7, Amount = 2 });
        rentLicense.Features.Add(new LicenseFeature { FeatureId = 8, Amount = 0 });
        // Feature 8 is listed with Amount 0, which HasFeature treats as absent.
        var rent = CreateManager(rentLicense);
        Assert.True(rent.HasFeature(7));
        Assert.False(rent.HasFeature(8));
        // Not validated: no feature counts
        Assert.Equal(0, rent.GetFeatureCount(7));
    }

    [Fact]
    public void HasIntegrity_AlteredLicence_IsFalse()
    {
        var license = CreateLicense(LicenseTypes.Mietversion, true, 30);
        license.Hash = new string('A', 64);
        var manager = CreateManager(license);
        // Set again on the loaded licence, so the check sees this Hash whether or not loading
        // keeps the field.
        manager.Lizenz.Hash = new string('A', 64);

        Assert.False(manager.HasIntegrity());
        Assert.True(CreateManager(CreateLicense(LicenseTypes.Vollversion, false, 0)).HasIntegrity());
    }
}
