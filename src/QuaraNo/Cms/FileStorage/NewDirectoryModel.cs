/*
 * Input for creating a directory: optional node and file keys, plus a required name of at most 255
 * characters.
 */
using System.ComponentModel.DataAnnotations;

namespace QuaraNo.Cms.FileStorage
{
	public class NewDirectoryModel
	{
		public uint? FkNode { get; set; }
		public uint? FkFile { get; set; }

		[Required]
		[MaxLength(255)]
		public string Name { get; set; }
	}
}
