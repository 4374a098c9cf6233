/*
 * Reads a whitespace-separated text file of application entries into a DataTable keyed on the
 * application abbreviation. The constructor sets column defaults and hands the schema to the base
 * class, whose Load calls LoadFromStream to turn each line into one row.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace Sage.Data.CRE.Transactional
{
	#region File Implementations

	// Investigative: {SY_APPLICATIONS, TS_APPLICATIONS}
	internal class AplFile : BaseTextFile
	{
		#region Column Names

		public const string APPL_ABBR = "APPL_ABBR";
		public const string APPL_NAME = "APPL_NAME";
		public const string SHOW = "SHOW";
		public const string BATCH_TOTALS = "BATCH_TOTALS";
		public const string UPDATES = "UPDATES";
		public const string EIS = "EIS";
		public const string USING_RLS = "USING_RLS";
		public const string IN_PARTIAL_WSI = "IN_PARTIAL_WSI";

		#endregion

		#region Constructors and Destructor

		public AplFile()
			: this("APL_TS_APPLICATIONS")
		{
		}
		public AplFile(string tableName)
			: this(tableName, "tsPath://Accounting.Miscellaneous/TS.APL")
		{
		}

        /// <summary>
        /// Column order matters: the constructor sets defaults by index, 2 through 7 being the six
        /// boolean flags.
        /// </summary>
        private DataColumn[] columns = new DataColumn[] { new DataColumn(APPL_ABBR, typeof(string)),
                                      new DataColumn(APPL_NAME, typeof(string)),
                                      new DataColumn(SHOW, typeof(bool)),
                                      new DataColumn(BATCH_TOTALS, typeof(bool)),
                                      new DataColumn(UPDATES, typeof(bool)),
                                      new DataColumn(EIS, typeof(bool)),
                                      new DataColumn(USING_RLS, typeof(bool)),
                                      new DataColumn(IN_PARTIAL_WSI, typeof(bool)) };

		// Defined the schema.
		public AplFile(string tableName, string path) : base(tableName, path)
		{
			// A flag absent from a line keeps its default: SHOW and EIS start true and are only
			// turned off by NO_SHOW or NO_EIS; the rest start false and are only turned on by
			// their keyword.
			columns[2].DefaultValue = true;
			columns[3].DefaultValue = false;
			columns[4].DefaultValue = false;
			columns[5].DefaultValue = true;
			columns[6].DefaultValue = false;
			columns[7].DefaultValue = false;
			this.SetTableSchema(columns);
			this.SetPrimaryKey(new DataColumn[] { columns[0] });
		}


		#endregion Constructors and Destructor

		#region Template Method Implementations

		protected override void LoadFromStream(TextReader reader, DataTable table)
		{
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				DataRow row = table.NewRow();

				// Trimming leaves a non-empty last token, so NextNonEmpty inside the loop finds
				// one even where runs of spaces or tabs produced empty tokens.
				string content = line.Trim();
				string[] tokens = content.Split(' ', '\t');
				int index = 0;
				row[APPL_ABBR] = NextNonEmpty(tokens, ref index);
				StringBuilder applName = new StringBuilder(NextNonEmpty(tokens, ref index));
				while (index < tokens.Length)
				{
					string token = NextNonEmpty(tokens, ref index);

					// Keywords match case-insensitively anywhere after the second word; any other
					// token is appended to the name. Example: "AR Accounts  Receivable use_rls"
					// gives APPL_ABBR AR, APPL_NAME "Accounts Receivable", USING_RLS true.
					switch (token.ToUpper())
					{
						case "NO_SHOW":
							row[SHOW] = false;
							break;
						case BATCH_TOTALS:
							row[BATCH_TOTALS] = true;
							break;
						case UPDATES:
							row[UPDATES] = true;
							break;
						case "NO_EIS":
							row[EIS] = false;
							break;
						case "USE_RLS":
							row[USING_RLS] = true;
							break;
						case IN_PARTIAL_WSI:
							row[IN_PARTIAL_WSI] = true;
							break;
						case "FULL_SCREEN":
							// FULL_SCREEN is not supported.
							break;
						default:
							// We're either at the initial header or some part of the name.
							applName.Append(' ');
							applName.Append(token);
							break;
					}
				}
				row[APPL_NAME] = applName.ToString();
				table.Rows.Add(row);
			}
		}

		protected override void SaveToStream(TextWriter writer, DataTable table)
		{
            throw new NotImplementedException("APL File Save To Stream");
		}

		#endregion Template Method Implementations

	}

	#endregion File Implementations
}
