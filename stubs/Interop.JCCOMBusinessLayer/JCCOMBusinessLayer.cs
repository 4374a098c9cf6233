// Stand-in for the job-cost COM business layer's batch posting: posts the transactions of a batch from the new
// job-cost transaction file (NEW.JCT) into the current one (CURRENT.JCT, made from JCT.DCT when absent). The suite
// manager hands it out only to a caller whose library key it accepts (none).
using System.IO;
using System.Runtime.InteropServices;
using Interop.tsDataFileManager;
using Sage.Data.CRE.Transactional;

namespace Interop.JCCOMBusinessLayer
{
  public interface IJCPostFromDesktop
  {
    void Post(string application, string batch, short batchType, string currentJctFileName, string newJctFileName);
    bool PostSucceeded { get; }
  }

  [Guid("6E1B3B40-2C57-4C2E-9B1D-0A8E2F6C7D03")]
  public class JCPostFromDesktopClass : IJCPostFromDesktop
  {
    string _folder;

    public JCPostFromDesktopClass(string dataFolder)
    {
      _folder = dataFolder;
    }

    public bool PostSucceeded { get; private set; }

    public void Post(string application, string batch, short batchType, string currentJctFileName, string newJctFileName)
    {
      string from = Path.Combine(_folder, newJctFileName + ".JCT"), to = Path.Combine(_folder, currentJctFileName + ".JCT");
      if (!File.Exists(to))
      {
        XioDataFile file = new XioDataFile(null);
        file.Create(to, "JCT.DCT", 0, 1, 0, CursorMode.ReadWrite);
        file.Close();
      }
      int posted = 0;
      foreach (var row in DataFileManagerClass.Rows(from, 1))
      {
        if ((string)row["BATCH"] != batch)
          continue;
        DataFileManagerClass.Insert(to, 1, row, (string)row[""]);
        DataFileManagerClass.Delete(from, 1, "BATCH", batch, "SEQ", row["SEQ"]);
        posted++;
      }
      PostSucceeded = posted > 0;
    }
  }
}
