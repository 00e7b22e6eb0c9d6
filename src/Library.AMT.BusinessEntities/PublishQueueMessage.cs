/*
 * Publish-queue message: the changeset to publish, the user's email and employee id, and a
 * telemetry id as text.
 */
using System;

namespace TELRIREX.Library.AMT.BusinessEntities
{
    public class PublishQueueMessage
    {
        public Guid ChangesetId { get; set; }

        public string UserEmailId { get; set; }

        public string EmployeeId { get; set; }

        public string TelemetryOperationId { get; set; }
    }
}
