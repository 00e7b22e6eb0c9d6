/*
 * Copies the database connection string, command timeout and EF logging flag out of the WebJob
 * settings once, at construction. The properties are get-only, so later changes to those settings
 * are not seen.
 */
using TELRIREX.Library.WebJob.Core;

namespace TELRIREX.Library.DataAccess
{
    public class LibraryDBContextFactoryConfigurations : ILibraryDBContextFactoryConfigurations
    {
        public LibraryDBContextFactoryConfigurations(ILibraryWebJobSettings settings)
        {
            this.ConnectionString = settings.DatabaseConnectionString;
            this.CommandTimeoutInSeconds = settings.DBCommandTimeoutInSeconds;
            this.IsEFLoggingEnabled = settings.IsEFLoggingEnabled;
        }

        public string ConnectionString { get; }

        public int CommandTimeoutInSeconds { get; }

        public bool IsEFLoggingEnabled { get; }
    }
}
