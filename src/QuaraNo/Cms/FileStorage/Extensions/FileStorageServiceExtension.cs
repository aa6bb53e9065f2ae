/*
 * Adds a lookup of a file by a slash-separated path on top of the service's directory and file
 * methods. The last path segment is taken as the file name. The segments before it are resolved as
 * the parent directory, and null is returned if that directory does not exist.
 */
using System.Linq;

using QuaraNo.Cms.FileStorage.Entities;
using QuaraNo.Orm.Entities;

using System;

using QuaraNo.Cms.FileStorage;
using QuaraNo.Common.Extensions;


namespace QuaraNo.Cms.FileStorage.Extensions
{
    public static class FileStorageServiceExtension
    {
        public static FileStorageEntity GetFile(this FileStorageService filestorage, EntityHelper helper, CmsRequestContext context, string path)
        {
            // Only one leading slash is stripped. For example, "/docs/a/report.pdf" becomes
            // ["docs","a","report.pdf"], the name is "report.pdf" and the parent path is
            // ["docs","a"]. "report.pdf" alone gives an empty parent path.
            var path_parts = (path.StartsWith("/") ? path.Substring(1) : path).Split('/').ToList();

            if (path_parts.IsEmpty())
            {
                return null;
            }
            var name = path_parts.Last();
            var parent_dir = filestorage.GetDirectoryEntity(helper, context, path_parts.GetRange(0, path_parts.Count - 1));

            if (parent_dir.Exists() == false)
            {
                return null;
            }

            return filestorage.GetFile(helper, context, parent_dir, name);
        }
    }
}
