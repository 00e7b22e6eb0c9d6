/*
 * Empty interface; the publish processor resolves its implementation.
 */
namespace TELRIREX.Library.BusinessLogic
{
    public interface IMasterDataCacheHelper
    {
    }
}
