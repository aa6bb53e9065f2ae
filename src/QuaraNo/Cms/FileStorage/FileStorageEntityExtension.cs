using QuaraNo.Cms.FileStorage.Entities;

namespace QuaraNo.Cms.FileStorage;

/// <summary>
/// Extension class for fetching the os-filepath and objects
/// </summary>
public static class FileStorageEntityExtension
{
    /// <summary>
    /// Custom extension method on a file entity for fetching the FileStorageFileModel
    /// </summary>
    /// <param name="fileEntity"></param>
    /// <param name="service"></param>
    /// <returns></returns>
    public static FileStorageFileModel AsFileStorageModel(this FileStorageEntity fileEntity, FileStorageService service)
    {
        // All mapping lives in the service; these extensions only let callers chain from the
        // entity.
        return service.AsFileStorageModel(fileEntity);
    }

    /// <summary>
    /// Custom extension method on a entity for fetching the assuming os filepath
    /// </summary>
    /// <param name="entity"></param>
    /// <param name="service"></param>
    /// <returns></returns>
    public static FileInfo GetProposedFileInfo(this FileStorageEntity entity, FileStorageService service)
    {
        // This path is where the file is expected on disk; the file need not exist yet.
        return service.GetProposedFileInfo(entity);
    }

    /// <summary>
    /// Custom extension method on a entity for fetching the assuming os filepath
    /// </summary>
    /// <param name="node"></param>
    /// <param name="service"></param>
    /// <returns></returns>
    public static FileInfo GetProposedFileInfo<T>(this T node, FileStorageService service)
        where T : SimpleFileStorageNodeModel, new()
    {
        // The new() constraint only limits which node models may call this; the path still comes
        // from the service.
        return service.GetProposedFileInfo(node);
    }

    /// <summary>
    /// Custome extension method on a entity for fetching the assuming file
    /// </summary>
    /// <param name="entity"></param>
    /// <param name="service"></param>
    /// <returns></returns>
    public static DirectoryInfo GetProposedDirectoryInfo(this FileStorageEntity entity, FileStorageService service)
    {
        // This is the directory the entity's file is expected in, whether or not it has been
        // created.
        return service.GetProposedDirectoryInfo(entity);
    }
}
