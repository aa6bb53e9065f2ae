/*
 * Serves the portal's file storage screens and their JSON endpoints: browsing directories,
 * uploading, adding, renaming, revising, deleting and downloading files, plus storage settings,
 * per-node permissions and ownership. Most actions open a short-lived EntityHelper, delegate the
 * real work to the injected FileStorageService with the current RequestContext, and wrap the
 * outcome in a response object whose Succes flag the client reads. Uploading is two-step:
 * UploadTempFile stores files temporarily, and AddFile or UpdateFile later turns a temporary file
 * key into a stored node. Downloading is also two-step: DownloadFile registers a download object
 * under a key and returns a redirect URL, and Download later looks that key up and streams the
 * file. Settings live in a key-value store under one fixed key shared by SettingsGet and
 * SettingsSave.
 */
using Microsoft.AspNetCore.Mvc;
using System.Text;
using QuaraNo.Cms.Activities;
using QuaraNo.Cms.Authentication;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Controllers;
using QuaraNo.Cms.Download;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.FileStorage.Common;
using QuaraNo.Cms.FileStorage.Entities;
using QuaraNo.Cms.FileStorage.Extensions;
using QuaraNo.Cms.Portal;
using QuaraNo.Cms.Portal.Controllers;
using QuaraNo.Cms.Session;
using QuaraNo.Common.Extensions;
using QuaraNo.Common.Imaging;
using QuaraNo.Orm;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.FileStorage.Controllers
{
    /// <summary>
    /// The class-level requirement also sets HttpsRequired, and most actions below add their own,
    /// narrower AuthorizationRequired role lists on top of it.
    /// </summary>
    [AuthorizationRequired(CmsAuthorizationRoles.FrontendAccess, CmsAuthorizationRoles.Edit, CmsAuthorizationRoles.Administrator, HttpsRequired = true)]
    public class FileStorageController : PortalControllerBase
    {
        /// <summary>
        /// Shared by both PortalNode attributes so the browser and the hidden Settings page are
        /// grouped under the same portal tab group.
        /// </summary>
        public const string Tabgroup = "filestorage";

        /// <summary>
        /// Holds pending downloads between DownloadFile, which adds them, and Download, which looks
        /// them up by key.
        /// </summary>
        public readonly IDownloadRequestHelper DownloadRequestHelper;
        public readonly FileStorageService FileStorageService;
        public readonly CmsKeyValueStoreHelper KeyValueStoreHelper;
        public readonly ILogger Logger;
        public readonly CmsSettingsHelper SettingsHelper;

        /// <summary>
        /// The one key-value store key that SettingsGet reads from and SettingsSave writes to, so
        /// both must keep using the same constant.
        /// </summary>
        public const string SettingsStorageKey = "FileStorage/Settings";

        public FileStorageController(CmsRequestContext requestContext, FileStorageService fileStorageService, IDownloadRequestHelper downloadRequestHelper, CmsKeyValueStoreHelper keyValueStoreHelper, CmsSettingsHelper settingsHelper, ILogger<FileStorageController> logger) : base(requestContext)
        {
            this.FileStorageService = fileStorageService;
            this.DownloadRequestHelper = downloadRequestHelper;
            this.KeyValueStoreHelper = keyValueStoreHelper;
            this.SettingsHelper = settingsHelper;
            this.Logger = logger;

            // Only FileStorageService is checked here; nearly every action calls it, so a missing
            // service fails when the controller is built rather than partway through a request.
            if (this.FileStorageService == null)
            {
                throw new System.Exception("FileStorageService not set");
            }
        }

        [AuthorizationRequired(CmsAuthorizationRoles.Edit, CmsAuthorizationRoles.Administrator, CmsAuthorizationRoles.PortalAccess)]
        [PortalNode(Name = "Filestorage", Icon = FancyButtonIcon.Upload, Order = 1, Tabgroup = Tabgroup)]
        [Route("[controller]/[action]")]
        [Route("[controller]/[action]/{**path}")]
        public IActionResult FileStorage(string? path)
        {
            using (EntityHelper helper = EntityHelper.Create())
            {
                // With no path the view is rendered without setting ViewBag.fkNode at all; with a
                // path that resolves to nothing, fkNode is set to null.
                if (!string.IsNullOrEmpty(path))
                {
                    // The wildcard route path is split on "/" into segments, e.g. "docs/reports"
                    // becomes ["docs", "reports"], which the service resolves to a directory
                    // entity.
                    FileStorageEntity? directory = this.FileStorageService.GetDirectoryEntity(helper, this.RequestContext, path.Split("/").ToList());
                    this.ViewBag.fkNode = directory?.Id;
                }

                return this.View($"~/FileStorage/Views/FileStorage/FileStorage.cshtml");
            }
        }

        /// <summary>
        /// Upload multiple files into temporary directory
        /// </summary>
        /// <param name="FileUpload"></param>
        /// <returns></returns>
        [HttpPost]
        [AuthorizationRequired(CmsAuthorizationRoles.Edit, CmsAuthorizationRoles.Administrator, CmsAuthorizationRoles.PortalAccess)]
        [CmsDisableRequestSizeLimit]
        public IActionResult UploadTempFile([FromForm] List<IFormFile> FileUpload)
        {
            // An empty upload list returns a default response immediately, without opening an
            // EntityHelper or calling GetUploadResult.
            if(FileUpload.IsEmpty())
            {
                return this.Json(this.CreateResponse());
            }

            using(var helper = EntityHelper.Create())
            {
                // Files are stored as temporary uploads only; they become part of the storage tree
                // later, when AddFile or UpdateFile receives their temp file key.
                var response = this.GetUploadResult(helper, FileUpload, this.SettingsHelper.MaxRequestSize, 250, default(ThumbnailScaling), null, false, this.Url);
                return this.Json(response);
            }
        }

        /// <summary>
        /// Add a file to the current directory
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [AjaxRequest]
        [SessionUpdate, SessionRequestValidator]
        [AuthorizationRequired(CmsAuthorizationRoles.Edit, CmsAuthorizationRoles.Administrator, CmsAuthorizationRoles.PortalAccess)]
        public IActionResult AddFile([FromBody] NewFileModel model)
        {
            // The response carries the target directory rather than the file, so the client can
            // navigate back to where the file was added.
            var result = this.CreateResponse<NewDirectoryModel>();

            if (!this.ModelState.IsValid)
            {
                result.SetError(this.ModelState);
            }
            else
            {
                using (var helper = EntityHelper.Create())
                {
                    // Everything below runs in one transaction that is committed only at the end,
                    // so any exception thrown in between leaves the work uncommitted.
                    helper.Transaction();

                    // Resolves the temporary upload that UploadTempFile produced; a missing record
                    // or a temp file that is no longer on disk aborts the request.
                    var file = model.File.GetActivity(this.RequestContext);
                    if (file == null || !file.TemporaryFile.Exists)
                    {
                        throw new System.Exception("File is missing");
                    }

                    // A request without FkNode passes a null directory to AddFile, and the
                    // response then names the directory "/" with a null FkNode.
                    FileStorageEntity? dir = model.FkNode != null ? this.FileStorageService.GetDirectoryEntity(helper, this.RequestContext, model.FkNode) : null;
                    var stored = this.FileStorageService.AddFile(helper, this.RequestContext, dir, file);

                    if (stored == null)
                    {
                        throw new System.Exception("Failed to save the file");
                    }

                    result.Data = new NewDirectoryModel
                    {
                        FkNode = dir?.Id,
                        Name = dir?.Name ?? "/"
                    };

                    result.Succes = true;
                    helper.Commit();
                }
            }
            return this.Json(result);
        }

        /// <summary>
        /// Get details of directory
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [AjaxRequest]
        [SessionRequestValidator, SessionUpdate]
        [AuthorizationRequired(CmsAuthorizationRoles.Edit, CmsAuthorizationRoles.Administrator, CmsAuthorizationRoles.PortalAccess)]
        public IActionResult GetDirectory([FromBody] NewDirectoryModel model)
        {
            if (model == null)
            {
                throw new InvalidRequestException();
            }

            var result = this.CreateResponse<IFileStorageDirectoryInfoModel>();

            using (var helper = EntityHelper.Create())
            {
                // An explicit FkNode always wins; FkFile is only consulted when FkNode is missing.
                uint? selectedNode = model.FkNode;

                // Populate selected FkNode
                if (!selectedNode.HasValue)
                {
                    if (model.FkFile.HasValue)
                    {
                        // The selected node comes from the file's PkId, which this code treats as
                        // the id of the directory holding the file. This lets the listing open on
                        // the directory that contains a given file.
                        var file = this.FileStorageService.GetFileEntity(helper, this.RequestContext, model.FkFile.Value);
                        if (file != null && file.Exists())
                        {
                            selectedNode = file.PkId;
                        }
                    }
                }

                // selectedNode can still be null here, when neither FkNode nor a resolvable FkFile
                // was sent, and it is passed through to the service as null.
                result.Data = this.FileStorageService.GetDirectoryContent(this.RequestContext, helper, selectedNode);
                result.Succes = result.Data != null;

                // Path is the breadcrumb from DirectoryNodes.GetPath as FkNode/Name pairs; it is
                // null when no node was selected, and the whole FormData is null when the listing
                // failed.
                result.FormData = result.Succes ? new
                {
                    Path = selectedNode.HasValue ? this.FileStorageService.DirectoryNodes.GetPath(selectedNode.Value)?.Select(n => new { n.FkNode, n.Name }) : null,
                } : null;

                return this.Json(result);
            }
        }

        /// <summary>
        /// Delete a directory
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [AjaxRequest]
        [SessionRequestValidator, SessionUpdate]
        [AuthorizationRequired(CmsAuthorizationRoles.Edit, CmsAuthorizationRoles.Administrator, CmsAuthorizationRoles.PortalAccess)]
        public IActionResult DeleteDirectory([FromBody] NewDirectoryModel model)
        {
            if (model == null || !model.FkNode.HasValue)
            {
                throw new InvalidRequestException();
            }

            var result = this.CreateResponse<NewDirectoryModel>();

            using (var helper = EntityHelper.Create())
            {
                // The node is loaded before deletion so its PkId is still available afterwards to
                // work out which directory to report back.
                var node = this.FileStorageService.GetDirectoryEntity(helper, this.RequestContext, model.FkNode);
                if (!node.Exists())
                {
                    throw new System.Exception("Directory does not exist");
                }

                result.Succes = this.FileStorageService.DeleteEntity(helper, model.FkNode.Value, this.RequestContext);
                if (result.Succes)
                {
                    // The reply describes the deleted directory's parent (looked up via PkId), or
                    // "/" with a null FkNode when there is none, so the client can move there.
                    var parent = node?.PkId != null ? this.FileStorageService.GetDirectoryEntity(helper, this.RequestContext, node.PkId.Value) : null;
                    result.Data = new NewDirectoryModel
                    {
                        FkNode = parent != null ? parent.Id : null,
                        Name = parent != null ? parent.Name : "/"
                    };
                }
            }

            return this.Json(result);
        }

        /// <summary>
        /// Delete a file
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [AjaxRequest]
        [SessionRequestValidator, SessionUpdate]
        [AuthorizationRequired(CmsAuthorizationRoles.Edit, CmsAuthorizationRoles.Administrator, CmsAuthorizationRoles.PortalAccess)]
        public IActionResult DeleteFile([FromBody] FileModel model)
        {
            if (model == null || !model.FkNode.HasValue)
            {
                throw new InvalidRequestException();
            }

            using (var helper = EntityHelper.Create())
            {
                var response = this.CreateResponse<FileStorageDirectoryInfoModel<SimpleFileStorageNodeModel>>();
                
                // Only Succes is set; the typed Data of the response is left unset, so the client
                // has to refresh the listing itself.
                response.Succes = this.FileStorageService.DeleteEntity(helper, model.FkNode.Value, this.RequestContext);

                return this.Json(response);
            }
        }
        
        /// <summary>
        /// Rename a File
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [AjaxRequest]
        [SessionRequestValidator, SessionUpdate]
        [AuthorizationRequired(CmsAuthorizationRoles.Edit, CmsAuthorizationRoles.Administrator, CmsAuthorizationRoles.PortalAccess)]
        public IActionResult RenameFile([FromBody] RenameFileModel model)
        {
            if (model == null || !model.FkNode.HasValue || string.IsNullOrEmpty(model.Name))
            {
                throw new InvalidRequestException();
            }

            var result = this.CreateResponse<SimpleFileStorageNodeModel>();

            using (var helper = EntityHelper.Create())
            {
                // Rename runs in a transaction that is committed only when RenameNode returns an
                // existing entity; on any other outcome nothing is committed before the helper is
                // disposed.
                helper.Transaction();

                var fileEntity = this.FileStorageService.GetFileEntity(helper, this.RequestContext, model.FkNode);
                if (!fileEntity.Exists())
                {
                    throw new System.Exception("Invalid node");
                }

                var file = this.FileStorageService.RenameNode(helper, this.RequestContext, fileEntity, model.Name);
                if (file != null && file.Exists())
                {
                    helper.Commit();
                    // The detail model is built after Commit, from the id of the entity returned
                    // by RenameNode, so it reflects the saved name.
                    result.Data = this.FileStorageService.GetFileDetailModel(helper, this.RequestContext, file.Id);
                    result.Succes = true;
                }
            }
            return this.Json(result);
        }
        
        /// <summary>
        /// Purge a directory
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [AjaxRequest]
        [SessionRequestValidator, SessionUpdate]
        [AuthorizationRequired(CmsAuthorizationRoles.Edit, CmsAuthorizationRoles.Administrator, CmsAuthorizationRoles.PortalAccess)]
        public IActionResult PurgeDirectory([FromBody] FileModel model)
        {
            var result = this.CreateResponse();

            using (var helper = EntityHelper.Create())
            {
                // Commit runs whatever Purge returns; a false result is reported through Succes
                // but does not prevent the commit.
                helper.Transaction();
                result.Succes = this.FileStorageService.Purge(helper, this.RequestContext, model.FkNode);
                helper.Commit();
            }

            return this.Json(result);
        }

        /// <summary>
        /// Download a file
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        [AjaxRequest]
        [AuthorizationRequired(CmsAuthorizationRoles.Edit, CmsAuthorizationRoles.Administrator, CmsAuthorizationRoles.PortalAccess)]
        public IActionResult DownloadFile([FromBody] FileModel node)
        {
            // Starts as a failure and is only flipped to success once the download has been
            // registered and a redirect URL built.
            var result = new VerboseResponseResult
            {
                Succes = false
            };

            using (var helper = EntityHelper.Create())
            {
                helper.Transaction();
                var entity = this.FileStorageService.GetFileEntity(helper, this.RequestContext, node.FkNode);

                if (!entity.Exists())
                {
                    throw new System.Exception("Invalid file");
                }

                // Both the entity row and the physical file it points to must exist; a row whose
                // file is gone on disk throws instead of producing a dead download link.
                var file = entity.GetProposedFileInfo(this.FileStorageService);
                if (file == null || !file.Exists)
                {
                    throw new System.Exception("File does not exist");
                }

                // The activity records both FileId and FkRefProp as the entity id, together with
                // name and revision, so the log shows which revision was handed out.
                var activity = new FileStorageDownloadActivity()
                {
                    FileId = entity.Id,
                    FkRefProp = entity.Id,
                    Filename = entity.Name,
                    Revision = entity.Revision
                };

                var download = new FileStorageDownload(this.RequestContext, this.RequestContext.Session, entity, activity, this.FileStorageService) ?? throw new System.Exception("Can't create download object");
                // Registering the download puts it under download.Key; the Download action can
                // only serve it while this helper still holds that key.
                this.DownloadRequestHelper.Add(download);

                // The client gets a redirect to the GET Download route with the key and filename
                // in the URL, instead of the file bytes in this JSON reply.
                result.Redirect = this.Url.Action<FileStorageController>(c => c.Download(null, null), new { key = download.Key, filename = download.Filename });
                result.Succes = true;

                // The activity is saved in the same transaction and committed last, so an
                // exception earlier in the method records no download activity.
                activity.Save(helper, this.RequestContext);
                helper.Commit();
            }

            return this.Json(result);
        }

        /// <summary>
        /// Download a file
        /// </summary>
        /// <param name="key"></param>
        /// <param name="filename"></param>
        /// <returns></returns>
        [HttpGet("[controller]/[action]/{key}/{filename}")]
        public IActionResult Download(string key, string filename)
        {
            this.Logger.LogInformation($"Attempt to download {key} '{filename}'");

            StringBuilder sb = new StringBuilder();
            // The builder collects a trace of this request and is handed to DownloadHandler
            // together with the looked-up download.
            sb.Append($"Downloading {key} ({filename}) at {DateTime.Now}").AppendLine();

            // Peek looks the key up for this request context; the filename segment is only logged
            // and traced here, not used for the lookup.
            var download = this.DownloadRequestHelper.Peek(this.RequestContext, key);
            return this.DownloadHandler(download, sb);
        }

        /// <summary>
        /// Retrieve details about a node
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [AjaxRequest]
        [SessionRequestValidator, SessionUpdate]
        [AuthorizationRequired(CmsAuthorizationRoles.Edit, CmsAuthorizationRoles.Administrator, CmsAuthorizationRoles.PortalAccess)]
        public IActionResult FileDetails([FromBody] NewFileModel model)
        {
            if (model == null || !model.FkNode.HasValue)
            {
                throw new InvalidRequestException();
            }

            var result = this.CreateResponse<SimpleFileStorageNodeModel>();

            using (var helper = EntityHelper.Create())
            {
                result.Data = this.FileStorageService.GetFileDetailModel(helper, this.RequestContext, model.FkNode.Value);
                result.Succes = result.Data != null;
            }

            return this.Json(result);
        }

        /// <summary>
        /// Get revisions of a file
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [AjaxRequest]
        [SessionRequestValidator, SessionUpdate]
        [AuthorizationRequired(CmsAuthorizationRoles.Edit, CmsAuthorizationRoles.Administrator, CmsAuthorizationRoles.PortalAccess)]
        public IActionResult FileRevisions([FromBody] FileRevisionAutoloadModel model)
        {
            if (model == null || !model.FkNode.HasValue)
            {
                throw new InvalidRequestException();
            }

            using (var helper = EntityHelper.Create())
            {
                // Revisions are fetched by the file node id and returned through the shared
                // Autoload response shape used for paged lists.
                return this.Autoload(this.FileStorageService.GetFileRevisions(helper, this.RequestContext, model.FkNode.Value));
            }
        }

        /// <summary>
        /// Update a file with a new revision
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [AjaxRequest]
        [SessionRequestValidator, SessionUpdate]
        [AuthorizationRequired(CmsAuthorizationRoles.Edit, CmsAuthorizationRoles.Administrator, CmsAuthorizationRoles.PortalAccess)]
        public IActionResult UpdateFile([FromBody] NewFileModel model)
        {
            // A new revision needs both the target node and a temporary file key from a previous
            // UploadTempFile call.
            if(model == null || !model.FkNode.HasValue || model.File == null || string.IsNullOrEmpty(model.File.TempFileKey))
            {
                throw new InvalidRequestException();
            }

            var result = this.CreateResponse<SimpleFileStorageNodeModel>();

            // The temp file is resolved before any transaction is opened, so an invalid key fails
            // without touching the database.
            var file = model.File.GetActivity(this.RequestContext);
            if (file == null)
            {
                throw new System.Exception("Invalid file");
            }

            if (!model.FkNode.HasValue)
            {
                throw new System.Exception("Invalid file node");
            }

            using (var helper = EntityHelper.Create())
            {
                helper.Transaction();

                var node = this.FileStorageService.GetFileEntity(helper, this.RequestContext, model.FkNode);
                if (!node.Exists())
                {
                    throw new System.Exception("Invalid node");
                }

                // OverwriteFile adds the uploaded file to the existing node; the commit and the
                // refreshed detail model only happen when it returns an existing entity.
                var overwrite = this.FileStorageService.OverwriteFile(helper, this.RequestContext, node, file);
                if (overwrite != null && overwrite.Exists())
                {
                    helper.Commit();
                    result.Data = this.FileStorageService.GetFileDetailModel(helper, this.RequestContext, overwrite.Id);
                    result.Succes = true;
                }
            }

            return this.Json(result);
        }

        /// <summary>
        /// Add a new directory
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [AjaxRequest]
        [SessionRequestValidator, SessionUpdate]
        [AuthorizationRequired(CmsAuthorizationRoles.Edit, CmsAuthorizationRoles.Administrator, CmsAuthorizationRoles.PortalAccess)]
        public IActionResult DirectoryAdd([FromBody] NewDirectoryModel model)
        {
            var result = this.CreateResponse();

            if (!this.ModelState.IsValid)
            {
                result.SetError(this.ModelState);
            }
            else
            {
                using (var helper = EntityHelper.Create())
                {
                    // Runs without an explicit transaction; Succes reflects only whether
                    // CreateDirectory returned an existing node.
                    var node = this.FileStorageService.CreateDirectory(helper, this.RequestContext, model.FkNode, model.Name);
                    result.Succes = node.Exists();
                }
            }

            return this.Json(result);
        }

        /// <summary>
        /// Render FileStorage Cache details
        /// </summary>
        /// <returns></returns>
        [AuthorizationRequired(CmsAuthorizationRoles.PortalAccess)]
        public IActionResult FileStorageCacheDetails()
        {
            var result = this.CreateResponse();
            // Both services are resolved from the request context rather than from injected
            // fields, to report the live cache state.
            var service = this.RequestContext.GetService<FileStorageService>();
            var cache = this.RequestContext.GetService<FileStorageDirectoryNodeCache>();
            // A diagnostic snapshot: the cached directory container, the service's update counter,
            // the cache's last update time and the current server time for comparison.
            result.Data = new
            {
                CacheInstance = cache.GetDirectoryNodeContainer(),
                UpdateCounter = service.CacheCounter,
                UpdateTime = cache.UpdateTime,
                Timestamp = DateTime.Now
            };
            result.Succes = true;

            return this.Json(result);
        }

        [AuthorizationRequired(CmsAuthorizationRoles.Administrator)]
        [PortalNode(Name = "Settings", Icon = FancyButtonIcon.Upload, Order = 99, Hide = true, Tabgroup = Tabgroup)]
        public virtual IActionResult Settings()
        {
            return this.View("~/FileStorage/Views/FileStorage/Settings.cshtml");
        }

        [AuthorizationRequired(CmsAuthorizationRoles.Administrator)]
        [AjaxRequest]
        [SessionRequestValidator, SessionUpdate]
        public virtual IActionResult SettingsGet()
        {
            VerboseResponseResult<FileStorageViewSettings?> response = this.CreateResponse<FileStorageViewSettings?>();
            // The stored value is deserialized from SettingsStorageKey, and the response is typed
            // as nullable for the case where nothing usable is stored.
            response.Data = this.KeyValueStoreHelper.Deserialize<QuaraNo.Cms.FileStorage.Common.FileStorageViewSettings>(SettingsStorageKey);
            response.Succes = true;

            return this.Json(response);
        }

        [AuthorizationRequired(CmsAuthorizationRoles.Administrator)]
        [AjaxRequest]
        [SessionRequestValidator, SessionUpdate]
        public virtual IActionResult SettingsSave([FromBody] FileStorageViewSettings model)
        {
            VerboseResponseResult<FileStorageViewSettings> response = this.CreateResponse<FileStorageViewSettings>();

            if (!ModelState.IsValid)
            {
                response.SetError(ModelState);
            }
            else
            {
                // The whole settings model is serialized and replaces whatever was stored under
                // the key; there is no merge with earlier values.
                this.KeyValueStoreHelper.SetSerialized(SettingsStorageKey, model);
                response.Succes = true;
            }

            return this.Json(response);
        }

        /// <summary>
        /// Get an overview of permissions
        /// </summary>
        /// <param name="pager"></param>
        /// <returns></returns>
        [AjaxRequest]
        [SessionRequestValidator, SessionUpdate]
        [AuthorizationRequired(CmsAuthorizationRoles.Administrator, CmsAuthorizationRoles.PortalAccess)]
        public IActionResult PermissionsOverview([FromBody] PermissionsAutoloadModel pager)
        {
            // The pager model is passed both to the service for the query and to Autoload for
            // building the paged response.
            return this.Autoload(this.FileStorageService.PermissionsOverview(this.RequestContext, pager), pager);
        }

        [AjaxRequest]
        [SessionRequestValidator, SessionUpdate]
        [AuthorizationRequired(CmsAuthorizationRoles.Administrator, CmsAuthorizationRoles.PortalAccess)]
        public IActionResult PermissionsNew([FromBody] SimpleFileStoragePermissionsViewModel model)
        {
            var result = this.CreateResponse<SimpleFileStoragePermissionsViewModel>();
            // A new permission group may only be started on a node where the caller has Write
            // access; any lesser access level throws NotAuthorizedException.
            if(this.FileStorageService.ValidateAccess(this.RequestContext, model.FkNode) != FileStorageAccess.Write)
            {
                throw new QuaraNo.Cms.Common.NotAuthorizedException();
            }

            // Returns a blank model tied to the requested node with Inherit preset to true, plus
            // the authorization roles the form can choose from.
            result.Data = new SimpleFileStoragePermissionsViewModel();
            result.Data.FkNode = model.FkNode;
            result.Data.Inherit = true;
            result.Succes = true;

            result.FormData = new
            {
                authorizations = this.RequestContext.GetAuthorizationsRoles()
            };

            return this.Json(result);
        }

        /// <summary>
        /// Get permission details for a specific role
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [AjaxRequest]
        [SessionRequestValidator, SessionUpdate]
        [AuthorizationRequired(CmsAuthorizationRoles.Administrator, CmsAuthorizationRoles.PortalAccess)]
        public IActionResult PermissionsDetails([FromBody] SimpleFileStoragePermissionsViewModel model)
        {
            var result = this.CreateResponse<SimpleFileStoragePermissionsViewModel>();

            result.Data = this.FileStorageService.PermissionsDetails(this.RequestContext, model);
            result.Succes = result.Data != null;

            if (result.Succes)
            {
                // ValidateAuthorized is called on the loaded permissions before they are returned
                // together with the role list for the edit form.
                result.Data.ValidateAuthorized(this.RequestContext);

                result.FormData = new
                {
                    authorizations = this.RequestContext.GetAuthorizationsRoles()
                };

            }

            return this.Json(result);
        }

        /// <summary>
        /// Save a permissions group
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [AjaxRequest]
        [SessionRequestValidator, SessionUpdate]
        [AuthorizationRequired(CmsAuthorizationRoles.Administrator, CmsAuthorizationRoles.PortalAccess)]
        public IActionResult PermissionsSave([FromBody] SimpleFileStoragePermissionsViewModel model)
        {
            var result = this.CreateResponse<SimpleFileStoragePermissionsViewModel>();

            if (!this.ModelState.IsValid)
            {
                result.SetError(this.ModelState);
            }
            else
            {
                // Succes depends only on whether the service returned a saved model, so a null
                // result is reported as a failure without error details.
                result.Data = this.FileStorageService.PermissionsSave(this.RequestContext, model);
                result.Succes = result.Data != null;
            }

            return this.Json(result);
        }

        /// <summary>
        /// Delete a group of permissions
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [AjaxRequest]
        [SessionRequestValidator, SessionUpdate]
        [AuthorizationRequired(CmsAuthorizationRoles.Administrator, CmsAuthorizationRoles.PortalAccess)]
        public IActionResult PermissionsDelete([FromBody] SimpleFileStoragePermissionsViewModel model)
        {
            var result = this.CreateResponse<SimpleFileStoragePermissionsViewModel>();

            if (!this.ModelState.IsValid)
            {
                result.SetError(this.ModelState);
            }
            else
            {
                result.Succes = this.FileStorageService.PermissionsDelete(this.RequestContext, model);
            }

            return this.Json(result);
        }

        /// <summary>
        /// Get ownership details of a node
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [AjaxRequest]
        [SessionRequestValidator, SessionUpdate]
        [AuthorizationRequired(CmsAuthorizationRoles.Administrator, CmsAuthorizationRoles.PortalAccess)]
        public IActionResult OwnershipDetails([FromBody] FileStorageOwnershipRoleViewModel model)
        {
            var result = this.CreateResponse<FileStorageOwnershipRoleModel>();

            using (var helper = EntityHelper.Create())
            {
                // The projector is built from FileStorageOwnershipRoleModel and decides the
                // selected fields and grouping of the query below.
                var projector = EntityProjector<FileStorageOwnershipRoleModel>.CreateFromModel();

                // Matches only file nodes with this id whose PkHistory is null, so directory nodes
                // and rows with a history reference are excluded.
                var q = new QuaraNo.Orm.Query()
                .SetTable(FileStorageFields.Table)
                .AddCondition(FileStorageFields.Id == model.Id
                    & FileStorageFields.NodeType == eFileStorageNodeType.File
                    & FileStorageFields.PkHistory == null)
                .AddGroupingAndFields(projector);

                // Merge runs the query and maps rows to the model; FirstOrDefault leaves Data null
                // when nothing matched, which makes Succes false.
                result.Data = projector.Merge(helper, q).FirstOrDefault();

                result.Succes = result.Data != null;
                // The choices for the owner group are every cached authorization entity ordered by
                // Label, each shown as "Label (FkDomain)" and keyed by its id.
                result.FormData = result.Succes ? new
                {
                    // all available and associable authorization entities
                    authorizations = this.RequestContext.GetService<EntityCollectionCache<AuthorizationEntity>>().Collection
                    .OrderBy(m => m.Label)
                        .Select(a => new DomainKeyValueModel(a.Id, $"{a.Label} ({a.FkDomain})", a.FkDomain))
                        .ToList()
                } : null;

            }

            return this.Json(result);
        }

        /// <summary>
        /// Save ownership of a node
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [AjaxRequest]
        [SessionRequestValidator, SessionUpdate]
        [AuthorizationRequired(CmsAuthorizationRoles.Administrator, CmsAuthorizationRoles.PortalAccess)]
        public IActionResult OwnershipSave([FromBody] FileStorageOwnershipRoleViewModel model)
        {
            var result = this.CreateResponse();

            if (!this.ModelState.IsEmpty())
            {
                result.SetError(this.ModelState);
            }
            else
            {
                using (var helper = EntityHelper.Create())
                {
                    // Uses the same filter as OwnershipDetails, so a node shown there is the one
                    // updated here.
                    var node = helper.FetchEntity<FileStorageEntity>(FileStorageFields.Id == model.Id
                    & FileStorageFields.NodeType == eFileStorageNodeType.File
                    & FileStorageFields.PkHistory == null);

                    if (!node.Exists())
                    {
                        throw new System.Exception("Node not found");
                    }
                    // Nodes flagged as deleted are refused even though the row still exists;
                    // Deleted being null counts as not deleted.
                    if (node.Deleted.GetValueOrDefault())
                    {
                        throw new System.Exception("Node is deleted");
                    }
                    // Write access is checked on the node's PkId, which this code treats as the
                    // containing directory, rather than on the file itself.
                    if (this.FileStorageService.ValidateAccess(this.RequestContext, node.PkId) != FileStorageAccess.Write)
                    {
                        throw new QuaraNo.Cms.Common.NotAuthorizedException();
                    }

                    node.OwnershipRole = model.OwnershipRole;
                    node.FkOwnerGroup = model.FkOwnerGroup;

                    // The row is only saved, and DateModified only bumped, when the assignments
                    // actually changed something; an unchanged request still reports success.
                    if (node.IsDirty)
                    {
                        node.DateModified = DateTime.Now;
                        node.Save(helper);
                    }

                    result.Succes = true;
                }
            }
            return this.Json(result);
        }

        /// <summary>
        /// Extends the shared autoload paging model with the file node whose revisions
        /// FileRevisions should list.
        /// </summary>
        public class FileRevisionAutoloadModel : Cms.AutoloadModel
        {
            public uint? FkNode { get; set; }
        }
    }
}
