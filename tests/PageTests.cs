/*
 * Fetches the manager page as the admin and checks that it loads the portal script and registers
 * each of its forms with HTML. It also checks that the page opens at the folder named in the URL
 * path: fkNode is null at the root and is the folder's id for docs.
 */
namespace QuaraNo.Cms.FileStorage.Tests;

public class PageTests : IClassFixture<PortalFactory>
{
    private readonly PortalFactory factory;
    public PageTests(PortalFactory factory) { this.factory = factory; }

    [Fact]
    public void TheManagerPageRegistersEveryFormAndOpensAtThePathsFolder()
    {
        var admin = factory.SignedIn("admin");
        var docs = admin.AddFolder(null, "docs");

        var root = admin.GetStringAsync("/FileStorage/FileStorage").Result;
        Assert.Contains("/lib/cms.js", root);
        foreach (var form in new[] { "fileStorage", "fileStorageFilter", "fileStorageDetailsTabs", "fileStorageDetails", "fileStoragePermissions", "fileStoragePermissionsDetails", "fileStorageOwnershipRole", "fileStorageRename", "fileStorageRevisions" })
        {
            // Doubled braces in the interpolated string give the literal brace that opens the JSON
            // object.
            Assert.Contains($"registerForm(\"{form}\", {{\"html\":", root);
        }
        Assert.Contains("{\"fkNode\":null,", root);
        var docsPage = admin.GetStringAsync("/FileStorage/FileStorage/docs").Result;
        Assert.Contains($"{{\"fkNode\":{docs},", docsPage);
        Assert.Contains("const baseUrl = \\u0022/FileStorage/FileStorage\\u0022;", docsPage);
        Assert.Contains("SettingsSave", admin.GetStringAsync("/FileStorage/Settings").Result);
    }
}
