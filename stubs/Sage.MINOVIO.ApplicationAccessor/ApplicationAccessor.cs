// Stand-in for the application accessor (Sage.MINOVIO.ApplicationAccessor): an application is installed when
// the installed-applications list TS.APL holds its abbreviation.
using System;
using System.Linq;
using Sage.GoldInterop;

namespace Sage.MINOVIO.ApplicationAccessor
{
    public static class ApplicationAccessor
    {
        public static bool IsApplicationInstalled(string appAbbr)
        {
            return new tsxInstalledApps().GetApplicationInfo().Any(a => string.Equals(a.Abbreviation, appAbbr, StringComparison.OrdinalIgnoreCase));
        }
    }
}
