/*
 * Lets a generic best-fit matcher drive type-ahead on grid-backed combo boxes. Attaching a combo
 * subscribes three handlers. In DropDownList style, key presses raise BestFit. In DropDown style,
 * the combo's find-item search is routed through BestFit and the match is written back.
 * Auto-complete stays on for every style except DropDownList and is set again whenever the style
 * changes. The row accessors turn the matcher's zero-based row numbers into grid rows offset by
 * one, because grid row 0 holds the column headers, and they read values from the column chosen by
 * GetSortColumn.
 */
using System;
using Sage.Windows.Forms.SyncfusionExtensions;
using Syncfusion.Windows.Forms.Grid;
using System.Windows.Forms;
using Sage.Windows.Forms.AOF;
using System.ComponentModel;
using Syncfusion.Windows.Forms.Tools;
using System.Data;

namespace Sage.Windows.Forms.CRE.Controls
{
    /// <summary>
    /// Best fit adapter for the ComboBoxExt1 control.
    /// </summary>
    [CLSCompliant(false)]
    public class ComboBoxExt1BestFitAdapter : IBestFitAdapter
    {
        /// <summary>
        /// Creates an instance of <see cref="ComboBoxExt1BestFitAdapter"/>.
        /// </summary>
        public ComboBoxExt1BestFitAdapter()
            : base()
        {
        }

        /// <summary>
        /// Creates an instance of <see cref="ComboBoxExt1BestFitAdapter"/>
        /// attached to the provided combo.
        /// </summary>
        /// <param name="comboBox"></param>
        public ComboBoxExt1BestFitAdapter(ComboBoxExt1 comboBox)
        {
            this.AddComboBox(comboBox);
        }

        /// <summary>
        /// Attaches the provided combo to this adapter.
        /// </summary>
        /// <param name="comboBox">The ComboBoxExt1 to attach to this adapter.</param>
        /// <exception cref="ArgumentNullException">comboBox parameter is
        /// null.</exception>
        public void AddComboBox(ComboBoxExt1 comboBox)
        {
            if (comboBox == null)
            {
                throw new ArgumentNullException("comboBox");
            }

            // Attaching the same combo twice subscribes each handler twice, so BestFit would then
            // be raised twice per key press or search.
            comboBox.HandleFindItem += new FindItemEventHandler(this.comboBox_HandleFindItem);
            comboBox.KeyPress += new KeyPressEventHandler(this.comboBox_KeyPress);
            comboBox.DropDownStyleChanged += new EventHandler(this.comboBox_DropDownStyleChanged);

            // Applies the auto-complete rule for the combo's current style at once, since the
            // style-changed handler only covers later changes.
            SetComboAutoComplete(comboBox);
        }

        /// <summary>
        /// See interface base class.
        /// </summary>
        public int GetRowCount(object o)
        {
            // Throws InvalidCastException if the object is not a ComboBoxExt1 or its list control
            // is not a GridListControl; the other accessors cast the same way.
            ComboBoxExt1 comboBox = (ComboBoxExt1)o;
            GridListControl list = (GridListControl)comboBox.ListControl;

            return list.Grid.RowCount;
        }

        /// <summary>
        /// See interface base class.
        /// </summary>
        public int GetCurrentRowIndex(object o)
        {
            ComboBoxExt1 comboBox = (ComboBoxExt1)o;

            // ZERO BASED INDEX, NOT GRID ROWS.
            int index = comboBox.ListControl.SelectedIndex;
            // No selection (-1) is reported as row 0, so the matcher always gets a usable starting
            // row.
            if(index < 0)
            {
                index = 0;
            }
            return index;
        }

        /// <summary>
        /// See interface base class.
        /// </summary>
        public void SetCurrentRowIndex(object o, int index)
        {
            ComboBoxExt1 comboBox = (ComboBoxExt1)o;

            comboBox.ListControl.SelectedIndex = index;
            // Refreshes the combo's text from the new selection before SavedValue is read from it.
            comboBox.UpdateText(false);
            // While the popup is open SavedValue is left as it was, so only a selection made with
            // the popup closed updates it.
            if (!comboBox.PopupContainer.IsShowing())
            {
                comboBox.SavedValue = comboBox.Text;
            }
        }

        /// <summary>
        /// See interface base class.
        /// </summary>
        public string GetRowValue(object o, int rowIndex)
        {
            ComboBoxExt1 comboBox = (ComboBoxExt1)o;
            GridListControl list = (GridListControl)comboBox.ListControl;
            // Row numbers are zero-based data rows, and adding the offset skips header row 0, so
            // rowIndex 0 reads grid row 1 in the sort column.
            return list.Grid[rowIndex + this.GridRowIndexOffset,
                GetSortColumn(comboBox)].Text;
        }

        /// <summary>
        /// See interface base class.
        /// </summary>
        public string GetSourceTableName(object o)
        {
            ComboBoxExt1 comboBox = (ComboBoxExt1)o;
            GridListControl list = (GridListControl)comboBox.ListControl;

            return list.Name;
        }

        /// <summary>
        /// See interface base class.
        /// </summary>
        public string GetCurrentFieldName(object o)
        {
            ComboBoxExt1 comboBox = (ComboBoxExt1)o;
            GridListControl list = (GridListControl)comboBox.ListControl;

            // Row 0 holds the header text, so this returns the heading of the column that values
            // are matched on.
            return list.Grid[0, GetSortColumn(comboBox)].Text;
        }

        /// <summary>
        /// Raised by a combo necessitating best-fit handling.
        /// </summary>
        public event EventHandler<BestFitEventArgs> BestFit;

        /// <summary>
        /// Handles the key pressed event from a combo to determine whether to 
        /// fire best fit.
        /// </summary>
        private void comboBox_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            ComboBoxExt1 comboBox = (ComboBoxExt1)sender;
            // Key presses feed best fit only in DropDownList style, where auto-complete is off,
            // and the key event args are passed on to the handler.
            if ((comboBox.DropDownStyle == System.Windows.Forms.ComboBoxStyle.DropDownList) &&
                (this.BestFit != null))
            {
                BestFitEventArgs args = new BestFitEventArgs(e);
                this.BestFit(sender, args);
            }
        }

        /// <summary>
        /// Handles the FindItem event from a combo to determine whether to fire
        /// best fit.
        /// </summary>
        private void comboBox_HandleFindItem(object sender, FindItemEventArgs args)
        {
            ComboBoxExt1 comboBox = (ComboBoxExt1)sender;
            // Only DropDown style routes its find-item search here; Simple style raises neither
            // best-fit path.
            if ((comboBox.DropDownStyle == System.Windows.Forms.ComboBoxStyle.DropDown) &&
                (this.BestFit != null))
            {
                BestFitEventArgs bestFitArgs = new BestFitEventArgs(args.Prefix,
                    args.IgnoreCase);

                this.BestFit(sender, bestFitArgs);
                // The matcher's index is copied back whether or not it found a row, and only a
                // match (index 0 or more) replaces the typed prefix with the matched string.
                args.FindIndex = bestFitArgs.FindIndex;
                if (args.FindIndex >= 0)
                {
                    args.Prefix = bestFitArgs.FindString;
                }
                // Marked handled even when nothing matched, as long as a BestFit handler is
                // attached.
                args.FindHandled = true;
            }
        }

        /// <summary>
        /// Handles the DropDownStyleChanged event from a combo to determine
        /// whether to enable/disable auto-completion.
        /// </summary>
        private void comboBox_DropDownStyleChanged(object sender, EventArgs e)
        {
            ComboBoxExt1 comboBox = (ComboBoxExt1)sender;
            SetComboAutoComplete(comboBox);
        }

        /// <summary>
        /// Returns the offset from the zero-based rowNum of the DataProvider table
        /// to the actual grid row in our DataTable.
        /// </summary>
        private int GridRowIndexOffset
        {
            get
            {
                // One grid row of headers sits above the data rows.
                return 1;
            }
        }

        /// <summary>
        /// Returns the index of the column that a combo box is sorted on.
        /// Returns -1 if no column is sorted on.
        /// </summary>
        private static int GetSortColumn(ComboBoxExt1 combo)
        {
            GridListControl list = (GridListControl)combo.ListControl;
            int column = -1;
            //Get DisplayMemeber column index
            int displayMemberColumn = -1;
            // Scans header row 0 from left to right. A header whose Tag is a ListSortDirection
            // marks the sorted column and stops the scan. A header equal to DisplayMember is
            // remembered, and the last one wins if several match.
            for (int col = 1; col <= list.Grid.ColCount; ++col)
            {
                if (list.Grid[0, col].Text == combo.ListControl.DisplayMember)
                {
                    displayMemberColumn = col;
                }
                if (list.Grid.GetViewStyleInfo(0, col).Tag is ListSortDirection)
                {
                    column = col;
                    break;
                }
            }

            // If there is no sort on any column and the DataTable does not have the "DisplayMember" column, default to the first column.
            // If there is no sort on any column, default to the "DisplayMember" column.
            if (column == -1 && displayMemberColumn == -1)
            {
                column = 1;
            }
            else if (column == -1 && displayMemberColumn != -1)
            {
                column = displayMemberColumn;
            }

            // Never -1. Example: for headers Code, Name, Desc with DisplayMember "Name" and no
            // sort tag the result is column 2. If no header matches DisplayMember it is column 1.
            // With a sort tag on Desc it is column 3.
            return column;
        }

        /// <summary>
        /// Disables auto-completion for a combo if the combo has a DropDownStyle
        /// of DropDownList. Enables auto-completion for all other combo types.
        /// </summary>
        private static void SetComboAutoComplete(ComboBoxExt1 combo)
        {
            // DropDownList combos get best fit from key presses instead of auto-complete.
            if (combo.DropDownStyle == ComboBoxStyle.DropDownList)
            {
                combo.AutoCompleteEnabled = false;
            }
            else
            {
                combo.AutoCompleteEnabled = true;
            }
        }
    }
}
