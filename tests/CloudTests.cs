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
    /// host makes them, on system security data and company folders made here.</summary>
    [Collection("PRODUCT_MANIFEST")]
    public class CloudTests
    {
        static readonly string Dir = Path.Combine(Path.GetTempPath(), "cloud-" + Guid.NewGuid().ToString("N"));

        static CloudTests()
        {
            Directory.CreateDirectory(Path.Combine(Dir, "Company1"));
            File.WriteAllText(Path.Combine(Dir, "Security.xml"),
                "<Security Enabled='true'><Role Id='ADMIN' Name='Application Administrator'/><Role Id='FIELD' Name='Field staff'/>" +
                "<User Name='ADMIN' Password='admin' Roles='ADMIN'/><User Name='JSMITH' Password='field' Roles='FIELD'/>" +
                "<User Name='GONE' Password='x' Disabled='true'/><User Name='LOCKED' Password='x' Locked='true'/>" +
                "<User Name='OLD' Password='x' PasswordExpires='2001-01-01'/>" +
                "<Company Name='Company One'><DataFolder Path='Company1'/></Company></Security>");
            Environment.SetEnvironmentVariable("SECURITY_DATA", Path.Combine(Dir, "Security.xml"));
        }

        static SecureString Secure(string text)
        {
            SecureString s = new SecureString();
            foreach (char c in text)
                s.AppendChar(c);
            return s;
        }

        [Fact]
        public void AdministratorCredentialsAreAlwaysRequired()
        {
            Assert.True(new VerifyCredentials().ApplicationAdministratorCredentialsRequired().IsRequired);
        }

        [Fact]
        public void OnlyAMemberOfTheAdministratorRoleIsAnApplicationAdministrator()
        {
            VerifyCredentials host = new VerifyCredentials();
            Assert.True(host.ValidApplicationAdministrator("ADMIN", Secure("admin")).IsValid);
            ValidApplicationAdministratorResponse plain = host.ValidApplicationAdministrator("JSMITH", Secure("field"));
            Assert.True(plain.Succeeded);
            Assert.False(plain.IsValid);
            ValidApplicationAdministratorResponse wrong = host.ValidApplicationAdministrator("ADMIN", Secure("nope"));
            Assert.False(wrong.Succeeded);
            Assert.Equal("The user name or password is incorrect.", wrong.Errors.Single().UserFacingErrorMessage);
            Assert.Equal(TimeSpan.FromMinutes(5), wrong.RetryAfter);
        }

        [Theory]
        [InlineData("JSMITH", "field", null)]
        [InlineData("JSMITH", "bad", "The user name or password is incorrect.")]
        [InlineData("NOBODY", "x", "The user name or password is incorrect.")]
        [InlineData("GONE", "x", "Login failed because user account 'GONE' is disabled.")]
        [InlineData("LOCKED", "x", "Login failed because user account 'LOCKED' is locked.")]
        [InlineData("OLD", "x", "Login failed because the password of user account 'OLD' has expired.")]
        [InlineData("", "", "The user name or password is incorrect.")]
        public void CredentialsAreCheckedAgainstTheSystemSecurityData(string user, string password, string error)
        {
            ValidCredentialsResponse response = new VerifyCredentials().ValidCredentials(user, Secure(password));
            Assert.Equal(error == null, response.IsValid);
            Assert.Equal(error, response.Errors.Select(e => e.UserFacingErrorMessage).SingleOrDefault());
        }

        [Fact]
        public void AnAdministratorOpensAnExistingDataFolderButNotAMissingOne()
        {
            VerifyCredentials host = new VerifyCredentials();
            Assert.True(host.ValidateConnection("ADMIN", Secure("admin"), Path.Combine(Dir, "Company1")).IsValidConnection);
            string missing = Path.Combine(Dir, "Missing");
            ValidateConnectionResponse response = host.ValidateConnection("ADMIN", Secure("admin"), missing);
            Assert.False(response.IsValidConnection);
            Assert.Equal("The data folder '" + missing + "' does not exist.", response.Errors.Single().UserFacingErrorMessage);
        }

        [Fact]
        public void VersionsComeFromTheInterfacesAssemblyAndTheManifest()
        {
            string manifest = Path.Combine(Dir, "ProductManifest.xml");
            File.WriteAllText(manifest, "<ProductManifest><Suite Name='Other' Version='1'><SIMManagedProducts><SIMManagedProduct Name='Accounting' Version='7'/></SIMManagedProducts></Suite>" +
                "<Suite Name='Solvinor Office' Version='2.0'><SIMManagedProducts><SIMManagedProduct Name='Accounting' Version='2.0.3.4'/></SIMManagedProducts></Suite></ProductManifest>");
            Environment.SetEnvironmentVariable("PRODUCT_MANIFEST", manifest);
            VersionInfo host = new VersionInfo();
            Assert.Equal("2.0.3.4", host.GetProductVersion().ProductVersion);
            Assert.False(string.IsNullOrEmpty(host.GetInterfaceVersion().InterfaceVersion));

            File.WriteAllText(manifest, "<ProductManifest><Suite Name='Solvinor Office' Version='2.0'/></ProductManifest>");
            GetProductVersionResponse none = host.GetProductVersion();
            Assert.False(none.Succeeded);
            Assert.Equal("Version information not found.", none.Errors.Single().UserFacingErrorMessage);
        }

        [Fact]
        public void EachCallIsTracedAndTheDataOnlyWithTheVerboseFile()
        {
            StringWriter log = new StringWriter();
            TextWriterTraceListener listener = new TextWriterTraceListener(log);
            string verbose = Path.Combine(Path.GetDirectoryName(typeof(EntityRetrieval).Assembly.Location), "SCA-Verbose.txt");
            Trace.Listeners.Add(listener);
            try
            {
                new EntityRetrieval().GetJobs("ADMIN", Secure("admin"), Path.Combine(Dir, "Missing"), "");
                File.WriteAllText(verbose, "");
                new EntityRetrieval().GetJobs("ADMIN", Secure("admin"), Path.Combine(Dir, "Missing"), "");
            }
            finally
            {
                File.Delete(verbose);
                Trace.Listeners.Remove(listener);
            }
            string[] calls = log.ToString().Split(new[] { "[SCA] Sage300CRE Plugin - GetJobs" }, StringSplitOptions.None);
            Assert.Equal(3, calls.Length);
            Assert.Contains("[SCA] --user: ADMIN", calls[1]);
            Assert.Contains("[SCA] --GetJobs completed in ", calls[1]);
            Assert.Contains("was NOT found.", calls[1]);
            Assert.DoesNotContain("Data returned to SCA:", calls[1]);
            Assert.Contains("[SCA] Data returned to SCA:", calls[2]);
            Assert.Contains("does not exist.", calls[2]);
        }
    }
}
