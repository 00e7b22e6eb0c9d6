/*
 * Reads changesets with Dapper over the EF context's connection, passing the open transaction if
 * there is one so the reads run inside it. The reads see saved rows only, not tracked changes that
 * are still waiting for SaveChanges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using TELRIREX.Library.AMT.BusinessEntities;
using TELRIREX.Library.DataAccess.Repository.Interfaces;
using TELRIREX.Library.Utility;

namespace TELRIREX.Library.DataAccess.Repository
{
    public class ChangesetQueryRepository : IChangesetQueryRepository
    {
        private readonly LibraryDbContextFactory dbContextFactory;

        public ChangesetQueryRepository(LibraryDbContextFactory dbContextFactory)
        {
            this.dbContextFactory = dbContextFactory;
        }

        public Task<Changeset> GetChangeset(Guid changesetId)
        {
            var database = this.dbContextFactory.GetDbContext().Database;
            // QuerySingleAsync throws InvalidOperationException when no changeset has the id.
            return database.GetDbConnection().QuerySingleAsync<Changeset>(
                "SELECT * FROM Changesets WHERE Id = @changesetId", new { changesetId }, database.CurrentTransaction?.GetDbTransaction());
        }

        public Task<Changeset> TryGetWorkingChangeset(Guid baseId)
        {
            var database = this.dbContextFactory.GetDbContext().Database;
            // Dapper sends the enum as its integer value. With no working changeset the result is
            // null; with several, it is the first row returned.
            return database.GetDbConnection().QueryFirstOrDefaultAsync<Changeset>(
                "SELECT * FROM Changesets WHERE BaseId = @baseId AND Status = @status",
                new { baseId, status = ChangesetStatus.Working }, database.CurrentTransaction?.GetDbTransaction());
        }

        public async Task<List<Guid>> GetAllBackupChangesetIdsAsync(Guid baseId)
        {
            var database = this.dbContextFactory.GetDbContext().Database;
            // Example: a base with changesets Working, Backup and Backup yields the two Backup
            // ids; a base with no backups gives an empty list.
            var changesetIds = await database.GetDbConnection().QueryAsync<Guid>(
                "SELECT Id FROM Changesets WHERE BaseId = @baseId AND Status = @status",
                new { baseId, status = ChangesetStatus.Backup }, database.CurrentTransaction?.GetDbTransaction());
            return changesetIds.ToList();
        }
    }
}
