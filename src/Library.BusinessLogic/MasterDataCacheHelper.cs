namespace TELRIREX.Library.BusinessLogic
{
    /// <summary>
    /// Resolved by the publish processor; the publish job reads no master data.
    /// </summary>
    public class MasterDataCacheHelper : IMasterDataCacheHelper
    {
    }
}
