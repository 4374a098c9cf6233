// Build step (run by Enterprise.csproj under Mono's csharp shell, with Enterprise.dll referenced and TSPATH_ROOT
// set): compiles each procedure library source src/**/<library>.xsql with the repo's own xSQLController into
// tsPath://Shared/<library>.dll. The source's first line is "-- <namespace>.<class> [<provider> <data folder>]"; without a
// provider, the data files its procedures read are made, empty, from the shipped dictionaries (EXT_FILE_… from EXT.DCT,
// with TS.CTL) in a scratch folder, so that the code generator reads their fields from an "Accounting Data" connection;
// with one (e.g. "Core tsPath://Accounting.ApplicationData/Accounting/Global"), that connection is opened instead.
using System.IO;
using System.Security.Cryptography;
using Sage.Data.CRE;
using Sage.Data.CRE.Transactional;

string key = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".snk");
using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(1024))
    File.WriteAllBytes(key, rsa.ExportCspBlob(true));
Directory.CreateDirectory(Sage.Configuration.PathRegistrar.ResolveUrl("tsPath://Shared"));
try
{
    foreach (string source in Directory.GetFiles("src", "*.xsql", SearchOption.AllDirectories).OrderBy(s => s))
    {
        string text = File.ReadAllText(source);
        string[] header = text.Substring(2, text.IndexOf('\n') - 2).Trim().Split(' ');
        string type = header[0];
        string nameSpace = type.Substring(0, type.LastIndexOf('.')), className = type.Substring(type.LastIndexOf('.') + 1);
        xSQLController controller = new xSQLController();
        ArrayList procedures = controller.Parse(text);
        string scratch = Path.Combine(Path.GetTempPath(), "xsql-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(scratch);
        new XioDataFile(null).Create(Path.Combine(scratch, "TS.CTL"), "CTL.DCT", 0, 0, 0, CursorMode.ReadWrite);
        foreach (StoredProcedure sp in procedures)
        {
            if (!sp.Valid)
                throw new Exception(source + ": " + sp.Errors);
            foreach (string table in header.Length > 2 ? new ArrayList() : sp.TableNames)
            {
                string[] parts = table.Split('_');
                string file = Path.Combine(scratch, parts[1] + "." + parts[0]);
                if (!File.Exists(file))
                {
                    XioDataFile data = new XioDataFile(null);
                    data.Create(file, parts[0] + ".DCT", 0, 0, 0, CursorMode.ReadWrite);
                    data.Close();
                }
            }
        }
        IDataBridge bridge = xSQLController.GetDataBridge(header.Length > 2 ? Sage.Configuration.PathRegistrar.ResolveUrl(header[2]) : scratch, header.Length > 2 ? header[1] : "Accounting Data");
        controller.Initialize(bridge);
        string target = "tsPath://Shared/" + Path.GetFileNameWithoutExtension(source) + ".dll";
        controller.GenerateCode(procedures, nameSpace, className, target);
        foreach (StoredProcedure sp in procedures)
            if (!sp.Valid)
                throw new Exception(source + ": " + sp.Errors);
        controller.Compile(procedures, nameSpace, className, target, "1.0.0.0", "1.0.0.0", key);
        bridge.CloseConnection();
        Directory.Delete(scratch, true);
        Console.WriteLine(source + " -> " + Sage.Configuration.PathRegistrar.ResolveUrl(target));
    }
}
catch (Exception e)
{
    Console.Error.WriteLine(e);
    Environment.Exit(1);
}
File.Delete(key);
