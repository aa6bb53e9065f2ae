/*
 * Tests folders in two ways as the admin. One is through the HTTP actions; the other is through
 * FileStorageService, resolved from a signed-in DI scope, with folder paths given as lists of
 * names. Deleting and purging are separate steps: a delete hides a folder, and purging its parent
 * removes its record.
 */
using Microsoft.Extensions.DependencyInjection;
using QuaraNo.Cms.FileStorage.Entities;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.FileStorage.Tests;

public class FolderTests : IClassFixture<PortalFactory>
{
    private readonly PortalFactory factory;
    private readonly HttpClient admin;

    public FolderTests(PortalFactory factory)
    {
        this.factory = factory;
        admin = factory.SignedIn("admin");
    }

    [Fact]
    public void FoldersAreAddedListedWithTheirPathDeletedAndPurged()
    {
        var docs = admin.AddFolder(null, "docs");
        var year = admin.AddFolder(docs, "2026");

        // The listing of a nested folder reports the admin's access and admin flag, plus its path
        // from the root down with one entry per folder.
        var listing = admin.Call("GetDirectory", new { FkNode = year });
        Assert.True((bool)listing["Succes"]);
        Assert.Equal("Write", (string)listing["Data"]["Access"]);
        Assert.True((bool)listing["Data"]["Admin"]);
        Assert.Equal(new[] { "docs", "2026" }, listing["FormData"]["Path"].Select(n => (string)n["Name"]));

        // The delete answers with the parent's id, and the parent's listing is then empty.
        var deleted = admin.Call("DeleteDirectory", new { FkNode = year });
        Assert.True((bool)deleted["Succes"]);
        Assert.Equal(docs, (uint)deleted["Data"]["FkNode"]);
        Assert.Empty(admin.Call("GetDirectory", new { FkNode = docs })["Data"]["Content"]);

        // Purging the parent removes the deleted child's record but keeps the parent's own.
        Assert.True((bool)admin.Call("PurgeDirectory", new { FkNode = docs })["Succes"]);
        using var helper = EntityHelper.Create();
        Assert.Null(helper.FetchEntity<FileStorageEntity>(FileStorageFields.Id == year));
        Assert.NotNull(helper.FetchEntity<FileStorageEntity>(FileStorageFields.Id == docs));
    }

    [Fact]
    public void AnEmptyFolderNameAndADeniedFolderAnswerAnError()
    {
        // With no FkNode the add targets the root, and an empty name is refused with an error
        // text.
        var empty = admin.Call("DirectoryAdd", new { Name = "" });
        Assert.False((bool)empty["Succes"]);
        Assert.False(string.IsNullOrEmpty((string)empty["Error"]));

        // No rules are made in this class, so the editor's listing of the root fails.
        var denied = factory.SignedIn("editor").Call("GetDirectory", new { });
        Assert.False((bool)denied["Succes"]);
        Assert.False(string.IsNullOrEmpty((string)denied["Error"]));
    }

    [Fact]
    public void ThePathCallsCreateFindListAndPurgeFolders()
    {
        using var scope = factory.SignedInScope("admin");
        var service = scope.ServiceProvider.GetRequiredService<FileStorageService>();
        var context = scope.ServiceProvider.GetRequiredService<CmsRequestContext>();
        using var helper = EntityHelper.Create();

        // Creates the folders along the path, so paths, a and b all exist. The same names resolve
        // back to b, and listing a gives b alone.
        var created = service.CreateDirectory(helper, context, new List<string> { "paths", "a", "b" });
        Assert.Equal(created.Id, service.GetDirectoryEntity(helper, context, new List<string> { "paths", "a", "b" }).Id);
        Assert.Equal("b", service.List(helper, context, new List<string> { "paths", "a" }).Single().Name);

        Assert.True(service.DeleteEntity(helper, created.Id, context));
        // The purge runs inside a transaction opened on the helper, and it is committed before the
        // record is checked.
        helper.Transaction();
        Assert.True(service.Purge(helper, context, new List<string> { "paths" }));
        helper.Commit();
        Assert.Null(helper.FetchEntity<FileStorageEntity>(FileStorageFields.Id == created.Id));
    }
}
