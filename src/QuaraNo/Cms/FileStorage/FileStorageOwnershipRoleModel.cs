/*
 * Carries a file storage node's id with its ownership role and owner group, each bound to a file
 * storage field; the ownership view model inherits it unchanged.
 */
using QuaraNo.Cms.FileStorage.Entities;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.FileStorage;

/// <summary>
///  File storage node ownership role model
/// </summary>
public class FileStorageOwnershipRoleModel
{
    [EntityProjector(true)][FileStorageField(FileStorageIndex.Id)] public uint? Id { get; set; }

    [FileStorageField(FileStorageIndex.OwnershipRole)]
    public FileStorageNodeOwnershipRole? OwnershipRole { get; set; }

    [FileStorageField(FileStorageIndex.FkOwnerGroup)]
    public uint? FkOwnerGroup { get; set; }
}
