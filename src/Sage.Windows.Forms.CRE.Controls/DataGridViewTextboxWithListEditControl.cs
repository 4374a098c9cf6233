/*
 * Editing control the grid places over a DataGridViewTextboxWithListCell. It extends
 * TextBoxWithList with the IDataGridViewEditingControl members the grid uses to read the text,
 * track the edited row and learn of changes. The cell fills in the list settings and the starting
 * text in InitializeEditingControl. Any text change, typed or picked from the list, marks the
 * grid's current cell dirty. This happens once until the grid clears EditingControlValueChanged.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace Sage.Windows.Forms.CRE.Controls {
	public class DataGridViewTextboxWithListEditControl : TextBoxWithList, IDataGridViewEditingControl {

		private DataGridView _dgv;
		private bool _valueChanged;
		private int _rowIndex;
		private IContainer components;

		public DataGridViewTextboxWithListEditControl() {
			// Keeps the control itself out of the tab order; OnGotFocus passes focus on to the
			// inner text box.
			this.TabStop = false;
			InitializeComponent();
		}

		// Applies the DataGridViewCellStyle to the editing control.
		public void ApplyCellStyleToEditingControl( DataGridViewCellStyle dataGridViewCellStyle ) {
			this.Font = dataGridViewCellStyle.Font;
			this.BackColor = dataGridViewCellStyle.BackColor;
			this.ForeColor = dataGridViewCellStyle.ForeColor;
		}

		// Gets or sets the dataGridView that contains the cell.
		public DataGridView EditingControlDataGridView {
			get {
				return _dgv;
			}
			set {
				_dgv = value;
			}
		}

		// Gets or sets the formatted value of the cell.
		public object EditingControlFormattedValue {
			get {
				return this.GetEditingControlFormattedValue( DataGridViewDataErrorContexts.Formatting );
			}
			set {
				// Expects a string; a value of any other type fails the cast.
				TextValue = ( string)value;
			}
		}

		// Gets or sets the index of the row that contains the cell.
		public int EditingControlRowIndex {
			get {
				return _rowIndex;
			}
			set {
				_rowIndex = value;
			}
		}

		// Gets or sets a value indicating whether the editing control's contents have changed or not.
		public bool EditingControlValueChanged {
			get {
				return _valueChanged;
			}

			set {
				_valueChanged = value;
			}
		}

		// Determines whether the specified key is a regular input key that the editing control should process or a special
		// key that the DataGridView should process.
		public bool EditingControlWantsInputKey( Keys keyData, bool dataGridViewWantsInputKey ) {
			// Keys the grid claims go to the grid, and every other key stays with this control.
			return !dataGridViewWantsInputKey;
		}

		// Gets the cursor used when the mouse pointer is over the EditingPanel but not over the editing control.
		public Cursor EditingPanelCursor {
			get {
				return Cursors.Default;
			}
		}

		// Retrieves the formatted value of the cell.
		public object GetEditingControlFormattedValue( DataGridViewDataErrorContexts context ) {
			// The context is ignored; the formatted value is always the current text.
			return this.TextValue;
		}

		// Called by the DataGridView when the editing control is in edit mode
		public void PrepareEditingControlForEdit( bool selectAll ) {
			// Nothing to do here.
		}

		// Gets a value indicating whether the editing control needs to be repositioned when its value changes.
		public bool RepositionEditingControlOnValueChange {
			get {
				return false;
			}
		}

		// Indicates that the value of the cell has changed.
		protected override void OnTextChanged( EventArgs e ) {

			base.OnTextChanged( e );

			// Only the first change in an edit notifies the grid, and later changes skip the call
			// until the grid resets EditingControlValueChanged.
			if ( !_valueChanged ) {

				_valueChanged = true;

				_dgv.NotifyCurrentCellDirty( true );
			}

		}

		protected override void Dispose( bool disposing ) {
			if ( disposing && ( components != null ) ) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent() {
			this.SuspendLayout();
			// 
			// DataGridViewTextboxWithListEditControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "DataGridViewTextboxWithListEditControl";
			this.Size = new System.Drawing.Size( 116, 21 );
			this.ResumeLayout( false );
			this.PerformLayout();

		}

	}
}
