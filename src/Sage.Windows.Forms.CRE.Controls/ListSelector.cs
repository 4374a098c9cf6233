/*
 * Shows a modal, read-only grid of rows and hands back the data-bound object of the one selected
 * row through SelectedItem once the user confirms. Callers set the form title before Columns,
 * because the Columns setter folds the title and column names into the names under which window
 * and grid layout are stored. That setter also loads any saved grid layout at once, and closing
 * the form writes the layout back under the same name. Typed characters search the sorted column,
 * or else the first visible one, by prefix and move the current row to the first match. Arrow
 * keys, page keys and mouse clicks end the search.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Linq;
using Sage.AOF;
using Sage.Windows.Forms.AOF;
using Sage.Windows.Forms.CRE.Controls.Properties;

namespace Sage.Windows.Forms.CRE.Controls
{
  public class ListSelector : Form
  {
    #region Constructor and Members

    /// <summary>
    /// Prefix typed so far. It is null until the first key press, and C# string concatenation
    /// treats null as empty.
    /// </summary>
    string strSearch;
    /// <summary>
    /// Set by KeyDown on Backspace so that the KeyPress which follows, carrying the backspace
    /// character, is swallowed instead of being appended to the search.
    /// </summary>
    bool _handledBackSpace;
    /// <summary>
    /// Wraps the icon handle pulled from the running executable, or stays null if none was found.
    /// </summary>
    Icon _icon;
    List<ListSelectorColumn> _columns = new List<ListSelectorColumn>();
    /// <summary>
    /// Stays empty until Columns is assigned. Both the load in the Columns setter and the save on
    /// close use it.
    /// </summary>
    string _gridSettingsFileName = "";
    IntPtr _hIcon = IntPtr.Zero;
    /// <summary>
    /// Header text of the column being searched, captured when a search starts and shown in
    /// labelSearch.
    /// </summary>
    string _searchColumnHeaderText;

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Panel panelButton;
    private System.Windows.Forms.Button buttonOk;
    private System.Windows.Forms.Panel panelButtonSpacer2;
    private System.Windows.Forms.Button buttonCancel;
    private System.Windows.Forms.Panel panelButtonSpacer1;
    private System.Windows.Forms.Panel panelSpacer;
    private ListSelectorDataGridView dataGridView;
    private System.Windows.Forms.Label labelSearch;
    private Sage.Windows.Forms.CompositeControls.PersistWindowStateComponent persistWindowStateComponent1;

    #endregion

    public ListSelector()
    {
      InitializeComponent();
      InitializeIcon();
      // Only the columns built by the Columns setter appear, not one per property of the data
      // source.
      dataGridView.AutoGenerateColumns = false;
    }

    public List<ListSelectorColumn> Columns
    {
      get
      {
        return _columns;
      }

      set
      {
        string DisplayTextToHash = "";
        _columns = value;
        dataGridView.Columns.Clear();

        foreach (ListSelectorColumn item in _columns)
        {
          DataGridViewTextBoxColumn newColumn = new DataGridViewTextBoxColumn();
          newColumn.Name = item.Name;
          newColumn.DataPropertyName = item.Name;
          newColumn.HeaderText = item.HeaderText;
          
          if (!String.IsNullOrEmpty(item.NumberFormat))
          {
            newColumn.DefaultCellStyle.Format = item.NumberFormat;
          }
          
          if (item.RightAlign)
          {
            // Alignment is set on the cell template, so every cell of the column is right-aligned.
            newColumn.CellTemplate.Style.Alignment = DataGridViewContentAlignment.MiddleRight;
          }
          
          dataGridView.Columns.Add(newColumn);

          DisplayTextToHash = DisplayTextToHash + item.Name;
        }

        // The title goes first. For example, Text "Pick Customer" with columns Id and Name gives
        // "Pick CustomerIdName".
        DisplayTextToHash = this.Text + DisplayTextToHash;

        // Strips every character not allowed in a file name, so a title such as "A/B" contributes
        // "AB".
        DisplayTextToHash = Path.GetInvalidFileNameChars().Aggregate(DisplayTextToHash, (current, c) => current.Replace(c.ToString(), string.Empty));
        // Caps the derived part at 240 characters so the prefixed settings name stays bounded.
        if (DisplayTextToHash.Length > 240)
           DisplayTextToHash = DisplayTextToHash.Substring(0, 240);

        persistWindowStateComponent1.SettingsFileName = "WindowState__"+ DisplayTextToHash;
        _gridSettingsFileName = "GridSettings_"+ DisplayTextToHash;
        // Load previous gridstate
        var gridsettings = new PersistedSettings<GridState>("ListSelectorForm", _gridSettingsFileName);
        // A failed load or null saved data leaves the designer's column layout in place.
        if (gridsettings.Load())
        {
          if ((!ReferenceEquals(gridsettings.Data, null)))
          {
            DataGridViewGridStateComponent gridState = new DataGridViewGridStateComponent(dataGridView);
            gridState.LoadGridState(gridsettings.Data);
          }
        } 

      }
    }

    public object DataSource
    {
      get
      {
        return dataGridView.DataSource;
      }

      set
      {
        dataGridView.DataSource = value;
      }
    }

    public object SelectedItem
    {
      get
      {
        // Returns null unless exactly one row is selected. With MultiSelect off and full-row
        // selection, that means whenever any row is selected.
        object theSelection = null;
        DataGridViewSelectedRowCollection selectedRows = dataGridView.SelectedRows;

        if (selectedRows.Count == 1)
        {
          theSelection = selectedRows[0].DataBoundItem;
        }

        return theSelection;
      }
    }

    #region Private Methods

    /// <summary>
    /// The search label starts hidden and empty, and UpdateSearchText shows it again on the first
    /// matching key.
    /// </summary>
    private void ListSelector_Load(object sender, EventArgs e)
    {
      labelSearch.Text = string.Empty;
      labelSearch.Visible = false;

      if (_icon != null)
      {
        Icon = _icon;
      }
    } 
      

    private void InitializeIcon()
    {
      // The one-element array receives a single small-icon handle. Large icons are not requested
      // because that argument is null.
      IntPtr[] outIcons = new IntPtr[] { IntPtr.Zero };

      ExtractIconEx(Application.ExecutablePath, 0, null, outIcons, 1);
      
      // A zero handle means the executable had no icon at index 0, so the form keeps its default
      // icon.
      if (outIcons[0] != IntPtr.Zero)
      {
        _hIcon = outIcons[0];
        _icon = Icon.FromHandle(_hIcon);
      }
    }

    [DllImport("Shell32", SetLastError = false, CharSet = CharSet.Auto)]
    internal static extern int ExtractIconEx([MarshalAs(UnmanagedType.LPTStr)] string lpszFile, int nIconIndex,
      IntPtr[] phIconLarge, IntPtr[] phIconSmall, int nIcons);

    [DllImport("user32.dll", SetLastError = false, CharSet = CharSet.Auto)]
    internal static extern bool DestroyIcon(IntPtr phIcon);

    #endregion

    #region Public Methods

    #endregion

    #region Event Handlers

    private void buttonHelp_Click(object sender, System.EventArgs e)
    {
    }

    private void buttonCancel_Click(object sender, EventArgs e)
    {
    }

    private void buttonOk_Click(object sender, EventArgs e)
    {
    }

    private void dataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
    {
      // Make sure we are on a valid row
      if (e.RowIndex >= 0)
      {
        // OK carries DialogResult.OK, so this closes the dialog exactly as a click on the button
        // would.
        buttonOk.PerformClick();
      }
    }

    /// <summary>
    /// Backspace drops the last typed character and searches again. Once the prefix is empty, the
    /// search is cleared and the first row becomes current. Navigation keys end the search so that
    /// the next typed character starts a new prefix.
    /// </summary>
    private void dataGridView_KeyDown(object sender, KeyEventArgs e)
    {
      int i = 0;

      switch (e.KeyCode)
      {
        case Keys.Back:
          if(!string.IsNullOrEmpty(strSearch))
          {
            strSearch = strSearch.Substring(0, strSearch.Length - 1);

            if(strSearch.Length == 0)
            {
              i = 0;

              ClearSearch();
            }
            else
            {
              i = FindMatch();
            }

            // Column 0 of the matched row becomes current. With full-row selection, the whole row
            // is highlighted.
            dataGridView.CurrentCell = dataGridView[0, i];

            if (strSearch.Length > 0)
            {
              this.UpdateSearchText(strSearch);
            }
          }

          // Set even when there was nothing to delete, because a KeyPress for the backspace still
          // follows.
          _handledBackSpace = true;
          break;
        case Keys.Down:
          this.ClearSearch();
          break;
        case Keys.PageDown:
          this.ClearSearch();
          break;
        case Keys.PageUp:
          this.ClearSearch();
          break;
        case Keys.Up:
          this.ClearSearch();
          break;
      }
    }

    private void dataGridView_KeyPress(object sender, KeyPressEventArgs e)
    {
      if (_handledBackSpace)
      {
        e.Handled = true;
        _handledBackSpace = false;
        return;
      }

      string temp = strSearch;
      strSearch = strSearch + e.KeyChar;

      int i = FindMatch();

      // No row starts with the longer prefix, so the extra character is dropped and the selection
      // stays put. With rows "Apple" and "Banana", typing b selects Banana; typing x then gives
      // "bx", nothing matches, and the search stays "b".
      if (i < 0)
      {
        strSearch = temp;
        return;
      }

      dataGridView.CurrentCell = dataGridView[0, i];

      this.UpdateSearchText(strSearch);
    }

    private void dataGridView_MouseClick(object sender, MouseEventArgs e)
    {
      this.ClearSearch();
    }

    private void UpdateSearchText(string searchText)
    {
      // The header is read only on the first character of a search, because ClearSearch empties
      // the label. A sort change in the middle of a search therefore leaves the old header shown.
      if(string.IsNullOrEmpty(labelSearch.Text))
      {
        int columnIndex = this.GetSearchColumnIndex();

        _searchColumnHeaderText = dataGridView.Columns[columnIndex].HeaderText;            
      }

      labelSearch.Visible = true;
      labelSearch.Text = string.Format("Searching in {0} for \"{1}\"", _searchColumnHeaderText, searchText);
    }

    /// <summary>
    /// Uses the sorted column when the grid is sorted, otherwise the first visible column in
    /// display order, and falls back to index 0 when neither exists.
    /// </summary>
    private int GetSearchColumnIndex()
    {
      int columnIndex = 0;
      SortOrder sortOrder = dataGridView.SortOrder;

      if (sortOrder == SortOrder.None)
      {
        DataGridViewColumn firstColumn = dataGridView.Columns.GetFirstColumn(DataGridViewElementStates.Visible);

        if(firstColumn != null)
        {
          columnIndex = firstColumn.Index;
        }
      }
      else
      {
        DataGridViewColumn sortedColumn = dataGridView.SortedColumn;

        if(sortedColumn != null)
        {
          columnIndex = sortedColumn.Index;
        }
      }

      return columnIndex;
    }

    private void ClearSearch()
    {
      strSearch = string.Empty;
      labelSearch.Visible = false;
      labelSearch.Text = string.Empty;
    }

    /// <summary>
    /// Scans rows in their current display order, so a sorted grid yields the first match in sort
    /// order. Matching is a case-insensitive prefix test in the current culture, null cells are
    /// skipped, and -1 means no row matched.
    /// </summary>
    private int FindMatch()
    {
      int foundRow = -1;
      int searchColumn = GetSearchColumnIndex();
      object currentValue;

      foreach (DataGridViewRow row in dataGridView.Rows)
      {
        currentValue = row.Cells[searchColumn].Value;

        if(currentValue != null && currentValue.ToString().StartsWith(strSearch, StringComparison.CurrentCultureIgnoreCase))
        {
          foundRow = row.Index;
          break;
        }
      }

      return foundRow;
    }

    /// <summary>
    /// Saves under _gridSettingsFileName, the same name the Columns setter loaded from.
    /// </summary>
    private void ListSelector_FormClosed(object sender, FormClosedEventArgs e)
    {
      // Save the grid state to disk
      var gridSettings = new PersistedSettings<GridState>("ListSelectorForm", _gridSettingsFileName);
      DataGridViewGridStateComponent gridState = new DataGridViewGridStateComponent(dataGridView);
      gridSettings.Data = gridState.RetrieveGridState();
      gridSettings.Save();
    }

    #endregion

    #region Designer

    /// <summary>
    /// components owns persistWindowStateComponent1, so it is disposed here as well.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
      if (_hIcon != IntPtr.Zero)
      {
        DestroyIcon(_hIcon);
        _hIcon = IntPtr.Zero;
      }
    }

    /// <summary>
    /// Controls are added grid first and button panel last. Docking lays out the last added control
    /// first, so the buttons sit at the bottom, the spacer sits above them, and the grid fills the
    /// rest. AcceptButton is what ListSelectorDataGridView clicks on Enter.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.panelButton = new System.Windows.Forms.Panel();
      this.labelSearch = new System.Windows.Forms.Label();
      this.buttonOk = new System.Windows.Forms.Button();
      this.panelButtonSpacer2 = new System.Windows.Forms.Panel();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.panelButtonSpacer1 = new System.Windows.Forms.Panel();
      this.panelSpacer = new System.Windows.Forms.Panel();
      this.persistWindowStateComponent1 = new Sage.Windows.Forms.CompositeControls.PersistWindowStateComponent(this.components);
      this.dataGridView = new ListSelectorDataGridView();
      this.panelButton.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
      this.SuspendLayout();
      // 
      // panelButton
      // 
      this.panelButton.Controls.Add(this.labelSearch);
      this.panelButton.Controls.Add(this.buttonOk);
      this.panelButton.Controls.Add(this.panelButtonSpacer2);
      this.panelButton.Controls.Add(this.buttonCancel);
      this.panelButton.Controls.Add(this.panelButtonSpacer1);
      this.panelButton.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.panelButton.Location = new System.Drawing.Point(10, 384);
      this.panelButton.Name = "panelButton";
      this.panelButton.Size = new System.Drawing.Size(588, 23);
      this.panelButton.TabIndex = 1;
      // 
      // labelSearch
      // 
      this.labelSearch.AutoSize = true;
      this.labelSearch.Location = new System.Drawing.Point(3, 5);
      this.labelSearch.Name = "labelSearch";
      this.labelSearch.Size = new System.Drawing.Size(63, 13);
      this.labelSearch.TabIndex = 4;
      this.labelSearch.Text = "labelSearch";
      // 
      // buttonOk
      // 
      this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonOk.Dock = System.Windows.Forms.DockStyle.Right;
      this.buttonOk.Location = new System.Drawing.Point(428, 0);
      this.buttonOk.Name = "buttonOk";
      this.buttonOk.Size = new System.Drawing.Size(75, 23);
      this.buttonOk.TabIndex = 0;
      this.buttonOk.Text = "&OK";
      this.buttonOk.UseVisualStyleBackColor = true;
      this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
      // 
      // panelButtonSpacer2
      // 
      this.panelButtonSpacer2.Dock = System.Windows.Forms.DockStyle.Right;
      this.panelButtonSpacer2.Location = new System.Drawing.Point(503, 0);
      this.panelButtonSpacer2.Name = "panelButtonSpacer2";
      this.panelButtonSpacer2.Size = new System.Drawing.Size(5, 23);
      this.panelButtonSpacer2.TabIndex = 3;
      // 
      // buttonCancel
      // 
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonCancel.Dock = System.Windows.Forms.DockStyle.Right;
      this.buttonCancel.Location = new System.Drawing.Point(508, 0);
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.Size = new System.Drawing.Size(75, 23);
      this.buttonCancel.TabIndex = 1;
      this.buttonCancel.Text = "&Cancel";
      this.buttonCancel.UseVisualStyleBackColor = true;
      this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
      // 
      // panelButtonSpacer1
      // 
      this.panelButtonSpacer1.Dock = System.Windows.Forms.DockStyle.Right;
      this.panelButtonSpacer1.Location = new System.Drawing.Point(583, 0);
      this.panelButtonSpacer1.Name = "panelButtonSpacer1";
      this.panelButtonSpacer1.Size = new System.Drawing.Size(5, 23);
      this.panelButtonSpacer1.TabIndex = 1;
      // 
      // panelSpacer
      // 
      this.panelSpacer.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.panelSpacer.Location = new System.Drawing.Point(10, 374);
      this.panelSpacer.Name = "panelSpacer";
      this.panelSpacer.Size = new System.Drawing.Size(588, 10);
      this.panelSpacer.TabIndex = 1;
      // 
      // persistWindowStateComponent1
      // 
      this.persistWindowStateComponent1.Form = this;
      this.persistWindowStateComponent1.PersistenceEnabled = true;
      this.persistWindowStateComponent1.SettingsFolderName = "ListSelectorForm";
      // 
      // dataGridView
      // 
      this.dataGridView.AllowUserToAddRows = false;
      this.dataGridView.AllowUserToDeleteRows = false;
      this.dataGridView.AllowUserToOrderColumns = true;
      this.dataGridView.AllowUserToResizeRows = false;
      this.dataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
      this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Control;
      this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.dataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
      this.dataGridView.Location = new System.Drawing.Point(10, 10);
      this.dataGridView.MultiSelect = false;
      this.dataGridView.Name = "dataGridView";
      this.dataGridView.ReadOnly = true;
      this.dataGridView.RowHeadersVisible = false;
      this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
      this.dataGridView.Size = new System.Drawing.Size(588, 364);
      this.dataGridView.TabIndex = 0;
      this.dataGridView.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellDoubleClick);
      this.dataGridView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dataGridView_KeyDown);
      this.dataGridView.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.dataGridView_KeyPress);
      this.dataGridView.MouseClick += new System.Windows.Forms.MouseEventHandler(this.dataGridView_MouseClick);
      // 
      // ListSelector
      // 
      this.AcceptButton = this.buttonOk;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.buttonCancel;
      this.ClientSize = new System.Drawing.Size(608, 417);
      this.Controls.Add(this.dataGridView);
      this.Controls.Add(this.panelSpacer);
      this.Controls.Add(this.panelButton);
      this.MinimizeBox = false;
      this.Name = "ListSelector";
      this.Padding = new System.Windows.Forms.Padding(10);
      this.Text = "List Selector";
      this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ListSelector_FormClosed);
      this.Load += new System.EventHandler(this.ListSelector_Load);
      this.panelButton.ResumeLayout(false);
      this.panelButton.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
      this.ResumeLayout(false);
    }

    #endregion
  }
}
