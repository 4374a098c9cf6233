/*
 * Checks shared WinForms controls and agents the way a host form uses them. Most tests work over a
 * four-row colour table, exposed through Provider with Id as the value member and Name as the
 * display member. Saved list layouts go to a property store directory chosen through an
 * environment variable. Some tests show a form and raise header clicks through reflection. Others
 * check grid-cell text mapping, message-board XML sent to a shell, and a progress dialog that runs
 * work for its caller.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Sage.AOF;
using Sage.UI.AppShell;
using Sage.Windows.Forms.CRE.Controls;
using Sage.Windows.Forms.SyncfusionExtensions;
using Syncfusion.Windows.Forms.Grid;
using Xunit;

namespace Tests
{
    /// <summary>Part 008: each control as a host form uses it, over a colour table.</summary>
    public class CreControlsTests
    {
        /// <summary>
        /// Ids come from the row count before each add, so Red=1, Green=2, Blue=3 and Cyan=4.
        /// </summary>
        static DataTable Colours()
        {
            var t = new DataTable("Colours");
            t.Columns.Add("Id", typeof(int));
            t.Columns.Add("Name", typeof(string));
            foreach (var n in new[] { "Red", "Green", "Blue", "Cyan" })
                t.Rows.Add(t.Rows.Count + 1, n);
            return t;
        }

        /// <summary>The host's provider: value member Id, display member Name.</summary>
        class Provider : IListDataProvider
        {
            /// <summary>
            /// Set by each test, and queried by FindExact and GetRow.
            /// </summary>
            public DataTable GridDataSource { get; set; }
            public StringCollection ColumnHeadings { get { return null; } }
            public StringCollection HiddenColumns { get { return null; } }
            public string MetaDataTableName { get { return "Colours"; } }
            public string DefaultValueMember { get { return "Id"; } }
            public string DefaultDisplayMember { get { return "Name"; } }
            public event EventHandler DataSourceRequeried { add { } remove { } }
            public void Validate(object sender, CancelEventArgs e) { }
            public int GetDefaultColumnWidth(string column) { return 2; }
            public int GetMaxColumnWidth(string column) { return 10; }
            /// <summary>
            /// Trims the typed text, so " Blue " in the combo-cell test matches Blue.
            /// </summary>
            public string Format(string text) { return text.Trim(); }
            public bool FindExact(string text, out string value)
            {
                // Single quotes are doubled for the DataTable.Select filter. DataTable comparisons
                // ignore case by default, so "blue" would also match.
                DataRow row = GridDataSource.Select("Name = '" + text.Replace("'", "''") + "'").FirstOrDefault();
                // Returns the row's Id as text, so Blue gives "3".
                value = row == null ? null : row["Id"].ToString();
                return row != null;
            }
            /// <summary>
            /// The value is converted with Convert.ToInt32. An id with no row, such as 9, gives
            /// null.
            /// </summary>
            public DataRow GetRow(object value) { return GridDataSource.Select("Id = " + Convert.ToInt32(value)).FirstOrDefault(); }
            public void Requery() { }
            public IComparer GetComparer(string column) { return null; }
        }

        [Fact]
        public void ListSelectorRestoresTheColumnLayoutSavedUnderItsTitleAndColumns()
        {
            // A fresh store directory, so no layout saved by an earlier run can be restored.
            Environment.SetEnvironmentVariable("SAGE_PROPERTY_STORE", Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
            // The same column list is given to all three selectors, so only the title differs
            // between them.
            var columns = new[] { new ListSelectorColumn("Id", "Code", null, true), new ListSelectorColumn("Name", "Colour", null, false) }.ToList();
            using (var first = new ListSelector { Text = "Pick" })
            {
                first.Columns = columns;
                first.DataSource = Colours();
                first.Show();
                DataGridView grid = first.Controls.OfType<DataGridView>().Single();
                grid.Columns["Id"].Visible = false;
                // Closing saves the layout, with Id hidden, under the title "Pick" and these
                // columns.
                first.Close();
            }
            using (var second = new ListSelector { Text = "Pick" })
            {
                second.Columns = columns;
                DataGridView grid = second.Controls.OfType<DataGridView>().Single();
                // Setting Columns alone restores the saved layout, without a DataSource or Show.
                Assert.False(grid.Columns["Id"].Visible);
            }
            using (var other = new ListSelector { Text = "Other" })
            {
                other.Columns = columns;
                // The title "Other" has no saved layout, so Id stays visible.
                Assert.True(other.Controls.OfType<DataGridView>().Single().Columns["Id"].Visible);
            }
        }

        [Fact]
        public void GridStateMatchesColumnsByNameAndSkipsUnknownNames()
        {
            var grid = new DataGridView();
            grid.Columns.Add("A", "A");
            grid.Columns.Add("B", "B");
            var component = new DataGridViewGridStateComponent(grid);
            // Reads the grid's current widths and visibility as a state object that can be changed
            // and loaded back.
            var state = component.RetrieveGridState();
            state.Columns[0].Width = 150;
            state.Columns[1].Hidden = true;
            // A column named Gone has no match in the grid.
            state.Columns.Add(new Sage.Windows.Forms.AOF.ColState { DataName = "Gone", Width = 10 });
            // Columns are matched by name, and Gone is skipped without error.
            component.LoadGridState(state);
            Assert.Equal(150, grid.Columns["A"].Width);
            Assert.False(grid.Columns["B"].Visible);
        }

        [Fact]
        public void TextBoxWithListKeepsTextWithinMaxLength()
        {
            var box = new TextBoxWithList { MaxLength = 5 };
            box.TextValue = "Red";
            // "Magenta" has 7 characters against MaxLength 5, so it is rejected whole and "Red"
            // stays, not cut to "Magen".
            box.TextValue = "Magenta";
            Assert.Equal("Red", box.TextValue);
        }

        [Fact]
        public void DynamicToolTipShowsOnlyOverflowingTextAndFollowsChanges()
        {
            var form = new Form();
            // A 60-pixel box with long text, so the text overflows.
            var box = new TextBox { Width = 60, Text = "A text far wider than sixty pixels" };
            form.Controls.Add(box);
            var tip = new ToolTip();
            var agent = new DynamicToolTipAgent { ToolTipControl = tip, ParentControl = form };
            agent.SetEnableDynamicTooltip(box, true);
            // Activate with an empty WorkingSet starts the agent's work on the registered box.
            agent.Activate(new WorkingSet());
            Assert.Equal(box.Text, tip.GetToolTip(box));
            box.Text = "ok";
            // Once the text fits, the tooltip becomes empty.
            Assert.Equal("", tip.GetToolTip(box));
        }

        [Fact]
        public void ComboDropGridSortsByDisplayMemberThenByClickedHeaderAndBestFitsTypedText()
        {
            var form = new Form();
            var combo = new ComboBoxExt1 { Width = 100, Name = "c" };
            form.Controls.Add(combo);
            // Shown so the combo and its drop list have handles and a layout before the agent
            // attaches.
            form.Show();
            var agent = new ComboDropGridAgent { InstanceName = "a" };
            // The provider is attached before Activate, which builds the drop grid from it.
            agent.SetDataProvider(combo, new Provider { GridDataSource = Colours() });
            agent.Activate(new WorkingSet());
            var list = (GridListControl)combo.ListControl;
            // Grid[1, 2] is the first data row, Name column. Sorted by Name, the order is Blue,
            // Cyan, Green, Red.
            Assert.Equal("Blue", list.Grid[1, 2].Text);
            combo.DroppedDown = true;
            // Dropping down widens the list to at least the combo's width, and the combo's
            // DropDownWidth follows it.
            Assert.True(list.Width >= combo.Width);
            Assert.Equal(list.Width, combo.DropDownWidth);
            combo.DroppedDown = false;
            // best fit on typed text (DropDown style): the first row, in sort order, starting with it
            Assert.Equal(2, combo.FindItem("gr"));
            // a click on the sorted header reverses the sort, on another header sorts by it
            var rect = list.Grid.ViewLayout.RangeInfoToRectangle(GridRangeInfo.Cell(0, 2));
            ClickAt(list.Grid, rect.X + 2, rect.Y + 2);
            // Clicking the Name header again reverses the order, so Red comes first.
            Assert.Equal("Red", list.Grid[1, 2].Text);
            rect = list.Grid.ViewLayout.RangeInfoToRectangle(GridRangeInfo.Cell(0, 1));
            ClickAt(list.Grid, rect.X + 2, rect.Y + 2);
            // Clicking the Id header sorts by Id, so the first row shows "1".
            Assert.Equal("1", list.Grid[1, 1].Text);
            // best fit now searches the sorted column
            Assert.Equal(2, combo.FindItem("3"));
            form.Close();
        }

        static void ClickAt(Control c, int x, int y)
        {
            // OnMouseClick is protected, so it is called through reflection with a single left
            // click at the given client point.
            typeof(Control).GetMethod("OnMouseClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(c, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
        }

        [Fact]
        public void ComboCellStoresTheValueOfTheProvidersRowAndShowsItsText()
        {
            var grid = new GridControl { RowCount = 1, ColCount = 1 };
            // A cell model tied to the grid's model, a WorkingSet, the text "init" and the colour
            // provider.
            var model = new ComboBoxExt1GridCellModel(grid.Model, new WorkingSet(), "init", new Provider { GridDataSource = Colours() });
            grid.CellModels.Add("Combo", model);
            GridStyleInfo style = grid[1, 1];
            style.CellType = "Combo";
            // The text is trimmed to "Blue", FindExact finds id 3, and the method returns true.
            Assert.True(model.ApplyFormattedText(style, " Blue ", 0));
            Assert.Equal("3", style.CellValue);
            // An unknown name returns false and leaves the stored value unchanged.
            Assert.False(model.ApplyFormattedText(style, "Purple", 0));
            Assert.Equal("3", style.CellValue);
            // Text shows the display name for the stored value.
            Assert.Equal("Blue", style.Text);
            style.CellValue = 9;
            // A value with no provider row is shown as its own text.
            Assert.Equal("9", style.Text);
        }

        class Shell : IAppShell
        {
            /// <summary>
            /// The message board to which the launcher sends its XML.
            /// </summary>
            public MessageBoard LocalMessageBoard { get; } = new MessageBoard();
        }

        [Fact]
        public void ChecklistPageIsSentToTheShellWithTheLinkFromTheFileOrigin()
        {
            var shell = new Shell();
            string sent = null;
            // Keeps the last XML sent on the board.
            shell.LocalMessageBoard.MessageSent += (xml, sender) => sent = xml;
            var ws = new WorkingSet();
            // The origin is joined to the page name with a slash to form the Url.
            ws.SetValue("CheckListFileOrigin", "http://127.0.0.1/lists");
            new CheckListTaskLauncher(shell) { ObjectReference = ws }.LaunchPage("a.htm", "A");
            Assert.Contains("ExecuteTask", sent);
            Assert.Contains("Url=\"http://127.0.0.1/lists/a.htm\"", sent);
            sent = null;
            new CheckListTaskLauncher(shell) { ObjectReference = new WorkingSet() }.LaunchPage("b.htm", "B");
            // Without an origin, the Url is the page name alone.
            Assert.Contains("Url=\"b.htm\"", sent);
        }

        [Fact]
        public void WaitProgressRunsTheWorkerWithArgsAndCultureAndRethrowsItsFailure()
        {
            object[] seen = null;
            string culture = null;
            System.Globalization.CultureInfo caller = System.Threading.Thread.CurrentThread.CurrentCulture;
            // Switches the caller to fr-FR and restores the old culture in finally, so later tests
            // are unaffected.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("fr-FR");
            try
            {
                // The worker sees the args array passed in, and runs under the caller's culture.
                WaitProgress.ShowDialog((s, e) => { seen = e.Args; culture = System.Threading.Thread.CurrentThread.CurrentCulture.Name; },
                    new object[] { "Red", 3 }, new[] { "Counting colours", "Please wait" });
                Assert.Equal(new object[] { "Red", 3 }, seen);
                Assert.Equal("fr-FR", culture);
                // A worker exception comes back wrapped in WaitProgressException, with the
                // original as InnerException. This overload takes a single caption and no args.
                var failure = Assert.Throws<WaitProgressException>(() =>
                    WaitProgress.ShowDialog((s, e) => { throw new InvalidOperationException("no colours"); }, "Counting colours"));
                Assert.Equal("no colours", failure.InnerException.Message);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = caller;
            }
        }
    }
}
