using Sage.Diagnostics;
using System.ComponentModel;

namespace Sage.Business.CRE
{
    /// <summary>
    /// Provides a mechanism for a presenter of a cancelEditing DataTable to turn validation on/off
    /// </summary>
    public sealed class DataTableValidationController
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public DataTableValidationController() {}

        private bool _enableColumnChangingValidation = true;
        /// <summary>
        /// Enables/disables DataColumnChangeEvent validation.
        /// </summary>
        [Description("Enable/Disable column validation events")]        
        public bool EnableColumnChangingValidation
        {
            get { return _enableColumnChangingValidation; }
            set { _enableColumnChangingValidation = value; }
        }

        private bool _enableRowChangingValidation = true;
        /// <summary>
        /// Enables/disables DatatRowChangeEvent (add or change) validation.
        /// </summary>
        [Description("Enable/Disable row validation events")]        
        public bool EnableRowChangingValidation
        {
            get { return _enableRowChangingValidation; }
            set { _enableRowChangingValidation = value; }
        }
    }
}
