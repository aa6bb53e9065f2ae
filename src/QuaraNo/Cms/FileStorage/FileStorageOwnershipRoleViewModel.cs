namespace QuaraNo.Cms.FileStorage;

/// <summary>
/// Filestorage ownership role view model
/// </summary>
public class FileStorageOwnershipRoleViewModel : FileStorageOwnershipRoleModel
{
}
