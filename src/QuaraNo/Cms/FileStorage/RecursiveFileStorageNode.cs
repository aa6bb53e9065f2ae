/*
 * Node of a nested tree of files and directories, with type, name, length, mimetype and change
 * date; Children holds the nested nodes.
 */
using System;
using System.Collections.Generic;
using QuaraNo.Cms.FileStorage.Entities;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.FileStorage
{
	public class RecursiveFileStorageNode
	{
		public eFileStorageNodeType NodeType { get; set; }

		public string Name { get; set; }

		public long? Length { get; set; }

		public string Mimetype { get; set; }
		
		public DateTime DateChanged { get; set; }

		public List<RecursiveFileStorageNode> Children { get; set; }
	}
}
