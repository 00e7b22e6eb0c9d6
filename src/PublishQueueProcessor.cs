/*
 * Handles each publish queue message inside its own dependency-injection scope. It stops without
 * changes unless the changeset's base has a working changeset and is locked for publish by the
 * requesting user. Otherwise it publishes the changeset to preview, records the operation, marks
 * the base's backup changesets for delete, switches the lock to backup and commits. After the
 * commit it enqueues a create-backup message and a PDF generator message. A failure before the
 * commit unlocks the base, while a failure after it is only logged.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Azure.WebJobs;
using TELRIREX.Library.BusinessLogic;
using TELRIREX.Library.AMT.BusinessEntities;
using TELRIREX.APT.Framework.Utility;
using Microsoft.Extensions.DependencyInjection;
using TELRIREX.Library.DataAccess.Repository.Interfaces;
using TELRIREX.Library.Utility.Extensions;
using TELRIREX.APT.Framework.Data.Core;
using TELRIREX.Library.Utility;

namespace TELRIREX.Library.Publish.WebJob
{
    /// <summary>
    /// Registered as a singleton, so one instance serves every message; per-message state lives in
    /// the scope and in locals, not in these fields.
    /// </summary>
    public class PublishQueueProcessor
    {
        #region Private fields
        private readonly ILogger<PublishQueueProcessor> logger;
        private readonly IQueueManager queueManager;
        private readonly IServiceProvider serviceProvider;
        #endregion

        public PublishQueueProcessor(ILogger<PublishQueueProcessor> logger, IQueueManager queueManager, IServiceProvider serviceProvider)
        {
            this.logger = logger;
            this.queueManager = queueManager;
            this.serviceProvider = serviceProvider;
        }

        /// <summary>
        /// PublishJobNameResolver resolves the %publishqueuename% placeholder to the configured
        /// queue name.
        /// </summary>
        public async Task Processor(
            [QueueTrigger("%publishqueuename%")] PublishQueueMessage publishQueueMessage)
        {
            // If Publish Queue message is null
            ArgumentGuard.NotNull(publishQueueMessage, nameof(publishQueueMessage));

            // Process the valid Publish queue message
            DateTime startTime = DateTime.UtcNow;

            using IServiceScope scope = serviceProvider.CreateScope(publishQueueMessage.TelemetryOperationId.ToString());
            this.logger.LogInformation("New Message in Publish Queue with Operation Id : {0} and Changeset Id : {1} and triggered by {2}", publishQueueMessage.TelemetryOperationId, publishQueueMessage.ChangesetId, publishQueueMessage.UserEmailId);

            // All of these come from the message's scope, so each message gets its own
            // repositories, units of work and user context, and they are released when the scope
            // is disposed at the end of the method.
            var changesetQueryRepository = scope.ServiceProvider.GetRequiredService<IChangesetQueryRepository>();
            var changesetRepository = scope.ServiceProvider.GetRequiredService<IChangesetRepository>();
            var unitOfWork = scope.ServiceProvider.GetRequiredService<IUnitOfWork>();
            var libraryUnitOfWork = scope.ServiceProvider.GetRequiredService<ILibraryUnitOfWork>();
            var baseRepository = scope.ServiceProvider.GetRequiredService<IBaseRepository>();
            var baseQueryRepository = scope.ServiceProvider.GetRequiredService<IBaseQueryRepository>();
            var cacheService = scope.ServiceProvider.GetRequiredService<IMasterDataCacheHelper>();
            var baseOperationRepository = scope.ServiceProvider.GetRequiredService<IBaseOperationRepository>();
            var libraryUserContext = scope.ServiceProvider.GetRequiredService<ILibraryUserContext>();
            // Set right after the commit; the catch block uses it to tell a failed publish, which
            // must be unlocked, from a failed enqueue after a committed publish.
            bool committed = false;
            try
            {
                var changeset = await changesetQueryRepository.GetChangeset(publishQueueMessage.ChangesetId);
                // This only checks that the changeset's base has some working changeset. An early
                // return here, or at either lock check below, ends the call normally and leaves
                // the base and its lock untouched.
                var workingChangeset = await changesetQueryRepository.TryGetWorkingChangeset(changeset.BaseId);
                if (workingChangeset == null)
                {
                    this.logger.LogInformation("Changeset {0} is not a working set.", changeset.Id);
                    return;
                }

                var baseInfo = await baseQueryRepository.TryGetBase(changeset.BaseId);
                if (baseInfo.LockSource != LockSource.PublishInProcess)
                {
                    this.logger.LogInformation("Base {0} is not locked for publish.", baseInfo.Id);
                    return;
                }

                // String inequality is ordinal and case-sensitive, so a lock owner that differs
                // from the message's UserEmailId only in letter case counts as another user.
                if (baseInfo.LockedBy != publishQueueMessage.UserEmailId)
                {
                    this.logger.LogInformation("Base {0} is not locked by user {1}.", baseInfo.Id, baseInfo.LockedBy);
                    return;
                }

                libraryUnitOfWork.Begin();

                //perform publish accepts
                var newWorkingChangesetId = await changesetRepository.PublishToPreview(publishQueueMessage.ChangesetId, publishQueueMessage.UserEmailId, publishQueueMessage.EmployeeId);
                // Records a Publish operation on the base that links the new working changeset id
                // to the published changeset id.
                await baseOperationRepository.AddBaseOperation(changeset.BaseId, BaseOperationType.Publish, newWorkingChangesetId, publishQueueMessage.ChangesetId);

                //deleted backup changesets as part of publish
                await MarkBackupChangesetsForDelete(baseInfo, newWorkingChangesetId, publishQueueMessage, changesetQueryRepository, changesetRepository);

                // The lock change is made under the requester's email, not "Publish Job". The
                // context belongs to this message's scope.
                libraryUserContext.EmailId = publishQueueMessage.UserEmailId;
                
                logger.LogInformation("Starting - Changing Lock Source from Publish to Backup");
                // Replaces the PublishInProcess lock with BackupInProcess, the state the base
                // stays in for the create-backup message enqueued after the commit.
                await baseRepository.LockBase(baseInfo.Id, LockSource.BackupInProcess);
                logger.LogInformation("Finishing - Changing Lock Source from Publish to Backup");
                // The queue messages are sent only after the commit. If enqueueing then fails, the
                // publish stays committed and the base keeps its backup lock.
                unitOfWork.Commit();
                // From here on the catch block leaves the base locked, since the publish is
                // already stored.
                committed = true;

                DateTime endTime = DateTime.UtcNow;
                // Measures only up to the commit. For example, a start at 10:00:00.0 and an end at
                // 10:00:12.5 logs 12.5 seconds; the enqueue time below is not included.
                this.logger.LogInformation("Time taken to process publish message with operation Id - {0} and Changeset Id : {1} is : {2} seconds", publishQueueMessage.TelemetryOperationId, publishQueueMessage.ChangesetId, endTime.Subtract(startTime).TotalSeconds);
                this.logger.LogInformation("Publish is successful for changeset id : {0} and message is placed to PDF queue", publishQueueMessage.ChangesetId);

                // Guid.Parse throws if TelemetryOperationId is not a valid GUID. That happens
                // after the commit, so the base stays locked for backup.
                await queueManager.EnqueueCreateBackupMessageAsync(newWorkingChangesetId, publishQueueMessage.UserEmailId, Guid.Parse(publishQueueMessage.TelemetryOperationId), publishQueueMessage.EmployeeId);
                //add pdf message to queue
                await queueManager.EnqueuePdfGeneratorMessage(publishQueueMessage.ChangesetId, publishQueueMessage.UserEmailId, publishQueueMessage.TelemetryOperationId);
            }
            catch (Exception ex)
            {
                // Every exception from the try block ends here and is not rethrown, so the trigger
                // call completes without error.
                this.logger.LogError("An exception occurred while publishing the changeset for changesetId {0} Exception: {1}", publishQueueMessage.ChangesetId, ex);

                //Unlock the base if the processing fails before the publish is committed
                if (committed)
                {
                    // After the commit the publish stands and the lock stays BackupInProcess; this
                    // code undoes nothing.
                    return;
                }

                libraryUnitOfWork.DetachAll();
                // If the unlock itself fails, that failure is only logged. The base can then stay
                // locked as Publish.
                try
                {
                    // The base is found again from the message's changeset id, because locals from
                    // the try block are out of scope here and the failure may have come before
                    // they were loaded.
                    var baseId= await baseRepository.GetBaseByChangesetId(publishQueueMessage.ChangesetId);
                    // This unlock runs for any failure before the commit, including one thrown
                    // before the lock checks above.
                    await baseRepository.UnlockBase(baseId);
                    unitOfWork.Commit();
                    this.logger.LogInformation("Publish Process Completed for Operation Id : {0} and and Changeset Id : {1} and triggered by {2}", publishQueueMessage.TelemetryOperationId, publishQueueMessage.ChangesetId, publishQueueMessage.UserEmailId);
                }
                catch (Exception exec)
                {
                    this.logger.LogError("An exception occured while unlocking the base in publish process. Publish Changeset {0} Exception {1}", publishQueueMessage.ChangesetId, exec);
                }
            }
        }

        /// <summary>
        /// Called inside the publish unit of work, after the new working changeset exists and
        /// before the lock switch.
        /// </summary>
        private async Task MarkBackupChangesetsForDelete(Base baseInfo, Guid currentWorkingChangesetId,
            PublishQueueMessage publishQueueMessage, IChangesetQueryRepository changesetQueryRepository, IChangesetRepository changesetRepository)
        {
            var allBackupChangesetIds = await changesetQueryRepository.GetAllBackupChangesetIdsAsync(baseInfo.Id);

            // An empty list skips the delete call, so a base without backups adds no write.
            if (allBackupChangesetIds.Count > 0)
            {
                await changesetRepository.MarkChangesetForDelete(allBackupChangesetIds);
            }
        }
    }
}
