/*
 * User identity contract; BaseRepository stores its EmailId as the lock holder.
 */
namespace TELRIREX.Library.AMT.BusinessEntities
{
    public interface ILibraryUserContext
    {
        string EmailId { get; set; }
    }
}
