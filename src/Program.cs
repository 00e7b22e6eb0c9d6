/*
 * Starts the publish web job host. It builds the job settings, registers the data-access, queue
 * and job services the queue processor needs, and runs the host until it stops. Scoped
 * registrations give each message's scope its own repositories, units of work and user context.
 * The name resolver, job activator, processor and settings are single shared instances. The host
 * uses the registered activator to create the processor, and the registered name resolver to turn
 * the %publishqueuename% trigger placeholder into the configured queue name.
 */
using TELRIREX.Library.BusinessLogic;
using TELRIREX.Library.DataAccess;
using TELRIREX.Library.DataAccess.MapConfiguration;
using TELRIREX.Library.DataAccess.Repository;
using TELRIREX.Library.DataAccess.Repository.Interfaces;
using TELRIREX.Library.WebJob.Core;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Microsoft.Azure.WebJobs;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using TELRIREX.Library.AMT.BusinessEntities;
using TELRIREX.APT.Framework.Data.Core;

namespace TELRIREX.Library.Publish.WebJob
{
    [ExcludeFromCodeCoverage]
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            // The builder exposes its settings as LibraryJobSettings, a PublishJobSettings, which
            // is handed to the registrations below and read again when the queue manager is
            // created.
            var builder = new LibraryWebJobHostBuilder<PublishJobSettings>("Publish.WebJob", args);

            builder
                .ConfigureJobHost(b =>
                {
                    b.Services
                    .AddLibraryServices(builder.LibraryJobSettings);
                    // AddLibraryServices registers this same instance again, so both registrations
                    // resolve to one settings object.
                    b.Services.AddSingleton<IPublishJobSettings>(builder.LibraryJobSettings);
                });
            // Runs once, after the host is configured and before it is built and started.
            MapConfig.Initialize();
            using IHost host = builder.Build();
            // Keeps running and handling queue-triggered calls until the host is shut down.
            await host.RunAsync();
        }

        /// <summary>
        /// Scoped services are created once per IServiceScope, and the processor opens one scope
        /// per message; singletons live for the whole host.
        /// </summary>
        private static void AddLibraryServices(this IServiceCollection serviceCollection, IPublishJobSettings appSettings)
        {
           // Each message's scope has its own user context with a fixed email. The processor
           // overwrites EmailId with the requester's, which no other message sees.
           serviceCollection.AddScoped<ILibraryUserContext>(e => new LibraryUserContext
            {
                EmailId = "Publish Job"
            })
            .AddScoped<IAcceptAllDeltaQuestionnaireRepository, AcceptAllDeltaQuestionnaireRepository>()
            .AddScoped<IMasterDataCacheHelper, MasterDataCacheHelper>()
            .AddScoped<ILibraryUnitOfWork, UnitOfWork>()
            .AddScoped<IUnitOfWork, UnitOfWork>()
            .AddScoped<IBaseQueryRepository, BaseQueryRepository>()
            .AddScoped<IBaseRepository, BaseRepository>()
            .AddScoped<IAuditRepository, AuditRepository>()
            .AddScoped<IChangesetSummaryQueryRepository, ChangesetSummaryQueryRepository>()
            .AddScoped<IChangesetQueryRepository, ChangesetQueryRepository>()
            .AddScoped<IBaseOperationRepository, BaseOperationRepository>()
            .AddScoped<IChangesetRepository, ChangesetRepository>()
            .AddSingleton<INameResolver, PublishJobNameResolver>()
            .AddSingleton<Microsoft.Azure.WebJobs.Host.IJobActivator, PublishJobActivator>()
            .AddSingleton<ILogger, Logger<PublishQueueProcessor>>()
            .AddScoped<ILibraryDBContextFactoryConfigurations, LibraryDBContextFactoryConfigurations>()
            .AddScoped<LibraryDbContextFactory>()
            .AddSingleton<ILoggerFactory, LoggerFactory>()
            .AddSingleton<IPublishJobSettings>(appSettings)
            .AddSingleton<PublishQueueProcessor>();

            // Built per scope from the storage connection string, which may already have been
            // replaced from Key Vault. Of the string arguments after the connection string, only
            // the publish, PDF generator and create-backup queue names are set, and the others are
            // empty strings.
            serviceCollection.AddScoped<IQueueManager, TELRIREX.Library.BusinessLogic.QueueManager>(e => new TELRIREX.Library.BusinessLogic.QueueManager(
                                                            appSettings.StorageConnectionString,
                                                            string.Empty,
                                                            appSettings.PublishQueueName,
                                                            string.Empty,
                                                            string.Empty,
                                                            appSettings.PdfGeneratorQueueName,
                                                            string.Empty,
                                                            string.Empty,
                                                            string.Empty,
                                                            appSettings.CreateBackupQueueName,  // create backup queue
                                                            string.Empty,
                                                            string.Empty,
                                                            e));
        }
    }
}
