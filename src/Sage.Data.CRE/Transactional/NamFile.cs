/*
 * Reads and writes a whitespace-separated list of file types as a DataTable of 17 columns keyed on
 * FILE_TYPE. Each line holds a type, a description, then keywords that set boolean flags, plus up
 * to five free names stored in NAME_0 to NAME_4. The constructors pass a default table name and
 * tsPath location to the base class, then set defaults, the schema and the key. SaveToStream
 * writes the names first and then one keyword per set flag in a fixed order, so a loaded line can
 * come back reordered or with extra keywords.
 */
using System.IO;
using System.Data;
using System.Text;

namespace Sage.Data.CRE.Transactional
{
    internal class NamFile : BaseTextFile
    {
        public const string FILE_TYPE = "FILE_TYPE";
        public const string DESCRIPTION = "DESCRIPTION";
        public const string NO_DICTIONARY = "NO_DICTIONARY";
        public const string PRENAMED_ONLY = "PRENAMED_ONLY";
        public const string NAMED_ONLY = "NAMED_ONLY";
        public const string ALLOW_DIR_CHANGE = "ALLOW_DIR_CHANGE";
        public const string EXT_DISALLOW_DIR_CHANGE = "EXT_DISALLOW_DIR_CHANGE";
        public const string GLOBAL = "GLOBAL";
        public const string DLL_REQUIRED = "DLL_REQUIRED";
        public const string USING_RLS = "USING_RLS";
        public const string NO_SECURITY = "NO_SECURITY";
        public const string NUM_NAMES = "NUM_NAMES";
        public const string NAME_0 = "NAME_0";
        public const string NAME_1 = "NAME_1";
        public const string NAME_2 = "NAME_2";
        public const string NAME_3 = "NAME_3";
        public const string NAME_4 = "NAME_4";

        // Base ordinal for the NAME_n columns.
        public const int BASE_NAME_ORDINAL = 12;    // Change this if you add more columns above the NAME_n columns.
        /// <summary>
        /// Only five NAME_n columns exist, so any sixth or later name on a line is not stored.
        /// </summary>
        public const int MAX_NUM_NAMES = 5;

        public NamFile()
            : this("NAM_TS_FILE_TYPES")
        {
        }

        public NamFile(string tableName)
            : this(tableName, "tsPath://Accounting.Miscellaneous/TS.NAM")
        {
        }

        /// <summary>
        /// These columns are also used by position. Columns 2 through 10 are the nine flags, 11 is
        /// the name count, and 12 onward are the names, matching BASE_NAME_ORDINAL.
        /// </summary>
        DataColumn[] columns = new DataColumn[]{
			new DataColumn(FILE_TYPE, typeof(string)),
			new DataColumn(DESCRIPTION, typeof(string)),
			new DataColumn(NO_DICTIONARY, typeof(bool)),
			new DataColumn(PRENAMED_ONLY, typeof(bool)),
			new DataColumn(NAMED_ONLY, typeof(bool)),
			new DataColumn(ALLOW_DIR_CHANGE, typeof(bool)),
			new DataColumn(EXT_DISALLOW_DIR_CHANGE, typeof(bool)),
			new DataColumn(GLOBAL, typeof(bool)),
			new DataColumn(DLL_REQUIRED, typeof(bool)),
			new DataColumn(USING_RLS, typeof(bool)),
			new DataColumn(NO_SECURITY, typeof(bool)),
			new DataColumn(NUM_NAMES, typeof(int)),
			new DataColumn(NAME_0, typeof(string)),
			new DataColumn(NAME_1, typeof(string)),
			new DataColumn(NAME_2, typeof(string)),
			new DataColumn(NAME_3, typeof(string)),
			new DataColumn(NAME_4, typeof(string))
		};

        public NamFile(string tableName, string path)
            : base(tableName, path)
        {
            // Default bool columns to false
            for (int i = 2; i < 11; i++)
            {
                // Covers columns 2 to 10, every bool column, so flags not named on a line read
                // false instead of DBNull. The (bool) casts in SaveToStream could not unbox
                // DBNull.
                columns[i].DefaultValue = false;
            }

            this.SetTableSchema(columns);

            // FILE_TYPE alone identifies a row.
            DataColumn[] primaryKeyColumns = { columns[0] };

            this.SetPrimaryKey(primaryKeyColumns);
        }

        protected override void LoadFromStream(TextReader reader, DataTable table)
        {
            string line;

            while ((line = reader.ReadLine()) != null)
            {
                DataRow row = table.NewRow();
                string[] words = line.Trim().Split(new char[] { ' ', '\t' });
                int index = 0;

                row[FILE_TYPE] = NextNonEmpty(words, ref index);
                row[DESCRIPTION] = NextNonEmpty(words, ref index);

                int num_names = 0;
                // Words after the description are matched as keywords regardless of case, and
                // anything else is taken as a name. For example, "T D NAMED p q" sets NAMED_ONLY,
                // stores p and q in NAME_0 and NAME_1, and sets NUM_NAMES to 2.
                while (index < words.Length)
                {
                    string w = NextNonEmpty(words, ref index);
                    switch (w.ToUpper())
                    {
                        case "PRENAMED":
                            row[PRENAMED_ONLY] = true;
                            break;
                        case "NAMED":
                            row[NAMED_ONLY] = true;
                            break;
                        case "NO_DCT":
                            row[NO_DICTIONARY] = true;
                            break;
                        case "DLL_REQ":
                            row[DLL_REQUIRED] = true;
                            break;
                        // This keyword also implies PRENAMED_ONLY.
                        case "EXT_DISALLOW_DIRECTORY":
                            row[EXT_DISALLOW_DIR_CHANGE] = true;
                            row[PRENAMED_ONLY] = true;
                            break;
                        case "ALLOW_DIRECTORY":
                            row[ALLOW_DIR_CHANGE] = true;
                            break;
                        case "NO_SEC":
                            row[NO_SECURITY] = true;
                            break;
                        case "USE_RLS":
                            row[USING_RLS] = true;
                            break;
                        // GLOBAL is matched by the constant's own text. It also sets PRENAMED_ONLY
                        // and EXT_DISALLOW_DIR_CHANGE.
                        case GLOBAL:
                            row[GLOBAL] = true;
                            row[PRENAMED_ONLY] = true;
                            row[EXT_DISALLOW_DIR_CHANGE] = true;
                            break;
                        default:
                            // Unrecognized words fill the name columns in order. Past
                            // MAX_NUM_NAMES they are dropped without error, and num_names counts
                            // only the stored ones.
                            if (num_names < MAX_NUM_NAMES)
                                row[BASE_NAME_ORDINAL + num_names++] = w;
                            break;
                    }
                }
                row[NUM_NAMES] = num_names;
                table.Rows.Add(row);
            }
        }

        protected override void SaveToStream(TextWriter writer, DataTable table)
        {
            foreach (DataRow row in table.Rows)
            {
                StringBuilder builder = new StringBuilder();
                // Write out type and description
                builder.AppendFormat("{0} {1}", row[FILE_TYPE], row[DESCRIPTION]);

                // Only the first NUM_NAMES name columns are written, in order, straight after the
                // description.
                int num_names = (int)row[NUM_NAMES];
                for (int i = 0; i < num_names; ++i)
                {
                    builder.Append(' ');
                    builder.Append(row[BASE_NAME_ORDINAL + i]);
                }
                // Flags follow in this fixed order whatever order the input used. For example, a
                // line loaded as "T D GLOBAL" is written back as "T D GLOBAL PRENAMED
                // EXT_DISALLOW_DIRECTORY", because GLOBAL set two more flags.
                if ((bool)row[GLOBAL])
                {
                    builder.Append(' ');
                    builder.Append(GLOBAL);
                }
                if ((bool)row[NO_DICTIONARY])
                {
                    builder.Append(' ');
                    builder.Append("NO_DCT");
                }
                if ((bool)row[PRENAMED_ONLY])
                {
                    builder.Append(' ');
                    builder.Append("PRENAMED");
                }
                if ((bool)row[NAMED_ONLY])
                {
                    builder.Append(' ');
                    builder.Append("NAMED");
                }
                if ((bool)row[ALLOW_DIR_CHANGE])
                {
                    builder.Append(' ');
                    builder.Append("ALLOW_DIRECTORY");
                }
                if ((bool)row[EXT_DISALLOW_DIR_CHANGE])
                {
                    builder.Append(' ');
                    builder.Append("EXT_DISALLOW_DIRECTORY");
                }
                if ((bool)row[DLL_REQUIRED])
                {
                    builder.Append(' ');
                    builder.Append("DLL_REQ");
                }
                if ((bool)row[USING_RLS])
                {
                    builder.Append(' ');
                    builder.Append("USE_RLS");
                }
                if ((bool)row[NO_SECURITY])
                {
                    builder.Append(' ');
                    builder.Append("NO_SEC");
                }
                // Each row becomes one line, in the table's row order.
                writer.WriteLine(builder.ToString());
            }
        }
    }
}
