/*
 * Maps a cache setting name, such as MasterDataSettings, to its timeout and mode.
 */
using System.Collections.Generic;

namespace TELRIREX.APT.Framework.Caching
{
    public class CacheExpirySettings : ICacheExpirySettings
    {
        public Dictionary<string, ICacheExpiryItemSetting> CacheExpirySettingsData { get; set; }
    }
}
