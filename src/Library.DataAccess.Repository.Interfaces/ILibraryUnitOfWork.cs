/*
 * Opens a transaction on the shared context, or drops all tracked entities.
 */
namespace TELRIREX.Library.DataAccess.Repository.Interfaces
{
    public interface ILibraryUnitOfWork
    {
        void Begin();

        void DetachAll();
    }
}
