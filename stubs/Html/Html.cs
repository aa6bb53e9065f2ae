// Stand-in for the portal's Html helpers (QuaraNo.Cms.Html): each renders just what the client stand-in (Client/cms.js) reads.
using System.Linq.Expressions;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace QuaraNo.Cms.Html
{
    public enum eClientScript
    {
        RouteJs,
        JQuery,
        JQueryCookie,
        BootstrapTables,
        BootstrapTablesDndRows,
        BootstrapTablesCookie,
        DecoratorPattern,
        IconFont,
        FormHandler,
        RichDropdown,
        DataTime,
        CMS,
    }

    public enum AutoloadMoreLayout
    {
        Flexrow,
    }

    public enum AutoLoadMoreTemplateValueType
    {
        DateModified,
    }

    /// <summary>A column of an autoload list.</summary>
    public class AutoLoadMoreTemplateItemModel
    {
        public string Field { get; set; }
        public string Title { get; set; }
        public int? Width { get; set; }
        public CssAlign? DisplayTextAlign { get; set; }
        public AutoLoadMoreTemplateValueType? ValueType { get; set; }
        public string MinWidth { get; set; }
    }

    public static class HtmlHelperExtensions
    {
        private static readonly JsonSerializerSettings settings = new()
        {
            Converters = { new StringEnumConverter() },
            StringEscapeHandling = StringEscapeHandling.EscapeHtml,
        };

        public static CmsRequestContext RequestContext(this IHtmlHelper html) => html.ViewContext.HttpContext.RequestServices.GetRequiredService<CmsRequestContext>();

        /// <summary>The layout loads every client script that the stand-in has, so nothing is added here.</summary>
        public static IHtmlContent RequiresScript(this IHtmlHelper html, eClientScript script) => HtmlString.Empty;

        /// <summary>The value as a JavaScript literal.</summary>
        public static IHtmlContent Serialize(this IHtmlHelper html, object value) => new HtmlString(JsonConvert.SerializeObject(value, settings));

        /// <summary>A form for the client: the view rendered with a blank model, as {html: "..."}; the client gives each copy its own uid.</summary>
        public static IHtmlContent DynamicForm<T>(this IHtmlHelper html, string viewPath) where T : new() => Form(html, viewPath, new T());

        public static IHtmlContent DynamicForm(this IHtmlHelper html, string viewPath) => Form(html, viewPath, null);

        private static IHtmlContent Form(IHtmlHelper html, string viewPath, object model)
        {
            using var writer = new StringWriter();
            var viewData = new ViewDataDictionary<object>(html.ViewData, model);
            html.Partial(viewPath, model, viewData).WriteTo(writer, HtmlEncoder.Default);
            return html.Serialize(new { html = writer.ToString() });
        }

        public static AutoLoadMoreFormBuilder<T> AutoLoadMoreForm<T>(this IHtmlHelper html, Func<object, HelperResult> element) => new(element);

        internal static string Name<TModel, TValue>(Expression<Func<TModel, TValue>> expression)
        {
            var body = expression.Body is UnaryExpression unary ? unary.Operand : expression.Body;
            return ((MemberExpression)body).Member.Name;
        }

        private static string Value<TModel, TValue>(IHtmlHelper<TModel> html, Expression<Func<TModel, TValue>> expression)
        {
            var model = html.ViewData.Model;
            return model == null ? null : Convert.ToString(expression.Compile()(model));
        }

        private static IHtmlContent Tag(string tag, string name, object htmlAttributes, string text = null, bool selfClosing = false)
        {
            var builder = new TagBuilder(tag);
            builder.MergeAttributes(HtmlHelper.AnonymousObjectToHtmlAttributes(htmlAttributes));
            builder.MergeAttribute("name", name);
            builder.MergeAttribute("id", name);
            builder.TagRenderMode = selfClosing ? TagRenderMode.SelfClosing : TagRenderMode.Normal;
            if (text != null)
            {
                builder.InnerHtml.Append(text);
            }
            return builder;
        }

        public static IHtmlContent CmsLabelFor<TModel, TValue>(this IHtmlHelper<TModel> html, Expression<Func<TModel, TValue>> expression)
        {
            var label = new TagBuilder("label");
            label.MergeAttribute("for", Name(expression));
            label.InnerHtml.Append(Name(expression));
            return label;
        }

        public static IHtmlContent CmsHidden<TModel, TValue>(this IHtmlHelper<TModel> html, Expression<Func<TModel, TValue>> expression)
        {
            return Tag("input", Name(expression), new { type = "hidden", value = Value(html, expression) }, selfClosing: true);
        }

        /// <summary>A read-only value, filled by the client from the form's data.</summary>
        public static IHtmlContent CmsSpan<TModel, TValue>(this IHtmlHelper<TModel> html, Expression<Func<TModel, TValue>> expression, object htmlAttributes = null)
        {
            return Tag("span", Name(expression), htmlAttributes, Value(html, expression) ?? "");
        }

        public static IHtmlContent CmsTextarea<TModel, TValue>(this IHtmlHelper<TModel> html, Expression<Func<TModel, TValue>> expression)
        {
            return Tag("textarea", Name(expression), new { @class = "control" }, Value(html, expression) ?? "");
        }

        public static IHtmlContent CmsCheckBox<TModel>(this IHtmlHelper<TModel> html, Expression<Func<TModel, bool?>> expression)
        {
            return Tag("input", Name(expression), new { type = "checkbox", value = "true" }, selfClosing: true);
        }

        /// <summary>A select; an enumeration's members are its options, other values are filled by the form's script.</summary>
        public static IHtmlContent CmsDropDownList<TModel, TValue>(this IHtmlHelper<TModel> html, Expression<Func<TModel, TValue>> expression)
        {
            var type = Nullable.GetUnderlyingType(typeof(TValue)) ?? typeof(TValue);
            var select = (TagBuilder)Tag("select", Name(expression), new { @class = "control" });
            if (type.IsEnum)
            {
                foreach (var name in Enum.GetNames(type))
                {
                    var option = new TagBuilder("option");
                    option.MergeAttribute("value", name);
                    option.InnerHtml.Append(name);
                    select.InnerHtml.AppendHtml(option);
                }
            }
            return select;
        }
    }

    public static class ScriptUIDExtensions
    {
        /// <summary>A selector for the element of this form's copy; the client puts the copy's uid in place of {{uid}}.
        /// Unquoted, because the views write it as an encoded string, which would turn quotes into entities inside their scripts.</summary>
        public static string ScriptUID(this IHtmlHelper html, string element) => $"{element}[data-uid={{{{uid}}}}]";
    }

    public static class ClientScriptsExtensions
    {
        public static IHtmlContent ScriptUnknownError(this IHtmlHelper html) => new HtmlString("\"An unknown error occurred\"");
    }

    /// <summary>Builds the call that turns a list element into an autoload list of the client.</summary>
    public class AutoLoadMoreFormBuilder<T>
    {
        private readonly Func<object, HelperResult> element;
        private readonly Dictionary<string, object> options = new();
        private readonly List<string> hoverMenu = new();
        private readonly List<AutoLoadMoreTemplateItemModel> template = new();
        private Func<object, HelperResult> onRenderViewDone;

        public AutoLoadMoreFormBuilder(Func<object, HelperResult> element) { this.element = element; }

        public AutoLoadMoreFormBuilder<T> InitialLoad(bool value) { options["initialLoad"] = value; return this; }
        public AutoLoadMoreFormBuilder<T> AddHeader(bool value) { options["header"] = value; return this; }
        public AutoLoadMoreFormBuilder<T> SetLayout(AutoloadMoreLayout layout) { options["layout"] = layout; return this; }

        public AutoLoadMoreFormBuilder<T> AddHoverMenu(string title, string icon, Func<object, HelperResult> callback)
        {
            hoverMenu.Add($"{{title: {JsonConvert.ToString(title)}, icon: {JsonConvert.ToString(icon)}, callback: {Raw(callback)}}}");
            return this;
        }

        public AutoLoadMoreFormBuilder<T> AddTemplate(Expression<Func<T, object>> field, string title, int? width = null, CssAlign? displayTextAlign = null, CssAlign? headerTextAlign = null, AutoLoadMoreTemplateValueType? valueType = null, string format = null, string cssClass = null, string headerCssClass = null, bool sortable = false, string minWidth = null)
        {
            template.Add(new AutoLoadMoreTemplateItemModel { Field = HtmlHelperExtensions.Name(field), Title = title, Width = width, DisplayTextAlign = displayTextAlign, ValueType = valueType, MinWidth = minWidth });
            return this;
        }

        public AutoLoadMoreFormBuilder<T> OnRenderViewDone(Func<object, HelperResult> callback) { onRenderViewDone = callback; return this; }

        public IHtmlContent Render()
        {
            options["template"] = template;
            var extra = $"hoverMenu: [{string.Join(", ", hoverMenu)}]" + (onRenderViewDone == null ? "" : $", onRenderViewDone: {Raw(onRenderViewDone)}");
            return new HtmlString($"{Raw(element)}.autoloadmore($.extend({JsonConvert.SerializeObject(options, new StringEnumConverter())}, {{{extra}}}))");
        }

        private static string Raw(Func<object, HelperResult> script)
        {
            using var writer = new StringWriter();
            script(null).WriteTo(writer, HtmlEncoder.Default);
            return writer.ToString();
        }
    }
}
