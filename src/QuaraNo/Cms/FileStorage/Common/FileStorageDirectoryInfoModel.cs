/*
 * Carries a directory listing for display: the caller's admin flag and access level, the nodes in
 * the directory, and template items for loading more entries.
 */
using System.Collections.Generic;
using QuaraNo.Cms.FileStorage.Entities;
using QuaraNo.Cms.Html;

namespace QuaraNo.Cms.FileStorage.Common
{
	public class FileStorageDirectoryInfoModel : IFileStorageDirectoryInfoModel
	{
		public virtual bool? Admin { get; set; }
		public virtual FileStorageAccess Access { get; set; }

		public virtual List<SimpleFileStorageNodeModel> Content { get; set; }

		public virtual List<AutoLoadMoreTemplateItemModel> Template { get; set; }
	}

	public class FileStorageDirectoryInfoModel<T> : FileStorageDirectoryInfoModel where T : SimpleFileStorageNodeModel
	{
		/// <summary>
		/// Hides the base Content with a typed list; the two properties are separate, so code
		/// holding the object as the base type reads the base list, not this one.
		/// </summary>
		public new List<T> Content { get; set; }
	}
}
