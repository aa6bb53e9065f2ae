/*
 * Gives CMS controllers a File extension that turns a stored file entity into a download result.
 * It resolves FileStorageService from the request context and starts a transaction on a new
 * database helper. It rejects entities that do not exist or are not file nodes, and builds a
 * download activity holding the file's id, name and revision. FileStorageDownload then builds the
 * result from all of these.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using QuaraNo.Cms.Controllers;
using QuaraNo.Cms.FileStorage.Common;
using QuaraNo.Cms.FileStorage.Entities;
using QuaraNo.Cms.Portal.Controllers;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.FileStorage.Extensions
{
    public static class ControllerExtensions
    {
        public static IActionResult File(this CmsControllerBase controller, FileStorageEntity file)
        {
            var requestContext = controller.RequestContext;
            var fileStorageService = requestContext.GetService<FileStorageService>();

            using (var dbHelper = EntityHelper.Create())
            {
                dbHelper.Transaction();

                if (!file.Exists() || file.NodeType != eFileStorageNodeType.File)
                    throw new Exception("Invalid file");

                var activity = new FileStorageDownloadActivity()
                {
                    FileId = file.Id,
                    Filename = file.Name,
                    Revision = file.Revision,
                    FkRefProp = file.Id,
                };
                

                var download = new FileStorageDownload(
                    controller.RequestContext, requestContext.Session,
                    file, activity,
                    fileStorageService);

                // The context is cast with as, so a request context that is not a
                // CmsOnlineRequestContext reaches GetDownload as null.
                return download.GetDownload(controller.RequestContext as CmsOnlineRequestContext);
            }
        }
    }
}
