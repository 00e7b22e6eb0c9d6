/*
 * Operation log row; for Publish, ChangesetId is the new working changeset and SourceChangesetId
 * the published one.
 */
using System;
using TELRIREX.Library.Utility;

namespace TELRIREX.Library.AMT.BusinessEntities
{
    public class BaseOperation
    {
        public Guid Id { get; set; }

        public Guid BaseId { get; set; }

        public BaseOperationType OperationType { get; set; }

        public Guid ChangesetId { get; set; }

        public Guid SourceChangesetId { get; set; }
    }
}
