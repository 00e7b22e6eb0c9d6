using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace TELRIREX.Library.DataAccess
{
    /// <summary>
    /// Scoped: every repository and unit of work of one scope gets the same context, so they share
    /// its change tracker, connection and transaction.
    /// </summary>
    public class LibraryDbContextFactory : IDisposable
    {
        private readonly LibraryDbContext dbContext;

        public LibraryDbContextFactory(ILibraryDBContextFactoryConfigurations configurations, ILoggerFactory loggerFactory)
        {
            var options = new DbContextOptionsBuilder<LibraryDbContext>()
                .UseSqlite(configurations.ConnectionString, o => o.CommandTimeout(configurations.CommandTimeoutInSeconds));
            if (configurations.IsEFLoggingEnabled)
            {
                options.UseLoggerFactory(loggerFactory);
            }

            this.dbContext = new LibraryDbContext(options.Options);
        }

        public LibraryDbContext GetDbContext()
        {
            return this.dbContext;
        }

        public void Dispose()
        {
            this.dbContext.Dispose();
        }
    }
}
