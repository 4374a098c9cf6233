// Stand-in for the Sage.Diagnostics argument checks.
using System;

namespace Sage.Diagnostics
{
    public static class ArgumentValidator
    {
        public static void ValidateNonNullReference(object value, string name, string source)
        {
            if (value == null)
                throw new ArgumentNullException(name, source + ": " + name + " must not be null.");
        }
    }
}
