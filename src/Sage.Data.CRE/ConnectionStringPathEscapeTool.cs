/*
 * Swaps semicolons and equals signs in a path for placeholder tokens and back, so a path can sit
 * inside semicolon-separated key=value text.
 */
using System;

namespace Sage.Data.CRE
{
    public class ConnectionStringPathEscapeTool
    {
        private const string escaped_semi_colon = "<semi-colon>";
		private const string semi_colon = ";";
		private const string escaped_equal = "<equal>";
		private const string equal = "=";

		public static string EscapePath(string path)
		{
			// Example: a;b=c becomes a<semi-colon>b<equal>c.
			path = path.Replace(semi_colon, escaped_semi_colon);
			path = path.Replace(equal, escaped_equal);

			return path;
		}

		public static string DescapePath(string path)
		{
			path = path.Replace(escaped_semi_colon, semi_colon);
			path = path.Replace(escaped_equal, equal);

			return path;
		}
    }
}
