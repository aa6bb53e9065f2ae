/*
 * Renders a details panel for one stored file inside a form with the class "editor". The panel
 * shows Name, Length, Revision, Mimetype and the two dates as spans, with Description as the only
 * textarea and DateModified also kept as a hidden field. An inline script inside the form wires
 * four buttons. Rename opens a "fileStorageRename" overlay and refills this form from its result,
 * while Download and Delete send the form's data to FileStorageController actions and alert on
 * failure. A change handler enables or disables the buttons by the serialized Access value. The
 * script element is processed inside the form's body, so its tag helper scope is begun and ended
 * while the form's scope is still open.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using System;
    using System.Text.Encodings.Web;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Razor;
    using Microsoft.AspNetCore.Razor.Runtime.TagHelpers;
    using QuaraNo.Cms;
    using QuaraNo.Cms.FileStorage;
    using QuaraNo.Cms.FileStorage.Common;
    using QuaraNo.Cms.FileStorage.Controllers;
    using QuaraNo.Cms.FileStorage.Entities;
    using QuaraNo.Cms.Html;
    #line hidden
    #nullable restore
    /// <summary>
    /// The identifier attribute maps this class to its view path, and the two checksum attributes
    /// record hashes of that view and of its _ViewImports file.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/FileStorage/Views/FileStorage/Forms/FileStorageDetails.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"676321d64c8f0bc01c422e644f7952284e47b8e9c63b7902fddcfad5df51079b", @"/FileStorage/Views/FileStorage/Forms/FileStorageDetails.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"8a3a3d72c37e6411425b015a369f6e45d314f63cb6794feb8e0fc192fff2027b", @"/FileStorage/Views/_ViewImports.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class FileStorage_Views_FileStorage_Forms_FileStorageDetails : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<global::QuaraNo.Cms.FileStorage.SimpleFileStorageNodeModel>
    {
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        private string __tagHelperStringValueBuffer;
        /// <summary>
        /// Executes every tag helper added to a context. One runner serves both the form element
        /// and the script element.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        /// <summary>
        /// Backing field for the lazily built scope manager below. It stays null until the first
        /// Begin call.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __tagHelperScopeManager
        {
            get
            {
                if (__backed__tagHelperScopeManager == null)
                {
                    // The manager gets the page's Start and End writing-scope delegates, so text
                    // written inside a tag helper's body is captured as that element's content
                    // rather than going straight to the page output.
                    __backed__tagHelperScopeManager = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager(StartTagHelperWritingScope, EndTagHelperWritingScope);
                }
                return __backed__tagHelperScopeManager;
            }
        }
        /// <summary>
        /// These three helper fields are reassigned through CreateTagHelper on each render, and
        /// each is added to the context of the element it belongs to.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.ScriptTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper;
        #pragma warning disable 1998
        /// <summary>
        /// Writes the script requirements first, then the form element, whose body holds the panel
        /// markup and the nested script element. The awaits below all belong to tag helper
        /// processing.
        /// </summary>
        public override async Task ExecuteAsync()
        {
            // Each RequiresScript result is written where it is called, before the form, in this
            // order: IconFont, FormHandler, RichDropdown and DataTime.
            Write(Html.RequiresScript(eClientScript.IconFont));
            WriteLiteral("\n");
            Write(Html.RequiresScript(eClientScript.FormHandler));
            WriteLiteral("\n");
            Write(Html.RequiresScript(eClientScript.RichDropdown));
            WriteLiteral("\n");
            Write(Html.RequiresScript(eClientScript.DataTime));
            WriteLiteral("\n");
                __tagHelperExecutionContext = __tagHelperScopeManager.Begin("form", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "676321d64c8f0bc01c422e644f7952284e47b8e9c63b7902fddcfad5df51079b12808", async() => {
                WriteLiteral("\n    ");
                Write(Html.CmsHidden(c => c.DateModified));
                WriteLiteral(@"

    <div class=""panel"">
        <div class=""scroll-panel"">
            <div class=""flex-row flex-row-margin-bottom"">
                <div class=""shrink"">
                    <div class=""button-bar"">
                        <a href=""#"" id=""bttnClose"" title=""Close""><i class=""icon-cancel""></i></a>
                        <a href=""#"" id=""bttnDownload"" title=""Download""><i class=""icon-download-cloud""></i></a>
                        <a href=""#"" id=""bttnRename"" title=""Rename""><i class=""icon-edit""></i></a>
                    </div>
                </div>

                <div></div>

                <div class=""shrink"">
                    <div class=""button-bar"">
                        <a href=""#"" id=""bttnDelete"" title=""Delete"" class=""fbicon-icon-delete""><i class=""icon-trash""></i></a>
                    </div>
                </div>
            </div>

            <ul class=""form"">
                <li class=""group"">
                    <ul class=""single-column"">
                        <li>");
                Write(Html.CmsLabelFor(m => m.Name));
                WriteLiteral("<span>");
                Write(Html.CmsSpan(m => m.Name, new { @class = "control" }));
                WriteLiteral("</span></li>\n                        <li>");
                Write(Html.CmsLabelFor(m => m.Length));
                WriteLiteral("<span>");
                Write(Html.CmsSpan(m => m.Length, new { @class = "control" }));
                WriteLiteral("</span></li>\n                        <li>");
                Write(Html.CmsLabelFor(m => m.Revision));
                WriteLiteral("<span>");
                Write(Html.CmsSpan(m => m.Revision, new { @class = "control" }));
                WriteLiteral("</span></li>\n                        <li>");
                Write(Html.CmsLabelFor(m => m.Mimetype));
                WriteLiteral("<span>");
                Write(Html.CmsSpan(m => m.Mimetype, new { @class = "control" }));
                WriteLiteral(@"</span></li>

                        <li class=""separator""></li>
                        
                        <li>");
                Write(Html.CmsLabelFor(m => m.Description));
                WriteLiteral("<span>");
                Write(Html.CmsTextarea(m => m.Description));
                WriteLiteral(@"</span></li>

                        <li class=""separator""></li>
                        
                        <li>");
                Write(Html.CmsLabelFor(m => m.DateCreated));
                WriteLiteral("<span>");
                // The DateCreated and DateModified spans also carry a datetime data_type entry,
                // which sets them apart from the plain text spans above.
                Write(Html.CmsSpan(m => m.DateCreated, new { @class = "control", data_type = "datetime" }));
                WriteLiteral("</span></li>\n                        <li>");
                Write(Html.CmsLabelFor(m => m.DateModified));
                WriteLiteral("<span>");
                Write(Html.CmsSpan(m => m.DateModified, new { @class = "control", data_type = "datetime" }));
                WriteLiteral(@"</span></li>
                    </ul>
                </li>
            </ul>
        </div>
    </div>

    ");
                // A second Begin, inside the form's body, pushes the script context on top of the
                // form's context. Its own lambda supplies the script text.
                __tagHelperExecutionContext = __tagHelperScopeManager.Begin("script", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "676321d64c8f0bc01c422e644f7952284e47b8e9c63b7902fddcfad5df51079b21434", async() => {
                    WriteLiteral("\n        \"use strict\";\n\n        $(function () {\n            const $form = $(\"");
                    // The selector that ScriptUID("form") produces is placed in $("...") so that
                    // $form refers to this form. Every handler below finds its buttons through it.
                    Write(Html.ScriptUID("form"));
                    // Rename sends only FkNode and Name to the overlay form. On close it stops the
                    // event from propagating, and when data comes back it fills this form and
                    // raises "sourceUpdate" with that data. The overlay is closed in every case,
                    // even without data.
                    WriteLiteral("\");\n\n            $form.find(\"#bttnRename\").setClick(function (event) {\n                const data = $form.dataSource();\n\n                $form.resolveForm(\"fileStorageRename\").then(form => {\n                    form.create({\n                        data: {\n                            FkNode: data.FkNode,\n                            Name: data.Name\n                        },\n                        events: {\n                            close: function (event, data) {\n                                event.preventDefault();\n                                event.stopPropagation();\n\n                                if (data) {\n                                    $form.formHandler().fill(data);\n                                    $form.trigger(\"sourceUpdate\", [data]);\n                                }\n\n                                $(this).overlay().close();\n                            }\n                        }\n                    })\n                    .overlay({\n                        autoSize: true,\n             ");
                    WriteLiteral("           additionalClasses: \"small\"\n                    })\n                    .show();\n                });\n            });\n\n            $form.find(\"#bttnClose\").setClick(function (event) {\n                $form.trigger(\"close\");\n            });\n\n            $form.find(\"#bttnDownload\").setClick(function (event) {\n                app.ajax({\n                    url: \"");
                    // The action URL is built with a null argument, and the request body comes
                    // from $form.dataSource(). On success the browser downloads from
                    // response.Redirect.
                    Write(Url.Action<FileStorageController>(c => c.DownloadFile(null)));
                    WriteLiteral("\",\n                    data: $form.dataSource(),\n                }).then(request => {\n                    if (!request.response.Succes) {\n                        app.alertBox(\"Oops\", (request.response.Error || ");
                    // Supplies the fallback error text when response.Error is empty. The handler
                    // then returns false and skips the download.
                    Write(Html.ScriptUnknownError());
                    WriteLiteral("), \"error\");\n                        return false;\n                    }\n\n                    app.download(request.response.Redirect);\n                });\n            });\n\n            $form.find(\"#bttnDelete\").setClick(function (event) {\n                app.alertBox({\n                    title: \"Delete?\",\n                    text: \"Are you sure you want to delete this file?\",\n                    type: \"");
                    // Writes the confirm icon value into the alert's type. The delete request
                    // starts only in the confirm callback.
                    Write(SweetAlertIcon.Confirm);
                    WriteLiteral("\",\n                    confirmButtonColor: \"#DD6B55\",\n                    confirmButtonText: \"Delete\",\n                    showCancelButton: true\n                }, function () {\n                    $form.addClass(\"disabled-delete\").formHandler().ajax({\n                        url: \"");
                    // During the request the form carries the class "disabled-delete". That class
                    // is removed when a response arrives, before Succes is checked, so it clears
                    // on failure too. On success, "close" is triggered with [true].
                    Write(Url.Action<FileStorageController>(c => c.DeleteFile(null)));
                    WriteLiteral("\"\n                    }).then(request => {\n                        $form.removeClass(\"disabled-delete\");\n                        \n                        if (!request.response.Succes) {\n                            app.alertBox(\"Oops\", (request.response.Error || ");
                    Write(Html.ScriptUnknownError());
                    // When Access is missing or empty, the Denied name takes its place, so the
                    // switch falls to its default branch.
                    WriteLiteral("), \"error\");\n                            return false;\n                        }\n\n                        $form.trigger(\"close\", [true]);\n                    });\n                });\n            });\n\n            $form.on(\"change\", function (event) {\n                const data = $form.formHandler().serialize();\n\n                switch (data.Access || \'");
                    // The case labels come from nameof, so renaming a FileStorageAccess
                    // member changes the strings compared here. The serialized Access value must
                    // carry the same member name text.
                    Write(nameof(FileStorageAccess.Denied));
                    WriteLiteral("\') {\n                    case \'");
                    // Write access enables all four buttons.
                    Write(nameof(FileStorageAccess.Write));
                    WriteLiteral("\':\n                        $form.find(\"#bttnDelete, #bttnRename, #bttnDownload, #bttnClose\").removeClass(\"disabled\");\n                        break;\n                    case \'");
                    // For example, with Access "Read" only Download and Close stay enabled, and
                    // Delete and Rename get the "disabled" class. The default branch leaves only
                    // Close enabled.
                    Write(nameof(FileStorageAccess.Read));
                    WriteLiteral("\':\n                        $form.find(\"#bttnDownload, #bttnClose\").removeClass(\"disabled\");\n                        $form.find(\"#bttnDelete, #bttnRename\").addClass(\"disabled\");\n                        break;\n                    default:\n                        $form.find(\"#bttnClose\").removeClass(\"disabled\");\n                        $form.find(\"#bttnDelete, #bttnRename, #bttnDownload\").addClass(\"disabled\");\n                        break;\n                }\n            });\n        });\n    ");
                }
                );
                // The script helper is created and attached after its body lambda is registered.
                // Its Type is set from the shared static attribute, which holds "text/javascript".
                __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.ScriptTagHelper>();
                __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper);
                __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper.Type = (string)__tagHelperAttribute_0.Value;
                __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_0);
                // RunAsync processes the element. When no helper has changed the content,
                // SetOutputContentAsync runs the body lambda so the script text gets into the
                // output.
                await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
                if (!__tagHelperExecutionContext.Output.IsContentModified)
                {
                    await __tagHelperExecutionContext.SetOutputContentAsync();
                }
                // Writes the finished script element into the form's body scope. End then pops the
                // script context, and __tagHelperExecutionContext returns to the form's context.
                Write(__tagHelperExecutionContext.Output);
                __tagHelperExecutionContext = __tagHelperScopeManager.End();
                WriteLiteral("\n");
            }
            );
            // The form helper and RenderAtEndOfFormTagHelper are both attached to the form
            // context. The "editor" class is passed as a plain HTML attribute, not as a helper
            // property.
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
        /// <summary>
        /// The RazorInject properties are set by the view activator before ExecuteAsync runs, so
        /// Url and Html are available throughout rendering.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::QuaraNo.Cms.CmsRequestContext RequestContext { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<global::QuaraNo.Cms.FileStorage.SimpleFileStorageNodeModel> Html { get; private set; }
        /// <summary>
        /// These attribute instances are static and read-only, so every render of this page shares
        /// them.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("type", "text/javascript", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_1 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("class", new global::Microsoft.AspNetCore.Html.HtmlString("editor"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
    }
}
#pragma warning restore 1591
