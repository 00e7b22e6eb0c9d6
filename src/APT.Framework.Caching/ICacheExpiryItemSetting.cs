/*
 * Read-only view of one cache entry's timeout and expiration mode.
 */
namespace TELRIREX.APT.Framework.Caching
{
    public interface ICacheExpiryItemSetting
    {
        int Timeout { get; }

        CacheExpirationMode Mode { get; }
    }
}
