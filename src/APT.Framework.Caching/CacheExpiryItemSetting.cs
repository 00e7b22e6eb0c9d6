/*
 * Settable expiry entry pairing a timeout number with an expiration mode.
 */
namespace TELRIREX.APT.Framework.Caching
{
    public class CacheExpiryItemSetting : ICacheExpiryItemSetting
    {
        public int Timeout { get; set; }

        public CacheExpirationMode Mode { get; set; }
    }
}
