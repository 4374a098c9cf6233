/*
 * Escapes regular-expression metacharacters by putting a backslash before each one, so the
 * returned text matches itself literally when placed inside a pattern.
 */
using System;

namespace Sage.Data.CRE {
	internal sealed class regexhelper
	{
        public static string EscapeSpecialChars(string source) 
        {
            // Backslashes are doubled first so the backslashes added by the later replacements are
            // not escaped again; for example "a.b(" becomes "a\.b\(".
            source = source.Replace("\\", "\\\\");
            source = source.Replace("[", "\\[");
            source = source.Replace("]", "\\]");
            source = source.Replace("(", "\\(");
            source = source.Replace(")", "\\)");
            source = source.Replace("{", "\\{");
            source = source.Replace("}", "\\}");
            source = source.Replace("^", "\\^");
            source = source.Replace("$", "\\$");
            source = source.Replace(".", "\\.");
            source = source.Replace("|", "\\|");
            source = source.Replace("?", "\\?");
            source = source.Replace("*", "\\*");
            source = source.Replace("+", "\\+");
            return source;
        }

        public regexhelper()
        {
        }
	}
}
