/*
 * Permission row for display, adding the node key, the authorization description as Role, a Name
 * and a list of role choices.
 */
using System.Collections.Generic;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.FileStorage.Entities;

namespace QuaraNo.Cms.FileStorage
{
	public class SimpleFileStoragePermissionsViewModel : SimpleFileStoragePermissionsModel
	{
		/// <summary>
		/// Name has no column mapping.
		/// </summary>
		public string Name { get; set; }

		[FileStorageAccessField(FileStorageAccessFieldIndex.FkFileStorage)]
		public uint? FkNode { get; set; }
		
		[AuthenticationField(AuthorizationFieldIndex.Description)]
		public string Role { get; set; }
		
		public List<SimplePermissionsAuthorizationRoleModel> Roles { get; set; }
	}
}
