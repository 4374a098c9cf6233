// Stand-in for the remote-print service's printer store (RemotePrintWCFService): the list of printers offered for
// remote print, kept in RemotePrinters.xml in the folder the REMOTE_PRINT_FOLDER setting names (default: the user's
// local application data folder), and the machine's installed printers as System.Drawing lists them.
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace RemotePrintWCFService
{
    public class RPInstalledPrinter
    {
        public string PrinterName { get; set; }
    }

    public class RPInstalledPrinters
    {
        public List<RPInstalledPrinter> InstalledPrinters { get; set; } = new List<RPInstalledPrinter>();

        public bool ContainsPrinterName(string name)
        {
            return InstalledPrinters.Any(p => string.Equals(p.PrinterName, name, StringComparison.CurrentCultureIgnoreCase));
        }
    }

    public class RemotePrinters
    {
        /// <summary>The service's shared directory: the REMOTE_PRINT_FOLDER setting, else LocalApplicationData/RemotePrint.</summary>
        internal static string Folder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("REMOTE_PRINT_FOLDER");
                return string.IsNullOrEmpty(folder) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RemotePrint") : folder;
            }
        }

        static string StoreFile => Path.Combine(Folder, "RemotePrinters.xml");

        public RPInstalledPrinters RetrieveInstalledPrinters()
        {
            if (!File.Exists(StoreFile))
                return new RPInstalledPrinters();
            using (var s = File.OpenRead(StoreFile))
                return (RPInstalledPrinters)new XmlSerializer(typeof(RPInstalledPrinters)).Deserialize(s);
        }

        public void PersistInstalledPrinters(RPInstalledPrinters printers)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(StoreFile));
            using (var s = File.Create(StoreFile))
                new XmlSerializer(typeof(RPInstalledPrinters)).Serialize(s, printers);
        }

        public List<string> GetListOfInstalledPrintersFromMachine()
        {
            return PrinterSettings.InstalledPrinters.Cast<string>().ToList();
        }
    }
}
