/*
 * Checks how VerifyCredentials, VersionInfo and EntityRetrieval's tracing behave when called as
 * the host calls them. Calls run against security data with users in several states: ADMIN the
 * administrator, JSMITH in roles FIELD and SITE, GONE disabled, LOCKED locked, and OLD with an
 * expired password. Company folders Company1 and Company2 are created under Dir by Folder while
 * the statics initialize, and they are tied to roles through record 4. The constructor points
 * TS_APPDATA at this data before each test. The Collection attribute makes xUnit run this class
 * serially with any other class in the same named collection, which matters because the version
 * test changes PRODUCT_MANIFEST for the whole process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security;
using Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;
using Sage.MINOVIO.CloudIntegration;
using Xunit;

namespace Tests
{
    /// <summary>The cloud plug-in's credential, folder, version and tracing calls, through the façade classes as the
    /// host makes them, on system security data (the Core tables) and company folders made here.</summary>
    [Collection("PRODUCT_MANIFEST")]
    public class CloudTests
    {
        /// <summary>
        /// A temporary directory unique to this run, declared above AppData so it is initialized
        /// before AppData's initializer calls Folder.
        /// </summary>
        static readonly string Dir = Path.Combine(Path.GetTempPath(), "cloud-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Record 1 fields are name, password, disabled, locked and password expiry: GONE is
        /// disabled, LOCKED is not disabled but is locked, and OLD's expiry has already passed. In
        /// record 4, FIELD and SITE both name Company1, while Company2 is named only by OFFICE, a
        /// role that no user holds and that record 2 does not list.
        /// </summary>
        static readonly string AppData = CloudSecurity.Create(Path.Combine(Dir, "AppData"), true,
            "1|ADMIN|admin", "1|JSMITH|field", "1|GONE|x|True", "1|LOCKED|x|False|True", "1|OLD|x|False|False|2001-01-01",
            "2|ADMIN|Application Administrator", "2|FIELD|Field staff", "2|SITE|Site staff", "3|ADMIN|ADMIN", "3|JSMITH|FIELD", "3|JSMITH|SITE",
            "4|FIELD|Company1|" + Folder("Company1"), "4|SITE|Company1|" + Folder("Company1"), "4|OFFICE|Company2|" + Folder("Company2"), "5|Company One|" + Folder("Company1"), "5|Company Two|" + Folder("Company2"));

        public CloudTests()
        {
            // Environment variables are process-wide, so the variable is set again per instance to
            // this class's security folder.
            Environment.SetEnvironmentVariable("TS_APPDATA", AppData);
        }

        /// <summary>A company folder made here, as the security data names it (with a trailing separator).</summary>
        static string Folder(string name)
        {
            // CreateDirectory returns the existing directory when it already exists, so calling
            // Folder again, as a later test does, gives the same absolute path without error.
            return Directory.CreateDirectory(Path.Combine(Dir, name)).FullName + Path.DirectorySeparatorChar;
        }

        static SecureString Secure(string text)
        {
            // Builds a new SecureString from the given text, one character at a time.
            SecureString s = new SecureString();
            foreach (char c in text)
                s.AppendChar(c);
            return s;
        }

        [Fact]
        public void AdministratorCredentialsAreAlwaysRequired()
        {
            // The host is expected to always ask for administrator credentials.
            Assert.True(new VerifyCredentials().ApplicationAdministratorCredentialsRequired().IsRequired);
        }

        [Fact]
        public void OnlyAMemberOfTheAdministratorRoleIsAnApplicationAdministrator()
        {
            VerifyCredentials host = new VerifyCredentials();
            // ADMIN holds the ADMIN role, so the check reports a valid administrator.
            Assert.True(host.ValidApplicationAdministrator("ADMIN", Secure("admin")).IsValid);
            ValidApplicationAdministratorResponse plain = host.ValidApplicationAdministrator("JSMITH", Secure("field"));
            Assert.True(plain.Succeeded);
            // A correct password for a user without the administrator role succeeds but answers
            // no. That differs from the wrong password below, which fails.
            Assert.False(plain.IsValid);
            ValidApplicationAdministratorResponse wrong = host.ValidApplicationAdministrator("ADMIN", Secure("nope"));
            Assert.False(wrong.Succeeded);
            Assert.Equal("The user name or password is incorrect.", wrong.Errors.Single().UserFacingErrorMessage);
            // A failed administrator check also tells the host to wait five minutes before
            // retrying.
            Assert.Equal(TimeSpan.FromMinutes(5), wrong.RetryAfter);
        }

        /// <summary>
        /// A null error means the credentials are expected to be valid with no errors. Otherwise
        /// they are expected to be invalid with exactly that one message.
        /// </summary>
        [Theory]
        [InlineData("JSMITH", "field", null)]
        [InlineData("JSMITH", "bad", "The user name or password is incorrect.")]
        [InlineData("GONE", "x", "Login failed because user account 'GONE' is disabled.")]
        [InlineData("LOCKED", "x", "Login failed because user account 'LOCKED' is locked.")]
        [InlineData("OLD", "x", "Login failed because the password of user account 'OLD' has expired.")]
        [InlineData("", "", "The user name or password is incorrect.")]
        public void CredentialsAreCheckedAgainstTheSystemSecurityData(string user, string password, string error)
        {
            ValidCredentialsResponse response = new VerifyCredentials().ValidCredentials(user, Secure(password));
            Assert.Equal(error == null, response.IsValid);
            // SingleOrDefault also checks that there is at most one error.
            Assert.Equal(error, response.Errors.Select(e => e.UserFacingErrorMessage).SingleOrDefault());
        }

        [Fact]
        public void AnAdministratorOpensAnExistingDataFolderButNotAMissingOne()
        {
            VerifyCredentials host = new VerifyCredentials();
            // Company1 exists because Folder created it while the static fields were initialized.
            Assert.True(host.ValidateConnection("ADMIN", Secure("admin"), Path.Combine(Dir, "Company1")).IsValidConnection);
            string missing = Path.Combine(Dir, "Missing");
            ValidateConnectionResponse response = host.ValidateConnection("ADMIN", Secure("admin"), missing);
            Assert.False(response.IsValidConnection);
            // The message repeats the path exactly as it was passed, with no trailing separator.
            Assert.Equal("The data folder '" + missing + "' does not exist.", response.Errors.Single().UserFacingErrorMessage);
        }

        [Fact]
        public void AUserIsListedTheFoldersOfTheirRolesAndAnAdministratorTheFoldersOfAllRoles()
        {
            VerifyCredentials host = new VerifyCredentials();
            // Connection information is expected in upper case, with the trailing separator that
            // Folder adds.
            string one = "Company One " + Folder("Company1").ToUpper(), two = "Company Two " + Folder("Company2").ToUpper();
            // ADMIN has no record 4 line of its own, yet both companies are listed for it.
            Assert.Equal(new[] { one, two }, host.ValidConnectionsForCredentials("ADMIN", Secure("admin")).Connections.Select(c => c.Name + " " + c.ConnectionInformation));
            // JSMITH's two roles both name Company1, and the folder is listed once.
            Assert.Equal(new[] { one }, host.ValidConnectionsForCredentials("JSMITH", Secure("field")).Connections.Select(c => c.Name + " " + c.ConnectionInformation));
        }

        [Fact]
        public void AUserOpensOnlyAFolderOfTheirRoles()
        {
            VerifyCredentials host = new VerifyCredentials();
            Assert.True(host.ValidateConnection("JSMITH", Secure("field"), Path.Combine(Dir, "Company1")).IsValidConnection);
            string other = Path.Combine(Dir, "Company2");
            // Only OFFICE, a role JSMITH lacks, is tied to Company2, so the connection is refused.
            ValidateConnectionResponse response = host.ValidateConnection("JSMITH", Secure("field"), other);
            Assert.False(response.IsValidConnection);
            Assert.Contains("User 'JSMITH' may not have access to the following Enterprise Management company:", response.Errors.Single().UserFacingErrorMessage);
            // The message ends with the path as it was passed.
            Assert.EndsWith(other, response.Errors.Single().UserFacingErrorMessage);
        }

        [Fact]
        public void VersionsComeFromTheInterfacesAssemblyAndTheManifest()
        {
            string manifest = Path.Combine(Dir, "ProductManifest.xml");
            File.WriteAllText(manifest, "<ProductManifest><Suite Name='Other' Version='1'><SIMManagedProducts><SIMManagedProduct Name='Accounting' Version='7'/></SIMManagedProducts></Suite>" +
                "<Suite Name='Solvinor Office' Version='2.0'><SIMManagedProducts><SIMManagedProduct Name='Accounting' Version='2.0.3.4'/></SIMManagedProducts></Suite>" +
                "<Suite Name='Solvinor Office Extras' Version='1.0'><SIMManagedProducts><SIMManagedProduct Name='Accounting' Version='1.0.0.1'/></SIMManagedProducts></Suite></ProductManifest>");
            // A process-wide setting, which is why this class sits in a named collection.
            Environment.SetEnvironmentVariable("PRODUCT_MANIFEST", manifest);
            VersionInfo host = new VersionInfo();
            Assert.Equal("2.0.3.4", host.GetProductVersion().ProductVersion);
            // Only a non-empty interface version is checked; its value is not fixed here.
            Assert.False(string.IsNullOrEmpty(host.GetInterfaceVersion().InterfaceVersion));

            // The suite keeps its name but has no product entries.
            File.WriteAllText(manifest, "<ProductManifest><Suite Name='Solvinor Office' Version='2.0'/></ProductManifest>");
            // The same VersionInfo object is asked again after the file is rewritten, so the test
            // expects the manifest to be read on every call.
            GetProductVersionResponse none = host.GetProductVersion();
            Assert.False(none.Succeeded);
            Assert.Equal("Version information not found.", none.Errors.Single().UserFacingErrorMessage);
        }

        [Fact]
        public void EachCallIsTracedAndTheDataOnlyWithTheVerboseFile()
        {
            StringWriter log = new StringWriter();
            // Captures everything sent to Trace in memory while the listener is registered.
            TextWriterTraceListener listener = new TextWriterTraceListener(log);
            // The verbose switch is a file named SCA-Verbose.txt beside the plug-in's assembly;
            // only its existence is used, and the file is left empty.
            string verbose = Path.Combine(Path.GetDirectoryName(typeof(EntityRetrieval).Assembly.Location), "SCA-Verbose.txt");
            Trace.Listeners.Add(listener);
            try
            {
                // The first call runs without the verbose file, against a folder that does not
                // exist.
                new EntityRetrieval().GetJobs("ADMIN", Secure("admin"), Path.Combine(Dir, "Missing"), "");
                File.WriteAllText(verbose, "");
                new EntityRetrieval().GetJobs("ADMIN", Secure("admin"), Path.Combine(Dir, "Missing"), "");
            }
            finally
            {
                // Deletes the file and removes the listener even if a call throws, so later tests
                // are neither verbose nor captured here.
                File.Delete(verbose);
                Trace.Listeners.Remove(listener);
            }
            // Each call writes this header once. Two calls split the log into three pieces:
            // whatever came before the first call, then one piece per call.
            string[] calls = log.ToString().Split(new[] { "[SCA] Sage300CRE Plugin - GetJobs" }, StringSplitOptions.None);
            Assert.Equal(3, calls.Length);
            Assert.Contains("[SCA] --user: ADMIN", calls[1]);
            Assert.Contains("[SCA] --GetJobs completed in ", calls[1]);
            Assert.Contains("was NOT found.", calls[1]);
            // Without the verbose file, the data returned to the host is not written to the trace.
            Assert.DoesNotContain("Data returned to SCA:", calls[1]);
            Assert.Contains("[SCA] Data returned to SCA:", calls[2]);
            // With the verbose file present, the returned error container is written out, and it
            // includes its "does not exist." message.
            Assert.Contains("does not exist.", calls[2]);
        }
    }
}
