// Stand-in for the company publisher (Sage.ApplicationServices.UI): makes the data folder given the session's
// company connection.
using Sage.Data.CRE;

namespace Sage.ApplicationServices.UI
{
    public class PublishCompanyInformation
    {
        public void PublishCompany(string companyName, string dataFolderPath, string user, string password)
        {
            CRESessionFactory.GetCRESession().CompanyDataFolderConnection = new AccountingConnectionInfo(dataFolderPath, user, password);
        }
    }
}
