namespace Sage.MINOVIO.CloudIntegration.Common
{
    /// <summary>
    /// This is used for point access to constants.  These are all business rule compliant constants
    /// that can not be changed without changing the entire framework.  So this will aid in not having
    /// misspellings that are not find-able by compilers.
    /// 
    /// JCM (Job Cost) Master Data Folder
    /// </summary>
    internal static class JCM
    {
        public static string ApplAbbr
        {
            get { return "JC"; }
        }

        public static string Application
        {
            get { return StringResource.JobCost; }
        }

        public static string FileType
        {
            get { return StringResource.Master; }
        }
    }
}
