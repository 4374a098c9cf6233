/*
 * Formats and unformats field text through the provider's formatting interface, but only when the
 * field's schema row marks it as Formatted; otherwise text passes through unchanged. Schema rows
 * are looked up once per "table.column" and cached. Descriptions are loaded in bulk on the first
 * Describe call. Every lookup opens a short-lived connection from the connection info chosen at
 * construction and disposes it before returning.
 */
using System;
using System.Collections;
using System.Data;
using System.Text.RegularExpressions;
using Sage.Data.AOF;
using Sage.Data.CRE;
using Sage.Data.CRE.Transactional;

namespace Sage.Business.CRE
{
	/// <summary>
	/// Formats and unformats field values by their dictionary definition (correspondence code and section) through
	/// the data provider's field formatting, and replaces description codes by the data folder's descriptions.
	/// </summary>
	public class FormattingService
	{
		/// <summary>
		/// Set only in the constructor, so a later change to the session's accounting info does not
		/// reach an existing instance.
		/// </summary>
		private IConnectionInfo _connectionInfo;
		/// <summary>
		/// Keyed "table.column"; a null value is stored for fields that were not found, so a failed
		/// lookup is not repeated.
		/// </summary>
		private Hashtable _fields = new Hashtable();
		/// <summary>
		/// Null until the first Describe call fills it; keys are field codes such as "12" or
		/// "code.section" pairs such as "12.3".
		/// </summary>
		private Hashtable _descriptions;

		public FormattingService()
		{
			// Falls back to the system files when the host has not set a company data folder.
			_connectionInfo = CurrentConnectionInfo.GetAccountingInfo() ?? CurrentConnectionInfo.GetSystemInfo();
		}

		public bool NeedsFormatting(string table, string column)
		{
			DataRow field = GetField(table, column);
			// An unknown field reads as not formatted.
			return field != null && (bool)field["Formatted"];
		}

		public string FormatText(string table, string column, string text)
		{
			return Format(table, column, text, true);
		}

		public string UnformatText(string table, string column, string text)
		{
			return Format(table, column, text, false);
		}

		public DataTable GetCustomListForFieldCode(int code)
		{
			using (tsDbConnection connection = Open())
			{
				// A missing lists table gives null, while a code with no items gives an empty
				// table.
				if (!connection.DataBridge.ValidTableName("CTL_TS_CUSTOM_LISTS"))
				{
					return null;
				}
				DataTable lists = connection.DataBridge.ExecuteScan("CTL_TS_CUSTOM_LISTS", "", null, null, null, null, LockAction.None, "");
				DataTable list = new DataTable();
				list.Columns.Add("Description");
				// For code 12 the filter is "FLDCOD=12"; each matching item becomes one
				// Description row.
				foreach (DataRow row in lists.Select(string.Format("FLDCOD={0}", code)))
				{
					list.Rows.Add(new object[] { row["LSTITEM"] });
				}
				return list;
			}
		}

		public int GetSectionLength(int code, int sectionNumber)
		{
			int length = 0;
			using (tsDbConnection connection = Open())
			{
				foreach (DataRow row in DataSchemaBuilder.GetSectionsTable(connection.DataBridge).Select(string.Format("FLDCODE={0}", code)))
				{
					// Section 0 sums every section of the code, so sections of lengths 3 and 4
					// give 7 for section 0 and 4 for section 2. An unknown code gives 0.
					if (sectionNumber == 0 || Convert.ToInt32(row["SECTION"]) == sectionNumber)
					{
						length += Convert.ToInt32(row["CSLEN"]);
					}
				}
			}
			return length;
		}

		public int GetSectionCount(string baseTableName, string fieldName)
		{
			DataRow field = GetField(baseTableName, fieldName);
			// Returns early for unknown or unformatted fields, without opening a connection.
			if (field == null || !(bool)field["Formatted"])
			{
				return 0;
			}
			using (tsDbConnection connection = Open())
			{
				return ((IDataBridgeFormatting)connection.DataBridge).GetSectionCount((int)field["CorrespondenceCode"]);
			}
		}

		/// <summary>Replaces the raw dictionary codes %code and %code.section by their descriptions.</summary>
		public string ReplaceRawDescriptions(string text)
		{
			// "%12.3" looks up "12.3" and "%7" looks up "7"; unknown codes stay as written, and
			// null text gives "".
			return Regex.Replace(text ?? "", @"%(\d+(?:\.\d+)?)", delegate(Match m) { return Describe(m.Groups[1].Value, m.Value); });
		}

		/// <summary>Replaces the description codes [codeI] and [code.sectionI] by their descriptions.</summary>
		public string ReplaceDescriptions(string text)
		{
			// "[12.3A]" looks up "12.3"; any single capital letter may follow the code, and
			// unknown codes keep the whole bracket.
			return Regex.Replace(text ?? "", @"\[(\d+(?:\.\d+)?)[A-Z]\]", delegate(Match m) { return Describe(m.Groups[1].Value, m.Value); });
		}

		private string Describe(string code, string unknown)
		{
			// Loaded once per instance and never refreshed afterwards.
			if (_descriptions == null)
			{
				_descriptions = new Hashtable();
				using (tsDbConnection connection = Open())
				{
					IDataBridge system = connection.DataBridge.GetSystemConnection();
					// Standard field descriptions come from the system connection, keyed by
					// FIELD_CODE as a string.
					if (system != null && system.ValidTableName("FLD_STANDARD_FIELDS"))
					{
						foreach (DataRow row in system.ExecuteScan("FLD_STANDARD_FIELDS", "", null, null, null, null, LockAction.None, "").Rows)
						{
							_descriptions[row["FIELD_CODE"].ToString()] = row["DESCRIPTION"].ToString().Trim();
						}
					}
					// Section descriptions are keyed "FLDCODE.SECTION" so that dotted codes
					// resolve.
					if (connection.DataBridge.ValidTableName("CTL_TS_SECTIONS"))
					{
						foreach (DataRow row in DataSchemaBuilder.GetSectionsTable(connection.DataBridge).Rows)
						{
							_descriptions[string.Format("{0}.{1}", row["FLDCODE"], row["SECTION"])] = row["CNDESC"].ToString().Trim();
						}
					}
				}
			}
			// The unknown argument is the whole match, so unresolved codes are left in the text
			// unchanged.
			return _descriptions.ContainsKey(code) ? (string)_descriptions[code] : unknown;
		}

		private string Format(string table, string column, string text, bool format)
		{
			DataRow field = GetField(table, column);
			if (field == null || !(bool)field["Formatted"])
			{
				return text;
			}
			using (tsDbConnection connection = Open())
			{
				// The same call formats when format is true and unformats when it is false, using
				// the field's code and section.
				return ((IDataBridgeFormatting)connection.DataBridge).FormatField((int)field["CorrespondenceCode"], (int)field["SectionNumber"], text, format);
			}
		}

		private DataRow GetField(string table, string column)
		{
			string key = table + "." + column;
			if (!_fields.ContainsKey(key))
			{
				DataRow field = null;
				using (tsDbConnection connection = Open())
				{
					// A table the provider does not know leaves field null, and that null is
					// cached.
					if (connection.DataBridge.ValidTableName(table))
					{
						int count;
						DataTable schema = SystemStoredProcedures.sp_getFieldSchemaData(table, "DATA", column, connection.DataBridge, out count).Tables[0];
						// Only a single matching schema row counts; zero or several rows are
						// treated as no field.
						field = schema.Rows.Count == 1 ? schema.Rows[0] : null;
					}
				}
				_fields[key] = field;
			}
			return (DataRow)_fields[key];
		}

		/// <summary>
		/// The caller owns the returned open connection and must dispose it; every caller here does
		/// so with using.
		/// </summary>
		private tsDbConnection Open()
		{
			tsDbConnection connection = new tsDbConnection();
			connection.ConnectionString = _connectionInfo.ConnectionString;
			connection.Open();
			return connection;
		}
	}
}
