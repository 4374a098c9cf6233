// Stand-in for Sage.Logging.Audit.AuditRowChange: the change log of a table's rows (reason, key values, changed
// columns with old and new values), written as XML.
using System.Xml.Linq;

namespace Sage.Logging.Audit
{
    public class AuditRowChange
    {
        XElement _rows = new XElement("Rows");
        XElement _row;

        public string Table { get; set; }
        public string FileName { get; set; }

        public void NewRow()
        {
            _row = new XElement("Row", new XElement("Keys"), new XElement("Changes"));
            _rows.Add(_row);
        }

        public void AddReason(string reason) { _row.SetAttributeValue("Reason", reason); }

        public void AddKey(string column, string value)
        {
            _row.Element("Keys").Add(new XElement("Key", new XAttribute("Column", column ?? ""), value ?? ""));
        }

        public void AddChangedColumn(string column, string oldValue, string newValue)
        {
            _row.Element("Changes").Add(new XElement("Change", new XAttribute("Column", column ?? ""),
                new XElement("Old", oldValue ?? ""), new XElement("New", newValue ?? "")));
        }

        public string CreateXml() { return Create(false); }

        public string CreateXMLWithReason() { return Create(true); }

        string Create(bool withReason)
        {
            XElement rows = new XElement(_rows);
            if (!withReason)
                foreach (XElement row in rows.Elements())
                    row.SetAttributeValue("Reason", null);
            return new XElement("AuditRowChange", new XAttribute("Table", Table ?? ""), new XAttribute("FileName", FileName ?? ""), rows)
                .ToString(SaveOptions.DisableFormatting);
        }
    }
}
