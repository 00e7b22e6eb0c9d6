/*
 * Changeset row: its base, status and delete mark, plus the email and employee id recorded when it
 * is published.
 */
using System;
using TELRIREX.Library.Utility;

namespace TELRIREX.Library.AMT.BusinessEntities
{
    public class Changeset
    {
        public Guid Id { get; set; }

        public Guid BaseId { get; set; }

        public ChangesetStatus Status { get; set; }

        public bool IsMarkedForDelete { get; set; }

        public string PublishedBy { get; set; }

        public string PublishedByEmployeeId { get; set; }
    }
}
