/*
 * Checks how the accounting server product reads its versions from a product manifest named by the
 * PRODUCT_MANIFEST environment variable. Each test writes a manifest and builds the product after
 * setting the variable, then asserts the versions it reports.
 */
using System;
using System.IO;
using Sage.Sim.Shared.ManagedServerProducts;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The tests share the process-wide PRODUCT_MANIFEST variable; one xUnit collection keeps them
    /// from running in parallel.
    /// </summary>
    [Collection("PRODUCT_MANIFEST")]
    public class ManagedServerProductTests
    {
        /// <summary>
        /// Writes the manifest to a unique temp file and sets the variable before constructing the
        /// product, so the product reads this manifest.
        /// </summary>
        static IManagedServerProduct WithManifest(string suites)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            File.WriteAllText(path, "<ProductManifest>" + suites + "</ProductManifest>");
            Environment.SetEnvironmentVariable("PRODUCT_MANIFEST", path);
            return new Sage.SIM.MINOVIO.MINOVIOAccountingManagedServer();
        }

        [Fact]
        public void LauncherReadsVersionsOfTheSuiteOfThisBaseVersion()
        {
            IManagedServerProduct product = WithManifest(
                "<Suite Name='Solvinor Office' Version='0.9'><SIMManagedProducts><SIMManagedProduct Name='Accounting' Version='0.9.1.1'/></SIMManagedProducts></Suite>" +
                "<Suite Name='Solvinor Office' Version='1.0'><SIMManagedProducts><SIMManagedProduct Name='Payroll' Version='9.9'/><SIMManagedProduct Name='Accounting' Version='1.0.7.42'/></SIMManagedProducts></Suite>");
            Assert.Equal("MINOVIOAccounting", product.ProductId);
            Assert.Equal("1.0.7.42", product.SupportedClientVersion);
            Assert.Equal("1.0.7.42", product.InstalledVersion);
            Assert.Equal("1.0", product.BaseVersion);
        }

        [Fact]
        public void ManifestWithoutTheProductGivesEmptyVersions()
        {
            IManagedServerProduct product = WithManifest(
                "<Suite Name='Solvinor Office' Version='1.0'><SIMManagedProducts><SIMManagedProduct Name='Payroll' Version='1.0.1'/></SIMManagedProducts></Suite>");
            // With no Accounting entry in the manifest, both versions come back as empty strings
            // rather than throwing.
            Assert.Equal("", product.SupportedClientVersion);
            Assert.Equal("", product.BaseVersion);
        }
    }
}
