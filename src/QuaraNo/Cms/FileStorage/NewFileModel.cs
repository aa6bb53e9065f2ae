/*
 * Input for adding a file: the FileModel fields plus a required temporary upload.
 */
using System.ComponentModel.DataAnnotations;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.FileStorage
{
	public class NewFileModel : FileModel
	{
		[Required]
		public TemporaryUploadedFileModel File { get; set; }
	}
}
