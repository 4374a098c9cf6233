/*
 * Writes report designs, menu files and a security store under one temp folder, then checks design
 * classification, design information, list building, report requests and list hashing against
 * them. The static fields run in textual order: each entry of the security store is one
 * pipe-separated row, and the menu fields write their designs through Design. Before each test,
 * the constructor points TS_APPDATA at that store and TSPATH_ROOT at the registrar root. All tests
 * share the designs on disk, and the one that edits List.rpt restores it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Xml.Linq;
using Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;
using Sage.MINOVIO.CloudIntegration.Common;
using Sage.MINOVIO.ReportAccessor;
using Xunit;

namespace Tests
{
    /// <summary>Part 012 on report designs made here: the classifier of the engine's designs, the design information of
    /// the other kind, the list as XML, where designs are looked for; on a company folder opened as the plug-in opens it.</summary>
    public class ReportTests
    {
        /// <summary>
        /// A GUID in the name keeps one run's designs apart from another's; the vendor company, the
        /// security store and every design are placed under it.
        /// </summary>
        static readonly string Dir = Path.Combine(Path.GetTempPath(), "reports-" + Guid.NewGuid().ToString("N"));
        static readonly string Company = CompanyFolder.Create();
        static readonly string Vendors = CloudCompany.Create(Path.Combine(Dir, "Vendors"));

        /// <summary>
        /// The tests below depend on these grants: ADMIN's role reaches Job List but not Job Costs,
        /// the field role has a company but no report, and the AP role reaches both vendor reports.
        /// </summary>
        static readonly string AppData = CloudSecurity.Create(Path.Combine(Dir, "AppData"), true,
            "1|ADMIN|admin", "2|ADMIN|Application Administrator", "3|ADMIN|ADMIN",
            "1|JSMITH|field", "2|FIELD|Field staff", "3|JSMITH|FIELD", "4|FIELD|Company|" + Company + Path.DirectorySeparatorChar, "5|Company|" + Company + Path.DirectorySeparatorChar,
            "6|JC - Job List.Report|Job List|JC6010|Job List", "6|JC - Job Costs.Report|Job Costs|JC6011|Job Costs", "7|ADMIN|JC - Job List.Report",
            "1|CLERK|ap", "2|AP|Payables", "3|CLERK|AP", "4|AP|Vendors|" + Vendors + Path.DirectorySeparatorChar, "5|Vendors|" + Vendors + Path.DirectorySeparatorChar,
            "6|AP - Vendor List.Report|Vendor List|AP6010|Vendor List", "6|AP - Vendor Items.Report|Vendor Items|AP6011|Vendor Items", "7|AP|AP - Vendor List.Report", "7|AP|AP - Vendor Items.Report");

        /// <summary>The Job Cost menu: Job List (a design with a prompt and the job filter) and Job Costs, which no role may run.</summary>
        static readonly string Menu = MenuFiles.Write(Path.Combine(AppData, "Accounting", "Report", "JC.mnu"), true,
            MenuFiles.D("Job List", "Job Reports", 2, Design("List.rpt", "Code", "JCM_JOBS_MASTER_JOB Jobs")), MenuFiles.D("Job Costs", "Job Reports", 2, Design("Costs.rpt", "Code", "JCM_JOBS_MASTER_JOB Jobs")));

        /// <summary>The Accounts Payable menu of the user CLERK: Vendor List (the vendor record in the code mode) and Vendor Items,
        /// which also reads a file type that TS.NAM does not register.</summary>
        static readonly string ApMenu = MenuFiles.Write(Path.Combine(AppData, "Accounting", "Report", "AP.mnu"), true,
            MenuFiles.D("Vendor List", "Vendor Reports", 2, Design("Vendors.rpt", "Code", "APM_MASTER_VENDOR Vendors")),
            MenuFiles.D("Vendor Items", "Vendor Reports", 2, Design("Items.rpt", "Code", "APM_MASTER_VENDOR Vendors", "XYZ_MASTER_ITEM Items")));

        /// <summary>
        /// xUnit makes a new instance for each test, so the variables are set again every time; all
        /// static fields are already initialized before this constructor first runs.
        /// </summary>
        public ReportTests()
        {
            Environment.SetEnvironmentVariable("TS_APPDATA", AppData);
            Environment.SetEnvironmentVariable("TSPATH_ROOT", Sage.Configuration.PathRegistrar.Root);
        }

        /// <summary>
        /// SecureString has no constructor that takes a string, so it is filled one character at a
        /// time; the default is the value the ADMIN user is created with.
        /// </summary>
        static SecureString Admin(string password = "admin")
        {
            SecureString s = new SecureString();
            foreach (char c in password)
                s.AppendChar(c);
            return s;
        }

        /// <summary>
        /// Each table entry is split on spaces: the first word becomes the table Name and the last
        /// the Alias, so "JCM_JOBS_MASTER_JOB Jobs" gives Name JCM_JOBS_MASTER_JOB and Alias Jobs.
        /// Every design also gets one discrete string parameter, Title, whose default is Jobs. Dir
        /// is created here because the static initializers call this before any test runs. An
        /// existing file of the same name is overwritten.
        /// </summary>
        static string Design(string name, string mode, params string[] tables)
        {
            string path = Path.Combine(Dir, name);
            Directory.CreateDirectory(Dir);
            new XElement("ReportDesign", new XAttribute("Name", name), new XAttribute("DescriptionMode", mode),
                tables.Select(t => new XElement("Table", new XAttribute("Name", t.Split(' ')[0]), new XAttribute("Alias", t.Split(' ').Last()))),
                new XElement("Parameter", new XAttribute("Name", "Title"), new XAttribute("Prompt", "Report title"), new XAttribute("ValueType", "String"),
                    new XAttribute("Type", "DiscreteValue"), new XElement("Default", new XAttribute("Value", "Jobs")))).Save(path);
            return path;
        }

        [Fact]
        public void ClassifierFindsTheJobAndVendorFiltersOfADesign()
        {
            string jobs = Design("Jobs.rpt", "Code", "JCM_JOBS_MASTER_JOB Jobs");
            string invoices = Design("Invoices.rpt", "CloudLabel", "API_OPEN_INVOICE Invoices");
            // The classifier is used only while a connection to the company folder is established
            // and open.
            using (DataConnectionProvider connection = new DataConnectionProvider("ADMIN", Admin(), Company))
            {
                connection.EstablishConnection();
                using (ReportClassifierForCrystal classifier = new ReportClassifierForCrystal())
                {
                    Assert.True(classifier.LoadReport(jobs));
                    Assert.True(classifier.ValidTables(true));
                    // The design reads the job master table, so it offers the job filter and not
                    // the vendor filter.
                    Assert.True(classifier.SupportsJobFilter());
                    Assert.False(classifier.SupportsVendorFilter());
                    // A quote in the value is doubled in the filter text: the input 1"00 gives
                    // {Jobs.JOB} = "1""00".
                    Assert.Equal("{Jobs.JOB} = \"1\"\"00\"", classifier.GetJobFilterText("1\"00"));
                    // A design with no vendor table yields an empty vendor filter rather than an
                    // exception.
                    Assert.Equal("", classifier.GetVendorFilterText("V1"));

                    // Loading again replaces the previous design. The invoice design in the
                    // CloudLabel mode supports only the vendor filter, built on its Vendor field.
                    Assert.True(classifier.LoadReport(invoices));
                    Assert.False(classifier.SupportsJobFilter());
                    Assert.True(classifier.SupportsVendorFilter());
                    Assert.Equal("{Invoices.Vendor} = \"V1\"", classifier.GetVendorFilterText("V1"));

                    // A missing design file makes LoadReport return false instead of throwing.
                    Assert.False(classifier.LoadReport(Path.Combine(Dir, "none.rpt")));
                }
            }
        }

        [Fact]
        public void DesignInformationIsReadFromBesideTheDesign()
        {
            string design = Path.Combine(Dir, "Status.rpt");
            File.WriteAllText(design, "design");
            List<string> errors = new List<string>();
            string parameters, files, filters;
            // With no information file beside the design, the call fails and adds exactly one
            // error that names the design.
            Assert.False(TRParamBuilder.GetTRParams(design, out parameters, out files, out filters, ref errors));
            Assert.Equal(new[] { design + ": the design information cannot be read." }, errors);

            // The information file is the design path plus .xml. It holds three XML sections, for
            // parameters, data files and filters, separated by lines of %%.
            File.WriteAllText(design + ".xml", "<ReportParameters><ReportParameter Name='A' Type='Alpha'><AlphaType MaximumChars='5'/></ReportParameter></ReportParameters>\n%%\n" +
                "<DataFilesUsedForReport/>\n%%\n<ReportFilters><JC_Job Filter='true'/><Error Text='Old filter'/></ReportFilters>\n");
            errors.Clear();
            Assert.True(TRParamBuilder.GetTRParams(design, out parameters, out files, out filters, ref errors));
            Assert.Equal("A", XElement.Parse(parameters).Element("ReportParameter").Attribute("Name").Value);
            Assert.Equal("DataFilesUsedForReport", XElement.Parse(files).Name);
            Assert.Equal("true", XElement.Parse(filters).Element("JC_Job").Attribute("Filter").Value);
            // An Error element in the filters section does not fail the call: its Text is added to
            // errors while GetTRParams still returns true.
            Assert.Equal(new[] { "Old filter" }, errors);

            errors.Clear();
            // A design that does not exist gives a separate "not found" error instead of the
            // unreadable-information one.
            Assert.False(TRParamBuilder.GetTRParams(Path.Combine(Dir, "Gone.rpt"), out parameters, out files, out filters, ref errors));
            Assert.Equal(new[] { Path.Combine(Dir, "Gone.rpt") + " not found." }, errors);
        }

        [Fact]
        public void ReportListAsXml()
        {
            ReportListItemElement item = new ReportListItemElement();
            item.MenuPathElement = new MenuPathElement { ApplicationElement = new ApplicationElement { ApplicationAbbreviation = "JC", ApplicationName = "Job Cost" }, ReportCategoryName = "Job Reports", ReportMenuItemName = "Job List" };
            item.ReportType = ReportTypeEnum.Crystal;
            item.ReportPath = "/designs/JC Job List.rpt";
            ReportListElement list = new ReportListElement();
            // An empty list still serializes with Status true and the success message.
            Assert.Equal("<ReportList Status=\"true\" Message=\"Report list was generated successfully.\" />", list.ToXML().ToString());
            list.AddReportListItemElement(item);
            XElement xml = list.ToXML();
            // One added item gives ReportListItems a single child that carries the menu name and
            // the design path.
            Assert.Single(xml.Element("ReportListItems").Elements());
            Assert.Contains("Job List", xml.Element("ReportListItems").ToString());
            Assert.Contains("/designs/JC Job List.rpt", xml.Element("ReportListItems").ToString());
        }

        [Fact]
        public void DesignsAreLookedForInTheReportsFolderThenTheDataFolder()
        {
            // Designs are searched for in the reports folder first and in the company data folder
            // second.
            string[] paths = new ReportListBuilder("ADMIN", Admin(), Company).GetReportPathsToSearch();
            Assert.Equal(new[] { Sage.Configuration.Paths.AccountingPaths.ReportsFolder, Company }, paths);

            // The message lists the design's own folder first and then each search path, each on a
            // new line that starts with "> ".
            ErrorInformation error = ReportListBuilder.GetErrorMessageReportNotFound("ADMIN", Admin(), Company, "Job List", Path.Combine(Dir, "Job List.rpt"));
            Assert.Equal("The design of the report Job List was not found. It was looked for in:\n> " + Dir + "\n> " + paths[0] + "\n> " + Company, error.UserFacingErrorMessage);
        }

        [Fact]
        public void ReportListOfAFolderThatDoesNotExistIsAnError()
        {
            // A data folder that does not exist gives a failure with no report array, one error
            // and a five-minute retry hint.
            ReportListResponse response = new Sage.MINOVIO.CloudIntegration.ReportRequest().ReportList("ADMIN", Admin(), Path.Combine(Dir, "nowhere"), "");
            Assert.False(response.Succeeded);
            Assert.Null(response.Reports);
            Assert.Equal("The data folder '" + Path.Combine(Dir, "nowhere") + "' does not exist.", response.Errors.Single().UserFacingErrorMessage);
            Assert.Equal(TimeSpan.FromMinutes(5), response.RetryAfter);
        }

        [Fact]
        public void ReportListHoldsTheReportsTheUserMayRun()
        {
            // ADMIN gets only Job List, because no role is granted Job Costs.
            ReportListResponse response = new Sage.MINOVIO.CloudIntegration.ReportRequest().ReportList("ADMIN", Admin(), Company, "");
            Assert.True(response.Succeeded);
            ReportDescriptor report = response.Reports.Single();
            // The id is a UniqueID XML fragment of the application and report name, and
            // RequestReport takes this same string back.
            Assert.Equal("<UniqueID ApplicationAbbr=\"JC\" ReportName=\"Job List\" />", report.Id);
            Assert.Equal("Job Cost > Job Reports > Job List", report.MenuPath);
            Assert.Equal("Title", report.ReportParams.Single().Name);
            // The job table in the design adds the JC_Job system filter.
            Assert.Equal("JC_Job", ((SingleValueSystemFilterParam)report.SystemFilterParams.Single()).SingleFilterParam.Name);

            // Sending back the previous answer's HashedToken when nothing has changed gives
            // NoChangesDetected and an empty list instead of the reports again.
            ReportListResponse again = new Sage.MINOVIO.CloudIntegration.ReportRequest().ReportList("ADMIN", Admin(), Company, response.HashedToken);
            Assert.True(again.NoChangesDetected);
            Assert.Empty(again.Reports);

            SecureString field = new SecureString();
            foreach (char c in "field")
                field.AppendChar(c);
            // A user whose role has a company but no report grant gets a successful, empty list.
            ReportListResponse none = new Sage.MINOVIO.CloudIntegration.ReportRequest().ReportList("JSMITH", field, Company, "");
            Assert.True(none.Succeeded);
            Assert.Empty(none.Reports);
        }

        [Fact]
        public void RequestReportWritesTheReportWithItsValues()
        {
            string output = Path.Combine(Dir, "out.txt");
            // The output prints each parameter as "Parameter name = value" and each record as
            // JOB=value; pairs, so filtering on job 200 must leave out job 100.
            RequestReportResponse response = new Sage.MINOVIO.CloudIntegration.ReportRequest().RequestReport("ADMIN", Admin(), Company, "<UniqueID ApplicationAbbr=\"JC\" ReportName=\"Job List\" />", output,
                new[] { new ReportParamValue("Title", "Bridge only") }, new[] { new SystemFilterParamValue("JC_Job", "200") });
            Assert.True(response.Succeeded);
            string text = File.ReadAllText(output);
            Assert.Contains("Parameter Title = Bridge only", text);
            Assert.Contains("JOB=200;", text);
            Assert.DoesNotContain("JOB=100;", text);

            // Job Costs is on the menu but no role is granted it, so the request fails with the
            // access message.
            response = new Sage.MINOVIO.CloudIntegration.ReportRequest().RequestReport("ADMIN", Admin(), Company, "<UniqueID ApplicationAbbr=\"JC\" ReportName=\"Job Costs\" />", output, null, null);
            Assert.False(response.Succeeded);
            Assert.Equal("Failed to find this report.  User ADMIN may not have access to the report Job Costs.", response.Errors.Single().UserFacingErrorMessage);
        }

        [Fact]
        public void DiscreteDefaultsAreReadAsTheirKindAndAnEmptyOneIsNone()
        {
            // The Job List menu entry uses List.rpt, so its original text is kept here and written
            // back in finally for the other tests.
            string list = Path.Combine(Dir, "List.rpt"), saved = File.ReadAllText(list);
            XElement design = XElement.Parse(saved);
            // Adds four parameters with no Prompt or Type: a Date with a default, and a Date, a
            // Number and a Boolean whose Default has no Value attribute, since null content adds
            // nothing to the XElement.
            foreach (string[] p in new[] { new[] { "AsOf", "Date", "2026-06-30" }, new[] { "Since", "Date", null }, new[] { "Count", "Number", null }, new[] { "Final", "Boolean", null } })
                design.Add(new XElement("Parameter", new XAttribute("Name", p[0]), new XAttribute("ValueType", p[1]), new XElement("Default", p[2] == null ? null : new XAttribute("Value", p[2]))));
            design.Save(list);
            try
            {
                ReportParam[] prompts = new Sage.MINOVIO.CloudIntegration.ReportRequest().ReportList("ADMIN", Admin(), Company, "").Reports.Single().ReportParams.ToArray();
                // Prompts keep the order of the design, with Title first.
                Assert.Equal(new[] { "Title", "AsOf", "Since", "Count", "Final" }, prompts.Select(r => r.Name));
                // The given date default is parsed into a DateTime and compared through its
                // current-culture string form.
                Assert.StartsWith("DateReportParam AsOf \"AsOf\" PARAM required: " + new DateTime(2026, 6, 30) + ",", prompts[1].ToString());
                // The empty defaults show as True at the end for the date, 0.0 for the number and
                // False for the boolean.
                Assert.EndsWith(", True", prompts[2].ToString());
                Assert.StartsWith("DecimalReportParam Count \"Count\" PARAM: 0.0,", prompts[3].ToString());
                Assert.EndsWith(": False", prompts[4].ToString());
            }
            finally
            {
                File.WriteAllText(list, saved);
            }
        }

        [Fact]
        public void DesignOnAnUnregisteredFileTypeIsAnErrorOfTheList()
        {
            // The clerk's secure string comes from the same helper, built from a different value.
            using (DataConnectionProvider connection = new DataConnectionProvider("CLERK", Admin("ap"), Vendors))
            using (ReportClassifierForCrystal classifier = new ReportClassifierForCrystal(Path.Combine(Dir, "Items.rpt")))
            {
                connection.EstablishConnection();
                // Items.rpt also reads the XYZ table, whose extension is not a registered file
                // type, so the table check fails.
                Assert.False(classifier.ValidTables(false));
            }
            // The list still includes the report, but it carries error information instead of
            // being left out.
            ReportDescriptor items = new Sage.MINOVIO.CloudIntegration.ReportRequest().ReportList("CLERK", Admin("ap"), Vendors, "").Reports.Single(r => r.DisplayName == "Vendor Items");
            Assert.EndsWith("The file type XYZ is not registered.", items.ErrorInformation.UserFacingErrorMessage);
            // An unregistered extension gives an empty descriptor rather than an exception.
            Assert.Equal("", FileHelpers.GetFileDescriptorForFileExtension("XYZ"));

            string output = Path.Combine(Dir, "items.txt");
            // Requesting a report that carries such an error returns the same message and writes
            // no output file.
            RequestReportResponse response = new Sage.MINOVIO.CloudIntegration.ReportRequest().RequestReport("CLERK", Admin("ap"), Vendors, items.Id, output, null, null);
            Assert.Equal(items.ErrorInformation.UserFacingErrorMessage, response.Errors.Single().UserFacingErrorMessage);
            Assert.False(File.Exists(output));
        }

        [Fact]
        public void VendorDesignInTheCodeModeIsFilteredByVendor()
        {
            ReportDescriptor vendors = new Sage.MINOVIO.CloudIntegration.ReportRequest().ReportList("CLERK", Admin("ap"), Vendors, "").Reports.Single(r => r.DisplayName == "Vendor List");
            // In the code mode, the vendor table in the design gives the AP_Vendor system filter.
            Assert.Equal("AP_Vendor", ((SingleValueSystemFilterParam)vendors.SystemFilterParams.Single()).SingleFilterParam.Name);

            string output = Path.Combine(Dir, "vendors.txt");
            RequestReportResponse response = new Sage.MINOVIO.CloudIntegration.ReportRequest().RequestReport("CLERK", Admin("ap"), Vendors, vendors.Id, output, null,
                new[] { new SystemFilterParamValue("AP_Vendor", "V200") });
            Assert.True(response.Succeeded);
            string text = File.ReadAllText(output);
            // Filtering on V200 keeps only that vendor's records in the text output.
            Assert.Contains("VENDOR=V200;", text);
            Assert.DoesNotContain("VENDOR=V100;", text);
        }

        [Fact]
        public void LightListAndOneReport()
        {
            using (DataConnectionProvider connection = new DataConnectionProvider("ADMIN", Admin(), Company))
            {
                connection.EstablishConnection();
                using (ReportListBuilder builder = new ReportListBuilder("ADMIN", Admin(), Company))
                {
                    // The light list for ADMIN holds only Job List, with the menu path cut after
                    // the application and no parameters read.
                    ReportDescriptor light = builder.BuildReportListNoParamsNoFiles().Single();
                    Assert.Equal("Job Cost > ", light.MenuPath);
                    Assert.Null(light.ReportParams);

                    List<ErrorInformation> errors = new List<ErrorInformation>();
                    // The report name is matched regardless of case, since "job list" finds Job
                    // List. A report with no grant returns null and adds one error to the list
                    // passed in.
                    Assert.Equal("Title", builder.BuildSingleReport("JC", "job list", ref errors).Single().ReportParams.Single().Name);
                    Assert.Null(builder.BuildSingleReport("JC", "Job Costs", ref errors));
                    Assert.Single(errors);
                }
            }
        }

        [Fact]
        public void ListHashIgnoresOrderAndFollowsThePrompts()
        {
            // Every part of the descriptor, including the Title default, depends on the title, so
            // two reports differ only by it.
            Func<string, ReportDescriptor> report = title => new ReportDescriptor("<UniqueID ApplicationAbbr=\"JC\" ReportName=\"" + title + "\" />", title, title, "", "Job Cost", "Job Cost > " + title, title + ".rpt",
                new ReportParam[] { new StringReportParam("Title", "Report title", false, "PARAM", title, 255) }, new SystemFilterParam[0]);
            long hash = ReportListBuilder.GenerateHashCode(new object[] { report("A"), report("B") });
            // The hash must not depend on the order of the reports.
            Assert.Equal(hash, ReportListBuilder.GenerateHashCode(new object[] { report("B"), report("A") }));
            ReportDescriptor changed = new ReportDescriptor(report("B").Id, "B", "B", "", "Job Cost", "Job Cost > B", "B.rpt",
                new ReportParam[] { new StringReportParam("Title", "Report title", false, "PARAM", "other", 255) }, new SystemFilterParam[0]);
            // Changing only one parameter's default value must change the hash.
            Assert.NotEqual(hash, ReportListBuilder.GenerateHashCode(new object[] { report("A"), changed }));
        }
    }
}
