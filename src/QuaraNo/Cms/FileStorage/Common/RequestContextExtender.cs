using System.Collections.Generic;

namespace QuaraNo.Cms.FileStorage.Common
{
	/// <summary>
	/// Request context calls of this module that no portal type holds.
	/// </summary>
	public static class RequestContextExtender
	{
		/// <summary>
		/// The authorizations a permission rule can be given, as Id and Label.
		/// </summary>
		public static List<SimplePermissionsAuthorizationRoleModel> GetAuthorizationsRoles(this CmsRequestContext requestContext)
		{
			var model = new SimpleFileStoragePermissionsViewModel();
			model.SetAuthorizationRoles(requestContext);
			return model.Roles;
		}
	}
}
