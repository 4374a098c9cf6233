// Stand-in for the Sage.Configuration folder accessors: each folder is its tspath:// area resolved by PathRegistrar;
// the application data folder (menu and inquiry files under it) is the TS_APPDATA setting (environment) when set.
namespace Sage.Configuration
{
    public class Paths
    {
        public static string ResolveUrl(string url) { return PathRegistrar.ResolveUrl(url); }

        public static string SharedFolder { get { return PathRegistrar.ResolveUrl("tsPath://Shared"); } }

        public class AccountingPaths
        {
            public static string MiscellaneousFolder { get { return PathRegistrar.ResolveUrl("tsPath://Accounting.Miscellaneous"); } }
            public static string DefaultDataFolder { get { return PathRegistrar.ResolveUrl("tsPath://Accounting.DefaultData"); } }
            public static string SystemFolder { get { return PathRegistrar.ResolveUrl("tsPath://Accounting.System"); } }
            public static string ReportsFolder { get { return PathRegistrar.ResolveUrl("tsPath://Accounting.Reports"); } }
            public static string ApplicationDataFolder { get { return System.Environment.GetEnvironmentVariable("TS_APPDATA") ?? PathRegistrar.ResolveUrl("tsPath://Accounting.ApplicationData"); } }
        }

        public class Accounting : AccountingPaths { }

        public class EstimatingPaths
        {
            public static string DictionariesFolder { get { return PathRegistrar.ResolveUrl("tsPath://Estimating.Dictionaries"); } }
            public static string DictionariesFolderItem(string item) { return PathRegistrar.ResolveUrl("tsPath://Estimating.Dictionaries/" + item); }
        }
    }
}
