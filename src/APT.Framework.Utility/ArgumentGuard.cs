/*
 * Throws ArgumentNullException carrying the given parameter name when the value is null; otherwise
 * it does nothing.
 */
using System;

namespace TELRIREX.APT.Framework.Utility
{
    public static class ArgumentGuard
    {
        public static void NotNull(object value, string name)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }
    }
}
