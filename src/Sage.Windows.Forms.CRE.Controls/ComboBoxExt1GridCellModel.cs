/*
 * A grid cell type that stores a lookup value in the cell but shows and accepts the text that the
 * combo's data provider pairs with it. The provider comes from the DataProvider property if set,
 * otherwise from the working set under DataProviderWorkingSetKey. GetProvider resolves it on every
 * call, so later changes take effect. Typed text is formatted and matched exactly through the
 * provider to get the value to store. A stored value is turned back into display text by looking
 * up its row and reading the renderer's DisplayMember column.
 */
using System.Windows.Forms;
using System;
using System.Drawing;

using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Styles;

using Sage.Windows.Forms.AOF;
using Sage.Windows.Forms.Controls;

using System.Data;

namespace Sage.Windows.Forms.CRE.Controls
{
    /// <summary>
    /// Grid Cell Model for the ComboBoxExt1 control
    /// </summary>
    public class ComboBoxExt1GridCellModel : GridStaticCellModel
    {
        Sage.AOF.WorkingSet _workingSet;
        private string _comboDataProviderName = string.Empty;
        private string _controlInitializerName = string.Empty;
        /// <summary>
        /// Takes priority over the working set key; only the fourth constructor or the DataProvider
        /// setter fills it.
        /// </summary>
        private IListDataProvider _provider = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public ComboBoxExt1GridCellModel(GridModel grid, Sage.AOF.WorkingSet ws, string controlInitializerName)
            : base(grid)
        {
            _workingSet = ws;
            _controlInitializerName = controlInitializerName;
            this.AllowFloating = true;
            // The button bar is as wide as a vertical scroll bar and has zero height; every
            // constructor sets the same two values.
            this.ButtonBarSize = new Size(SystemInformation.VerticalScrollBarWidth, 0);
        }

        /// <summary>
        /// Constructor taking the working set key of the data provider.
        /// </summary>
        public ComboBoxExt1GridCellModel(GridModel grid,
            Sage.AOF.WorkingSet ws, string controlInitializerName, string dataProviderKey)
            : base(grid)
        {
            _workingSet = ws;
            _controlInitializerName = controlInitializerName;
            _comboDataProviderName = dataProviderKey;
            this.AllowFloating = true;
            this.ButtonBarSize = new Size(SystemInformation.VerticalScrollBarWidth, 0);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="grid">Grid owning the cell</param>
        /// <param name="ws">Working set</param>
        /// <param name="controlInitializerName">Binding Descriptor key for this control in the working set</param>
        public ComboBoxExt1GridCellModel(GridModel grid, Sage.AOF.WorkingSet ws, string controlInitializerName, IListDataProvider provider)
            : base(grid)
        {
            _workingSet = ws;
            _controlInitializerName = controlInitializerName;
            this._provider = provider;
            this.AllowFloating = true;
            this.ButtonBarSize = new Size(SystemInformation.VerticalScrollBarWidth, 0);
        }

        /// <summary>
        /// Create a rendered for this cell
        /// 
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        public override Syncfusion.Windows.Forms.Grid.GridCellRendererBase CreateRenderer(Syncfusion.Windows.Forms.Grid.GridControlBase control)
        {
            // Return a new CellRenderer for our cell
            return new ComboBoxExt1GridCellRenderer(control, this, _workingSet);
        }

        /// <summary>
        /// Apply text from the user interface to a Style instance
        /// Return true if the control was successful
        /// 
        /// </summary>
        /// <param name="style">Syncfusion.Windows.Forms.Grid.GridStyleInfo instance</param>
        /// <param name="text">Text from the user interface</param>
        /// <param name="textInfo">0 = ResolveToDisplayText; 1 = ResolveToEditText; 2 = ResolveToRawText</param>
        /// <returns></returns>
        public override bool ApplyFormattedText(Syncfusion.Windows.Forms.Grid.GridStyleInfo style,
            string text, int textInfo)
        {
            if (style == null)
                throw new ArgumentNullException("style");

            // We store the numeric value of the ComboValues member in for Value member in the enhanced combo

            if (text != null && text.Length > 0)
            {
                // Empty or null text, or no provider, falls through to the base class handling
                // below.
                IListDataProvider adoProvider = GetProvider() as IListDataProvider;
                if (adoProvider != null)
                {
                    string trimmedText = text;

                    // The provider formats the text first so that values with leading zeroes still match.
                    try
                    {
                        // A formatting failure is swallowed, and the unformatted text is matched
                        // instead.
                        trimmedText = adoProvider.Format(trimmedText);
                    }
                    catch
                    {
                    }

                    // Apply combo value
                    string valueString;
                    // Text the provider does not match exactly returns false and leaves CellValue
                    // unchanged, without falling back to the base class.
                    if (adoProvider.FindExact(trimmedText, out valueString))
                        style.CellValue = valueString;
                    else
                        return false;

                    return true;
                }
            }

            return base.ApplyFormattedText(style, text, textInfo);  // Just default back to base ApplyFormattedText
        }

        /// <summary>
        /// Get the text to display in the user interface for a value
        /// 
        /// </summary>
        /// <param name="style">Syncfusion.Windows.Forms.Grid.GridStyleInfo instance</param>
        /// <param name="value">Value to format</param>
        /// <param name="textInfo">0 = ResolveToDisplayText; 1 = ResolveToEditText; 2 = ResolveToRawText</param>
        /// <returns></returns>
        public override string GetFormattedText(Syncfusion.Windows.Forms.Grid.GridStyleInfo style,
            object value, int textInfo)
        {
            Syncfusion.Windows.Forms.Grid.GridCellTextEventArgs args
                = new Syncfusion.Windows.Forms.Grid.GridCellTextEventArgs("", style, value, textInfo);
            // Handlers of QueryCellFormattedText get the first say, and if one sets Handled its
            // Text is returned as is.
            this.Grid.RaiseQueryCellFormattedText(args);

            if (!args.Handled)
            {
                Syncfusion.Windows.Forms.Grid.GridControlBase view = style.GetActiveGridView();
                // The renderer registered for this cell type in the active view supplies
                // DisplayMember and ValueMember. If it is another renderer type, the value's plain
                // string is returned.
                ComboBoxExt1GridCellRenderer renderer = view.CellRenderers[style.CellType] as ComboBoxExt1GridCellRenderer;
                if (renderer != null)
                {
                    // When both members name the same column the value already is the display
                    // text, so it is only formatted with the style's type, format and culture; the
                    // number format is passed only when a culture is set.
                    if (renderer.DisplayMember == renderer.ValueMember)
                        return Syncfusion.Styles.ValueConvert.FormatValue(value, style.CellValueType, style.Format,
                            style.CultureInfo, style.CultureInfo != null ? style.CultureInfo.NumberFormat : null);
                    else
                    {
                        IListDataProvider adoProvider = GetProvider() as IListDataProvider;
                        if (adoProvider != null)
                        {
                            // Row lookup from value and display the Display member (instead of Value member!!)
                            DataRow row = adoProvider.GetRow(value);
                            // Example: with ValueMember "Id", DisplayMember "Name", value 3 and a
                            // row whose Name is "Blue", the cell shows "Blue". With no provider or
                            // no row for 3, the text falls back to "3".
                            if (row != null) return row[renderer.DisplayMember].ToString();
                        }
                    }
                }
            }
            else
                return args.Text;

            // A null value shows as an empty string.
            if (value != null)
                return value.ToString();
            else
                return "";
        }

        /// <summary>
        /// The working set key of the combo box's data provider
        /// </summary>
        public string DataProviderWorkingSetKey
        {
            get { return _comboDataProviderName; }
            set { _comboDataProviderName = value; }
        }

        /// <summary>
        /// Combo box's data provider.
        /// </summary>
        public IListDataProvider DataProvider
        {
            // Setting a provider here makes GetProvider ignore DataProviderWorkingSetKey.
            set { this._provider = value; }
            get
            {
                return this._provider;
            }
        }

        /// <summary>
        /// Binding Descriptor key for this control in the working set.
        /// </summary>
        public string ControlInitializerName
        {
            get { return _controlInitializerName; }
            set { _controlInitializerName = value; }
        }

        /// <summary>
        /// Retrieves the Combo Box's Data Provider.
        /// </summary>
        /// <returns></returns>
        public IListDataProvider GetProvider()
        {
            IListDataProvider provider = DataProvider;

            if (provider == null)
            {
                // A null or empty key leaves the result null. A working set value that is not an
                // IListDataProvider throws InvalidCastException at the cast.
                if (DataProviderWorkingSetKey != null && DataProviderWorkingSetKey.Length > 0)
                    provider = (IListDataProvider)_workingSet.GetValue(DataProviderWorkingSetKey);
            }
            return provider;
        }

    }
}
