/*
 * Holds one application's abbreviation, name and report categories, and keeps a running count of
 * report names that AddCategory raises as each category is added.
 */
using System;
using System.Collections.Generic;

namespace Sage.MINOVIO.ReportAccessor
{
    internal class InternalApplication
    {
        #region Fields

        public string _applAbbr = String.Empty;
        public string _applName = String.Empty;

        private List<InternalCategory> _reportCategories;

        // For counting purposes.
        public ushort _numReportNames;

        #endregion

        #region Properties
        public List<InternalCategory> Categories
        {
            get
            {
                // The list is created on first read, so Categories never returns null, even before
                // any category is added.
                if (_reportCategories == null)
                {
                    _reportCategories = new List<InternalCategory>();
                }

                return _reportCategories;
            }
        }

        #endregion

        #region Methods

        public void AddCategory(InternalCategory newCat)
        {
            Categories.Add(newCat);

            // The category's count is read only at add time, so names added to that category later
            // are not counted here.
            _numReportNames += newCat._numReportNames;
        }

        #endregion
    }
}
