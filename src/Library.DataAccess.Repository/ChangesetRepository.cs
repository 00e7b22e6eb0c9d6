using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using TELRIREX.Library.AMT.BusinessEntities;
using TELRIREX.Library.DataAccess.Repository.Interfaces;
using TELRIREX.Library.Utility;

namespace TELRIREX.Library.DataAccess.Repository
{
    /// <summary>
    /// Changes are tracked by the scope's context and written by the unit of work's Commit.
    /// </summary>
    public class ChangesetRepository : IChangesetRepository
    {
        private readonly LibraryDbContextFactory dbContextFactory;

        public ChangesetRepository(LibraryDbContextFactory dbContextFactory)
        {
            this.dbContextFactory = dbContextFactory;
        }

        /// <summary>
        /// Publishes the changeset to preview and opens a new working changeset on its base.
        /// </summary>
        /// <returns>The id of the new working changeset.</returns>
        public async Task<Guid> PublishToPreview(Guid changesetId, string userEmailId, string employeeId)
        {
            var dbContext = this.dbContextFactory.GetDbContext();
            var changeset = await dbContext.Changesets.FindAsync(changesetId);
            changeset.Status = ChangesetStatus.Preview;
            changeset.PublishedBy = userEmailId;
            changeset.PublishedByEmployeeId = employeeId;
            var workingChangeset = new Changeset
            {
                Id = Guid.NewGuid(),
                BaseId = changeset.BaseId,
                Status = ChangesetStatus.Working
            };
            dbContext.Changesets.Add(workingChangeset);
            return workingChangeset.Id;
        }

        public async Task MarkChangesetForDelete(List<Guid> changesetIds)
        {
            var changesets = await this.dbContextFactory.GetDbContext().Changesets.Where(c => changesetIds.Contains(c.Id)).ToListAsync();
            foreach (var changeset in changesets)
            {
                changeset.IsMarkedForDelete = true;
            }
        }
    }
}
