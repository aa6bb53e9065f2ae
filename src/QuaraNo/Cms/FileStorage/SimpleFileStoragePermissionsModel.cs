/*
 * One access row: its key, the inherit flag, the authorization key and the access level.
 */
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.FileStorage.Entities;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.FileStorage
{
	public class SimpleFileStoragePermissionsModel
	{
		[FileStorageAccessField(FileStorageAccessFieldIndex.Id)]
		[EntityProjector(true)]
		public uint? Id { get; set; }

		[FileStorageAccessField(FileStorageAccessFieldIndex.Inherit)]
		public bool? Inherit { get; set; }

		/// <summary>
		/// Named FkAuthentication but mapped to the FkAuthorization column.
		/// </summary>
		[FileStorageAccessField(FileStorageAccessFieldIndex.FkAuthorization)]
		public uint? FkAuthentication { get; set; }

		[FileStorageAccessField(FileStorageAccessFieldIndex.Access)]
		public FileStorageAccess? Access { get; set; }
	}
}
