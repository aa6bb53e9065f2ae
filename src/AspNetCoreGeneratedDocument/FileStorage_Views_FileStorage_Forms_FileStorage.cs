/*
 * Renders a form with class "editor" that holds a filter placeholder, an auto-loading list and an
 * inline script for a file-storage browser. The script resolves a filter form, fetches directory
 * contents by AJAX, rebuilds breadcrumbs and browser history, and fills the list. It also wires
 * buttons for upload, new directory, delete, purge, permissions, level up and close. ExecuteAsync
 * opens a form tag-helper scope whose body opens a nested script scope. Both scopes share one
 * execution-context field, which End() restores in reverse order. Action URLs, enum names and
 * helper output are written into the script text between the literal pieces.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line default
    using System;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Localization;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.TagHelpers;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using QuaraNo.Cms;
    using QuaraNo.Cms.Html;
    #line hidden

    // The two checksum attributes attach SHA-256 hashes for the view file and for _ViewImports.
    // The metadata attribute gives the view identifier the Razor hosting runtime uses to find this
    // page.
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"27a569176100add248d7ea53f3bfc19ba3435399c8d16eaa5a1b3ec9c0daaefa", @"/FileStorage/Views/FileStorage/Forms/FileStorage.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"8a3a3d72c37e6411425b015a369f6e45d314f63cb6794feb8e0fc192fff2027b", @"/FileStorage/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/FileStorage/Views/FileStorage/Forms/FileStorage.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class FileStorage_Views_FileStorage_Forms_FileStorage : Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    #nullable disable
    {
        /// <summary>
        /// Shared by every render, this is the type="text/javascript" attribute for the script
        /// element. It is assigned to the ScriptTagHelper and recorded on its context further down.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("type", "text/javascript", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// The class value is an HtmlString, so it is written as is and not HTML-encoded again. It
        /// is added as a plain HTML attribute to the outer form, giving the rendered form
        /// class="editor".
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_1 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("class", new global::Microsoft.AspNetCore.Html.HtmlString("editor"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// Holds whichever tag-helper scope is currently open. Begin replaces it with the nested
        /// script context, and End hands back the form context. The form-level calls after the body
        /// depend on that restore.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        /// <summary>
        /// Runs every tag helper added to a context. The same runner serves both the form scope and
        /// the script scope.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        private string __tagHelperStringValueBuffer;
        /// <summary>
        /// Backing field for the lazily built scope manager. It stays null until the first access
        /// within a render.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// Built on first use because it needs this page's StartTagHelperWritingScope and
        /// EndTagHelperWritingScope. Those methods redirect Write calls into a buffer while a tag's
        /// body is being captured.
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
        /// Tag helper instances are stored in fields so the code after each body can set properties
        /// and add them to the matching context. CreateTagHelper makes fresh ones on each render.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.ScriptTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper;
        #pragma warning disable 1998
        /// <summary>
        /// Order matters here. The form scope is opened with a body delegate, its tag helpers run,
        /// and only then is the body executed to produce child content. The script scope is
        /// therefore opened and closed inside the form's content, and the form context is used
        /// again after End returns.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // The id string only labels this tag-helper instance for the scope manager. The lambda
            // is the form body, which is run later when its content is requested.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("form", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "27a569176100add248d7ea53f3bfc19ba3435399c8d16eaa5a1b3ec9c0daaefa11184", async() => {
                // The .filter div is a placeholder that the script swaps for the resolved filter
                // form. The ul.overview list is the target for the auto-load list bound to $ul
                // further down.
                WriteLiteral("\n    <div class=\"filter\"></div>\n\n    <div class=\"container\">\n        <ul class=\"overview autoload\"></ul>\n    </div>\n\n    ");
                // Begins the nested script scope inside the form body. Everything written until
                // its lambda ends becomes the script element's content.
                __tagHelperExecutionContext = __tagHelperScopeManager.Begin("script", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "27a569176100add248d7ea53f3bfc19ba3435399c8d16eaa5a1b3ec9c0daaefa11595", async() => {
                    // The code inside $(function) runs once the DOM is ready. Every later lookup,
                    // such as .filter and ul.overview, is relative to $form.
                    WriteLiteral("\n        \"use strict\";\n\n        $(function () {\n            const $form = $(\"");
                    // ScriptUID output is placed inside JavaScript double quotes and used as the
                    // jQuery selector for the form. It must not contain an unescaped double quote.
                    Write(global::QuaraNo.Cms.Html.ScriptUIDExtensions.ScriptUID(Html, "form"));
                    // The form's data source is read once here. getData reads it again at the end
                    // to pick the first node to show. settings supplies ActionOnClickFile for file
                    // clicks.
                    WriteLiteral("\");\n            const data = $form.dataSource();\n            const settings = $form.formHandler().options.settings;\n            const $divFilter = $form.find(\".filter\");\n            const $ul = $form.find(\"ul.overview\");\n            const baseUrl = \"");
                    // The FileStorage action URL built with a null argument serves as the base
                    // path. Breadcrumb hrefs and pushed history URLs append the virtual folder
                    // path to it, for example baseUrl + "/docs/img".
                    Write(Url.Action<global::QuaraNo.Cms.FileStorage.Controllers.FileStorageController>(c => c.FileStorage(null)));
                    // showCloseButton is true only when the option is strictly true; "true" or 1
                    // hide the close container. On popstate the saved state is merged over the
                    // root defaults {FkNode: null, Name: "/"} and loaded with navigation.back, so
                    // going back never pushes a new history entry. breadcrumbs skips nodes whose
                    // FkNode is falsy when building the path. For nodes [root, {FkNode:5,
                    // Name:"a"}, {FkNode:9, Name:"b"}] the links point to baseUrl, baseUrl/a and
                    // baseUrl/a/b, and "/a/b" is returned.
                    WriteLiteral("\";\n            const showCloseButton = $form.formHandler().options.showCloseButton === true;\n\n            const getData = function () {\n                return $form.dataSource();\n            };\n\n            $form.resolveForm(\"fileStorageFilter\")\n                .then(function (form) {\n                    const $formFilter = form.create();\n                    $divFilter.replaceWith($formFilter);\n\n                    $form.on(\"onPopState\", function (event, state) {\n                        event.preventDefault();\n\n                        if (state) {\n                            let node = $.extend({FkNode: null, Name: \"/\"}, state);\n                            navigation.back(node);\n                        }\n                    });\n\n                    const $breadcrumbs = $formFilter.find(\".breadcrumbs\");\n                    const navigation = {\n                        breadcrumbs: function (nodes) {\n                            const $me = $breadcrumbs.empty();\n                            let path = \"\";\n\n                            $.each(nodes, function (index, node) {\n               " +
                    "                 if (node.FkNode) {\n                                    path += \"/\" + node.Name;\n                                }\n\n                                let $li = $(\"<li />\")\n                                    .data(\"node\", node)\n                                    .append($(\"<a/>\")\n                                        .attr(\"href\", baseUrl + path)\n                                        .text(node.Name))\n                                    .setClick(function (event) {\n                                        navigation.navigateToNode($(this).data(\"node\"), true);\n                                    });\n\n                                $me.append($li);\n                            });\n\n                            return path;\n                        },\n                        currentNode: null,\n                        pushState: function (url, title, state) {\n                            $formFilter.trigger(\"pushState\", [url, title");
                    // navigateToNode puts the root node in front of the server path. currentNode
                    // is therefore the last path entry, or the root when Path is empty.
                    // Breadcrumbs are rebuilt on every load; state is pushed only when registerState is true.
                    // reload() without an argument reloads currentNode.
                    WriteLiteral(", state]);\n                        },\n                        reload: function (node) {\n                            navigation.back(node || this.currentNode);\n                        },\n                        navigateToNode: function (node, registerState) {\n                            let me = this;\n\n                            navigation.load(node, function (response) {\n                                navigation.fill(response);\n\n                                let data = response.Data;\n                                let path = response.FormData.Path;\n                                let nodes = [{FkNode: null, Name: \"/\"}].concat(path || []);\n\n                                me.currentNode = nodes[nodes.length - 1];\n\n                                let virtualPath = navigation.breadcrumbs(nodes);\n                                if (registerState) {\n                                    navigation.pushState(baseUrl + virtualPath, virtualPath, me.currentNode);\n                                }\n     ");
                    // levelUp reads the node stored on each breadcrumb item, reverses the list and
                    // takes the second entry as the parent. For breadcrumbs root, a, b it
                    // navigates to a and pushes state. back loads a node without touching history.
                    // load disables the filter's inner form until the request finishes.
                    WriteLiteral("                       });\n                        },\n                        levelUp: function () {\n                            let node, nodes = $breadcrumbs.find(\"li\").map(function () {\n                                return $(this).data(\"node\");\n                            }).toArray().reverse();\n                            if (nodes.length > 0 && (node = nodes.slice(1)[0]) !== null) {\n                                navigation.navigateToNode(node, true);\n                            }\n                        },\n                        back: function (node) {\n                            navigation.navigateToNode(node, false);\n                        },\n                        load: function (node, onSucces) {\n                            const $me = $(this).data(\"pathNode\", node);\n                            const $ul = $me.find(\".overview\").empty();\n                            const $form = $formFilter.find(\"> form\").addClass(\"disabled\");\n\n                            app.ajax({\n              ");
                    WriteLiteral("                  url: \"");
                    // GetDirectory receives the node object itself as request data. Its response
                    // must provide Succes, Data (Access, Admin, Template, Content) and
                    // FormData.Path.
                    Write(Url.Action<global::QuaraNo.Cms.FileStorage.Controllers.FileStorageController>(c => c.GetDirectory(null)));
                    // The filter form is re-enabled on every response. On failure the alert shows
                    // the server error or a fallback, and onSucces is not called. fill,
                    // currentNode and the breadcrumbs therefore keep their previous values.
                    WriteLiteral("\",\n                                data: node\n                            }).then(request => {\n                                $form.removeClass(\"disabled\");\n\n                                if (!request.response.Succes) {\n                                    app.alertBox(\"Oops\", (request.response.Error || ");
                    // The fallback is written bare after "||", so ScriptUnknownError must produce
                    // a complete JavaScript expression, such as a quoted string.
                    Write(global::QuaraNo.Cms.Html.ClientScriptsExtensions.ScriptUnknownError(Html));
                    WriteLiteral("), \"");
                    // The danger icon value is written between double quotes as the alert type.
                    Write(global::QuaraNo.Cms.SweetAlertIcon.eDANGER);
                    // The style id comes from autoload.options.flexrowStyleId, or else "flexrow_"
                    // plus the list id. For a list id "files" that gives "flexrow_files", with
                    // rules scoped to "#files". An existing style element with that id is emptied
                    // and reused; if none exists, one is inserted just before the list.
                    WriteLiteral("\");\n                                    return false;\n                                }\n\n                                onSucces(request.response);\n                            });\n                        },\n                        replaceFlexRowsStyling: function ($ul, id, autoload, template) {\n                            let styleId = autoload.options.flexrowStyleId || \"flexrow_{0}\".format(id);\n                            let $style = $(\"#\" + styleId).empty();\n                            let style = autoload.renderFlexrowsStyle(\"#\" + id, template);\n\n                            if (!$style || $style.length === 0) {\n                                $ul.before($style = $(`<style/>`).attr(\"id\", styleId));\n                            }\n                            $style.text(style);\n                        },\n                        autoload: null,\n                        template: null,\n                        fill: function (response) {\n                            let autoload,\n   ");
                    // write is true only when Access equals the Write value. A missing Access
                    // falls back to the Denied value, so an empty response leaves the write
                    // buttons disabled.
                    WriteLiteral("                             write = (response.Data.Access || \"");
                    Write(global::QuaraNo.Cms.FileStorage.Entities.FileStorageAccess.Denied);
                    WriteLiteral("\") === \"");
                    Write(global::QuaraNo.Cms.FileStorage.Entities.FileStorageAccess.Write);
                    // Write buttons are disabled without write access. Permissions and recycle are
                    // hidden unless Admin is strictly true. The list gets a unique id if it has
                    // none, so the flexrow style can target it. autoload is the instance stored
                    // under "autoloadmore" on the list. A template sent by the server takes
                    // precedence over the autoload default.
                    WriteLiteral("\",\n                                id = $ul.attr(\"id\");\n\n                            if (!id) {\n                                $ul.attr(\"id\", (id = app.uniqueId(\"ul\")));\n                            }\n\n                            $formFilter.find(\"#bttnPlus, #bttnAddDirectory, #bttnDelete, #bttnRecycle\")\n                                .toggleClass(\"disabled\", !write);\n                            $formFilter.find(\"#bttnPermissions, #bttnRecycle\")\n                                .toggleClass(\"hide\", !((response.Data.Admin || false) === true));\n\n                            $ul.empty();\n\n                            navigation.autoload = autoload = $ul.data(\"autoloadmore\");\n                            navigation.template = response.Data.Template || autoload.options.template;\n\n                            if (id) {\n                                navigation.replaceFlexRowsStyling($ul, id, autoload, navigation.template);\n                            }\n\n                            let tempAutoload = ");
                    // Content entries are rendered in order with the chosen template and appended
                    // after the list is emptied. updateElement renders replacement data as a
                    // hidden, viewhide-marked item, so it stays out of view while the details
                    // editor is open. showDetails first sends "close" to any editor forms in the
                    // same list, so only one stays open.
                    WriteLiteral(@"$.extend({}, autoload);
                            if (!tempAutoload.options) tempAutoload.options = {};
                            tempAutoload.options.template = response.Data.Template || autoload.options.template;

                            $.each(response.Data.Content, function () {
                                let data = this;
                                let $li = autoload.renderListItem(data, tempAutoload, response.FormData);
                                $ul.append($li);
                            });
                        },
                        updateElement: function ($li, data, formData) {
                            let $update = navigation.autoload.renderListItem(data, navigation.autoload, formData);
                            $update.addClass(""hide"").addClass(""viewhide"");
                            $li.replaceWith($update);
                        },
                        showDetails: function ($li) {
                            $li.parent().find(""form.editor"").trigger(""close"");

                            let data = $li.dataSource();
                            $form.resolveForm(""fileStorageDetailsTabs"").then(function (fileStorageDetailsTabs) {
                                let $fileStorageDetai");
                    // sourceUpdate swaps the original item for freshly rendered data. close with a
                    // truthy reload reloads the current folder. Otherwise it unhides every
                    // viewhide item in the list and removes the editor's wrapper item.
                    WriteLiteral(@"lsTabs = fileStorageDetailsTabs.create({
                                    data: data,  // response.Data,
                                    // formData: response.FormData,
                                    validation: true,
                                    trackChanges: true,
                                    events: {
                                        sourceUpdate: function (event, data) {
                                            event.preventDefault();
                                            event.stopPropagation();
                                            navigation.updateElement($li, data);
                                        },
                                        close: function (event, reload) {
                                            event.preventDefault();
                                            event.stopPropagation();

                                            if (reload) {
                                                navigation.reload();
                                            } else {
                                                $li.closest(""ul"").find("".viewhide"")
                                                    .removeClass(""viewhide"")
                                                    .removeClass(""hide"");
                       ");
                    // The original item is hidden and the editor goes into a new li.editor right
                    // after it, which is the wrapper removed on close. onRenderViewDone runs for
                    // each rendered item and decorates the first span that is not the hover menu.
                    WriteLiteral(@"                         $(this).parent().remove();
                                            }
                                        }
                                    }
                                });

                                $li.addClass(""hide"").addClass(""viewhide"");
                                $li.after($(""<li />"").addClass(""editor"").append($fileStorageDetailsTabs));
                            });
                        }
                    }

                    const overview = {
                        onRenderViewDone: function ($li) {
                            let data = $li.dataSource();
                            let $span = $li.find(""span:not(.hoverMenu)"").eq(0);
                            // var isDir = false;

                            switch (data.NodeType) {
                                case """);
                    // ToString gives the enum member name, so NodeType from the server must match
                    // that name exactly for the case to apply.
                    Write(global::QuaraNo.Cms.FileStorage.Entities.eFileStorageNodeType.Dir.ToString());
                    // A directory item navigates into itself on click and pushes a history entry.
                    // Only directories get the folder icon and the "dir" class.
                    WriteLiteral("\":\n                                    $li.addClass(\"dir\")\n                                        .addClass(\"clickable\")\n                                        .setClick(function (event) {\n                                            let data = $(this).dataSource();\n                                            navigation.navigateToNode(data, true);\n                                        });\n                                    $span.prepend(\"<i class=\'icon-folder-empty\'/>\");\n                                    break;\n                                case \"");
                    // The file case compares against the File member name the same way.
                    Write(global::QuaraNo.Cms.FileStorage.Entities.eFileStorageNodeType.File.ToString());
                    // jQuery's trigger returns the jQuery object, which is truthy. So when
                    // hasEvent reports an onSelect handler, the outer form handles the click, and
                    // overview.onSelect runs only otherwise. The "details" handler exists only on
                    // file items and ignores disabled ones.
                    WriteLiteral("\":\n                                    $li.addClass(\"clickable\")\n                                        .setClick(function (event) {\n                                            let $li = $(this);\n                                            // var data = $li.dataSource();\n                                            // $formFilter.trigger(\"onSelect\", [$li]);\n\n                                            ($form.hasEvent(\"onSelect\") && $form.trigger(\"onSelect\", [$li.dataSource()])) ||\n                                            overview.onSelect($li);\n                                        })\n                                        .on(\"details\", function (event) {\n                                            event.preventDefault();\n                                            event.stopPropagation();\n                                            if ($(this).isDisabled()) {\n                                                return false;\n                                            }\n                      ");
                    // Only file items reach showDetails through this handler, so hover-menu
                    // details on a directory do nothing. ActionOnClickFile decides between showing
                    // details and downloading.
                    WriteLiteral(@"                      let $li = $(this);
                                            navigation.showDetails($li);
                                        });
                                    break;
                            }
                        },
                        onSelect: function ($li) {
                            if ($(this).isDisabled()) {
                                return false;
                            }

                            // use settings
                            switch ((settings && settings.ActionOnClickFile) || """);
                    // When settings or ActionOnClickFile is missing, the switch falls back to the
                    // Download member name.
                    Write(global::QuaraNo.Cms.FileStorage.Common.FileStorageViewSettings.FileNodeClickAction.Download.ToString());
                    WriteLiteral("\") {\n                                case \"");
                    // Only the Details name opens the details editor. Every other value, including
                    // unknown ones, falls to the default download branch.
                    Write(global::QuaraNo.Cms.FileStorage.Common.FileStorageViewSettings.FileNodeClickAction.Details.ToString());
                    // onDownload sends the item's own data source as the request data.
                    WriteLiteral("\":\n                                    overview.onClickDetails($li);\n                                    break;\n                                default:\n                                    overview.onDownload($li);\n                                    break;\n                            }\n                        },\n                        onDownload: function ($li) {\n                            let data = $li.dataSource();\n\n                            app.ajax({\n                                url: \"");
                    // The DownloadFile response must carry Succes and, on success, a Redirect
                    // value.
                    Write(Url.Action<global::QuaraNo.Cms.FileStorage.Controllers.FileStorageController>(c => c.DownloadFile(null)));
                    WriteLiteral("\",\n                                data: data\n                            }).then(request => {\n                                if (!request.response.Succes) {\n                                    app.alertBox(\"Oops\", (request.response.Error || ");
                    Write(global::QuaraNo.Cms.Html.ClientScriptsExtensions.ScriptUnknownError(Html));
                    // On success, Redirect is handed to downloadInlineOrAttached. onClickDetails
                    // raises the "details" event that onRenderViewDone binds on file items.
                    WriteLiteral(@"), ""error"");
                                    return false;
                                }

                                app.downloadInlineOrAttached(request.response.Redirect);
                            });
                        },
                        onClickDetails: function ($li) {
                            $li.trigger(""details"");
                        }
                    };

                    ");
                    // The "$ul" template makes the auto-load helper target the script's $ul
                    // constant. InitialLoad(false) keeps it from fetching by itself, so items
                    // appear only through navigation.fill. Name takes 75 and DateModified 25 of
                    // the row width, with the date right-aligned. The hover menu and
                    // OnRenderViewDone are wired to overview functions by name, so those names
                    // must exist when they are called.
                    Write(Html.AutoLoadMoreForm<global::QuaraNo.Cms.FileStorage.SimpleFileStorageNodeModel>(item => new global::Microsoft.AspNetCore.Mvc.Razor.HelperResult(async(__razor_template_writer) => { PushWriter(__razor_template_writer); WriteLiteral("$ul"); PopWriter(); })).InitialLoad(false).AddHeader(false).SetLayout(global::QuaraNo.Cms.Html.AutoloadMoreLayout.Flexrow).AddHoverMenu("Show details", "icon-ellipsis-vert", item => new global::Microsoft.AspNetCore.Mvc.Razor.HelperResult(async(__razor_template_writer) => { PushWriter(__razor_template_writer); WriteLiteral("overview.onClickDetails"); PopWriter(); })).AddTemplate(c => c.Name, "Name", width: 75, null, null, null, null, null, null, false, "150px").AddTemplate(c => c.DateModified, "Date", width: 25, displayTextAlign: global::QuaraNo.Cms.CssAlign.right, valueType: global::QuaraNo.Cms.Html.AutoLoadMoreTemplateValueType.DateModified).OnRenderViewDone(item => new global::Microsoft.AspNetCore.Mvc.Razor.HelperResult(async(__razor_template_writer) => { PushWriter(__razor_template_writer); WriteLiteral("overview.onRenderViewDone"); PopWriter(); })).Render());
                    // Closes the statement that holds the auto-load helper's output.
                    WriteLiteral(";\n\n");
                    // Write buttons start disabled and permissions hidden until the first fill
                    // sets them from the response. Adding a directory throws if no folder has been
                    // loaded yet. closeOnConfirm is false, so the prompt stays open while the
                    // request runs.
                    WriteLiteral("                    $formFilter.find(\"#bttnPlus, #bttnAddDirectory, #bttnDelete, #bttnRecycle\").addClass(\"disabled\");\n                    $formFilter.find(\"#bttnPermissions\").addClass(\"hide\");\n                    $formFilter.data(\"pathNode\", null);\n\n                    $formFilter.find(\"#bttnAddDirectory\").setClick(function (event) {\n                        let currentNode = navigation.currentNode;\n                        if (!currentNode) {\n                            throw (\"Node is missing\");\n                        }\n\n                        app.alertBox({\n                            title: \"New directory\",\n                            text: \"Please provide the name of the new directory\",\n                            type: \"input\",\n                            showCancelButton: true,\n                            closeOnConfirm: false,\n                            animation: \"slide-from-top\",\n                            inputPlaceholder: \"New directory\",\n                            showLoaderOnConfirm: true\n                        }, ");
                    // inputValue false means the prompt was cancelled. An empty name shows an
                    // inline error and leaves the prompt open.
                    WriteLiteral(@"function (inputValue) {
                            if (inputValue === false) return false;
                            if (inputValue === """") {
                                swal.showInputError(""Please provide a name"");
                                return false
                            }

                            app.ajax({
                                url: """);
                    // DirectoryAdd receives the new name and the current node's FkNode.
                    Write(Url.Action<global::QuaraNo.Cms.FileStorage.Controllers.FileStorageController>(c => c.DirectoryAdd(null)));
                    // On failure, the error appears inside the open prompt. The alert call is
                    // inside a JavaScript line comment in the emitted script, so the values
                    // written next to it have no effect.
                    WriteLiteral("\",\n                                data: {\n                                    Name: inputValue,\n                                    FkNode: currentNode.FkNode\n                                }\n                            }).then(request => {\n                                if (!request.response.Succes) {\n                                    // app.alertBox(\"Oops\", (request.response.Error || ");
                    Write(global::QuaraNo.Cms.Html.ClientScriptsExtensions.ScriptUnknownError(Html));
                    WriteLiteral("), \"");
                    Write(global::QuaraNo.Cms.SweetAlertIcon.eDANGER);
                    // The fallback goes through the same ScriptUnknownError expression used by the
                    // other alerts.
                    WriteLiteral("\");\n                                    swal.showInputError((request.response.Error || ");
                    Write(global::QuaraNo.Cms.Html.ClientScriptsExtensions.ScriptUnknownError(Html));
                    // On success the prompt closes and the node returned by the server is loaded
                    // without pushing history. progressBar.update clamps to 0–100, so 130 gives
                    // width 100% and -5 gives 0%.
                    WriteLiteral("));\n                                    return false;\n                                }\n\n                                swal.close();\n                                navigation.reload(request.response.Data);\n                            });\n                        });\n                    });\n\n                    const progressBar = {\n                        $element: $formFilter.find(\".progressbar\"),\n                        $elementBar: $formFilter.find(\".progressbar > div\"),\n                        update: function (progress) {\n                            this.$element.removeClass(\"hide\")\n                            this.$elementBar.css({width: Math.min(100, Math.max(0, progress)) + \"%\"});\n                        },\n                        hide: function () {\n                            this.$element.addClass(\"hide\");\n                        },\n                        show: function () {\n                            this.$element.removeClass(\"hide\");\n                            this.$elementBar.css({width: \"0");
                    // show resets the bar to 0% before an upload starts. #bttnPlus becomes the
                    // upload trigger.
                    WriteLiteral("%\"});\n                        }\n                    }\n\n                    $formFilter.find(\"#bttnPlus\").uploadElement({\n                        url: \"");
                    Write(Url.Action<global::QuaraNo.Cms.FileStorage.Controllers.FileStorageController>(c => c.UploadTempFile(null)));
                    // Upload takes two requests: the files first go to a temporary upload, then
                    // AddFile attaches the returned file to the current folder. With
                    // singleFileUploads true, each selected file travels in its own request.
                    // maxFileSize equals the maximum request size of this context, and each
                    // response.Data[0] is passed to AddFile. The whole page body is the drop zone.
                    WriteLiteral("\",\n                        dropZone: $(\"body\"),\n                        singleFileUploads: true,\n                        maxFileSize: ");
                    // The size is written without quotes, so it must render as a plain JavaScript
                    // number.
                    Write(global::QuaraNo.Cms.CmsRequestContextAdditionalExtensions.MaxRequestSize(RequestContext));
                    // Each upload hides the bar once onDone fires. Attaching the file needs a
                    // loaded folder, and the handler throws if currentNode is null.
                    WriteLiteral(@",
                        accept: ""*/*"",
                        onStart: function () {
                            progressBar.show();
                        },
                        onProgress: function (progress) {
                            progressBar.update(progress);
                        },
                        onDone: function (response) {
                            progressBar.hide();

                            let file = response.Data[0];
                            let currentNode = navigation.currentNode;
                            if (!currentNode) {
                                throw (""Node is missing"");
                            }

                            app.ajax({
                                url: """);
                    Write(Url.Action<global::QuaraNo.Cms.FileStorage.Controllers.FileStorageController>(c => c.AddFile(null)));
                    // The bar is hidden again when the AddFile response arrives. On failure an
                    // alert is shown and the folder is not reloaded.
                    WriteLiteral("\",\n                                data: {\n                                    FkNode: currentNode.FkNode,\n                                    File: file\n                                }\n                            }).then(request => {\n                                progressBar.hide();\n\n                                if (!request.response.Succes) {\n                                    app.alertBox(\"Oops\", (request.response.Error || ");
                    Write(global::QuaraNo.Cms.Html.ClientScriptsExtensions.ScriptUnknownError(Html));
                    WriteLiteral("), \"");
                    Write(global::QuaraNo.Cms.SweetAlertIcon.eDANGER);
                    // On success the node returned by AddFile is reloaded without a history entry.
                    // onFinish hides the bar even if onDone never ran. Delete acts on the folder
                    // currently shown.
                    WriteLiteral("\");\n                                    return false;\n                                }\n\n                                navigation.reload(request.response.Data);\n                            });\n                        },\n                        onFinish: function () {\n                            progressBar.hide();\n                        }\n                    });\n\n                    $formFilter.find(\"#bttnDelete\").setClick(function (event) {\n                        let current = navigation.currentNode;\n\n                        app.alertBox({\n                            title: \"Delete?\",\n                            text: \"Are you sure you want to delete this directory? All content underneath will also be deleted.\",\n                            type: \"");
                    Write(global::QuaraNo.Cms.SweetAlertIcon.eWARNING);
                    // DeleteDirectory receives only the current folder's FkNode.
                    WriteLiteral("\",\n                            showCancelButton: true,\n                            confirmButtonColor: \"#ff0000\",\n                            showLoaderOnConfirm: true,\n                        }, function () {\n                            app.ajax({\n                                url: \"");
                    Write(Url.Action<global::QuaraNo.Cms.FileStorage.Controllers.FileStorageController>(c => c.DeleteDirectory(null)));
                    // This request uses onSucces and onError callbacks instead of then. On success
                    // it navigates to response.Data with a pushed history entry, then closes the
                    // confirm dialog. On error the confirm dialog is not closed by this code.
                    WriteLiteral("\",\n                                data: {\n                                    FkNode: current.FkNode\n                                },\n                                onSucces: function (response) {\n                                    //$form.trigger(\"parent\");\n                                    navigation.navigateToNode(response.Data, true);\n                                    swal.close();\n                                },\n                                onError: function (response) {\n                                    app.alertBox(\"Oops\", response.Error || \"Ununknown error occured\", \"");
                    Write(global::QuaraNo.Cms.SweetAlertIcon.eDANGER);
                    // The permissions form gets the current node as data and closes its own
                    // overlay on close. Nothing is reloaded afterwards.
                    WriteLiteral("\");\n                                }\n                            });\n                        });\n                    });\n\n                    $formFilter.find(\"#bttnPermissions\").setClick(function (event) {\n                        let node = navigation.currentNode;\n\n                        $formFilter.resolveForm(\"fileStoragePermissions\")\n                            .then(function (form) {\n                                form.create({\n                                    data: node,\n                                    validation: true,\n                                    trackChanges: true,\n                                    events: {\n                                        close: function (event, data) {\n                                            event.preventDefault();\n                                            event.stopPropagation();\n                                            $(this).overlay().close();\n                                        }\n                                    }\n                             ");
                    // The overlay resolves forms through $form and uses the full-height class.
                    // Purge asks for confirmation and then acts on currentNode, read when the user
                    // confirms.
                    WriteLiteral("   })\n                                .overlay({formResolver: $form, autoSize: false, additionClasses: \"full-height\"})\n                                .show();\n                            });\n                    });\n\n                    $formFilter.find(\"#bttnRecycle\").setClick(function (event) {\n                        app.alertBox({\n                            title: \"Purge?\",\n                            text: \"Are you sure you want to purge this directory? All deleted content will be removed permanently\",\n                            type: \"");
                    Write(global::QuaraNo.Cms.SweetAlertIcon.eWARNING);
                    // disabled-recycle stays on the outer form until the purge request answers,
                    // whether it succeeds or fails.
                    WriteLiteral("\",\n                            showCancelButton: true,\n                        }, function () {\n                            let node = navigation.currentNode;\n                            $form.addClass(\"disabled-recycle\");\n\n                            app.ajax({\n                                url: \"");
                    Write(Url.Action<global::QuaraNo.Cms.FileStorage.Controllers.FileStorageController>(c => c.PurgeDirectory(null)));
                    // PurgeDirectory receives only the FkNode of the current folder.
                    WriteLiteral("\",\n                                data: {\n                                    FkNode: node.FkNode\n                                }\n                            }).then(request => {\n                                $form.removeClass(\"disabled-recycle\");\n\n                                if (!request.response.Succes) {\n                                    app.alertBox(\"Oops\", (request.response.Error || ");
                    Write(global::QuaraNo.Cms.Html.ClientScriptsExtensions.ScriptUnknownError(Html));
                    // After a successful purge the current folder is reloaded. The close button
                    // raises "close" on the outer form. The start node is the form's data source,
                    // and it is loaded with a history entry.
                    WriteLiteral("), \"error\");\n                                    return false;\n                                }\n\n                                navigation.reload();\n                            });\n                        });\n                    });\n\n                    $formFilter.find(\"#bttnLevelUp\").setClick(function (event) {\n                        navigation.levelUp();\n                    });\n\n                    $formFilter.find(\"#bttnClose\")\n                        .setClick(function (event) {\n                            $form.trigger(\"close\");\n                        })\n                        .parents().find(\".close-container\").toggleClass(\"hide\", !showCloseButton);\n\n                    //fkNode\n                    let node = getData(); //{ FkNode: startNode };\n                    navigation.navigateToNode(node, true);\n                });\n        });\n    ");
                });
                // The script tag helper is created once the script body lambda has been set up
                // with Begin. Its Type comes from the shared attribute.
                __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.ScriptTagHelper>();
                __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper);
                __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper.Type = (string)__tagHelperAttribute_0.Value;
                // Recording the attribute makes the rendered script element carry
                // type="text/javascript".
                __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_0);
                await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
                // If no tag helper set content, SetOutputContentAsync runs the script body lambda
                // now, which writes all the script text.
                if (!__tagHelperExecutionContext.Output.IsContentModified)
                {
                    await __tagHelperExecutionContext.SetOutputContentAsync();
                }
                Write(__tagHelperExecutionContext.Output);
                // End closes the script scope and puts the form context back into the shared
                // field, still inside the form body.
                __tagHelperExecutionContext = __tagHelperScopeManager.End();
                WriteLiteral("\n");
            });
            // The FormTagHelper and the RenderAtEndOfFormTagHelper are added to the form context
            // opened at the start. The second one writes content queued for the end of the form,
            // such as hidden inputs from checkbox helpers.
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper);
            __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper);
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_1);
            // The form tag helpers run before the form body exists; the body only runs inside
            // SetOutputContentAsync when they leave the content unchanged.
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            // Closes the outermost scope, leaving no tag-helper context open after the page
            // renders.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
        }
        #pragma warning restore 1998
        /// <summary>
        /// Razor sets these injected properties before ExecuteAsync runs. RequestContext supplies
        /// MaxRequestSize for the upload limit.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public QuaraNo.Cms.CmsRequestContext RequestContext { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IUrlHelper Url { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IViewComponentHelper Component { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IJsonHelper Json { get; private set; } = default!;
        /// <summary>
        /// Html is passed to ScriptUID, ScriptUnknownError and AutoLoadMoreForm.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; } = default!;
        #nullable restore
    }
}
#pragma warning restore 1591
