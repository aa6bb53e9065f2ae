/*
 * Registers the file-storage services as singletons: the settings, the directory node cache, and
 * FileStorageProviderService<T> answering requests for FileStorageService. The open generic
 * EntityCollectionCache registration lets any closed EntityCollectionCache type resolve.
 */
using Microsoft.Extensions.DependencyInjection;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.FileStorage.Common;
using QuaraNo.Cms.Portal;

namespace QuaraNo.Cms.FileStorage
{
    public static class IApplicationBuilderExtensions
    {
        public static void AddCmsFileStorage<T>(this IServiceCollection services)
            where T: SimpleFileStorageNodeModel, new()
        {
            services
                .AddSingleton<FileStorageSettings>()
                .AddSingleton<FileStorageDirectoryNodeCache, FileStorageDirectoryNodeCacheService>()
                .AddSingleton(typeof(FileStorageService), typeof(FileStorageProviderService<T>))
                .AddSingleton(typeof(EntityCollectionCache<>), typeof(EntityCollectionCache<>))
                ;
        }
    }
}
