/*
 * Formats a message with string.Format and writes it to the diagnostics trace under a fixed
 * prefix.
 */
using System.Diagnostics;

namespace Sage.Data.CRE.Transactional {

	internal class DataTrace {

		public static void WriteLine(string format, params object[] args) {
			string output = string.Format(format, args);
			Trace.WriteLine("--tsData-- " + output);
		}
	}
}
