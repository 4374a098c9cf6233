// Stand-in for the core COM services (Sage.GoldInterop): whether system security is on, read from the system
// security data, operator sign-in against it, and the installed applications from TS.APL.
using System.Data;
using System.Security;
using Sage.Business.Security;
using Sage.Data.CRE.Transactional;

namespace Sage.GoldInterop
{
    public static class tsxCore
    {
        public static bool IsSecurityEnabled()
        {
            return (bool?)SystemSecurityData.Load().Attribute("Enabled") == true;
        }

        /// <summary>0 when the operator signs in on the data folder, -1 otherwise.</summary>
        public static int Initialize(string dataFolder, string user, string pwd)
        {
            SecureString password = new SecureString();
            foreach (char c in pwd ?? "")
                password.AppendChar(c);
            UserServices services = new UserServices { UserIdentifier = user, ClearTextPassword = password };
            return System.IO.Directory.Exists(dataFolder) && services.ValidateCredentials(UserServices.AuthenticationIdentifier.RuntimeAuthentication) ? 0 : -1;
        }
    }

    public class tsxInstalledApps
    {
        public class tsInstalledAppInfo
        {
            public string Abbreviation;
            public string DisplayName;
            public bool EIS_Enabled;
        }

        public tsInstalledAppInfo[] GetApplicationInfo()
        {
            AplFile apl = new AplFile();
            apl.Load();
            DataRowCollection rows = apl.Table.Rows;
            tsInstalledAppInfo[] apps = new tsInstalledAppInfo[rows.Count];
            for (int i = 0; i < rows.Count; i++)
                apps[i] = new tsInstalledAppInfo { Abbreviation = (string)rows[i][AplFile.APPL_ABBR], DisplayName = (string)rows[i][AplFile.APPL_NAME], EIS_Enabled = (bool)rows[i][AplFile.EIS] };
            return apps;
        }
    }
}
