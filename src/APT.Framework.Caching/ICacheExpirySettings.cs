/*
 * Read-only view of the expiry entries, keyed by cache setting name.
 */
using System.Collections.Generic;

namespace TELRIREX.APT.Framework.Caching
{
    public interface ICacheExpirySettings
    {
        Dictionary<string, ICacheExpiryItemSetting> CacheExpirySettingsData { get; }
    }
}
