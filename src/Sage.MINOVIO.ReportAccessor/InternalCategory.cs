/*
 * Holds a category's list of InternalReport entries, a _subMenu string and a report count;
 * AddReport appends through the Reports list, which is created on first read, and raises the
 * count.
 */
using System.Collections.Generic;

namespace Sage.MINOVIO.ReportAccessor
{
	#region Internal Category
	internal class InternalCategory
	{
		#region Public Internal Members
		public List<InternalReport> Reports
		{
			get
			{
				if (_reportNames == null)
				{
					_reportNames = new List<InternalReport>();
				}
				return _reportNames;
			}
		}
		#endregion

		#region Public Methods
		public void AddReport(InternalReport newReport)
		{
			Reports.Add(newReport);
			// The count matches Reports.Count only while every addition goes through AddReport.
			_numReportNames++;
		}
		#endregion

		#region Private Members
		private List<InternalReport> _reportNames;
		#endregion

		#region Public Members
		public string _subMenu = string.Empty;
		public ushort _numReportNames = 0;
		#endregion

	}
	#endregion
}
