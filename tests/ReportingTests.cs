/*
 * Writes menu (.mnu) and inquiry (.inq) files with MenuFiles under a fresh application data
 * folder, then reads them back through the design providers, cleans user menus, and synchronizes
 * them into the security tables. xUnit makes one instance per test and the constructor sets
 * TS_APPDATA to that instance's folder, so each test starts with no menu files. Lines flattens
 * each design to "submenu|title|type|path", so each expected entry is one string. Table reads a
 * security table through an entity service on the loaded session, to see what the synchronizer
 * wrote.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Sage.Business.AOF;
using Sage.Business.Reporting;
using Xunit;
using static Tests.MenuFiles;

namespace Tests
{
    /// <summary>Part 003 on menu and inquiry files written under a fresh application data folder (TS_APPDATA); the installed
    /// applications are those of the shipped applications table (AR, GL, JC, PR, AP, EQ), security starts from the shipped tables.</summary>
    public class ReportingTests
    {
        readonly string appData = Path.Combine(Path.GetTempPath(), "appdata-" + Guid.NewGuid().ToString("N"));

        public ReportingTests()
        {
            Environment.SetEnvironmentVariable("TS_APPDATA", appData);
        }

        /// <summary>
        /// The providers look for report menus under Accounting\Report and for inquiries under
        /// Accounting\Inquiry in the data folder.
        /// </summary>
        string Report(string file) { return Path.Combine(appData, "Accounting", "Report", file); }

        string Inquiry(string file) { return Path.Combine(appData, "Accounting", "Inquiry", file); }

        static List<string> Lines(IDesignInfoCollection designs)
        {
            // Keeps the collection's order, so comparisons also check the order of the designs.
            List<string> lines = new List<string>();
            foreach (IDesignInfo d in designs)
                lines.Add(d.SubMenu + "|" + d.Title + "|" + d.ReportType + "|" + d.ReportPath);
            return lines;
        }

        static DataTable Table(string name)
        {
            // The cast to EntityService is what makes GetTable reachable.
            return ((EntityService)EntityServiceFactory.Create(SessionFactoryLoader.GetSession())).GetTable(name);
        }

        [Fact]
        public void ReportMenuFileGivesHeaderAndEachDesign()
        {
            // The true flag writes the menu layout that has a design path; the inquiry files below
            // pass false and read back empty paths.
            string file = Write(Report("JCuser.mnu"), true, D("Job Cost Summary", "Job Reports", 2, @"C:\Reports\JC Summary.rpt"), D("Job Status", "", 0, @"C:\Reports\JC Status.rpt"));
            IDesignInfoCollection designs = new MnuDesignProvider().DesignsFromFileAndPath(file);
            // The header version reads back as "2.00", and the file is not read-only.
            Assert.Equal("2.00", designs.Version);
            Assert.False(designs.ReadOnly);
            Assert.Equal(new[] { @"Job Reports|Job Cost Summary|2|C:\Reports\JC Summary.rpt", @"|Job Status|0|C:\Reports\JC Status.rpt" }, Lines(designs));
            IDesignInfo found;
            // Find matches on submenu and title together: Job Status sits under the empty submenu,
            // so looking for it under Job Reports fails.
            Assert.True(designs.Find("", "Job Status", out found));
            Assert.False(designs.Find("Job Reports", "Job Status", out found));
        }

        [Fact]
        public void InquiryFileGivesEachDesignWithoutPath()
        {
            string file = Write(Inquiry("JCuser.inq"), false, D("Job Inquiry", "", 0), D("Cost Code Inquiry", "Costs", 0));
            Assert.Equal(new[] { "|Job Inquiry|0|", "Costs|Cost Code Inquiry|0|" }, Lines(new InqDesignProvider().DesignsFromFileAndPath(file)));
        }

        [Fact]
        public void FieldsFillTheirWidthOrEndAtTheFirstNul()
        {
            // The 31-character title and the 256-character path fill their fields with no NUL. The
            // submenu "Forms\0junk" ends at the NUL, so only Forms is read.
            string title = new string('T', 31), path = @"C:\" + new string('p', 253);
            string file = Write(Report("GLuser.mnu"), true, D(title, "Forms\0junk", 1, path));
            Assert.Equal(new[] { "Forms|" + title + "|1|" + path }, Lines(new MnuDesignProvider().DesignsFromFileAndPath(file)));
        }

        [Fact]
        public void CleaningUserMenusTakesOutTheStandardFormsOfThatMenu()
        {
            // A design given without a type reads back as type 2 and with no path.
            string ap = Write(Report("APUSER.MNU"), true, D("1099s", "Forms"), D("My Aging", "Custom"), D("Lien Waivers", "Forms"));
            // Data after the records must survive cleaning, which only rewrites the records.
            File.AppendAllText(ap, "DESIGNDATA");
            // Cleaning the AP user menu drops 1099s and Lien Waivers under Forms, keeps the custom
            // entry, and leaves no APUSERSave.MNU behind. A PM file that does not exist returns
            // false.
            Assert.True(new tsMnuFile().OpenCleanClose(ap, "APUSER.MNU"));
            Assert.EndsWith("DESIGNDATA", File.ReadAllText(ap));
            Assert.Equal(new[] { "Custom|My Aging|2|" }, Lines(new MnuDesignProvider().DesignsFromFileAndPath(ap)));
            Assert.False(File.Exists(Report("APUSERSave.MNU")));
            Assert.False(new tsMnuFile().OpenCleanClose(Report("PMUSER.MNU"), "PMUSER.MNU"));

            // PR forms count only under Government Reporting; an AP form name is no PR form.
            string pr = Write(Report("PRUSER.MNU"), true, D("Form 941", "Government Reporting"), D("Form 941", "Forms"), D("1099s", "Forms"));
            // For PR only Form 941 under Government Reporting is removed; the same name under
            // Forms, and the AP form 1099s, stay.
            new tsMnuFile().OpenCleanClose(pr, "PRUSER.MNU");
            Assert.Equal(new[] { "Forms|Form 941|2|", "Forms|1099s|2|" }, Lines(new MnuDesignProvider().DesignsFromFileAndPath(pr)));
        }

        [Fact]
        public void UserFileIsSeededOnceFromTheDefaultFile()
        {
            MnuDesignProvider provider = new MnuDesignProvider();
            // Without a default JC.mnu there is nothing to read, so the result is null.
            Assert.Null(provider.DesignsFromAppAbbreviation("JC"));
            Write(Report("JC.mnu"), true, D("Job Status", ""));
            Assert.False(provider.UserFileExists("JC"));
            // The first read copies the default file into JCuser.mnu and returns the copy.
            IDesignInfoCollection designs = provider.DesignsFromAppAbbreviation("JC");
            Assert.True(provider.UserFileExists("JC"));
            Assert.Equal(appData + @"\Accounting\Report\JCuser.mnu", designs.FileNameAndPath);

            // Later changes to the default file do not reach a user file that already exists, so
            // Job Status is still read.
            Write(Report("JC.mnu"), true, D("Other", ""));
            Assert.Equal("Job Status", provider.DesignsFromAppAbbreviation("JC")[0].Title);
        }

        [Fact]
        public void InstalledDesignsAreThoseOfTheApplicationsTableWithAFile()
        {
            Write(Report("JC.mnu"), true, D("Job Status", ""), D("Cost Variance", ""));
            Write(Report("GL.mnu"), true, D("Trial Balance", ""));
            Write(Report("XX.mnu"), true, D("Not installed", ""));
            Write(Inquiry("JC.inq"), false, D("Job Inquiry", ""));
            MnuDesignProvider reports = new MnuDesignProvider();
            // XX.mnu is ignored because XX is not in the applications table, and JC.inq does not
            // count for the menu provider. Each entry gives its number of designs.
            Assert.Equal(new[] { "GL General Ledger 1", "JC Job Cost 2" }, reports.InstalledDesigns().Select(a => a.AppAbbrev + " " + a.DisplayName + " " + a.DesignInfoCollection.Count));
            // After AddNoEISApp, GL is left out of the installed designs.
            reports.AddNoEISApp("GL");
            Assert.Equal(new[] { "JC" }, reports.InstalledDesigns().Select(a => a.AppAbbrev));
            Assert.Equal(new[] { "JC" }, new InqDesignProvider().InstalledDesigns().Select(a => a.AppAbbrev));
        }

        [Fact]
        public void SynchronizingWritesActivitiesCategoriesAndLinksInSubMenuOrder()
        {
            Write(Report("JC.mnu"), true, D("Job Cost Summary", "Job Reports"), D("Job Status", ""), D("Cost Variance", "Job Reports"));
            Write(Inquiry("AR.inq"), false, D("Customer Inquiry", ""));
            Write(Inquiry("EQ.inq"), false, D("Unit Inquiry", ""));
            // Reports are synchronized for JC only, inquiries for every installed application.
            SecuritySynchronizer.SynchronizeReports("JC");
            SecuritySynchronizer.SynchronizeInquiries();

            DataTable activities = Table("Activities");
            // Report ids count up from 6010 and inquiry ids from 5010 within each application. The
            // two Job Reports entries are numbered together before Job Status, even though Job
            // Status sits between them in the file.
            Assert.Equal(new[] { "JC - Job Cost Summary.Report JC6010", "JC - Cost Variance.Report JC6011", "JC - Job Status.Report JC6012", "AR - Customer Inquiry.Inq AR5010", "EQ - Unit Inquiry.Inq EQ5010" },
                activities.Rows.Cast<DataRow>().Select(r => r["ActivityName"] + " " + r["AlternateActivityId"]));
            DataTable categories = Table("ActivityCategories");
            // Categories are nested sets: each new report category takes the next Left/Right pair,
            // such as 13 14, then 15 16.
            Assert.Equal(new[] { "JC - Job Cost Summary.Report 13 14", "JC - Cost Variance.Report 15 16", "JC - Job Status.Report 17 18" },
                categories.Select("ParentActivityCategoryId = 'cat-jc-r'", "LeftNumber").Select(r => r["ActivityCategoryName"] + " " + r["LeftNumber"] + " " + r["RightNumber"]));
            // The columns after the eighth hold the root's range, which grows to 1 36 so that it
            // encloses all the inserted categories.
            Assert.Equal("1 36", string.Join(" ", categories.Select("ActivityCategoryName = 'Reports and Inquiries'")[0].ItemArray.Skip(8)));
            DataRow unit = categories.Select("ActivityCategoryName = 'EQ - Unit Inquiry.Inq'")[0];
            // The EQ inquiry category hangs under the EQ inquiries parent with the pair 33 34.
            Assert.Equal("cat-eq-i 33 34", unit["ParentActivityCategoryId"] + " " + unit["LeftNumber"] + " " + unit["RightNumber"]);
            // There is one category link per activity, and the admin role gets all five activities
            // and five categories.
            Assert.Equal(5, Table("CategoryActivities").Rows.Count);
            Assert.Equal(5, Table("RoleActivities").Select("RoleId = 'role-admin'").Length);
            Assert.Equal(5, Table("RoleCategories").Select("RoleId = 'role-admin'").Length);
        }

        [Fact]
        public void SynchronizingAgainRenumbersAndDeletesWhatIsGone()
        {
            Write(Report("JCuser.mnu"), true, D("Job Cost Summary", "Job Reports"), D("Job Status", ""), D("Cost Variance", "Job Reports"));
            SecuritySynchronizer.SynchronizeReports();
            // The id is kept to show that Job Status keeps its activity when it is renumbered.
            string statusId = Table("Activities").Select("ActivityName = 'JC - Job Status.Report'")[0]["ActivityId"].ToString();

            Write(Report("JCuser.mnu"), true, D("Job Status", ""), D("Cost Variance", "Job Reports"));
            SecuritySynchronizer.SynchronizeReports();
            // With Job Cost Summary gone, the remaining reports are renumbered from 6010, and Job
            // Status keeps its ActivityId.
            Assert.Equal(new[] { "JC - Job Status.Report JC6010 " + statusId, "JC - Cost Variance.Report JC6011" },
                Table("Activities").Select("", "AlternateActivityId").Select(r => r["ActivityName"] + " " + r["AlternateActivityId"] + (r["ActivityName"].ToString().Contains("Status") ? " " + r["ActivityId"] : "")));
            Assert.Equal(new[] { "JC - Job Status.Report", "JC - Cost Variance.Report" },
                Table("ActivityCategories").Select("ParentActivityCategoryId = 'cat-jc-r'", "LeftNumber").Select(r => r["ActivityCategoryName"]));
            // The removed report's links are deleted too, leaving two in each link table.
            Assert.Equal(2, Table("CategoryActivities").Rows.Count);
            Assert.Equal(2, Table("RoleActivities").Rows.Count);
            Assert.Equal(2, Table("RoleCategories").Rows.Count);
        }
    }
}
