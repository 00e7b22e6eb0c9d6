/*
 * Sets or clears the lock on a base, and finds the base a changeset belongs to.
 */
using System;
using System.Threading.Tasks;
using TELRIREX.Library.Utility;

namespace TELRIREX.Library.DataAccess.Repository.Interfaces
{
    public interface IBaseRepository
    {
        Task LockBase(Guid baseId, LockSource lockSource);

        Task UnlockBase(Guid baseId);

        Task<Guid> GetBaseByChangesetId(Guid changesetId);
    }
}
