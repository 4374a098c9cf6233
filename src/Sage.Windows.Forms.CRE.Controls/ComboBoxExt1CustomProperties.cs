/*
 * Holds two per-cell flags for the grid combo cell: whether the combo may have no value, and
 * whether a value is restored only when it is valid. Both start false and change only through the
 * constructors or the read-write properties. The single-argument constructor sets only AllowNull.
 */
using Syncfusion.Windows.Forms.Grid;
using Sage.Windows.Forms.Controls;

namespace Sage.Windows.Forms.CRE.Controls
{
    /// <summary>
    /// Extended parameters used by <see cref="ComboBoxExt1GridCellModel"/> to 
    /// provide extended combo behavior in the grid cell.
    /// </summary>
    public class ComboBoxExt1CustomProperties : GridStyleInfoCustomProperties
    {
        /// <summary>
        /// Both flags default to false, and nothing in this class checks them or ties one to the
        /// other.
        /// </summary>
        bool _allowNull;
        bool _restoreOnlyIfValid;

        /// <summary>
        /// Constructs an instance of <see cref="ComboBoxExt1CustomProperties"/>.
        /// </summary>
        public ComboBoxExt1CustomProperties()
        {
        }

        /// <summary>
        /// Constructs an instance of <see cref="ComboBoxExt1CustomProperties"/>
        /// with the provided values.
        /// </summary>
        /// <param name="bAllowNull">A value indicating whether the enhanced
        /// combo box inside the cell can have no value associated with it.</param>
        public ComboBoxExt1CustomProperties(bool bAllowNull)
        {
            // RestoreOnlyIfValid keeps its default of false here.
            this._allowNull = bAllowNull;
        }

		/// <summary>
        /// Constructs an instance of <see cref="ComboBoxExt1CustomProperties"/>
        /// with the provided values.
        /// </summary>
        /// <param name="bAllowNull">A value indicating whether the enhanced
        /// combo box inside the cell can have no value associated with it.</param>
        /// <param name="bRestoreOnlyIfValid">A value indicating whether the
        /// value is restored only if it is valid.</param>
        public ComboBoxExt1CustomProperties(bool bAllowNull, bool bRestoreOnlyIfValid)
        {
            this._allowNull = bAllowNull;
            // Sets both flags at once, so (true, false) gives the same state as the
            // single-argument constructor with true.
            this._restoreOnlyIfValid = bRestoreOnlyIfValid;
        }

        /// <summary>
        /// A value indicating whether the enhanced combo box inside the cell
        /// can have no value associated with it.
        /// </summary>
        public bool AllowNull
        {
            get { return this._allowNull; }
            set { this._allowNull = value; }
        }

		/// <summary>
        /// A value indicating whether the value of the enhanced combo box
        /// inside the cell is restored only if it is valid.
        /// </summary>
        public bool RestoreOnlyIfValid
        {
            get { return this._restoreOnlyIfValid; }
            // A plain store with no validation, so the flag can be changed freely after
            // construction.
            set { this._restoreOnlyIfValid = value; }
        }
    }
}
