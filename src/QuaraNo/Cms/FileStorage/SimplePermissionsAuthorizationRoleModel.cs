/*
 * Role option as a key/value pair with a nullable key and no members of its own.
 */
using QuaraNo.Common;

namespace QuaraNo.Cms.FileStorage
{
	public class SimplePermissionsAuthorizationRoleModel : KeyValueModel<uint?>
	{
	}
}
