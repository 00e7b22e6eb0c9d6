/*
 * Reads the publish job's settings from one configuration section into properties: database
 * connection strings and command timeout, dashboard and storage connection strings, queue names,
 * cache options with a master-data expiry entry, and Application Insights logging options. The
 * constructor fills them in a fixed order. When Key Vault is enabled, it finishes by replacing the
 * connection-string values with what Key Vault returns for them. Missing boolean and Int16 keys
 * default to false and 0, while a missing master-data timeout makes int.Parse throw.
 */
using TELRIREX.APT.Framework.AzureKeyVault;
using TELRIREX.APT.Framework.Caching;
using TELRIREX.APT.Framework.Utility;
using TELRIREX.Library.Utility.Extensions;
using TELRIREX.Library.WebJob.Core;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace TELRIREX.Library.Publish.WebJob
{
    [ExcludeFromCodeCoverage]
    public class PublishJobSettings : IPublishJobSettings, ILibraryWebJobSettings
    {
        #region Private fields
        /// <summary>
        /// The section every Configure method reads from; it is set before any of them runs.
        /// </summary>
        private readonly IConfigurationSection publishWebJobConfigurationSection;
        #endregion

        #region ctor
        public PublishJobSettings(IConfigurationSection publishWebJobConfigurationSection)
        {
            ArgumentGuard.NotNull(publishWebJobConfigurationSection, nameof(publishWebJobConfigurationSection));
            // KeyVaultSettings is left as a new, empty object; the Key Vault lookup below builds
            // its own settings from the KeyVault section.
            this.KeyVaultSettings = new KeyVaultSettings();
            // The expiry dictionary must exist before ConfigureCacheSettings runs, because that
            // method adds the master-data entry to it.
            CacheExpirySettings = new CacheExpirySettings
            {
                CacheExpirySettingsData = new Dictionary<string, ICacheExpiryItemSetting>()
            };
            this.publishWebJobConfigurationSection = publishWebJobConfigurationSection;
            this.ConfigureDBSettings();
            this.ConfigureWebJobSettings();
            this.ConfigureCacheSettings();
            this.ConfigureAppInsights();
            // Must stay last: it replaces connection strings that the earlier Configure calls
            // read, so running it earlier would leave the raw configuration values in place.
            this.TranformSettingsFromKeyVault();
        }
        #endregion

        #region Public properties
        public string DashboardConnectionString { get; set; }

        public string StorageConnectionString { get; set; }

        public string PublishQueueName { get; private set; }

        public string PdfGeneratorQueueName { get; private set; }

        public string CreateBackupQueueName { get; private set; }

        public string DatabaseConnectionString { get; set; }

        public int DBCommandTimeoutInSeconds { get; private set; }

        public string ArchivalDBConnectionString { get; set; }

        public bool EnableCaching { get; private set; }

        public string RedisCacheConnectionString { get; set; }

        public string RedisCacheInstanceName { get; private set; }

        public bool IsInMemoryCache { get; private set; }

        public ICacheExpirySettings CacheExpirySettings { get; private set; }

        public string LoggingInstrumentationKey { get; private set; }

        public string LogLevel { get; private set; }

        public bool IsEFLoggingEnabled { get; private set; }

        public KeyVaultSettings KeyVaultSettings { get; private set; }

        #endregion

        #region Private methods
        /// <summary>
        /// Returns the <see cref="CacheExpirationMode"/> for cache expiry setting.
        /// </summary>
        /// <param name="keyFromSettings">String value that needs to be converted.</param>
        /// <returns>Enum value of the string passed..</returns>
        private static CacheExpirationMode GetCacheExpiryMode(string keyFromSettings)
        {
            // Matching is exact and case-sensitive, so null, empty or unknown text such as
            // "sliding" falls to the default and yields Absolute.
            switch (keyFromSettings)
            {
                case "Absolute":
                    return CacheExpirationMode.Absolute;
                case "Sliding":
                    return CacheExpirationMode.Sliding;
                case "AbsoluteRelative":
                    return CacheExpirationMode.AbsoluteRelative;
                default:
                    return CacheExpirationMode.Absolute;
            }
        }

        private void ConfigureDBSettings()
        {
            IConfigurationSection dataConfigurationSection = this.publishWebJobConfigurationSection.GetSection("ConnectionStrings");
            this.DatabaseConnectionString = dataConfigurationSection["LibraryDatabase"];
            // Convert.ToInt16 turns a missing key into 0, throws FormatException for non-numeric
            // text and throws OverflowException above 32767. So "300" gives 300, but "40000" fails
            // even though the property is an int.
            DBCommandTimeoutInSeconds = Convert.ToInt16(dataConfigurationSection["DBCommandTimeoutInSeconds"], CultureInfo.InvariantCulture);
            this.ArchivalDBConnectionString = dataConfigurationSection["LibraryArchivalDatabase"];
        }

        private void ConfigureWebJobSettings()
        {
            this.DashboardConnectionString = this.publishWebJobConfigurationSection["DashboardConnectionString"];
            this.StorageConnectionString = this.publishWebJobConfigurationSection["StorageConnectionString"];
            this.PublishQueueName = this.publishWebJobConfigurationSection["PublishQueueName"];
            this.PdfGeneratorQueueName = this.publishWebJobConfigurationSection["PdfGeneratorQueueName"];
            this.CreateBackupQueueName = this.publishWebJobConfigurationSection["CreateBackupQueueName"];
        }

        private void ConfigureCacheSettings()
        {
            IConfigurationSection cacheSettingsConfigurationSection = this.publishWebJobConfigurationSection.GetSection("Cache");
            // A missing key reads as false, and "true" or "False" parse in any letter case, while
            // any other text throws FormatException. The same holds for the other
            // Convert.ToBoolean calls in this class.
            this.EnableCaching = Convert.ToBoolean(cacheSettingsConfigurationSection["IsEnabled"], CultureInfo.InvariantCulture);
            this.IsInMemoryCache = Convert.ToBoolean(cacheSettingsConfigurationSection["IsInMemory"], CultureInfo.InvariantCulture);
            IConfigurationSection redisCacheSettingsConfigurationSection = cacheSettingsConfigurationSection.GetSection("RedisCacheSettings");
            this.RedisCacheConnectionString = redisCacheSettingsConfigurationSection["RedisCacheConnectionString"];
            this.RedisCacheInstanceName = redisCacheSettingsConfigurationSection["RedisCacheInstanceName"];
            // The colon paths read Cache:MasterDataSettings:Timeout and
            // Cache:MasterDataSettings:Mode, and int.Parse throws if Timeout is missing or not an
            // integer.
            var masterDataCachceSetting = new CacheExpiryItemSetting
            {
                Timeout = int.Parse(cacheSettingsConfigurationSection["MasterDataSettings:Timeout"], CultureInfo.InvariantCulture),
                Mode = GetCacheExpiryMode(cacheSettingsConfigurationSection["MasterDataSettings:Mode"])
            };
            // Dictionary.Add throws on a duplicate key; the constructor calls this once on a fresh
            // dictionary, so there is exactly one entry.
            CacheExpirySettings.CacheExpirySettingsData.Add("MasterDataSettings", masterDataCachceSetting);
        }

        private void ConfigureAppInsights()
        {
            IConfigurationSection appInsightsSection = this.publishWebJobConfigurationSection.GetSection("ApplicationInsights");
            this.LoggingInstrumentationKey = appInsightsSection["LoggingInstrumentationKey"];
            this.LogLevel = appInsightsSection["LogLevel"];
            this.IsEFLoggingEnabled = Convert.ToBoolean(appInsightsSection["IsEFLoggingEnabled"], CultureInfo.InvariantCulture);
        }

        private void TranformSettingsFromKeyVault()
        {
            IConfigurationSection keyVaultSection = this.publishWebJobConfigurationSection.GetSection("KeyVault");
            // A missing AzureKeyVaultEnable key reads as false, and every value then stays as read
            // from configuration.
            bool isAzureKeyVaultEnable = Convert.ToBoolean(keyVaultSection["AzureKeyVaultEnable"], CultureInfo.InvariantCulture);
            if (isAzureKeyVaultEnable)
            {
                var keyVaultSettings = keyVaultSection.GetKeyVaultSettings();
                // The provider is disposed as soon as the five lookups finish.
                using (var azureKeyVaultProvider = new AzureKeyVaultConfigurationProvider(keyVaultSettings))
                {
                    // Each connection string, as read from configuration, is passed to GetKeyValue
                    // and replaced by its result. Queue names, the cache instance name and the
                    // instrumentation key are not passed through Key Vault.
                    this.DatabaseConnectionString = azureKeyVaultProvider.GetKeyValue(this.DatabaseConnectionString);
                    this.DashboardConnectionString = azureKeyVaultProvider.GetKeyValue(this.DashboardConnectionString);
                    this.RedisCacheConnectionString = azureKeyVaultProvider.GetKeyValue(this.RedisCacheConnectionString);
                    this.StorageConnectionString = azureKeyVaultProvider.GetKeyValue(this.StorageConnectionString);
                    this.ArchivalDBConnectionString = azureKeyVaultProvider.GetKeyValue(this.ArchivalDBConnectionString);
                }
            }
        }
        #endregion
    }
}
