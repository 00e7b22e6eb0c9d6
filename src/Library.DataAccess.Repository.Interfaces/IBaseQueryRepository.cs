/*
 * Looks up a base by id and yields null when none exists.
 */
using System;
using System.Threading.Tasks;
using TELRIREX.Library.AMT.BusinessEntities;

namespace TELRIREX.Library.DataAccess.Repository.Interfaces
{
    public interface IBaseQueryRepository
    {
        Task<Base> TryGetBase(Guid baseId);
    }
}
