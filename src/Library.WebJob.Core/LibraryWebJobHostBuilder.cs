/*
 * Builds the WebJob host in two steps. The constructor reads the configuration and creates the
 * settings object T from the section named after the WebJob; ConfigureJobHost and then Build
 * assemble the host. Storage queues are registered before the caller's WebJobs setup runs. Build
 * hands the whole configuration to the host, points AzureWebJobsStorage at the settings' storage
 * connection string and registers the settings as a singleton.
 */
using System;
using System.Collections.Generic;
using Microsoft.Azure.WebJobs;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace TELRIREX.Library.WebJob.Core
{
    /// <summary>
    /// Builds a WebJob host whose settings come from the section named after the WebJob in
    /// appsettings.json, the environment and the command line, in that order of precedence.
    /// </summary>
    public class LibraryWebJobHostBuilder<T> where T : ILibraryWebJobSettings
    {
        private readonly IConfiguration configuration;
        private readonly HostBuilder hostBuilder = new HostBuilder();

        public LibraryWebJobHostBuilder(string webJobName, string[] args)
        {
            this.configuration = new ConfigurationBuilder()
                .SetBasePath(AppContext.BaseDirectory)
                .AddJsonFile("appsettings.json", optional: true)
                .AddEnvironmentVariables()
                .AddCommandLine(args)
                .Build();
            // T needs a public constructor that takes the configuration section; otherwise
            // Activator throws MissingMethodException here.
            this.LibraryJobSettings = (T)Activator.CreateInstance(typeof(T), this.configuration.GetSection(webJobName));
        }

        public T LibraryJobSettings { get; }

        public LibraryWebJobHostBuilder<T> ConfigureJobHost(Action<IWebJobsBuilder> configure)
        {
            this.hostBuilder.ConfigureWebJobs(b =>
            {
                b.AddAzureStorageQueues();
                configure(b);
            });
            return this;
        }

        public IHost Build()
        {
            // The in-memory AzureWebJobsStorage entry is added last, so it overrides any value
            // from the other sources. Root keys such as the AzureWebJobs queue options also reach
            // the host.
            return this.hostBuilder
                .ConfigureAppConfiguration(c => c
                    .AddConfiguration(this.configuration)
                    .AddInMemoryCollection(new Dictionary<string, string>
                    {
                        ["AzureWebJobsStorage"] = this.LibraryJobSettings.StorageConnectionString
                    }))
                .ConfigureLogging(l => l.AddConsole())
                .ConfigureServices(s => s.AddSingleton<ILibraryWebJobSettings>(this.LibraryJobSettings))
                .Build();
        }
    }
}
