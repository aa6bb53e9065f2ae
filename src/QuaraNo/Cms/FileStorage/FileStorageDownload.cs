using Microsoft.AspNetCore.Mvc;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Download;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.FileStorage.Entities;

namespace QuaraNo.Cms.FileStorage;

/// <summary>
/// Filed based On disk download content
/// </summary>
public class FileStorageDownload : DownloadRequestBase
{
    protected FileStorageEntity _file;
    protected FileStorageDownloadActivity _activity;
    protected readonly FileStorageService _fileStorageService;

    /// <summary>
    /// Init
    /// </summary>
    /// <param name="file"></param>
    /// <param name="activity"></param>
    public FileStorageDownload(CmsRequestContext requestContext, ISessionContainer session, FileStorageEntity file, FileStorageDownloadActivity activity, FileStorageService fileStorageService) : base(session)
    {
        // The activity supplies the download filename, so it should be filled in before
        // GetDownload runs.
        _file = file;
        _activity = activity;
        _fileStorageService = fileStorageService;

        // Locate mimetype
        Mimetype = requestContext.GetService<EntityCollectionCache<MimetypeEntity>>()
            .Collection.FirstOrDefault(m => m.Id == file.FkMimetype)?.Mimetype;
    }

    /// <inheritdoc />
    public override string Filename => _activity.Filename;

    /// <summary>
    /// Specify a mimetype override
    /// </summary>
    public virtual string Mimetype { get; set; }

    /// <summary>
    /// Download as inline (Browser will display file instead of downloading)
    /// </summary>
    public virtual bool Inline { get; set; }

    /// <summary>
    /// Return either a DownloadActionResult of Microsoft.AspNetCore.Mvc.IActionResult,
    /// or null with a 404 statuscode when the download failed
    /// </summary>
    /// <param name="requestContext"></param>
    /// <returns>IActionResult</returns>
    public override IActionResult GetDownload(CmsOnlineRequestContext requestContext)
    {
        // Locate the local file
        FileInfo fileInfo = _file.GetProposedFileInfo(_fileStorageService);

        // Set stuff
        ETag = _file.SuggestedETag(_fileStorageService);

        // Locate activity 
        _activity.Filepath = fileInfo?.FullName;

        // Every outcome goes through the finally block, so the activity is saved even when the
        // download fails.
        try
        {
            // Throw if not exists
            if (!fileInfo.Exists) throw new FileNotFoundException();

            // Return download
            IActionResult result = base.GetDownload(requestContext, _activity.Filepath, Filename, Mimetype, Inline)
                ?? throw new Exception("Failed to get the download IActionResult");

            // Update activity
            _activity.Progress = 100;
            // On success the activity is saved here and again in the finally block, so Save runs
            // twice for one download.
            _activity.Save(requestContext);

            // Log
            requestContext.Logging().Log(requestContext, "FileStorageDownload", $"{Filename} ({_file.Id}) is being downloaden");

            // Return download
            return result;
        }
        catch (FileNotFoundException)
        {
            // A progress of -1 marks a failed download, apart from the 0 to 100 range used for
            // progress.
            _activity.Progress = -1;
            _activity.Error = "File not found";

            // A missing file answers 404 with a null result, as the method summary describes.
            requestContext.Response.StatusCode = StatusCodes.Status404NotFound;

            // result
            return null;
        }
        catch (Exception ex)
        {
            // Any other failure keeps its exception message as the activity error.
            _activity.Progress = -1;
            _activity.Error = ex.Message;

            // This also answers 404, so a caller cannot tell a missing file from any other failure
            // by status code alone.
            requestContext.Response.StatusCode = StatusCodes.Status404NotFound;

            // result
            return null;
        }
        finally
        {
            // Update activity/report
            _activity.Save(requestContext);
        }
    }
}
