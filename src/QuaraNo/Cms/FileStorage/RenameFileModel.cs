/*
 * Input for renaming a file: the FileModel fields plus a required new name mapped to the Name
 * column.
 */
using System.ComponentModel.DataAnnotations;
using QuaraNo.Cms.FileStorage.Entities;

namespace QuaraNo.Cms.FileStorage
{
	public class RenameFileModel : FileModel
	{
		[FileStorageField(FileStorageIndex.Name)]
		[Required]
		public string Name { get; set; }
	}
}
