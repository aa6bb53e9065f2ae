/*
 * Renders the file storage page: it declares the client scripts it needs, writes a container div
 * with a per-request id, and places a script inside that div. When the DOM is ready, the script
 * registers named dynamic forms on the container, including any tab forms added by extensions. It
 * then resolves the "fileStorage" form, builds it from the node data and the stored settings, and
 * appends it. The `containerId` string ties the markup to the script, and the script body only
 * runs when the tag helper asks for its content.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.AspNetCore.Razor.Runtime.TagHelpers;
using Microsoft.AspNetCore.Razor.TagHelpers;
using QuaraNo.Cms.FileStorage;

namespace AspNetCoreGeneratedDocument
{
    [Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadata("Identifier", "/FileStorage/Views/FileStorage/FileStorage.cshtml")]
    internal sealed class FileStorage_Views_FileStorage_FileStorage : RazorPage<object>
    {
        /// <summary>
        /// Shared by every instance: it sets the ScriptTagHelper's `Type` and is also added to the
        /// rendered tag's attributes.
        /// </summary>
        private static readonly TagHelperAttribute __tagHelperAttribute_0 = new TagHelperAttribute("type", "text/javascript", HtmlAttributeValueStyle.DoubleQuotes);

        /// <summary>
        /// Holds the tag helper context that is currently open; `Begin` replaces it and `End` gives
        /// back the enclosing one.
        /// </summary>
        private TagHelperExecutionContext __tagHelperExecutionContext;
        private TagHelperRunner __tagHelperRunner = new TagHelperRunner();
        private TagHelperScopeManager __backed__tagHelperScopeManager;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.ScriptTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper;

        /// <summary>
        /// Created on first use and bound to the page's writing-scope callbacks, so tag content is
        /// buffered apart from the main output.
        /// </summary>
        private TagHelperScopeManager __tagHelperScopeManager
        {
            get
            {
                if (__backed__tagHelperScopeManager == null)
                {
                    __backed__tagHelperScopeManager = new TagHelperScopeManager(StartTagHelperWritingScope, EndTagHelperWritingScope);
                }
                return __backed__tagHelperScopeManager;
            }
        }

        /// <summary>
        /// Writes the script requirements first, then the container markup, then the script block
        /// that builds the form inside that container.
        /// </summary>
        public override async Task ExecuteAsync()
        {
            // Scripts:
            Write(Html.RequiresScript(eClientScript.RouteJs));
            WriteLiteral("\n");
            Write(Html.RequiresScript(eClientScript.JQuery));
            WriteLiteral("\n");
            Write(Html.RequiresScript(eClientScript.BootstrapTables));
            WriteLiteral("\n");
            Write(Html.RequiresScript(eClientScript.BootstrapTablesDndRows));
            WriteLiteral("\n");
            Write(Html.RequiresScript(eClientScript.BootstrapTablesCookie));
            WriteLiteral("\n");
            Write(Html.RequiresScript(eClientScript.JQueryCookie));
            WriteLiteral("\n");
            Write(Html.RequiresScript(eClientScript.DecoratorPattern));
            WriteLiteral("\n");

            // Used both as the div's `id` and in the script's `div#...` selector, which is how the
            // script finds its own container.
            string containerId = RequestContext.UniqueClientId();

            // `as uint?` yields null when `ViewBag.fkNode` is missing or holds another type;
            // `fkParent` is always null. For example, 42u gives fkNode 42 and fkParent null,
            // serialized into the script's `data` constant.
            var node = new { fkNode = ViewBag.fkNode as uint?, fkParent = default(uint?) };
            // The settings stored under the "FileStorage/Settings" key are passed to `form.create`
            // as `settings`.
            var _settings = RequestContext.GetService<CmsKeyValueStoreHelper>().Deserialize<FileStorageViewSettings>("FileStorage/Settings");

            WriteLiteral("<div");
            // Writes the `id` attribute from `containerId`, so the selector in the script matches
            // this element.
            BeginWriteAttribute("id", " id=\"", 791, "\"", 808, 1);
            WriteAttributeValue("", 796, containerId, 796, 12, false);
            EndWriteAttribute();
            WriteLiteral(">\n    ");
            // The lambda is the script tag's body; it is not written here but runs when content is
            // requested at the `SetOutputContentAsync` step below.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("script", TagMode.StartTagAndEndTag, "9b12e6ac11d4a7a855b98749925fff5575f28c2469fada65a24302495dd7d93913606", async () => {
                // Stops the browser's default handling of drop and dragover anywhere in the
                // document, so a file dropped outside a drop target is not opened by the browser.
                WriteLiteral("\n        \"use strict\";\n\n        $(function () {\n            $(document).bind('drop dragover', function (e) {\n                e.preventDefault();\n            });\n\n            const $container = $(\"div#");
                Write(containerId);
                WriteLiteral("\");\n            const data = ");
                Write(Html.Serialize(node));
                // Each call registers form markup on the container under a name; of these names,
                // only "fileStorage" is resolved in this script.
                WriteLiteral(";\n\n            $container.registerForm(\"fileStorage\", ");
                Write(Html.DynamicForm<SimpleFileStoragePermissionsViewModel>("~/FileStorage/Views/FileStorage/Forms/FileStorage.cshtml"));
                WriteLiteral(");\n            $container.registerForm(\"fileStorageFilter\", ");
                Write(Html.DynamicForm<SimpleFileStoragePermissionsViewModel>("~/FileStorage/Views/FileStorage/Forms/FileStorageFilter.cshtml"));
                WriteLiteral(");\n            $container.registerForm(\"fileStorageDetailsTabs\", ");
                Write(Html.DynamicForm<SimpleFileStorageNodeModel>("~/FileStorage/Views/FileStorage/Forms/FileStorageDetailsTabs.cshtml"));
                WriteLiteral(");\n            $container.registerForm(\"fileStorageDetails\", ");
                Write(Html.DynamicForm<SimpleFileStorageNodeModel>("~/FileStorage/Views/FileStorage/Forms/FileStorageDetails.cshtml"));
                WriteLiteral(");\n            $container.registerForm(\"fileStoragePermissions\", ");
                Write(Html.DynamicForm<SimpleFileStoragePermissionsViewModel>("~/FileStorage/Views/FileStorage/Forms/Permissions.cshtml"));
                WriteLiteral(");\n            $container.registerForm(\"fileStoragePermissionsDetails\", ");
                Write(Html.DynamicForm<SimpleFileStoragePermissionsModel>("~/FileStorage/Views/FileStorage/Forms/PermissionsDetails.cshtml"));
                WriteLiteral(");\n            $container.registerForm(\"fileStorageOwnershipRole\", ");
                Write(Html.DynamicForm<FileStorageOwnershipRoleModel>("~/FileStorage/Views/FileStorage/Forms/OwnershipRole.cshtml"));
                WriteLiteral(");\n            $container.registerForm(\"fileStorageRename\", ");
                // Rename and revisions use the form overload that takes no model type argument.
                Write(Html.DynamicForm("~/FileStorage/Views/FileStorage/Forms/FileStorageRename.cshtml"));
                WriteLiteral(");\n            $container.registerForm(\"fileStorageRevisions\", ");
                Write(Html.DynamicForm("~/FileStorage/Views/FileStorage/Forms/FileStorageRevisions.cshtml"));
                WriteLiteral(");\n");

                // Tab extensions registered for `SimpleFileStorageNodeModel` are turned into form
                // references, so extensions can add their own tabs.
                List<TabContainer> extenders = _cmsExtenderService.GetTabExtensions(typeof(SimpleFileStorageNodeModel));
                List<FormReferenceModel> forms = extenders.GetFormsWithReference(Html);

                WriteLiteral("            let extenders = ");
                // If the serialized list comes out as null, the `|| []` in the script makes the
                // loop register nothing.
                Write(Html.Serialize(forms));
                WriteLiteral(@" || [];
            for (let i = 0; i < extenders.length; i++) {
                let tab = extenders[i];
                $container.registerForm(tab.reference, tab.dynamicForm);
            }

            $container.resolveForm(""fileStorage"").then(function (form) {
                const $form = form.create({
                    data: data,
                    settings: ");
                Write(Html.Serialize(_settings));
                // `pushState` cancels the form's default handling and records the state in browser
                // history. Assigning `window.onpopstate` replaces any earlier handler; entries
                // with no state are ignored, and the rest are passed to the form as an
                // `onPopState` event.
                WriteLiteral(@",
                    events: {
                        // Custom handling of select file 
                        // onSelect: function (event, $li) {},
                        pushState: function (event, url, title, state) {
                            event.preventDefault();
                            window.history.pushState(state, title, url);
                        }
                    }
                });

                $container.append($form);

                window.onpopstate = function (event) {
                    if (event.state) {
                        let state = event.state;

                        if (state) {
                            $form.trigger(""onPopState"", [state]);
                        }
                    }
                };
            });
        });
    ");
            });
            // Creates the ScriptTagHelper, adds it to the open context and sets its `Type` from
            // the shared attribute.
            __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.ScriptTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper);
            __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper.Type = (string)__tagHelperAttribute_0.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_0);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            // If no tag helper changed the content, this renders the lambda body above as the
            // script's content.
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            // Closes the script scope, restoring the previous context before the closing div is
            // written.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            WriteLiteral("\n</div>");
        }

        /// <summary>
        /// Set by the view activator; used to fetch tab extensions for the node model.
        /// </summary>
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public ICmsExtenderService _cmsExtenderService { get; private set; }
        /// <summary>
        /// Supplies the container id and the key-value store service used for the settings.
        /// </summary>
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public QuaraNo.Cms.CmsRequestContext RequestContext { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IUrlHelper Url { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IViewComponentHelper Component { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IJsonHelper Json { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<object> Html { get; private set; }
    }
}
