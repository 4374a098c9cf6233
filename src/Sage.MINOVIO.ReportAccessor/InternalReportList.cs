/*
 * Collects applications in order and keeps two running totals, the number of applications and the
 * sum of their report-name counts, both updated only through AddApplication.
 */
using System.Collections.Generic;

namespace Sage.MINOVIO.ReportAccessor
{
    internal class InternalReportList
    {
        #region Fields
        private List<InternalApplication> _reportApps;

        private ushort _numApps;
        private ushort _numReportNames;

        #endregion

        #region Properties
        public List<InternalApplication> ReportApps
        {
            get
            {
                if (_reportApps == null)
                {
                    _reportApps = new List<InternalApplication>();
                }

                return _reportApps;
            }
        }

        #endregion

        #region Methods

        public void AddApplication(InternalApplication newApp)
        {
            ReportApps.Add(newApp);

            _numApps++;
            // Uses each application's count as it stands when added; for example, apps with 3 and
            // 4 names give a total of 7.
            _numReportNames += newApp._numReportNames;
        }

        #endregion
    }
}
