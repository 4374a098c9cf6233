// Stand-in for Sage.IO.NamedPropertyStorage: named string values of one store, kept in the file
// <store name>.xml under the folder the SAGE_PROPERTY_STORE setting (environment) names, by default
// a "NamedPropertyStorage" folder in the user's application-data folder. A missing value reads as "".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Sage.IO
{
    public enum SavePolicy
    {
        Implicit,
        Explicit
    }

    public class NamedPropertyStorage : IDisposable
    {
        private readonly string _path;
        private readonly SavePolicy _policy;
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();
        private bool _dirty;

        public NamedPropertyStorage(string storeName, SavePolicy policy)
        {
            string folder = Environment.GetEnvironmentVariable("SAGE_PROPERTY_STORE");
            if (string.IsNullOrEmpty(folder))
                folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "NamedPropertyStorage");
            _path = Path.Combine(folder, storeName + ".xml");
            _policy = policy;
            if (File.Exists(_path))
                foreach (XElement e in XDocument.Load(_path).Root.Elements("Property"))
                    _values[(string)e.Attribute("Name")] = e.Value;
        }

        public void WriteProperty(string name, string value)
        {
            _values[name] = value ?? "";
            _dirty = true;
        }

        public string ReadProperty(string name)
        {
            string value;
            return _values.TryGetValue(name, out value) ? value : "";
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            new XDocument(new XElement("Properties",
                _values.Select(p => new XElement("Property", new XAttribute("Name", p.Key), p.Value)))).Save(_path);
            _dirty = false;
        }

        public void Dispose()
        {
            if (_dirty && _policy == SavePolicy.Implicit)
                Save();
        }
    }
}
