/*
 * Writes no markup: ExecuteAsync is empty, so the page exists only to carry shared namespace
 * imports and injected properties to the views in its folder. Its injected set has the same six
 * properties as the permission details page, whose checksum attributes also list this page, except
 * that Html is typed to dynamic.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line default
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    #nullable restore
    #line 2 "H:\SourcePortable\Projects\_cms\QuaraNo.Cms\FileStorage\Views\_ViewImports.cshtml"
    using System.Text.Json;

    #line default
    #line hidden
    #nullable disable
    #nullable restore
    #line 3 "H:\SourcePortable\Projects\_cms\QuaraNo.Cms\FileStorage\Views\_ViewImports.cshtml"
    using QuaraNo.Cms.FileStorage.Common;

    #line default
    #line hidden
    #nullable disable
    #nullable restore
    #line 4 "H:\SourcePortable\Projects\_cms\QuaraNo.Cms\FileStorage\Views\_ViewImports.cshtml"
    using QuaraNo.Cms.FileStorage.Entities;

    #line default
    #line hidden
    #nullable disable
    #nullable restore
    #line 5 "H:\SourcePortable\Projects\_cms\QuaraNo.Cms\FileStorage\Views\_ViewImports.cshtml"

    #line default
    #line hidden
    #nullable disable
    #nullable restore
    #line 6 "H:\SourcePortable\Projects\_cms\QuaraNo.Cms\FileStorage\Views\_ViewImports.cshtml"
    using QuaraNo.Cms.FileStorage.Controllers;

    #line default
    #line hidden
    #nullable disable
    #nullable restore
    #line 7 "H:\SourcePortable\Projects\_cms\QuaraNo.Cms\FileStorage\Views\_ViewImports.cshtml"

    #line default
    #line hidden
    #nullable disable
    #nullable restore
    #line 8 "H:\SourcePortable\Projects\_cms\QuaraNo.Cms\FileStorage\Views\_ViewImports.cshtml"

    #line default
    #line hidden
    #nullable disable
    #nullable restore
    #line 9 "H:\SourcePortable\Projects\_cms\QuaraNo.Cms\FileStorage\Views\_ViewImports.cshtml"

    #line default
    #line hidden
    #nullable disable
    // The SHA-256 checksum and the Identifier path let the runtime match this page to its source.
    // The same checksum is recorded on the details page.
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"8a3a3d72c37e6411425b015a369f6e45d314f63cb6794feb8e0fc192fff2027b", @"/FileStorage/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/FileStorage/Views/_ViewImports.cshtml")]
    #nullable restore
    internal sealed class FileStorage_Views__ViewImports : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
        #nullable disable
    {
        #pragma warning disable 1998
        /// <summary>
        /// The body is empty, so rendering this page writes nothing. Warning 1998 is off because
        /// the method is async without any await.
        /// </summary>
        public override async Task ExecuteAsync()
        {
        }
        #pragma warning restore 1998
        #nullable restore
        /// <summary>
        /// The same injected properties as the details page, set by the view activator before
        /// rendering. Html is IHtmlHelper&lt;dynamic&gt; because this page declares no model type,
        /// so member names in its expressions are not checked at build time.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public QuaraNo.Cms.CmsRequestContext RequestContext { get; private set; } = default!;

        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;

        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IUrlHelper Url { get; private set; } = default!;

        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IViewComponentHelper Component { get; private set; } = default!;

        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; } = default!;

        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; } = default!;
        #nullable disable
    }
}
#pragma warning restore 1591
