/*
 * Records a base operation that links a new changeset to the changeset it came from.
 */
using System;
using System.Threading.Tasks;
using TELRIREX.Library.Utility;

namespace TELRIREX.Library.DataAccess.Repository.Interfaces
{
    public interface IBaseOperationRepository
    {
        Task AddBaseOperation(Guid baseId, BaseOperationType operationType, Guid changesetId, Guid sourceChangesetId);
    }
}
