/*
 * Base lock states; publishing hands PublishInProcess over to BackupInProcess.
 */
namespace TELRIREX.Library.Utility
{
    public enum LockSource
    {
        None,
        PublishInProcess,
        BackupInProcess
    }
}
