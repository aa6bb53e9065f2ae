/*
 * Checks folder permission rules, file ownership and view settings end to end through the
 * FileStorage actions. It uses an admin client and an editor client signed in to one
 * PortalFactory. The admin changes rules, and right after each change the editor's access is
 * probed with GetDirectory and DirectoryAdd, so each assertion shows whether the change took
 * effect on the very next request. The database lives for the whole class, and each test works in
 * root folders with names of its own.
 */
using System.Text;
using QuaraNo.Cms.Authentication;

namespace QuaraNo.Cms.FileStorage.Tests;

public class AccessTests : IClassFixture<PortalFactory>
{
    private readonly PortalFactory factory;
    private readonly HttpClient admin;
    private readonly HttpClient editor;

    public AccessTests(PortalFactory factory)
    {
        this.factory = factory;
        admin = factory.SignedIn("admin");
        editor = factory.SignedIn("editor");
    }

    /// <summary>
    /// True when the editor may list the folder. The action answers Succes false when access is
    /// missing, as the first assertion of the first test expects.
    /// </summary>
    private bool EditorLists(uint folder) => (bool)editor.Call("GetDirectory", new { FkNode = folder })["Succes"];

    /// <summary>
    /// True when the editor may add a subfolder here. The test expects this to need Write: a Read
    /// rule refuses it and a Write rule allows it.
    /// </summary>
    private bool EditorAdds(uint folder, string name) => (bool)editor.Call("DirectoryAdd", new { FkNode = folder, Name = name })["Succes"];

    [Fact]
    public void ARuleIsCreatedReadChangedAndDeletedAndTakesEffectAtOnce()
    {
        var shared = admin.AddFolder(null, "shared");
        Assert.False(EditorLists(shared));

        // A blank rule form for the folder. It defaults to inheriting and offers the
        // authorizations to choose from, PortalAccess among them.
        var blank = admin.Call("PermissionsNew", new { FkNode = shared });
        Assert.True((bool)blank["Data"]["Inherit"]);
        Assert.Contains(blank["FormData"]["authorizations"], a => (string)a["Label"] == "PortalAccess");

        // Saving without an Id creates a rule, and its answer carries the new Id. That Id is used
        // below to read, change and delete the rule. The test expects this Read rule to let the
        // editor list the folder but not add to it.
        var saved = admin.Call("PermissionsSave", new { FkNode = shared, FkAuthentication = CmsAuthorizationRoles.PortalAccess, Access = "Read", Inherit = true })["Data"];
        Assert.True(EditorLists(shared));
        Assert.False(EditorAdds(shared, "refused"));

        var rules = admin.Call("PermissionsOverview", new { FkNode = shared })["Data"];
        Assert.Equal("PortalAccess", (string)rules.Single()["Role"]);
        var details = admin.Call("PermissionsDetails", new { Id = (uint)saved["Id"] });
        Assert.Equal("Read", (string)details["Data"]["Access"]);
        Assert.NotNull(details["FormData"]["authorizations"]);

        // Passing the Id rewrites that same rule from Read to Write, and the editor may add at
        // once.
        admin.Call("PermissionsSave", new { Id = (uint)saved["Id"], FkNode = shared, FkAuthentication = CmsAuthorizationRoles.PortalAccess, Access = "Write", Inherit = true });
        Assert.True(EditorAdds(shared, "allowed"));

        // An administrator opens a rule for an authorization it doesn't hold; the editor, with Write, does not.
        var forOthers = admin.Call("PermissionsSave", new { FkNode = shared, FkAuthentication = CmsAuthorizationRoles.FileStorageAdmin, Access = "Read", Inherit = true })["Data"];
        Assert.Equal("Read", (string)admin.Call("PermissionsDetails", new { Id = (uint)forOthers["Id"] })["Data"]["Access"]);
        var forAdmins = admin.Call("PermissionsSave", new { FkNode = shared, FkAuthentication = CmsAuthorizationRoles.Administrator, Access = "Write", Inherit = true })["Data"];
        // The editor's refusal comes back as the Error text of the JSON answer.
        Assert.Equal("Not authorized", (string)editor.Call("PermissionsDetails", new { Id = (uint)forAdmins["Id"] })["Error"]);
        var closed = admin.AddFolder(null, "closed");
        // The editor tries to move a rule from a folder it can't reach onto the shared folder with
        // Write. The save fails, and the admin still reads the rule on the closed folder.
        var closedRule = admin.Call("PermissionsSave", new { FkNode = closed, FkAuthentication = CmsAuthorizationRoles.Edit, Access = "Read", Inherit = true })["Data"];
        Assert.False((bool)editor.Call("PermissionsSave", new { Id = (uint)closedRule["Id"], FkNode = shared, FkAuthentication = CmsAuthorizationRoles.Edit, Access = "Write", Inherit = true })["Succes"]);
        Assert.Equal(closed, (uint)admin.Call("PermissionsDetails", new { Id = (uint)closedRule["Id"] })["Data"]["FkNode"]);

        // With the PortalAccess rule gone, only the FileStorageAdmin and Administrator rules
        // remain on the folder, and the editor can no longer list it.
        Assert.True((bool)admin.Call("PermissionsDelete", new { Id = (uint)saved["Id"] })["Succes"]);
        Assert.False(EditorLists(shared));
    }

    [Fact]
    public void OnlyAnInheritedRuleReachesSubfolders()
    {
        var parent = admin.AddFolder(null, "parent");
        var child = admin.AddFolder(parent, "child");

        // A rule without Inherit opens only the folder it sits on.
        admin.Call("PermissionsSave", new { FkNode = parent, FkAuthentication = CmsAuthorizationRoles.Edit, Access = "Read", Inherit = false });
        Assert.True(EditorLists(parent));
        Assert.False(EditorLists(child));

        // A second save, with no Id and with Inherit true, makes the rule reach the child too.
        admin.Call("PermissionsSave", new { FkNode = parent, FkAuthentication = CmsAuthorizationRoles.Edit, Access = "Read", Inherit = true });
        Assert.True(EditorLists(child));

        // A folder under a deleted one is gone too, even with a rule of its own.
        var grandchild = admin.AddFolder(child, "grandchild");
        admin.Call("PermissionsSave", new { FkNode = grandchild, FkAuthentication = CmsAuthorizationRoles.Edit, Access = "Read", Inherit = true });
        Assert.True((bool)admin.Call("DeleteDirectory", new { FkNode = parent })["Succes"]);
        Assert.False(EditorLists(grandchild));
    }

    [Fact]
    public void ARestrictedFileIsDeletedOnlyByItsOwnerGroup()
    {
        var folder = admin.AddFolder(null, "owned");
        admin.Call("AddFile", new { FkNode = folder, File = admin.Upload("o.txt", Encoding.UTF8.GetBytes("o")) });
        var file = (uint)admin.Call("GetDirectory", new { FkNode = folder })["Data"]["Content"].Single()["FkNode"];
        // Before any rule exists the editor can't reach the folder, so it can't restrict the file.
        Assert.False((bool)editor.Call("OwnershipSave", new { Id = file, OwnershipRole = "Restricted", FkOwnerGroup = CmsAuthorizationRoles.Edit })["Succes"]);
        // Write for PortalAccess lets the editor reach the file, so the refused delete below rests
        // on the ownership alone.
        admin.Call("PermissionsSave", new { FkNode = folder, FkAuthentication = CmsAuthorizationRoles.PortalAccess, Access = "Write", Inherit = true });

        var ownership = admin.Call("OwnershipDetails", new { Id = file });
        // The ownership form offers the Administrator authorization as an owner group.
        Assert.Contains(ownership["FormData"]["authorizations"], a => (uint)a["Id"] == CmsAuthorizationRoles.Administrator);
        Assert.True((bool)admin.Call("OwnershipSave", new { Id = file, OwnershipRole = "Restricted", FkOwnerGroup = CmsAuthorizationRoles.Administrator })["Succes"]);
        Assert.Equal("Restricted", (string)admin.Call("OwnershipDetails", new { Id = file })["Data"]["OwnershipRole"]);

        // Restricted to Administrator, the file refuses the editor's delete despite the editor's
        // Write on its folder, while the admin's delete succeeds.
        Assert.False((bool)editor.Call("DeleteFile", new { FkNode = file })["Succes"]);
        Assert.True((bool)admin.Call("DeleteFile", new { FkNode = file })["Succes"]);
    }

    [Fact]
    public void ViewSettingsAreSavedReadBackAndRendered()
    {
        // The setting round-trips through SettingsGet and appears as JSON in the manager page.
        Assert.True((bool)admin.Call("SettingsSave", new { ActionOnClickFile = "Details" })["Succes"]);
        Assert.Equal("Details", (string)admin.Call("SettingsGet")["Data"]["ActionOnClickFile"]);
        Assert.Contains("\"ActionOnClickFile\":\"Details\"", admin.GetStringAsync("/FileStorage/FileStorage").Result);

        // An unknown action is not kept: the setting reads back as null afterwards.
        admin.Call("SettingsSave", new { ActionOnClickFile = "NoSuchAction" });
        Assert.Null((string)admin.Call("SettingsGet")["Data"]["ActionOnClickFile"]);
    }
}
