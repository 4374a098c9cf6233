/*
 * Exercises a library of Windows Forms controls and helpers by driving them as a user would: it
 * shows real forms, clicks buttons found in the control tree, and raises key events through small
 * subclasses that expose protected handlers. A modal dialog blocks the calling thread until it
 * closes, so OnDialog starts a UI timer before the call that shows the dialog and acts on the new
 * form from a tick. Find walks the control tree depth-first to reach buttons and check boxes
 * without knowing their names. Pump spins the message loop so background-worker callbacks posted
 * to the UI thread can run while a test waits. A static constructor points a store variable at a
 * fresh temp folder before any test runs.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Sage.PInvoke;
using Sage.Windows.Forms.Controls;
using Xunit;

namespace Tests
{
    // Part 013 as a host form uses it; runs under Xvfb (see .ci/run).
    public class WindowsFormsControlsTests
    {
        static WindowsFormsControlsTests()
        {
            // A new GUID gives each test process a folder name no earlier run has used, so
            // anything the library reads from this variable starts empty.
            Environment.SetEnvironmentVariable("SAGE_PROPERTY_STORE", Path.Combine(Path.GetTempPath(), "store-" + Guid.NewGuid()));
        }

        // Runs act on the first dialog that opens while show() runs; records whether one opened.
        static bool OnDialog(Action<Form> act, Action show)
        {
            bool opened = false;
            // Forms already open are snapshotted so a tick picks only a form created by show();
            // without this, a host form the test already showed could be taken for the dialog.
            var before = Application.OpenForms.Cast<Form>().ToList();
            // A Windows Forms timer ticks on the UI thread, and the modal loop that show() starts
            // keeps delivering its ticks, so this is how the test reaches a dialog while show()
            // has not yet returned; it polls every 200 ms until a visible new form appears.
            using (var timer = new System.Windows.Forms.Timer { Interval = 200 })
            {
                timer.Tick += (s, e) =>
                {
                    // Requiring Visible keeps a form that exists but is not yet shown from being
                    // acted on too early.
                    Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => !before.Contains(f) && f.Visible);
                    if (dialog == null) return;
                    // The timer stops before act runs, so a later tick during act, for example
                    // while the dialog is closing, cannot act a second time.
                    timer.Stop();
                    opened = true;
                    act(dialog);
                };
                timer.Start();
                // If show() never opens a dialog, as when a message is suppressed, it returns at
                // once, the timer is disposed unfired, and opened stays false.
                show();
            }
            return opened;
        }

        /// <summary>
        /// Searches depth-first in pre-order: each control is tested before its children, and the
        /// first match in Controls order wins. When nothing matches it returns null, so a caller's
        /// PerformClick on the result fails with a NullReferenceException.
        /// </summary>
        static T Find<T>(Control root, Func<T, bool> match) where T : Control
        {
            foreach (Control c in root.Controls)
            {
                if (c is T && match((T)c)) return (T)c;
                T inner = Find(c, match);
                if (inner != null) return inner;
            }
            return null;
        }

        /// <summary>
        /// Runs queued window messages until the condition holds or 20 seconds pass, letting
        /// completion and progress callbacks marshalled to the UI thread be delivered; past the
        /// deadline the test's own asserts then fail on the missing result.
        /// </summary>
        static void Pump(Func<bool> until)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            // The 10 ms sleep keeps the loop from spinning a core while it waits.
            while (!until() && DateTime.Now < end) { Application.DoEvents(); Thread.Sleep(10); }
        }

        [Fact]
        public void MessageBoxHelperWithRightToLeftOwnerReturnsTheClickedButton()
        {
            // The owner is a right-to-left panel that is never shown; the test checks that the
            // returned result still maps to the button clicked.
            var owner = new Panel { RightToLeft = RightToLeft.Yes };
            DialogResult result = DialogResult.None;
            Assert.True(OnDialog(d => Find<Button>(d, b => b.Text.Contains("OK")).PerformClick(),
                () => result = MessageBoxHelper.Show(owner, "text", "title", MessageBoxButtons.OKCancel, MessageBoxIcon.Information)));
            Assert.Equal(DialogResult.OK, result);
        }

        [Fact]
        public void DoNotShowAgainTickedSuppressesTheNextShowing()
        {
            // A fresh GUID as the instance id keeps suppression state from other tests or runs out
            // of this one.
            string id = Guid.NewGuid().ToString();
            DialogResult first = DialogResult.None;
            Assert.True(OnDialog(d =>
            {
                // The predicate accepts any check box, so the first one found, the "do not show
                // again" box, is ticked before OK.
                Find<CheckBox>(d, c => true).Checked = true;
                Find<Button>(d, b => b.Text == "OK").PerformClick();
            }, () => first = DoNotShowAgainMessageBox.ShowDialog(null, id, "message", "caption", "Warn")));
            Assert.Equal(DialogResult.OK, first);

            DialogResult second = DialogResult.None;
            // With the box ticked for this id and property name, the second call is expected to
            // show no dialog at all (OnDialog returns false) and still return OK, the answer
            // clicked the first time.
            Assert.False(OnDialog(d => d.Close(), () => second = DoNotShowAgainMessageBox.ShowDialog(null, id, "message", "caption", "Warn")));
            Assert.Equal(DialogResult.OK, second);
            // Another property name of the same instance still shows.
            Assert.True(OnDialog(d => d.Close(), () => DoNotShowAgainMessageBox.ShowDialog(null, id, "message", "caption", "Other")));
        }

        [Fact]
        public void MessageWithCheckBoxOptionReturnsAnswerAndOption()
        {
            // The same instance is used for display and then for reading OptionChecked and
            // ClientSize, so those values must survive after the dialog closes.
            var box = new MessageWithCheckBoxOption();
            DialogResult result = DialogResult.None;
            Assert.True(OnDialog(d =>
            {
                Find<CheckBox>(d, c => true).Checked = true;
                Find<Button>(d, b => b.Text.Contains("No")).PerformClick();
            }, () => result = box.DisplayDialog(null, true, "Delete?", "Also the history", SystemIcons.Warning, "title")));
            Assert.Equal(DialogResult.No, result);
            Assert.True(box.OptionChecked);
            // The test pins the dialog's client width at 380 after display.
            Assert.Equal(380, box.ClientSize.Width);
            // A null icon is refused with ArgumentNullException before any dialog opens.
            Assert.Throws<ArgumentNullException>(() => box.DisplayDialog(null, true, "x", "y", null, "t"));
        }

        [Fact]
        public void CollapsableContainerHidesAndRestoresItsBody()
        {
            var form = new Form();
            var container = new CollapsableContainerControl { HeaderTitle = "Title" };
            var body = new Label { Text = "body" };
            container.SetControlInContainer(body);
            form.Controls.Add(container);
            form.Show();
            // The height is read after Show, while the container is expanded, and serves as the
            // height expected when it is restored.
            int expanded = container.Height;
            var heights = new List<int>();
            // The handler is attached only after the first height is read, so the list holds
            // exactly the heights reported by the two clicks.
            container.ExpandCollapseButtonClicked += h => heights.Add(h);

            // The expand/collapse button is the first Button in the container's tree.
            Find<Button>(container, b => true).PerformClick();
            Assert.False(container.ExpandedState);
            // The label is checked through its Parent, because the body is hosted in an inner
            // control whose visibility toggles.
            Assert.False(body.Parent.Visible);
            Assert.Equal("Title", container.HeaderTitle);

            Find<Button>(container, b => true).PerformClick();
            Assert.True(body.Parent.Visible);
            // Collapsing reports 24 and expanding reports the height captured earlier, in that
            // order.
            Assert.Equal(new[] { 24, expanded }, heights);
            form.Close();
        }

        class Picker : DateTimePickerNullable
        {
            /// <summary>
            /// Calling OnKeyDown directly sends a key without needing focus or real keyboard input.
            /// </summary>
            public void Key(Keys key) { OnKeyDown(new KeyEventArgs(key)); }
        }

        [Fact]
        public void NullableDateShowsBlankWhenNullAndDeleteClearsIt()
        {
            var form = new Form();
            var picker = new Picker { Format = DateTimePickerFormat.Short };
            form.Controls.Add(picker);
            form.Show();
            int changes = 0;
            picker.NullStateChanged += (s, e) => changes++;

            // Setting DBNull.Value puts the picker into its null state, which it shows as blank
            // through the single-space custom format checked below.
            picker.Value = DBNull.Value;
            Assert.True(picker.IsNullDate);
            Assert.Equal(DBNull.Value, picker.Value);
            Assert.Equal(" ", picker.CustomFormat);

            picker.Value = new DateTime(2024, 3, 1);
            Assert.False(picker.IsNullDate);
            // Assigning a real date restores the Format that was set before the null state.
            Assert.Equal(DateTimePickerFormat.Short, picker.Format);

            picker.Key(Keys.Delete);
            Assert.Equal(DBNull.Value, picker.Value);
            // Three changes are counted: to null, to a date, and back to null through Delete.
            Assert.Equal(3, changes);
            form.Close();
        }

        class NumberBox : BindableNumericTextBox
        {
            /// <summary>
            /// Handled comes back true when the box rejects the key.
            /// </summary>
            public bool Press(char c) { var e = new KeyPressEventArgs(c); OnKeyPress(e); return e.Handled; }
        }

        [Fact]
        public void NumericTextBoxTakesOnlyNumbersAndTogglesTheSign()
        {
            // The culture is fixed so that '.' is the decimal separator and ',' the group
            // separator; under another culture the expected accept and reject results would
            // differ.
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            // PositiveColor is set so the colour after toggling back to positive is known.
            var box = new NumberBox { AllowNegative = true, AllowDecimal = true, PositiveColor = Color.Black };
            Assert.False(box.Press('5'));
            Assert.False(box.Press('.'));
            Assert.True(box.Press('a'));
            Assert.True(box.Press(','));
            Assert.True(box.Press(' '));

            box.Text = "12";
            // '-' is handled (not inserted as a character) while the box flips the sign of the
            // whole text itself.
            Assert.True(box.Press('-'));
            Assert.Equal("-12", box.Text);
            // A negative value is drawn in red, and the positive colour returns when the sign
            // flips back.
            Assert.Equal(Color.Red, box.ForeColor);
            box.Press('-');
            Assert.Equal("12", box.Text);
            Assert.Equal(Color.Black, box.ForeColor);
        }

        [Fact]
        public void BindingNumberFormatsParsesAndChecksLimits()
        {
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            var money = new BindingNumber<double>();
            var e = new ConvertEventArgs(1234.5, typeof(string));
            // Formatting 1234.5 gives a group separator and two decimals under en-US.
            money.GenericFormat(null, e);
            Assert.Equal("1,234.50", e.Value);
            e = new ConvertEventArgs(0.0, typeof(string));
            // A zero value is formatted as an empty string.
            money.GenericFormat(null, e);
            Assert.Equal("", e.Value);
            e = new ConvertEventArgs("", typeof(double));
            // For a double without limits, empty text parses to 0.0; for the bounded int below,
            // empty text parses to DBNull instead.
            money.GenericParse(null, e);
            Assert.Equal(0.0, e.Value);

            var count = new BindingNumber<int> { MinValue = 1, MaxValue = 100 };
            e = new ConvertEventArgs("", typeof(int));
            count.GenericParse(null, e);
            Assert.Equal(DBNull.Value, e.Value);
            e = new ConvertEventArgs("42", typeof(int));
            count.GenericParse(null, e);
            Assert.Equal(42, e.Value);

            // The text is carried in a TextBox passed as the sender, and Cancel reports whether
            // validation refused it.
            Func<string, bool> rejects = text =>
            {
                var args = new CancelEventArgs();
                count.GenericMinMaxValidating(new TextBox { Text = text }, args);
                return args.Cancel;
            };
            // The bounds are inclusive: 0 and 101 are refused while 1 and 100 pass; non-numeric
            // text is refused and empty text passes.
            Assert.True(rejects("0"));
            Assert.True(rejects("101"));
            Assert.True(rejects("abc"));
            Assert.False(rejects("1"));
            Assert.False(rejects("100"));
            Assert.False(rejects(""));
            var plain = new CancelEventArgs();
            // GenericValidating does not apply MinValue and MaxValue, so 5000 passes here though
            // the bounded check would refuse it.
            count.GenericValidating(new TextBox { Text = "5000" }, plain);
            Assert.False(plain.Cancel);
        }

        [Fact]
        public void RequiredFieldsAreTintedAndTheEmptyOneIsReported()
        {
            var form = new Form();
            var filled = new TextBox { Text = "A-1" };
            var empty = new TextBox();
            form.Controls.AddRange(new Control[] { filled, empty });
            var required = new RequiredControlEntryExtender();
            required.SetRequired(filled, true);
            required.SetRequired(empty, true);
            // The form is shown before the checks because focusing a control, as asserted below,
            // needs it to be visible.
            form.Show();

            // A required box that is empty carries the tint colour.
            Assert.Equal(required.RequiredTintingColor, empty.BackColor);
            // Passing true makes a failed check also move focus to the empty box.
            Assert.False(required.ValidateAllControls(true));
            Assert.True(empty.Focused);
            empty.Text = "x";
            Assert.True(required.ValidateAllControls());
            required.SetRequired(empty, false);
            Assert.False(required.GetRequired(empty));
            // Clearing the required flag gives the box back the standard window colour.
            Assert.Equal(SystemColors.Window, empty.BackColor);
            form.Close();
        }

        [Fact]
        public void BackgroundWorkRunsOffTheUiThreadWithProgressAndDisablesControls()
        {
            var form = new Form();
            var button = new Button();
            var wait = new WaitProgressControl();
            form.Controls.AddRange(new Control[] { button, wait });
            form.Show();
            wait.ControlText = new[] { "one", "two" };
            // With two lines of text, ExactSize reports a height of 64.
            Assert.Equal(64, wait.ExactSize().Height);
            wait.Start();

            // The thread ids are compared later to show that the work ran off the UI thread.
            int uiThread = Thread.CurrentThread.ManagedThreadId, workThread = 0, progress = 0;
            bool disabledMeanwhile = false;
            RunWorkerCompletedEventArgs done = null;
            // The arguments are the form, the work, the argument 21, the completion handler, the
            // progress handler and the controls to disable while the work runs; the worker's
            // sender is the returned cookie, which the work casts back to report progress.
            Guid cookie = BackgroundWorkerHelper.DoWorkAsync(form, (s, e) =>
            {
                workThread = Thread.CurrentThread.ManagedThreadId;
                BackgroundWorkerHelper.ReportProgress((Guid)s, 50);
                // 21 doubled gives the 42 checked below.
                e.Result = (int)e.Argument * 2;
            }, 21, (s, e) => done = e, (s, e) => { progress = e.ProgressPercentage; disabledMeanwhile = !button.Enabled; },
            new ReadOnlyCollection<Control>(new List<Control> { button }));
            // The cookie reports running right after the start, before any messages are pumped.
            Assert.True(BackgroundWorkerHelper.IsAsyncWorkRunning(cookie));
            Pump(() => done != null);
            wait.Stop();

            Assert.Equal(42, done.Result);
            Assert.Equal(50, progress);
            Assert.True(disabledMeanwhile);
            // Once the work completes the button is enabled again and the cookie no longer reports
            // running.
            Assert.True(button.Enabled);
            Assert.NotEqual(uiThread, workThread);
            Assert.False(BackgroundWorkerHelper.IsAsyncWorkRunning(cookie));
            form.Close();
        }

        [Fact]
        public void CancelledBackgroundWorkEndsCancelled()
        {
            var form = new Form();
            form.Show();
            RunWorkerCompletedEventArgs done = null;
            // The event lets the test cancel only after the worker's loop is running, so the
            // request is seen by the loop and does not race its start.
            var started = new ManualResetEvent(false);
            Guid cookie = BackgroundWorkerHelper.DoWorkAsync(form, (s, e) =>
            {
                started.Set();
                while (!BackgroundWorkerHelper.IsCancellationPending((Guid)s)) Thread.Sleep(10);
                // Setting e.Cancel in the work handler makes the completed event arguments report
                // Cancelled.
                e.Cancel = true;
            }, null, (s, e) => done = e);
            // The wait is bounded at five seconds so a worker that never starts cannot block the
            // test.
            started.WaitOne(5000);
            BackgroundWorkerHelper.CancelWorkAsync(cookie);
            Pump(() => done != null);
            Assert.True(done.Cancelled);
            form.Close();
        }

        [Fact]
        public void FormPositionAndSizeAreSavedAndRestored()
        {
            // A fresh id keeps any saved position from other tests or runs out of this one.
            string id = Guid.NewGuid().ToString();
            // Manual start position makes the form open at the given location rather than at a
            // default one.
            var form = new WindowStatePersistForm(id) { Name = "PersistedForm", StartPosition = FormStartPosition.Manual, Location = new Point(33, 44), ClientSize = new Size(210, 120) };
            form.Show();
            form.Close();

            // A second form with the same id and Name is expected to open at the location and
            // client size the first one had when it closed.
            var again = new WindowStatePersistForm(id) { Name = "PersistedForm" };
            again.Show();
            Assert.Equal(new Point(33, 44), again.Location);
            Assert.Equal(new Size(210, 120), again.ClientSize);
            again.Close();

            var other = new Form { Name = "PersistedForm" };
            FormStatePersist.LoadWindowPosition(other);
            // For a plain form with the same Name, loading is expected to leave the default start
            // location in place.
            Assert.Equal(FormStartPosition.WindowsDefaultLocation, other.StartPosition);
        }

        [Fact]
        public void ExtendersFillMonthsAndScopeTheWaitCursor()
        {
            // The culture is fixed so that the month names are English.
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            var form = new Form();
            var months = new ComboBox();
            form.Controls.Add(months);
            new MonthComboBoxExtender().SetPopulateMonth(months, true);
            form.Show();
            // The items are checked only after Show, and the list holds the twelve months from
            // January to December.
            Assert.Equal(12, months.Items.Count);
            Assert.Equal("January", months.GetItemText(months.Items[0]));
            Assert.Equal("December", months.GetItemText(months.Items[11]));

            // The wait cursor lasts only as long as the using block, and disposal restores the
            // default cursor.
            using (new LifetimeManagedWaitCursor())
                Assert.Equal(Cursors.WaitCursor, Cursor.Current);
            Assert.Equal(Cursors.Default, Cursor.Current);

            var stack = new PanelStackPanel();
            var second = new TextBox { TabIndex = 1 };
            var first = new TextBox { TabIndex = 0 };
            // The second box is added first, so FocusFirstTabIndex must go by TabIndex rather than
            // by order in Controls.
            stack.Controls.AddRange(new Control[] { second, first });
            form.Controls.Add(stack);
            stack.FocusFirstTabIndex();
            Assert.True(first.Focused);
            form.Close();
        }

        [Fact]
        public void RichTextBoxOffersPrintAndPrintsARange()
        {
            var form = new Form();
            var box = new RichTextBoxWithPrint { ProvideContextMenu = true, Text = "Text to print." };
            form.Controls.Add(box);
            form.Show();
            // With ProvideContextMenu set, the first context menu item is Print.
            Assert.Equal("&Print", box.ContextMenu.MenuItems[0].Text);
            // No printer is installed here: the page is a bitmap.
            using (var page = new Bitmap(850, 1100))
            using (Graphics g = Graphics.FromImage(page))
            {
                // The margin rectangle lies inside an 850 by 1100 page, leaving 100 on the left
                // and top.
                var e = new PrintPageEventArgs(g, new Rectangle(100, 100, 650, 900), new Rectangle(0, 0, 850, 1100), new PageSettings());
                // The whole text range from 0 to TextLength is printed; the test only requires
                // that printing completes without throwing.
                box.Print(0, box.TextLength, e);
            }
            form.Close();
        }

        [Fact]
        public void BrowserControlsKeepHtmlAndCheckTheirArguments()
        {
            var browser = new CustomNavigationBrowserControl();
            browser.Html = "<p>hello</p>";
            Assert.Equal("<p>hello</p>", browser.Html);
            browser.AddCustomNavigationEvent("app", (s, e) => { });
            // A name already added is refused, as is an empty name, and a null Html value throws
            // ArgumentNullException.
            Assert.Throws<ArgumentException>(() => browser.AddCustomNavigationEvent("app", (s, e) => { }));
            Assert.Throws<ArgumentException>(() => browser.AddCustomNavigationEvent("", (s, e) => { }));
            Assert.Throws<ArgumentNullException>(() => browser.Html = null);

            var details = new DetailsBrowser();
            details.EnableTreeFunctionality();
            details.AppendHtmlInBody("<ul class='tree'><li class='leaf'>row</li></ul>");
            // DetailsBrowser hosts a CustomNavigationBrowserControl, and the Html is read from
            // that inner control.
            string html = Find<CustomNavigationBrowserControl>(details, c => true).Html;
            Assert.Contains("<li class='leaf'>row</li>", html);
            // With tree functionality enabled, the body gains a colour style and the placeholder
            // token does not remain.
            Assert.Contains("background-color: #", html);
            Assert.DoesNotContain("MINUS_GIF_REPLACE", html);
            details.ClearBodyHtml();
            // ClearBodyHtml leaves the inner control's Html empty.
            Assert.Equal("", Find<CustomNavigationBrowserControl>(details, c => true).Html);
            Assert.Throws<ArgumentNullException>(() => details.AppendHtmlInBody(null));
            // The browser was never placed on a form, so it is disposed here.
            details.Dispose();
        }

        [Fact]
        public void ShellMenuLosesTheItemsBetweenTheFirstSeparatorAndProperties()
        {
            string file = Path.GetTempFileName();
            IShellFolder desktop = null;
            // SHGetDesktopFolder fills in the desktop folder interface, which the context menu for
            // the temp file is built against.
            Shell32.SHGetDesktopFolder(ref desktop);
            // BindToDesktop is left out: Mono's COM interop overflows the stack on its IUnknown round trip.
            IContextMenu menu = ContextMenuHelper.GetIContextMenu(desktop, new[] { ContextMenuHelper.GetPidl(desktop, file) });
            IntPtr popup = User32.CreatePopupMenu();
            // Command ids start at 1 and may run up to 0x7FFF.
            menu.QueryContextMenu(popup, 0, 1, 0x7FFF, CMF.EXPLORE);

            // The test expects the items between the first separator and Properties to be removed,
            // leaving Open, a separator and Properties.
            ContextMenuHelper.RemoveDangerousCommands(popup);
            var items = new List<string>();
            for (uint i = 0; i < User32.GetMenuItemCount(popup); i++)
            {
                // A 32-character buffer holds each item's text, and a separator reads back as an
                // empty string.
                var text = new StringBuilder(32);
                User32.GetMenuString(popup, i, text, 32, User32.MF_BYPOSITION);
                items.Add(text.ToString());
            }
            Assert.Equal(new[] { "&Open", "", "P&roperties" }, items);

            // A command from the trimmed menu is invoked; the test only requires that the call
            // does not throw.
            ContextMenuHelper.InvokeCommand(menu, 2, Path.GetDirectoryName(file), Point.Empty);
        }
    }
}
