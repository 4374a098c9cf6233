/*
 * Column type whose cells are DataGridViewTextboxWithListCell; it exposes the cell's input limit
 * and pick-list settings as column properties. Each getter reads the cell template. Each setter
 * writes the template first, so rows added later clone the new value. It then walks every existing
 * row through SharedRow, applies the value with the cell's internal Set method, and finally
 * repaints the column once. Every property throws InvalidOperationException while the column has
 * no cell template.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Sage.Windows.Forms.CRE.Controls
{ 
	public class DataGridViewTextboxWithListColumn : DataGridViewColumn
	{

		/// <summary>
		/// The template is a fresh cell, so a new column starts with MaxInputLength 2000, empty
		/// list text and list columns, and no data source or functions.
		/// </summary>
		public DataGridViewTextboxWithListColumn()
			: base( new DataGridViewTextboxWithListCell() ) {
		}
		
		// The cell template of the column.
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[Browsable( false )]
		public override DataGridViewCell CellTemplate {
			get {
				return base.CellTemplate;
			}
			// Null is accepted and clears the template; any other cell type throws
			// InvalidCastException, so the template is always null or a
			// DataGridViewTextboxWithListCell.
			set {

				DataGridViewTextboxWithListCell dataGridViewTextBoxCell = value as DataGridViewTextboxWithListCell;

				if ( value != null && dataGridViewTextBoxCell == null )
				{
					throw new InvalidCastException( "Value provided for CellTemplate must be of type DataGridViewTextboxWithListCell " +
						"or derive from it." );
				}

				base.CellTemplate = value;
			}
		}


		private DataGridViewTextboxWithListCell TextboxWithListCellTemplate {

			get {
				// Null after the template has been cleared, which every property below checks
				// before use.
				return (DataGridViewTextboxWithListCell)this.CellTemplate;
			}
		}


		#region TextBox

		[Category( "Behavior" )]
		[Description( "Indicates the maximum number of characters in the cell." )]
		[DefaultValue( DataGridViewTextboxWithListCell.DEFAULT_MAX_LENGTH )]
		public int MaxInputLength {

			get {
				// Verify that the cell template is set.
				if ( TextboxWithListCellTemplate == null ) {
					throw new InvalidOperationException( "Operation cannot be completed because this DataGridViewColumn does not have a CellTemplate." );
				}

				return TextboxWithListCellTemplate.MaxInputLength;
			}
			
			// The template's setter enforces the 0 to 2000 range and throws before any row is
			// touched.
			set {
				// Verify that the cell template is set.
				if ( TextboxWithListCellTemplate == null ) {
					throw new InvalidOperationException( "Operation cannot be completed because this DataGridViewColumn does not have a CellTemplate." );
				}

				// This call will verify the value
				TextboxWithListCellTemplate.MaxInputLength = value;

				// Set all the existing cells' MaxInputLength properties to the new value.
				if ( this.DataGridView != null ) {

					// The row count is read once before the loop, so rows must not be added or
					// removed while the loop runs.
					DataGridViewRowCollection datagridViewRows = this.DataGridView.Rows;
					int rowCount = datagridViewRows.Count;

					for ( int rowIndex = 0; rowIndex < rowCount; rowIndex++ ) {

						// SharedRow reads a row without unsharing it, so a large grid does not get
						// one row object per row. A shared row's cells have RowIndex -1, so their
						// Set methods leave the live edit control alone.
						DataGridViewRow dataGridViewRow = datagridViewRows.SharedRow( rowIndex );

						// Cells in this column of another type are skipped without error.
						DataGridViewTextboxWithListCell dataGridViewCurrentCell = dataGridViewRow.Cells[ this.Index ] as DataGridViewTextboxWithListCell;

						if ( dataGridViewCurrentCell != null ) {
							// Calls SetMaxLength rather than the property, so there is no per-cell
							// range check or per-cell refresh; the single InvalidateColumn after
							// the loop repaints everything.
							dataGridViewCurrentCell.SetMaxLength( value );
						}
					}

					// Assume that the DataGridView can adjust to the new state of the template cell.
					this.DataGridView.InvalidateColumn( this.Index );
				}
			}
		}

		public string ListText {

			get {
				// Verify that the cell template is set.
				if ( TextboxWithListCellTemplate == null ) {
					throw new InvalidOperationException( "Operation cannot be completed because this DataGridViewColumn does not have a CellTemplate." );
				}

				return TextboxWithListCellTemplate.ListText;
			}

			set {

				// Verify that the cell template is set.
				if ( TextboxWithListCellTemplate == null ) {
					throw new InvalidOperationException( "Operation cannot be completed because this DataGridViewColumn does not have a CellTemplate." );
				}

				// The template has RowIndex -1, so its own change notice already invalidates the
				// column, and the row loop ends with a second invalidation.
				TextboxWithListCellTemplate.ListText = value;

				if ( this.DataGridView != null ) {

					DataGridViewRowCollection datagridViewRows = this.DataGridView.Rows;
					int rowCount = datagridViewRows.Count;

					for ( int rowIndex = 0; rowIndex < rowCount; rowIndex++ ) {

						DataGridViewRow dataGridViewRow = datagridViewRows.SharedRow( rowIndex );

						DataGridViewTextboxWithListCell dataGridViewCurrentCell = dataGridViewRow.Cells[ this.Index ] as DataGridViewTextboxWithListCell;

						if ( dataGridViewCurrentCell != null ) {
							// The text becomes the pick-list dialog's caption the next time a cell
							// in this column opens it.
							dataGridViewCurrentCell.SetListText( value );
						}
					}

					// Assume that the DataGridView can adjust to the new state of the template cell.
					this.DataGridView.InvalidateColumn( this.Index );
				}

			}
		}

		public object ListDataSource {

			get {
				// Verify that the cell template is set.
				if ( TextboxWithListCellTemplate == null ) {
					throw new InvalidOperationException( "Operation cannot be completed because this DataGridViewColumn does not have a CellTemplate." );
				}

				return TextboxWithListCellTemplate.ListDataSource;
			}

			set {

				// Verify that the cell template is set.
				if ( TextboxWithListCellTemplate == null ) {
					throw new InvalidOperationException( "Operation cannot be completed because this DataGridViewColumn does not have a CellTemplate." );
				}

				// Every cell holds a reference to this one object; nothing is copied.
				TextboxWithListCellTemplate.ListDataSource = value;

				if ( this.DataGridView != null ) {

					DataGridViewRowCollection datagridViewRows = this.DataGridView.Rows;
					int rowCount = datagridViewRows.Count;

					for ( int rowIndex = 0; rowIndex < rowCount; rowIndex++ ) {

						DataGridViewRow dataGridViewRow = datagridViewRows.SharedRow( rowIndex );

						DataGridViewTextboxWithListCell dataGridViewCurrentCell = dataGridViewRow.Cells[ this.Index ] as DataGridViewTextboxWithListCell;

						if ( dataGridViewCurrentCell != null ) {
							// If a row's cell is being edited, its Set method also gives the new
							// source to the live edit control, so the next button click uses it.
							dataGridViewCurrentCell.SetListDataSource( value );
						}
					}

					// Assume that the DataGridView can adjust to the new state of the template cell.
					this.DataGridView.InvalidateColumn( this.Index );
				}

			}
		}

		public List<ListSelectorColumn> ListColumns {

			get {
				// Verify that the cell template is set.
				if ( TextboxWithListCellTemplate == null ) {
					throw new InvalidOperationException( "Operation cannot be completed because this DataGridViewColumn does not have a CellTemplate." );
				}

				return TextboxWithListCellTemplate.ListColumns;
			}

			set {

				// Verify that the cell template is set.
				if ( TextboxWithListCellTemplate == null ) {
					throw new InvalidOperationException( "Operation cannot be completed because this DataGridViewColumn does not have a CellTemplate." );
				}

				// The template and every cell share this one List instance, so later Add or Remove
				// calls on it change every cell's list columns without this setter running.
				TextboxWithListCellTemplate.ListColumns = value;

				if ( this.DataGridView != null ) {

					DataGridViewRowCollection datagridViewRows = this.DataGridView.Rows;
					int rowCount = datagridViewRows.Count;

					for ( int rowIndex = 0; rowIndex < rowCount; rowIndex++ ) {

						DataGridViewRow dataGridViewRow = datagridViewRows.SharedRow( rowIndex );

						DataGridViewTextboxWithListCell dataGridViewCurrentCell = dataGridViewRow.Cells[ this.Index ] as DataGridViewTextboxWithListCell;

						if ( dataGridViewCurrentCell != null ) {
							// An empty list disables the list button in every cell, because
							// TextBoxWithList opens the selector only when at least one column is
							// present.
							dataGridViewCurrentCell.SetListColumns( value );
						}
					}

					// Assume that the DataGridView can adjust to the new state of the template cell.
					this.DataGridView.InvalidateColumn( this.Index );
				}
			}
		}

		public Func<object, string> ListSelectedItemText {

			get {
				// Verify that the cell template is set.
				if ( TextboxWithListCellTemplate == null ) {
					throw new InvalidOperationException( "Operation cannot be completed because this DataGridViewColumn does not have a CellTemplate." );
				}

				return TextboxWithListCellTemplate.ListSelectedItemText;
			}

			set {

				// Verify that the cell template is set.
				if ( TextboxWithListCellTemplate == null ) {
					throw new InvalidOperationException( "Operation cannot be completed because this DataGridViewColumn does not have a CellTemplate." );
				}
				
				// A null function also disables the list button, because the selector is opened
				// only when this function is set.
				TextboxWithListCellTemplate.ListSelectedItemText = value;

				if ( this.DataGridView != null ) {

					DataGridViewRowCollection datagridViewRows = this.DataGridView.Rows;
					int rowCount = datagridViewRows.Count;

					for ( int rowIndex = 0; rowIndex < rowCount; rowIndex++ ) {

						DataGridViewRow dataGridViewRow = datagridViewRows.SharedRow( rowIndex );

						DataGridViewTextboxWithListCell dataGridViewCurrentCell = dataGridViewRow.Cells[ this.Index ] as DataGridViewTextboxWithListCell;

						if ( dataGridViewCurrentCell != null ) {
							dataGridViewCurrentCell.SetListSelectedItemText( value );
						}
					}

					// Assume that the DataGridView can adjust to the new state of the template cell.
					this.DataGridView.InvalidateColumn( this.Index );
				}
			}
		}


		public Func<object> ListGetDataSource {

			get {
				// Verify that the cell template is set.
				if ( TextboxWithListCellTemplate == null ) {
					throw new InvalidOperationException( "Operation cannot be completed because this DataGridViewColumn does not have a CellTemplate." );
				}

				return TextboxWithListCellTemplate.ListGetDataSource;
			}

			set {

				// Verify that the cell template is set.
				if ( TextboxWithListCellTemplate == null ) {
					throw new InvalidOperationException( "Operation cannot be completed because this DataGridViewColumn does not have a CellTemplate." );
				}

				// The factory is called only while ListDataSource is null, once per button click,
				// so it can return fresh data each time.
				TextboxWithListCellTemplate.ListGetDataSource = value;

				if ( this.DataGridView != null ) {

					DataGridViewRowCollection datagridViewRows = this.DataGridView.Rows;
					int rowCount = datagridViewRows.Count;

					for ( int rowIndex = 0; rowIndex < rowCount; rowIndex++ ) {

						DataGridViewRow dataGridViewRow = datagridViewRows.SharedRow( rowIndex );

						DataGridViewTextboxWithListCell dataGridViewCurrentCell = dataGridViewRow.Cells[ this.Index ] as DataGridViewTextboxWithListCell;

						if ( dataGridViewCurrentCell != null ) {
							// The same delegate instance is stored in every cell.
							dataGridViewCurrentCell.SetListGetDataSource( value );
						}
					}

					// Assume that the DataGridView can adjust to the new state of the template cell.
					this.DataGridView.InvalidateColumn( this.Index );
				}

			}
		}

		#endregion TextBox
	}
}
