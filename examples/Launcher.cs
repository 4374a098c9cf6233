/*
 * Creates the accounting product plug-in directly through its IManagedServerProduct interface,
 * prints each identity and version property on its own line and returns 0.
 */
using System;
using Sage.Sim.Shared.ManagedServerProducts;

namespace Examples
{
    /// <summary>The launcher host (part 006): asks the product plug-in for its identity and versions.</summary>
    static class Launcher
    {
        public static int Run(string[] args)
        {
            // The variable is set before the product object is constructed and read, so it is
            // already in the process environment by then; with no argument any existing value
            // stays.
            if (args.Length > 0)
                Environment.SetEnvironmentVariable("PRODUCT_MANIFEST", args[0]);
            IManagedServerProduct product = new Sage.SIM.MINOVIO.MINOVIOAccountingManagedServer();
            Console.WriteLine("ProductId: " + product.ProductId);
            Console.WriteLine("FriendlyName: " + product.FriendlyName);
            Console.WriteLine("SupportedClientVersion: " + product.SupportedClientVersion);
            Console.WriteLine("BaseVersion: " + product.BaseVersion);
            Console.WriteLine("InstalledVersion: " + product.InstalledVersion);
            Console.WriteLine("CustomerId: " + product.CustomerId);
            Console.WriteLine("RegistrationNumber: " + product.RegistrationNumber);
            return 0;
        }
    }
}
