// Stand-in for the portal's request context and its helpers (QuaraNo.Cms): the signed-in account, its session and services.
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using QuaraNo.Cms.Activities;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Session;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms
{
    /// <summary>An account of the sign-in stand-in, with the ids of the authorizations it holds.</summary>
    public class CmsAccount
    {
        public uint Id { get; set; }
        public string Name { get; set; }
        public List<string> Authorizations { get; set; } = new();
        [JsonIgnore]
        public List<uint> AuthorizationIds { get; set; } = new();
    }

    public class CmsRequestContext
    {
        private static int clientIds;

        public CmsRequestContext(IHttpContextAccessor accessor, ISessionHelper sessionHelper)
        {
            HttpContext = accessor.HttpContext;
            Session = sessionHelper.GetSession(HttpContext);
        }

        public HttpContext HttpContext { get; }
        public ISessionContainer Session { get; }
        public CmsAccount Account => Session?.Account;
        public HttpResponse Response => HttpContext.Response;

        public T GetService<T>() => HttpContext.RequestServices.GetService<T>();

        /// <summary>True when the account holds any of the authorizations.</summary>
        public bool IsAuthorized(params uint[] authorizations) => Account != null && authorizations.Any(Account.AuthorizationIds.Contains);

        public string UniqueClientId() => "uid" + Interlocked.Increment(ref clientIds);
    }

    public class CmsOnlineRequestContext : CmsRequestContext
    {
        public CmsOnlineRequestContext(IHttpContextAccessor accessor, ISessionHelper sessionHelper) : base(accessor, sessionHelper) { }

        public CmsLogging Logging() => new CmsLogging(GetService<ILogger<CmsLogging>>());
    }

    public class CmsLogging
    {
        private readonly ILogger logger;
        public CmsLogging(ILogger logger) { this.logger = logger; }
        public void Log(CmsRequestContext requestContext, string source, string message) => logger.LogInformation("{Source} ({Account}): {Message}", source, requestContext.Account?.Name, message);
    }

    public static class CmsRequestContextAdditionalExtensions
    {
        public static long MaxRequestSize(this CmsRequestContext requestContext) => requestContext.GetService<CmsSettingsHelper>().MaxRequestSize;
    }

    public class CmsSettingsHelper
    {
        public CmsSettingsHelper(IConfiguration configuration) { MaxRequestSize = configuration.GetValue<long?>("MaxRequestSize") ?? 100 * 1024 * 1024; }
        public long MaxRequestSize { get; }
    }

    public class CmsApplicationInfo
    {
        public CmsApplicationInfo(IConfiguration configuration, Microsoft.AspNetCore.Hosting.IWebHostEnvironment env)
        {
            PrivateStoragePath = Path.GetFullPath(configuration["PrivateStoragePath"] ?? "App_Data/private", env.ContentRootPath);
        }
        public string PrivateStoragePath { get; }
    }

    /// <summary>Settings kept as JSON rows in the key/value store.</summary>
    public class CmsKeyValueStoreHelper
    {
        public static readonly JsonSerializerSettings SerializerSettings = new() { Converters = { new StringEnumConverter() } };

        public T Deserialize<T>(string key)
        {
            using var helper = EntityHelper.Create();
            var row = helper.FetchEntity<KeyValueEntity>(KeyValueFields.Key == key);
            return row?.Value == null ? default : JsonConvert.DeserializeObject<T>(row.Value, SerializerSettings);
        }

        public void SetSerialized(string key, object value)
        {
            using var helper = EntityHelper.Create();
            var row = helper.FetchEntity<KeyValueEntity>(KeyValueFields.Key == key) ?? new KeyValueEntity { [KeyValueFields.Key] = key };
            row.Value = JsonConvert.SerializeObject(value, SerializerSettings);
            row.Save(helper);
        }
    }

    public class VerboseResponseResult<T>
    {
        public bool Succes { get; set; }
        public string Error { get; set; }
        public T Data { get; set; }
        public object FormData { get; set; }
        public string Redirect { get; set; }

        public void SetError(Microsoft.AspNetCore.Mvc.ModelBinding.ModelStateDictionary modelState)
        {
            Succes = false;
            Error = string.Join(" ", modelState.Where(e => e.Value.Errors.Count > 0)
                .SelectMany(e => e.Value.Errors.Select(x => string.IsNullOrEmpty(x.ErrorMessage) ? $"{e.Key} is invalid" : x.ErrorMessage)));
        }
    }

    public class VerboseResponseResult : VerboseResponseResult<object>
    {
    }

    /// <summary>A page request of an autoload list.</summary>
    public class AutoloadModel
    {
        public int Offset { get; set; }
        public int? Count { get; set; }
    }

    public class AutoloadModel<TFilter> : AutoloadModel
    {
    }

    /// <summary>An upload kept under a key until a form hands it on.</summary>
    public class TemporaryUploadedFileModel
    {
        public string TempFileKey { get; set; }
        public string Filename { get; set; }
        public string Mimetype { get; set; }
        public long? Length { get; set; }
        [JsonIgnore]
        public FileInfo File { get; set; }

        /// <summary>The upload's activity, for the account that uploaded it.</summary>
        public TempFileInfoActivity GetActivity(CmsRequestContext requestContext) => TempFileInfoActivity.Find(requestContext, TempFileKey);
    }

    public static class SweetAlertIcon
    {
        public const string eDANGER = "error";
        public const string Error = "error";
        public const string eWARNING = "warning";
        public const string Confirm = "warning";
        public const string Question = "info";
    }

    public enum CssAlign
    {
        right,
    }

    public class NodeNotFoundException : Exception
    {
        public NodeNotFoundException() : base("Node not found") { }
    }
}

namespace QuaraNo.Cms.Common
{
    public class NotAuthorizedException : Exception
    {
        public NotAuthorizedException() : base("Not authorized") { }
    }

    public class InvalidRequestException : Exception
    {
        public InvalidRequestException() : base("Invalid request") { }
    }

    public interface ISessionContainer
    {
        string Id { get; }
        CmsAccount Account { get; }
        DateTime LastUpdate { get; set; }
    }
}
