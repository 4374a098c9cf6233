// Stand-in for the session services (Sage.Data.CRE): one session per process, kept in the working set under
// Sage.AOF.Constants.Session until a caller removes it; its core connection is the system data, its company
// connection the data folder last published (PublishCompanyInformation). The company list is read from the
// system security data.
using System.Collections.Generic;
using System.Linq;
using Sage.AOF;
using Sage.Business.Security;
using Sage.Data.AOF;
using Sage.Configuration;

namespace Sage.Data.CRE
{
    public class CRESession
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public IConnectionInfo CoreConnection { get; set; }
        public IConnectionInfo CompanyDataFolderConnection { get; set; }
    }

    public static class CRESessionFactory
    {
        public static CRESession GetCRESession()
        {
            WorkingSet ws = new WorkingSet();
            lock (typeof(CRESessionFactory))
            {
                if (!ws.Contains(Constants.Session, WorkingSetScope.AnyThread))
                    ws.AddValue(Constants.Session, new CRESession(), WorkingSetScope.AnyThread);
                return (CRESession)ws.GetValue(Constants.Session, WorkingSetScope.AnyThread);
            }
        }
    }

    public static class ConnectionProvider
    {
        /// <summary>Points the session's core connection at the system data (the "Core" provider).</summary>
        public static void EstablishCoreConnection(CRESession session)
        {
            session.CoreConnection = new CREPervasiveConnectionInfo("Core", PathRegistrar.ResolveUrl("tsPath://Accounting.ApplicationData/Accounting/Global"), session.UserName, session.Password);
        }
    }

    public class DataFolderHintPath
    {
        public string DataFolderPath { get; set; }
    }

    public class Company
    {
        public string CompanyName { get; set; }
        public List<DataFolderHintPath> DataFolders { get; set; }
    }

    public class CompanyList
    {
        public List<Company> Companies { get; private set; }

        public static CompanyList GetList()
        {
            return new CompanyList
            {
                Companies = SystemSecurityData.Load().Elements("Company").Select(c => new Company
                {
                    CompanyName = (string)c.Attribute("Name"),
                    DataFolders = c.Elements("DataFolder").Select(f => new DataFolderHintPath { DataFolderPath = (string)f.Attribute("Path") }).ToList()
                }).ToList()
            };
        }
    }
}
