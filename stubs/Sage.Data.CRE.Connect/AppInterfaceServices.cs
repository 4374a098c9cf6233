// Stand-in for the application-interface services (Sage.Data.CRE.Connect): an application interfaces to another
// when the company data folder of the session holds the other application's master file (MASTER.GLM, MASTER.JCM).
using System.IO;

namespace Sage.Data.CRE.Connect
{
    public interface IAppInterface
    {
    }

    public class AppInterfaceServices
    {
        class AppInterface : IAppInterface
        {
        }

        public bool GetActiveInterfaceInfo(string fromApp, string toApp, out IAppInterface activeInterface)
        {
            string folder = ((CREPervasiveConnectionInfo)CRESessionFactory.GetCRESession().CompanyDataFolderConnection).Database;
            activeInterface = null;
            if (!File.Exists(Path.Combine(folder, "MASTER." + toApp + "M")))
                return false;
            activeInterface = new AppInterface();
            return true;
        }
    }
}
