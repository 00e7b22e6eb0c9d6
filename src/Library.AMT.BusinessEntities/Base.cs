/*
 * Base row: its id, plus the lock source and the email of the lock holder.
 */
using System;
using TELRIREX.Library.Utility;

namespace TELRIREX.Library.AMT.BusinessEntities
{
    public class Base
    {
        public Guid Id { get; set; }

        public LockSource LockSource { get; set; }

        public string LockedBy { get; set; }
    }
}
