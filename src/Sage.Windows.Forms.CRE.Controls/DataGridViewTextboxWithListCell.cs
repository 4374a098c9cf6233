/*
 * Grid cell that edits through a DataGridViewTextboxWithListEditControl and carries that control's
 * pick-list settings: title text, data source or source factory, list columns and item-to-text
 * function. Each public setter stores its value through an internal Set method. That method also
 * pushes the value into the grid's live edit control when the control is editing this cell's row,
 * and the setter then asks the grid to refresh. InitializeEditingControl copies every setting into
 * the edit control when editing starts, and Clone carries them to new cells. This is how the
 * column template's settings reach each row. The column type calls the internal Set methods
 * directly so it can update many rows and repaint once.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Sage.Windows.Forms.CRE.Controls {
	public class DataGridViewTextboxWithListCell : DataGridViewTextBoxCell {

		// The default type of the editing control for this cell.
		private static Type defaultEditType = typeof( DataGridViewTextboxWithListEditControl );

		/// <summary>
		/// Serves as both the default and the largest value the MaxInputLength setter accepts; the
		/// column uses it as its designer default.
		/// </summary>
		internal const int DEFAULT_MAX_LENGTH = 2000;

		object _listDataSource;
		string _listText = "";
		List<ListSelectorColumn> _listColumns = new List<ListSelectorColumn>();
		Func<object, string> _listSelectedItemText;
		Func<object> _listGetDataSource;

		/// <summary>
		/// A new cell has no grid, so the refresh that the MaxInputLength setter triggers does
		/// nothing here.
		/// </summary>
		public DataGridViewTextboxWithListCell()
			: base() {
			MaxInputLength = DEFAULT_MAX_LENGTH;
		}

		public string ListText {
			get {
				return _listText;
			}
			set {
				// Assigning an equal string does nothing and raises no refresh.
				if ( _listText != value ) {
					SetListText( value );
					this.OnCommonChange();
				}
			}
		}

		internal void SetListText( string text ) {
			_listText = text;
			// Only an edit control already editing this row is updated; in every other case the
			// value reaches the editor the next time InitializeEditingControl runs.
			if ( OwnsEditingCustomTextBoxWithList( RowIndex ) ) {
				EditingCustomTextboxWithList.ListText = text;
			}
		}

		public object ListDataSource {
			get {
				return _listDataSource;
			}
			set {
				// This is a reference comparison, so a different object with the same contents
				// still counts as a change.
				if ( _listDataSource != value ) {
					SetListDataSource( value );
					this.OnCommonChange();
				}
			}
		}

		internal void SetListDataSource( object value ) {

			_listDataSource = value;

			if ( OwnsEditingCustomTextBoxWithList( RowIndex ) ) {

				EditingCustomTextboxWithList.ListDataSource = value;
			}
		}

		public List<ListSelectorColumn> ListColumns {
			get {
				return _listColumns;
			}
			set {
				if ( _listColumns != value ) {
					SetListColumns( value );
					this.OnCommonChange();
				}
			}
		}

		internal void SetListColumns( List<ListSelectorColumn> columns ) {

			_listColumns = columns;

			if ( OwnsEditingCustomTextBoxWithList( RowIndex ) ) {

				EditingCustomTextboxWithList.ListColumns = columns;
			}

		}

		public Func<object, string> ListSelectedItemText {
			get {
				return _listSelectedItemText;
			}
			set {
				if ( _listSelectedItemText != value ) {
					SetListSelectedItemText( value );
					this.OnCommonChange();
				}
			}
		}

		internal void SetListSelectedItemText( Func<object, string> func ) {

			_listSelectedItemText = func;

			if ( OwnsEditingCustomTextBoxWithList( RowIndex ) ) {

				EditingCustomTextboxWithList.ListSelectedItemText = func;
			}
		}

		public Func<object> ListGetDataSource {
			get {
				return _listGetDataSource;
			}
			set {
				if ( _listGetDataSource != value ) {
					SetListGetDataSource( value );
					this.OnCommonChange();
				}
			}
		}

		internal void SetListGetDataSource( Func<object> func ) {
			_listGetDataSource = func;
			if ( OwnsEditingCustomTextBoxWithList( RowIndex ) ) {
				EditingCustomTextboxWithList.ListGetDataSource = func;
			}
		}

		#region TextBox

		// Gets or sets the maximum number of characters the cell's editing control will accept from the user.
		[DefaultValue( DEFAULT_MAX_LENGTH )]
		public override int MaxInputLength {
			get {
				// Return base value.
				return base.MaxInputLength;
			}
			// Accepts 0 to DEFAULT_MAX_LENGTH inclusive; for example, -1 or 2001 throws before
			// anything changes.
			set {
				// Validate the new value.
				if ( value < 0 || value > DEFAULT_MAX_LENGTH ) {
					throw new ArgumentOutOfRangeException(
						string.Format( "The MaxLength property cannot be smaller than 0 or larger than {0}", DEFAULT_MAX_LENGTH ) );
				}

				// If the max input length is changing.
				if ( this.MaxInputLength != value ) {

					// Writes the base property through SetMaxLength, because assigning this
					// property here would run this setter again.
					this.SetMaxLength( value );

					// Assume the owning DataGridView can adjust to the new state of this cell.
					this.OnCommonChange();
				}
			}
		}

		// Updates all cells in the same column as the current cell to reflect the new state of the cell.
		// If the cell is an editing control, the text of the cell is also updated.
		private void OnCommonChange() {

			// Skips the refresh when the cell has no grid or its grid is being torn down.
			if ( DataGridView != null && !DataGridView.IsDisposed && !DataGridView.Disposing ) {

				// A RowIndex of -1 means a shared cell or the column template, which has no single
				// row to update, so the whole column is repainted instead.
				if ( RowIndex == -1 ) {

					DataGridView.InvalidateColumn( this.ColumnIndex );

				} else {

					DataGridView.UpdateCellValue( ColumnIndex, RowIndex );
				}
			}
		}

		// The type of the editing control that is used by this cell.
		public override Type EditType {
			get {
				return defaultEditType;
			}
		}

		// Clones a DataGridViewTextBoxCell, copying all the custom properties.
		public override object Clone() {

			// Only the custom properties need copying here, since base.Clone has already copied
			// the standard cell state.
			DataGridViewTextboxWithListCell dataGridViewTextBoxCell = base.Clone() as DataGridViewTextboxWithListCell;

			if ( dataGridViewTextBoxCell != null ) {

				dataGridViewTextBoxCell.MaxInputLength = this.MaxInputLength;
				// The clone shares the same list, source object and delegates rather than copies,
				// so adding to ListColumns through one cell changes it for every clone. The clone
				// has no grid yet, so these setters trigger no refresh.
				dataGridViewTextBoxCell.ListColumns = ListColumns;
				dataGridViewTextBoxCell.ListDataSource = ListDataSource;
				dataGridViewTextBoxCell.ListSelectedItemText = ListSelectedItemText;
				dataGridViewTextBoxCell.ListGetDataSource = ListGetDataSource;
				dataGridViewTextBoxCell.ListText = ListText;
			}

			return dataGridViewTextBoxCell;
		}

		// Called when the user clicks a cell
		protected override void OnClick( DataGridViewCellEventArgs e ) {

			if ( DataGridView != null ) {

				// Clicking the cell puts the grid straight into edit mode, so the list button
				// appears without a second click or keystroke.
				DataGridView.BeginEdit( true );

			}

			base.OnClick( e );
		}

		// Returns a value indicating whether the specified key is a regular input key
		// that the editing control should process or a special key
		// that the DataGridView should process.
		public override bool KeyEntersEditMode( KeyEventArgs e ) {

			// Only Return and Tab start editing from the keyboard; typing a character while the
			// cell is merely selected does not.
			if ( e.KeyCode == Keys.Return || e.KeyCode == Keys.Tab ) {
				return true;
			}

			return false;
		}

		// Prepares the currently selected cell for editing.
		public override void InitializeEditingControl( int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle ) {

			base.InitializeEditingControl( rowIndex, initialFormattedValue, dataGridViewCellStyle );

			DataGridViewTextboxWithListEditControl edit = this.DataGridView.EditingControl as DataGridViewTextboxWithListEditControl;

			if ( edit != null ) {

				// MaxInputLength
				edit.MaxLength = this.MaxInputLength;

				// MaxLength is set just above because TextValue silently ignores text longer than
				// MaxLength. A cell limit of 0 leaves the control's previous limit, since
				// MaxLength ignores values below 1. A null or non-string value starts the editor
				// empty.
				string initTextValue = initialFormattedValue as string;

				if ( initTextValue == null ) {
					edit.TextValue = string.Empty;
				} else {
					edit.TextValue = initTextValue;
				}

				// The grid can hand the same edit control to different cells, so every setting is
				// rewritten each time editing starts and replaces whatever the previous cell left.
				edit.ListColumns = ListColumns;
				edit.ListDataSource = ListDataSource;
				edit.ListSelectedItemText = ListSelectedItemText;
				edit.ListGetDataSource = ListGetDataSource;
				edit.ListText = ListText;

			}

		}

		public override void PositionEditingControl(
			bool setLocation, bool setSize, Rectangle cellBounds, Rectangle cellClip,
			DataGridViewCellStyle cellStyle, bool singleVerticalBorderAdded, bool singleHorizontalBorderAdded,
			bool isFirstDisplayedColumn, bool isFirstDisplayedRow ) {

			// PositionEditingPanel places the grid's editing panel over the visible part of the
			// cell and returns the area the control may fill.
			Rectangle border = this.PositionEditingPanel( cellBounds, cellClip, cellStyle,
				singleVerticalBorderAdded, singleHorizontalBorderAdded, isFirstDisplayedColumn, isFirstDisplayedRow );

			Rectangle adjustedBounds = this.GetAdjustedEditingControlBounds( border, cellStyle );

			this.DataGridView.EditingControl.Location = new Point( adjustedBounds.X, adjustedBounds.Y );
			this.DataGridView.EditingControl.Size = new Size( adjustedBounds.Width, adjustedBounds.Height );

		}

		private Rectangle GetAdjustedEditingControlBounds(
			Rectangle editingControlBounds, DataGridViewCellStyle cellStyle ) {

			// Insets the control by one pixel on the left and right. For example, X 10 and width
			// 100 become X 11 and width 98; the width never goes below 0.
			++editingControlBounds.X;

			editingControlBounds.Width = Math.Max( 0, editingControlBounds.Width - 2 );

			// Determine the height of the editing control
			// slightly greater than the font height:
			int idealEditingControlHeight = cellStyle.Font.Height + 3;

			// If the ideal height is smaller than the actual height ...
			if ( idealEditingControlHeight < editingControlBounds.Height ) {

				// set the editing control's height to the ideal height.
				// and position it appropriately within its bounds:
				switch ( cellStyle.Alignment ) {

					// Y moves here, and top alignment leaves it unchanged. Example: bounds
					// height 30 and font height 13 give an ideal height of 16. Middle alignment
					// then moves Y down by (30 - 16) / 2 = 7, and bottom alignment moves it down
					// by 14; the height then becomes 16.
					case DataGridViewContentAlignment.TopCenter:
					case DataGridViewContentAlignment.TopLeft:
					case DataGridViewContentAlignment.TopRight:
						break;

					case DataGridViewContentAlignment.MiddleLeft:
					case DataGridViewContentAlignment.MiddleCenter:
					case DataGridViewContentAlignment.MiddleRight:

						editingControlBounds.Y += ( editingControlBounds.Height - idealEditingControlHeight ) / 2;
						break;

					case DataGridViewContentAlignment.BottomLeft:
					case DataGridViewContentAlignment.BottomCenter:
					case DataGridViewContentAlignment.BottomRight:

						editingControlBounds.Y += editingControlBounds.Height - idealEditingControlHeight;
						break;
				}

				editingControlBounds.Height = idealEditingControlHeight;
			}

			return editingControlBounds;

		}

		// Releases the edited cell's unmanaged resources.
		[EditorBrowsable( EditorBrowsableState.Advanced )]
		public override void DetachEditingControl() {

			DataGridView dataGridView = DataGridView;
			// Throws when the cell is not in a grid or the grid has no active edit control.
			if ( dataGridView == null || dataGridView.EditingControl == null ) {
				throw new InvalidOperationException( "Cell is detached or its grid has no editing control." );
			}

			// The inner TextBox is found by its designer name "txtBox". Its undo buffer is cleared
			// so the next edit does not start with this cell's undo history.
			TextBoxWithList tbwl = dataGridView.EditingControl as TextBoxWithList;

			if ( tbwl != null ) {
				TextBox txt = tbwl.Controls[ "txtBox" ] as TextBox;

				if ( txt != null ) {
					txt.ClearUndo();
				}

			}

			base.DetachEditingControl();
		}

		// Calculates the preferred size based on the cell state.
		protected override Size GetPreferredSize( Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex, Size constraintSize ) {

			if ( this.DataGridView == null ) {
				// Without a grid, returns (-1, 1) and does no measuring.
				return new Size( -1, 1 );
			}

			Size valSize = base.GetPreferredSize( graphics, cellStyle, rowIndex, constraintSize );

			// Adds 24 pixels, the list button's width in the designer layout, only when the width
			// is unconstrained, as in auto-sizing.
			if ( constraintSize.Width == 0 ) {
				valSize.Width += 24; // including the list button width
			}
			return valSize;
		}

		// Gets the bounds of the icon that indicates an error with the cell's value.
		protected override Rectangle GetErrorIconBounds( Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex ) {

			Rectangle vrBound = base.GetErrorIconBounds( graphics, cellStyle, rowIndex );

			// Shifts the icon 16 pixels: to the right in right-to-left grids and to the left
			// otherwise. For example, an icon at X 80 moves to 64.
			if ( this.DataGridView.RightToLeft == RightToLeft.Yes ) {

				vrBound.X = vrBound.Left + 16;

			} else {

				vrBound.X = vrBound.Left - 16;
			}
			return vrBound;
		}

		internal void SetMaxLength( int value ) {
			base.MaxInputLength = value;
		}

		private bool OwnsEditingCustomTextBoxWithList( int rowIndex ) {

			// A shared cell or the template (RowIndex -1) can never own the edit control.
			if ( rowIndex == -1 ) {
				return false;
			}

			if ( this.DataGridView == null ) {
				return false;
			}

			DataGridViewTextboxWithListEditControl edit = EditingCustomTextboxWithList;

			// True only when the grid's current editing control is this edit type and is editing
			// this row.
			if ( edit != null &&
				rowIndex == edit.EditingControlRowIndex ) {

				return true;
			}

			return false;
		}

		private DataGridViewTextboxWithListEditControl EditingCustomTextboxWithList {
			get {
				// Returns null when the grid is not editing or is using another control type;
				// callers check DataGridView for null first, since this dereferences it.
				return DataGridView.EditingControl as DataGridViewTextboxWithListEditControl;
			}
		}

		#endregion TextBox
	}
}
