/*
 * Controls the transaction and change tracker of the scope's shared context. Begin opens a
 * transaction that later SaveChanges calls and Dapper reads join, Commit saves and then commits,
 * and DetachAll forgets all tracked entities.
 */
using TELRIREX.APT.Framework.Data.Core;
using TELRIREX.Library.DataAccess.Repository.Interfaces;

namespace TELRIREX.Library.DataAccess
{
    public class UnitOfWork : ILibraryUnitOfWork, IUnitOfWork
    {
        private readonly LibraryDbContextFactory dbContextFactory;

        public UnitOfWork(LibraryDbContextFactory dbContextFactory)
        {
            this.dbContextFactory = dbContextFactory;
        }

        public void Begin()
        {
            this.dbContextFactory.GetDbContext().Database.BeginTransaction();
        }

        /// <summary>
        /// Saves the tracked changes and commits the transaction that Begin opened, if one is open.
        /// </summary>
        public void Commit()
        {
            var dbContext = this.dbContextFactory.GetDbContext();
            dbContext.SaveChanges();
            // Disposing the committed transaction clears CurrentTransaction. Without Begin it is
            // null, and SaveChanges alone has already written the changes.
            using var transaction = dbContext.Database.CurrentTransaction;
            transaction?.Commit();
        }

        public void DetachAll()
        {
            this.dbContextFactory.GetDbContext().ChangeTracker.Clear();
        }
    }
}
