/*
 * Runs one cloud-connector operation chosen by the first argument, with user, password and data
 * folder taken from the next three, and prints the response object through reflection. Trace
 * output goes to stderr so that stdout holds only the printed response. Named operations are
 * dispatched by the switch. Any other name is looked up case-insensitively as a public instance
 * method "Get" + name on EntityRetrieval and invoked with an optional hash argument; when no
 * method matches, usage is printed and 2 is returned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Security;
using Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;
using Sage.MINOVIO.CloudIntegration;

namespace Examples
{
    /// <summary>The cloud-connector host of the plug-in (parts 002, 011): creates the façade classes as the host
    /// does, calls one operation and prints the response's fields; the plug-in's trace lines go to stderr.</summary>
    static class Cloud
    {
        public static int Run(string[] args)
        {
            // AutoFlush writes each trace line as it happens, so it interleaves correctly with the
            // response printed on stdout.
            Trace.Listeners.Add(new TextWriterTraceListener(Console.Error));
            Trace.AutoFlush = true;
            // Missing arguments become empty strings, so operations that need no sign-in can run
            // with only the operation name.
            string user = args.Length > 1 ? args[1] : "";
            SecureString password = new SecureString();
            // The password is copied character by character into a SecureString because the
            // operations take one.
            foreach (char c in args.Length > 2 ? args[2] : "")
                password.AppendChar(c);
            string folder = args.Length > 3 ? args[3] : "";
            object response;
            switch (args.Length > 0 ? args[0] : "")
            {
                case "admin-required": response = new VerifyCredentials().ApplicationAdministratorCredentialsRequired(); break;
                case "admin": response = new VerifyCredentials().ValidApplicationAdministrator(user, password); break;
                case "credentials": response = new VerifyCredentials().ValidCredentials(user, password); break;
                case "connections": response = new VerifyCredentials().ValidConnectionsForCredentials(user, password); break;
                case "validate": response = new VerifyCredentials().ValidateConnection(user, password, folder); break;
                case "interface-version": response = new VersionInfo().GetInterfaceVersion(); break;
                case "product-version": response = new VersionInfo().GetProductVersion(); break;
                case "reports": response = new ReportRequest().ReportList(user, password, folder, args.Length > 4 ? args[4] : null); break;
                case "run-report":
                    // args[4] is the report id and args[5] the output file. The remaining
                    // name=value pairs starting with JC_Job= or AP_Vendor= become system filters
                    // and all others become report parameters. Each pair is cut at its first '=',
                    // so "A=b=c" gives name A and value "b=c".
                    response = new ReportRequest().RequestReport(user, password, folder, args[4], args[5],
                        args.Skip(6).Where(a => !a.StartsWith("JC_Job=") && !a.StartsWith("AP_Vendor=")).Select(a => new ReportParamValue(a.Split('=')[0], a.Substring(a.IndexOf('=') + 1))).ToArray(),
                        args.Skip(6).Where(a => a.StartsWith("JC_Job=") || a.StartsWith("AP_Vendor=")).Select(a => new SystemFilterParamValue(a.Split('=')[0], a.Substring(a.IndexOf('=') + 1))).ToArray());
                    break;
                case "light-reports":
                    // Part 012's own public calls, which the host does not make: the light list and the list as XML.
                    try
                    {
                        using (Sage.MINOVIO.CloudIntegration.Common.DataConnectionProvider connection = new Sage.MINOVIO.CloudIntegration.Common.DataConnectionProvider(user, password, folder))
                        using (Sage.MINOVIO.ReportAccessor.ReportListBuilder builder = new Sage.MINOVIO.ReportAccessor.ReportListBuilder(user, password, folder))
                        {
                            // The connection is established before the builder is used. Xml is
                            // null when no list element is built.
                            connection.EstablishConnection();
                            response = new { Reports = builder.BuildReportListNoParamsNoFiles(), Xml = builder.BuildReportListElement()?.ToXML() };
                        }
                    }
                    catch (Exception e)
                    {
                        // A refused sign-in or folder is answered as the report list answers it.
                        List<ErrorInformation> errors = new List<ErrorInformation>();
                        List<string> traces = new List<string>();
                        // FormatExceptionText fills both lists from the exception, and the
                        // response is built from them exactly as the list operation would build
                        // it, with the five-minute TimeSpan passed as given.
                        Sage.MINOVIO.CloudIntegration.Common.CloudUtility.FormatExceptionText(e, "", ref errors, ref traces);
                        response = new ReportListResponse(errors, new TimeSpan(0, 5, 0), traces);
                    }
                    break;
                case "post-time": response = new EntityPostingService().PostTimeEntry(user, password, folder, ReadEntries<TimeEntry>(args[4], user)); break;
                case "post-units": response = new EntityPostingService().PostProductionUnit2Entry(user, password, folder, ReadEntries<ProductionUnit2>(args[4], user)); break;
                default:
                    // The master-data lists: "jobs" calls EntityRetrieval.GetJobs(user, password, folder, hash), and so on.
                    MethodInfo list = args.Length > 0 ? typeof(EntityRetrieval).GetMethod("Get" + args[0], BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase) : null;
                    if (list == null)
                    {
                        Console.Error.WriteLine("usage: Examples.exe cloud admin-required|admin|credentials|connections|validate|interface-version|product-version <user> <password> [data folder]\n" +
                            "       Examples.exe cloud post-time|post-units <user> <password> <data folder> <entries file>\n" +
                            "       Examples.exe cloud jobs|subjobs|costcodes|categories|employees|paytypes|payperiods|certifications|equipments|equipmentcostcodes|vendors|contacts|costcodeproductionunits <user> <password> <data folder> [hash]\n" +
                            "       Examples.exe cloud reports <user> <password> <data folder> [hash]\n" +
                            "       Examples.exe cloud light-reports <user> <password> <data folder>\n" +
                            "       Examples.exe cloud run-report <user> <password> <data folder> <report id> <output file> [name=value …] [JC_Job=…] [AP_Vendor=…]");
                        return 2;
                    }
                    try
                    {
                        // Every list method is called with four arguments, the fourth being
                        // args[4] or an empty string. An exception thrown inside the method
                        // arrives wrapped, and only its inner exception is printed.
                        response = list.Invoke(new EntityRetrieval(), new object[] { user, password, folder, args.Length > 4 ? args[4] : "" });
                    }
                    catch (TargetInvocationException e)
                    {
                        Console.WriteLine(e.InnerException.GetType().Name + ": " + e.InnerException.Message);
                        return 1;
                    }
                    break;
            }
            Print(response, "");
            return 0;
        }

        /// <summary>One entry a line: <c>Property=value|Property=value…</c> (contract property names; <c>Notes=text</c> is one
        /// note by the user, now); empty lines and lines starting with # are skipped.</summary>
        static List<T> ReadEntries<T>(string file, string user) where T : new()
        {
            // Each non-skipped line builds one new T. Each '|' pair names a property and gives its
            // text, which is converted with the invariant culture, so "7.5" reads the same
            // whatever the machine's culture.
            List<T> entries = new List<T>();
            foreach (string line in File.ReadAllLines(file))
            {
                // A line is skipped when it is blank after trimming or when its first character is
                // '#'; a '#' after leading spaces is not skipped.
                if (line.Trim().Length == 0 || line.StartsWith("#"))
                    continue;
                T entry = new T();
                foreach (string pair in line.Split('|'))
                {
                    int eq = pair.IndexOf('=');
                    PropertyInfo p = typeof(T).GetProperty(pair.Substring(0, eq).Trim());
                    string text = pair.Substring(eq + 1).Trim();
                    // A Nullable property is unwrapped to its underlying type because
                    // Convert.ChangeType cannot target Nullable directly.
                    Type type = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                    // Notes gets a one-element array holding a note dated at read time and signed
                    // by the given user; every other property gets the converted text.
                    p.SetValue(entry, p.Name == "Notes" ? (object)new[] { new Note { NoteDate = DateTime.Now, User = user, Content = text } }
                        : Convert.ChangeType(text, type, CultureInfo.InvariantCulture), null);
                }
                entries.Add(entry);
            }
            return entries;
        }

        static void Print(object value, string indent)
        {
            // Properties are printed one per line at the current indent. Enumerables other than
            // strings list their items two spaces deeper: nulls, strings, ReportParam and
            // SystemFilterParam items print through ToString, and any other item recurses.
            // ErrorInformation also recurses, and a null value prints as an empty entry.
            foreach (PropertyInfo p in value.GetType().GetProperties())
            {
                object v = p.GetValue(value, null);
                if (v is IEnumerable && !(v is string))
                {
                    Console.WriteLine(indent + p.Name + ":");
                    foreach (object item in (IEnumerable)v)
                        if (item == null || item is string || item is ReportParam || item is SystemFilterParam) Console.WriteLine(indent + "  " + item); else Print(item, indent + "  ");
                }
                else if (v is ErrorInformation)
                {
                    Console.WriteLine(indent + p.Name + ":");
                    Print(v, indent + "  ");
                }
                else
                    Console.WriteLine(indent + p.Name + ": " + v);
            }
        }
    }
}
