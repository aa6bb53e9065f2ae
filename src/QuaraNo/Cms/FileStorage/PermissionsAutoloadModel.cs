/*
 * Autoload request for a node's permission list; its filter type has no members.
 */
namespace QuaraNo.Cms.FileStorage
{
	public class PermissionsAutoloadModel : AutoloadModel<PermissionsAutoloadModel.PermissionsFilter>
	{
		public class PermissionsFilter
		{

		}

		public uint? FkNode { get; set; }
	}
}
