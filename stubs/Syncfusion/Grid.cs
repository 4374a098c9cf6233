// Stand-in for the Syncfusion.Windows.Forms.Grid library: a plain grid (styles per cell kept in a model,
// cell models and renderers by cell type, column widths, row heights, hidden columns, a current cell)
// and a list control that shows a bound list in such a grid, with header clicks and a selected row.
// It draws cells as plain text; it has no in-place editing framework, scrolling or cell floating.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Grid
{
    public enum GridScrollbarMode { Disabled, Automatic }

    [Flags]
    public enum GridSelectionFlags { None = 0, Row = 1, Table = 2, Cell = 4, Multiple = 8, Shift = 16, Keyboard = 32, AlphaBlend = 64 }

    [Flags]
    public enum GridActivateOption { None = 0, SingleMouseClick = 1, DoubleMouseClick = 2, AlwaysInEditMode = 4 }

    public class GridMargins
    {
        public int Left, Top, Right, Bottom;

        public GridMargins ToMargins() { return this; }

        public static Size RemoveMargins(Size size, GridMargins m)
        {
            return new Size(Math.Max(0, size.Width - m.Left - m.Right), Math.Max(0, size.Height - m.Top - m.Bottom));
        }

        public static Rectangle RemoveMargins(Rectangle r, GridMargins m)
        {
            return new Rectangle(r.X + m.Left, r.Y + m.Top, Math.Max(0, r.Width - m.Left - m.Right), Math.Max(0, r.Height - m.Top - m.Bottom));
        }
    }

    public class GridStyleInfo
    {
        internal GridControlBase View;
        string _text;

        public object Tag { get; set; }
        public string CellType { get; set; }
        public Font GdipFont { get; set; }
        public GridMargins ReadOnlyTextMargins = new GridMargins();
        public GridMargins TextMargins = new GridMargins();
        public object CellValue { get; set; }
        public Type CellValueType { get; set; }
        public string Format { get; set; }
        public CultureInfo CultureInfo { get; set; }
        public bool ReadOnly { get; set; }
        public bool ExclusiveChoiceList { get; set; }
        public bool WrapText { get; set; }

        public string Text
        {
            get { return _text ?? GetFormattedText(CellValue); }
            set { _text = value; }
        }

        public GridCellModelBase CellModel
        {
            get { return View == null || CellType == null ? null : View.Model.CellModels[CellType]; }
        }

        public GridControlBase GetActiveGridView() { return View; }

        public string GetFormattedText(object value)
        {
            GridCellModelBase model = CellModel;
            return model != null ? model.GetFormattedText(this, value, 0) : value == null ? "" : value.ToString();
        }

        internal GridStyleInfo Copy() { return (GridStyleInfo)MemberwiseClone(); }
    }

    public struct GridRangeInfo
    {
        public int Top, Left, Bottom, Right;

        public static GridRangeInfo Cells(int top, int left, int bottom, int right)
        {
            return new GridRangeInfo { Top = top, Left = left, Bottom = bottom, Right = right };
        }

        public static GridRangeInfo Cell(int row, int col) { return Cells(row, col, row, col); }

        public static GridRangeInfo Col(int col) { return Cells(0, col, int.MaxValue, col); }

        public static bool operator ==(GridRangeInfo a, GridRangeInfo b) { return a.Equals(b); }

        public static bool operator !=(GridRangeInfo a, GridRangeInfo b) { return !a.Equals(b); }

        public override bool Equals(object o)
        {
            return o is GridRangeInfo r && r.Top == Top && r.Left == Left && r.Bottom == Bottom && r.Right == Right;
        }

        public override int GetHashCode() { return Top ^ (Left << 8) ^ (Bottom << 16); }
    }

    public class GridRangeInfoList : List<GridRangeInfo> { }

    public class GridCellLayout
    {
        public Rectangle ClientRectangle { get; set; }
    }

    public class GridCellTextEventArgs : EventArgs
    {
        public GridCellTextEventArgs(string text, GridStyleInfo style, object value, int textInfo)
        {
            Text = text; Style = style; Value = value;
        }

        public string Text { get; set; }
        public GridStyleInfo Style { get; private set; }
        public object Value { get; private set; }
        public bool Handled { get; set; }
    }

    public delegate void GridCellTextEventHandler(object sender, GridCellTextEventArgs e);

    public class GridStyleInfoCustomProperties { }

    /// <summary>Column facts of a grid: hidden flags by index or by column name, widths.</summary>
    public class GridColsInfo
    {
        internal List<string> Names = new List<string>();
        internal Dictionary<int, int> Widths = new Dictionary<int, int>();
        Dictionary<string, bool> _hidden = new Dictionary<string, bool>();

        public GridColsInfo() { Hidden = new HiddenIndexer(this); }

        public HiddenIndexer Hidden { get; private set; }

        public int HeaderCount { get { return 0; } }

        public class HiddenIndexer
        {
            GridColsInfo _cols;

            internal HiddenIndexer(GridColsInfo cols) { _cols = cols; }

            public bool this[string name]
            {
                get { bool h; return _cols._hidden.TryGetValue(name, out h) && h; }
                set { _cols._hidden[name] = value; }
            }

            public bool this[int col]
            {
                get { return col >= 1 && col <= _cols.Names.Count && this[_cols.Names[col - 1]]; }
                set { this[_cols.Names[col - 1]] = value; }
            }
        }
    }

    public class GridModelOptions
    {
        public GridActivateOption ActivateCurrentCellBehavior { get; set; }
    }

    public class GridModelSelections
    {
        public GridRangeInfoList Ranges = new GridRangeInfoList();
    }

    public class GridGraphicsProvider
    {
        public Graphics Graphics { get; internal set; }
    }

    public class GridCellModelCollection
    {
        Dictionary<string, GridCellModelBase> _models = new Dictionary<string, GridCellModelBase>();

        public void Add(string cellType, GridCellModelBase model) { _models[cellType] = model; }

        public GridCellModelBase this[string cellType]
        {
            get { GridCellModelBase m; return _models.TryGetValue(cellType, out m) ? m : null; }
        }
    }

    /// <summary>The cells of a grid: one style per cell (row 0 the header), column facts and row heights.</summary>
    public class GridModel
    {
        Dictionary<long, GridStyleInfo> _cells = new Dictionary<long, GridStyleInfo>();
        internal GridControlBase View;
        internal Dictionary<int, int> RowHeights = new Dictionary<int, int>();
        GridGraphicsProvider _graphics;

        public GridModel()
        {
            // Only the Static and Header cell models are registered, and each new cell gets one of
            // these two types. Syncfusion registers many more, with TextBox as the default cell
            // type.
            CellModels.Add("Static", new GridStaticCellModel(this));
            CellModels.Add("Header", new GridStaticCellModel(this));
        }

        public int RowCount, ColCount;
        public GridColsInfo Cols = new GridColsInfo();
        public GridModelOptions Options = new GridModelOptions();
        public GridModelSelections Selections = new GridModelSelections();
        public GridCellModelCollection CellModels = new GridCellModelCollection();

        public event GridCellTextEventHandler QueryCellFormattedText;

        public GridStyleInfo this[int row, int col]
        {
            get
            {
                GridStyleInfo style;
                if (!_cells.TryGetValue(((long)row << 32) | (uint)col, out style))
                {
                    style = new GridStyleInfo { View = View, CellType = row == 0 ? "Header" : "Static", GdipFont = View == null ? Control.DefaultFont : View.Font };
                    _cells[((long)row << 32) | (uint)col] = style;
                }
                return style;
            }
        }

        internal void ClearCells() { _cells.Clear(); }

        public GridGraphicsProvider GetGraphicsProvider()
        {
            if (_graphics == null)
                _graphics = new GridGraphicsProvider { Graphics = Graphics.FromImage(new Bitmap(1, 1)) };
            return _graphics;
        }

        /// <summary>
        /// This gives a fixed one-pixel right and bottom margin whatever borders the style has,
        /// while Syncfusion derives the margins from the style's borders.
        /// </summary>
        public GridMargins StyleInfoBordersToMargins(GridStyleInfo style) { return new GridMargins { Right = 1, Bottom = 1 }; }

        public void RaiseQueryCellFormattedText(GridCellTextEventArgs e)
        {
            if (QueryCellFormattedText != null)
                QueryCellFormattedText(this, e);
        }
    }

    public class GridCurrentCell
    {
        GridControlBase _grid;

        internal GridCurrentCell(GridControlBase grid) { _grid = grid; }

        public int RowIndex { get; private set; }
        public int ColIndex { get; private set; }
        public bool IsEditing { get; private set; }
        public bool IsInDeactivate { get { return false; } }
        public bool IsInEndEdit { get { return false; } }
        public bool IsModified { get; set; }
        public bool HasControlFocus { get; set; }

        public bool HasCurrentCellAt(int row, int col) { return RowIndex == row && ColIndex == col; }

        /// <summary>
        /// This only stores the indexes. No moving events are raised, no move can fail, and nothing
        /// scrolls or activates, unlike Syncfusion's MoveTo.
        /// </summary>
        public void MoveTo(int row, int col) { RowIndex = row; ColIndex = col; }

        public bool BeginEdit() { IsEditing = true; return true; }

        public void EndEdit() { IsEditing = false; }

        public void CancelEdit() { IsEditing = false; }

        public void RejectChanges() { IsModified = false; }

        public void Refresh() { _grid.Invalidate(); }

        public void ScrollInView() { }

        public void SuspendEvents() { }

        public void ResumeEvents() { }
    }

    public class GridViewLayout
    {
        GridControlBase _grid;

        internal GridViewLayout(GridControlBase grid) { _grid = grid; }

        public Rectangle RangeInfoToRectangle(GridRangeInfo range)
        {
            int x = 0, y = 0, w = 0, h = 0;
            for (int c = 1; c <= Math.Min(range.Right, _grid.Model.ColCount); c++)
                if (!_grid.Model.Cols.Hidden[c])
                {
                    if (c < range.Left) x += _grid.GetColWidth(c);
                    else w += _grid.GetColWidth(c);
                }
            for (int r = 0; r <= Math.Min(range.Bottom, _grid.Model.RowCount); r++)
            {
                if (r < range.Top) y += _grid.RowHeights[r];
                else h += _grid.RowHeights[r];
            }
            return new Rectangle(x, y, w, h);
        }
    }

    public class GridRowHeights
    {
        GridControlBase _grid;

        internal GridRowHeights(GridControlBase grid) { _grid = grid; }

        public int this[int row]
        {
            get { int h; return _grid.Model.RowHeights.TryGetValue(row, out h) ? h : _grid.DefaultRowHeight; }
            set { _grid.Model.RowHeights[row] = value; }
        }
    }

    public class GridCellRendererCollection
    {
        GridControlBase _grid;
        Dictionary<string, GridCellRendererBase> _renderers = new Dictionary<string, GridCellRendererBase>();

        internal GridCellRendererCollection(GridControlBase grid) { _grid = grid; }

        public GridCellRendererBase this[string cellType]
        {
            get
            {
                GridCellRendererBase r;
                if (!_renderers.TryGetValue(cellType, out r) && _grid.Model.CellModels[cellType] != null)
                {
                    _renderers[cellType] = null; // a renderer's constructor may paint the grid: no second one meanwhile
                    _renderers[cellType] = r = _grid.Model.CellModels[cellType].CreateRenderer(_grid);
                }
                return r;
            }
        }
    }

    /// <summary>A grid view over a model: draws the cells as text, raises the header-click and style events.</summary>
    public class GridControlBase : Control
    {
        GridModel _model;

        public GridControlBase() : this(new GridModel()) { }

        public GridControlBase(GridModel model)
        {
            _model = model;
            _model.View = this;
            DefaultRowHeight = Font.Height + 4;
            CurrentCell = new GridCurrentCell(this);
            CellRenderers = new GridCellRendererCollection(this);
            ViewLayout = new GridViewLayout(this);
            RowHeights = new GridRowHeights(this);
            DoubleBuffered = true;
            BackColor = SystemColors.Window;
        }

        public GridModel Model { get { return _model; } }
        public GridCurrentCell CurrentCell { get; private set; }
        public GridCellRendererCollection CellRenderers { get; private set; }
        public GridViewLayout ViewLayout { get; private set; }
        public GridRowHeights RowHeights { get; private set; }
        public int DefaultRowHeight { get; set; }
        public GridCellModelCollection CellModels { get { return _model.CellModels; } }
        public int RowCount { get { return _model.RowCount; } set { _model.RowCount = value; } }
        public int ColCount { get { return _model.ColCount; } set { _model.ColCount = value; } }
        public GridColsInfo Cols { get { return _model.Cols; } }

        public GridStyleInfo this[int row, int col] { get { return _model[row, col]; } }

        public event GridPrepareViewStyleInfoEventHandler PrepareViewStyleInfo;
        public event GridCellClickEventHandler CellClick;

        public int GetColWidth(int col) { int w; return _model.Cols.Widths.TryGetValue(col, out w) ? w : 64; }

        public void SetColWidth(int from, int to, int width)
        {
            for (int c = from; c <= to; c++)
                _model.Cols.Widths[c] = width;
        }

        /// <summary>The cell's style as shown: a copy the PrepareViewStyleInfo handlers may change.</summary>
        public GridStyleInfo GetViewStyleInfo(int row, int col)
        {
            GridStyleInfo style = _model[row, col].Copy();
            if (PrepareViewStyleInfo != null)
                PrepareViewStyleInfo(this, new GridPrepareViewStyleInfoEventArgs(row, col, style));
            return style;
        }

        public void InvalidateRange(GridRangeInfo range) { Invalidate(ViewLayout.RangeInfoToRectangle(range)); }

        public bool RaiseCurrentCellDeleting() { return true; }

        public void ScrollCellInView(int row, int col) { }

        /// <summary>Row and column at a point of the view, -1 where there is none.</summary>
        public Point PointToRowCol(Point p)
        {
            // The column comes back in X and the row in Y. Syncfusion's PointToRowCol instead
            // reports them through out parameters and returns a bool.
            int row = -1, col = -1, y = 0, x = 0;
            for (int r = 0; r <= RowCount && row < 0; y += RowHeights[r++])
                if (p.Y >= y && p.Y < y + RowHeights[r]) row = r;
            for (int c = 1; c <= ColCount && col < 0; c++)
                if (!Cols.Hidden[c])
                {
                    if (p.X >= x && p.X < x + GetColWidth(c)) col = c;
                    x += GetColWidth(c);
                }
            return new Point(col, row);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            Point rc = PointToRowCol(e.Location);
            if (rc.X > 0 && rc.Y >= 0 && CellClick != null)
                CellClick(this, new GridCellClickEventArgs(rc.Y, rc.X, e));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int y = 0;
            for (int r = 0; r <= RowCount; y += RowHeights[r++])
            {
                int x = 0;
                // Column 0 is never drawn or hit-tested here, and row 0 serves as the header. In
                // Syncfusion, column 0 holds the row headers.
                for (int c = 1; c <= ColCount; c++)
                {
                    if (Cols.Hidden[c])
                        continue;
                    Rectangle cell = new Rectangle(x, y, GetColWidth(c), RowHeights[r]);
                    GridStyleInfo style = GetViewStyleInfo(r, c);
                    GridCellRendererBase renderer = style.CellType == null ? null : CellRenderers[style.CellType];
                    if (r == 0)
                        e.Graphics.FillRectangle(SystemBrushes.Control, cell);
                    else if (IsSelectedRow(r))
                        e.Graphics.FillRectangle(SystemBrushes.Highlight, cell);
                    if (renderer != null)
                        renderer.Draw(e.Graphics, cell, r, c, style);
                    e.Graphics.DrawRectangle(SystemPens.ControlDark, cell.X, cell.Y, cell.Width - 1, cell.Height - 1);
                    x += cell.Width;
                }
            }
        }

        protected virtual bool IsSelectedRow(int row) { return false; }
    }

    public class GridControl : GridControlBase
    {
        public GridScrollbarMode VScrollBehavior { get; set; }
        public GridScrollbarMode HScrollBehavior { get; set; }
        /// <summary>
        /// AllowSelection and the model's selection ranges are stored but never read in this stub,
        /// and the only highlighted row is the parent GridListControl's selected item. In
        /// Syncfusion, these flags decide what mouse and keys select, and selected ranges are
        /// drawn.
        /// </summary>
        public GridSelectionFlags AllowSelection { get; set; }

        protected override bool IsSelectedRow(int row)
        {
            GridListControl list = Parent as GridListControl;
            return list != null && list.SelectedIndex == row - 1;
        }
    }

    public class GridModelDataBinder
    {
        /// <summary>
        /// EditModeChanged is never raised and IsAddNew is only stored. This binder does no data
        /// binding, unlike Syncfusion's.
        /// </summary>
        public event EventHandler EditModeChanged;
        public bool IsAddNew { get; set; }
    }

    public class GridBoundColumn
    {
        public object Tag { get; set; }
    }

    public class GridBoundColumnsCollection : List<GridBoundColumn> { }

    public class GridDataBoundGrid : GridControlBase
    {
        public GridModelDataBinder Binder = new GridModelDataBinder();
        public GridBoundColumnsCollection GridBoundColumns = new GridBoundColumnsCollection();

        /// <summary>
        /// These three events are never raised here, since no current-cell move runs through this
        /// grid. Syncfusion raises them around each move of the current cell.
        /// </summary>
        public event GridCurrentCellMovingEventHandler CurrentCellMoving;
        public event GridCurrentCellMovedEventHandler CurrentCellMoved;
        public event GridCurrentCellMoveFailedEventHandler CurrentCellMoveFailed;
    }

    public class GridCurrentCellMovingEventArgs : CancelEventArgs { }
    public class GridCurrentCellMovedEventArgs : EventArgs { }
    public class GridCurrentCellMoveFailedEventArgs : EventArgs { }
    public delegate void GridCurrentCellMovingEventHandler(object sender, GridCurrentCellMovingEventArgs e);
    public delegate void GridCurrentCellMovedEventHandler(object sender, GridCurrentCellMovedEventArgs e);
    public delegate void GridCurrentCellMoveFailedEventHandler(object sender, GridCurrentCellMoveFailedEventArgs e);

    public class GridCellClickEventArgs : EventArgs
    {
        public GridCellClickEventArgs(int row, int col, MouseEventArgs e) { RowIndex = row; ColIndex = col; MouseEventArgs = e; }

        public int RowIndex { get; private set; }
        public int ColIndex { get; private set; }
        public MouseEventArgs MouseEventArgs { get; private set; }
    }

    public delegate void GridCellClickEventHandler(object sender, GridCellClickEventArgs e);

    public class GridPrepareViewStyleInfoEventArgs : EventArgs
    {
        public GridPrepareViewStyleInfoEventArgs(int row, int col, GridStyleInfo style) { RowIndex = row; ColIndex = col; Style = style; }

        public int RowIndex { get; private set; }
        public int ColIndex { get; private set; }
        public GridStyleInfo Style { get; private set; }
    }

    public delegate void GridPrepareViewStyleInfoEventHandler(object sender, GridPrepareViewStyleInfoEventArgs e);

    /// <summary>A cell type: turns values into text and back, and makes the renderer that draws it.</summary>
    public class GridCellModelBase
    {
        public GridCellModelBase(GridModel grid) { Grid = grid; }

        public GridModel Grid { get; private set; }
        public bool AllowFloating { get; set; }
        public Size ButtonBarSize { get; set; }

        public virtual GridCellRendererBase CreateRenderer(GridControlBase control) { return new GridStaticCellRenderer(control, this); }

        /// <summary>
        /// This stores the text itself as the cell value, untouched by CellValueType or Format,
        /// whereas Syncfusion parses the text into the cell's value type.
        /// </summary>
        public virtual bool ApplyFormattedText(GridStyleInfo style, string text, int textInfo)
        {
            style.CellValue = text;
            return true;
        }

        public virtual string GetFormattedText(GridStyleInfo style, object value, int textInfo)
        {
            GridCellTextEventArgs e = new GridCellTextEventArgs("", style, value, textInfo);
            Grid.RaiseQueryCellFormattedText(e);
            return e.Handled ? e.Text : Syncfusion.Styles.ValueConvert.FormatValue(value, style.CellValueType, style.Format, style.CultureInfo, null);
        }

        public Size GetCellClientSize(int row, int col, GridStyleInfo style)
        {
            GridControlBase view = style.GetActiveGridView();
            return view == null ? Size.Empty : new Size(view.GetColWidth(col) - ButtonBarSize.Width, view.RowHeights[row]);
        }

        public void SetActiveText(int row, int col, string text) { ApplyFormattedText(Grid[row, col], text, 0); }
    }

    public class GridStaticCellModel : GridCellModelBase
    {
        public GridStaticCellModel(GridModel grid) : base(grid) { }
    }

    /// <summary>A header cell that shows a sort glyph for the ListSortDirection in its style's Tag.</summary>
    public class GridSortColumnHeaderCellModel : GridStaticCellModel
    {
        public GridSortColumnHeaderCellModel(GridModel grid) : base(grid) { ButtonBarSize = new Size(12, 0); }

        public override GridCellRendererBase CreateRenderer(GridControlBase control) { return new SortHeaderRenderer(control, this); }

        class SortHeaderRenderer : GridStaticCellRenderer
        {
            public SortHeaderRenderer(GridControlBase grid, GridCellModelBase model) : base(grid, model) { }

            protected override void OnDraw(Graphics g, Rectangle r, int row, int col, GridStyleInfo style)
            {
                base.OnDraw(g, r, row, col, style);
                int x = r.Right - 10, y = r.Top + r.Height / 2;
                Point[] glyph = (style.Tag is ListSortDirection && (ListSortDirection)style.Tag == ListSortDirection.Descending)
                    ? new[] { new Point(x - 3, y - 2), new Point(x + 3, y - 2), new Point(x, y + 2) }
                    : new[] { new Point(x - 3, y + 2), new Point(x + 3, y + 2), new Point(x, y - 2) };
                g.FillPolygon(SystemBrushes.ControlDark, glyph);
            }
        }
    }

    /// <summary>Draws and edits the cells of one cell type in one grid view.</summary>
    public class GridCellRendererBase : IDisposable
    {
        Control _control;

        public GridCellRendererBase(GridControlBase grid, GridCellModelBase model) { Grid = grid; Model = model; }

        public GridControlBase Grid { get; private set; }
        public GridCellModelBase Model { get; private set; }
        public GridCurrentCell CurrentCell { get { return Grid.CurrentCell; } }
        public bool SupportsFocusControl { get; set; }
        public object ControlValue { get; set; }
        public string ControlText { get { return ControlValue == null ? "" : StyleInfo.GetFormattedText(ControlValue); } }
        public int RowIndex { get; private set; }
        public int ColIndex { get; private set; }
        public bool Initalized { get; private set; }
        public GridStyleInfo StyleInfo { get { return Grid.Model[RowIndex, ColIndex]; } }

        public void SetControl(Control control) { _control = control; }

        public GridCellLayout GetCellLayout(int row, int col, GridStyleInfo style)
        {
            Rectangle r = Grid.ViewLayout.RangeInfoToRectangle(GridRangeInfo.Cell(row, col));
            return new GridCellLayout { ClientRectangle = GridMargins.RemoveMargins(r, Grid.Model.StyleInfoBordersToMargins(style)) };
        }

        public void Initialize(int row, int col)
        {
            RowIndex = row;
            ColIndex = col;
            OnInitialize(row, col);
            Initalized = true;
        }

        public bool IsReadOnly() { return StyleInfo.ReadOnly; }

        public bool OnDeleting() { return true; }

        public bool NotifyCurrentCellChanging() { return true; }

        public void InitializeControlText(object value)
        {
            ControlValue = value;
            if (_control != null) _control.Text = StyleInfo.GetFormattedText(value);
        }

        public void Draw(Graphics g, Rectangle r, int row, int col, GridStyleInfo style) { OnDraw(g, r, row, col, style); }

        public void Dispose() { Dispose(true); }

        protected virtual void Dispose(bool disposing) { }

        protected virtual void OnDraw(Graphics g, Rectangle clientRectangle, int rowIndex, int colIndex, GridStyleInfo style)
        {
            Rectangle text = GridMargins.RemoveMargins(clientRectangle, style.TextMargins);
            TextRenderer.DrawText(g, style.Text, style.GdipFont, text, SystemColors.WindowText, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.Left);
        }

        /// <summary>
        /// Of these hooks, this stub calls only OnInitialize (through Initialize), besides OnDraw
        /// through Draw. Syncfusion's grid calls them as cells are activated, clicked, edited,
        /// validated and saved.
        /// </summary>
        protected virtual void OnInitialize(int rowIndex, int colIndex) { }
        protected virtual bool OnSaveChanges() { return false; }
        protected virtual void OnRejectChanges() { }
        protected virtual void OnDeactived(int rowIndex, int colIndex) { }
        protected virtual void OnActivated() { }
        protected virtual void OnBeginEdit() { }
        protected virtual bool IsDroppedDown { get { return false; } }
        protected virtual void NotifyCurrentCellChanged() { }
        protected virtual bool OnValidate() { return true; }
        protected virtual void OnCloseDropDown(Syncfusion.Windows.Forms.PopupCloseType reason) { }
        protected virtual void OnClick(int rowIndex, int colIndex, MouseEventArgs e) { }
        protected virtual void OnDoubleClick(int rowIndex, int colIndex, MouseEventArgs e) { }
        protected virtual void OnKeyPress(KeyPressEventArgs e) { }
        protected virtual void OnKeyDown(KeyEventArgs e) { }

        public virtual bool ValidateString(string text) { return true; }
        public virtual bool CanCopy() { return false; }
        public virtual bool CanCut() { return false; }
        public virtual bool Cut() { return false; }
        public virtual bool CanPaste() { return false; }
        public virtual bool Paste() { return false; }
        public virtual bool IsRelatedControl(Control control, bool askPopupParent) { return false; }
    }

    public class GridStaticCellRenderer : GridCellRendererBase
    {
        public GridStaticCellRenderer(GridControlBase grid, GridCellModelBase model) : base(grid, model) { }
    }

    /// <summary>A list control that shows its bound list in a grid: row 0 the column names, one row per item.</summary>
    public class GridListControl : ListControl
    {
        IList _items = new object[0];
        PropertyDescriptorCollection _props = PropertyDescriptorCollection.Empty;
        int _selectedIndex = -1;

        public GridListControl()
        {
            Grid = new GridControl { Dock = DockStyle.Fill };
            Grid.MouseClick += Grid_MouseClick;
            Controls.Add(Grid);
            // TableStyle is kept but never applied to the grid's cells, while in Syncfusion it is
            // the base style that every cell inherits.
            TableStyle = new GridStyleInfo();
            // The list starts hidden here, whereas a new Syncfusion GridListControl, like any new
            // control, is visible.
            Visible = false;
        }

        /// <summary>
        /// MultiColumn, AutoSizeColumns and AllowResizeColumns are stored but have no effect here,
        /// and every item property becomes a column, 64 wide unless set. In Syncfusion, these
        /// properties choose between one and many columns, size columns to fit and let the user
        /// drag them.
        /// </summary>
        public bool MultiColumn { get; set; }
        public bool AutoSizeColumns { get; set; }
        public bool AllowResizeColumns { get; set; }
        public GridStyleInfo TableStyle { get; private set; }
        public GridControl Grid { get; private set; }

        public override int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                if (_selectedIndex == value) return;
                _selectedIndex = value < _items.Count ? value : -1;
                Grid.Invalidate();
                OnSelectedIndexChanged(EventArgs.Empty);
                OnSelectedValueChanged(EventArgs.Empty);
            }
        }

        public object SelectedItem
        {
            get { return _selectedIndex < 0 ? null : _items[_selectedIndex]; }
            set { SelectedIndex = _items.IndexOf(value); }
        }

        public new object SelectedValue
        {
            get { return SelectedItem == null ? null : FilterItemOnProperty(SelectedItem, ValueMember); }
            set
            {
                int index = -1;
                for (int i = 0; i < _items.Count && index < 0; i++)
                    if (Equals(FilterItemOnProperty(_items[i], ValueMember), value)) index = i;
                SelectedIndex = index;
            }
        }

        /// <summary>The data row (0-based) at a point of this control, -1 on the header or outside the rows.</summary>
        public int IndexFromPoint(Point p)
        {
            int row = Grid.PointToRowCol(Grid.PointToClient(PointToScreen(p))).Y;
            return row >= 1 ? row - 1 : -1;
        }

        protected override void OnDataSourceChanged(EventArgs e)
        {
            IBindingList bindingList = DataSource as IBindingList;
            if (bindingList != null)
                bindingList.ListChanged += delegate { Fill(); };
            Fill();
            base.OnDataSourceChanged(e);
        }

        protected override void SetItemsCore(IList items) { Fill(); }

        protected override void RefreshItem(int index) { Fill(); }

        /// <summary>Copies the bound list into the grid; the selected item stays selected.</summary>
        void Fill()
        {
            object selected = SelectedItem;
            _items = DataSource == null ? new object[0] : (IList)ListBindingHelper.GetList(DataSource);
            _props = ListBindingHelper.GetListItemProperties(DataSource);
            Grid.Model.ClearCells();
            Grid.Model.Cols.Names.Clear();
            foreach (PropertyDescriptor p in _props)
                Grid.Model.Cols.Names.Add(p.Name);
            Grid.ColCount = _props.Count;
            Grid.RowCount = _items.Count;
            for (int c = 1; c <= _props.Count; c++)
            {
                Grid[0, c].Text = _props[c - 1].Name;
                for (int r = 1; r <= _items.Count; r++)
                {
                    Grid[r, c].CellValue = _props[c - 1].GetValue(_items[r - 1]);
                    Grid[r, c].CellValueType = _props[c - 1].PropertyType;
                }
            }
            _selectedIndex = selected == null ? -1 : _items.IndexOf(selected);
            Grid.Invalidate();
        }

        void Grid_MouseClick(object sender, MouseEventArgs e)
        {
            int row = Grid.PointToRowCol(e.Location).Y;
            if (row >= 1)
                SelectedIndex = row - 1;
        }
    }
}
