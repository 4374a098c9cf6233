/*
 * Starts the remote print service in-process on a loopback port that all tests of the class share,
 * then drives it through the wrapper client and through the raw generated proxy. The fixture sets
 * the shared folder and registry environment variables before it opens the host. It finds the port
 * by binding a listener to port 0 and releasing it. The constructor makes one proxy per test
 * instance, and every test calls the service through it. The wrapper client's resolved address has
 * no getter, so it is read back by reflection on the client's private field.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Text;
using System.Windows.Forms;
using RemotePrintCommonInterface;
using RemotePrintWCFService;
using Xunit;
using Proxy = RemotePrintCommon.RemotePrintServiceReference.RemotePrintClient;

namespace Tests
{
    /// <summary>The stand-in print service on a free loopback port, with its shared folder and registry under a temp folder.</summary>
    public class PrintServiceFixture : IDisposable
    {
        /// <summary>
        /// A new GUID-named folder per fixture keeps one run's files and registry data apart from
        /// any other run's.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        public readonly int Port;
        readonly ServiceHost host;

        public PrintServiceFixture()
        {
            Directory.CreateDirectory(Folder);
            // Set before the host opens and left set for the rest of the process, so any later
            // read of these variables, in the service or in a test, sees this temp folder;
            // MONO_REGISTRY_PATH moves Mono's registry store under it.
            Environment.SetEnvironmentVariable("REMOTE_PRINT_FOLDER", Folder);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Folder, "registry"));
            // Port 0 lets the OS pick a free port; the listener is stopped at once so that the
            // service host can bind that same number.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            Port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            host = RemotePrintService.RemotePrintService.Open(Port);
        }

        public void Dispose()
        {
            // Runs once, after the last test of the class, and closes the host that all of them
            // shared.
            host.Close();
        }
    }

    /// <summary>
    /// Under Mono, RemotePrintClient stops at its binding (Mono's NetTcpBinding has no ReliableSession), so the jobs past
    /// the address are run through the generated proxy it wraps, with the same operations.
    /// </summary>
    public class RemotePrintTests : IClassFixture<PrintServiceFixture>
    {
        readonly PrintServiceFixture service;
        readonly Proxy proxy;

        /// <summary>
        /// xUnit builds the fixture once for the class and passes that same instance to each test's
        /// constructor, so every test shares one host and folder. The proxy uses a default
        /// NetTcpBinding aimed at the fixture's port and the /RemotePrint path.
        /// </summary>
        public RemotePrintTests(PrintServiceFixture service)
        {
            this.service = service;
            proxy = new Proxy(new NetTcpBinding(), new EndpointAddress($"net.tcp://127.0.0.1:{service.Port}/RemotePrint"));
        }

        static string Uri(RemotePrintCommon.RemotePrintClient client)
        {
            // The field is read by its name "_uri". If it is renamed, GetField returns null and
            // GetValue throws a NullReferenceException at run time.
            return (string)typeof(RemotePrintCommon.RemotePrintClient).GetField("_uri", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(client);
        }

        [Fact]
        public void AddressComesFromTheServiceConfigOrIsGivenWithItsHostResolved()
        {
            var client = new RemotePrintCommon.RemotePrintClient();
            // SetDefaultURI takes the address from the service configuration, and the assertion
            // expects it to carry the fixture's port.
            Assert.True(client.SetDefaultURI());
            Assert.Equal($"net.tcp://127.0.0.1:{service.Port}/RemotePrint", Uri(client));
            client.SetURI("net.tcp://localhost:9/Other");
            Assert.Equal("net.tcp://127.0.0.1:9/Other", Uri(client));
            // With no port given, the resolved URI stays without one.
            client.SetURI("net.tcp://localhost/RemotePrint");
            Assert.Equal("net.tcp://127.0.0.1/RemotePrint", Uri(client));
        }

        [Fact]
        public void EchoAnswersTheValue()
        {
            Assert.Equal("ping", proxy.Echo("ping"));
        }

        [Fact]
        public void ExecutedProgramIsFollowedUntilTerminated()
        {
            // The program sleeps for 30 seconds, which leaves time to update and terminate the job
            // before it ends by itself. The returned id is a string.
            string appID = proxy.Execute("/bin/sleep", service.Folder, "30", "user", "");
            // A job that has had no status update reports an empty byte array.
            Assert.Empty(proxy.GetStatus(appID));
            // UpdateStatus takes the id as an int, so the string id from Execute has to parse.
            proxy.UpdateStatus(int.Parse(appID), Encoding.UTF8.GetBytes("page 2"));
            Assert.Equal("page 2", Encoding.UTF8.GetString(proxy.GetStatus(appID)));
            proxy.Terminate(appID);
            // Once terminated, the id is unknown to the service and GetStatus answers with a
            // fault.
            Assert.Throws<FaultException>(() => proxy.GetStatus(appID));
        }

        [Fact]
        public void ReportsAreValidatedAndWrittenWithTheirParameters()
        {
            string design = Path.Combine(service.Folder, "sales.xml");
            // The design holds two parameters with defaults, and RetrieveReportParameters is
            // expected to return them in document order as name=value pairs.
            File.WriteAllText(design, "<Report Title='Sales'><Parameter Name='From' Value='2024-01-01'/><Parameter Name='Customer' Value='ALL'/></Report>");
            string bad = Path.Combine(service.Folder, "bad.xml");
            // Text that is not a report design makes ValidateReport return false, and makes
            // GeneratePdf fault further down.
            File.WriteAllText(bad, "not a report");
            Assert.True(proxy.ValidateReport(design));
            Assert.False(proxy.ValidateReport(bad));
            Assert.Equal(new[] { "From=2024-01-01", "Customer=ALL" }, proxy.RetrieveReportParameters(service.Folder, design).Select(p => p.Name + "=" + p.Value));

            // Only Customer is overridden, and the spreadsheet must show the new value between
            // element tags.
            var parms = new[] { new ReportParameterDTO { Name = "Customer", Value = "C042" } };
            string pdf = Path.Combine(service.Folder, "sales.pdf"), xls = Path.Combine(service.Folder, "sales.xls"), entity = Path.Combine(service.Folder, "entity.pdf");
            proxy.GenerateSQLReportAsPdf(service.Folder, design, pdf, parms);
            proxy.GenerateSQLReportAsExcel(service.Folder, design, xls, parms);
            // Only the Excel file is checked for content; the PDF calls only have to finish
            // without a fault.
            Assert.Contains(">C042<", File.ReadAllText(xls));
            proxy.GeneratePdf(service.Folder, "jdoe", "", "ENT1", design, entity);
            Assert.Throws<FaultException>(() => proxy.GeneratePdf(service.Folder, "jdoe", "", "ENT1", bad, entity));
        }

        [Fact]
        public void RemovedPrinterIsSavedAndGoneNextTime()
        {
            var store = new RemotePrinters();
            var printers = new RPInstalledPrinters();
            printers.InstalledPrinters.Add(new RPInstalledPrinter { PrinterName = "Warehouse" });
            printers.InstalledPrinters.Add(new RPInstalledPrinter { PrinterName = "Accounts" });
            // Persisting two printers seeds the store that the form reads when it is shown.
            store.PersistInstalledPrinters(printers);

            using (var form = new RemotePrintCommon.AvailablePrintersForm())
            {
                form.Show();
                var list = (ListBox)form.Controls.Find("printersListBox", true)[0];
                // The list box shows the names sorted, not in the order they were persisted.
                Assert.Equal(new[] { "Accounts", "Warehouse" }, list.Items.Cast<string>());
                list.ClearSelected();
                // After sorting, index 0 is Accounts, so the remove click drops Accounts and
                // leaves Warehouse.
                list.SetSelected(0, true);
                ((Button)form.Controls.Find("removeButton", true)[0]).PerformClick();
                Assert.Equal(new[] { "Warehouse" }, list.Items.Cast<string>());
            }
            // A fresh store reads the printers back, which shows the removal was saved and not
            // only shown in the form.
            Assert.Equal(new[] { "Warehouse" }, new RemotePrinters().RetrieveInstalledPrinters().InstalledPrinters.Select(p => p.PrinterName));
        }

        [Fact]
        public void ClientRefusesWithoutAnAddressAndFailsOnBadOnes()
        {
            var client = new RemotePrintCommon.RemotePrintClient();
            // Without SetURI, Echo returns this message instead of throwing, and GetStatus returns
            // null with an empty error. The two checks return false, and the report operations
            // throw ApplicationException.
            Assert.Equal("Must call SetURI before calling this method.", client.Echo("ping"));
            string error;
            Assert.Null(client.GetStatus("1", out error));
            Assert.Equal("", error);
            Assert.False(client.IsPrinterValid("any"));
            Assert.False(client.IsDirectoryAccessible(service.Folder));
            Assert.Throws<ApplicationException>(() => client.ValidateReport("sales.xml"));
            Assert.Throws<ApplicationException>(() => client.GeneratePdf("", "", "", "", "a", "b"));

            // The .invalid top-level domain never resolves, so the name lookup inside SetURI
            // throws; ThrowsAny also accepts subclasses of SocketException.
            Assert.ThrowsAny<SocketException>(() => client.SetURI("net.tcp://no-such-host.invalid:9/RemotePrint"));
            // The port one above the service's port is expected to have no listener, so this call
            // has to fail to connect.
            var nobody = new Proxy(new NetTcpBinding(), new EndpointAddress($"net.tcp://127.0.0.1:{service.Port + 1}/RemotePrint"));
            Exception refused = Record.Exception(() => nobody.Echo("ping"));
            Assert.True(refused is CommunicationException || refused is SocketException, "refused connection: " + refused); // Mono hands on the SocketException
        }
    }
}
