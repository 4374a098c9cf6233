using System;
using System.IO;
using System.Linq;
using System.Security;
using Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;
using Sage.MINOVIO.CloudIntegration;
using Xunit;

namespace Tests
{
    /// <summary>The cloud plug-in's master-data lists through EntityRetrieval as the host calls it, on a company folder
    /// made here (tests/CloudCompany.cs) that the administrator of the security data made here may open.</summary>
    public class CloudRetrievalTests
    {
        static readonly string Dir = Path.Combine(Path.GetTempPath(), "cloud2-" + Guid.NewGuid().ToString("N"));
        static readonly string Company = CloudCompany.Create(Path.Combine(Dir, "Company"));

        static CloudRetrievalTests()
        {
            File.WriteAllText(Path.Combine(Dir, "Security.xml"),
                "<Security Enabled='true'><Role Id='ADMIN' Name='Application Administrator'/><Role Id='FIELD' Name='Field staff'/>" +
                "<User Name='ADMIN' Password='admin' Roles='ADMIN'/><User Name='JSMITH' Password='field' Roles='FIELD'/>" +
                "<Company Name='Cloud Company'><DataFolder Path='Company'/></Company></Security>");
        }

        public CloudRetrievalTests()
        {
            Environment.SetEnvironmentVariable("SECURITY_DATA", Path.Combine(Dir, "Security.xml"));
        }

        static SecureString Admin()
        {
            SecureString s = new SecureString();
            foreach (char c in "admin")
                s.AppendChar(c);
            return s;
        }

        static T[] Entities<T>(EntityContainer<T> response)
        {
            Assert.True(response.Succeeded, string.Join("\n", response.Errors.Select(e => e.RawErrorMessage)));
            Assert.False(response.NoChangesDetected);
            return response.Entities;
        }

        [Fact]
        public void JobsComeWithAddressesAndStatusTexts()
        {
            GetJobsResponse response = new EntityRetrieval().GetJobs("ADMIN", Admin(), Company, "");
            Assert.True(response.Succeeded);
            Assert.Equal(new[] { "100 Tower In progress Denver 80202 555-0103", "200 Bridge Unstarted Boulder 80301 ", "300 Airport Closed   " },
                response.Jobs.Select(j => string.Join(" ", j.UniqueIdentifier, j.Description, j.Status, j.City, j.Zip, j.Mobile)));
        }

        [Fact]
        public void SubJobsAreTheExtrasOfTheJobs()
        {
            Assert.Equal(new[] { "100/1 Phase one In progress", "100/2 Phase two Unstarted", "200/A Approach Closed" },
                Entities(new EntityRetrieval().GetSubJobs("ADMIN", Admin(), Company, "")).Select(s => s.JobUniqueIdentifier + "/" + s.UniqueIdentifier + " " + s.Description + " " + s.Status));
        }

        [Fact]
        public void CostCodeTypesComeFromEstimatesAndTheCostTypeOrWithCategoriesInUseFromTheCategories()
        {
            Func<string, string[]> types = folder => Entities(new EntityRetrieval().GetCostCodes("ADMIN", Admin(), folder, "")).Select(c =>
                c.UniqueIdentifier + (c.IsGroupCostCode ? " group" : "") + (c.Labor ? " L" : "") + (c.Material ? " M" : "") + (c.Subcontract ? " S" : "") + (c.Equipment ? " E" : "")
                + (c.Overhead ? " O" : "") + (c.Other ? " X" : "")).ToArray();
            Assert.Equal(new[] { "01-100 L", "01-200 M", "02-100 group S" }, types(Company));

            string withCategories = CloudCompany.Create(Path.Combine(Dir, "Categories"));
            CloudCompany.SetHeader(withCategories, "JCM_MASTER_COST_CONTROLS", "CCATUSG", 1);
            Assert.Equal(new[] { "01-100 L E", "01-200", "02-100 group M S" }, types(withCategories));
        }

        [Fact]
        public void CategoriesNameTheirCostTypes()
        {
            Assert.Equal(new[] { "01-100/E Equipment In progress", "01-100/L Labor In progress", "02-100/M Material Unstarted" },
                Entities(new EntityRetrieval().GetCategories("ADMIN", Admin(), Company, "")).Select(c => c.CostCodeUniqueIdentifier + "/" + c.UniqueIdentifier + " " + c.CostType + " " + c.Status));
        }

        [Fact]
        public void EmployeesHaveTheirNamesSplitDepartmentAndPayGroupNamesAndAreActiveUnlessTerminated()
        {
            Assert.Equal(new[] { "1001 John Smith Jr Carpentry Union True", "1002 Jane Doe  Labor Office False", "1003 Bob Brown  30 Union True" },
                Entities(new EntityRetrieval().GetEmployees("ADMIN", Admin(), Company, "")).Select(e =>
                    string.Join(" ", e.UniqueIdentifier, e.FirstName, e.LastName, e.Suffix, e.Department, e.PayGroup, e.Active)));
        }

        [Fact]
        public void PayTypesCertificationsEquipmentAndEquipmentCostCodesAreListed()
        {
            EntityRetrieval host = new EntityRetrieval();
            Assert.Equal(new[] { "OT Overtime O", "REG Regular R", "VAC Accrual A" },
                Entities(host.GetPayTypes("ADMIN", Admin(), Company, "")).Select(p => p.UniqueIdentifier + " " + p.Type + " " + p.Category));
            Assert.Equal(new[] { "CARP Carpenter", "LAB Laborer" }, Entities(host.GetCertifications("ADMIN", Admin(), Company, "")).Select(c => c.UniqueIdentifier + " " + c.Description));
            Assert.Equal(new[] { "EX1 Excavator", "TR2 Dump truck" }, Entities(host.GetEquipments("ADMIN", Admin(), Company, "")).Select(e => e.UniqueIdentifier + " " + e.Description));
            Assert.Equal(new[] { "100 Fuel", "200 Repairs" }, Entities(host.GetEquipmentCostCodes("ADMIN", Admin(), Company, "")).Select(e => e.UniqueIdentifier + " " + e.Description));
        }

        [Fact]
        public void CostCodeProductionUnitsAreListed()
        {
            Assert.Equal(new[] { "100/1/01-100 Cubic yards", "100/1/01-200 Tons", "200//02-100 " },
                Entities(new EntityRetrieval().GetCostCodeProductionUnits("ADMIN", Admin(), Company, "")).Select(p =>
                    p.JobUniqueIdentifier + "/" + p.SubJobUniqueIdentifier + "/" + p.CostCodeUniqueIdentifier + " " + p.ProductionUnitDescription));
        }

        [Fact]
        public void VendorsAreListedOnlyWhenAccountsPayableIsInstalled()
        {
            GetVendorsResponse response = new EntityRetrieval().GetVendors("ADMIN", Admin(), Company, "");
            Assert.Equal(new[] { "V100 C100 Acme Supply Supplier Active", "V200  Steel Subs Subcontractor Inactive" },
                response.Vendors.Select(v => string.Join(" ", v.UniqueIdentifier, v.CompanyContactIdentifier, v.Description, v.VendorType, v.Status)));

            string root = Path.Combine(Dir, "root");
            string apl = Path.Combine(root, "Accounting", "Miscellaneous", "TS.APL");
            Directory.CreateDirectory(Path.GetDirectoryName(apl));
            File.WriteAllLines(apl, File.ReadAllLines(Sage.Configuration.PathRegistrar.ResolveUrl("tsPath://Accounting.Miscellaneous/TS.APL")).Where(l => !l.StartsWith("AP ")));
            string before = Environment.GetEnvironmentVariable("TSPATH_ROOT");
            Environment.SetEnvironmentVariable("TSPATH_ROOT", root);
            try
            {
                response = new EntityRetrieval().GetVendors("ADMIN", Admin(), Company, "");
            }
            finally
            {
                Environment.SetEnvironmentVariable("TSPATH_ROOT", before);
            }
            Assert.True(response.Succeeded);
            Assert.Empty(response.Vendors);
        }

        [Fact]
        public void ContactsAreThePersonsAndTheCompaniesWithTradesEnterpriseTypesAndStreetAddress()
        {
            GetContactsResponse response = new EntityRetrieval().GetContacts("ADMIN", Admin(), Company, "");
            Assert.Equal(new[] { "P1 C100 Ann Lee Active 12", "P2 C200 Tom Ray Inactive " },
                response.PersonContacts.Select(p => string.Join(" ", p.UniqueIdentifier, p.CompanyUniqueIdentifier, p.Name, p.Status, p.Extension)));
            Assert.Equal(new[] { "C100 Active Concrete,Lumber MBE,SBE 5 Mill St Denver USA", "C200 Inactive Concrete VBE   " },
                response.CompanyContacts.Select(c => string.Join(" ", c.UniqueIdentifier, c.Status, string.Join(",", c.Trades), string.Join(",", c.BusinessEnterpriseTypes), c.Address1, c.City, c.Country)));
            Assert.True(new EntityRetrieval().GetContacts("ADMIN", Admin(), Company, response.HashedToken).NoChangesDetected);
        }

        [Fact]
        public void TheReturnedHashMeansNoChangesUntilTheDataChanges()
        {
            string folder = CloudCompany.Create(Path.Combine(Dir, "Hash"));
            EntityRetrieval host = new EntityRetrieval();
            string hash = host.GetSubJobs("ADMIN", Admin(), folder, "").HashedToken;
            EntityContainer<SubJob> same = host.GetSubJobs("ADMIN", Admin(), folder, hash);
            Assert.True(same.Succeeded && same.NoChangesDetected);
            Assert.Empty(same.Entities);

            using (Sage.Data.CRE.tsDbConnection con = CompanyFolder.Open(folder))
                CompanyFolder.Insert(con, "JCM_MASTER_EXTRA", "XJOB", "300", "EXTRA", "B", "XDESC", "Runway", "XSTATUS", 1);
            EntityContainer<SubJob> changed = host.GetSubJobs("ADMIN", Admin(), folder, hash);
            Assert.NotEqual(hash, changed.HashedToken);
            Assert.Equal(4, Entities(changed).Length);
        }

        [Fact]
        public void PayPeriodsAreRefusedAndAMissingFolderOrAUserWithoutAccessGetsAnErrorResponse()
        {
            Assert.Throws<NotSupportedException>(() => new EntityRetrieval().GetPayPeriods("ADMIN", Admin(), Company, ""));

            EntityContainer<Equipment> missing = new EntityRetrieval().GetEquipments("ADMIN", Admin(), Path.Combine(Dir, "Missing"), "");
            Assert.False(missing.Succeeded);
            Assert.Contains("Missing", missing.Errors.Single().UserFacingErrorMessage);

            SecureString field = new SecureString();
            foreach (char c in "field")
                field.AppendChar(c);
            EntityContainer<Equipment> refused = new EntityRetrieval().GetEquipments("JSMITH", field, Company, "");
            Assert.False(refused.Succeeded);
            Assert.Null(refused.Entities);
        }
    }
}
