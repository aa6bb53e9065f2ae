/*
 * Keeps the whole directory tree in a cache with a 900-second timeout and rebuilds it from the
 * database when the cache asks for a value. Reading DirectoryNodes hands the cache a factory. The
 * factory queries all current, non-deleted directory rows with their access rows, loads the
 * top-level permissions and fills a new FileStorageNodeContainer, then bumps a counter of builds.
 * ForceUpdate and ResetCache both call ForceUpdate on the cache, and the stats getter reports the
 * last update time and the counter.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading;
using QuaraNo.Common.Caching;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.FileStorage.Common.Nodes;
using QuaraNo.Cms.FileStorage.Entities;
using QuaraNo.Orm;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.FileStorage.Common
{
	public class FileStorageDirectoryNodeCacheService : FileStorageDirectoryNodeCache, ICacheControl
	{
		public readonly FileStorageSettings Settings;
		public readonly ILogger Logger;
		/// <summary>
		/// Counts container builds made through DirectoryNodes; it is incremented atomically so
		/// concurrent builds never lose a count.
		/// </summary>
		private int _cacheCounter = 0;

		public FileStorageDirectoryNodeCacheService(
			FileStorageSettings fileStorageSettings,
			ILogger<FileStorageDirectoryNodeCacheService> logger)
		{
			// Entries time out after 900 seconds (15 minutes), and no entity fields are registered
			// as dependencies.
			cacheDirectoryNodes = new CacheMethodOutput<FileStorageNodeContainer>()
			{
				TimeoutSeconds = 900,
				Dependencies = new List<iEntityField>(),
				Blocking = true
			};
			Settings = fileStorageSettings;
			Logger = logger;
		}

		public void ForceUpdate()
		{
			cacheDirectoryNodes.ForceUpdate();
		}

		public DateTime? UpdateTime
		{
			get
			{
				return cacheDirectoryNodes.LastUpdateDateTime;
			}
		}

		public int CacheCounter => _cacheCounter;

		protected virtual CacheMethodOutput<FileStorageNodeContainer> cacheDirectoryNodes { get; }

		public virtual FileStorageDirectoryNodeCacheStats GetFileStorageDirectoryNodeCacheStats
		{
			get
			{
				return new FileStorageDirectoryNodeCacheStats()
				{
					LastUpdateDateTime = cacheDirectoryNodes?.LastUpdateDateTime,
					CacheCounter = CacheCounter
				};
			}
		}

		public virtual void ResetCache()
		{
			Logger?.LogDebug("ResetCache called");
			cacheDirectoryNodes.ForceUpdate();
		}

		public virtual FileStorageNodeContainer DirectoryNodes
		{
			get
			{
				return cacheDirectoryNodes.GetObject(() =>
				{
					var res = GetDirectoryNodeContainer();
					// Counted only after a build returns; if GetDirectoryNodeContainer throws, the
					// counter stays as it was.
					Interlocked.Increment(ref _cacheCounter);
					return res;
				});
			}
		}

		#region Internal

		public virtual FileStorageNodeContainer GetDirectoryNodeContainer()
		{
			using (var entityHelper = EntityHelper.Create())
			{
				return GetDirectoryNodeContainer(entityHelper);
			}
		}

		public virtual FileStorageNodeContainer GetDirectoryNodeContainer(EntityHelper entityHelper)
		{
			Logger?.LogDebug("Create new DirectoryNodeContainer");
			// Selects directory rows that are current (no history key) and not deleted (Deleted
			// null or false). Access rows are left-joined so directories without permissions still
			// appear, and the rows are ordered by Id.
			var q = new Query()
				.SetTable(FileStorageFields.Table)
				.AddJoin(FileStorageFields.Relations.FileStorageAccess, JoinType.Left)
				.AddCondition(FileStorageFields.NodeType == eFileStorageNodeType.Dir & FileStorageFields.PkHistory == null & (FileStorageFields.Deleted == null | FileStorageFields.Deleted == false))
				.AddOrder(FileStorageFields.Id);

			var projector = EntityProjector<FileStorageNode>.CreateFromModel();
			// The projector groups the joined rows by the node key, so each FileStorageNode gets
			// one Permissions list built from its access rows.
			q = q.AddGroupingAndFields(projector);
			var res = projector.Merge(entityHelper, q);

			return new FileStorageNodeContainer(Settings).Fill(res, GetTopLevelPermissions(entityHelper));
		}

		/// <summary>
		/// Top-level permissions are the access rows whose file storage key is null; the container
		/// uses them for the top level and as the inherited fallback.
		/// </summary>
		public List<FileStorageNodeAccess> GetTopLevelPermissions(EntityHelper entityHelper)
		{
			var q = new Query()
				.SetTable(FileStorageAccessFields.Table)
				.AddCondition(FileStorageAccessFields.FkFileStorage == null);

			var projector = EntityProjector<FileStorageNodeAccess>.CreateFromModel();
			q = q.AddGroupingAndFields(projector);
			return projector.Merge(entityHelper, q);
		}
		#endregion
	}

	public class FileStorageDirectoryNodeCacheStats
	{
		public DateTime? LastUpdateDateTime { get; set; } 

		/// <summary>
		/// Declared as long? while the service's counter is an int; the int converts implicitly.
		/// </summary>
		public long? CacheCounter { get; set; }
	}
}
