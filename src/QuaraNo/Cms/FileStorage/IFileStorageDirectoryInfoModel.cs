/*
 * Read-only view of a file-storage directory: admin flag, access level, node list and template
 * items.
 */
using System.Collections.Generic;
using QuaraNo.Cms.FileStorage.Entities;
using QuaraNo.Cms.Html;

namespace QuaraNo.Cms.FileStorage
{
    public interface IFileStorageDirectoryInfoModel
    {
        bool? Admin { get; }
        /// <summary>
        /// In FileStorageAccess, Write (3) includes the Read bit (1), and Denied is 0.
        /// </summary>
        FileStorageAccess Access { get; }
        List<SimpleFileStorageNodeModel> Content { get; }
        List<AutoLoadMoreTemplateItemModel> Template { get; }
    }
}
