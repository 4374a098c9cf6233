/*
 * Runs one remote-print operation twice, once through RemotePrintClient and once through the
 * generated WCF proxy, against a print service hosted in this process. Show pairs the two calls
 * and keeps a failure in one from hiding the other's result. The host is opened before the
 * client's address is set and is closed when the operation ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using RemotePrintCommonInterface;
using Proxy = RemotePrintCommon.RemotePrintServiceReference.RemotePrintClient;

namespace Examples
{
    /// <summary>
    /// A host of the remote-print client (part 004): starts the stand-in print service on 127.0.0.1 (port: the
    /// REMOTE_PRINT_PORT setting, default 8733), sets the client's address (REMOTE_PRINT_URI through SetURI, else
    /// SetDefaultURI), runs one operation through RemotePrintClient and, as Mono stops that client (see README),
    /// through the generated proxy too, and prints the replies. "printers" opens the printer dialogs.
    /// </summary>
    static class RemotePrint
    {
        public static int Run(string[] args)
        {
            // A value that is not a whole number makes int.Parse throw before anything starts.
            int port = int.Parse(Environment.GetEnvironmentVariable("REMOTE_PRINT_PORT") ?? "8733");
            var client = new RemotePrintCommon.RemotePrintClient();
            // The printer dialogs need no service, so this path returns before the host is opened.
            if (args.FirstOrDefault() == "printers")
            {
                Console.WriteLine("UpdateListOfInstalledPrinters: " + client.UpdateListOfInstalledPrinters());
                return 0;
            }
            // The using block disposes the host on every exit from it, including the usage return
            // below.
            using (ServiceHost host = RemotePrintService.RemotePrintService.Open(port))
            {
                string uri = Environment.GetEnvironmentVariable("REMOTE_PRINT_URI");
                if (uri != null)
                    client.SetURI(uri);
                else
                    Console.WriteLine("SetDefaultURI: " + client.SetDefaultURI());
                // The proxy bypasses the client's URI setting and always dials the hosted port
                // directly over net.tcp.
                var proxy = new Proxy(new NetTcpBinding(), new EndpointAddress($"net.tcp://127.0.0.1:{port}/RemotePrint"));
                string error;
                // Operation arguments only; a missing one surfaces as an IndexOutOfRangeException
                // from a[...].
                string[] a = args.Skip(1).ToArray();
                switch (args.FirstOrDefault())
                {
                    case "echo":
                        Show("Echo", () => client.Echo(a[0]), () => proxy.Echo(a[0]));
                        break;
                    case "execute":
                        // The last two arguments are the user and an empty value; any arguments
                        // after the working directory are joined with single spaces into one
                        // command-line string.
                        string appID = client.Execute(a[0], a[1], string.Join(" ", a.Skip(2)), "user", "");
                        Console.WriteLine("client Execute: " + appID);
                        Console.WriteLine("client GetStatus: " + Text(client.GetStatus(appID, out error)) + " " + error);
                        int pid;
                        // If the returned ID is not numeric, pid stays 0 and UpdateStatus is sent
                        // for process 0.
                        int.TryParse(appID, out pid);
                        client.UpdateStatus(pid, Encoding.UTF8.GetBytes("printing"), out error);
                        Console.WriteLine("client UpdateStatus: " + error);
                        client.Terminate(appID);
                        // The proxy starts a second process, so the final status check below
                        // queries only this second ID on both paths.
                        appID = proxy.Execute(a[0], a[1], string.Join(" ", a.Skip(2)), "user", "");
                        Console.WriteLine("proxy Execute: " + appID);
                        Console.WriteLine("proxy GetStatus: " + Text(proxy.GetStatus(appID)));
                        // Unlike the client path, int.Parse here throws if the ID is not numeric.
                        proxy.UpdateStatus(int.Parse(appID), Encoding.UTF8.GetBytes("printing"));
                        Console.WriteLine("proxy GetStatus after UpdateStatus: " + Text(proxy.GetStatus(appID)));
                        proxy.Terminate(appID);
                        Show("GetStatus after Terminate", () => Text(client.GetStatus(appID, out error)) + " " + error, () => Text(proxy.GetStatus(appID)));
                        break;
                    case "printer":
                        Show("IsPrinterValid", () => client.IsPrinterValid(a[0]), () => proxy.IsPrinterValid(a[0]));
                        break;
                    case "directory":
                        Show("IsDirectoryAccessible", () => client.IsDirectoryAccessible(a[0]), () => proxy.IsDirectoryAccessible(a[0]));
                        break;
                    case "pdf":
                        // GeneratePdf returns nothing, so each lambda returns the output path a[4]
                        // as the printed result; the third argument is always empty.
                        Show("GeneratePdf", () => { client.GeneratePdf(a[0], a[1], "", a[2], a[3], a[4]); return a[4]; },
                            () => { proxy.GeneratePdf(a[0], a[1], "", a[2], a[3], a[4]); return a[4]; });
                        break;
                    case "sqlpdf":
                    case "sqlexcel":
                        // Name is the text before the first '=' and Value the rest: "a=b=c" gives
                        // Name "a" and Value "b=c". Without '=', IndexOf returns -1, so Value is
                        // the whole text, just as Name is.
                        var parms = a.Skip(3).Select(p => new ReportParameterDTO { Name = p.Split('=')[0], Value = p.Substring(p.IndexOf('=') + 1) }).ToList();
                        // a has lost the operation name, so the original args[0] decides between
                        // PDF and Excel.
                        if (args[0] == "sqlpdf")
                            Show("GenerateSQLReportAsPdf", () => { client.GenerateSQLReportAsPdf(a[0], a[1], a[2], parms); return a[2]; },
                                () => { proxy.GenerateSQLReportAsPdf(a[0], a[1], a[2], parms.ToArray()); return a[2]; });
                        else
                            Show("GenerateSQLReportAsExcel", () => { client.GenerateSQLReportAsExcel(a[0], a[1], a[2], parms); return a[2]; },
                                () => { proxy.GenerateSQLReportAsExcel(a[0], a[1], a[2], parms.ToArray()); return a[2]; });
                        break;
                    case "validate":
                        Show("ValidateReport", () => client.ValidateReport(a[0]), () => proxy.ValidateReport(a[0]));
                        break;
                    case "parameters":
                        Func<IEnumerable<ReportParameterDTO>, string> list = ps => string.Join(", ", ps.Select(p => p.Name + "=" + p.Value));
                        Show("RetrieveReportParamters", () => list(client.RetrieveReportParamters(a[0], a[1])), () => list(proxy.RetrieveReportParameters(a[0], a[1])));
                        break;
                    default:
                        Console.Error.WriteLine("operations: echo <text> | execute <app> <workingDirectory> [arguments…] | printer <name> | directory <path> | pdf <dataFolder> <user> <entity> <design.xml> <out.pdf> | sqlpdf|sqlexcel <dataFolder> <design.xml> <out> [name=value…] | validate <design.xml> | parameters <dataFolder> <design.xml> | printers");
                        return 2;
                }
                // Reached only after a known operation; the usage branch returns without closing
                // the proxy.
                proxy.Close();
            }
            return 0;
        }

        /// <summary>
        /// Status bytes are shown as UTF-8 text in brackets; a null reply is shown as "(null)" so
        /// it cannot be mistaken for an empty status.
        /// </summary>
        static string Text(byte[] status)
        {
            return status == null ? "(null)" : "[" + Encoding.UTF8.GetString(status) + "]";
        }

        /// <summary>
        /// Runs the client call first, then the proxy call, printing each result or the exception
        /// type and message. Catching per call means a failing client still lets the proxy be
        /// tried; a null result prints as empty text.
        /// </summary>
        static void Show(string operation, Func<object> client, Func<object> proxy)
        {
            foreach (var call in new[] { Tuple.Create("client", client), Tuple.Create("proxy", proxy) })
            {
                try
                {
                    Console.WriteLine(call.Item1 + " " + operation + ": " + call.Item2());
                }
                catch (Exception e)
                {
                    Console.WriteLine(call.Item1 + " " + operation + " threw " + e.GetType().Name + ": " + e.Message);
                }
            }
        }
    }
}
