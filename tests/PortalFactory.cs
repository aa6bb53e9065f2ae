/*
 * Hosts the portal in-process for the tests, with its database and private storage redirected into
 * a temporary folder that belongs to each factory instance and is deleted on disposal. SignedIn
 * gives an HTTPS client that signs in through the account page, and its sign-in cookie rides on
 * later calls. SignedInScope gives a DI scope whose HttpContext carries a signed-in user, for
 * calling services directly. ClientExtensions wrap the JSON calls, folder creation and temporary
 * uploads that the tests build on. Tests run one at a time.
 */
using System.Net.Http.Headers;
using System.Text;
using System.Security.Claims;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QuaraNo.Cms.FileStorage;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace QuaraNo.Cms.FileStorage.Tests;

/// <summary>The program in-process, on its own database and storage folder.</summary>
public class PortalFactory : WebApplicationFactory<Program>
{
    /// <summary>
    /// Created when the instance is built, so each fixture starts from an empty folder.
    /// </summary>
    public readonly string Root = Directory.CreateTempSubdirectory("filestorage-tests").FullName;

    public string StorageFolder => Path.Combine(Root, "private", "FileStorage");

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        // The database file and the private storage both go under Root. StorageFolder is the
        // FileStorage folder inside that private storage.
        builder.ConfigureAppConfiguration((_, config) => config.AddInMemoryCollection(new Dictionary<string, string>
        {
            ["Database"] = Path.Combine(Root, "test.db"),
            ["PrivateStoragePath"] = Path.Combine(Root, "private"),
        }));
    }

    /// <summary>A client over HTTPS, signed in as the account (none: anonymous).</summary>
    public HttpClient SignedIn(string account)
    {
        // Redirects aren't followed, so the sign-in's Redirect answer can be asserted, and
        // refusals that redirect stay visible to the tests.
        var client = CreateClient(new WebApplicationFactoryClientOptions { BaseAddress = new Uri("https://localhost"), AllowAutoRedirect = false });
        client.DefaultRequestHeaders.Add("X-Requested-With", "XMLHttpRequest");
        if (account != null)
        {
            // The sign-in answers Redirect on success, and the cookie it sets goes with this
            // client's later requests.
            var response = client.PostAsync("/Account/SignIn", new FormUrlEncodedContent(new Dictionary<string, string> { ["account"] = account })).Result;
            Assert.Equal(System.Net.HttpStatusCode.Redirect, response.StatusCode);
        }
        return client;
    }

    /// <summary>A scope whose request is signed in as the account, as other portal code would have it.</summary>
    public IServiceScope SignedInScope(string account)
    {
        var scope = Services.CreateScope();
        // A random Sid gives each scope a distinct identity value.
        var identity = new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, account), new Claim(ClaimTypes.Sid, Guid.NewGuid().ToString()) }, "test");
        // Setting the accessor's HttpContext lets services in this scope read the user, and
        // RequestServices points back at the same scope.
        scope.ServiceProvider.GetRequiredService<IHttpContextAccessor>().HttpContext = new DefaultHttpContext { RequestServices = scope.ServiceProvider, User = new ClaimsPrincipal(identity) };
        return scope;
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        // An IOException leaves the folder behind instead of failing disposal; other exceptions
        // still propagate.
        try { Directory.Delete(Root, true); } catch (IOException) { }
    }
}

public static class ClientExtensions
{
    /// <summary>Posts the body as JSON to a FileStorage action and reads the JSON answer.</summary>
    public static JObject Call(this HttpClient client, string action, object body = null)
    {
        // A null body is sent as an empty JSON object. The answer must be JSON, or parsing throws.
        var response = client.PostAsync("/FileStorage/" + action, new StringContent(JsonConvert.SerializeObject(body ?? new { }), Encoding.UTF8, "application/json")).Result;
        return JObject.Parse(response.Content.ReadAsStringAsync().Result);
    }

    /// <summary>Adds a folder through DirectoryAdd and gives its id.</summary>
    public static uint AddFolder(this HttpClient client, uint? parent, string name)
    {
        Assert.True((bool)client.Call("DirectoryAdd", new { FkNode = parent, Name = name })["Succes"]);
        // The id comes from a second call that lists the parent. Single throws unless exactly one
        // entry has the name.
        return (uint)client.Call("GetDirectory", new { FkNode = parent })["Data"]["Content"].Single(n => (string)n["Name"] == name)["FkNode"];
    }

    /// <summary>Uploads a file through UploadTempFile and gives the upload to hand on.</summary>
    public static JToken Upload(this HttpClient client, string filename, byte[] bytes)
    {
        var form = new MultipartFormDataContent();
        var file = new ByteArrayContent(bytes);
        file.Headers.ContentType = MediaTypeHeaderValue.Parse("application/octet-stream");
        // The bytes go as form field FileUpload under the given file name, and the first entry of
        // the answer's Data is returned.
        form.Add(file, "FileUpload", filename);
        var response = client.PostAsync("/FileStorage/UploadTempFile", form).Result;
        return JObject.Parse(response.Content.ReadAsStringAsync().Result)["Data"][0];
    }
}
