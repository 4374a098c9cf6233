// Stand-in for the report engine wrapper (Sage.Business.Reporting.Report and Parameters): no renderer. A report
// design is a plain XML file of this stand-in's own:
//   <ReportDesign Name="…" DescriptionMode="Code|CloudLabel|CloudReference" DataFolder="…(cloud modes)">
//     <Table Name="JCM_JOBS_MASTER_JOB" Alias="Jobs"/>             tables used (data-layer names EXT_FILE_RECORD)
//     <AskFile Name="PRM(A, B)"/>                                   files the report asks for
//     <Parameter Name="…" Prompt="…" ValueType="String|Number|Currency|Boolean|Date|DateTime|Time"
//                Type="DiscreteValue|RangeValue" NeedsCurrentValue="true" AllowCustomValue="true"
//                Start="…" End="…"><Default Value="…"/>…</Parameter>   (Start/End: a range's default)
//   </ReportDesign>
// Tables are classified by their file type (EXT) and record (RECORD, or RECORD_n in the code mode, from the
// dictionary). Export writes a plain text file: the report's name, each parameter's value (given, else default), the record
// selection formula, and the rows of each table, read from the data folder through the data layer (rows that a
// formula {Alias.FIELD} = "value" on that table does not match are left out).
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Sage.Configuration;
using Sage.Data;
using Sage.Data.CRE;

namespace Sage.Business.Reporting
{
    public class Report : IDisposable
    {
        XElement _design;
        string _path;

        public Report() { Parameters = new Parameters(); }

        public Parameters Parameters { get; private set; }

        public DescriptionModeEnum DescriptionMode { get; private set; }

        public string RecordSelectionFormula { get; set; }

        public bool Load(string path)
        {
            try
            {
                _design = XElement.Load(path);
            }
            catch (Exception)
            {
                return false;
            }
            if (_design.Name != "ReportDesign")
                return false;
            _path = path;
            DescriptionMode = (DescriptionModeEnum)Enum.Parse(typeof(DescriptionModeEnum), (string)_design.Attribute("DescriptionMode") ?? "Code");
            Parameters = new Parameters(_design.Elements("Parameter").ToList());
            return true;
        }

        public DescriptionModeEnum GetDescriptionMode(bool refresh) { return DescriptionMode; }

        public string[] GetTableNames(bool distinct)
        {
            return _design.Elements("Table").Select(t => (string)t.Attribute("Name")).ToArray();
        }

        /// <summary>The file type of a data-layer table name EXT_FILE_RECORD: EXT.</summary>
        public static string GetFileType(string table, DescriptionModeEnum mode) { return table.Split('_')[0]; }

        public string GetFileType(string table) { return GetFileType(table, DescriptionMode); }

        /// <summary>The record of a data-layer table name EXT_FILE_RECORD: RECORD (the rest after the file name), or in the
        /// code mode its code RECORD_n, n its place among the records of the file type's dictionary.</summary>
        public static string GetRecordType(string table, DescriptionModeEnum mode)
        {
            string[] parts = table.Split('_');
            string record = string.Join("_", parts.Skip(2));
            string dictionary = PathRegistrar.ResolveUrl("tsPath://Accounting.Dictionaries/" + parts[0] + ".DCT");
            if (mode != DescriptionModeEnum.Code || !File.Exists(dictionary))
                return record;
            List<string> records = XElement.Load(dictionary).Elements("Record").Select(r => ((string)r.Attribute("RECORD_DESCRIPTION")).ToUpperInvariant().Replace(' ', '_')).ToList();
            return records.Contains(record) ? "RECORD_" + (records.IndexOf(record) + 1) : record;
        }

        public string GetTableAliasForTableName(string table)
        {
            XElement t = _design.Elements("Table").FirstOrDefault(e => (string)e.Attribute("Name") == table);
            return t == null ? null : (string)t.Attribute("Alias") ?? table;
        }

        public string GetDataFolderForReportDSN() { return (string)_design.Attribute("DataFolder"); }

        public void GetAskFileList(out Array askFiles)
        {
            askFiles = _design.Elements("AskFile").Select(e => (string)e.Attribute("Name")).ToArray();
        }

        /// <summary>Writes the report of the data folder to outputPath (see the top of this file).</summary>
        public void Export(string dataFolder, string outputPath)
        {
            using (StreamWriter w = new StreamWriter(outputPath))
            using (tsDbConnection con = new tsDbConnection())
            {
                w.WriteLine("Report: " + (string)_design.Attribute("Name") + " (" + Path.GetFileName(_path) + ")");
                foreach (string line in Parameters.ValueLines())
                    w.WriteLine("Parameter " + line);
                w.WriteLine("Selection: " + RecordSelectionFormula);
                Match filter = Regex.Match(RecordSelectionFormula ?? "", "^\\{(.+)\\.(.+)\\} = \"(.*)\"$");
                con.ConnectionString = "provider=Accounting Data;dbq=" + ConnectionStringPathEscapeTool.EscapePath(dataFolder) + ";uid=;pwd=";
                con.Open();
                foreach (string table in GetTableNames(true))
                {
                    DataTable rows = con.DataBridge.ExecuteScan(table, "", null, null, null, null, LockAction.None, "");
                    List<DataRow> selected = rows.Rows.Cast<DataRow>().Where(r => !filter.Success || filter.Groups[1].Value != GetTableAliasForTableName(table)
                        || Convert.ToString(r[filter.Groups[2].Value], CultureInfo.InvariantCulture).Trim() == filter.Groups[3].Value.Replace("\"\"", "\"")).ToList();
                    w.WriteLine("Table " + table + ": " + selected.Count + " rows");
                    foreach (DataRow r in selected)
                        w.WriteLine("  " + string.Join("; ", rows.Columns.Cast<DataColumn>().Select(c => c.ColumnName + "=" + Convert.ToString(r[c], CultureInfo.InvariantCulture))));
                }
            }
        }

        public void Dispose() { _design = null; }
    }

    /// <summary>The parameters of a loaded design, by index; values given by SetCurrentValue (a range's halves as "Name Start"/"Name End").</summary>
    public class Parameters
    {
        public enum ValueType { Boolean, Date, DateTime, Time, Currency, Number, String }

        public enum ParameterType { DiscreteValue, RangeValue }

        readonly List<XElement> _parameters;
        readonly Dictionary<string, string> _current = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public Parameters() : this(new List<XElement>()) { }

        internal Parameters(List<XElement> parameters) { _parameters = parameters; }

        public int GetParameterCount() { return _parameters.Count; }

        public bool GetNeedsCurrentValue(int i) { return (bool?)_parameters[i].Attribute("NeedsCurrentValue") ?? true; }

        public string GetParameterName(int i) { return (string)_parameters[i].Attribute("Name"); }

        public string GetParameterPrompt(int i) { return (string)_parameters[i].Attribute("Prompt") ?? GetParameterName(i); }

        public ValueType GetParameterValueType(int i) { return (ValueType)Enum.Parse(typeof(ValueType), (string)_parameters[i].Attribute("ValueType") ?? "String"); }

        public bool GetAllowCustomValue(int i) { return (bool?)_parameters[i].Attribute("AllowCustomValue") ?? true; }

        public ParameterType GetParameterType(int i) { return (ParameterType)Enum.Parse(typeof(ParameterType), (string)_parameters[i].Attribute("Type") ?? "DiscreteValue"); }

        public void GetParameterDefaultRange(int i, out object start, out object end)
        {
            start = Typed(i, (string)_parameters[i].Attribute("Start"));
            end = Typed(i, (string)_parameters[i].Attribute("End"));
        }

        public void GetParameterCurrentRange(int i, out object start, out object end)
        {
            string s, e;
            _current.TryGetValue(GetParameterName(i) + " Start", out s);
            _current.TryGetValue(GetParameterName(i) + " End", out e);
            start = Typed(i, s);
            end = Typed(i, e);
        }

        public void GetParameterDefaultValues(int i, out Array values)
        {
            values = _parameters[i].Elements("Default").Select(d => Typed(i, (string)d.Attribute("Value"))).ToArray();
        }

        public void SetCurrentValue(string name, string value) { _current[name] = value; }

        /// <summary>"Name = value" per parameter (a range as "Name = start .. end"): the value given, else the default.</summary>
        internal IEnumerable<string> ValueLines()
        {
            for (int i = 0; i < _parameters.Count; i++)
            {
                string name = GetParameterName(i);
                if (GetParameterType(i) == ParameterType.RangeValue)
                    yield return name + " = " + Value(name + " Start", (string)_parameters[i].Attribute("Start")) + " .. " + Value(name + " End", (string)_parameters[i].Attribute("End"));
                else
                    yield return name + " = " + Value(name, _parameters[i].Elements("Default").Select(d => (string)d.Attribute("Value")).FirstOrDefault());
            }
        }

        string Value(string name, string defaultValue)
        {
            string v;
            return _current.TryGetValue(name, out v) ? v : defaultValue;
        }

        object Typed(int i, string text)
        {
            if (text == null)
                return null;
            switch (GetParameterValueType(i))
            {
                case ValueType.Boolean: return bool.Parse(text);
                case ValueType.Date:
                case ValueType.DateTime: return DateTime.Parse(text, CultureInfo.InvariantCulture);
                case ValueType.Time: return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
                case ValueType.Currency:
                case ValueType.Number: return decimal.Parse(text, CultureInfo.InvariantCulture);
                default: return text;
            }
        }
    }
}
