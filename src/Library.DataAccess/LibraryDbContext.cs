/*
 * EF Core context over the Bases, Changesets and BaseOperations tables; the factory builds one per
 * scope with SQLite options.
 */
using Microsoft.EntityFrameworkCore;
using TELRIREX.Library.AMT.BusinessEntities;

namespace TELRIREX.Library.DataAccess
{
    public class LibraryDbContext : DbContext
    {
        public LibraryDbContext(DbContextOptions<LibraryDbContext> options)
            : base(options)
        {
        }

        public DbSet<Base> Bases { get; set; }

        public DbSet<Changeset> Changesets { get; set; }

        public DbSet<BaseOperation> BaseOperations { get; set; }
    }
}
