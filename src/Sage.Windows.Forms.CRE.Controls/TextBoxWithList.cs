/*
 * User control that pairs a borderless text box with a "..." button. The button opens a
 * ListSelector dialog built from the stored columns, caption and data source, and writes the
 * chosen item's text back into the box. The settings are plain stored values that are read only
 * when the button is clicked or F4 is pressed. The inner text box's TextChanged is raised again as
 * this control's own TextChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Sage.Windows.Forms.CRE.Controls {
	public partial class TextBoxWithList : UserControl {

		object _dataSource;
		Func<object, string> _selectedItemText;
		Func<object> _getDataSource;

		/// <summary>
		/// The initial limit is also applied to the inner text box in the constructor.
		/// </summary>
		private int _maxInputLength = 255; // default to 255
		string _listText = "";

		List<ListSelectorColumn> _columns = new List<ListSelectorColumn>();

		public TextBoxWithList() {
			InitializeComponent();

			this.txtBox.MaxLength = this._maxInputLength;

		}

		[Category( "Appearance" )]
		[Description( "Text Value" )]
		[DisplayName( "TextValue" )]
		public string TextValue {

			get {
				return this.txtBox.Text;
			}

			set {

				// Text longer than MaxLength is ignored and the previous text stays.
				if ( value.Length <= this.MaxLength ) {
					this.txtBox.Text = value;
				}

			}
		}


		[Category( "Behavior" )]
		[Description( "Max Input Length" )]
		[DisplayName( "MaxLength" )]
		[DefaultValue( 255 )]
		public int MaxLength {

			get {
				return _maxInputLength;
			}

			set {

				// Zero or negative values are ignored and the current limit stays.
				if ( value > 0 ) {

					_maxInputLength = value;
					this.txtBox.MaxLength = _maxInputLength;
				}
			}
		}

		public string ListText {

			get {
				return _listText;
			}

			set {

				_listText = value;
			}
		}


		public object ListDataSource {

			get {
				return _dataSource;
			}

			set {

				_dataSource = value;
			}
		}


		public List<ListSelectorColumn> ListColumns {

			get {
				return _columns;
			}

			set {

				_columns = value;
			}
		}


		public Func<object, string> ListSelectedItemText {

			get {
				return _selectedItemText;
			}

			set {

				_selectedItemText = value;
			}
		}

		public Func<object> ListGetDataSource {

			get {
				return _getDataSource;
			}

			set {

				_getDataSource = value;
			}
		}

		private void btnList_Click( object sender, EventArgs e ) {

			// Without list columns or an item-to-text function, clicking does nothing.
			if ( _columns.Count > 0 && ListSelectedItemText != null ) {

				ListSelector ls = new ListSelector();

				ls.Text = _listText;
				ls.Columns = _columns;

				// A fixed ListDataSource takes priority; the factory is used only when no fixed
				// source is set.
				if ( _dataSource != null ) {
					ls.DataSource = _dataSource;

				} else if ( _getDataSource != null ) {

					ls.DataSource = _getDataSource();

				}

				if ( ls.DataSource != null ) {

					if ( DialogResult.OK == ls.ShowDialog() ) {

						// Cancelling or confirming with no selection leaves the text unchanged.
						if ( ls.SelectedItem != null ) {
							this.txtBox.Text = ListSelectedItemText( ls.SelectedItem );
						}
					}
				}

				ls.Dispose();
			}
		}

		protected override bool ProcessDialogKey( Keys keyData ) {

			// F4 opens the list from anywhere inside the control, the same as clicking the button.
			if ( keyData == Keys.F4 ) {

				// actually click the List button
				this.btnList.PerformClick();

				// tell owner we handled
				return true;
			}

			// don't care, let base class handle it
			return base.ProcessDialogKey( keyData );
		}

		protected override void OnGotFocus( EventArgs e ) {

			// ensure when get focus, set focus to text box
			base.OnGotFocus( e );
			// Focus is passed straight to the inner text box so typing goes there.
			this.txtBox.Focus();
		}

		private void txtBox_TextChanged( object sender, EventArgs e ) {
			OnTextChanged( e );
		}
	}
}
