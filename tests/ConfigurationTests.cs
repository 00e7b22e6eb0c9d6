/*
 * Checks how PublishJobSettings and PublishJobNameResolver read configuration when they are given
 * only command-line arguments. Each test builds settings through LibraryWebJobHostBuilder with the
 * Publish.WebJob section. An argument such as --Publish.WebJob:Key=value therefore lands in that
 * section and outranks appsettings.json and the environment.
 */
using System;
using TELRIREX.APT.Framework.Caching;
using TELRIREX.Library.WebJob.Core;
using Xunit;

namespace TELRIREX.Library.Publish.WebJob.Tests
{
    public class ConfigurationTests
    {
        private static PublishJobSettings Settings(params string[] args)
        {
            return new LibraryWebJobHostBuilder<PublishJobSettings>("Publish.WebJob", args).LibraryJobSettings;
        }

        [Fact]
        public void NameResolverResolvesOnlyThePublishQueueName()
        {
            var resolver = new PublishJobNameResolver(Settings("--Publish.WebJob:PublishQueueName=publish-here"));

            Assert.Equal("publish-here", resolver.Resolve("publishqueuename"));
            // Only the publish queue name resolves; any other name, even one of a known queue,
            // throws NotSupportedException.
            Assert.Throws<NotSupportedException>(() => resolver.Resolve("pdfgeneratorqueuename"));
        }

        /// <summary>
        /// The key vault stand-in serves stubs/KeyVault/secrets.json at KEY_VAULT_URL.
        /// </summary>
        [Fact]
        public void ConnectionStringsComeFromTheKeyVaultOnlyWhenItIsEnabled()
        {
            // The same arguments are read twice, with only the enable flag differing; the flag is
            // formatted as True or False.
            foreach (bool enabled in new[] { true, false })
            {
                // KEY_VAULT_URL must point at a vault that serves the expected values, or the
                // enabled pass fails.
                var settings = Settings(
                    $"--Publish.WebJob:KeyVault:AzureKeyVaultEnable={enabled}",
                    $"--Publish.WebJob:KeyVault:KeyVaultUrl={Environment.GetEnvironmentVariable("KEY_VAULT_URL")}",
                    "--Publish.WebJob:ConnectionStrings:LibraryDatabase=LibraryDatabase",
                    "--Publish.WebJob:DashboardConnectionString=DashboardConnection",
                    "--Publish.WebJob:Cache:RedisCacheSettings:RedisCacheConnectionString=RedisCache",
                    "--Publish.WebJob:StorageConnectionString=Storage",
                    "--Publish.WebJob:ConnectionStrings:LibraryArchivalDatabase=ArchivalDatabase");

                // The values pair by position: LibraryDatabase gives DatabaseConnectionString, and
                // the dashboard, Redis and storage strings follow; LibraryArchivalDatabase gives
                // ArchivalDBConnectionString.
                Assert.Equal(
                    enabled
                        ? new[] { "Data Source=library.db", "dashboard-from-key-vault", "redis-from-key-vault", "UseDevelopmentStorage=true", "Data Source=archival.db" }
                        : new[] { "LibraryDatabase", "DashboardConnection", "RedisCache", "Storage", "ArchivalDatabase" },
                    new[] { settings.DatabaseConnectionString, settings.DashboardConnectionString, settings.RedisCacheConnectionString, settings.StorageConnectionString, settings.ArchivalDBConnectionString });
            }
        }

        [Fact]
        public void CacheModeIsReadExactlyAndFallsBackToAbsolute()
        {
            // The last case shows that the mode is matched case-sensitively: lower-case sliding
            // falls back to Absolute.
            foreach (var (mode, expected) in new[] { ("Sliding", CacheExpirationMode.Sliding), ("AbsoluteRelative", CacheExpirationMode.AbsoluteRelative), ("Absolute", CacheExpirationMode.Absolute), ("sliding", CacheExpirationMode.Absolute) })
            {
                var settings = Settings($"--Publish.WebJob:Cache:MasterDataSettings:Mode={mode}");

                // The MasterDataSettings segment of the command-line key becomes the dictionary
                // key.
                Assert.Equal(expected, settings.CacheExpirySettings.CacheExpirySettingsData["MasterDataSettings"].Mode);
            }
        }
    }
}
