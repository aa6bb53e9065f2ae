/*
 * Flat projection of one file storage row together with its mimetype description, with each
 * property mapped to a column. Access has no column mapping.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Newtonsoft.Json;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.FileStorage.Entities;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.FileStorage
{
	public class SimpleFileStorageNodeModel
	{
		/// <summary>
		/// Projector key; rows that share it merge into one model.
		/// </summary>
		[FileStorageField(FileStorageIndex.Id)]
		[EntityProjector(true)]
		public uint? FkNode { get; set; }

		/// <summary>
		/// IgnoreDataMember leaves PkId out of serialized output.
		/// </summary>
		[FileStorageField(FileStorageIndex.PkId)]
		[IgnoreDataMember]
		public uint? PkId { get; set; }

		[FileStorageField(FileStorageIndex.NodeType)]
		public eFileStorageNodeType NodeType { get; set; }

		[FileStorageField(FileStorageIndex.Revision)]
		public uint? Revision { get; set; }

		[FileStorageField(FileStorageIndex.Name)]
		public string Name { get; set; }

		[FileStorageField(FileStorageIndex.Description)]
		public string Description { get; set; }

		/// <summary>
		/// Read from the mimetype table's description field, not from a column of the storage row.
		/// </summary>
		[MimetypeField(MimetypeFieldIndex.Description)]
		public string Mimetype { get; set; }

		[FileStorageField(FileStorageIndex.DateCreated)]
		public DateTime? DateCreated { get; set; }

		[FileStorageField(FileStorageIndex.DateModified)]
		public DateTime? DateModified { get; set; }

		/// <summary>
		/// Left out of serialized output and never bound from request data, so clients can neither
		/// see nor set it.
		/// </summary>
		[FileStorageField(FileStorageIndex.PkHistory)]
		[IgnoreDataMember]
		[BindNever]
		public uint? PkHistory { get; set; }

		[FileStorageField(FileStorageIndex.Length)]
		public long? Length { get; set; }

		public FileStorageAccess? Access { get; set; }
	}
}
