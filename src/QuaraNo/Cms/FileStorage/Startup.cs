/*
 * Sets up the file-storage web application on top of the portal startup. After the base services,
 * it registers a message broker and the file-storage services, using SimpleFileStorageNodeModel as
 * the node model. Configure adds nothing beyond the base pipeline.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using QuaraNo.Cms.FileStorage;
using QuaraNo.Cms.FileStorage.Common;
using QuaraNo.Cms.Portal;
using QuaraNo.Common.MessageBroker;

namespace QuaraNo.Cms.FileStorage
{
    public class Startup : PortalStartupBase
    {
        public Startup(IWebHostEnvironment env, IConfiguration configuration) 
            : base(env, configuration)
        {
        }

        public override void ConfigureServices(IServiceCollection services)
        {
            base.ConfigureServices(services);
            // The factory returns null, so anything resolving
            // IMessageBrokerRegisterPersistentStorage receives null.
            services.AddSingleton<IMessageBrokerRegisterPersistentStorage>((s) => { return null; });
            services.AddSingleton<IMessageBroker, MessageBroker>();

            services.AddCmsFileStorage<SimpleFileStorageNodeModel>();
        }

        public override void Configure(IApplicationBuilder app, IWebHostEnvironment env, Microsoft.Extensions.Logging.ILoggerFactory loggerFactory)
        {
            base.Configure(app, env, loggerFactory);
        }
    }
}
