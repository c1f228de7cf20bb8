using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection; // Enthält GetCustomAttribute
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using System.Web;
using License.Library.Exceptions;
using License.Requests;
using License.Responses;
using static System.Net.Http.HttpMethod;   // <-- fügt HttpMethod.Get/Post … direkt hinzu

namespace License;

public class APIClient : IDisposable
{
    private HttpClient _client { get; set; }

    /// <summary>
    /// Second salt, tried when the reply hash does not match this request's nonce.
    /// </summary>
    private string FallbackSalt { get; set; } = "FALLBACK_SALT_PLACEHOLDER";
    /// <summary>
    /// Separates the JSON payload from the reply hash in every response body.
    /// </summary>
    private string Delimiter { get; set; } = "<HASH>";
    /// <summary>
    /// Read only by the constructor, so changes affect only clients created afterwards.
    /// </summary>
    public static  string Base  { get; set; } = "https://api.license-service.example/v2/";

    public APIClient()
    {
        _client = new HttpClient();
        ServicePointManager
            .SecurityProtocol = SecurityProtocolType.Tls12;
        _client.BaseAddress = new Uri(Base);
        _client.DefaultRequestHeaders
            .Add("User-Agent", GetVersion()?.ToString() ?? "Unknown");
    }

    public APIClient(NetworkCredential? credential = null) : this()
    {
        // Without credentials no Authorization header is set; otherwise user name and password are
        // joined by a colon and Base64-encoded as HTTP Basic auth expects.
        if (credential != null)
            _client.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue(
                    "Basic",
                    Convert.ToBase64String(
                        Encoding.ASCII.GetBytes($"{credential.UserName}:{credential.Password}"))
                );
    }

    public static Version? GetVersion()
    {
        return Assembly.GetExecutingAssembly().GetName().Version;
    }

    public Task<T> ValidateAsync<T>(ValidateRequest data) where T : ApiResponse
    {
        return RequestAsync<T>("license/validate", data);
    }

    public Task<T> ActivateAsync<T>(ActivateRequest data) where T : ApiResponse
    {
        return RequestAsync<T>("license/activate", data);
    }

    public Task<T> ActivateDemoAsync<T>(RegisterRequest data)
        where T : ApiResponse
    {
        return RequestAsync<T>("license/demo", data);
    }

    public Task<T> DeactivateAsync<T>(ActivateRequest data) where T : ApiResponse
    {
        return RequestAsync<T>("license/deactivate", data);
    }

    public Task<T> RegisterAsync<T>(RegisterRequest data) where T : ApiResponse
    {
        return RequestAsync<T>("license/register", data);
    }

    public Task<T> DemoAsync<T>(BaseRequest data) where T : ApiResponse
    {
        return RequestAsync<T>("license/demo", data);
    }

    public Task<ApiResponse> UsageAsync(BaseRequest data)
    {
        return RequestAsync<ApiResponse>("license/usage", data);
    }

    public Task<T> HeartbeatAsync<T>(HeartbeatRequest data) where T : ApiResponse
    {
        return RequestAsync<T>("license/heartbeat", data);
    }

    /// <summary>
    /// Joins pairs in enumeration order, e.g. software_id 5 and rand ab give
    /// "software_id:5;rand:ab"; this string is only hashed, never sent.
    /// </summary>
    private string BuildString(Dictionary<string, string> dict)
    {
        List<string> list = [];

        foreach (var pair in dict) list.Add($"{pair.Key}:{pair.Value}");

        return string.Join(";", list);
    }

    /// <summary>
    /// Keys come from JsonPropertyName, so computed properties like Major are included; if two
    /// properties map to one key, Add throws, the catch swallows it and the first one wins.
    /// </summary>
    private Dictionary<string, string> ToDict(object o)
    {
        var dict = new Dictionary<string, string>();

        // GetProperties(BindingFlags.Public)
        foreach (PropertyInfo prop in o.GetType().GetProperties())
        {
            string key = prop.Name;

            try
            {
                // [JsonIgnore] → überspringen
                if (prop.GetCustomAttribute<JsonIgnoreAttribute>() is not null)
                    continue;

                // [JsonPropertyName("alias")] → alias übernehmen
                if (prop.GetCustomAttribute<JsonPropertyNameAttribute>() is { } json)
                    key = json.Name;

                // Wert auslesen (null → Leerstring)
                string val = prop.GetValue(o)?.ToString() ?? "";

                // Values are stored URL-encoded, so the request hash covers the encoded form, e.g.
                // a space as '+'.
                dict.Add(key, HttpUtility.UrlEncode(val));
            }
            catch (Exception)
            {
                // Fehler absichtlich lautlos behandeln
            }
        }

        return dict;
    }

    /// <summary>
    /// Each character is drawn independently from 62 letters and digits by the cryptographic RNG;
    /// length 0 gives an empty string.
    /// </summary>
    public static string RandomString(int length)
    {
        string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
        return new string(Enumerable
            .Repeat(chars, length)
            .Select(s => s[RandomNumberGenerator.GetInt32(s.Length)])
            .ToArray());
    }

    private async Task<T> RequestAsync<T>(string endpoint, object? data = null)
        where T : ApiResponse
    {
        Dictionary<string, string> dict = new();

        if (data != null) dict = ToDict(data);

        const int rand_len = 20;

        string rand = RandomString(rand_len);

        // Added before hashing so the request hash covers it; it later salts the expected reply
        // hash.
        dict.Add("rand", rand);

        string body = BuildString(dict);
        string hash = Hash(body);

        // Added after BuildString, so the hash does not cover itself.
        dict.Add("hash", hash);

        HttpContent content = new FormUrlEncodedContent(dict);

        // OHNE using-Block
        var request = new HttpRequestMessage(Post, endpoint);

        request.Content = content;

        // Senden
        HttpResponseMessage response = await _client.SendAsync(request);

        string responseContent = await response.Content.ReadAsStringAsync();

        // Checked before the hash; other error statuses are parsed like successes.
        if (response.StatusCode == HttpStatusCode.Forbidden) throw new LicenseIpBlockedException();

        int hashStart = responseContent.IndexOf(Delimiter);
        if (hashStart < 0) throw new LicenseResponseInvalidException();

        // Text after the first delimiter, with any further delimiter occurrences removed, is the
        // hash, e.g. "{..}<HASH>abc=" yields "abc=".
        var responseHash = responseContent[hashStart..].Replace(Delimiter, string.Empty);

        responseContent = responseContent[..hashStart];
        // The reply hash is compared against the URL-decoded payload, so decoding must come first.
        responseContent = HttpUtility.UrlDecode(responseContent);
        var computedHash = Hash(responseContent, rand);

        if (computedHash != responseHash)
        {
            // Only if the fallback salt also fails is the reply rejected, with both hashes in the
            // exception.
            computedHash = Hash(responseContent, FallbackSalt);

            if (computedHash != responseHash)
                throw new InvalidResponseHashException(computedHash, responseHash);
        }

        // response is safe => continue deserialization
        responseContent = Decoder(responseContent);

        // JSON → T
        T? jsonObject = JsonSerializer.Deserialize<T>(responseContent);

        // Sicherheitscheck, falls Deserialize null liefert
        if (jsonObject is null)
            throw new InvalidOperationException("Deserialization resulted in null");

        return jsonObject;
    }


    public string Decoder(string value)
    {
        return _regex.Replace(value,
            m => ((char)int.Parse(m.Groups["Value"].Value,
                System.Globalization.NumberStyles.HexNumber)).ToString());
    }

    /// <summary>
    /// Appends the salt, ASCII-encodes so non-ASCII characters hash as '?', and returns the 32-byte
    /// SHA-256 digest as 44 Base64 characters.
    /// </summary>
    private static string Hash(string data, string? salt = null)
    {
        using SHA256 sha256 = SHA256.Create();
        if (salt is not null) data += salt;

        var hex = Convert.ToBase64String(sha256.ComputeHash(Encoding.ASCII.GetBytes(data)));
        return hex;
    }

    private static readonly Regex _regex = new(@"\\u(?<Value>[a-zA-Z0-9]{4})", RegexOptions.Compiled);

    public void Dispose()
    {
        _client.Dispose();
    }
}
