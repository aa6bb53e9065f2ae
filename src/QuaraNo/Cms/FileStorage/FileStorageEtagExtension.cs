using QuaraNo.Cms.FileStorage.Entities;

namespace QuaraNo.Cms.FileStorage;

/// <summary>
/// Extension class for fetching the os-filepath and objects
/// </summary>
public static class FileStorageEtagExtension
{
    /// <summary>
    /// Custom extension method on a entity for fetching the assuming os filepath
    /// </summary>
    /// <param name="entity"></param>
    /// <param name="service"></param>
    /// <returns></returns>
    public static string SuggestedETag(this FileStorageEntity entity, FileStorageService service)
    {
        // Get info
        FileInfo fileInfo = entity.GetProposedFileInfo(service);

        // Return ETag
        return $"{fileInfo.LastWriteTime.ToString("yyyyMMddHHmmss")}{entity.Revision.GetValueOrDefault():X4}";
    }
}
