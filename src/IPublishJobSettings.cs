/*
 * Extends the shared web job settings with the three queue names the publish job reads.
 */
using TELRIREX.Library.WebJob.Core;

namespace TELRIREX.Library.Publish.WebJob
{
    public interface IPublishJobSettings: ILibraryWebJobSettings
    {
        string PublishQueueName { get; }
        string PdfGeneratorQueueName { get;}
        string CreateBackupQueueName { get;}
    }
}
