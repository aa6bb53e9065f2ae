using QuaraNo.Cms.FileStorage.Entities;

namespace QuaraNo.Cms.FileStorage;

/// <summary>
/// Access denied exceptions
/// </summary>
public class AccessDeniedException : Exception
{
    /// <summary>
    /// Default init
    /// </summary>
    public AccessDeniedException()
    {
    }

    /// <summary>
    /// Init with fkNode reference
    /// </summary>
    /// <param name="FkNode"></param>
    public AccessDeniedException(uint? FkNode) : base($"Access denied on node {FkNode}")
    {
    }

    /// <summary>
    /// Init with the node entity
    /// </summary>
    /// <param name="entity"></param>
    public AccessDeniedException(FileStorageEntity? entity) : this(entity?.Id)
    {
    }
}
