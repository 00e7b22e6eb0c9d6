/*
 * Holds the vault base URL that the provider puts before secret requests.
 */
namespace TELRIREX.APT.Framework.AzureKeyVault
{
    public class KeyVaultSettings
    {
        public string KeyVaultUrl { get; set; }
    }
}
