// Stand-in for the product-manifest reader (Sage.Services): reads ProductManifest.xml from the file that
// the PRODUCT_MANIFEST environment variable names (default: data/ProductManifest.xml).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Sage.Services
{
    public class SIMManagedProduct
    {
        public string Name { get; set; }
        public string Version { get; set; }
    }

    public class Suite
    {
        public string Name { get; set; }
        public string Version { get; set; }
        public List<SIMManagedProduct> SIMManagedProducts { get; set; }
    }

    public class ProductManifest
    {
        public List<Suite> Suites { get; private set; }

        public ProductManifest(bool load)
        {
            string path = Environment.GetEnvironmentVariable("PRODUCT_MANIFEST") ?? "data/ProductManifest.xml";
            Suites = XDocument.Load(path).Root.Elements("Suite").Select(s => new Suite
            {
                Name = (string)s.Attribute("Name"),
                Version = (string)s.Attribute("Version"),
                SIMManagedProducts = s.Element("SIMManagedProducts") == null ? null
                    : s.Element("SIMManagedProducts").Elements("SIMManagedProduct").Select(p => new SIMManagedProduct
                    { Name = (string)p.Attribute("Name"), Version = (string)p.Attribute("Version") }).ToList()
            }).ToList();
        }
    }

    public class ProductManifestLite
    {
        /// <summary>Version of the product at productPath ("SIMManagedProducts.Name") in the suite of that base version.</summary>
        public string GetSIMManagedProductVersion(string suiteName, string baseVersion, string productPath)
        {
            string name = productPath.Substring(productPath.IndexOf('.') + 1);
            foreach (Suite suite in new ProductManifest(true).Suites)
                if (suite.Name == suiteName && (suite.Version == baseVersion || suite.Version.StartsWith(baseVersion + ".")) && suite.SIMManagedProducts != null)
                    foreach (SIMManagedProduct product in suite.SIMManagedProducts)
                        if (product.Name == name)
                            return product.Version;
            throw new InvalidOperationException(productPath + " of suite " + suiteName + " " + baseVersion + " is not in the manifest.");
        }
    }
}
