using System;

using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Security.Permissions;
using System.Windows.Forms;

using Sage.AOF;
using Sage.Diagnostics;
using Sage.Messaging;

using Sage.Windows.Forms.SyncfusionExtensions;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Tools;

namespace Sage.Windows.Forms.CRE.Controls
{
	public class ComboBoxExt1GridCellRenderer : GridStaticCellRenderer, IMessageFilter
	{
		private WorkingSet _workingSet;

		private ComboDropGridAgent _comboAgent = new ComboDropGridAgent();

		private int _lastActiveRow = -1;

		private int _lastActiveCol = -1;

		// Prefilter message fields
		private const int WM_MOUSEACTIVATE = 0x21;
		private const int WM_NCLBUTTONDOWN = 0x00A1;
		private const int WM_NCRBUTTONDOWN = 0x00A4;
		private const int WM_NCMBUTTONDOWN = 0x00A7;

		private const int WM_LBUTTONDOWN = 0x201;
		private const int WM_RBUTTONDOWN = 0x204;
		private const int WM_MBUTTONDOWN = 0x207;
		private const int WM_MOUSEWHEEL = 0x20A;

		private ComboBoxExt1 _combo;
		private EventHandler _comboSelectionChangeCommitted;
		private EventHandler _comboTextChanged;
		private PopupClosedEventHandler _popupContainerCloseUp;

		private bool _bDrawing;
		private bool _bHandlingChange;
		private bool _bFixupDrawingProblemsAfterEditModeChange;
		private bool _bInMove;

		[DllImport("user32.dll", EntryPoint = "keybd_event")]
		private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);

		[DllImport("user32.dll", EntryPoint = "VkKeyScan", CharSet = CharSet.Unicode)]
		private static extern short VkKeyScan(char ch);

		public ComboBoxExt1GridCellRenderer(GridControlBase grid, ComboBoxExt1GridCellModel cellModel,
			WorkingSet ws)
			: base(grid, cellModel)
		{
			if (cellModel == null)
			{
				throw new ArgumentNullException("cellModel");
			}

			if (grid == null)
			{
				throw new ArgumentNullException("grid");
			}

			this._workingSet = ws;

			// Create our internal combo box
			_combo = new ComboBoxExt1();
			_combo.UseColors = false;
			_comboAgent.InstanceName = Guid.NewGuid().ToString();

			IListDataProvider provider = cellModel.GetProvider();
			if (provider != null)
			{
				_comboAgent.SetDataProvider(_combo, provider);
			}
			grid.Controls.Add(_combo);

			// Do control activation
			try
			{
				_comboAgent.Activate(_workingSet);
			}
			catch (Exception e)
			{
				EventLogger.LogException(e);
			}

			GridDataBoundGrid gridDatabound = grid as GridDataBoundGrid;
			if (gridDatabound != null)
			{
				gridDatabound.Binder.EditModeChanged += new EventHandler(Binder_EditModeChanged);
				gridDatabound.CurrentCellMoving +=
					new GridCurrentCellMovingEventHandler(dbg_CurrentCellMoving);
				gridDatabound.CurrentCellMoved +=
					new GridCurrentCellMovedEventHandler(dbg_CurrentCellMoved);
				gridDatabound.CurrentCellMoveFailed +=
					new GridCurrentCellMoveFailedEventHandler(dbg_CurrentCellMoveFailed);
			}

			this.SetControl(_combo);
			this.SupportsFocusControl = true;
			_combo.Show();
			_combo.Hide();

			// Notify combo box which meta data table to use to initialize itself
			if (provider != null && provider.MetaDataTableName != null &&
				provider.MetaDataTableName.Length > 0 && provider.DefaultValueMember != null &&
				provider.DefaultValueMember.Length > 0)
			{
				MessageTypeDescriptor mtControlInitialize =
					new MessageTypeDescriptor("ControlInitialize");

				mtControlInitialize.ExtendedXml = string.Format(CultureInfo.CurrentCulture,
					"<InitializeParameters InstanceName='{0}' SourceTableName='{1}' MappingName='{2}' />",
					cellModel.ControlInitializerName, provider.MetaDataTableName, provider.DefaultValueMember);

				ws.MessageBoard().SendMessage(mtControlInitialize.Xml, _combo);
			}
		}

		#region Cell renderer stuff

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (_combo != null)
					{
						// Combobox will take care of deactivation of its agents
						_combo.Dispose();
					}

					if (_comboAgent != null)
					{
						_comboAgent.Dispose();
					}

					// Cleanup
					MessageFilterEntryHelper.RemoveMessageFilter(this);
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}


		protected override void OnDraw(Graphics g, Rectangle clientRectangle, int rowIndex, int colIndex, GridStyleInfo style)
		{
			if (Grid.CurrentCell.HasCurrentCellAt(rowIndex, colIndex) &&
				CurrentCell.IsEditing && !CurrentCell.IsInDeactivate)
			{
				try
				{
					_bDrawing = true;

					InitializeCombo(style, clientRectangle, colIndex);

					// calls OnPaint
					if (!_combo.ContainsFocus)
					{
						_combo.Focus();
					}
				}
				finally
				{
					_bDrawing = false;
				}
			}
			else
			{
				// Adjust clientrectangle
				Rectangle innerRectangle = new Rectangle(clientRectangle.Location, clientRectangle.Size);

				// Adjust for button bar
				innerRectangle.Width -= Model.ButtonBarSize.Width;
				// Offset a bit to make it look better
				style.TextMargins.Left = 3;
				base.OnDraw(g, innerRectangle, rowIndex, colIndex, style);

				// Draw combo button
				Rectangle buttonRectangle = GetButtonRectangle(rowIndex, colIndex);
				ControlPaint.DrawComboButton(g,
					buttonRectangle,
					ButtonState.Flat);
			}
		}

		private void PerformLayout()
		{
			if (_combo.NeedLayout)
				using (Graphics g = _combo.CreateGraphics())
				{
					_combo.Layout(g);
				}
		}

		private void InitializeCombo(GridStyleInfo style, Rectangle clientRectangle, int colIndex)
		{
			_combo.Size = clientRectangle.Size;
			_combo.Font = style.GdipFont;
			_combo.Location = clientRectangle.Location;
			_combo.Show();
			_combo.BringToFront();
			_combo.DropDownStyle = style.ExclusiveChoiceList ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
			_combo.AllowNull = false;
			_comboAgent.SetRestoreOnlyIfValid(_combo, false);

			PerformLayout();

			if (Grid is GridDataBoundGrid)
			{
				// Check if we've got custom settings
				GridDataBoundGrid gridGrid = (GridDataBoundGrid)this.Grid;
				if (gridGrid.GridBoundColumns.Count >= colIndex)
				{
					GridBoundColumn column = gridGrid.GridBoundColumns[colIndex - 1];
					if (column.Tag is ComboBoxExt1CustomProperties)
					{
						_combo.AllowNull = ((ComboBoxExt1CustomProperties)column.Tag).AllowNull;
						_comboAgent.SetRestoreOnlyIfValid(_combo, ((ComboBoxExt1CustomProperties)column.Tag).RestoreOnlyIfValid);
					}
				}
			}
		}

		private Rectangle GetButtonRectangle(int rowIndex, int colIndex)
		{
			// Adjust for padding and margins
			GridStyleInfo styleInfo = Grid.Model[rowIndex, colIndex];
			GridCellLayout layout = GetCellLayout(rowIndex, colIndex, styleInfo);

			Rectangle clientRect = GridMargins.RemoveMargins(layout.ClientRectangle, Grid.Model.StyleInfoBordersToMargins(styleInfo));

			return new Rectangle(layout.ClientRectangle.Right - Model.ButtonBarSize.Width,
				clientRect.Top + 1, Model.ButtonBarSize.Width - 1, clientRect.Height - 1);
		}

		#endregion

		#region IGridCellRenderer members

		protected override void OnInitialize(int rowIndex, int colIndex)
		{
			try
			{
				InitializeControl(rowIndex, colIndex, true);
				ConnectControlEvents();
			}
			finally
			{
				base.OnInitialize(rowIndex, colIndex);
			}
		}

		private void InitializeControl(int rowIndex, int colIndex)
		{
			InitializeControl(rowIndex, colIndex, false);
		}

		private void InitializeControl(int rowIndex, int colIndex, bool bForceInitialize)
		{
			// Initialize cell control only once
			if (rowIndex != this._lastActiveRow || colIndex != this._lastActiveCol || bForceInitialize)
			{
				GridStyleInfo styleInfo = this.Grid.Model[rowIndex, colIndex];

				_combo.SelectedValue = styleInfo.CellValue;

				// Make sure this property is updated
				_combo.SavedValue = styleInfo.GetFormattedText(styleInfo.CellValue);
				this.ControlValue = _combo.SelectedValue;
				_combo.ReadOnly = styleInfo.ReadOnly;

				_lastActiveRow = rowIndex;
				_lastActiveCol = colIndex;
			}
		}

		/// <summary>
		/// Changes in EditMode may indicate that the row we're current in has changed. Reset any
		/// info and then update when necessary.
		/// </summary>
		private void Binder_EditModeChanged(object sender, System.EventArgs e)
		{
			// Reset knowledge of save location
			_lastActiveRow = -1;
			_lastActiveCol = -1;

			if (_bHandlingChange)
			{
				// Signal that post processing needs to occur.
				// When we're dealing with a new row moving to detail mode and this combo currently
				// has focus, the initial drawing of 1 character is placed in the original location
				// if we're in GridDropDownList style. We will fix this later in OnTextChanged.
				GridModelDataBinder modelDataBinder = sender as GridModelDataBinder;
				if (modelDataBinder != null && modelDataBinder.IsAddNew)
				{
					_bFixupDrawingProblemsAfterEditModeChange = true;
				}
			}
		}

		private void ConnectControlEvents()
		{
			if (_comboSelectionChangeCommitted == null)
			{
				_comboSelectionChangeCommitted = new EventHandler(Combo_SelectionChangeCommitted);
				_combo.SelectionChangeCommitted += this._comboSelectionChangeCommitted;
			}

			if (_comboTextChanged == null)
			{
				this._comboTextChanged = new EventHandler(Combo_TextChanged);
				_combo.TextChanged += this._comboTextChanged;
			}

			if (this._popupContainerCloseUp == null)
			{
				this._popupContainerCloseUp = new PopupClosedEventHandler(PopupContainer_CloseUp);
				_combo.PopupContainer.CloseUp += this._popupContainerCloseUp;
			}
		}

		private void DisconnectControlEvents()
		{
			if (_comboSelectionChangeCommitted != null)
			{
				_combo.SelectionChangeCommitted -= this._comboSelectionChangeCommitted;
				_comboSelectionChangeCommitted = null;
			}

			if (_comboTextChanged != null)
			{
				_combo.TextChanged -= this._comboTextChanged;
				_comboTextChanged = null;
			}

			if (this._popupContainerCloseUp != null)
			{
				_combo.PopupContainer.CloseUp -= this._popupContainerCloseUp;
				this._popupContainerCloseUp = null;
			}
		}

		protected override bool OnSaveChanges()
		{
			if (CurrentCell.IsModified)
			{
				if (Grid.Focus())
				{
					// Transfer the text field string into the model
					GridStyleInfo styleInfo = Grid.Model[RowIndex, ColIndex];
					styleInfo.CellValue = _combo.SelectedValue;

					return true;
				}

				// This is a hack
				// This scenario matches the following steps:
				//   1) Press alt+down, popup opens
				//   2) using up/Down arrow keys highlight another item
				//   3) to close popup press alt and then enter (possibly down/up arrow first and then alt and enter).
				//      We're seeing that after this sequence the cell textbox is hidden.
				//   4) if it's a new cell (empty cell) then at this point the user had NOT entered any text and 
				//      so now the cell is empty
				//   5) if it's NOT a new cell (has text) then we catch when user enters first character and we reset
				//      the MaskedEdit with the correct text and lay it out.

				// Bring the combo back and give it focus
				_combo.Focus();
				_combo.Show();
				_combo.BringToFront();

				// Restore the cell's value when the text has been emptied
				if (_combo.TextBox.Text == string.Empty)
				{
					GridStyleInfo cellStyle = Grid.Model[RowIndex, ColIndex];
					_combo.SelectedValue = cellStyle.CellValue;
					_combo.Text = cellStyle.GetFormattedText(cellStyle.CellValue);
				}

				// filter for scenario of in progress movement (e.g. current cell moving)
				if (_bInMove)
				{
					_combo.CausesValidation = false;
				}
			}

			return false;
		}

		private void dbg_CurrentCellMoveFailed(object sender, GridCurrentCellMoveFailedEventArgs e)
		{

			this._bInMove = false;

			// Reset
			this._combo.CausesValidation = true;
		}

		private void dbg_CurrentCellMoved(object sender, GridCurrentCellMovedEventArgs e)
		{
			this._bInMove = false;

			this._combo.CausesValidation = true;
		}

		private void dbg_CurrentCellMoving(object sender, GridCurrentCellMovingEventArgs e)
		{
			this._bInMove = true;

		}

		protected override void OnRejectChanges()
		{
			// Reset the valid value
			base.OnRejectChanges();

			// Initialize control 
			GridStyleInfo styleInfo = Grid.Model[RowIndex, ColIndex];
			_combo.SelectedValue = styleInfo.CellValue;

			// Set text to this NOW! else parent will be drawing with new selected text
			_combo.Text = styleInfo.GetFormattedText(styleInfo.CellValue);
		}

		protected override void OnDeactived(int rowIndex, int colIndex)
		{
			if (_combo.Visible)
			{
				_combo.Hide();
				Grid.Focus();
			}

			DisconnectControlEvents();

			MessageFilterEntryHelper.RemoveMessageFilter(this);
		}

		protected override void OnActivated()
		{
			base.OnActivated();

			InitializeControl(CurrentCell.RowIndex, CurrentCell.ColIndex);

			ConnectControlEvents();

			MessageFilterEntryHelper.AddMessageFilter(this, false);
		}

		protected override void OnBeginEdit()
		{
			if (!Initalized)
			{
					Initialize(CurrentCell.RowIndex, CurrentCell.ColIndex);
			}
			else
			{
				// Do initialization steps every time BeginEdit is called.
				InitializeControl(CurrentCell.RowIndex, CurrentCell.ColIndex);

				ConnectControlEvents();
			}
			MessageFilterEntryHelper.AddMessageFilter(this, false);
			
			base.OnBeginEdit();
		}

		protected override bool IsDroppedDown
		{
			get { return _combo.DroppedDown; }
		}

		protected override void NotifyCurrentCellChanged()
		{
			base.NotifyCurrentCellChanged();
		}

		#endregion

		protected override bool OnValidate()
		{
			// Since we're using a validation agent, use a rule to check if the value for our
			// cell is valid.
			if (CurrentCell.IsModified)
			{
				if (!ValidateString(ControlText))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Accepts null or empty text. Text that is not in the list is rejected when the combo
		/// is a drop-down list.
		/// </summary>
		public override bool ValidateString(string text)
		{
			// always accept string.empty or null
			if ((text == null) || (text.Length == 0))
			{
				return true;
			}

			// If not an exact match and combo style is DropDownList, then disallow
			int index = _combo.FindItem(text);
			if (index == -1 && _combo.DropDownStyle == ComboBoxStyle.DropDownList)
			{
				return false;
			}
			
			return base.ValidateString(text);
		}

		protected override void OnCloseDropDown(PopupCloseType reason)
		{
			// Do nothing
		}

		#region Public properties
		
		public string DisplayMember
		{
			get
			{
				return this._combo.ListControl.DisplayMember;
			}
		}

		public string ValueMember
		{
			get
			{
				return this._combo.ListControl.ValueMember;
			}
		}

		#endregion

		#region Combo events

		private void Combo_SelectionChangeCommitted(object sender, System.EventArgs e)
		{
			if (!_bDrawing && !_comboAgent.IsRequeryingDataSource)
			{
				// Make sure we are in edit mode, else call begin edit
				if (!CurrentCell.IsEditing)
				{
					CurrentCell.BeginEdit();
				}

				// Signal model that we've got a new valid value 
				CurrentCell.IsModified = true;
				this.NotifyCurrentCellChanged();

				// Notify combo agent
				this.ControlValue = _combo.SelectedValue;
			}
		}

		private void PopupContainer_CloseUp(object sender, PopupClosedEventArgs e)
		{
			if (e.PopupCloseType == PopupCloseType.Done)
			{
				// Signal model that we've got a new valid value 
				CurrentCell.IsModified = true;
				this.NotifyCurrentCellChanged();

				// Notify combo agent
				this.ControlValue = _combo.SelectedValue;
			}
		}

		private void Combo_TextChanged(object sender, System.EventArgs e)
		{
			// Skip drawing and requerying
			if (_bDrawing || _comboAgent.IsRequeryingDataSource) return;

			// Ignore even after we filter for _combo.Focused. This event might be triggered by
			// different code paths than text change in _combo. We still need to ignore it now
			// that the focus is switched back.
			if (!_combo.Focused) return;

			try
			{
				_bHandlingChange = true;
				_bFixupDrawingProblemsAfterEditModeChange = false;

				// Ensure we are in edit mode
				if (!CurrentCell.IsEditing)
				{
					CurrentCell.BeginEdit();
				}

				// Check if we can actually make a change
				if (!NotifyCurrentCellChanging())
				{
					// We can't make the change, so restore our text
					CurrentCell.SuspendEvents();
					InitializeControlText(StyleInfo.CellValue);
					CurrentCell.IsModified = false;
					_combo.ReadOnly = true;

					CurrentCell.ResumeEvents();

					return;
				}

				// Notify DataBinding engine and let it take care of refreshing correctly
				NotifyCurrentCellChanged();

				// Notify editor control that the value might have changed
				this.ControlValue = _combo.SelectedValue;

				// Update model text so modified value it consistent.
				Model.SetActiveText(RowIndex, ColIndex, _combo.Text);

				// Signal the cell model that we have a new pending value. This will update the cell
				// UI to look like it's in modified state.
				CurrentCell.IsModified = true;

				if (_bFixupDrawingProblemsAfterEditModeChange)
				{
					// Repaint the column
					Grid.InvalidateRange(GridRangeInfo.Col(this.CurrentCell.ColIndex));

					// Nudge the text box size to force it to lay out again
					Size savedSize = _combo.TextBox.Size;
					_combo.TextBox.Size = new Size(_combo.TextBox.Width + 1, _combo.TextBox.Height);
					_combo.TextBox.Size = savedSize;
				}
			}
			finally
			{
				_bHandlingChange = false;
			}
		}

		#endregion

		#region PreFilterMessage stuff

		protected override void OnClick(int rowIndex, int colIndex, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left && Grid.CurrentCell.HasCurrentCellAt(rowIndex, colIndex))
			{
				GridCellLayout cellLayout = this.GetCellLayout(rowIndex, colIndex, Grid.Model[rowIndex, colIndex]);

				Point point = new Point(e.X, e.Y);
				bool isPointInClientRectangle = cellLayout.ClientRectangle.Contains(point);
				bool shouldActivateCurrentCell = false;

				// Is this click inside the control and is allowed to activate current cell.
				if (isPointInClientRectangle &&
					(Grid.Model.Options.ActivateCurrentCellBehavior & GridActivateOption.SingleMouseClick) != 0 ||
					(Grid.Model.Options.ActivateCurrentCellBehavior & GridActivateOption.AlwaysInEditMode) != 0)
				{
					shouldActivateCurrentCell = true;
				}

				if (shouldActivateCurrentCell)
				{
					bool isPointInButtonRectangle = false;

					// Did we hit the dropbutton in the cell, then we should drop the list down.
					if (this.GetButtonRectangle(rowIndex, colIndex).Contains(point))
					{
						isPointInButtonRectangle = true;
					}

					CurrentCell.BeginEdit();

					if (isPointInButtonRectangle)
					{
						InitializeCombo(Grid.Model[rowIndex, colIndex], cellLayout.ClientRectangle, colIndex);
						_combo.DroppedDown = true;
					}
				}
			}

			base.OnClick(rowIndex, colIndex, e);

		}

		protected override void OnDoubleClick(int rowIndex, int colIndex, MouseEventArgs e)
		{
			GridCellLayout cellLayout = GetCellLayout(rowIndex, colIndex, Grid.Model[rowIndex, colIndex]);

			bool isPointInClientRectangle = cellLayout.ClientRectangle.Contains(new Point(e.X, e.Y));
			bool shouldActivateCurrentCell = false;

			// Is this double-click inside the control, then we're allowed to activate current cell.
			if (isPointInClientRectangle
				&&
				(Grid.Model.Options.ActivateCurrentCellBehavior & GridActivateOption.DoubleMouseClick) != 0
				||
				(Grid.Model.Options.ActivateCurrentCellBehavior & GridActivateOption.AlwaysInEditMode) != 0)
			{
				shouldActivateCurrentCell = true;
			}

			if (shouldActivateCurrentCell)
			{
				CurrentCell.BeginEdit();
			}

			base.OnDoubleClick(rowIndex, colIndex, e);
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			bool isControlDown = (Control.ModifierKeys & Keys.Control) != 0;
			bool isAltDown = (Control.ModifierKeys & Keys.Alt) != 0;

			if (!e.Handled && !isControlDown && !isAltDown)
			{
				if (!char.IsControl(e.KeyChar) &&
					!this.IsReadOnly() &&
					SupportsFocusControl)
				{
					if (!CurrentCell.HasControlFocus)
					{
						// Edit / enter edit mode
						if (CurrentCell.IsEditing)
						{
							// We don't want the grid to stay focussed. Get focus back, then
							// resend key to cell.
							Form form = this._combo.FindForm();
							if (form != null)
							{
								form.Focus();
							}
							this.Grid.BringToFront();
							this._combo.BringToFront();

							this._combo.Focus();

							Trace.WriteLine("Re-pressing key");
							// Re-press the key that just got filtered by DropDownStyle = DropDown.
							// In this only one
							PressKey(e.KeyChar, false);
						}
						else if (CurrentCell.BeginEdit())
						{
							// Make sure textbox is visible
							_combo.Visible = true;

							_combo.Focus();

							// Select all of the text and position textbox to end. This way the first key pressed
							// will overtype the existing text
							if (this._combo.DropDownStyle == ComboBoxStyle.DropDown)
							{
								_combo.TextBox.SelectionStart = 0;
								_combo.TextBox.SelectionLength = _combo.TextBox.Text.Length;
							}

							// Re-press the key that just got filtered by DropDownStyle = DropDown.
							// In this only one
							PressKey(e.KeyChar, false);
						}

						e.Handled = true;
					}
				}
				else if (e.KeyChar == Convert.ToChar(Keys.Escape, CultureInfo.CurrentCulture))
				{
					if (CurrentCell.IsModified)
					{
						CurrentCell.RejectChanges();
						CurrentCell.CancelEdit();
						CurrentCell.Refresh();
						CurrentCell.ScrollInView();
						e.Handled = true;
					}
					else
					{
						CurrentCell.CancelEdit();
					}

					// If we're in always in edit mode, then should reenter edit mode
					if ((Grid.Model.Options.ActivateCurrentCellBehavior & GridActivateOption.AlwaysInEditMode) != 0)
					{
						CurrentCell.BeginEdit();
					}
				}
			}

			base.OnKeyPress(e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (!e.Handled && Control.ModifierKeys == Keys.None)
			{
				if (!char.IsControl(Convert.ToChar(e.KeyValue)) || e.KeyCode == Keys.Back)
				{
					// F1 - F9: F2 resets content, open the time combobox
					if (e.KeyCode >= Keys.F1 && e.KeyCode <= Keys.F9)
					{
						if (e.KeyCode == Keys.F2)
						{
							e.Handled = true;
							if (CurrentCell.IsEditing)
							{
								// End editing
								CurrentCell.EndEdit();
								return;
							}
							else if (CurrentCell.BeginEdit())
							{
								_combo.Focus();
								return;
							}
						}
						else if (CurrentCell.BeginEdit())
						{
							GridCellLayout cellLayout = GetCellLayout(RowIndex, ColIndex,
								Grid.Model[RowIndex, ColIndex]);

							InitializeCombo(Grid.Model[RowIndex, ColIndex], cellLayout.ClientRectangle, ColIndex);

							_combo.Focus();

							// Re-press the key that just got triggered without any modifiers
							PressKey(Convert.ToChar(e.KeyValue), true);
							return;
						}
					}
					else
					{
						switch (e.KeyCode)
						{
							case Keys.Delete:
							case Keys.Back:
							{
								if (Control.ModifierKeys == Keys.Alt)
								{
									return;
								}

								// Only handle the delete when nothing but this cell is selected
								GridRangeInfoList selectedRanges = Grid.Model.Selections.Ranges;
								if (Control.ModifierKeys != Keys.None ||
									(selectedRanges.Count != 0 &&
									(selectedRanges.Count != 1 || !(selectedRanges[0] == GridRangeInfo.Cell(RowIndex, ColIndex)))))
								{
									return;
								}

								if (!this.IsReadOnly() && _combo.AllowNull && !IsDroppedDown && this.OnDeleting())
								{
									if (Grid.RaiseCurrentCellDeleting())
									{
										if (!CurrentCell.IsEditing)
										{
											CurrentCell.BeginEdit();
										}

										// Do action
										_combo.Text = string.Empty;
										CurrentCell.ScrollInView();
									}
								}
								e.Handled = true;
								return;
							}
							case Keys.End:
							{
								if (Control.ModifierKeys != Keys.None) return;
								if (CurrentCell.HasControlFocus) return;
								if (!_combo.Enabled) return;
								if (!CurrentCell.BeginEdit()) return;
								if (_combo.DropDownStyle != ComboBoxStyle.DropDown) return;
								
								CurrentCell.HasControlFocus = true;
								_combo.TextBox.SelectionStart = _combo.TextBox.Text.Length;
								_combo.TextBox.SelectionLength = 0;
								CurrentCell.ScrollInView();
								e.Handled = true;

								return;
							}
							case Keys.Home:
							{
								if (Control.ModifierKeys != Keys.None) return;
								if (CurrentCell.HasControlFocus) return;
								if (!_combo.Enabled) return;
								if (!CurrentCell.BeginEdit()) return;
								if (_combo.DropDownStyle != ComboBoxStyle.DropDown) return;
								
								CurrentCell.HasControlFocus = true;
								_combo.TextBox.SelectionStart = 0;
								_combo.TextBox.SelectionLength = 0;
								CurrentCell.ScrollInView();
								e.Handled = true;

								return;
							}
						}
					}
				}
			}
			else if (!e.Handled && Control.ModifierKeys == Keys.Alt && e.KeyCode == Keys.Down)
			{
				// Alt+down: Open up popup list
				if (CurrentCell.BeginEdit())
				{
					e.Handled = true;

					// Initialize popup
					GridCellLayout cellLayout = GetCellLayout(RowIndex, ColIndex, Grid.Model[RowIndex, ColIndex]);
					InitializeCombo(Grid.Model[RowIndex, ColIndex], cellLayout.ClientRectangle, ColIndex);
					_combo.Focus();

					// Re-press the key that just got triggered without any modifiers
					PressKey(Convert.ToChar(e.KeyValue), true);
					return;
				}
			}
			else if (!e.Handled && Control.ModifierKeys == Keys.Control &&
				e.KeyCode == Keys.V && CurrentCell.HasControlFocus &&
				_combo.DropDownStyle == ComboBoxStyle.DropDown)
			{
				// Our Control handles Paste. We don't want the grid to handle this and copy all the
				// clipboard items to the grid.

				// Note: also bubbles up to treegrid
				e.Handled = true;
			}
		}


		private static void PressKey(char keyCode, bool bIsRawKeyboardKey)
		{
			if (!bIsRawKeyboardKey && char.IsLetter(keyCode))
			{
				string originalKey = new string(keyCode, 1);
				string upperCaseKey = originalKey.ToUpper(CultureInfo.CurrentCulture);
				keyCode = upperCaseKey[0];
			}


			byte virtualKey;
			if (bIsRawKeyboardKey)
			{
				virtualKey = Convert.ToByte(keyCode);
			}
			else
			{
				short keyScan = VkKeyScan(keyCode);
				if (keyScan == -1)
				{
					return;
				}
				virtualKey = (byte)(keyScan & 0xFF);
			}

			keybd_event(virtualKey, 0x45, 0x1, new UIntPtr(0));
			keybd_event(virtualKey, 0x45, 0x1 | 0x2, new UIntPtr(0));
		}

		#endregion

		#region Copy Paste Cut implementation

		public override bool CanCopy()
		{
			return true;
		}

		public override bool CanCut()
		{
			return _combo.IsCutEnabled();
		}

		public override bool Cut()
		{
			if (this.CanCut())
			{
				_combo.Cut();
				return true;
			}
			return false;
		}

		public override bool CanPaste()
		{
			return _combo.IsPasteEnabled();
		}

		public override bool Paste()
		{
			if (this.CanPaste())
			{
				_combo.Paste();
				return true;
			}
			return false;
		}

		#endregion

		#region IMessageFilter Members

		[SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
		public bool PreFilterMessage(ref Message m)
		{
			if (!_combo.Visible || !CurrentCell.IsEditing || CurrentCell.IsInDeactivate)
			{
				return false;
			}

			if (m.Msg == WM_MOUSEACTIVATE || // mouse enters window
				m.Msg == WM_LBUTTONDOWN || m.Msg == WM_RBUTTONDOWN ||
				m.Msg == WM_MBUTTONDOWN || m.Msg == WM_MOUSEWHEEL ||
				m.Msg == WM_NCLBUTTONDOWN || m.Msg == WM_NCRBUTTONDOWN ||
				m.Msg == WM_NCMBUTTONDOWN)
			{
				Control c = Control.FromHandle(m.HWnd);
				if (_combo.Equals(c))
				{
					return false;
				}

				if (!IsRelatedControl(c, true))
				{
					if (!CurrentCell.IsInEndEdit)
					{
						try
						{
							CurrentCell.EndEdit();
						}
						catch (Exception)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		public override bool IsRelatedControl(Control control, bool askPopupParent)
		{
			if (!_combo.Visible || !CurrentCell.IsEditing)
			{
				return false;
			}

			if (control == _combo || this._combo.Contains(control) ||
				control == this._combo.Parent ||
				control == this._combo.PopupControl ||
				this._combo.PopupControl.Contains(control))
			{
				return true;
			}

			if (askPopupParent && control != null && _combo.Parent != null)
			{
				if (control == _combo.Parent || _combo.Parent.Contains(control))
				{
					return true;
				}
			}

			return false;
		}

		#endregion
	}
}
