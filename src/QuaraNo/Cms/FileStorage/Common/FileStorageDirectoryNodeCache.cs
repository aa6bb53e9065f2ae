/*
 * Interface for a cache of file-storage directory nodes, with reset control, a counter, the last
 * update time, node containers and statistics.
 */
using System;
using QuaraNo.Common.Caching;
using QuaraNo.Cms.FileStorage.Common.Nodes;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.FileStorage.Common
{
    public interface FileStorageDirectoryNodeCache : ICacheControl
    {
        void ResetCache();
        int CacheCounter { get; }
        /// <summary>
        /// Nullable, so an implementation can report that no update time exists.
        /// </summary>
        DateTime? UpdateTime { get; }
        FileStorageNodeContainer DirectoryNodes { get; }
        FileStorageNodeContainer GetDirectoryNodeContainer();
        FileStorageNodeContainer GetDirectoryNodeContainer(EntityHelper entityHelper);
       
        FileStorageDirectoryNodeCacheStats GetFileStorageDirectoryNodeCacheStats { get; }
    }
}
