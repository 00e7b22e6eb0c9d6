/*
 * Queue contract: the create-backup message takes a Guid telemetry id, the PDF generator message a
 * string one.
 */
using System;
using System.Threading.Tasks;

namespace TELRIREX.Library.BusinessLogic
{
    public interface IQueueManager
    {
        Task EnqueueCreateBackupMessageAsync(Guid changesetId, string userEmailId, Guid telemetryOperationId, string employeeId);

        Task EnqueuePdfGeneratorMessage(Guid changesetId, string userEmailId, string telemetryOperationId);
    }
}
