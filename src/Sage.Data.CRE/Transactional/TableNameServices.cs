/*
 * Builds table names from text by reducing it to upper-case letters, digits and single
 * underscores.
 */
using System;
using System.Text.RegularExpressions;
using Sage.LS1;

namespace Sage.Data.CRE.Transactional {
	
	public sealed class TableNameServices {
		
		private static readonly Regex nameConverter = new Regex(@"[^A-Z_0-9]");
		private static readonly Regex underscoreCollapser = new Regex(@"__+");

		/// <summary>
		/// Trims, upper-cases, turns every other character into an underscore and collapses runs of
		/// underscores: " my-file.v2 " becomes MY_FILE_V2. Leading and trailing underscores are
		/// kept.
		/// </summary>
		public static string ConvertName(string name) {
			string upper_name = name.Trim().ToUpper();
			string converted_name = nameConverter.Replace(upper_name, @"_");
			return underscoreCollapser.Replace(converted_name, @"_");
		}

		/// <summary>
		/// The extension goes first: Jobs.dat with record type Header gives DAT_JOBS_HEADER, and a
		/// path with no extension gives a name that starts with an underscore.
		/// </summary>
		public static string GetTableName(string path, string recordType) {
			string filename = System.IO.Path.GetFileNameWithoutExtension(path);
			string extension = System.IO.Path.GetExtension(path).Replace(".", string.Empty);
			return ConvertName(string.Format("{0}_{1}_{2}", extension, filename, recordType));
		}
	}
}
