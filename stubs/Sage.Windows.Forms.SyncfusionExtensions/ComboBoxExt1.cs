// Stand-in for Sage.Windows.Forms.SyncfusionExtensions: ComboBoxExt1, a combo made of a text box and a
// drop-down button whose drop-down is any list control (shown in a pop-up container below it), with its
// find-item, paste and close-on-click events; SortableDataView; MessageFilterEntryHelper.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

namespace Sage.Windows.Forms.SyncfusionExtensions
{
    public class FindItemEventArgs : EventArgs
    {
        public FindItemEventArgs(string prefix, bool ignoreCase) { Prefix = prefix; IgnoreCase = ignoreCase; FindIndex = -1; }

        public string Prefix { get; set; }
        public bool IgnoreCase { get; private set; }
        public int FindIndex { get; set; }
        public bool FindHandled { get; set; }
    }

    public delegate void FindItemEventHandler(object sender, FindItemEventArgs args);

    public class PasteEventArgs : EventArgs
    {
        public PasteEventArgs(string text) { Text = text; }

        public string Text { get; set; }
    }

    public delegate void PasteHandler(object sender, PasteEventArgs args);

    public class ComboBoxExt1 : Control
    {
        ListControl _list;
        Control _button = new Control { Dock = DockStyle.Right, Width = 18 };
        ComboBoxStyle _style = ComboBoxStyle.DropDown;
        bool _updating;

        public ComboBoxExt1()
        {
            TextBox = new TextBox { BorderStyle = BorderStyle.None, Dock = DockStyle.Fill };
            Controls.Add(TextBox);
            Controls.Add(_button);
            PopupContainer = new PopupControlContainer();
            Size = new Size(121, 21);
            Padding = new Padding(2, 3, 0, 0);
            BackColor = SystemColors.Window;
            AutoCompleteEnabled = true;
            TextBox.TextChanged += TextBox_TextChanged;
            TextBox.KeyPress += delegate(object s, KeyPressEventArgs e) { OnKeyPress(e); };
            TextBox.KeyDown += delegate(object s, KeyEventArgs e) { if (e.KeyCode == Keys.F4 || (e.Alt && e.KeyCode == Keys.Down)) DroppedDown = !DroppedDown; };
            _button.Click += delegate { DroppedDown = !DroppedDown; };
            _button.Paint += delegate(object s, PaintEventArgs e) { ControlPaint.DrawComboButton(e.Graphics, _button.ClientRectangle, ButtonState.Flat); };
        }

        public TextBox TextBox { get; private set; }
        public PopupControlContainer PopupContainer { get; private set; }
        public Control PopupControl { get; set; }
        public int DropDownWidth { get; set; }
        public string SavedValue { get; set; }
        public bool UseColors { get; set; }
        public bool AllowNull { get; set; }
        public bool AutoCompleteEnabled { get; set; }
        public bool NeedLayout { get { return false; } }
        public bool ReadOnly { get { return TextBox.ReadOnly; } set { TextBox.ReadOnly = value; } }

        public ListControl ListControl
        {
            get { return _list; }
            set
            {
                _list = value;
                _list.MouseClick += List_MouseClick;
                _list.Controls.Cast<Control>().ToList().ForEach(c => c.MouseClick += List_MouseClick);
            }
        }

        public override string Text
        {
            get { return TextBox.Text; }
            set { TextBox.Text = value; }
        }

        public ComboBoxStyle DropDownStyle
        {
            get { return _style; }
            set
            {
                _style = value;
                TextBox.ReadOnly = value == ComboBoxStyle.DropDownList;
                if (DropDownStyleChanged != null) DropDownStyleChanged(this, EventArgs.Empty);
            }
        }

        public object SelectedValue
        {
            get { return _list == null ? null : _list.SelectedValue; }
            set { if (_list != null) { _list.SelectedValue = value; UpdateText(false); } }
        }

        public bool DroppedDown
        {
            get { return PopupContainer.IsShowing(); }
            set
            {
                if (value == DroppedDown || PopupControl == null) return;
                if (value)
                {
                    if (DropDown != null) DropDown(this, EventArgs.Empty);
                    PopupControl.Width = DropDownWidth > 0 ? DropDownWidth : Width;
                    PopupContainer.ShowPopup(PopupControl, this);
                }
                else
                    PopupContainer.HidePopup(PopupCloseType.Canceled);
            }
        }

        public event FindItemEventHandler HandleFindItem;
        public event EventHandler DropDownStyleChanged;
        public event EventHandler DropDown;
        public event MouseClickCancelEventHandler DropDownCloseOnClick;
        public event PasteHandler Pasting;
        public event EventHandler SelectionChangeCommitted;

        /// <summary>Shows the selected item's text.</summary>
        public void UpdateText(bool raiseEvents)
        {
            _updating = true;
            Text = _list == null || _list.SelectedIndex < 0 ? "" : _list.GetItemText(((IList)ListBindingHelper.GetList(_list.DataSource))[_list.SelectedIndex]);
            _updating = false;
        }

        public void RestoreSavedValue(bool raiseEvents) { Text = SavedValue; }

        public new void Layout(Graphics g) { PerformLayout(); }

        /// <summary>Index of the first item whose text starts with the text; HandleFindItem may answer instead.</summary>
        public int FindItem(string text)
        {
            FindItemEventArgs args = new FindItemEventArgs(text, true);
            if (HandleFindItem != null) HandleFindItem(this, args);
            if (args.FindHandled || _list == null || _list.DataSource == null) return args.FindIndex;
            IList items = (IList)ListBindingHelper.GetList(_list.DataSource);
            for (int i = 0; i < items.Count; i++)
                if (_list.GetItemText(items[i]).StartsWith(text, StringComparison.CurrentCultureIgnoreCase)) return i;
            return -1;
        }

        public bool IsCutEnabled() { return !ReadOnly && TextBox.SelectionLength > 0; }

        public void Cut() { TextBox.Cut(); }

        public bool IsPasteEnabled() { return !ReadOnly && Clipboard.ContainsText(); }

        public void Paste()
        {
            PasteEventArgs args = new PasteEventArgs(Clipboard.GetText());
            if (Pasting != null) Pasting(this, args);
            TextBox.SelectedText = args.Text;
        }

        void TextBox_TextChanged(object sender, EventArgs e)
        {
            OnTextChanged(e);
            if (_updating || !AutoCompleteEnabled || Text.Length == 0 || _list == null) return;
            int index = FindItem(Text);
            if (index >= 0) _list.SelectedIndex = index;
        }

        void List_MouseClick(object sender, MouseEventArgs e)
        {
            MouseClickCancelEventArgs args = new MouseClickCancelEventArgs(((Control)sender).PointToScreen(e.Location));
            if (DropDownCloseOnClick != null) DropDownCloseOnClick(this, args);
            if (args.Cancel) return;
            UpdateText(true);
            PopupContainer.HidePopup(PopupCloseType.Done);
            if (SelectionChangeCommitted != null) SelectionChangeCommitted(this, EventArgs.Empty);
        }
    }

    /// <summary>A view of a DataView's rows that sorts by one column, with a comparer per column where one is set.</summary>
    public class SortableDataView : List<DataRowView>, IBindingList, ITypedList
    {
        DataView _view;
        Dictionary<string, IComparer> _comparers = new Dictionary<string, IComparer>();

        public SortableDataView(DataView view)
        {
            _view = view;
            AddRange(view.Cast<DataRowView>());
        }

        public void SetComparer(string column, IComparer comparer) { _comparers[column] = comparer; }

        public void Sort(string column, ListSortDirection direction)
        {
            IComparer comparer;
            if (!_comparers.TryGetValue(column, out comparer)) comparer = Comparer.Default;
            List<DataRowView> rows = _view.Cast<DataRowView>().ToList();
            Comparison<DataRowView> compare = (a, b) => comparer.Compare(a[column] is DBNull ? null : a[column], b[column] is DBNull ? null : b[column]);
            rows.Sort(direction == ListSortDirection.Ascending ? compare : (a, b) => compare(b, a));
            Clear();
            AddRange(rows);
            SortProperty = ((ITypedList)this).GetItemProperties(null)[column];
            SortDirection = direction;
            if (ListChanged != null) ListChanged(this, new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        public event ListChangedEventHandler ListChanged;
        public bool AllowEdit { get { return false; } }
        public bool AllowNew { get { return false; } }
        public bool AllowRemove { get { return false; } }
        public bool IsSorted { get { return SortProperty != null; } }
        public ListSortDirection SortDirection { get; private set; }
        public PropertyDescriptor SortProperty { get; private set; }
        public bool SupportsChangeNotification { get { return true; } }
        public bool SupportsSearching { get { return false; } }
        public bool SupportsSorting { get { return true; } }
        public void AddIndex(PropertyDescriptor property) { }
        public object AddNew() { throw new NotSupportedException(); }
        public void ApplySort(PropertyDescriptor property, ListSortDirection direction) { Sort(property.Name, direction); }
        public int Find(PropertyDescriptor property, object key) { return FindIndex(r => Equals(property.GetValue(r), key)); }
        public void RemoveIndex(PropertyDescriptor property) { }
        public void RemoveSort() { }
        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors) { return ((ITypedList)_view).GetItemProperties(listAccessors); }
        public string GetListName(PropertyDescriptor[] listAccessors) { return _view.Table.TableName; }
    }

    public static class MessageFilterEntryHelper
    {
        public static void AddMessageFilter(IMessageFilter filter, bool unused) { Application.AddMessageFilter(filter); }

        public static void RemoveMessageFilter(IMessageFilter filter) { Application.RemoveMessageFilter(filter); }
    }
}
