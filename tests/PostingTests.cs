/*
 * Tests posting time entries to payroll and production units to job cost. Without a registered
 * developer ID, every entry is rejected and the host gets the reason in Errors. The other posting
 * tests skip that check: BehindLicenceCheck injects a factory, data file manager and transaction
 * manager with batch 7 open into the service's private fields. The tests then read rows back from
 * NEW.PRT and NEW.JCT. The last two tests check hour and note helpers on TimeEntry without any
 * company data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using Interop.tsDataFileManager;
using Interop.tsGoldDataConnection;
using Interop.tsGoldSuiteManager;
using Interop.TSTRANSMGRINTERFACESLib;
using Sage.ApplicationServices.UI;
using Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;
using Sage.Data.CRE;
using Sage.Data.CRE.Transactional;
using Sage.MINOVIO.CloudIntegration;
using Sage.MINOVIO.CloudIntegration.EntityPosting;
using Xunit;

namespace Tests
{
    /// <summary>Posting time entries to payroll and production units to job cost (part 009): the suite manager refuses
    /// every developer ID, which the host is told; behind that licence check each test hands the service what its
    /// BeginBatch sets after the check (factory, data file manager, transaction manager with an open batch) and drives the rest.</summary>
    public class PostingTests
    {
        /// <summary>
        /// The batch number opened for posting. Rows written to NEW.PRT carry it, and the payroll
        /// trace names it.
        /// </summary>
        const string Batch = "7";

        /// <summary>The system security data the host signs in on: the administrator ADMIN.</summary>
        static readonly string AppData = CloudSecurity.Create(Path.Combine(Path.GetTempPath(), "posting-" + Guid.NewGuid().ToString("N")), true,
            "1|ADMIN|admin", "2|ADMIN|Application Administrator", "3|ADMIN|ADMIN");

        /// <summary>
        /// xUnit builds a new instance for each test, so every test points TS_APPDATA at the shared
        /// security data before running.
        /// </summary>
        public PostingTests()
        {
            Environment.SetEnvironmentVariable("TS_APPDATA", AppData);
        }

        /// <summary>A company folder made from the shipped dictionaries (tests/CloudCompany.cs: employees 1001 to 1003, pay IDs
        /// REG, OT and VAC, job 200 with cost code 02-100, …) with NEW.PRT and NEW.JCT.</summary>
        static string Company()
        {
            // Each call makes its own temp company, so tests do not see each other's postings.
            string dir = CloudCompany.Create(Path.Combine(Path.GetTempPath(), "posting-" + Guid.NewGuid().ToString("N")));
            foreach (string file in new[] { "NEW.PRT", "NEW.JCT" })
            {
                XioDataFile data = new XioDataFile(null);
                // Derives the dictionary name from the extension, giving PRT.DCT for NEW.PRT and
                // JCT.DCT for NEW.JCT.
                data.Create(Path.Combine(dir, file), Path.GetExtension(file).Substring(1) + ".DCT", 0, 1, 0, CursorMode.ReadWrite);
                data.Close();
            }
            new PublishCompanyInformation().PublishCompany("", dir, "", "");
            return dir;
        }

        /// <summary>Sets what BeginBatch sets after the licence check and opens batch 7.</summary>
        static T BehindLicenceCheck<T>(T service, string folder, string manager)
        {
            // The data connection is attached to the factory before any object is created from it.
            // The data file manager is opened and registered as an initializer before the
            // transaction manager is created.
            SuiteManagerClass factory = new SuiteManagerClass();
            DataConnectionClass connection = new DataConnectionClass();
            connection.Connect(folder);
            factory.DataConnection = connection;
            DataFileManagerClass files = (DataFileManagerClass)factory.CreateObject("Solvinor.tsDataFileManager.DataFileManager");
            files.SetDataFileResolver(new Interop.tsDataFileResolver.DataFileResolverClass());
            files.OpenDataFilesWithNoAutoUpgradeOption(3400, true);
            factory.AddInitializer("Solvinor.tsDataFileManager.DataFileManagerInitializer", new DataFileManagerInitializerClass { DataFileManager = files });
            ITransactionManager transactions = (ITransactionManager)factory.CreateObject(manager);
            transactions.ReserveResources();
            // Opens batch 7, whose number is also written into the service's m_batchNumber field.
            transactions.OpenBatch("SCA", Batch, "task");
            // Each name must match a private instance field of the service type. If a field is
            // missing, GetField returns null and SetValue throws.
            foreach (var field in new Dictionary<string, object> { { "m_suiteManager", factory }, { "m_objFactory", factory }, { "m_dfmControl", files },
                { "m_transManager", transactions }, { "m_batchNumber", Batch } })
                typeof(T).GetField(field.Key, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(service, field.Value);
            // Fresh Errors and Traces lists are set so the service has somewhere to record
            // rejections and progress.
            typeof(T).GetProperty("Errors").SetValue(service, new List<ErrorInformation>(), null);
            typeof(T).GetProperty("Traces").SetValue(service, new List<string>(), null);
            return service;
        }

        /// <summary>
        /// Every entry uses pay ID REG and the same fixed work and period-end dates; only the
        /// employee, job, cost code and hours vary.
        /// </summary>
        static TimeEntry Time(string employee, string job, string costCode, decimal? hours)
        {
            return new TimeEntry { EmployeeUniqueIdentifier = employee, PayTypeUniqueIdentifier = "REG", JobUniqueIdentifier = job, CostCodeUniqueIdentifier = costCode,
                PeriodEndDate = new DateTime(2024, 5, 5), WorkDate = new DateTime(2024, 5, 1), Hours = hours };
        }

        [Fact]
        public void WithoutARegisteredDeveloperIdEveryEntryIsRefusedAndTheHostIsToldWhy()
        {
            string dir = Company();
            // SignIn needs the password as a SecureString, so "admin" is appended one character at
            // a time.
            SecureString admin = new SecureString();
            foreach (char c in "admin")
                admin.AppendChar(c);

            var time = new EntityPostingService().PostTimeEntry("ADMIN", admin, dir, new[] { Time("1001", "200", "02-100", 8), Time("9999", "", "", 4) });
            var units = new EntityPostingService().PostProductionUnit2Entry("ADMIN", admin, dir, new[] { new ProductionUnit2 { JobUniqueIdentifier = "200", CostCodeUniqueIdentifier = "02-100", ReportUnit = 1 } });

            Assert.False(time.Succeeded);
            Assert.Empty(time.AcceptedPostings);
            // Both entries get the same rejection, the valid one included, and one error in Errors
            // carries the developer ID reason.
            Assert.Equal(new[] { "Unable to configure Payroll to accept time.", "Unable to configure Payroll to accept time." }, time.RejectedPostings.Select(r => r.ErrorInfo.RawErrorMessage));
            Assert.Contains("The developer ID 'YOUR_DEVELOPER_ID' is not registered", time.Errors.Single().RawErrorMessage);
            Assert.False(units.Succeeded);
            Assert.Equal("Unable to configure Job Cost to accept transactions.", units.RejectedPostings.Single().ErrorInfo.RawErrorMessage);
            Assert.Contains("The developer ID 'YOUR_DEVELOPER_ID' is not registered", units.Errors.Single().RawErrorMessage);
            // Neither batch file gains a row when the check fails.
            Assert.Empty(DataFileManagerClass.Rows(Path.Combine(dir, "NEW.PRT"), 1));
            Assert.Empty(DataFileManagerClass.Rows(Path.Combine(dir, "NEW.JCT"), 1));
        }

        [Fact]
        public void TimeEntriesGoToThePayrollBatchAndUnknownEmployeesJobsOrPayIdsAreRejected()
        {
            string dir = Company();
            PayrollService payroll = BehindLicenceCheck(new PayrollService("", "", dir), dir, "Solvinor.PRBusinessLayer.PRTransactionManager");
            TimeEntry good = Time("1001", "200", "02-100", 8);
            good.Notes = new[] { new Note { NoteDate = new DateTime(2024, 5, 1, 16, 0, 0), User = "JSMITH", Content = "Formwork" } };
            TimeEntry unknownPayId = Time("1002", "", "", 2);
            unknownPayId.PayTypeUniqueIdentifier = "XX";

            // The call returns true even though three of the four entries are rejected.
            Assert.True(payroll.SendTransactionsToPayroll(new[] { good, Time("9999", "", "", 4), Time("1002", "777", "", 2), unknownPayId }));

            Assert.Equal(new[] { good }, payroll.AcceptedTimeEntries);
            // The rejections come back in input order: the unknown employee, the unknown job 777,
            // then the unknown pay ID XX.
            Assert.Equal(new[] { "Employee '9999' does not exist.", "Job '777' does not exist.", "Pay ID 'XX' does not exist." },
                payroll.RejectedTimeEntries.Select(r => r.ErrorInfo.RawErrorMessage));
            // Only the accepted entry is written, carrying batch 7, its employee, job, cost code,
            // 8 hours and pay ID. Its note text is found in the row's unnamed field.
            var row = DataFileManagerClass.Rows(Path.Combine(dir, "NEW.PRT"), 1).Single();
            Assert.Equal(new object[] { Batch, "1001", "200", "02-100", 8.0, "REG" }, new[] { row["BATCH"], row["EMPID"], row["JOB"], row["PHASE"], row["UNITS"], row["PAYID"] });
            Assert.Contains("Formwork", (string)row[""]);
            Assert.Contains(payroll.Traces, t => t.Contains("added to batch 7"));
        }

        [Fact]
        public void ProductionUnitsGoToTheJobCostBatchWhichPostsIntoTheCurrentTransactions()
        {
            string dir = Company();
            JobCostService jobCost = BehindLicenceCheck(new JobCostService("", "", dir), dir, "Solvinor.JobCost.JCTransactionManager");
            // Job cost also needs m_fs, which BehindLicenceCheck does not set, so a formatting
            // service is injected here.
            typeof(JobCostService).GetField("m_fs", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(jobCost, new Sage.Business.CRE.FormattingService());
            var date = new DateTime(2024, 5, 1);
            var units = new ProductionUnit2 { JobUniqueIdentifier = "200", CostCodeUniqueIdentifier = "02-100", ReportDate = date, ReportUnit = 120 };
            var percent = new ProductionUnit2 { JobUniqueIdentifier = "200", CostCodeUniqueIdentifier = "02-100", ReportDate = date, ReportUnit = 40, IsPercentageComplete = true };
            var unknown = new ProductionUnit2 { JobUniqueIdentifier = "200", CostCodeUniqueIdentifier = "99-999", ReportDate = date, ReportUnit = 1 };

            // Cost code 99-999 does not exist for job 200, so that entry is rejected and the other
            // two are written in order.
            Assert.True(jobCost.SendTransactionsToJobCost(new[] { units, percent, unknown }));

            Assert.Equal(new[] { units, percent }, jobCost.AcceptedProductionUnits);
            Assert.Equal("Cost code '99-999' does not exist for job '200'.", jobCost.RejectedProductionUnits.Single().ErrorInfo.RawErrorMessage);
            var rows = DataFileManagerClass.Rows(Path.Combine(dir, "NEW.JCT"), 1);
            // Units in place carry units and an accounting date; percent complete carries the percentage as the amount.
            Assert.Equal(new object[] { 17, 120.0, 0.0, date }, new[] { Convert.ToInt32(rows[0]["TTYPE"]), rows[0]["UNITS"], rows[0]["AMOUNT"], rows[0]["ADATE"] });
            Assert.Equal(new object[] { 16, 0.0, 40.0, DateTime.MinValue }, new[] { Convert.ToInt32(rows[1]["TTYPE"]), rows[1]["UNITS"], rows[1]["AMOUNT"], rows[1]["ADATE"] });

            // The batch poster's own post call, behind its library-key check.
            JCBatchPoster poster = new JCBatchPoster { CurrentJCTFileName = "CURRENT", NewJCTFileName = "NEW" };
            // Invokes the private _PostOneBatch directly with a desktop poster for the folder and
            // batch 7. Afterwards NEW.JCT must be empty and CURRENT.JCT must hold two rows.
            typeof(JCBatchPoster).GetMethod("_PostOneBatch", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(poster, new object[] { new Interop.JCCOMBusinessLayer.JCPostFromDesktopClass(dir), Batch });
            Assert.True(poster.PostSucceeded);
            Assert.Empty(DataFileManagerClass.Rows(Path.Combine(dir, "NEW.JCT"), 1));
            Assert.Equal(2, DataFileManagerClass.Rows(Path.Combine(dir, "CURRENT.JCT"), 1).Count);
        }

        [Fact]
        public void HoursComeFromHoursElseStartAndEndElseUnits()
        {
            var start = new DateTime(2024, 5, 1, 7, 0, 0);
            // Hours win when non-zero, so 8 is returned despite the two-hour span and three units.
            // With Hours 0, the 8.5-hour span is used. A zero-length span falls back to Units (3),
            // and an empty entry gives 0.
            Assert.Equal(8.0, new TimeEntry { Hours = 8, WorkStart = start, WorkEnd = start.AddHours(2), Units = 3 }.GetHoursWorked());
            Assert.Equal(8.5, new TimeEntry { Hours = 0, WorkStart = start, WorkEnd = start.AddHours(8.5), Units = 3 }.GetHoursWorked());
            Assert.Equal(3.0, new TimeEntry { WorkStart = start, WorkEnd = start, Units = 3 }.GetHoursWorked());
            Assert.Equal(0.0, new TimeEntry().GetHoursWorked());
        }

        [Fact]
        public void NotesAreJoinedWithTheirDateAndUser()
        {
            // The middle note is null and is skipped. The second note has no user, so its header
            // line has no comma or name.
            var notes = new[] { new Note { NoteDate = new DateTime(2024, 5, 1, 16, 5, 0), User = "JSMITH", Content = "First" }, null,
                new Note { NoteDate = new DateTime(2024, 5, 2, 9, 0, 0), Content = "Second" } };
            string nl = Environment.NewLine;
            // Each note becomes a date-and-time line, then ", user" when a user is set, then a
            // blank line, the content and a newline. A further newline separates one note from the
            // next.
            Assert.Equal("May 01, 2024 4:05 PM, JSMITH" + nl + nl + "First" + nl + nl + nl + "May 02, 2024 9:00 AM" + nl + nl + "Second" + nl,
                new TimeEntry { Notes = notes }.NotesString());
        }
    }
}
