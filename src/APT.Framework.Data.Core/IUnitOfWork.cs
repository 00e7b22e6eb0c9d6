/*
 * Contract for writing all pending work in one call; UnitOfWork implements it.
 */
namespace TELRIREX.APT.Framework.Data.Core
{
    public interface IUnitOfWork
    {
        void Commit();
    }
}
