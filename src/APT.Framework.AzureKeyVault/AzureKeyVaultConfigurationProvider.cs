/*
 * Fetches one secret per call over HTTP: GetKeyValue appends /secrets/{name} and the API version
 * to the vault URL, blocks until the GET completes and returns the "value" field of the JSON
 * reply. The provider owns its HttpClient and releases it in Dispose.
 */
using System;
using System.Net.Http;
using System.Text.Json;

namespace TELRIREX.APT.Framework.AzureKeyVault
{
    /// <summary>
    /// Reads secrets from the key vault at KeyVaultUrl through its REST interface.
    /// </summary>
    public class AzureKeyVaultConfigurationProvider : IDisposable
    {
        private readonly KeyVaultSettings keyVaultSettings;
        private readonly HttpClient httpClient = new HttpClient();

        public AzureKeyVaultConfigurationProvider(KeyVaultSettings keyVaultSettings)
        {
            this.keyVaultSettings = keyVaultSettings;
        }

        public string GetKeyValue(string secretName)
        {
            // A vault URL ending in '/' is trimmed first, so the path has exactly one slash before
            // "secrets".
            string secret = this.httpClient.GetStringAsync($"{this.keyVaultSettings.KeyVaultUrl.TrimEnd('/')}/secrets/{secretName}?api-version=7.4").GetAwaiter().GetResult();
            using JsonDocument document = JsonDocument.Parse(secret);
            return document.RootElement.GetProperty("value").GetString();
        }

        public void Dispose()
        {
            this.httpClient.Dispose();
        }
    }
}
