/*
 * Extension methods that send GET, POST, PUT and DELETE through an HttpClient, write any request
 * body as UTF-8 JSON with Newtonsoft, and parse every response body into a JToken whatever its
 * status code, so tests read fields such as code and msg directly.
 */
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ellevik.Tests;

/// <summary>
/// JSON calls against the program's routes.
/// </summary>
public static class Http
{
    public static async Task<JToken> GetJsonAsync(this HttpClient client, string url)
        => Parse(await client.GetAsync(url));

    public static async Task<JToken> PostJsonAsync(this HttpClient client, string url, object body)
        => Parse(await client.PostAsync(url, Body(body)));

    public static async Task<JToken> PutJsonAsync(this HttpClient client, string url, object body)
        => Parse(await client.PutAsync(url, Body(body)));

    public static async Task<JToken> DeleteJsonAsync(this HttpClient client, string url)
        => Parse(await client.DeleteAsync(url));

    private static StringContent Body(object body)
        => new(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");

    private static JToken Parse(HttpResponseMessage response)
    {
        var text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
        // An empty body becomes a JSON null token instead of a parse error; any non-JSON body
        // makes JToken.Parse throw.
        return string.IsNullOrEmpty(text) ? JValue.CreateNull() : JToken.Parse(text);
    }
}
