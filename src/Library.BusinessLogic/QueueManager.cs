/*
 * Sends create-backup and PDF-generator messages to storage queues. Each Enqueue method builds an
 * anonymous object, and SendAsync makes a Base64-encoding client for the named queue, creates the
 * queue if it is missing and sends the object as JSON. Only the connection string and the two
 * queue names are kept between calls.
 */
using System;
using System.Text.Json;
using System.Threading.Tasks;
using Azure.Storage.Queues;

namespace TELRIREX.Library.BusinessLogic
{
    /// <summary>
    /// Puts messages on the library's storage queues as Base64-encoded JSON, the encoding that a
    /// WebJobs queue trigger reads. A queue slot given an empty name is not used by this WebJob.
    /// </summary>
    public class QueueManager : IQueueManager
    {
        private readonly string storageConnectionString;
        private readonly string pdfGeneratorQueueName;
        private readonly string createBackupQueueName;

        /// <summary>
        /// Queue names are taken by position: after the connection string, the PDF generator name
        /// is the fifth queue name and the create-backup name the ninth, so swapping two string
        /// arguments compiles but sends messages to the wrong queue.
        /// </summary>
        public QueueManager(string storageConnectionString, string queue1Name, string publishQueueName, string queue3Name,
            string queue4Name, string pdfGeneratorQueueName, string queue6Name, string queue7Name, string queue8Name,
            string createBackupQueueName, string queue10Name, string queue11Name, IServiceProvider serviceProvider)
        {
            this.storageConnectionString = storageConnectionString;
            this.pdfGeneratorQueueName = pdfGeneratorQueueName;
            this.createBackupQueueName = createBackupQueueName;
        }

        public Task EnqueueCreateBackupMessageAsync(Guid changesetId, string userEmailId, Guid telemetryOperationId, string employeeId)
        {
            // System.Text.Json keeps these property names, so the body has ChangesetId,
            // UserEmailId, TelemetryOperationId and EmployeeId fields, with the Guids written as
            // hyphenated strings; the tests read ChangesetId back with GetGuid.
            return this.SendAsync(this.createBackupQueueName, new { ChangesetId = changesetId, UserEmailId = userEmailId, TelemetryOperationId = telemetryOperationId, EmployeeId = employeeId });
        }

        public Task EnqueuePdfGeneratorMessage(Guid changesetId, string userEmailId, string telemetryOperationId)
        {
            return this.SendAsync(this.pdfGeneratorQueueName, new { ChangesetId = changesetId, UserEmailId = userEmailId, TelemetryOperationId = telemetryOperationId });
        }

        private async Task SendAsync(string queueName, object message)
        {
            // A new client is made for every send; Base64 encoding matches what the queue trigger
            // and the tests' clients expect.
            var queueClient = new QueueClient(this.storageConnectionString, queueName, new QueueClientOptions { MessageEncoding = QueueMessageEncoding.Base64 });
            // Creating the queue first lets a send to a queue that does not exist yet succeed, at
            // the cost of one extra request per message.
            await queueClient.CreateIfNotExistsAsync();
            await queueClient.SendMessageAsync(JsonSerializer.Serialize(message));
        }
    }
}
