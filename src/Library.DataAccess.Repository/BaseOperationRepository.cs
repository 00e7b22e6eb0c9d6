/*
 * Adds a BaseOperation row with a fresh id to the scope's shared context. Nothing reaches the
 * database until the unit of work's Commit calls SaveChanges.
 */
using System;
using System.Threading.Tasks;
using TELRIREX.Library.AMT.BusinessEntities;
using TELRIREX.Library.DataAccess.Repository.Interfaces;
using TELRIREX.Library.Utility;

namespace TELRIREX.Library.DataAccess.Repository
{
    public class BaseOperationRepository : IBaseOperationRepository
    {
        private readonly LibraryDbContextFactory dbContextFactory;

        public BaseOperationRepository(LibraryDbContextFactory dbContextFactory)
        {
            this.dbContextFactory = dbContextFactory;
        }

        public Task AddBaseOperation(Guid baseId, BaseOperationType operationType, Guid changesetId, Guid sourceChangesetId)
        {
            // The entity is only tracked at this point, so a DetachAll before Commit discards it.
            this.dbContextFactory.GetDbContext().BaseOperations.Add(new BaseOperation
            {
                Id = Guid.NewGuid(),
                BaseId = baseId,
                OperationType = operationType,
                ChangesetId = changesetId,
                SourceChangesetId = sourceChangesetId
            });
            // The task is already complete because Add does no I/O.
            return Task.CompletedTask;
        }
    }
}
