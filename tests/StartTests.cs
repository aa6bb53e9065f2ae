/*
 * Checks who may reach the FileStorage actions. The editor gets the folder tree cache details,
 * while anonymous requests, plain HTTP and the visitor account are turned away.
 */
using System.Net;

namespace QuaraNo.Cms.FileStorage.Tests;

public class StartTests : IClassFixture<PortalFactory>
{
    private readonly PortalFactory factory;
    public StartTests(PortalFactory factory) { this.factory = factory; }

    [Fact]
    public void CacheDetailsAnswerTheFolderTreeCacheToTheEditor()
    {
        // The editor needs no folder rule for this call, which answers with the cache instance and
        // its update counter.
        var response = factory.SignedIn("editor").Call("FileStorageCacheDetails");

        Assert.True((bool)response["Succes"]);
        Assert.NotNull(response["Data"]["CacheInstance"]);
        Assert.NotNull(response["Data"]["UpdateCounter"]);
    }

    [Fact]
    public void AnonymousPlainHttpAndFrontendAccountsAreRefused()
    {
        // Anonymous requests are redirected to the sign-in page, plain HTTP is forbidden, and so
        // is the visitor account.
        var anonymous = factory.SignedIn(null).GetAsync("/FileStorage/FileStorageCacheDetails").Result;
        Assert.Equal(HttpStatusCode.Redirect, anonymous.StatusCode);
        Assert.StartsWith("/Account/SignIn", anonymous.Headers.Location.OriginalString);

        var plain = factory.CreateClient(new() { BaseAddress = new Uri("http://localhost"), AllowAutoRedirect = false });
        Assert.Equal(HttpStatusCode.Forbidden, plain.GetAsync("/FileStorage/FileStorageCacheDetails").Result.StatusCode);

        Assert.Equal(HttpStatusCode.Forbidden, factory.SignedIn("visitor").GetAsync("/FileStorage/FileStorageCacheDetails").Result.StatusCode);
    }
}
