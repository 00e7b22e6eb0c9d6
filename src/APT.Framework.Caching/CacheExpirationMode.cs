/*
 * Cache expiry modes; the tests expect unmatched mode text to become Absolute.
 */
namespace TELRIREX.APT.Framework.Caching
{
    public enum CacheExpirationMode
    {
        Absolute,
        Sliding,
        AbsoluteRelative
    }
}
