/*
 * Reads a text table of interface records into a DataTable with eight typed columns, keyed on the
 * source and destination applications. The constructors supply a default table name and tsPath
 * location, then set bool defaults, the schema and the primary key on the base class.
 * LoadFromStream applies one regular expression across the whole text. It turns Y/N flags into
 * booleans and the A/M/E update type into 1 to 3. Lines that do not fit the pattern are skipped,
 * and saving throws NotImplementedException.
 */
using System.IO;
using System.Data;
using System;
using System.Text.RegularExpressions;

namespace Sage.Data.CRE.Transactional
{
    internal class DstFile : BaseTextFile
    {
        public const string SOURCE_APPL = "SOURCE_APPL";
        public const string DESTINATION_APPL = "DESTINATION_APPL";
        public const string DESTINATION_NAME = "DESTINATION_NAME";
        public const string INSTALLATION_REQUIRED = "INSTALLATION_REQUIRED";
        public const string ACTIVATION_REQUIRED = "ACTIVATION_REQUIRED";
        public const string CREATE_ENTRIES = "CREATE_ENTRIES";
        public const string UPDATE_TYPE = "UPDATE_TYPE";
        public const string SHOW_INTERFACE = "SHOW_INTERFACE";

        public DstFile()
            : this("DST_TS_INTERFACES")
        {
        }

        public DstFile(string tableName)
            : this(tableName, "tsPath://Accounting.Miscellaneous/TS.DST")
        {
        }

        /// <summary>
        /// Multiline lets ^ and $ match at every line, so one Matches call yields a match per
        /// well-formed line. IgnoreCase accepts lower-case flags and codes.
        /// </summary>
        static Regex s_regex = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);

        /// <summary>
        /// Each line holds a two-character word code, five single-letter flags, a second
        /// two-character code, and then the rest as the name, separated by whitespace.
        /// </summary>
        const string pattern = @"^(?<src_app>\w{2})\s+(?<install_req>Y|N)\s+(?<activate_req>Y|N)\s+(?<create_req>Y|N)\s+(?<update_type>A|M|E)\s+(?<show>Y|N)\s+(?<dest_app>\w{2})\s+(?<dest_name>.*)$";

        /// <summary>
        /// The constructor refers to these by position: 0 and 1 form the key, and 3, 4, 5 and 7 are
        /// the bool columns.
        /// </summary>
        DataColumn[] columns = new DataColumn[]{
			new DataColumn(SOURCE_APPL, typeof(string)),
			new DataColumn(DESTINATION_APPL, typeof(string)),
			new DataColumn(DESTINATION_NAME, typeof(string)),
			new DataColumn(INSTALLATION_REQUIRED, typeof(bool)),
			new DataColumn(ACTIVATION_REQUIRED, typeof(bool)),
			new DataColumn(CREATE_ENTRIES, typeof(bool)),
			new DataColumn(UPDATE_TYPE, typeof(int)),
			new DataColumn(SHOW_INTERFACE, typeof(bool))
		};

        public DstFile(string tableName, string namPath)
            : base(tableName, namPath)
        {
            //Set default values for bool columns                    			
            columns[3].DefaultValue = false;
            columns[4].DefaultValue = false;
            columns[5].DefaultValue = false;
            columns[7].DefaultValue = false;

            this.SetTableSchema(columns);

            DataColumn[] primaryKeyColumns = { columns[0], columns[1] };
            this.SetPrimaryKey(primaryKeyColumns);
        }

        private bool ParseYN(string value)
        {
            // Any value other than Y, in either case, gives false.
            return (value.ToUpper() == "Y");
        }

        private int ParseAME(string value)
        {
            value = value.ToUpper();
            // For example, "m" gives 2. Any other letter falls back to 1, although the pattern
            // itself admits only A, M or E.
            if (value == "A")
                return 1;
            else if (value == "M")
                return 2;
            else if (value == "E")
                return 3;
            else
                return 1;
        }

        protected override void LoadFromStream(TextReader reader, DataTable table)
        {
            // The whole stream is read into one string before matching.
            string pre = reader.ReadToEnd();
            MatchCollection matches = s_regex.Matches(pre);
            foreach (Match m in matches)
            {
                DataRow row = table.NewRow();
                row[SOURCE_APPL] = m.Groups["src_app"].Value;
                row[DESTINATION_APPL] = m.Groups["dest_app"].Value;
                // TrimEnd removes trailing spaces and a carriage return, which .* can capture
                // before $ in CRLF text.
                row[DESTINATION_NAME] = m.Groups["dest_name"].Value.TrimEnd();
                row[INSTALLATION_REQUIRED] = this.ParseYN(m.Groups["install_req"].Value);
                row[ACTIVATION_REQUIRED] = this.ParseYN(m.Groups["activate_req"].Value);
                row[CREATE_ENTRIES] = this.ParseYN(m.Groups["create_req"].Value);
                row[UPDATE_TYPE] = this.ParseAME(m.Groups["update_type"].Value);
                row[SHOW_INTERFACE] = this.ParseYN(m.Groups["show"].Value);
                table.Rows.Add(row);
            }
        }

        protected override void SaveToStream(TextWriter writer, DataTable table)
        {
            throw new NotImplementedException("DST File Save To Stream");
        }
    }
}
