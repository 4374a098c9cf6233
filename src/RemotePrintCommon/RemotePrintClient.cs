/*
 * Wraps a WCF net.tcp client so that COM and .NET callers can ask a remote print service to run
 * applications, report and update status, check printers and directories, and produce reports.
 * SetURI or SetDefaultURI must run first. They store the endpoint in _uri, with the host rewritten
 * to an IPv4 address, and each remote call reads that field. Every operation builds a fresh
 * binding and a fresh generated proxy, makes one call and closes it, so no channel is shared
 * between calls. COM-visible methods turn failures into return values or error strings, while the
 * ComVisible(false) report methods let service exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.Win32;
using RemotePrintCommonInterface;
using System.ServiceModel;
using System.Xml.XPath;

namespace RemotePrintCommon
{
    /// <summary>
    /// With ClassInterfaceType.None, COM clients reach this class only through the interface it
    /// implements, IRemotePrintClient. Members marked ComVisible(false) stay hidden from COM.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None), Guid("640E761E-9B7F-4031-834A-A6C81B6CC272"), ProgId("Sage.RemotePrint.RemotePrintClient"), ComVisible(true)]
    public class RemotePrintClient : IRemotePrintClient
    {
        /// <summary>
        /// A new binding on each call lets the report methods raise SendTimeout on their own copy
        /// without affecting other calls. Transport security with Windows credentials encrypts and
        /// signs the TCP stream. Buffered messages are capped at 64 KB and arrays at 16384
        /// elements, which bounds status arrays and parameter lists. The reliable session is
        /// disabled, so its Ordered and inactivity settings do not apply.
        /// </summary>
        private NetTcpBinding GetBinding()
        {
            return new NetTcpBinding()
            {
                CloseTimeout = new TimeSpan(00, 00, 01, 00),
                OpenTimeout = new TimeSpan(00, 00, 01, 00),
                ReceiveTimeout = new TimeSpan(00, 00, 10, 00),
                SendTimeout = new TimeSpan(00, 00, 01, 00),
                TransferMode = TransferMode.Buffered,
                TransactionProtocol = TransactionProtocol.OleTransactions,
                HostNameComparisonMode = HostNameComparisonMode.StrongWildcard,
                ListenBacklog = 10,
                MaxBufferPoolSize = 512 * 1024,
                MaxBufferSize = 65536,
                MaxConnections = 10,
                MaxReceivedMessageSize = 65536,
                ReaderQuotas =
                    {
                        MaxDepth = 32,
                        MaxStringContentLength = 8192,
                        MaxArrayLength = 16384
                    },
                ReliableSession =
                {
                    Ordered = true,
                    InactivityTimeout = new TimeSpan(00, 00, 10, 00),
                    Enabled = false
                },
                Security =
                    {
                        Mode = SecurityMode.Transport,
                        Transport =
                            {
                                ClientCredentialType = TcpClientCredentialType.Windows,
                                ProtectionLevel = ProtectionLevel.EncryptAndSign
                            },
                        Message = { ClientCredentialType = MessageCredentialType.Windows }
                    }
            };
        }

        /// <summary>
        /// Holds the endpoint set by SetURI, and null or empty means not configured. UpdateStatus,
        /// Terminate and IsDirectoryAccessible pass it straight to EndpointAddress, so an unset
        /// value only shows up as an exception caught inside those methods.
        /// </summary>
        private string _uri;

        /// <summary>
        /// Serves as a round-trip test of the connection. It returns the service's echo of inVal,
        /// or a text message when no URI is set or the call fails, so a COM caller never sees an
        /// exception.
        /// </summary>
        public string Echo(string inVal)
        {
            if (string.IsNullOrEmpty(_uri))
            {
                return "Must call SetURI before calling this method.";
            }

            var result = "";
            RemotePrintServiceReference.RemotePrintClient c = null;
            try
            {
                c = new RemotePrintServiceReference.RemotePrintClient(GetBinding(), new System.ServiceModel.EndpointAddress(_uri));
                result = c.Echo(inVal);
                // Close sits inside the try, so a failure while closing also lands in the catch
                // and becomes the result text.
                c.Close();
            }
            catch (Exception e)
            {
                // Any transport or service fault becomes the result string; on a fault Close is
                // skipped and the channel is aborted instead.
                c?.Abort();
                result = e.Message;
            }
            return result;
        }
        public void SetURI(string uri)
        {
            _uri = uri;

            // Group 1 stops at the first colon or slash, so it holds only the host name, while
            // group 2 keeps the port and path.
            var match = Regex.Match(_uri, @"^net\.tcp\://([^:/]*)(.*)$");
            if (match.Success)
            {
                // A resolution failure throws out of SetURI after _uri already holds the unaltered
                // value; SetDefaultURI catches that and returns false.
                var ip = Dns.GetHostAddresses(match.Groups[1].Value).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
                if (ip != null)
                {
                    var strIP = ip.ToString();
                    var rest = match.Groups[2].Value;
                    _uri = $"net.tcp://{strIP}{rest}";
                }
            }
        }

        public bool SetDefaultURI()
        {
            try
            {
                // If the key is missing, OpenSubKey returns null and GetValue throws; the
                // catch turns that into false.
                string sharedDir;
                using (var rk = Registry.LocalMachine.OpenSubKey($@"Software\Solvinor\General"))
                {
                    sharedDir = rk.GetValue("Shared Directory", string.Empty).ToString();
                }
                if (string.IsNullOrEmpty(sharedDir))
                {
                    return false;
                }

                var service = sharedDir + "\\RemotePrintWindowsService.exe.config";
                if (!File.Exists(service))
                {
                    return false;
                }

                var doc = new XPathDocument(service);
                var it = doc.CreateNavigator().Select("//configuration/system.serviceModel/services/service/host/baseAddresses/add");
                it.MoveNext();
                var s = it.Current.GetAttribute("baseAddress", "").Substring(20); // chop off 'net.tcp://localhost:'
                var port = s.Substring(0, s.LastIndexOf('/')); // chop off service name and anything after

                // SetURI then resolves localhost to an IPv4 address, typically 127.0.0.1.
                SetURI("net.tcp://localhost:" + port + "/RemotePrint");
            }
            catch (Exception e)
            {
                // eat the exception, we have other uses for this function
                return false;
            }

            return true;
        }


        /// <summary>
        /// Returns whatever text the service sends back for running app in workingDirectory with
        /// macro and the given credentials. A missing URI or any exception is reported as a message
        /// string instead.
        /// </summary>
        public string Execute(string app, string workingDirectory, string macro, string userID, string password)
        {
            var result = "FAILED";

            if (string.IsNullOrEmpty(_uri))
            {
                result = "Must call SetURI before calling this method.";
                return result;
            }

            RemotePrintServiceReference.RemotePrintClient c = null;
            try
            {
                c = new RemotePrintServiceReference.RemotePrintClient(GetBinding(), new EndpointAddress(_uri));
                result = c.Execute(app, workingDirectory, macro, userID, password);
                c.Close();
            }
            catch (Exception e)
            {
                c?.Abort();
                result = e.Message;
            }

            return result;
        }

        /// <summary>
        /// Returns the Status array
        /// </summary>
        /// <returns></returns>
        public byte[] GetStatus(string appID, out string errorString)
        {
            // make sure to clear the out string
            errorString = string.Empty;

            // validate the appID
            // if invalid, return null
            byte[] theStatus = null;

            // Validate the URI
            if (string.IsNullOrEmpty(appID)) return theStatus;
            // A null return with an empty errorString means the service was never contacted
            // because appID or the URI was missing. A null return with a message means the call
            // itself failed.
            if (string.IsNullOrEmpty(_uri)) return theStatus;

            // request the status from the service ...
            try
            {
                // Close inside the using ends the channel normally, and the later Dispose closes
                // again with no further effect. If the call faults, the close done by Dispose can
                // throw too, and that is also caught below.
                using (var c = new RemotePrintServiceReference.RemotePrintClient(GetBinding(), new EndpointAddress(_uri)))
                {
                    theStatus = c.GetStatus(appID);
                    c.Close();
                }
            }
            catch (Exception e)
            {
                errorString = e.Message;
            }

            return theStatus;
        }

        /// <summary>
        /// Sends a status array for process PID, and failures come back only through errorString.
        /// The array has to fit the binding quotas set in GetBinding.
        /// </summary>
        public void UpdateStatus(int PID, byte[] status, out string errorString)
        {
            errorString = string.Empty;
            try
            {
                using (var c = new RemotePrintServiceReference.RemotePrintClient(GetBinding(), new System.ServiceModel.EndpointAddress(_uri)))
                {
                    c.UpdateStatus(PID, status);
                    c.Close();
                }
            }
            catch (Exception e)
            {
                errorString = e.Message;
            }
        }

        /// <summary>
        /// Asks the service to stop the app identified by appID. Every error, including an unset
        /// URI, is swallowed, so the caller gets no sign of success or failure.
        /// </summary>
        public void Terminate(string appID)
        {
            try
            {
                using (var c = new RemotePrintServiceReference.RemotePrintClient(GetBinding(), new EndpointAddress(_uri)))
                {
                    c.Terminate(appID);
                    c.Close();
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Shows AvailablePrintersForm modally and disposes it once it closes. The result is true
        /// whatever happens in the dialog.
        /// </summary>
        public bool UpdateListOfInstalledPrinters()
        {
            var ret = true;
            var frm = new AvailablePrintersForm();
            frm.ShowDialog();
            frm.Dispose();
            return ret;
        }

        /// <summary>
        /// Performs a check to see if the printer name passed in is a valid printer that is installed on the server.
        /// </summary>
        public bool IsPrinterValid(string printerName)
        {
            if (string.IsNullOrEmpty(_uri))
            {
                return false;
            }

            // False is returned both for an invalid printer and for any communication failure, so
            // callers cannot tell the two apart.
            var ret = false;
            try
            {
                using (var c = new RemotePrintServiceReference.RemotePrintClient(GetBinding(), new EndpointAddress(_uri)))
                {
                    ret = c.IsPrinterValid(printerName);
                    c.Close();
                }
            }
            catch (Exception)
            {

            }

            return ret;
        }

        public bool IsDirectoryAccessible(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            // An empty path returns false without contacting the service. Any exception, including
            // one from an unset URI, also yields false.
            var ret = false;
            try
            {
                using (var c = new RemotePrintServiceReference.RemotePrintClient(GetBinding(), new EndpointAddress(_uri)))
                {
                    ret = c.IsDirectoryAccessible(path);
                    c.Close();
                }
            }
            catch (Exception)
            {

            }

            return ret;
        }

        /// <summary>
        /// Use this method to generate PDF from reports
        /// </summary>
        [ComVisible(false)]
        public void GeneratePdf(string dataFolder, string userId, string password, string entityId, string reportDesignPath, string outputReportPath)
        {
            if (string.IsNullOrEmpty(_uri))
            {
                throw new ApplicationException("URI must be set before calling this method.");
            }

            // Unlike the COM-facing methods, exceptions from the service call propagate to the
            // caller, and only the close is guarded.
            RemotePrintServiceReference.RemotePrintClient c = null;
            try
            {
                var binding = GetBinding();
                // On the client, SendTimeout bounds the whole request-reply operation, so this
                // copy allows ten minutes instead of the one minute set in GetBinding.
                binding.SendTimeout = TimeSpan.FromMinutes(10);
                c = new RemotePrintServiceReference.RemotePrintClient(binding, new EndpointAddress(_uri));

                c.GeneratePdf(dataFolder, userId, password, entityId, reportDesignPath, outputReportPath);
            }
            finally
            {
                try
                {
                    // If construction failed, c is null and this throws NullReferenceException.
                    // The empty catch absorbs that and any close failure, so the exception from
                    // the try is the one that propagates.
                    c.Close();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as GeneratePdf. parms is copied to an array because the
        /// contract takes ReportParameterDTO[]; a null parms makes ToArray throw
        /// ArgumentNullException, which reaches the caller.
        /// </summary>
        [ComVisible(false)]
        public void GenerateSQLReportAsPdf(string datafolder, string reportfile, string pdffile, IList<ReportParameterDTO> parms)
        {
            if (string.IsNullOrEmpty(_uri))
            {
                throw new ApplicationException("URI must be set before calling this method.");
            }

            RemotePrintServiceReference.RemotePrintClient c = null;
            try
            {
                var binding = GetBinding();
                binding.SendTimeout = TimeSpan.FromMinutes(10);
                c = new RemotePrintServiceReference.RemotePrintClient(binding, new EndpointAddress(_uri));

                c.GenerateSQLReportAsPdf(datafolder, reportfile, pdffile, parms.ToArray());
            }
            finally
            {
                try
                {
                    c.Close();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Excel counterpart of GenerateSQLReportAsPdf, with the same timeout, error and close
        /// handling.
        /// </summary>
        [ComVisible(false)]
        public void GenerateSQLReportAsExcel(string datafolder, string reportfile, string excelfile, IList<ReportParameterDTO> parms)
        {
            if (string.IsNullOrEmpty(_uri))
            {
                throw new ApplicationException("URI must be set before calling this method.");
            }

            RemotePrintServiceReference.RemotePrintClient c = null;
            try
            {
                var binding = GetBinding();
                binding.SendTimeout = TimeSpan.FromMinutes(10);
                c = new RemotePrintServiceReference.RemotePrintClient(binding, new EndpointAddress(_uri));

                c.GenerateSQLReportAsExcel(datafolder, reportfile, excelfile, parms.ToArray());
            }
            finally
            {
                try
                {
                    c.Close();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Returns the service's verdict on the report file. The value is obtained before the
        /// finally closes the channel, and a communication failure throws rather than returning
        /// false.
        /// </summary>
        [ComVisible(false)]
        public bool ValidateReport(string reportfile)
        {
            if (string.IsNullOrEmpty(_uri))
            {
                throw new ApplicationException("URI must be set before calling this method.");
            }

            RemotePrintServiceReference.RemotePrintClient c = null;
            try
            {
                var binding = GetBinding();
                binding.SendTimeout = TimeSpan.FromMinutes(10);
                c = new RemotePrintServiceReference.RemotePrintClient(binding, new EndpointAddress(_uri));

                return c.ValidateReport(reportfile);
            }
            finally
            {
                try
                {
                    c.Close();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Converts the service's array into a List, so callers receive an IList they can modify.
        /// </summary>
        [ComVisible(false)]
        public IList<ReportParameterDTO> RetrieveReportParamters(string dataFolder, string reportfile)
        {
            if (string.IsNullOrEmpty(_uri))
            {
                throw new ApplicationException("URI must be set before calling this method.");
            }

            RemotePrintServiceReference.RemotePrintClient c = null;
            try
            {
                var binding = GetBinding();
                binding.SendTimeout = TimeSpan.FromMinutes(10);
                c = new RemotePrintServiceReference.RemotePrintClient(binding, new EndpointAddress(_uri));

                return c.RetrieveReportParameters(dataFolder, reportfile).ToList();
            }
            finally
            {
                try
                {
                    c.Close();
                }
                catch
                {
                }
            }
        }
    }
}
