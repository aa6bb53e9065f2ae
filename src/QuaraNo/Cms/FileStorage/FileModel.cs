namespace QuaraNo.Cms.FileStorage;

/// <summary>
/// Filemodel
/// </summary>
public class FileModel
{
    /// <summary>
    /// Null means the file is not attached to any node.
    /// </summary>
    public uint? FkNode { get; set; }
}
