using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Sage.AOF;
using Sage.Windows.Forms.CRE.Controls;
using Sage.Windows.Forms.SyncfusionExtensions;
using Syncfusion.Windows.Forms.Grid;

namespace Examples
{
    /// <summary>
    /// The host of part 008: one form with each control over a small colour table.
    /// <c>crecontrols [list|textlist|cell|wait|dropdown|checklist] [screenshot.png]</c> runs the step after
    /// the form shows, takes the screenshot and closes; with no step the form stays open.
    /// </summary>
    static class CreControls
    {
        public static int Run(string[] args)
        {
            // The first argument is the step and the second the screenshot path; either may be
            // absent.
            string step = args.Length > 0 ? args[0] : null, shot = args.Length > 1 ? args[1] : null;
            DataTable table = ColourTable();
            var provider = new TableListProvider(table);
            // Id is shown under the heading "Code" and Name under "Colour"; the remaining
            // arguments are passed as given.
            var columns = new List<ListSelectorColumn> {
                new ListSelectorColumn("Id", "Code", null, true),
                new ListSelectorColumn("Name", "Colour", null, false) };
            var ws = new WorkingSet();
            ws.SetValue("CheckListFileOrigin", "file:///checklists");
            // The provider is stored under "Colours", which is the name the combo cell model below
            // is given.
            ws.SetValue("Colours", provider);

            Form form = new Form { Text = "Part 008 controls", ClientSize = new Size(640, 470) };
            var textBoxWithList = new TextBoxWithList { Location = new Point(150, 12), Width = 200, ListText = "Pick a colour",
                ListDataSource = table, ListColumns = columns, ListSelectedItemText = o => (string)((DataRowView)o)["Name"] };
            var grid = new DataGridView { Location = new Point(12, 44), Size = new Size(338, 120), AutoGenerateColumns = false };
            grid.Columns.Add(new DataGridViewTextboxWithListColumn { Name = "Colour", HeaderText = "Colour (text box with list)", Width = 200,
                ListText = "Pick a colour", ListDataSource = table, ListColumns = columns, ListSelectedItemText = o => (string)((DataRowView)o)["Name"] });
            grid.Rows.Add("Red");
            grid.Rows.Add("Blue");
            var longText = new TextBox { Location = new Point(150, 176), Width = 120, Text = "A description much longer than this box is wide" };
            var combo = new ComboBoxExt1 { Location = new Point(150, 208), Width = 150, Name = "comboColour" };
            var cellGrid = new GridControl { Location = new Point(370, 44), Size = new Size(250, 80) };
            var status = new Label { Location = new Point(12, 440), Width = 610, Text = "" };
            form.Controls.AddRange(new Control[] { Caption("Text box with list:", 12), textBoxWithList, grid,
                Caption("Tooltip text box:", 176), longText, Caption("Combo drop grid:", 208), combo, cellGrid, status });
            Button[] buttons = {
                new Button { Text = "List selector…" }, new Button { Text = "Wait…" },
                new Button { Text = "Checklist page" }, new Button { Text = "Save layout" }, new Button { Text = "Restore layout" } };
            for (int i = 0; i < buttons.Length; i++)
            {
                // Buttons go two to a row, 130 pixels apart and 32 down per row: button 0 at
                // (370,140), 1 at (500,140), 2 at (370,172), 4 at (370,204).
                buttons[i].SetBounds(370 + (i % 2) * 130, 140 + (i / 2) * 32, 120, 26);
                form.Controls.Add(buttons[i]);
            }

            var toolTip = new ToolTip();
            var tipAgent = new DynamicToolTipAgent { ToolTipControl = toolTip, ParentControl = form };
            // Dynamic tooltips are enabled on the long text box and the combo; the agent is
            // activated only once the form has shown.
            tipAgent.SetEnableDynamicTooltip(longText, true);
            tipAgent.SetEnableDynamicTooltip(combo, true);
            var comboAgent = new ComboDropGridAgent { InstanceName = "colours" };
            comboAgent.SetDataProvider(combo, provider);

            cellGrid.RowCount = 2;
            cellGrid.ColCount = 2;
            cellGrid.SetColWidth(1, 2, 120);
            // The model is registered under "ComboBoxExt1", the same string the CellType
            // assignments below use to pick it.
            cellGrid.CellModels.Add("ComboBoxExt1", new ComboBoxExt1GridCellModel(cellGrid.Model, ws, "cellInit", "Colours"));
            cellGrid[0, 1].Text = "Stored value";
            cellGrid[0, 2].Text = "Shown (combo cell)";
            for (int r = 1; r <= 2; r++)
            {
                // Column 1 stores the Id as text, "2" for row 1 and "4" for row 2 (Green and Amber
                // in the table), and the combo cell in column 2 receives the same value.
                cellGrid[r, 1].CellValue = r == 1 ? "2" : "4";
                cellGrid[r, 2].CellType = "ComboBoxExt1";
                cellGrid[r, 2].CellValue = cellGrid[r, 1].CellValue;
            }

            ws.MessageBoard().MessageSent += (xml, sender) => Console.WriteLine("message board: " + xml);
            var launcher = new CheckListTaskLauncher(new ExampleShell(ws.MessageBoard())) { ObjectReference = ws };
            // saved stays null until Save layout is clicked, so Restore layout loads nothing
            // before that but still reports.
            Sage.Windows.Forms.AOF.GridState saved = null;
            var layout = new DataGridViewGridStateComponent(grid);

            buttons[0].Click += delegate {
                using (var selector = new ListSelector { Text = "Pick a colour" })
                {
                    selector.Columns = columns;
                    selector.DataSource = table;
                    if (selector.ShowDialog(form) == DialogResult.OK && selector.SelectedItem != null)
                        Report(status, "list selector picked " + ((DataRowView)selector.SelectedItem)["Name"]);
                }
            };
            buttons[1].Click += delegate {
                // The worker sleeps 1.5 s and then prints the arguments it received and its
                // thread's culture; the status is set once ShowDialog returns.
                WaitProgress.ShowDialog((s, e) => {
                    Thread.Sleep(1500);
                    Console.WriteLine("worker: args " + string.Join(",", e.Args) + ", culture " + Thread.CurrentThread.CurrentCulture.Name);
                }, new object[] { "Red", 3 }, new[] { "Counting colours…", "Please wait" });
                Report(status, "wait dialog closed");
            };
            buttons[2].Click += delegate { launcher.LaunchPage("colours.htm", "Colours"); };
            buttons[3].Click += delegate { saved = layout.RetrieveGridState(); Report(status, "layout saved: " + string.Join(", ", saved.Columns.Select(c => c.DataName + " " + c.Width))); };
            buttons[4].Click += delegate { if (saved != null) layout.LoadGridState(saved); Report(status, "layout restored"); };
            textBoxWithList.TextChanged += delegate { Report(status, "text box with list: " + textBoxWithList.TextValue); };
            combo.SelectionChangeCommitted += delegate { Report(status, "combo picked " + combo.Text + " (value " + combo.SelectedValue + ")"); };

            form.Shown += delegate {
                // The agents are activated here, after the form has shown, and the tooltip and
                // combo-cell text printed next show what they set up.
                tipAgent.Activate(ws);
                comboAgent.Activate(ws);
                Console.WriteLine("tooltip of the long text box: \"" + toolTip.GetToolTip(longText) + "\"");
                for (int r = 1; r <= 2; r++)
                    Console.WriteLine("combo cell " + r + ": value " + cellGrid[r, 2].CellValue + " shows \"" + cellGrid[r, 2].Text + "\"");
                if (step != null)
                    RunStep(step, shot, form, textBoxWithList, grid, combo, buttons);
            };
            Application.Run(form);
            return 0;
        }

        static void RunStep(string step, string shot, Form form, TextBoxWithList textBoxWithList, DataGridView grid, ComboBoxExt1 combo, Button[] buttons)
        {
            // The first tick, after 2.5 s, takes the screenshot once, since shot is then set to
            // null. After that it ticks every 0.5 s, closing every other open form; once none
            // remain it stops and closes the main form, so dialogs opened by the step close first.
            var later = new System.Windows.Forms.Timer { Interval = 2500 };
            later.Tick += delegate {
                if (shot != null)
                    using (var bmp = new Bitmap(Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height))
                    {
                        using (Graphics g = Graphics.FromImage(bmp))
                            g.CopyFromScreen(0, 0, 0, 0, bmp.Size);
                        bmp.Save(shot);
                        shot = null;
                    }
                later.Interval = 500;
                // The other forms are copied into a list first because closing a form changes
                // Application.OpenForms.
                List<Form> dialogs = Application.OpenForms.Cast<Form>().Where(f => f != form).ToList();
                if (dialogs.Count > 0)
                    dialogs.ForEach(f => f.Close());
                else
                {
                    later.Stop();
                    form.Close();
                }
            };
            later.Start();
            // BeginInvoke queues the step to run after the Shown handler returns. A modal dialog
            // it opens runs its own message loop, and the timer keeps ticking inside that loop.
            form.BeginInvoke(new MethodInvoker(delegate {
                switch (step)
                {
                    case "list": buttons[0].PerformClick(); break;
                    case "wait": buttons[1].PerformClick(); break;
                    case "checklist": buttons[2].PerformClick(); break;
                    // The text box with list is opened by clicking its first child Button.
                    case "textlist": textBoxWithList.Controls.OfType<Button>().First().PerformClick(); break;
                    case "dropdown": combo.DroppedDown = true; break;
                    case "cell":
                        // Selecting the first cell and starting an edit shows the
                        // text-box-with-list editor; any exception is printed instead of stopping
                        // the run.
                        try { grid.CurrentCell = grid[0, 0]; grid.BeginEdit(true); }
                        catch (Exception e) { Console.WriteLine("cell edit: " + e.GetType().Name + ": " + e.Message); }
                        break;
                }
            }));
        }

        static Label Caption(string text, int y) { return new Label { Text = text, Location = new Point(12, y + 3), AutoSize = true }; }

        static void Report(Label status, string text) { status.Text = text; Console.WriteLine(text); }

        static DataTable ColourTable()
        {
            var table = new DataTable("Colours");
            table.Columns.Add("Id", typeof(int));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Hex", typeof(string));
            string[] names = { "Red", "Green", "Blue", "Amber", "Cyan", "Magenta", "Black" };
            string[] hex = { "#FF0000", "#00FF00", "#0000FF", "#FFBF00", "#00FFFF", "#FF00FF", "#000000" };
            for (int i = 0; i < names.Length; i++)
                table.Rows.Add(i + 1, names[i], hex[i]);
            return table;
        }

        class ExampleShell : Sage.UI.AppShell.IAppShell
        {
            /// <summary>
            /// The shell only hands the message board to the checklist launcher.
            /// </summary>
            public ExampleShell(MessageBoard board) { LocalMessageBoard = board; }

            public MessageBoard LocalMessageBoard { get; private set; }
        }
    }

    /// <summary>The host's list provider (IListDataProvider) over a DataTable with columns Id, Name, Hex.</summary>
    class TableListProvider : IListDataProvider
    {
        readonly DataTable _table;

        public TableListProvider(DataTable table) { _table = table; }

        public DataTable GridDataSource { get { return _table; } }
        public StringCollection ColumnHeadings { get { return new StringCollection { "Code", "Colour", "Hex" }; } }
        public StringCollection HiddenColumns { get { return new StringCollection(); } }
        public string MetaDataTableName { get { return _table.TableName; } }
        public string DefaultValueMember { get { return "Id"; } }
        public string DefaultDisplayMember { get { return "Name"; } }
        public event EventHandler DataSourceRequeried;

        public void Validate(object sender, CancelEventArgs e)
        {
            string value;
            Control control = sender as Control;
            // Cancels validation when the control's trimmed, non-empty text matches no Name; empty
            // text and non-control senders pass.
            e.Cancel = control != null && control.Text.Length > 0 && !FindExact(Format(control.Text), out value);
        }

        public int GetDefaultColumnWidth(string column) { return 4; }
        /// <summary>
        /// Id and Code columns get width 4 and every other column 12.
        /// </summary>
        public int GetMaxColumnWidth(string column) { return column == "Id" || column == "Code" ? 4 : 12; }
        public string Format(string text) { return text.Trim(); }

        public bool FindExact(string text, out string value)
        {
            // Names are compared ignoring case in the current culture, and the found Id is
            // returned as text: "blue" gives true and "3".
            DataRow row = _table.Rows.Cast<DataRow>().FirstOrDefault(r => string.Equals((string)r["Name"], text, StringComparison.CurrentCultureIgnoreCase));
            value = row == null ? null : row["Id"].ToString();
            return row != null;
        }

        public DataRow GetRow(object value)
        {
            // Both sides are compared as strings, so 3 and "3" both find Blue; no match returns
            // null.
            return _table.Rows.Cast<DataRow>().FirstOrDefault(r => r["Id"].ToString() == Convert.ToString(value));
        }

        /// <summary>
        /// Requery reloads nothing; it only raises DataSourceRequeried when a handler is attached.
        /// </summary>
        public void Requery() { if (DataSourceRequeried != null) DataSourceRequeried(this, EventArgs.Empty); }

        /// <summary>
        /// Returns null for every column.
        /// </summary>
        public IComparer GetComparer(string column) { return null; }
    }
}
