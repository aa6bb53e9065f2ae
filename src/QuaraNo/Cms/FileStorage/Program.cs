/*
 * Entry point that builds the web host from the base program's builder with Startup and runs it
 * until shutdown.
 */
using Microsoft.Extensions.Hosting;
using QuaraNo.Cms.Portal;

namespace QuaraNo.Cms.FileStorage
{
    public class Program : CmsProgramBase<Startup>
    {
        public static void Main(string[] args)
        {
            // build the website
            var host = CreateWebHostBuilder(args).Build();

            // run the website
            host.Run();
        }
        
    }
}
