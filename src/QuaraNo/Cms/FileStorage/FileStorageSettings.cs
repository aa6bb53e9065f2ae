/*
 * Reads file storage options through the settings base, with "FileStorage" as its name, and gives
 * defaults for the storage folder, the default access level and revisions.
 */
using QuaraNo.Common;
using QuaraNo.Common.Configuration;
using Microsoft.Extensions.Configuration;
using QuaraNo.Cms.FileStorage.Entities;

namespace QuaraNo.Cms.FileStorage
{
	public class FileStorageSettings : SettingsHelperBase
	{
		public FileStorageSettings(IConfiguration configuration) : base("FileStorage", configuration)
		{
		}

		[ConfigurationSetting(AppSetting = "filestorage_path", DefaultValue = "FileStorage")]
		public virtual string StoragePath { get; protected set; }

		/// <summary>
		/// FileStorageNodeContainer falls back to this when no permission row matches, so access is
		/// Denied unless configured otherwise.
		/// </summary>
		[ConfigurationSetting(AppSetting = "filestorage_default_access", DefaultValue = FileStorageAccess.Denied)]
		public virtual FileStorageAccess DefaultAccess { get; protected set; }

		[ConfigurationSetting(AppSetting = "create_revisions", DefaultValue = true)]
		public virtual bool AllowCreateRevisions { get; protected set; }
	}
}
