// Stand-in for the remote-print Windows service (a server that cannot be had here): implements the generated
// IRemotePrint contract of part 004 and is hosted on net.tcp by the example and the tests with System.ServiceModel.
// It runs programs and keeps their status, checks printers (the machine's, as System.Drawing lists them) and folders,
// and stands in for the report renderer: a report design is an XML file <Report Title="…"><Parameter Name="…"
// Value="default"/>…</Report>, and the report calls write a one-page PDF or an Excel XML sheet of its values.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Xml.Linq;
using Microsoft.Win32;
using RemotePrintCommon.RemotePrintServiceReference;
using RemotePrintCommonInterface;

namespace RemotePrintService
{
    public class RemotePrintService : IRemotePrint
    {
        static readonly ConcurrentDictionary<string, Process> jobs = new ConcurrentDictionary<string, Process>();
        static readonly ConcurrentDictionary<string, byte[]> status = new ConcurrentDictionary<string, byte[]>();

        /// <summary>
        /// Hosts the service at net.tcp://127.0.0.1:port/RemotePrint and, as the service's installation does, writes
        /// RemotePrintWindowsService.exe.config with its base address into the shared directory (REMOTE_PRINT_FOLDER)
        /// and names that directory in HKLM Software\Solvinor\General "Shared Directory".
        /// </summary>
        public static ServiceHost Open(int port)
        {
            var host = new ServiceHost(typeof(RemotePrintService));
            host.AddServiceEndpoint(typeof(IRemotePrint), new NetTcpBinding(), $"net.tcp://127.0.0.1:{port}/RemotePrint");
            host.Open();
            string folder = RemotePrintWCFService.RemotePrinters.Folder;
            Directory.CreateDirectory(folder);
            new XElement("configuration", new XElement("system.serviceModel", new XElement("services", new XElement("service",
                new XElement("host", new XElement("baseAddresses", new XElement("add", new XAttribute("baseAddress", $"net.tcp://localhost:{port}/RemotePrint"))))))))
                .Save(Path.Combine(folder, "RemotePrintWindowsService.exe.config"));
            using (var key = Registry.LocalMachine.CreateSubKey(@"Software\Solvinor\General"))
                key.SetValue("Shared Directory", folder);
            return host;
        }

        public string Echo(string value)
        {
            return value;
        }

        /// <summary>Starts app with macro as its arguments; the reply is the job's id (its process id).</summary>
        public string Execute(string app, string workingDirectory, string macro, string userID, string password)
        {
            var p = Process.Start(new ProcessStartInfo(app, macro ?? "") { WorkingDirectory = workingDirectory ?? "", UseShellExecute = false });
            string appID = p.Id.ToString();
            jobs[appID] = p;
            status[appID] = new byte[0];
            return appID;
        }

        public byte[] GetStatus(string appID)
        {
            byte[] s;
            if (!status.TryGetValue(appID, out s))
                throw new FaultException("No job " + appID);
            return s;
        }

        public void UpdateStatus(int PID, byte[] status)
        {
            string appID = PID.ToString();
            if (!jobs.ContainsKey(appID))
                throw new FaultException("No job " + appID);
            RemotePrintService.status[appID] = status;
        }

        public void Terminate(string appID)
        {
            Process p;
            byte[] s;
            if (jobs.TryRemove(appID, out p) && !p.HasExited)
            {
                p.Kill();
                p.WaitForExit();
            }
            status.TryRemove(appID, out s);
        }

        public bool IsPrinterValid(string printerName)
        {
            return PrinterSettings.InstalledPrinters.Cast<string>().Contains(printerName);
        }

        public bool IsDirectoryAccessible(string path)
        {
            try
            {
                string probe = Path.Combine(path, Guid.NewGuid().ToString("N"));
                File.WriteAllText(probe, "");
                File.Delete(probe);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void GeneratePdf(string dataFolder, string userId, string password, string entityId, string reportDesignPath, string reportOutputPath)
        {
            XElement design = Design(reportDesignPath);
            WritePdf(reportOutputPath, new[] { (string)design.Attribute("Title"), "Data folder: " + dataFolder, "Entity: " + entityId, "User: " + userId });
        }

        public void GenerateSQLReportAsPdf(string datafolder, string reportfile, string pdffile, ReportParameterDTO[] parms)
        {
            XElement design = Design(reportfile);
            WritePdf(pdffile, new[] { (string)design.Attribute("Title"), "Data folder: " + datafolder }
                .Concat(Values(design, parms).Select(p => p.Name + ": " + p.Value)));
        }

        public void GenerateSQLReportAsExcel(string datafolder, string reportfile, string excelfile, ReportParameterDTO[] parms)
        {
            XElement design = Design(reportfile);
            XNamespace ss = "urn:schemas-microsoft-com:office:spreadsheet";
            Func<string, string, XElement> row = (a, b) => new XElement(ss + "Row",
                new XElement(ss + "Cell", new XElement(ss + "Data", new XAttribute(ss + "Type", "String"), a)),
                new XElement(ss + "Cell", new XElement(ss + "Data", new XAttribute(ss + "Type", "String"), b)));
            new XDocument(new XProcessingInstruction("mso-application", "progid=\"Excel.Sheet\""),
                new XElement(ss + "Workbook", new XAttribute(XNamespace.Xmlns + "ss", ss),
                    new XElement(ss + "Worksheet", new XAttribute(ss + "Name", "Report"),
                        new XElement(ss + "Table", row((string)design.Attribute("Title"), datafolder),
                            Values(design, parms).Select(p => row(p.Name, p.Value))))))
                .Save(excelfile);
        }

        public bool ValidateReport(string designFilePath)
        {
            try
            {
                Design(designFilePath);
                return true;
            }
            catch (FaultException)
            {
                return false;
            }
        }

        public ReportParameterDTO[] RetrieveReportParameters(string datafolder, string designFilePath)
        {
            return Values(Design(designFilePath), new ReportParameterDTO[0]).ToArray();
        }

        static XElement Design(string path)
        {
            try
            {
                XElement design = XElement.Load(path);
                if (design.Name == "Report")
                    return design;
            }
            catch (Exception)
            {
            }
            throw new FaultException("Not a report design: " + path);
        }

        /// <summary>The design's parameters, each with the value given for it, else its default.</summary>
        static IEnumerable<ReportParameterDTO> Values(XElement design, ReportParameterDTO[] given)
        {
            return design.Elements("Parameter").Select(p => new ReportParameterDTO
            {
                Name = (string)p.Attribute("Name"),
                Value = given.Where(g => g.Name == (string)p.Attribute("Name")).Select(g => g.Value).DefaultIfEmpty((string)p.Attribute("Value")).First()
            });
        }

        /// <summary>A one-page PDF showing the lines in Helvetica.</summary>
        static void WritePdf(string path, IEnumerable<string> lines)
        {
            var text = new StringBuilder("BT /F1 11 Tf 14 TL 50 790 Td");
            foreach (string line in lines)
                text.Append(" (").Append((line ?? "").Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") '");
            text.Append(" ET");
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
                $"<< /Length {Encoding.ASCII.GetByteCount(text.ToString())} >>\nstream\n{text}\nendstream"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
            foreach (int offset in offsets)
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            File.WriteAllText(path, pdf.ToString(), Encoding.ASCII);
        }
    }
}
