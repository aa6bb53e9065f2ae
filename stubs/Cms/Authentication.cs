// Stand-in for the portal's sign-in and sessions: accounts come from accounts.json, a cookie names the session.
using System.Collections.Concurrent;
using System.Security.Claims;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Newtonsoft.Json;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Entities;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Authentication
{
    /// <summary>Ids of the authorization rows that the stand-in seeds.</summary>
    public static class CmsAuthorizationRoles
    {
        public const uint Administrator = 1;
        public const uint Edit = 2;
        public const uint PortalAccess = 3;
        public const uint FrontendAccess = 4;
        public const uint FileStorageAdmin = 5;

        public static readonly Dictionary<string, uint> ByName = typeof(CmsAuthorizationRoles).GetFields()
            .Where(f => f.IsLiteral).ToDictionary(f => f.Name, f => (uint)f.GetRawConstantValue());

        /// <summary>Adds the missing authorization rows.</summary>
        public static void Seed()
        {
            using var helper = EntityHelper.Create();
            foreach (var (name, id) in ByName)
            {
                if (helper.FetchEntity<AuthorizationEntity>(AuthorizationFields.Id == id) == null)
                {
                    new AuthorizationEntity { Id = id, Label = name, Description = name }.Save(helper);
                }
            }
        }
    }

    /// <summary>The account must hold one of the authorizations; every such attribute on the class and the action must pass.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
    public class AuthorizationRequiredAttribute : Attribute, IAuthorizationFilter
    {
        public AuthorizationRequiredAttribute(params uint[] authorizations) { Authorizations = authorizations; }

        public uint[] Authorizations { get; }
        public bool HttpsRequired { get; set; }

        public void OnAuthorization(AuthorizationFilterContext context)
        {
            var attributes = context.Filters.OfType<AuthorizationRequiredAttribute>().ToList();
            if (attributes[0] != this || context.Result != null)
            {
                return;
            }
            var http = context.HttpContext;
            if (attributes.Any(a => a.HttpsRequired) && !http.Request.IsHttps)
            {
                context.Result = new ContentResult { StatusCode = StatusCodes.Status403Forbidden, Content = "HTTPS required" };
                return;
            }
            var requestContext = (CmsRequestContext)http.RequestServices.GetService(typeof(CmsRequestContext));
            if (requestContext.Account == null)
            {
                context.Result = new RedirectResult("/Account/SignIn?ReturnUrl=" + Uri.EscapeDataString(http.Request.Path + http.Request.QueryString));
            }
            else if (!attributes.All(a => requestContext.IsAuthorized(a.Authorizations)))
            {
                context.Result = new StatusCodeResult(StatusCodes.Status403Forbidden);
            }
        }
    }

    /// <summary>The accounts file of the sign-in stand-in.</summary>
    public class CmsAccounts
    {
        public List<CmsAccount> Accounts { get; set; }

        public static CmsAccounts Load()
        {
            var accounts = JsonConvert.DeserializeObject<CmsAccounts>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "accounts.json")));
            accounts.Accounts.ForEach(a => a.AuthorizationIds = a.Authorizations.Select(n => CmsAuthorizationRoles.ByName[n]).ToList());
            return accounts;
        }
    }

    /// <summary>Plain sign-in page: choose an account of the list.</summary>
    public class AccountController : Controller
    {
        private readonly CmsAccounts accounts;
        public AccountController(CmsAccounts accounts) { this.accounts = accounts; }

        [HttpGet]
        public IActionResult SignIn(string returnUrl) => View("~/Views/Account/SignIn.cshtml", accounts.Accounts);

        [HttpPost]
        public async Task<IActionResult> SignIn(string account, string returnUrl)
        {
            if (!accounts.Accounts.Any(a => a.Name == account))
            {
                return View("~/Views/Account/SignIn.cshtml", accounts.Accounts);
            }
            var identity = new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, account), new Claim(ClaimTypes.Sid, Guid.NewGuid().ToString("N")) }, CookieAuthenticationDefaults.AuthenticationScheme);
            await HttpContext.SignInAsync(new ClaimsPrincipal(identity));
            return LocalRedirect(string.IsNullOrEmpty(returnUrl) ? "/FileStorage/FileStorage" : returnUrl);
        }

        public async Task<IActionResult> SignOut(string returnUrl)
        {
            await HttpContext.SignOutAsync();
            return LocalRedirect("/Account/SignIn");
        }
    }
}

namespace QuaraNo.Cms.Session
{
    public class SessionContainer : ISessionContainer
    {
        public string Id { get; set; }
        public CmsAccount Account { get; set; }
        public DateTime LastUpdate { get; set; }
    }

    public class SessionProvider
    {
        /// <summary>The account that background work runs under; no request signs in as it.</summary>
        public CmsAccount SystemAccount { get; } = new CmsAccount { Id = 0, Name = "system" };
    }

    public interface ISessionHelper
    {
        SessionProvider SessionProvider { get; }
        ISessionContainer GetSession(HttpContext httpContext);
    }

    /// <summary>Keeps the sessions of the signed-in cookies.</summary>
    public class SessionHelper : ISessionHelper
    {
        private readonly ConcurrentDictionary<string, SessionContainer> sessions = new();
        private readonly Authentication.CmsAccounts accounts;

        public SessionHelper(Authentication.CmsAccounts accounts) { this.accounts = accounts; }

        public SessionProvider SessionProvider { get; } = new SessionProvider();

        public ISessionContainer GetSession(HttpContext httpContext)
        {
            var user = httpContext?.User;
            var id = user?.FindFirst(ClaimTypes.Sid)?.Value;
            var account = accounts.Accounts.FirstOrDefault(a => a.Name == user?.Identity?.Name);
            if (id == null || account == null)
            {
                return null;
            }
            return sessions.GetOrAdd(id, _ => new SessionContainer { Id = id, Account = account, LastUpdate = DateTime.Now });
        }
    }

    /// <summary>Marks the session as used by this request.</summary>
    public class SessionUpdateAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext context)
        {
            var session = ((CmsRequestContext)context.HttpContext.RequestServices.GetService(typeof(CmsRequestContext))).Session;
            if (session != null)
            {
                session.LastUpdate = DateTime.Now;
            }
        }
    }

    /// <summary>The request must belong to a signed-in session.</summary>
    public class SessionRequestValidatorAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext context)
        {
            if (((CmsRequestContext)context.HttpContext.RequestServices.GetService(typeof(CmsRequestContext))).Session == null)
            {
                context.Result = new UnauthorizedResult();
            }
        }
    }
}
