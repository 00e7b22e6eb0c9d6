/*
 * Settings every library WebJob exposes; the host builder maps StorageConnectionString to
 * AzureWebJobsStorage.
 */
namespace TELRIREX.Library.WebJob.Core
{
    public interface ILibraryWebJobSettings
    {
        string StorageConnectionString { get; }

        string DatabaseConnectionString { get; }

        int DBCommandTimeoutInSeconds { get; }

        bool IsEFLoggingEnabled { get; }
    }
}
