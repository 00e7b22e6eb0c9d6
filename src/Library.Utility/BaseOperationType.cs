/*
 * Kinds of base operation; Publish is the only member.
 */
namespace TELRIREX.Library.Utility
{
    public enum BaseOperationType
    {
        Publish
    }
}
