// Stand-in for the portal's controller bases and filters (QuaraNo.Cms.Controllers, QuaraNo.Cms.Portal.Controllers).
using System.Linq.Expressions;
using System.Text;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Routing;
using QuaraNo.Cms.Activities;
using QuaraNo.Cms.Download;
using QuaraNo.Common.Imaging;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms
{
    public static class UrlHelperExtensions
    {
        /// <summary>The url of the action that the expression calls: its arguments are the route values (null clears the current one), values laid over them.</summary>
        public static string Action<TController>(this IUrlHelper url, Expression<Action<TController>> action, object values = null) where TController : Controller
        {
            var call = (MethodCallExpression)action.Body;
            var routeValues = new RouteValueDictionary();
            foreach (var (parameter, argument) in call.Method.GetParameters().Zip(call.Arguments))
            {
                routeValues[parameter.Name] = Expression.Lambda(argument).Compile().DynamicInvoke();
            }
            foreach (var value in new RouteValueDictionary(values))
            {
                routeValues[value.Key] = value.Value;
            }
            var name = typeof(TController).Name;
            return url.Action(call.Method.Name, name.Substring(0, name.Length - "Controller".Length), routeValues);
        }
    }

    /// <summary>Lifts the request size limit of the action.</summary>
    public class CmsDisableRequestSizeLimitAttribute : Attribute, IResourceFilter
    {
        public void OnResourceExecuting(ResourceExecutingContext context)
        {
            var feature = context.HttpContext.Features.Get<IHttpMaxRequestBodySizeFeature>();
            if (feature != null && !feature.IsReadOnly)
            {
                feature.MaxRequestBodySize = null;
            }
        }

        public void OnResourceExecuted(ResourceExecutedContext context) { }
    }
}

namespace QuaraNo.Cms.Controllers
{
    /// <summary>An action called by the client script: it answers an exception as {Succes: false, Error}.</summary>
    public class AjaxRequestAttribute : ActionFilterAttribute, IExceptionFilter
    {
        public override void OnActionExecuting(ActionExecutingContext context)
        {
            if (context.HttpContext.Request.Headers.XRequestedWith != "XMLHttpRequest")
            {
                context.Result = new BadRequestObjectResult("Ajax request expected");
            }
        }

        public void OnException(ExceptionContext context)
        {
            context.Result = new JsonResult(new VerboseResponseResult { Succes = false, Error = context.Exception.Message });
            context.ExceptionHandled = true;
        }
    }

    public abstract class CmsControllerBase : Controller
    {
        protected CmsControllerBase(CmsRequestContext requestContext) { RequestContext = requestContext; }

        public CmsRequestContext RequestContext { get; }

        public VerboseResponseResult CreateResponse() => new VerboseResponseResult();

        public VerboseResponseResult<T> CreateResponse<T>() => new VerboseResponseResult<T>();

        public IActionResult Autoload<T>(List<T> items, AutoloadModel pager = null)
        {
            var page = items?.Skip(pager?.Offset ?? 0).Take(pager?.Count ?? int.MaxValue).ToList();
            return Json(new VerboseResponseResult<List<T>> { Succes = true, Data = page });
        }

        /// <summary>Keeps each upload as a temporary file under a new key and answers the keys.</summary>
        public VerboseResponseResult<List<TemporaryUploadedFileModel>> GetUploadResult(EntityHelper helper, List<IFormFile> files, long maxSize, int thumbnailSize, ThumbnailScaling scaling, string[] allowedMimetypes, bool createThumbnails, IUrlHelper url)
        {
            var result = new VerboseResponseResult<List<TemporaryUploadedFileModel>> { Data = new() };
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "quarano-uploads")).FullName;
            foreach (var file in files)
            {
                if (file.Length > maxSize)
                {
                    result.Error = $"{file.FileName} is too large";
                    return result;
                }
                var key = Guid.NewGuid().ToString("N");
                var path = Path.Combine(folder, key + Path.GetExtension(file.FileName));
                using (var stream = System.IO.File.Create(path))
                {
                    file.CopyTo(stream);
                }
                new TempFileInfoActivity { Key = key, Filename = Path.GetFileName(file.FileName), Path = path, Progress = 100 }.Save(helper, RequestContext);
                result.Data.Add(new TemporaryUploadedFileModel { TempFileKey = key, Filename = Path.GetFileName(file.FileName), Mimetype = file.ContentType, Length = file.Length });
            }
            result.Succes = true;
            return result;
        }

        /// <summary>Serves a download, or answers 404.</summary>
        public IActionResult DownloadHandler(DownloadRequestBase download, StringBuilder log)
        {
            var online = RequestContext as CmsOnlineRequestContext;
            var result = download?.GetDownload(online);
            online?.Logging().Log(RequestContext, "Download", log.Append(result == null ? "not found" : "served").ToString());
            return result ?? NotFound();
        }
    }
}

namespace QuaraNo.Cms.Portal.Controllers
{
    public abstract class PortalControllerBase : QuaraNo.Cms.Controllers.CmsControllerBase
    {
        protected PortalControllerBase(CmsRequestContext requestContext) : base(requestContext) { }
    }
}
