/*
 * Extends the temporary upload model with the stored file's id, title, revision and mimetype, each
 * bound by its attribute to a file storage field.
 */
using System.ComponentModel.DataAnnotations;
using QuaraNo.Cms.FileStorage.Entities;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.FileStorage;

/// <summary>
/// File storage file model
/// </summary>
public class FileStorageFileModel : TemporaryUploadedFileModel
{
    [EntityProjector(true)][FileStorageField(FileStorageIndex.Id)] public virtual uint? Id { get; set; }

    /// <summary>
    /// Bound to the stored Name field; validation rejects titles longer than 100 characters.
    /// </summary>
    [FileStorageField(FileStorageIndex.Name)][MaxLength(100)] public virtual string Title { get; set; }

    [FileStorageField(FileStorageIndex.Revision)] public virtual uint? Revision { get; set; }
    [FileStorageField(FileStorageIndex.FkMimetype)] public virtual uint? FkMimetype { get; set; }

    public virtual string Url { get; set; }
}
