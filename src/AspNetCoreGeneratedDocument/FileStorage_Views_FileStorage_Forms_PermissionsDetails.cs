/*
 * Renders the permission details editor for a SimpleFileStoragePermissionsModel. It requests
 * jQuery and the CMS client script, then writes a form holding close, save and delete buttons,
 * dropdowns for FkAuthentication and Access, a checkbox for Inherit, and an inline script. The
 * form and the nested script element each pass through tag helpers, tracked by a scope manager.
 * Its Begin and End calls must stay paired so the shared execution context field points back to
 * the form after the script closes. The inline script fills the authentication select from client
 * form data and posts to the PermissionsSave or PermissionsDelete actions.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line default
    using System;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using QuaraNo.Cms;
    using QuaraNo.Cms.Html;
    using QuaraNo.Cms.FileStorage.Common;
    using QuaraNo.Cms.FileStorage.Entities;
    using QuaraNo.Cms.FileStorage.Controllers;
    #nullable restore
    #line 1 "H:\SourcePortable\Projects\_cms\QuaraNo.Cms\FileStorage\Views\FileStorage\Forms\PermissionsDetails.cshtml"
    using Microsoft.AspNetCore.Mvc.TagHelpers;

    #line default
    #line hidden
    #nullable disable
    // The two SHA-256 checksums tie this page to the view source and to the folder's imports page
    // by path, and the Identifier metadata is the path under which the runtime finds this page.
    // CreateNewOnMetadataUpdate makes hot reload swap in a new type instead of patching this one.
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"04b0645e361dc12ce769d73a25ddf6d52e8845c83342365755d1126eb117cb73", @"/FileStorage/Views/FileStorage/Forms/PermissionsDetails.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"8a3a3d72c37e6411425b015a369f6e45d314f63cb6794feb8e0fc192fff2027b", @"/FileStorage/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/FileStorage/Views/FileStorage/Forms/PermissionsDetails.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class FileStorage_Views_FileStorage_Forms_PermissionsDetails : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<QuaraNo.Cms.FileStorage.SimpleFileStoragePermissionsModel>
    #nullable disable
    {
        #line hidden
        /// <summary>
        /// One static, immutable attribute for type="text/javascript". Its Value is cast to string
        /// for the script tag helper's Type property, and the same object is also added to the
        /// output so the attribute is still written on the element.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("type", "text/javascript", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// The class="editor" value is an HtmlString, so it is written without further encoding. It
        /// is added to the form as a plain HTML attribute and is not bound to any helper property.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_1 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("class", new global::Microsoft.AspNetCore.Html.HtmlString("editor"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        #pragma warning disable 0649
        /// <summary>
        /// Holds the innermost open tag helper context. Begin and End on the scope manager reassign
        /// it, so it is the script's context while the script is open and the form's context before
        /// and after.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        #pragma warning restore 0649
        /// <summary>
        /// A single runner serves both the form and the script; each RunAsync call runs the helpers
        /// added to the context it is given.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        #pragma warning disable 0169
        private string __tagHelperStringValueBuffer;
        #pragma warning restore 0169
        /// <summary>
        /// Backing field for the lazily built scope manager; it stays null until the first Begin
        /// call in ExecuteAsync.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// Built on first use with this page's StartTagHelperWritingScope and
        /// EndTagHelperWritingScope, so the output a helper body writes between Begin and End is
        /// buffered as that helper's content rather than going straight to the page output.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __tagHelperScopeManager
        {
            get
            {
                if (__backed__tagHelperScopeManager == null)
                {
                    __backed__tagHelperScopeManager = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager(StartTagHelperWritingScope, EndTagHelperWritingScope);
                }
                return __backed__tagHelperScopeManager;
            }
        }
        /// <summary>
        /// Each of these helper fields is reassigned with a fresh CreateTagHelper result on every
        /// call to ExecuteAsync.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.ScriptTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper;
        #pragma warning disable 1998
        /// <summary>
        /// Writes in document order: the two script requests, then the form. The form's body
        /// (markup, fields and nested script) runs only when the form's content is first asked for,
        /// either by its helpers during RunAsync or by SetOutputContentAsync.
        /// </summary>
        public override async Task ExecuteAsync()
        {
#nullable restore
#line 1 "H:\SourcePortable\Projects\_cms\QuaraNo.Cms\FileStorage\Views\FileStorage\Forms\PermissionsDetails.cshtml"
            // The inline script calls $ and methods such as setClick and formHandler on jQuery
            // objects, so jQuery is requested first and the CMS script after it. The value each
            // request returns is written where it stands.
            Write(Html.RequiresScript(eClientScript.JQuery));

#line default
#line hidden
#nullable disable
            WriteLiteral("\n");
#nullable restore
#line 2 "H:\SourcePortable\Projects\_cms\QuaraNo.Cms\FileStorage\Views\FileStorage\Forms\PermissionsDetails.cshtml"
            Write(Html.RequiresScript(eClientScript.CMS));

#line default
#line hidden
#nullable disable
            WriteLiteral("\n");
            // Opens the form context. The lambda is the form body and is not run here; it writes
            // into a buffered scope when the content is requested, so everything inside ends up
            // inside the form element.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("form", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "04b0645e361dc12ce769d73a25ddf6d52e8845c83342365755d1126eb117cb7311905", async() => {
                // The ids bttnClose, bttnSave and bttnDelete are what the inline script looks up
                // with $form.find. Renaming one here needs the same change in the script, or that
                // button silently gets no handler.
                WriteLiteral("\n    \n    <div class=\"filter\">\n        <div class=\"flex-row flex-row-margin-bottom\">\n            <div class=\"shrink\">\n                <div class=\"button-bar\">\n                    <a href=\"#\" id=\"bttnClose\" title=\"Close\"><i class=\"icon-cancel\"></i></a>\n                    <a href=\"#\" id=\"bttnSave\" title=\"Save\"><i class=\"icon-ok\"></i></a>\n                </div>\n            </div>\n            \n            <div>\n                <h2>Permission details</h2>\n            </div>\n            \n            <div></div>\n            \n            <div class=\"shrink\">\n                <div class=\"button-bar\">\n                    <a href=\"#\" id=\"bttnDelete\" title=\"Delete\" class=\"fbicon-icon-delete\"><i class=\"icon-trash\"></i></a>\n                </div>\n            </div>\n        </div>\n    </div>\n    \n    <div class=\"panel\">\n        <div class=\"scroll-panel\">\n            <ul class=\"form single-column\">\n                <li>");
#nullable restore
#line 29 "H:\SourcePortable\Projects\_cms\QuaraNo.Cms\FileStorage\Views\FileStorage\Forms\PermissionsDetails.cshtml"
               // Each field row pairs a label with its editor inside an li. The FkAuthentication
               // dropdown is emptied and refilled on the client, so whatever options are rendered
               // here are replaced once the script runs.
               Write(Html.CmsLabelFor(m => m.FkAuthentication));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line 29 "H:\SourcePortable\Projects\_cms\QuaraNo.Cms\FileStorage\Views\FileStorage\Forms\PermissionsDetails.cshtml"
                                                                        Write(Html.CmsDropDownList(m => m.FkAuthentication));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                <li>");
#nullable restore
#line 30 "H:\SourcePortable\Projects\_cms\QuaraNo.Cms\FileStorage\Views\FileStorage\Forms\PermissionsDetails.cshtml"
               Write(Html.CmsLabelFor(m => m.Access));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line 30 "H:\SourcePortable\Projects\_cms\QuaraNo.Cms\FileStorage\Views\FileStorage\Forms\PermissionsDetails.cshtml"
                                                        Write(Html.CmsDropDownList(m => m.Access));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                <li>");
#nullable restore
#line 31 "H:\SourcePortable\Projects\_cms\QuaraNo.Cms\FileStorage\Views\FileStorage\Forms\PermissionsDetails.cshtml"
               // Inherit uses a checkbox rather than a dropdown, so it carries a single on or off
               // value, unlike the two dropdown fields above it.
               Write(Html.CmsLabelFor(m => m.Inherit));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line 31 "H:\SourcePortable\Projects\_cms\QuaraNo.Cms\FileStorage\Views\FileStorage\Forms\PermissionsDetails.cshtml"
                                                      Write(Html.CmsCheckBox(m => m.Inherit));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n            </ul>\n        </div>\n    </div>\n\n    ");
                // Opens the script context nested in the form. It must be closed by the End call
                // below before the form's own helpers are added; otherwise they would attach to
                // the script's context.
                __tagHelperExecutionContext = __tagHelperScopeManager.Begin("script", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "04b0645e361dc12ce769d73a25ddf6d52e8845c83342365755d1126eb117cb7315319", async() => {
                    WriteLiteral("\n        \"use strict\";\n\n        $(function () {\n            const $form = $(\"");
#nullable restore
#line 46 "H:\SourcePortable\Projects\_cms\QuaraNo.Cms\FileStorage\Views\FileStorage\Forms\PermissionsDetails.cshtml"
                       // ScriptUID("form") supplies the selector string written inside the quotes
                       // of $(...). Every later lookup runs through $form.find, so the script only
                       // touches elements inside this form.
                       Write(Html.ScriptUID("form"));

#line default
#line hidden
#nullable disable
                    // isNew is true only when the form handler's options.isNew is exactly true. A
                    // truthy value such as 1 or "true" leaves isNew false, so the Delete button
                    // stays visible.
                    WriteLiteral("\");\n            const data = $form.dataSource();\n            const formData = $form.formData();\n            const isNew = $form.formHandler().options.isNew === true;\n\n            $form.find(\"#");
#nullable restore
#line 50 "H:\SourcePortable\Projects\_cms\QuaraNo.Cms\FileStorage\Views\FileStorage\Forms\PermissionsDetails.cshtml"
                  // nameof yields "FkAuthentication", so the selector becomes "#FkAuthentication".
                  // The select is found only if the dropdown helper gives its element that id.
                  Write(nameof(Model.FkAuthentication));

#line default
#line hidden
#nullable disable
                    // The select is emptied and rebuilt on each load, starting with a blank option
                    // so that no group is picked by default. A missing authorizations list leaves
                    // only that blank option.
                    WriteLiteral("\")\n                .empty()\n                .append($(\"<option/>\"))\n                .append((formData.authorizations || []).asOptions({text: \"Label\", value: \"Id\"}))\n                .val(data[\"");
#nullable restore
#line 53 "H:\SourcePortable\Projects\_cms\QuaraNo.Cms\FileStorage\Views\FileStorage\Forms\PermissionsDetails.cshtml"
                     // The stored id is read from data["FkAuthentication"]. A missing, empty or
                     // zero value falls back to null, so no option is chosen; for example, data =
                     // {} gives val(null).
                     Write(nameof(Model.FkAuthentication));

#line default
#line hidden
#nullable disable
                    // Close fires a close event with no extra arguments. Delete gets the hide
                    // class when isNew is true through toggleClass(..., !!isNew), and it only
                    // sends its request after the confirmation alert is accepted.
                    WriteLiteral("\"] || null);\n\n            $form.find(\"#bttnClose\").setClick(function (event) {\n                $form.trigger(\"close\");\n            });\n\n            $form.find(\"#bttnDelete\").toggleClass(\"hide\", !!isNew).setClick({validateForm: true}, function (event) {\n                const $me = $(this);\n                \n                app.alertBox({\n                    title: \"Are you sure?\",\n                    text: \"Are you sure you want to delete the permission?\",\n                    type: \"");
#nullable restore
#line 61 "H:\SourcePortable\Projects\_cms\QuaraNo.Cms\FileStorage\Views\FileStorage\Forms\PermissionsDetails.cshtml"
                     Write(SweetAlertIcon.Question);

#line default
#line hidden
#nullable disable
                    // disabled-delete is added before the request and removed first thing when the
                    // reply arrives, so it is cleared whether the server reports success or
                    // failure.
                    WriteLiteral("\",\n                    showCancelButton: true,\n                    closeOnConfirm: true,\n                    confirmButtonColor: \"red\"\n                }, function () {\n                    $form.addClass(\"disabled-delete\").formHandler().ajax({\n                        source: $me,\n                        url: \"");
#nullable restore
#line 72 "H:\SourcePortable\Projects\_cms\QuaraNo.Cms\FileStorage\Views\FileStorage\Forms\PermissionsDetails.cshtml"
                         // The delete and save URLs are resolved on the server from the controller
                         // actions and written into the script as string literals, so the client
                         // never builds them itself.
                         Write(Url.Action<FileStorageController>(c => c.PermissionsDelete(null)));

#line default
#line hidden
#nullable disable
                    // A reply counts as a success only when its Succes field is exactly true. Any
                    // other reply shows an error alert with response.Error, or the unknown-error
                    // text when that is empty, then returns false and leaves the form open.
                    WriteLiteral("\",\n                    }).then(request => {\n                        $form.removeClass(\"disabled-delete\");\n\n                        if (request.response.Succes !== true) {\n                            app.alertBox(\"Oops\", (request.response.Error || ");
#nullable restore
#line 76 "H:\SourcePortable\Projects\_cms\QuaraNo.Cms\FileStorage\Views\FileStorage\Forms\PermissionsDetails.cshtml"
                                                                          Write(Html.ScriptUnknownError());

#line default
#line hidden
#nullable disable
                    WriteLiteral("), \"");
#nullable restore
#line 76 "H:\SourcePortable\Projects\_cms\QuaraNo.Cms\FileStorage\Views\FileStorage\Forms\PermissionsDetails.cshtml"
                                                                                                    Write(SweetAlertIcon.Error);

#line default
#line hidden
#nullable disable
                    // On success the form fires close with the response Data and true. The Close
                    // button fires the same event without these arguments, so listeners receive
                    // the record and the flag only after a save or delete.
                    WriteLiteral("\");\n                            return false;\n                        }\n\n                        $form.trigger(\"close\", [request.response.Data, true]);\n                    });\n                });\n            });\n\n            $form.find(\"#bttnSave\").setClick({validateForm: true}, function (event) {\n                const $me = $(this);\n\n                $form.addClass(\"disabled-save\").formHandler().ajax({\n                    source: $me,\n                    url: \"");
#nullable restore
#line 88 "H:\SourcePortable\Projects\_cms\QuaraNo.Cms\FileStorage\Views\FileStorage\Forms\PermissionsDetails.cshtml"
                     // Save follows the same flow as delete, using the disabled-save class, but it
                     // has no confirmation step and is not hidden for new records.
                     Write(Url.Action<FileStorageController>(c => c.PermissionsSave(null)));

#line default
#line hidden
#nullable disable
                    WriteLiteral("\",\n                }).then(request => {\n                    $form.removeClass(\"disabled-save\");\n\n                    if (request.response.Succes !== true) {\n                        app.alertBox(\"Oops\", (request.response.Error || ");
#nullable restore
#line 92 "H:\SourcePortable\Projects\_cms\QuaraNo.Cms\FileStorage\Views\FileStorage\Forms\PermissionsDetails.cshtml"
                                                                      Write(Html.ScriptUnknownError());

#line default
#line hidden
#nullable disable
                    WriteLiteral("), \"");
#nullable restore
#line 92 "H:\SourcePortable\Projects\_cms\QuaraNo.Cms\FileStorage\Views\FileStorage\Forms\PermissionsDetails.cshtml"
                                                                                                Write(SweetAlertIcon.Error);

#line default
#line hidden
#nullable disable
                    WriteLiteral("\");\n                        return false;\n                    }\n\n                    $form.trigger(\"close\", [request.response.Data, true]);\n                });\n            });\n        });\n    ");
                }
                );
                // The script helper is created after its body lambda has been registered with
                // Begin. Its Type is taken from the shared type attribute.
                __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.ScriptTagHelper>();
                __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper);
                __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper.Type = (string)__tagHelperAttribute_0.Value;
                __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_0);
                // If no helper replaced the content, SetOutputContentAsync runs the body lambda so
                // the script text is emitted. The finished element is then written into the form's
                // buffered body.
                await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
                if (!__tagHelperExecutionContext.Output.IsContentModified)
                {
                    await __tagHelperExecutionContext.SetOutputContentAsync();
                }
                Write(__tagHelperExecutionContext.Output);
                // End restores the form's context into __tagHelperExecutionContext, which is the
                // context the form helpers below are added to.
                __tagHelperExecutionContext = __tagHelperScopeManager.End();
                WriteLiteral("\n");
            }
            );
            // FormTagHelper and RenderAtEndOfFormTagHelper both join the form's context.
            // class="editor" is then added as a plain HTML attribute before both helpers run
            // together.
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper);
            __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper);
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_1);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
        }
        #pragma warning restore 1998
        #nullable restore
        /// <summary>
        /// These properties are set by the view activator through RazorInject before ExecuteAsync
        /// runs; default! only silences the nullability check until then. Html is typed to the
        /// model, which lets the lambda-based helpers above name m.FkAuthentication, m.Access and
        /// m.Inherit.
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
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<QuaraNo.Cms.FileStorage.SimpleFileStoragePermissionsModel> Html { get; private set; } = default!;
        #nullable disable
    }
}
#pragma warning restore 1591
