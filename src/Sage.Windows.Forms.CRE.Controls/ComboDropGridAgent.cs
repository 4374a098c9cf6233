/*
 * Turns each extended ComboBoxExt1 into a multi-column drop-down grid bound to an
 * IListDataProvider, and keeps each grid's sorting, sizing, validation and refresh in step with
 * the combo and its provider. Designer properties are stored in hashtables keyed by control.
 * OnActivate first resolves providers named in the working set, then attaches every combo that has
 * a provider, subscribes once per distinct provider, and activates a best-fit agent through an
 * adapter it publishes in the working set. Each attached combo gets a new GridListControl, mapped
 * back to its combo through _comboBoxesByGridList. Sort state is keyed by the inner GridControl.
 * The drop-down handler recomputes hidden columns, widths, header height and list height before
 * the list shows, and a provider requery rebinds the grid and restores the combo's saved value.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Drawing;
using Sage.AOF;
using Sage.Windows.Forms.AOF;
using Sage.Windows.Forms.AOF.MINOVIO;
using Sage.Windows.Forms.SyncfusionExtensions;
using Sage.Windows.Forms.Controls;
using Sage.Diagnostics;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Tools;
using Syncfusion.Windows.Forms.Grid.GridDataGrouping;

namespace Sage.Windows.Forms.CRE.Controls {
	/// <summary>
	/// Each ProvideProperty name matches a Get/Set pair below, which the designer offers on
	/// controls that CanExtend accepts; only ComboBoxExt1 is accepted.
	/// </summary>
	[ProvideProperty("ValueMember", typeof(Control))]
	[ProvideProperty("DataProvider", typeof(Control))]
	[ProvideProperty("DataProviderName", typeof(Control))]
	[ProvideProperty("RestoreOnlyIfValid", typeof(Control))]
	public class ComboDropGridAgent : Agent, IExtenderProvider {
		/// <summary>
		/// Pixel height used when the grid has no rows, and as the fallback in SetDropDownHeight.
		/// </summary>
		private const int defaultDroppedHeight = 120;

        /// <summary>
        /// Maps each GridListControl made in SetCommonComboBoxProperties to its combo. Every attach
        /// creates a new grid, so the Add there never meets an existing key.
        /// </summary>
        private Hashtable _comboBoxesByGridList = new Hashtable();
        /// <summary>
        /// Starting value of the summed drop-down width in SetColumnAndDroppedWidths.
        /// </summary>
        private const int bordersWidth = 4;
        /// <summary>
        /// Extra header width reserved for the sort glyph when measuring header text.
        /// </summary>
        private const int sortIndicatorWidth = 20;
        
        /// <summary>
        /// Distinct providers gathered in OnActivate, so one provider shared by several combos is
        /// subscribed to once per activation.
        /// </summary>
        private ArrayList _allProviders = new ArrayList();
        /// <summary>
        /// Sort column and direction are keyed by the inner GridControl; a grid with no entry reads
        /// as column 1, ascending.
        /// </summary>
        private Hashtable _sortColumnForGrid = new Hashtable();
        private Hashtable _sortDirectionForGrid = new Hashtable();
        /// <summary>
        /// SelectedValue captured when a combo drops down, put back by
        /// ListControl_DisplayMemberChanged.
        /// </summary>
        private Hashtable _cachedSelectedValues = new Hashtable();

        /// <summary>
        /// The adapter collects attached combos; the best-fit agent finds it by the working-set
        /// name set in OnActivate.
        /// </summary>
        private ComboBoxExt1BestFitAdapter _bestFitAdapter = new ComboBoxExt1BestFitAdapter();
		private Sage.Windows.Forms.AOF.MINOVIO.BestFitAgent _bestFitAgent = new Sage.Windows.Forms.AOF.MINOVIO.BestFitAgent();

		/// <summary>
		/// Extender property storage keyed by control; a control with no entry reads back as null.
		/// </summary>
		private Hashtable _valueMembers = new Hashtable();
		private Hashtable _dataProviders = new Hashtable();
		private Hashtable _dataProviderNames = new Hashtable();
		private Hashtable _restoreOnlyIfValid = new Hashtable();
        /// <summary>
        /// Controls that suppress provider validation in Combo_Validating while one of them has
        /// focus.
        /// </summary>
        private ICollection _collectionSuperTargetControls;

        public ComboDropGridAgent() {
        }

		/// <summary>
		/// Named providers must be resolved first, so that the attach loop below sees them in
		/// _dataProviders. A name whose working-set value is null removes the combo's provider, and
		/// that combo is then not attached.
		/// </summary>
		protected override void OnActivate() {
			// handle retained combos
			foreach (object o in _dataProviderNames.Keys)
				SetDataProvider((ComboBoxExt1) o, workingSet.GetValue((string) _dataProviderNames[o]));

			// handle all combos
			ComboBoxExt1 combo;
			// SetDataProvider never stores null, so each key here has a provider and
			// AttachComboBox's null check passes.
			foreach (object o in _dataProviders.Keys) {
				combo = (ComboBoxExt1) o;
				AttachComboBox(combo); 
				if (!_allProviders.Contains(_dataProviders[o]))
					_allProviders.Add(_dataProviders[o]);
			}

            // Runs after the loop so that every collected provider is already in _allProviders.
            AttachToProviderEvents();

			// handle bestfit stuff...
			// use an adapter to give the bestFit agent what it wants
			string adapterName = InstanceName + "bestFitAdapter";
			workingSet.SetValue(adapterName, _bestFitAdapter);
			_bestFitAgent.BestFitAdapterName = adapterName;
			_bestFitAgent.Activate(workingSet);
		}

        /// <summary>
        /// The grid must exist before SetComboDataSource, which casts ListControl to
        /// GridListControl. A combo with no provider throws at the validation line, after its grid
        /// has already been created and registered.
        /// </summary>
        public void AttachComboBox(ComboBoxExt1 combo) {
			SetCommonComboBoxProperties(combo);

			IListDataProvider provider = GetDataProvider(combo);
            ArgumentValidator.ValidateNonNullReference(provider, "DataProvider", combo.Name);
			SetComboDataSource(combo, provider);
			AddEventHandlers(combo);
			_bestFitAdapter.AddComboBox(combo);
			// Records the current text as the value that RestoreSavedValue brings back after a
			// provider requery.
			combo.SavedValue = combo.Text;
		}

		#region Combo Set Up Methods
		/// <summary>
		/// The grid serves as both list and popup, sits on the combo's parent at the combo's
		/// location, and starts as wide as the drop-down plus three 3D border widths, at the
		/// default height.
		/// </summary>
		private void SetCommonComboBoxProperties(ComboBoxExt1 comboBox) {
			GridListControl dropDownList = new GridListControl();
			comboBox.ListControl = dropDownList;
			comboBox.PopupControl = dropDownList;
			_comboBoxesByGridList.Add(dropDownList, comboBox);
			dropDownList.Parent = comboBox.Parent;
			dropDownList.Size =
				new Size(comboBox.DropDownWidth + SystemInformation.Border3DSize.Width * 3, defaultDroppedHeight);
			dropDownList.Location = comboBox.Location;
			dropDownList.Name = "grid" + comboBox.Name;
			
			SetCommonListControlStyle(dropDownList);
		}
		
		/// <summary>
		/// Scrollbars start disabled; Combo_DropDown switches them to Automatic after the first
		/// sizing pass. The "ColumnHeaderCell" model registered here is the cell type
		/// Grid_PrepareViewStyleInfo gives the sorted column.
		/// </summary>
		private static void SetCommonListControlStyle(GridListControl gridControl) {
			gridControl.MultiColumn = true;
			gridControl.AutoSizeColumns = true;
			gridControl.AllowResizeColumns = true;
			gridControl.TableStyle.WrapText = false;
			gridControl.Grid.VScrollBehavior = GridScrollbarMode.Disabled;
			gridControl.Grid.HScrollBehavior = GridScrollbarMode.Disabled;
			gridControl.Grid.AllowSelection =
				GridSelectionFlags.Row |
				GridSelectionFlags.Table |
				GridSelectionFlags.Cell |
				GridSelectionFlags.Multiple |
				GridSelectionFlags.Shift |
				GridSelectionFlags.Keyboard |
				GridSelectionFlags.AlphaBlend;
			gridControl.Grid.CellModels.Add("ColumnHeaderCell", new GridSortColumnHeaderCellModel(gridControl.Grid.Model));
		}

		/// <summary>
		/// The grid is renamed after the provider's metadata table, or given an empty name.
		/// </summary>
		private void SetComboDataSource(ComboBoxExt1 combo, IListDataProvider dataProvider) {
			GridListControl gridList = (GridListControl)combo.ListControl;
			
			if (dataProvider.MetaDataTableName.Length > 0)
				gridList.Name = dataProvider.MetaDataTableName;
			else
				gridList.Name = "";
			
			SetListControlDataSource(gridList, dataProvider);

			// Without a provider default, the display member is the first visible grid column,
			// mapped to table column i-1 because grid column 0 is the row header. Example: columns
			// Id (hidden) and Name give Name. If every column is hidden, column 0's name is kept.
			string displayMember = "";
			if (dataProvider.GridDataSource != null && dataProvider.GridDataSource.Columns.Count > 0) {
				if (dataProvider.DefaultDisplayMember == null || dataProvider.DefaultDisplayMember.Length == 0) {
					displayMember = dataProvider.GridDataSource.Columns[0].ColumnName;
					for (int i = 1; i <= gridList.Grid.ColCount; i++) {
						if (!gridList.Grid.Cols.Hidden[i]) {
							displayMember = dataProvider.GridDataSource.Columns[i - 1].ColumnName;
							break;
						}
					}
				}
				else
					displayMember = dataProvider.DefaultDisplayMember;
			}
			
			// A ValueMember set on the combo overrides the provider's default value member.
			string valueMember = dataProvider.DefaultValueMember;
			string valueMemberFromCombo = GetValueMember(combo);
			if (valueMemberFromCombo != null && valueMemberFromCombo.Length > 0)
				valueMember = valueMemberFromCombo;
			
			// Starts sorted ascending on the display member. The sort column is the table index
			// plus one for the row-header column, so Name at table index 1 becomes grid column 2.
			SetDataSort(gridList, displayMember, ListSortDirection.Ascending);
			SetSortColumn(gridList.Grid, dataProvider.GridDataSource.Columns.IndexOf(displayMember) + 1);

            gridList.DisplayMember = displayMember;
            gridList.ValueMember = valueMember;
        }

		/// <summary>
		/// Wraps the table in a SortableDataView and installs the provider's comparer for each
		/// column that has one; columns without one keep the view's default ordering.
		/// </summary>
		private static void SetListControlDataSource(GridListControl gridList, IListDataProvider dataProvider) {
			DataTable table = dataProvider.GridDataSource;
			SortableDataView dataView = new SortableDataView(new DataView(table));
			
			// apply comparers
			IComparer comparer;
			foreach (DataColumn column in table.Columns) {
				comparer = dataProvider.GetComparer(column.ColumnName);
				if (comparer != null)
					dataView.SetComparer(column.ColumnName, comparer);
			}
			
			gridList.DataSource = dataView;
			SetHiddenColumns(dataProvider, gridList);
		}
		
		/// <summary>
		/// Hides exactly the columns listed in HiddenColumns and shows the rest; a null list shows
		/// all. Only columns whose state differs are written, and the result is true if any was.
		/// </summary>
		private static bool SetHiddenColumns(IListDataProvider dataProvider, GridListControl gridList) {
			bool somethingChanged = false;
			bool setHiddenTo;
			foreach (DataColumn column in dataProvider.GridDataSource.Columns) {
				setHiddenTo = false;
				if (dataProvider.HiddenColumns != null && dataProvider.HiddenColumns.Contains(column.ColumnName))
					setHiddenTo = true;
				if (gridList.Grid.Cols.Hidden[column.ColumnName] != setHiddenTo) {
					somethingChanged = true;
					gridList.Grid.Cols.Hidden[column.ColumnName] = setHiddenTo;
				}
			}
			return somethingChanged;
		}

        /// <summary>
        /// Each visible column's width is clamped between a default width and a maximum width, both
        /// measured from provider character counts, and is then raised to at least the header
        /// width; hidden columns get 0. If the total is narrower than the combo, the last visible
        /// column absorbs the difference. Example: combo 200, columns 60 and 80 plus 4 border gives
        /// 144, so the last column becomes 136 and the total becomes 200.
        /// </summary>
        private void SetColumnAndDroppedWidths(ComboBoxExt1 combo) {
            GridListControl gridList = (GridListControl) combo.ListControl;
            ArrayList columnWidths = new ArrayList(gridList.Grid.ColCount);
            int totalComboWidth = bordersWidth;
            int minimumLastColumnWidth = 0;
            IListDataProvider dataProvider = GetDataProvider(combo);

            // needed to tell where the focus rectangle borders lie
            Graphics g = gridList.CreateGraphics();
            for (int col = 1; col <= gridList.Grid.ColCount; ++col) {
                int columnWidth = 0;
                
                if (!gridList.Grid.Model.Cols.Hidden[col]) {
                    // minimum is the default
                    int defaultWidth = minimumLastColumnWidth = GetDefaultColumnWidth(gridList, dataProvider, col, g);
                    int maxWidth = Math.Max(GetMaxRequiredColumnWidth(gridList, dataProvider, col, g), defaultWidth);
                    columnWidth = gridList.Grid.GetColWidth(col);

                    // maxWidth is at least defaultWidth, so it is 0 only when both limits are 0,
                    // and then no upper clamp applies.
                    if (columnWidth > maxWidth && maxWidth > 0)
                        columnWidth = maxWidth;
                    else if (columnWidth < defaultWidth)
                        columnWidth = defaultWidth;

                    // Header width wins over both limits, so a long heading is never clipped by
                    // the provider's maximum.
                    int headerWidth = GetHeaderColumnWidth(gridList, col, g);
                    if (columnWidth < headerWidth)
                        columnWidth = headerWidth;

                    totalComboWidth += columnWidth;
                }
                columnWidths.Add(columnWidth);
            }
            g.Dispose();

            if (totalComboWidth < combo.Width) {
                AdjustLastColumnWidth(columnWidths, combo.Width - totalComboWidth, minimumLastColumnWidth);
                totalComboWidth = combo.Width;
            }

            int scrollBarWidth = SystemInformation.VerticalScrollBarWidth;
            // Width for a vertical scroll bar is added when the rows need more height than the
            // screen leaves below the combo, the same test SetDropDownHeight uses.
            if (NeedVerticalScrollBar(combo, gridList))
                totalComboWidth += scrollBarWidth;
            else if (totalComboWidth > gridList.Width)
                combo.DropDownWidth = gridList.Width = totalComboWidth + scrollBarWidth;

            combo.DropDownWidth = gridList.Width = totalComboWidth;

            // Grid columns are 1-based, so list index i holds the width of column i+1, including
            // zeros for hidden columns.
            for (int i = 0; i < columnWidths.Count; ++i)
                gridList.Grid.SetColWidth(i + 1, i + 1, (int)columnWidths[i]);
        }

		/// <summary>
		/// Uses 'W', a wide glyph, repeated the provider's maximum character count for the column
		/// keyed by its row-0 header text.
		/// </summary>
		private static int GetMaxRequiredColumnWidth(GridListControl gridList, IListDataProvider provider, int nCol, Graphics g) {
			return GetColumnWidthForChar('W', gridList, provider.GetMaxColumnWidth(gridList.Grid.Model[0, nCol].Text), g);
		}
		
		/// <summary>
		/// Uses '0' repeated the provider's default character count for the column.
		/// </summary>
		private static int GetDefaultColumnWidth(GridListControl gridList, IListDataProvider provider, int nCol, Graphics g) {
			return GetColumnWidthForChar('0', gridList, provider.GetDefaultColumnWidth(gridList.Grid.Model[0, nCol].Text), g);
		}
		
		/// <summary>
		/// A count of zero or less measures nothing and returns 0. Example: c 'W' and strLen 3
		/// measure "WWW" in the grid font.
		/// </summary>
		private static int GetColumnWidthForChar(Char c, GridListControl gridList, int strLen, Graphics g) {
			int minWidth = 0;
			if (strLen > 0) {
				String testMinStr = new String(c, strLen);
				minWidth = Convert.ToInt32(g.MeasureString(testMinStr, gridList.Font).Width);
			}
			return minWidth;
		}

        /// <summary>
        /// Measured with the header's own view font, including any heading text set in
        /// Grid_PrepareViewStyleInfo, plus room for the sort glyph.
        /// </summary>
        private static int GetHeaderColumnWidth(GridListControl gridList, int colIndex, Graphics g) {
            GridStyleInfo headerStyle = gridList.Grid.GetViewStyleInfo(0, colIndex);
            return Convert.ToInt32(g.MeasureString(headerStyle.Text, (Font)headerStyle.GdipFont).Width) +sortIndicatorWidth;
        }

        /// <summary>
        /// Finds the last column with a positive width, or the final index if all are zero, and
        /// adds the adjustment. A negative adjustment cannot take it below the minimum. Example: 80
        /// with -30 and minimum 60 ends at 60 and returns -20. The only shown caller passes a
        /// positive amount.
        /// </summary>
        private static int AdjustLastColumnWidth(ArrayList columnWidths, int adjustment, int minimumLastColumnWidth) {
            int lastIndex = columnWidths.Count - 1;
            for (int i = columnWidths.Count - 1; i >= 0; i--) {
                if ((int)columnWidths[i] > 0) {
                    lastIndex = i;
                    break;
                }
            }

            int lastWidth = (int)columnWidths[lastIndex];
            lastWidth += adjustment;
            if (adjustment < 0)
                lastWidth = Math.Max(lastWidth, minimumLastColumnWidth);

            int actualAdjustment = lastWidth - (int)columnWidths[lastIndex];
            columnWidths[lastIndex] = lastWidth;
            return actualAdjustment;
        }

        /// <summary>
        /// Handlers are added on every attach; the grid handlers find their combo through
        /// _comboBoxesByGridList or the grid's Parent.
        /// </summary>
        private void AddEventHandlers(ComboBoxExt1 combo) {
            combo.DropDown                  += new EventHandler(Combo_DropDown);
            combo.DropDownCloseOnClick      += new MouseClickCancelEventHandler(Combo_DropDownCloseOnClick);
            combo.Validating                += new CancelEventHandler(Combo_Validating);
            combo.ListControl.DisplayMemberChanged  += new EventHandler(ListControl_DisplayMemberChanged);
            combo.Pasting += new PasteHandler(combo_Pasting);

            GridListControl gridList = (GridListControl) combo.ListControl;
            gridList.Grid.CellClick             += new GridCellClickEventHandler(Grid_CellClick);
            gridList.Grid.PrepareViewStyleInfo  += new GridPrepareViewStyleInfoEventHandler(Grid_PrepareViewStyleInfo);
            gridList.Grid.MouseUp               += new MouseEventHandler(Grid_MouseUp);
        }

        /// <summary>
        /// Only a left click on a data column's header sorts. The current sort column toggles
        /// direction, and any other column starts ascending.
        /// </summary>
        private void Grid_CellClick(object sender, GridCellClickEventArgs e) {
            GridControl gridControl = (GridControl) sender;
            GridListControl parentGridList = (GridListControl)gridControl.Parent;
            if (e.MouseEventArgs.Button == MouseButtons.Left && e.RowIndex == 0 && e.ColIndex > 0) {
                if (GetSortColumn(gridControl) == e.ColIndex) {
                    switch (GetSortDirection(gridControl)) {
                        case ListSortDirection.Ascending:
                            SetSortDirection(gridControl, ListSortDirection.Descending);
                            break;
                        case ListSortDirection.Descending:
                            SetSortDirection(gridControl, ListSortDirection.Ascending);
                            break;
                    }
                }
                else
                    SetSortDirection(gridControl, ListSortDirection.Ascending);
                
                // The data is sorted before the stored sort column changes. Repainting the whole
                // header row at once moves the sort glyph immediately.
                SetDataSort(parentGridList, gridControl[0, e.ColIndex].Text, GetSortDirection(gridControl));
                SetSortColumn(gridControl, e.ColIndex);
                Rectangle headerRectangle = gridControl.ViewLayout.RangeInfoToRectangle(GridRangeInfo.Cells(0, 0, 0, gridControl.ColCount));
                gridControl.Invalidate(headerRectangle);
                gridControl.Update();
            }
        }

        /// <summary>
        /// The selection is captured only while the list is visible, and reselected and scrolled
        /// into view afterwards because sorting reorders rows.
        /// </summary>
        private static void SetDataSort(GridListControl gridList, string strColumn, ListSortDirection sortDirection) {
            object selectedItem = null;
            if (gridList.Visible)
                selectedItem = gridList.SelectedItem;
            SortableDataView sortView = (SortableDataView)gridList.DataSource;
            sortView.Sort(strColumn, sortDirection);
            if (selectedItem != null) {
                gridList.SelectedItem = selectedItem;
                gridList.Grid.ScrollCellInView(gridList.SelectedIndex, gridList.Grid.Cols.HeaderCount + 1);
            }
        }

        /// <summary>
        /// Column headings replace header text by position, heading col-1 for grid column col, only
        /// when enough headings exist. The sorted column is drawn with the sort cell model and its
        /// direction in Tag; others get a plain header and Tag cleared. GetHeaderCellHeight reads
        /// that Tag.
        /// </summary>
        private void Grid_PrepareViewStyleInfo(object sender, GridPrepareViewStyleInfoEventArgs e) {
            GridControl gridControl = (GridControl)sender;
            GridListControl gridList = (GridListControl)gridControl.Parent;
            if (gridList != null) {
                StringCollection headings = GetDataProvider((Control)_comboBoxesByGridList[gridList]).ColumnHeadings;
                if (e.RowIndex == 0 && e.ColIndex > 0) {
                    if (headings != null && e.ColIndex <= headings.Count)
						e.Style.Text = headings[e.ColIndex - 1];
                    if (e.ColIndex == GetSortColumn(gridControl)) {
                        e.Style.CellType = "ColumnHeaderCell";
                        e.Style.Tag = GetSortDirection(gridControl);
                    }
					else {
                        e.Style.CellType = "Header";
                        e.Style.Tag = null;
                    }
                }
            }
        }

        /// <summary>
        /// A click that hits no row, such as a click on the header to sort, leaves the drop-down
        /// open.
        /// </summary>
        private void Combo_DropDownCloseOnClick(object sender, MouseClickCancelEventArgs args) {
            ComboBoxExt1 comboBox = (ComboBoxExt1)sender;
            Point localCoordinate = comboBox.ListControl.PointToClient(args.MouseClickPoint);
            int selectedIndex = ((GridListControl)comboBox.ListControl).IndexFromPoint(localCoordinate);
            if (selectedIndex == -1) // no selection, so cancel the drop down
                args.Cancel = true;
        }

        /// <summary>
        /// A display member change only matters when the combo shows text; the value cached at
        /// drop-down is put back before the text is refreshed.
        /// </summary>
        private void ListControl_DisplayMemberChanged(object sender, EventArgs e) {
            GridListControl gridList = (GridListControl)sender;
            ComboBoxExt1 combo = (ComboBoxExt1)_comboBoxesByGridList[gridList];

            if (combo.Text.Length > 0) {
                // the BoundColumn code seems to fiddle with the position as the text changes
                if (_cachedSelectedValues[combo] != null) gridList.SelectedValue = _cachedSelectedValues[combo];
                combo.UpdateText(false);
            }
        }

        private ListSortDirection GetSortDirection(GridControl grid) {
            if (_sortDirectionForGrid.Contains(grid))
                return (ListSortDirection)_sortDirectionForGrid[grid];

            return ListSortDirection.Ascending;
        }

        private void SetSortDirection(GridControl grid, ListSortDirection sortDirection) {
            _sortDirectionForGrid[grid] = sortDirection;
        }

        private int GetSortColumn(GridControl grid) {
            if (_sortColumnForGrid.Contains(grid))
                return (int)_sortColumnForGrid[grid];

            return 1;
        }

        private void SetSortColumn(GridControl grid, int sortColumn) {
            _sortColumnForGrid[grid] = sortColumn;
        }

        /// <summary>
        /// The steps run in this order because each depends on the last: hidden state affects
        /// widths, widths affect header wrapping, and header height feeds the overhead used to size
        /// the list. The cached value is taken after sizing.
        /// </summary>
        private void Combo_DropDown(object sender, EventArgs e) {
            ComboBoxExt1 combo = (ComboBoxExt1)sender;
            GridListControl gridList = (GridListControl)combo.ListControl;
            
            SetHiddenColumns(GetDataProvider(combo), gridList);
            SetColumnAndDroppedWidths(combo);
            SetHeaderRowHeight(gridList);
            SetDropDownHeight(combo, gridList);
            // Scrollbars are turned on only the first time, once the grid has been sized.
            if (gridList.Grid.VScrollBehavior == GridScrollbarMode.Disabled) {
                gridList.Grid.VScrollBehavior = GridScrollbarMode.Automatic;
                gridList.Grid.HScrollBehavior = GridScrollbarMode.Automatic;
            }
			_cachedSelectedValues[combo] = gridList.SelectedValue;
        }

        /// <summary>
        /// The header height is the tallest required header cell, with default row height plus 4 as
        /// the floor.
        /// </summary>
        private static void SetHeaderRowHeight(GridListControl gridList) {
            Graphics g = gridList.Grid.Model.GetGraphicsProvider().Graphics;
            int headerHeight = gridList.Grid.DefaultRowHeight + 4;
            for (int i = 1; i <= gridList.Grid.ColCount; i++) {
                GridStyleInfo gsi = gridList.Grid.GetViewStyleInfo(0, i);
                headerHeight = Math.Max(headerHeight, GetHeaderCellHeight(gridList.Grid, i, gsi, g));
            }
            gridList.Grid.RowHeights[0] = headerHeight;
        }

        /// <summary>
        /// Wraps only when the text is wider than the cell's client area minus margins, less 12
        /// pixels for a sort glyph. The wrapped height is capped at one line per character.
        /// Example: row height 17 and 5 characters cap it at 17*5+4*2=93. An empty client size
        /// gives default height plus 4.
        /// </summary>
        private static int GetHeaderCellHeight(GridControl grid, int colIndex, GridStyleInfo style, Graphics g) {
            int headerHeight = grid.DefaultRowHeight;
            SizeF cellText = g.MeasureString(style.Text, (Font)style.GdipFont);
            Size clientSize = style.CellModel.GetCellClientSize(0, colIndex, style);
            Size easyCellSize = GridMargins.RemoveMargins(clientSize, style.ReadOnlyTextMargins.ToMargins());
            if (!easyCellSize.IsEmpty) {
                if (style.Tag is ListSortDirection) {
                    int sortIndicatorWidth = 12;
                    easyCellSize.Width -= sortIndicatorWidth; // just guessing as we cannot get the number from the style.
                }

                if (cellText.Width > easyCellSize.Width) {
                    int letterSpacing = 2;
                    int minimumCellHeightWithoutWordwrap = grid.DefaultRowHeight * style.Text.Length + (style.Text.Length - 1) * letterSpacing;
                    if (easyCellSize.Width > 0)
                        headerHeight = Convert.ToInt32(g.MeasureString(style.Text, (Font)style.GdipFont, easyCellSize.Width).Height);
                    headerHeight = Math.Min(headerHeight, minimumCellHeightWithoutWordwrap);
                }
            }
            return headerHeight + 4;  // to give top and bottom of header cell some "padding"
        }

        /// <summary>
        /// maximumHeight is the space below the combo. Example: header 25 gives overhead 30, and 10
        /// rows of 20 give total 230. With the list at 120, room for 400 gives 230. Room for 180
        /// fits (180-30)/20=7 rows, so 170. Room for 100 gives max(100,120)=120.
        /// </summary>
        private static void SetDropDownHeight(ComboBoxExt1 comboBox, GridListControl gridList) {
            if (gridList.Grid.RowCount > 0) {
                int maximumHeight = GetMaximumHeight(comboBox);
                int overheadHeight = GetOverheadHeight(gridList);
                int totalHeight = GetTotalRowHeight(gridList);
                // try adjusting height to maximum size that fits on screen...
                if (totalHeight > gridList.Height) {
                    // If the data rows fit on the screen, set the height at the highest that will fit, 
                    // so we do not have to have a vertical scroll bar.
                    if (maximumHeight >= totalHeight) {
                        gridList.Height = totalHeight + SystemInformation.HorizontalScrollBarHeight;  // to make sure we are total height
                        gridList.Height = totalHeight;
                    }
                    // Otherwise, it we are growing larger, cut back enough rows to fit on the screen
                    else if (maximumHeight > gridList.Height) {
                        int rowsFittingOnScreen = (maximumHeight - overheadHeight) / gridList.Grid.RowHeights[1];
                        gridList.Height = overheadHeight + rowsFittingOnScreen * gridList.Grid.RowHeights[1];
                    }
                    // Else, just cut back at the default height
                    else
                        gridList.Height = Math.Max(maximumHeight, defaultDroppedHeight);
                }
                    // If the rows do not fit on the screen, use the default height unless the screen
                    // leaves room for more; otherwise size the list to fit all rows.
                else if (totalHeight > maximumHeight) {
                    // All rows fit in the current height but not in the space below the combo, so
                    // the height is the larger of the space and the smaller of default and total.
                    gridList.Height = Math.Max(maximumHeight, Math.Min(defaultDroppedHeight, totalHeight));
                } else {
                    gridList.Height = totalHeight;
                }
            }
            else
                gridList.Height = defaultDroppedHeight;
        }

        /// <summary>
        /// True only when there are rows and their total height exceeds the space below the combo.
        /// </summary>
        private bool NeedVerticalScrollBar(ComboBoxExt1 comboBox, GridListControl gridList) {
            bool needVertical = false;
            if (gridList.Grid.RowCount > 0) {
                int maximumHeight = GetMaximumHeight(comboBox);
                int totalHeight = GetTotalRowHeight(gridList);
                if (totalHeight > maximumHeight)
                    needVertical = true;
            }
            return needVertical;
        }

        /// <summary>
        /// Assumes every data row is as tall as row 1: row height times count plus header overhead.
        /// </summary>
        private static int GetTotalRowHeight(GridListControl gridList) {
            if (gridList.Grid.RowCount > 0)
                return gridList.Grid.RowHeights[1] * gridList.Grid.RowCount + GetOverheadHeight(gridList);
            return 0;
        }

        /// <summary>
        /// Header row height plus 5 pixels of border allowance.
        /// </summary>
        private static int GetOverheadHeight(GridListControl gridList) {
            return gridList.Grid.RowHeights[0] + 5; // just guessing at number of pixels wasted as border
        }

        /// <summary>
        /// Screen pixels from the combo's bottom edge to the bottom of the working area of the
        /// screen containing it. Example: bottom 1040, top 900 and height 21 give 119. It can be
        /// negative.
        /// </summary>
        private static int GetMaximumHeight(ComboBoxExt1 comboBox) {
            Point screenLocation = comboBox.Parent.PointToScreen(comboBox.Location);
            Screen screen = Screen.FromPoint(screenLocation);
            return screen.WorkingArea.Bottom - screenLocation.Y - comboBox.Height;
        }

        /// <summary>
        /// Works only when the mapped combo is a ComboDropDown and a non-public QuickSelectOn
        /// instance property exists; otherwise nothing happens.
        /// </summary>
        private void DisableQuickSelect(GridListControl gridList) {
            ComboDropDown combo = _comboBoxesByGridList[gridList] as ComboDropDown;
            if(combo != null) {
                System.Reflection.PropertyInfo pi = typeof(ComboDropDown).GetProperty("QuickSelectOn", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                if(pi != null)
                    pi.SetValue(combo, false, null);
            }
        }

        /// <summary>
        /// Header height is recomputed after each mouse-up in the grid, for example after a column
        /// resize, and quick select is turned off.
        /// </summary>
        private void Grid_MouseUp(object sender, MouseEventArgs e) {
            GridControl gridControl = (GridControl)sender;
            GridListControl gridList = (GridListControl)gridControl.Parent;

            if (gridList != null) {
                SetHeaderRowHeight(gridList);
                DisableQuickSelect(gridList);
            }
        }

        #endregion

        #region IExtenderProvider Members
        public bool CanExtend(object extendee) {
            if (extendee is ComboBoxExt1)
                return true;
            return false;
        }
        #endregion

        #region Extender Properties
        [Category("Combo Box Extensions"), Description("The grid data source column to become the combo's 'SelectedValue'.  Overrides the default value member from the combo data provider if one is provided.")]
		public string GetValueMember(Control extendee) {
			return (string)_valueMembers[extendee];
		}
		
		[Category("Combo Box Extensions"), Description("The grid data source column to become the combo's 'SelectedValue'")]
		public void SetValueMember(Control extendee, object value) {
			if (value == null) {
				_valueMembers.Remove(extendee);
				return;
			}
			_valueMembers[extendee] = (string)value;
		}
		
		[Category("Combo Box Extensions"), Description("The IListDataProvider for the combo box.  Alternatively use the DataProviderName, but not both.")]
		public IListDataProvider GetDataProvider(Control extendee) {
			return (IListDataProvider)_dataProviders[extendee];
		}
		
		[Category("Combo Box Extensions"), Description("The IListDataProvider for the combo box.  Alternatively use the DataProviderName, but not both.")]
		public void SetDataProvider(Control extendee, object value) {
			if (value == null) {
				_dataProviders.Remove(extendee);
				return;
			}
			_dataProviders[extendee] = (IListDataProvider)value;
		}
		
		[Category("Combo Box Extensions"), Description("The name of a working set value containing an IListDataProvider for this combo box.")]
		public string GetDataProviderName(Control extendee) {
			return (string)_dataProviderNames[extendee];
		}
		
		[Category("Combo Box Extensions"), Description("The name of a working set value containing an IListDataProvider for this combo box.")]
		public void SetDataProviderName(Control extendee, object value) {
			string s = value == null ? "" : value.ToString();
			if (s.Length == 0) {
				_dataProviderNames.Remove(extendee);
				return;
			}
			_dataProviderNames[extendee] = s;
		}

		[Category("Combo Box Extensions"), Description("The name of a working set value that determins if the combo will restore the selected value only if it is valid.")]
		public bool? GetRestoreOnlyIfValid(Control extendee) {
			return (bool?)_restoreOnlyIfValid[extendee];
		}

		[Category("Combo Box Extensions"), Description("The name of a working set value that determins if the combo will restore the selected value only if it is valid.")]
		public void SetRestoreOnlyIfValid(Control extendee, object value) {
			if (value == null) {
				_restoreOnlyIfValid.Remove(extendee);
				return;
			}
			_restoreOnlyIfValid[extendee] = (bool)value;
		}

        /// <summary>
        /// Adds a handler to each provider in _allProviders; providers assigned after activation
        /// are not subscribed here.
        /// </summary>
        private void AttachToProviderEvents() {
            foreach (IListDataProvider provider in _allProviders)
                provider.DataSourceRequeried += new EventHandler(Provider_DataSourceRequeried);
        }
		#endregion
		/// <summary>
		/// True only while Provider_DataSourceRequeried runs, exposed through
		/// IsRequeryingDataSource.
		/// </summary>
		private bool _bRequeryingDataSource = false;
        /// <summary>
        /// Rebinds every combo whose provider is the sender, by reference, into a fresh unsorted
        /// view. It then reapplies the stored sort column and direction and restores the saved
        /// value. The finally clears the flag even if a rebind throws.
        /// </summary>
        private void Provider_DataSourceRequeried(object sender, EventArgs e) {
            try {
                _bRequeryingDataSource = true;
                foreach (object o in _dataProviders.Keys) {
                    if (ReferenceEquals(_dataProviders[o], sender)) {
                        ComboBoxExt1 combo = (ComboBoxExt1)o;
                        IListDataProvider provider = (IListDataProvider)sender;
                        if (combo != null) {
                            GridListControl gridList = (GridListControl)combo.ListControl;
                            if (gridList != null) {
                                // The sort column is read before rebinding, and its row-0 text
                                // names the column to sort by in the new view.
                                int nCurSort = GetSortColumn(gridList.Grid);
                                SetListControlDataSource(gridList, provider);
                                SetDataSort(gridList, gridList.Grid[0, nCurSort].Text, GetSortDirection(gridList.Grid));
                                bool? RestoreOnlyIfValid = GetRestoreOnlyIfValid(combo);
                                if (!RestoreOnlyIfValid.HasValue)
                                    RestoreOnlyIfValid = false;
                                combo.RestoreSavedValue(RestoreOnlyIfValid.Value);
                            }
                        }
                    }
                }
            }
            finally {
                _bRequeryingDataSource = false;
            }
        }
        /// <summary>
        /// Controls whose focus suppresses provider validation; null disables that check.
        /// </summary>
        public ICollection SuperTargetControls {
            get { return _collectionSuperTargetControls; }
            set { _collectionSuperTargetControls = value; }
        }
        public bool IsRequeryingDataSource {
            get { return _bRequeryingDataSource; }
        }
        /// <summary>
        /// Combos without a provider are not validated. If any SuperTargetControls member has
        /// focus, the provider's Validate is skipped.
        /// </summary>
        private void Combo_Validating(object sender, System.ComponentModel.CancelEventArgs e) {
            IListDataProvider provider = (IListDataProvider)_dataProviders[sender];
            if (provider != null) {
                if (SuperTargetControls != null) {
                    foreach (object o in SuperTargetControls) {
                        Control c = o as Control;
                        if ((c != null) && (c.Focused))
                            return;
                    }
                }
                provider.Validate(sender, e);
            }
        }

        /// <summary>
        /// Replaces the pasted text with the provider's formatted version when that version is
        /// non-empty; otherwise the original paste stands.
        /// </summary>
        private void combo_Pasting(object sender, Sage.Windows.Forms.SyncfusionExtensions.PasteEventArgs args) {
            IListDataProvider provider = GetDataProvider(sender as ComboBoxExt1);
            if (provider != null) {
                string formattedPasteText = provider.Format(args.Text);
                if (formattedPasteText.Length > 0)
                    args.Text = formattedPasteText;
            }
        }
	}
}
