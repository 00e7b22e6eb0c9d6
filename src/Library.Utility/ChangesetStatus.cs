/*
 * Changeset states; publishing turns a Working changeset into Preview.
 */
namespace TELRIREX.Library.Utility
{
    public enum ChangesetStatus
    {
        Working,
        Preview,
        Backup
    }
}
