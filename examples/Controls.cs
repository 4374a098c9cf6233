/*
 * Opens one window showing a sample of each control from the forms library. Controls are stacked
 * with a running position that moves down by a given height after each one, first in a left column
 * and then in a right column starting at x 340. Every event writes its message both to a status
 * bar docked at the bottom and to the console. Background work goes through BackgroundWorkerHelper
 * under a Guid cookie: the start button stores it, the cancel button passes it back, and the
 * worker receives it as its sender.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Sage.Windows.Forms.Controls;

namespace Examples
{
    /// <summary>A host form of part 013: one form holding each control; buttons open the dialogs.</summary>
    static class Controls
    {
        public static int Run(string[] args)
        {
            // Visual styles are enabled before the form is created so that its controls pick them
            // up.
            Application.EnableVisualStyles();
            Application.Run(new ControlsForm());
            return 0;
        }
    }

    class ControlsForm : WindowStatePersistForm
    {
        readonly Label _status = new Label { Dock = DockStyle.Bottom, Height = 20, BorderStyle = BorderStyle.Fixed3D };
        readonly DataTable _table = new DataTable("Amounts");
        /// <summary>
        /// _top and _left give where Add places the next control; Add then moves _top down by the
        /// height it is passed.
        /// </summary>
        int _top = 10, _left = 10;
        /// <summary>
        /// _cookie holds the id of the last work started and is Guid.Empty until the start button
        /// has been clicked.
        /// </summary>
        Guid _cookie;

        public ControlsForm() : base("example")
        {
            Name = "ControlsExample";
            Text = "Part 013 controls";
            ClientSize = new Size(960, 680);
            Controls.Add(_status);

            var container = new CollapsableContainerControl { HeaderTitle = "Collapsable container", Width = 300 };
            container.SetControlInContainer(new Label { Text = "Body of the container" });
            container.ExpandCollapseButtonClicked += h => Status("Container height " + h + ", expanded " + container.ExpandedState);
            Add(container, 150);

            var date = new DateTimePickerNullable { Width = 200 };
            // DBNull.Value starts the picker empty.
            date.Value = DBNull.Value;
            date.NullStateChanged += (s, e) => Status("Date null: " + date.IsNullDate + ", value " + date.Value);
            Add(Labelled("Nullable date", date), 28);

            _table.Columns.Add("Amount", typeof(double));
            _table.Rows.Add(1234.5);
            var number = new BindableNumericTextBox { Width = 200, AllowNegative = true, AllowDecimal = true, AllowGroupSeparator = true };
            var rule = new BindingNumber<double> { MinValue = -1000, MaxValue = 100000 };
            // The final true enables formatting, so the rule's Format and Parse handlers convert
            // between the text and the double column; Validating applies the -1000 to 100000
            // range.
            Binding binding = number.DataBindings.Add("Text", _table, "Amount", true);
            binding.Format += rule.GenericFormat;
            binding.Parse += rule.GenericParse;
            number.Validating += rule.GenericMinMaxValidating;
            // Validated follows only a Validating that was not cancelled, so the printed table
            // value is the last accepted amount.
            number.Validated += (s, e) => Status("Amount in the table: " + _table.Rows[0]["Amount"]);
            Add(Labelled("Amount (-1000..100000)", number), 28);

            var required = new RequiredControlEntryExtender();
            var name = new TextBox { Width = 200 };
            var code = new TextBox { Width = 200, Text = "A-1" };
            required.SetRequired(name, true);
            // The code box starts filled and the name box empty, so the validation result depends
            // on what has been typed into the name box.
            required.SetRequired(code, true);
            Add(Labelled("Name (required)", name), 28);
            Add(Labelled("Code (required)", code), 28);
            Add(Button("Validate required fields", () => Status("All required fields filled: " + required.ValidateAllControls(true))), 30);

            var months = new ComboBox { Width = 200, DropDownStyle = ComboBoxStyle.DropDownList };
            new MonthComboBoxExtender().SetPopulateMonth(months, true);
            Add(Labelled("Month", months), 28);

            var stack = new PanelStackPanel { Width = 300, Height = 30 };
            // The boxes are added in the opposite order to their TabIndex, so the focus button
            // shows whether focus follows TabIndex 0 rather than the order the boxes were added
            // in.
            stack.Controls.Add(new TextBox { Left = 150, Width = 100, TabIndex = 1 });
            stack.Controls.Add(new TextBox { Left = 0, Width = 100, TabIndex = 0, Text = "first tab stop" });
            Add(stack, 30);
            Add(Button("Focus the first tab stop", stack.FocusFirstTabIndex), 30);

            Add(new SeparatorLine { Width = 300, Height = 8 }, 12);

            var lined = new DrawLinePanel { Width = 300, Height = 30 };
            var caption = new Label { Text = "Caption underlined by DrawLinePanel", AutoSize = true, Top = 4 };
            lined.Controls.Add(caption);
            // The line is redrawn under the caption on every Paint, using the 2 as given, so it
            // survives repaints.
            lined.Paint += (s, e) => lined.DrawLineUnderControl(caption, 2, e);
            Add(lined, 34);

            var wide = new Button { Text = "OK", Width = 50 };
            var adjust = new AdjustButtonSizeExtender();
            adjust.SetAdjustSize(wide, true);
            // The caption is lengthened after the extender is switched on, so any width change
            // comes from the extender reacting to the new text.
            wide.Text = "A much longer caption than before";
            Add(wide, 30);

            var capped = new Panel { Height = 20, BackColor = Color.LightSteelBlue };
            new PanelExtender().SetMaxWidth(capped, 250);
            Add(capped, 24);

            // The right column starts at x 340, and _top is reset so it lines up with the top of
            // the left column.
            _left = 340; _top = 10;
            // The right-to-left panel is added with no size and only serves as the message box
            // owner.
            var rtl = new Panel { RightToLeft = RightToLeft.Yes };
            Controls.Add(rtl);
            Add(Button("Message box (right-to-left owner)", () => Status("Message box: " + MessageBoxHelper.Show(rtl, "Right-to-left message.", "MessageBoxHelper", MessageBoxButtons.OKCancel, MessageBoxIcon.Information))), 30);
            Add(Button("Do not show again", () => Status("Don't-show-again box: " + DoNotShowAgainMessageBox.ShowDialog(this, "example", "This message can be switched off with the box below.", "DoNotShowAgainMessageBox", "ShowExampleMessage"))), 30);
            Add(Button("Message with option", () =>
            {
                var box = new MessageWithCheckBoxOption();
                DialogResult result = box.DisplayDialog(this, true, "Delete the selected rows?", "Also delete the history", SystemIcons.Warning, "MessageWithCheckBoxOption");
                Status("Answer " + result + ", option checked " + box.OptionChecked);
            }), 30);
            Add(Button("Wait cursor for one second", () => { using (new LifetimeManagedWaitCursor()) Thread.Sleep(1000); }), 30);

            var wait = new WaitProgressControl();
            // start is declared before its lambda is assigned so the lambda can pass the start
            // button in the control list; the lambda reads it only on click, after it is set.
            Button start = null, cancel = null;
            start = Button("Start background work", () =>
            {
                wait.Start();
                // 20 is passed as the worker's argument, and DoWork reads it as its step count.
                // The returned cookie replaces any earlier one, so cancel always targets the
                // latest work.
                _cookie = BackgroundWorkerHelper.DoWorkAsync(this, DoWork, 20, (s, e) =>
                {
                    wait.Stop();
                    Status(e.Cancelled ? "Work cancelled" : "Work done: " + e.Result);
                }, (s, e) => Status("Progress " + e.ProgressPercentage + "%"), new ReadOnlyCollection<Control>(new List<Control> { start }));
            });
            cancel = Button("Cancel background work", () => BackgroundWorkerHelper.CancelWorkAsync(_cookie));
            Add(start, 30);
            Add(cancel, 30);
            Add(wait, 68);
            wait.ControlText = new[] { "Working in the background,", "please wait" };
            // ExactSize is read after ControlText is set, so the size fits the two lines of text.
            wait.Size = wait.ExactSize();

            var print = new RichTextBoxWithPrint { Width = 300, Height = 80, ProvideContextMenu = true, Text = "Right-click and choose Print to print this text." };
            Add(print, 86);

            var details = new DetailsBrowser { Width = 300, Height = 120, BorderStyle = BorderStyle.FixedSingle };
            details.EnableTreeFunctionality();
            details.AddCustomNavigationEvent("app", (s, e) => Status("Link " + e.Url));
            int item = 0;
            Add(details, 124);
            Add(Button("Append HTML", () => details.AppendHtmlInBody("<p><a href='app://item/" + ++item + "'>Item " + item + "</a></p>")), 30);
            Add(Button("Clear HTML", details.ClearBodyHtml), 30);

            var browserChrome = new BrowserHostUIHandler(new AxSHDocVw.AxWebBrowser()) { ShowBorder = false, ShowScrollBars = false };
            Status("Ready. Browser chrome: border " + browserChrome.ShowBorder + ", scroll bars " + browserChrome.ShowScrollBars);
        }

        static void DoWork(object sender, DoWorkEventArgs e)
        {
            // The helper passes the cookie Guid as sender, and it is used here to query
            // cancellation and report progress.
            Guid cookie = (Guid)sender;
            int steps = (int)e.Argument;
            // Progress is i*100/steps in integer arithmetic: with 20 steps it reports 5, 10, …
            // 100.
            for (int i = 1; i <= steps; i++)
            {
                // Cancellation is checked before each 100 ms step; setting e.Cancel makes the
                // completed handler see Cancelled and show "Work cancelled".
                if (BackgroundWorkerHelper.IsCancellationPending(cookie)) { e.Cancel = true; return; }
                Thread.Sleep(100);
                BackgroundWorkerHelper.ReportProgress(cookie, i * 100 / steps);
            }
            e.Result = steps + " steps on thread " + Thread.CurrentThread.ManagedThreadId;
        }

        void Status(string text)
        {
            _status.Text = text;
            Console.WriteLine(text);
        }

        void Add(Control control, int height)
        {
            control.Location = new Point(_left, _top);
            Controls.Add(control);
            _top += height;
        }

        static Control Labelled(string text, Control field)
        {
            // The label takes the first 110 pixels and the field starts at 112; the panel takes
            // the field's height so Add can step by about that much.
            var panel = new Panel { Width = 320, Height = field.Height };
            panel.Controls.Add(new Label { Text = text, Width = 110, Top = 3 });
            field.Left = 112;
            panel.Controls.Add(field);
            return panel;
        }

        static Button Button(string text, Action click)
        {
            var button = new Button { Text = text, Width = 300 };
            button.Click += (s, e) => click();
            return button;
        }
    }
}
