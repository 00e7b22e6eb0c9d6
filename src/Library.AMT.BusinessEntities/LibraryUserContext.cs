/*
 * Settable user context whose EmailId BaseRepository records when it locks a base.
 */
namespace TELRIREX.Library.AMT.BusinessEntities
{
    public class LibraryUserContext : ILibraryUserContext
    {
        public string EmailId { get; set; }
    }
}
