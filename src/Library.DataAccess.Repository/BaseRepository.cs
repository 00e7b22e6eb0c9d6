/*
 * Edits tracked Base and Changeset entities on the scope's shared context: it locks a base,
 * unlocks it, and looks up the base of a changeset. FindAsync returns an instance that is already
 * tracked without running a query, and the edits are written only when the unit of work commits.
 */
using System;
using System.Threading.Tasks;
using TELRIREX.Library.AMT.BusinessEntities;
using TELRIREX.Library.DataAccess.Repository.Interfaces;
using TELRIREX.Library.Utility;

namespace TELRIREX.Library.DataAccess.Repository
{
    public class BaseRepository : IBaseRepository
    {
        private readonly LibraryDbContextFactory dbContextFactory;
        private readonly ILibraryUserContext libraryUserContext;

        public BaseRepository(LibraryDbContextFactory dbContextFactory, ILibraryUserContext libraryUserContext)
        {
            this.dbContextFactory = dbContextFactory;
            this.libraryUserContext = libraryUserContext;
        }

        /// <summary>
        /// Locks the base for the lock source under the current user's email.
        /// </summary>
        public async Task LockBase(Guid baseId, LockSource lockSource)
        {
            // For an unknown id FindAsync yields null, and the next line then throws
            // NullReferenceException.
            var baseInfo = await this.dbContextFactory.GetDbContext().Bases.FindAsync(baseId);
            baseInfo.LockSource = lockSource;
            // The lock holder is the user context's EmailId, not a parameter, so EmailId must be
            // set in the scope before locking.
            baseInfo.LockedBy = this.libraryUserContext.EmailId;
        }

        public async Task UnlockBase(Guid baseId)
        {
            var baseInfo = await this.dbContextFactory.GetDbContext().Bases.FindAsync(baseId);
            baseInfo.LockSource = LockSource.None;
            baseInfo.LockedBy = null;
        }

        public async Task<Guid> GetBaseByChangesetId(Guid changesetId)
        {
            var changeset = await this.dbContextFactory.GetDbContext().Changesets.FindAsync(changesetId);
            return changeset.BaseId;
        }
    }
}
