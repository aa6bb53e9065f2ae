/*
 * Activity record for one file download, which the download request updates and saves as it
 * succeeds or fails.
 */
using QuaraNo.Cms.Activities;

namespace QuaraNo.Cms.FileStorage;

/// <summary>
/// Activity model for monitoring downloads
/// </summary>
[ActivityLabel("FileStorageDownload")]
public class FileStorageDownloadActivity : ActivityBase<FileStorageDownloadActivity>
{
    public uint? FileId { get; set; }

    public string Filename { get; set; }

    public uint? Revision { get; set; }

    public uint? FkRequestLog { get; set; }

    public bool? FromCache { get; set; }

    /// <summary>
    /// Filled with the full disk path resolved just before the download is served.
    /// </summary>
    public string Filepath { get; set;  }
}
