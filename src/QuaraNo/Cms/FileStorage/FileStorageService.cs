/*
 * Declares the contract for the CMS file storage service, which also takes part in cache control.
 * It covers listing and resolving directories by node id or by path segments, and adding,
 * overwriting, renaming, deleting and purging files. It also covers reading revisions and details,
 * managing permission entries, and mapping entities to models and filesystem locations. Most
 * operations take an EntityHelper and the CmsRequestContext of the caller.
 */
using System.Collections.Generic;
using System.IO;
using QuaraNo.Cms.Activities;
using QuaraNo.Cms.FileStorage.Common.Nodes;
using QuaraNo.Cms.FileStorage.Entities;
using QuaraNo.Common.Caching;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.FileStorage
{
    public interface FileStorageService : ICacheControl
    {
        void ResetCache();

        string StorageRoot { get; }
        string StoragePath { get; }
        int CacheCounter { get; }

        FileStorageNodeContainer DirectoryNodes { get; }

        /// <summary>
        /// Directories can be addressed in three ways: by no argument, by a nullable node id, or by
        /// a list of path segments.
        /// </summary>
        List<FileStorageEntity> List(EntityHelper entityHelper, CmsRequestContext requestContext);
        List<FileStorageEntity> List(EntityHelper entityHelper, CmsRequestContext requestContext, uint? Id);
        /// <summary>
        /// Path segments are given without separators, as FileStorageServiceExtension.GetFile
        /// produces them by splitting on '/'.
        /// </summary>
        List<FileStorageEntity> List(EntityHelper entityHelper, CmsRequestContext requestContext, List<string> path);
        /// <summary>
        /// Takes an already resolved directory entity and a single file name. The extension method
        /// relies on this after it has resolved the parent directory from a path.
        /// </summary>
        FileStorageEntity GetFile(EntityHelper entityHelper, CmsRequestContext requestContext, FileStorageEntity directory, string filename);
        FileStorageEntity GetDirectoryEntity(EntityHelper entityHelper, CmsRequestContext requestContext, uint? Id);
        FileStorageEntity GetDirectoryEntity(EntityHelper entityHelper, CmsRequestContext requestContext, List<string> path);
        FileStorageEntity CreateDirectory(EntityHelper entityHelper, CmsRequestContext requestContext, List<string> path);
        FileStorageEntity CreateDirectory(EntityHelper entityHelper, CmsRequestContext context, uint? FkNode, string name);
        FileStorageEntity GetFileEntity(EntityHelper entityHelper, CmsRequestContext requestContext, uint? Id);
        /// <summary>
        /// Unlike most members, the node id comes before the request context here.
        /// </summary>
        bool DeleteEntity(EntityHelper entityHelper, uint fkNode, CmsRequestContext requestContext);

        /// <summary>
        /// The content comes either from a temporary upload activity or, in the last overload, from
        /// a FileInfo with an explicit file name. The target directory is given as an entity, as a
        /// node id, or not at all.
        /// </summary>
        FileStorageEntity AddFile(EntityHelper entityHelper, CmsRequestContext requestContext, TempFileInfoActivity tempFile);
        FileStorageEntity AddFile(EntityHelper entityHelper, CmsRequestContext requestContext, TempFileInfoActivity tempFile, uint FkDirectoryNode);
        FileStorageEntity AddFile(EntityHelper entityHelper, CmsRequestContext requestContext, FileStorageEntity directory, TempFileInfoActivity tempFile);
        FileStorageEntity AddFile(EntityHelper entityHelper, CmsRequestContext requestContext, FileStorageEntity directory, FileInfo file, string filename);
        /// <summary>
        /// Replaces the content of an existing file entity, with the same two kinds of source as
        /// AddFile.
        /// </summary>
        FileStorageEntity OverwriteFile(EntityHelper entityHelper, CmsRequestContext requestContext, FileStorageEntity fileEntity, TempFileInfoActivity tempFile);
        FileStorageEntity OverwriteFile(EntityHelper entityHelper, CmsRequestContext requestContext, FileStorageEntity fileEntity, FileInfo file);
        IFileStorageDirectoryInfoModel GetDirectoryContent(CmsRequestContext requestContext, uint? FkNode);
        IFileStorageDirectoryInfoModel GetDirectoryContent(CmsRequestContext requestContext, EntityHelper entityHelper, uint? fkNode);
        FileStorageEntity RenameNode(EntityHelper entityHelper, CmsRequestContext requestContext, FileStorageEntity fileEntity, string name);
        List<SimpleFileStorageNodeModel> GetFileRevisions(EntityHelper entityHelper, CmsRequestContext context, uint FkNode);
        SimpleFileStorageNodeModel GetFileDetailModel(EntityHelper entityHelper, CmsRequestContext context, uint FkNode);
        /// <summary>
        /// Purge accepts either path segments or a nullable node id, while DeleteEntity takes a
        /// non-nullable node id.
        /// </summary>
        bool Purge(EntityHelper entityHelper, CmsRequestContext requestContext, List<string> path);
        bool Purge(EntityHelper entityHelper, CmsRequestContext requestContext, uint? fkNode);

        List<SimpleFileStoragePermissionsViewModel> PermissionsOverview(CmsRequestContext requestContext, PermissionsAutoloadModel pager);
        SimpleFileStoragePermissionsViewModel PermissionsDetails(CmsRequestContext requestContext, SimpleFileStoragePermissionsModel model);
        SimpleFileStoragePermissionsViewModel PermissionsDetails(EntityHelper entityHelper, CmsRequestContext requestContext, SimpleFileStoragePermissionsModel model);
        SimpleFileStoragePermissionsViewModel PermissionsSave(CmsRequestContext requestContext, SimpleFileStoragePermissionsViewModel model);
        bool PermissionsDelete(CmsRequestContext requestContext, SimpleFileStoragePermissionsViewModel model);
        /// <summary>
        /// Returns a non-nullable access level, whereas FileStorageRelation.Access returns null
        /// when no entry on the chain matches.
        /// </summary>
        FileStorageAccess ValidateAccess(CmsRequestContext requestContext, uint? fkNode);

        FileStorageFileModel AsFileStorageModel(FileStorageEntity fileEntity);
        /// <summary>
        /// Maps an entity or a node model to a FileInfo or DirectoryInfo on disk, and to the file
        /// model.
        /// </summary>
        FileInfo GetProposedFileInfo(FileStorageEntity entity);
        FileInfo GetProposedFileInfo(SimpleFileStorageNodeModel fileNode);
        DirectoryInfo GetProposedDirectoryInfo(FileStorageEntity entity);
    }
}
