/*
 * Reads a base with Dapper on the EF context's own connection. When Begin has opened a
 * transaction, the query runs inside it, so rows saved earlier in that transaction are visible.
 */
using System;
using System.Threading.Tasks;
using Dapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using TELRIREX.Library.AMT.BusinessEntities;
using TELRIREX.Library.DataAccess.Repository.Interfaces;

namespace TELRIREX.Library.DataAccess.Repository
{
    public class BaseQueryRepository : IBaseQueryRepository
    {
        private readonly LibraryDbContextFactory dbContextFactory;

        public BaseQueryRepository(LibraryDbContextFactory dbContextFactory)
        {
            this.dbContextFactory = dbContextFactory;
        }

        public Task<Base> TryGetBase(Guid baseId)
        {
            var database = this.dbContextFactory.GetDbContext().Database;
            // Dapper bypasses the change tracker, so edits that SaveChanges has not yet written
            // are not seen. When no row matches, the result is null.
            return database.GetDbConnection().QueryFirstOrDefaultAsync<Base>(
                "SELECT * FROM Bases WHERE Id = @baseId", new { baseId }, database.CurrentTransaction?.GetDbTransaction());
        }
    }
}
