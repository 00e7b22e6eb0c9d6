/*
 * Database settings for the context factory: connection string, command timeout and EF logging
 * flag.
 */
namespace TELRIREX.Library.DataAccess
{
    public interface ILibraryDBContextFactoryConfigurations
    {
        string ConnectionString { get; }

        int CommandTimeoutInSeconds { get; }

        bool IsEFLoggingEnabled { get; }
    }
}
