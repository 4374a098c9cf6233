// Stand-in for Sage.Windows.Forms.AOF's persisted settings: one object of type T kept as XML in the file
// <name>.xml, in the folder <folder> under the folder the SAGE_PROPERTY_STORE setting (environment) names,
// by default a "NamedPropertyStorage" folder in the user's application-data folder.
using System;
using System.IO;
using System.Xml.Serialization;

namespace Sage.Windows.Forms.AOF
{
    public class PersistedSettings<T>
    {
        string _path;

        public PersistedSettings(string folder, string name)
        {
            string root = Environment.GetEnvironmentVariable("SAGE_PROPERTY_STORE");
            if (string.IsNullOrEmpty(root))
                root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "NamedPropertyStorage");
            _path = Path.Combine(Path.Combine(root, folder), name + ".xml");
        }

        public T Data { get; set; }

        public bool Load()
        {
            if (!File.Exists(_path))
                return false;
            using (Stream s = File.OpenRead(_path))
                Data = (T)new XmlSerializer(typeof(T)).Deserialize(s);
            return true;
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            using (Stream s = File.Create(_path))
                new XmlSerializer(typeof(T)).Serialize(s, Data);
        }
    }
}
