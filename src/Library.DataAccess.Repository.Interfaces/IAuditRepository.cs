/*
 * Empty audit repository contract with no members to implement.
 */
namespace TELRIREX.Library.DataAccess.Repository.Interfaces
{
    public interface IAuditRepository
    {
    }
}
