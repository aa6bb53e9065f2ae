// Stand-in for the portal's activities, downloads, mimetypes and mutation log: each kept as rows in its table.
using System.Reflection;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Net.Http.Headers;
using Newtonsoft.Json;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Entities;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Activities
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityLabelAttribute : Attribute
    {
        public ActivityLabelAttribute(string label) { Label = label; }
        public string Label { get; }
    }

    /// <summary>An activity row: its own properties are kept as JSON.</summary>
    public abstract class ActivityBase<T> where T : ActivityBase<T>
    {
        [JsonIgnore]
        public uint? Id { get; set; }
        public uint? FkRefProp { get; set; }
        public int? Progress { get; set; }
        public string Error { get; set; }
        protected virtual string RefKey => null;

        public void Save(CmsRequestContext requestContext)
        {
            using var helper = EntityHelper.Create();
            Save(helper, requestContext);
        }

        public void Save(EntityHelper helper, CmsRequestContext requestContext)
        {
            var row = new ActivityEntity();
            if (Id != null)
            {
                row.Load(new() { [ActivityFields.Id] = Id });
            }
            row[ActivityFields.Label] = typeof(T).GetCustomAttribute<ActivityLabelAttribute>()?.Label ?? typeof(T).Name;
            row[ActivityFields.RefKey] = RefKey;
            row[ActivityFields.FkAccount] = requestContext?.Account?.Id;
            row[ActivityFields.FkRefProp] = FkRefProp;
            row[ActivityFields.Progress] = Progress;
            row[ActivityFields.Error] = Error;
            row[ActivityFields.Data] = JsonConvert.SerializeObject(this);
            row[ActivityFields.DateModified] = DateTime.Now;
            row.Save(helper);
            Id = row.Id;
        }
    }

    /// <summary>An upload kept as a temporary file under its key.</summary>
    [ActivityLabel("TempFileInfo")]
    public class TempFileInfoActivity : ActivityBase<TempFileInfoActivity>
    {
        public string Key { get; set; }
        public string Filename { get; set; }
        public string Path { get; set; }
        [JsonIgnore]
        public FileInfo TemporaryFile => new FileInfo(Path);
        protected override string RefKey => Key;

        public static TempFileInfoActivity Find(CmsRequestContext requestContext, string key)
        {
            using var helper = EntityHelper.Create();
            var row = helper.FetchEntity<ActivityEntity>(ActivityFields.Label == "TempFileInfo" & ActivityFields.RefKey == key & ActivityFields.FkAccount == requestContext.Account?.Id);
            return row == null ? null : JsonConvert.DeserializeObject<TempFileInfoActivity>(row.GetValue<string>(ActivityFields.Data));
        }
    }
}

namespace QuaraNo.Cms.Download
{
    /// <summary>A download kept under its key until it is served.</summary>
    public abstract class DownloadRequestBase
    {
        protected DownloadRequestBase(ISessionContainer session) { Session = session; }

        public ISessionContainer Session { get; }
        public string Key { get; } = Guid.NewGuid().ToString("N");
        public abstract string Filename { get; }
        public string ETag { get; set; }

        public abstract IActionResult GetDownload(CmsOnlineRequestContext requestContext);

        protected IActionResult GetDownload(CmsOnlineRequestContext requestContext, string path, string filename, string mimetype, bool inline)
        {
            return new PhysicalFileResult(path, mimetype ?? "application/octet-stream")
            {
                FileDownloadName = inline ? null : filename,
                EntityTag = ETag == null ? null : new EntityTagHeaderValue($"\"{ETag}\""),
            };
        }
    }

    public interface IDownloadRequestHelper
    {
        void Add(DownloadRequestBase download);
        DownloadRequestBase Peek(CmsRequestContext requestContext, string key);
    }

    public class DownloadRequestHelper : IDownloadRequestHelper
    {
        private readonly System.Collections.Concurrent.ConcurrentDictionary<string, DownloadRequestBase> downloads = new();

        public void Add(DownloadRequestBase download) => downloads[download.Key] = download;

        /// <summary>The download of the key, for the session that asked for it.</summary>
        public DownloadRequestBase Peek(CmsRequestContext requestContext, string key)
        {
            return key != null && downloads.TryGetValue(key, out var download) && download.Session?.Id == requestContext.Session?.Id ? download : null;
        }
    }
}

namespace QuaraNo.Cms.Mimetype
{
    public class MimetypeHelper
    {
        public List<MimetypeEntity> List => new EntityCollectionCache<MimetypeEntity>().Collection;

        /// <summary>The mimetype's row, added when missing.</summary>
        public MimetypeEntity ValidateMimetypeInDB(EntityHelper helper, string mimetype)
        {
            var entity = helper.FetchEntity<MimetypeEntity>(MimetypeFields.Mimetype == mimetype);
            if (entity == null)
            {
                entity = new MimetypeEntity { Mimetype = mimetype, Description = mimetype };
                entity.Save(helper);
            }
            return entity;
        }
    }
}

namespace QuaraNo.Cms.Media
{
    public static class FileInfoExtensions
    {
        private static readonly FileExtensionContentTypeProvider provider = new();

        /// <summary>The mimetype that the file's name gives.</summary>
        public static string MimeType(this FileInfo file) => provider.TryGetContentType(file.Name, out var type) ? type : "application/octet-stream";
    }
}

namespace QuaraNo.Cms.TrackMutations
{
    public enum TypeOfMutation
    {
        Add,
        Edit,
        Delete,
    }

    public class MutationLoggerHelper
    {
        public void Log(CmsRequestContext requestContext, EntityHelper helper, string source, uint id, TypeOfMutation mutation)
        {
            var row = new MutationEntity();
            row[MutationFields.Source] = source;
            row[MutationFields.FkRef] = id;
            row[MutationFields.Mutation] = mutation.ToString();
            row[MutationFields.FkAccount] = requestContext?.Account?.Id;
            row[MutationFields.DateCreated] = DateTime.Now;
            row.Save(helper);
        }
    }
}
