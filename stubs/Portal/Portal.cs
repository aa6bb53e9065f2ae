// Stand-in for the portal host (QuaraNo.Cms.Portal): the generic host, MVC with Newtonsoft.Json, sign-in and the module's helpers.
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using QuaraNo.Cms.Authentication;
using QuaraNo.Cms.Portal;
using QuaraNo.Cms.Html;
using QuaraNo.Cms.Download;
using QuaraNo.Cms.Mimetype;
using QuaraNo.Cms.Session;
using QuaraNo.Cms.TrackMutations;
using QuaraNo.Common.IO;
using QuaraNo.Common.Threading;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Portal
{
    public abstract class CmsProgramBase<TStartup> where TStartup : class
    {
        public static IHostBuilder CreateWebHostBuilder(string[] args) =>
            Host.CreateDefaultBuilder(args).ConfigureWebHostDefaults(web => web.UseStartup<TStartup>());
    }

    public abstract class PortalStartupBase
    {
        protected PortalStartupBase(IWebHostEnvironment env, IConfiguration configuration)
        {
            Environment = env;
            Configuration = configuration;
        }

        public IWebHostEnvironment Environment { get; }
        public IConfiguration Configuration { get; }

        public virtual void ConfigureServices(IServiceCollection services)
        {
            var database = Path.GetFullPath(Configuration["Database"] ?? "App_Data/portal.db", Environment.ContentRootPath);
            Directory.CreateDirectory(Path.GetDirectoryName(database));
            EntityHelper.ConnectionString = $"Data Source={database}";

            services.AddControllersWithViews(o => o.SuppressImplicitRequiredAttributeForNonNullableReferenceTypes = true)
                .AddApplicationPart(typeof(PortalStartupBase).Assembly)
                .AddNewtonsoftJson(o =>
                {
                    o.SerializerSettings.ContractResolver = new DefaultContractResolver();
                    o.SerializerSettings.Converters.Add(new StringEnumConverter());
                    o.SerializerSettings.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
                });
            services.AddAuthentication(CookieAuthenticationDefaults.AuthenticationScheme)
                .AddCookie(o => o.LoginPath = "/Account/SignIn");
            services.AddHttpContextAccessor();
            services
                .AddSingleton(CmsAccounts.Load())
                .AddSingleton<ISessionHelper, SessionHelper>()
                .AddScoped<CmsOnlineRequestContext>()
                .AddScoped<CmsRequestContext>(s => s.GetRequiredService<CmsOnlineRequestContext>())
                .AddSingleton<CmsApplicationInfo>()
                .AddSingleton<CmsSettingsHelper>()
                .AddSingleton<CmsKeyValueStoreHelper>()
                .AddSingleton<IDownloadRequestHelper, DownloadRequestHelper>()
                .AddSingleton<MimetypeHelper>()
                .AddSingleton<MutationLoggerHelper>()
                .AddSingleton<IOHelper>()
                .AddSingleton(typeof(ILock<,>), typeof(Lock<,>))
                .AddSingleton<ICmsExtenderService, CmsExtenderService>();
        }

        public virtual void Configure(IApplicationBuilder app, IWebHostEnvironment env, ILoggerFactory loggerFactory)
        {
            CmsAuthorizationRoles.Seed();
            app.UseStaticFiles(new StaticFileOptions
            {
                FileProvider = new EmbeddedFileProvider(typeof(PortalStartupBase).Assembly, "QuaraNo.Stubs.Client"),
                RequestPath = "/lib",
            });
            app.UseRouting();
            app.UseAuthentication();
            app.UseEndpoints(endpoints => endpoints.MapControllerRoute("default", "{controller=FileStorage}/{action=FileStorage}"));
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class PortalNodeAttribute : Attribute
    {
        public string Name { get; set; }
        public FancyButtonIcon Icon { get; set; }
        public int Order { get; set; }
        public string Tabgroup { get; set; }
        public bool Hide { get; set; }
    }

    public enum FancyButtonIcon
    {
        Upload,
    }

    /// <summary>A tab that another module adds to a form of this one.</summary>
    public class TabContainer
    {
        public string Reference { get; set; }
        public string ViewPath { get; set; }
    }

    public class FormReferenceModel
    {
        [JsonProperty("reference")]
        public string Reference { get; set; }
        [JsonProperty("dynamicForm")]
        public Newtonsoft.Json.Linq.JToken DynamicForm { get; set; }
    }
}

namespace QuaraNo.Cms.Portal.Common
{
    public static class TabExtenderExtensions
    {
        public static List<FormReferenceModel> GetFormsWithReference(this List<TabContainer> tabs, IHtmlHelper html)
        {
            return tabs.Select(t => new FormReferenceModel { Reference = t.Reference, DynamicForm = Newtonsoft.Json.Linq.JToken.Parse(html.DynamicForm(t.ViewPath).ToString()) }).ToList();
        }
    }
}

namespace QuaraNo.Cms
{
    public interface ICmsExtenderService
    {
        List<TabContainer> GetTabExtensions(Type model);
    }

    /// <summary>No other module is installed beside this one, so no model has extension tabs.</summary>
    public class CmsExtenderService : ICmsExtenderService
    {
        public List<TabContainer> GetTabExtensions(Type model) => new();
    }
}

namespace QuaraNo.Cms.Extensions
{
    public class CmsViewHelper
    {
        /// <summary>The portal layout for pages.</summary>
        public string DetectLayout() => "~/Views/Shared/_PortalLayout.cshtml";
    }

    public static class CmsRequestContextViewExtensions
    {
        public static CmsViewHelper ViewHelper(this CmsRequestContext requestContext) => new CmsViewHelper();
    }
}

namespace QuaraNo.Cms.Extensions.RequestContext
{
    public class CmsAuthorizationContext
    {
        /// <summary>Every authorization of the portal.</summary>
        public List<Entities.AuthorizationEntity> Authorizations() => new Entities.EntityCollectionCache<Entities.AuthorizationEntity>().Collection;
    }

    public static class CmsRequestContextAuthorizationExtensions
    {
        public static CmsAuthorizationContext AuthorizationContext(this CmsRequestContext requestContext) => new CmsAuthorizationContext();
    }
}
