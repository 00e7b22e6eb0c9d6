/*
 * Reads changesets: one by id, the working changeset of a base or null, and the ids of all its
 * backup changesets.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TELRIREX.Library.AMT.BusinessEntities;

namespace TELRIREX.Library.DataAccess.Repository.Interfaces
{
    public interface IChangesetQueryRepository
    {
        Task<Changeset> GetChangeset(Guid changesetId);

        Task<Changeset> TryGetWorkingChangeset(Guid baseId);

        Task<List<Guid>> GetAllBackupChangesetIdsAsync(Guid baseId);
    }
}
