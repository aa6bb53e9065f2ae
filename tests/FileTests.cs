/*
 * Follows a file's life as the admin through the HTTP actions and checks what those actions leave
 * behind. That means the stored bytes under StorageFolder, with one subfolder per file id and one
 * file per revision number. It also means the NodeUpdateMessage published on the message broker
 * and the download activity in the database. Add uploads bytes and then files the upload; Listed
 * finds an entry by name in a folder listing; Download follows the redirect that DownloadFile
 * answers with. NoRevisionsFactory is the same portal with create_revisions off, used to show a
 * delete purging at once.
 */
using System.Net;
using System.Text;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using QuaraNo.Cms.FileStorage.Controllers;
using QuaraNo.Cms.FileStorage.Entities;
using QuaraNo.Cms.FileStorage.Extensions;
using QuaraNo.Common.MessageBroker;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.FileStorage.Tests;

public class FileTests : IClassFixture<PortalFactory>
{
    private readonly PortalFactory factory;
    private readonly HttpClient admin;

    public FileTests(PortalFactory factory)
    {
        this.factory = factory;
        admin = factory.SignedIn("admin");
    }

    /// <summary>
    /// Two requests: Upload puts the bytes into a temporary upload, then AddFile files that upload
    /// under the folder, or at the root when the folder is null.
    /// </summary>
    private JObject Add(uint? folder, string name, string text)
    {
        return admin.Call("AddFile", new { FkNode = folder, File = admin.Upload(name, Encoding.UTF8.GetBytes(text)) });
    }

    /// <summary>
    /// The folder's entry with that name, or null when no entry has it. Two entries with that name
    /// would throw.
    /// </summary>
    private JToken Listed(uint? folder, string name) => admin.Call("GetDirectory", new { FkNode = folder })["Data"]["Content"].SingleOrDefault(n => (string)n["Name"] == name);

    private byte[] Download(uint id)
    {
        // DownloadFile answers with a URL to fetch rather than with the bytes. The fetch must
        // succeed and carry an ETag.
        var redirect = (string)admin.Call("DownloadFile", new { FkNode = id })["Redirect"];
        var response = admin.GetAsync(redirect).Result;
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.NotNull(response.Headers.ETag);
        return response.Content.ReadAsByteArrayAsync().Result;
    }

    [Fact]
    public void AFileIsUploadedReadRenamedRevisedDownloadedDeletedAndPurged()
    {
        var folder = admin.AddFolder(null, "files");
        var published = new List<NodeUpdateMessage>();
        // Subscribed before the upload so that the message published on adding is caught.
        factory.Services.GetRequiredService<IMessageBroker>().Subscribe<NodeUpdateMessage>(published.Add);

        // The answer itself serves as the failure message, so the server's error shows when this
        // fails.
        var added = Add(folder, "a.txt", "first"); Assert.True((bool)added["Succes"], added.ToString());
        var id = (uint)Listed(folder, "a.txt")["FkNode"];
        Assert.Contains(published, m => m.FkNode == id);
        // Revision 1 of the file is stored as a file named 1 inside a folder named after the file
        // id.
        Assert.Equal("first", File.ReadAllText(Path.Combine(factory.StorageFolder, id.ToString(), "1")));

        var details = admin.Call("FileDetails", new { FkNode = id })["Data"];
        Assert.Equal("text/plain", (string)details["Mimetype"]);
        // 5 is the byte count of "first" in UTF-8.
        Assert.Equal(5, (long)details["Length"]);
        Assert.Equal(1, (int)details["Revision"]);
        Assert.Equal("Write", (string)details["Access"]);

        Assert.Equal("b.txt", (string)admin.Call("RenameFile", new { FkNode = id, Name = "b.txt" })["Data"]["Name"]);

        // Uploading over the file makes revision 2. Revisions are listed newest first, the
        // download serves revision 2, and revision 1 stays on disk.
        var update = admin.Call("UpdateFile", new { FkNode = id, File = admin.Upload("b.txt", Encoding.UTF8.GetBytes("second")) });
        Assert.Equal(2, (int)update["Data"]["Revision"]);
        Assert.Equal(new[] { 2, 1 }, admin.Call("FileRevisions", new { FkNode = id })["Data"].Select(r => (int)r["Revision"]));
        Assert.Equal("second", Encoding.UTF8.GetString(Download(id)));
        Assert.Equal("first", File.ReadAllText(Path.Combine(factory.StorageFolder, id.ToString(), "1")));
        using (var helper = EntityHelper.Create())
        {
            // The download above was logged as an activity labelled FileStorageDownload that
            // refers to the file id.
            Assert.True(helper.Count<QuaraNo.Cms.Entities.ActivityEntity>(QuaraNo.Cms.Entities.ActivityFields.Label == "FileStorageDownload" & QuaraNo.Cms.Entities.ActivityFields.FkRefProp == id) > 0);
        }

        // The deleted file leaves the listing. After purging its folder, the file's storage folder
        // is gone from disk.
        Assert.True((bool)admin.Call("DeleteFile", new { FkNode = id })["Succes"]);
        Assert.Null(Listed(folder, "b.txt"));
        Assert.True((bool)admin.Call("PurgeDirectory", new { FkNode = folder })["Succes"]);
        Assert.False(Directory.Exists(Path.Combine(factory.StorageFolder, id.ToString())));
    }

    [Fact]
    public void TheSameNameMakesARevisionOnlyInItsOwnFolder()
    {
        var folder = admin.AddFolder(null, "same");
        // A root file with the same name stays separate. Only the second upload into the folder
        // makes revision 2, and the root file stays at revision 1.
        Add(folder, "same.txt", "in folder");
        Add(null, "same.txt", "at root");
        Add(folder, "same.txt", "again");

        var inFolder = Listed(folder, "same.txt");
        Assert.Equal(2, (int)inFolder["Revision"]);
        Assert.Equal(1, (int)Listed(null, "same.txt")["Revision"]);
        Assert.Equal("again", Encoding.UTF8.GetString(Download((uint)inFolder["FkNode"])));
    }

    [Fact]
    public void RenameRefusesIllegalAndTakenNamesOnly()
    {
        var folder = admin.AddFolder(null, "rename");
        Add(folder, "one.txt", "1");
        Add(folder, "two.txt", "2");
        Add(folder, "gone.txt", "3");
        var one = (uint)Listed(folder, "one.txt")["FkNode"];
        // Deleted but not purged; the last rename below shows that its name can still be taken.
        admin.Call("DeleteFile", new { FkNode = (uint)Listed(folder, "gone.txt")["FkNode"] });

        // A character not allowed in names, a name made only of dots, and the name of a live
        // sibling are each refused with an error text.
        foreach (var name in new[] { "a<b.txt", "...", "two.txt" })
        {
            var refused = admin.Call("RenameFile", new { FkNode = one, Name = name });
            Assert.False((bool)refused["Succes"]);
            Assert.False(string.IsNullOrEmpty((string)refused["Error"]));
        }

        // After a revision the file can still be renamed away and then back to its own name.
        admin.Call("UpdateFile", new { FkNode = one, File = admin.Upload("one.txt", Encoding.UTF8.GetBytes("1b")) });
        Assert.True((bool)admin.Call("RenameFile", new { FkNode = one, Name = "other.txt" })["Succes"]);
        Assert.True((bool)admin.Call("RenameFile", new { FkNode = one, Name = "one.txt" })["Succes"]);
        Assert.True((bool)admin.Call("RenameFile", new { FkNode = one, Name = "gone.txt" })["Succes"]);
    }

    [Fact]
    public void AnUnknownDownloadKeyIsNotFound()
    {
        // A download key the server never handed out answers 404.
        Assert.Equal(HttpStatusCode.NotFound, admin.GetAsync("/FileStorage/Download/nokey/a.txt").Result.StatusCode);
    }

    [Fact]
    public void OtherCodeFindsAFileByPathAndServesIt()
    {
        var folder = admin.AddFolder(null, "calls");
        Add(folder, "c.png", "png bytes");
        using var scope = factory.SignedInScope("admin");
        // The controller is built from a signed-in scope, without an HTTP request, as other portal
        // code would get one.
        var controller = ActivatorUtilities.CreateInstance<FileStorageController>(scope.ServiceProvider);
        using var helper = EntityHelper.Create();

        var file = controller.FileStorageService.GetFile(helper, controller.RequestContext, "/calls/c.png");
        // The file is looked up by a slash path from the root and served from its stored path. The
        // content type follows the .png extension even though the bytes are text, and an unknown
        // path gives null.
        var result = Assert.IsType<PhysicalFileResult>(controller.File(file));

        Assert.Equal("image/png", result.ContentType);
        Assert.Equal("png bytes", File.ReadAllText(result.FileName));
        Assert.Null(controller.FileStorageService.GetFile(helper, controller.RequestContext, "/calls/none.png"));
    }
}

public class NoRevisionsFactory : PortalFactory
{
    protected override void ConfigureWebHost(Microsoft.AspNetCore.Hosting.IWebHostBuilder builder)
    {
        base.ConfigureWebHost(builder);
        // This setting is added after the base configuration and turns revisions off. The fixture
        // also gets its own Root and database.
        builder.ConfigureAppConfiguration((_, config) => Microsoft.Extensions.Configuration.MemoryConfigurationBuilderExtensions.AddInMemoryCollection(config, new Dictionary<string, string> { ["FileStorage:create_revisions"] = "false" }));
    }
}

public class NoRevisionsTests : IClassFixture<NoRevisionsFactory>
{
    private readonly NoRevisionsFactory factory;
    public NoRevisionsTests(NoRevisionsFactory factory) { this.factory = factory; }

    [Fact]
    public void WithoutRevisionsADeletePurgesAtOnce()
    {
        var admin = factory.SignedIn("admin");
        // With no FkNode the file goes to the root, and a GetDirectory call with an empty body
        // lists the root.
        admin.Call("AddFile", new { File = admin.Upload("x.txt", Encoding.UTF8.GetBytes("x")) });
        var id = (uint)admin.Call("GetDirectory", new { })["Data"]["Content"].Single(n => (string)n["Name"] == "x.txt")["FkNode"];

        Assert.True((bool)admin.Call("DeleteFile", new { FkNode = id })["Succes"]);

        using var helper = EntityHelper.Create();
        // Without revisions, the delete removes the record and the storage folder straight away,
        // with no purge.
        Assert.Null(helper.FetchEntity<FileStorageEntity>(FileStorageFields.Id == id));
        Assert.False(Directory.Exists(Path.Combine(factory.StorageFolder, id.ToString())));
    }
}
