/*
 * Razor view-start page that chooses the layout for views. It takes the request context from the
 * injected HTML helper and asks that context's view helper to detect the layout. It writes no
 * content itself.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.AspNetCore.Mvc.Razor.Internal;
using Microsoft.AspNetCore.Mvc.Rendering;
using QuaraNo.Cms;
using QuaraNo.Cms.Extensions;
using QuaraNo.Cms.Html;

namespace QuaraNo.Cms.FileStorage.Views
{
    public class ViewStart : RazorPage<object>
    {
        [RazorInject]
        public CmsRequestContext RequestContext { get; private set; }

        [RazorInject]
        public IHtmlHelper<object> Html { get; private set; }

        public override Task ExecuteAsync()
        {
            Layout = Html.RequestContext().ViewHelper().DetectLayout();
            return Task.CompletedTask;
        }
    }
}
