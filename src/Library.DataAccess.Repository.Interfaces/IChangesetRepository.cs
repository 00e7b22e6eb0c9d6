/*
 * Moves a changeset to preview and returns the new working changeset's id, and flags changesets
 * for deletion.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TELRIREX.Library.DataAccess.Repository.Interfaces
{
    public interface IChangesetRepository
    {
        Task<Guid> PublishToPreview(Guid changesetId, string userEmailId, string employeeId);

        Task MarkChangesetForDelete(List<Guid> changesetIds);
    }
}
