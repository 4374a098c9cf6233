/*
 * Builds a procedure library in two stages. It first writes a parameter file beside the output,
 * then reads that same file back so that every compiler setting comes from it and not from the
 * arguments directly. The xSQL source is parsed against a data bridge, code is generated and
 * compiled only while every procedure stays valid, and each compiled procedure's calling
 * convention is printed.
 */
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Xml;
using Sage.Configuration;
using Sage.Data.CRE;

namespace Examples
{
    /// <summary>The procedure-library build tool (part 001): writes the parameter file of XmlParameterFileBuilder
    /// beside the output, then compiles the xSQL source with xSQLController from that file's settings, checking
    /// every table and field against the data folder. The key file is the compiler's own default
    /// (SAGE_SANDBOX\Build Files\PlatformKeyfile.snk) where it exists, else a new key pair beside the output.</summary>
    static class Xsqlc
    {
        public static int Run(string[] args)
        {
            string output = args[3];
            string keyFile = Path.Combine(Environment.GetEnvironmentVariable("SAGE_SANDBOX") ?? "", @"Build Files\PlatformKeyfile.snk");
            // A set but empty SAGE_SANDBOX still passes this check, since Path.Combine then yields
            // a path relative to the current directory.
            if (Environment.GetEnvironmentVariable("SAGE_SANDBOX") == null || !File.Exists(keyFile))
            {
                // Example: an output of bin/Procs.dll uses bin/Procs.snk. The file is created only
                // when missing, so later runs sign with the same key pair. ExportCspBlob(true)
                // includes the private key.
                keyFile = Path.ChangeExtension(PathRegistrar.ResolveUrl(output), ".snk");
                if (!File.Exists(keyFile))
                    using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(1024))
                        File.WriteAllBytes(keyFile, rsa.ExportCspBlob(true));
            }
            XmlParameterFileBuilder builder = new XmlParameterFileBuilder();
            builder.PathToStoredProcedureSqlFile = args[0];
            builder.StoredProcedureNamespace = args[1];
            builder.StoredProcedureClassname = args[2];
            builder.PathToStoredProcedureDll = output;
            builder.PathToDatabase = args.Length > 4 ? args[4] : "";
            builder.ConnectionType = args.Length > 5 ? args[5] : "Accounting Data";
            builder.KeyFileLocation = keyFile;
            builder.FileVersion = "1.0.0.0";
            builder.AssemblyVersion = "1.0.0.0";
            // The parameter file shares the output's name with an .xml extension, so bin/Procs.dll
            // gives bin/Procs.xml, beside the key file.
            string parameterFile = Path.ChangeExtension(PathRegistrar.ResolveUrl(output), ".xml");
            File.WriteAllText(parameterFile, builder.GetXml());
            Console.WriteLine("parameters: " + parameterFile);

            XmlDocument xml = new XmlDocument();
            xml.Load(parameterFile);
            // Each setting is the inner text of the root's child element with that name, exactly
            // as GetXml wrote it.
            Func<string, string> setting = name => xml.DocumentElement[name].InnerText;
            xSQLController controller = new xSQLController();
            IDataBridge bridge = xSQLController.GetDataBridge(setting("PathToDatabase"), setting("ConnectionType"));
            // The bridge must be initialized before Parse, which checks tables and fields through
            // it.
            controller.Initialize(bridge);
            ArrayList procedures = controller.Parse(File.ReadAllText(setting("PathToStoredProcedureSqlFile")));
            // Code is generated only when parsing left every procedure valid.
            if (Report(procedures))
                controller.GenerateCode(procedures, setting("StoredProcedureNamespace"), setting("StoredProcedureClassname"), setting("PathToStoredProcedureDll"));
            // The validity check runs again after generation; any invalid procedure ends the run
            // with exit code 1, before Compile and before the bridge is closed.
            if (!Report(procedures))
                return 1;
            controller.Compile(procedures, setting("StoredProcedureNamespace"), setting("StoredProcedureClassname"), setting("PathToStoredProcedureDll"),
                setting("FileVersion"), setting("AssemblyVersion"), setting("KeyFileLocation"));
            bridge.CloseConnection();
            foreach (StoredProcedure procedure in procedures)
                Console.WriteLine(procedure.Name + ": " + procedure.CallingConvention);
            Console.WriteLine("compiled: " + PathRegistrar.ResolveUrl(output));
            return 0;
        }

        // prints the errors of each invalid procedure; true when all are valid
        static bool Report(ArrayList procedures)
        {
            // valid is combined with &= rather than returned early, so the errors of every invalid
            // procedure are printed, not just the first.
            bool valid = true;
            foreach (StoredProcedure procedure in procedures)
            {
                if (!procedure.Valid)
                    Console.Error.WriteLine(procedure.Name + ": " + procedure.Errors);
                valid &= procedure.Valid;
            }
            return valid;
        }
    }
}
