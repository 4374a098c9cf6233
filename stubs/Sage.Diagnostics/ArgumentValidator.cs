// Stand-in for Sage.Diagnostics.ArgumentValidator (argument checks of the outside diagnostics library):
// only the members the parts call.
using System;

namespace Sage.Diagnostics
{
    public static partial class ArgumentValidator
    {
        public static void ValidateNonNullReference(object value, string name, string source)
        {
            if (value == null)
                throw new ArgumentNullException(name, source + ": " + name + " must not be null.");
        }

        public static void ValidateNonEmptyString(string value, string name, string source)
        {
            ValidateNonNullReference(value, name, source);
            if (value.Length == 0)
                throw new ArgumentException(source + ": " + name + " must not be empty.", name);
        }

        public static void ValidateMinIntegerValue(int value, string name, string source, int min)
        {
            if (value < min)
                throw new ArgumentOutOfRangeException(name, value, source + ": " + name + " must be at least " + min + ".");
        }
    }
}
