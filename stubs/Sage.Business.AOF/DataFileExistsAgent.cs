// Stand-in for the framework's data-folder file check behind the DataFolderConfigurationService commands: is the
// file @filename.@extension of the connection's data folder there and sound (Corrupt false) or there and damaged
// (Corrupt true). Sets "FileExists" to 1 or 0.
using Sage.AOF;
using Sage.Data.CRE;

namespace Sage.Business.AOF
{
    public class DataFileExistsAgent : Agent
    {
        public bool Corrupt { get; set; }

        protected override void OnActivate()
        {
            CREPervasiveConnectionInfo info = (CREPervasiveConnectionInfo)workingSet.GetValue(EntityService.ConnectionKey);
            FileOpenerUtility opener = new FileOpenerUtility(info.Database, "", "");
            short fileNum = opener.OpenDataFile((string)workingSet.GetValue("@filename"), (string)workingSet.GetValue("@extension"));
            tsErrorCodes status = (tsErrorCodes)opener.XioStatus();
            if (fileNum != 0)
                opener.CloseDataFile(fileNum);
            bool found = Corrupt ? status == tsErrorCodes.tsCORRUPT_DATA : status == tsErrorCodes.tsIO_VALID || status == tsErrorCodes.tsIN_USE;
            workingSet.SetValue("FileExists", found ? 1 : 0);
        }
    }
}
