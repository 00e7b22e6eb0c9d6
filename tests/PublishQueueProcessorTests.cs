/*
 * Runs the built publish program as a child process against development storage and a fresh SQLite
 * file, and drives it through its queue. The PublishHost fixture creates the database and starts
 * the program once for the test class. Each test seeds its own base and changesets with new ids,
 * puts messages on publish-queue and waits for that queue to empty. It then checks the tables and
 * the create-backup and PDF-generator queues.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Azure.Storage.Queues;
using Dapper;
using Microsoft.Data.Sqlite;
using TELRIREX.Library.Utility;
using Xunit;

namespace TELRIREX.Library.Publish.WebJob.Tests
{
    /// <summary>
    /// Runs the built program against Azurite (UseDevelopmentStorage=true) and a new SQLite file made from db/schema.sql.
    /// </summary>
    public sealed class PublishHost : IDisposable
    {
        /// <summary>
        /// A new file name for each fixture, so no two runs share a database.
        /// </summary>
        public readonly string ConnectionString = $"Data Source={Path.Combine(Path.GetTempPath(), $"publish-{Guid.NewGuid():N}.db")}";
        private readonly Process program;

        public PublishHost()
        {
            using (var connection = new SqliteConnection(this.ConnectionString))
            {
                // The schema is applied before the program starts, so the program's first message
                // already finds the tables.
                connection.Execute(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql")));
            }

            // Output is redirected and read asynchronously below, which keeps the pipe drained so
            // the child never stalls on a full buffer.
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Publish.WebJob.dll"));
            start.ArgumentList.Add($"--Publish.WebJob:ConnectionStrings:LibraryDatabase={this.ConnectionString}");
            // Caps the queue poll back-off at one second so a new message is picked up quickly.
            start.ArgumentList.Add("--AzureWebJobs:Extensions:Queues:MaxPollingInterval=00:00:01");
            this.program = Process.Start(start);
            this.program.BeginOutputReadLine();
        }

        public void Dispose()
        {
            // Kill(true) ends the whole process tree; the database file stays in the temp folder.
            this.program.Kill(true);
        }
    }

    /// <summary>
    /// The fixture is shared, and xUnit runs the tests of one class one after another, so only one
    /// test's messages are in flight at a time.
    /// </summary>
    public class PublishQueueProcessorTests : IClassFixture<PublishHost>
    {
        private const string Owner = "owner@library.test";
        private readonly SqliteConnection database;

        public PublishQueueProcessorTests(PublishHost host)
        {
            this.database = new SqliteConnection(host.ConnectionString);
        }

        private static QueueClient Queue(string name)
        {
            // Base64 encoding matches the program's queue clients; creating the queue lets a test
            // read a queue that the program has not used yet.
            var queue = new QueueClient("UseDevelopmentStorage=true", name, new QueueClientOptions { MessageEncoding = QueueMessageEncoding.Base64 });
            queue.CreateIfNotExists();
            return queue;
        }

        private static string Key(Guid id)
        {
            // The upper-case text form of a Guid, which is the form the program's Dapper handler
            // reads and binds.
            return id.ToString().ToUpperInvariant();
        }

        /// <summary>Adds a base with the lock and one changeset of each given status; returns their ids.</summary>
        private Guid[] Seed(LockSource lockSource, string lockedBy, params ChangesetStatus[] statuses)
        {
            var baseId = Guid.NewGuid();
            // Dapper binds enums as integers, so the Status and LockSource columns hold numbers.
            this.database.Execute("INSERT INTO Bases (Id, LockSource, LockedBy) VALUES (@Id, @lockSource, @lockedBy)", new { Id = Key(baseId), lockSource, lockedBy });
            var changesetIds = statuses.Select(_ => Guid.NewGuid()).ToArray();
            for (int i = 0; i < statuses.Length; i++)
            {
                this.database.Execute("INSERT INTO Changesets (Id, BaseId, Status) VALUES (@Id, @BaseId, @Status)", new { Id = Key(changesetIds[i]), BaseId = Key(baseId), Status = statuses[i] });
            }

            // Example: statuses Working, Backup and Backup return the ids of the base, the working
            // changeset and the two backups, in that order.
            return changesetIds.Prepend(baseId).ToArray();
        }

        /// <summary>Puts the messages on the publish queue and waits until the program has taken them all off.</summary>
        private static async Task Publish(params object[] messages)
        {
            var queue = Queue("publish-queue");
            foreach (var message in messages)
            {
                await queue.SendMessageAsync(JsonSerializer.Serialize(message));
            }

            // Polls every 500 ms; if messages remain when i reaches 120, about 60 seconds, the
            // assertion fails.
            for (int i = 0; (await queue.GetPropertiesAsync()).Value.ApproximateMessagesCount > 0; i++)
            {
                Assert.True(i < 120, "The publish queue was not emptied.");
                await Task.Delay(500);
            }
        }

        private string Snapshot()
        {
            // Rows of all three tables, ordered by id, so two snapshots compare equal when nothing
            // has changed.
            return string.Join("\n", new[] { "Bases", "Changesets", "BaseOperations" }.SelectMany(t => this.database.Query($"SELECT * FROM {t} ORDER BY Id")));
        }

        private static Guid[] QueuedChangesetIds(string queueName)
        {
            // Receives at most 32 messages and reads ChangesetId from each JSON body.
            return Queue(queueName).ReceiveMessages(32).Value
                .Select(m => JsonDocument.Parse(m.MessageText).RootElement.GetProperty("ChangesetId").GetGuid()).ToArray();
        }

        [Fact]
        public async Task PublishesTheWorkingChangesetAndHandsTheLockToBackup()
        {
            // A base locked for publish by the sender, with one working changeset and two backups.
            var ids = Seed(LockSource.PublishInProcess, Owner, ChangesetStatus.Working, ChangesetStatus.Backup, ChangesetStatus.Backup);
            var (baseId, changesetId) = (ids[0], ids[1]);

            await Publish(new { ChangesetId = changesetId, UserEmailId = Owner, EmployeeId = "E42", TelemetryOperationId = Guid.NewGuid().ToString() });

            var published = this.database.QuerySingle("SELECT * FROM Changesets WHERE Id = @Id", new { Id = Key(changesetId) });
            Assert.Equal((ChangesetStatus.Preview, Owner, "E42"), ((ChangesetStatus)published.Status, (string)published.PublishedBy, (string)published.PublishedByEmployeeId));
            // QuerySingle also proves that exactly one Working changeset now exists on the base:
            // the new one.
            var working = Guid.Parse(this.database.QuerySingle<string>("SELECT Id FROM Changesets WHERE BaseId = @Id AND Status = @Status", new { Id = Key(baseId), Status = ChangesetStatus.Working }));
            var operation = this.database.QuerySingle("SELECT * FROM BaseOperations WHERE BaseId = @Id", new { Id = Key(baseId) });
            // The operation points from the new working changeset back to the published one.
            Assert.Equal((BaseOperationType.Publish, Key(working), Key(changesetId)), ((BaseOperationType)operation.OperationType, (string)operation.ChangesetId, (string)operation.SourceChangesetId));
            // Both existing backups are flagged for deletion.
            Assert.Equal(2, this.database.QuerySingle<int>("SELECT COUNT(*) FROM Changesets WHERE BaseId = @Id AND Status = @Status AND IsMarkedForDelete = 1", new { Id = Key(baseId), Status = ChangesetStatus.Backup }));
            var lockedBase = this.database.QuerySingle("SELECT * FROM Bases WHERE Id = @Id", new { Id = Key(baseId) });
            // The lock passes from publish to backup and keeps the same holder.
            Assert.Equal((LockSource.BackupInProcess, Owner), ((LockSource)lockedBase.LockSource, (string)lockedBase.LockedBy));
            // A backup is requested for the new working changeset, and the PDF for the published
            // one.
            Assert.Single(QueuedChangesetIds("create-backup-queue"), working);
            Assert.Single(QueuedChangesetIds("pdf-generator-queue"), changesetId);
        }

        [Fact]
        public async Task RefusesWithoutWorkingChangesetPublishLockOrOwnership()
        {
            // Each of the three bases misses one condition: a working changeset, a publish lock,
            // or a lock held by the sender.
            var noWorkingChangeset = Seed(LockSource.PublishInProcess, Owner, ChangesetStatus.Preview);
            var notLockedForPublish = Seed(LockSource.BackupInProcess, Owner, ChangesetStatus.Working);
            var lockedByAnother = Seed(LockSource.PublishInProcess, "another@library.test", ChangesetStatus.Working);
            string before = this.Snapshot();

            await Publish(
                new { ChangesetId = noWorkingChangeset[1], UserEmailId = Owner, TelemetryOperationId = Guid.NewGuid().ToString() },
                new { ChangesetId = notLockedForPublish[1], UserEmailId = Owner, TelemetryOperationId = Guid.NewGuid().ToString() },
                new { ChangesetId = lockedByAnother[1], UserEmailId = Owner, TelemetryOperationId = Guid.NewGuid().ToString() });

            // No row in any table may change; the queues are not checked.
            Assert.Equal(before, this.Snapshot());
        }

        [Fact]
        public async Task FailureAfterCommitKeepsThePublishAndTheBackupLock()
        {
            var ids = Seed(LockSource.PublishInProcess, Owner, ChangesetStatus.Working);

            // The telemetry id is not a GUID, although EnqueueCreateBackupMessageAsync takes a
            // Guid. The status change and the lock hand-over must still be in the database.
            await Publish(new { ChangesetId = ids[1], UserEmailId = Owner, TelemetryOperationId = "not-a-guid" });

            Assert.Equal(ChangesetStatus.Preview, this.database.QuerySingle<ChangesetStatus>("SELECT Status FROM Changesets WHERE Id = @Id", new { Id = Key(ids[1]) }));
            var lockedBase = this.database.QuerySingle("SELECT * FROM Bases WHERE Id = @Id", new { Id = Key(ids[0]) });
            Assert.Equal((LockSource.BackupInProcess, Owner), ((LockSource)lockedBase.LockSource, (string)lockedBase.LockedBy));
        }
    }
}
