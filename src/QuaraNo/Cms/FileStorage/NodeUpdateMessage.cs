/*
 * Message carrying the key of a node that changed; the key is nullable.
 */
namespace QuaraNo.Cms.FileStorage
{
	public class NodeUpdateMessage
	{
		public uint? FkNode { get; set; }
	}
}
