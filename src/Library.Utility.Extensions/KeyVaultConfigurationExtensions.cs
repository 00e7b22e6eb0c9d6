/*
 * Turns a configuration section into KeyVaultSettings by reading its KeyVaultUrl key; if the key
 * is missing, the URL is null.
 */
using Microsoft.Extensions.Configuration;
using TELRIREX.APT.Framework.AzureKeyVault;

namespace TELRIREX.Library.Utility.Extensions
{
    public static class KeyVaultConfigurationExtensions
    {
        public static KeyVaultSettings GetKeyVaultSettings(this IConfigurationSection keyVaultSection)
        {
            return new KeyVaultSettings
            {
                KeyVaultUrl = keyVaultSection["KeyVaultUrl"]
            };
        }
    }
}
