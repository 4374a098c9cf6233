// Stand-in for the company publisher (Sage.ApplicationServices.UI): makes the data folder given the session's
// company connection and the current accounting connection (which the formatting service reads).
using Sage.Data.CRE;

namespace Sage.ApplicationServices.UI
{
    public class PublishCompanyInformation
    {
        public void PublishCompany(string companyName, string dataFolderPath, string user, string password)
        {
            CRESessionFactory.GetCRESession().CompanyDataFolderConnection = new AccountingConnectionInfo(dataFolderPath, user, password);
            CurrentConnectionInfo.SetAccountingInfo(CRESessionFactory.GetCRESession().CompanyDataFolderConnection);
        }
    }
}
