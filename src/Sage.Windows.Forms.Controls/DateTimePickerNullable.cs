/*
 * A DateTimePicker that can show a blank field to mean that no date is set. The null state is held
 * in _IsNull and is displayed by switching to Custom format with a single-space pattern, after
 * saving the previous format so it can be restored. The Value setter enters and leaves the null
 * state. ChangeToNonNullDate leaves it when the drop-down closes, when a digit is typed or when
 * focus arrives, and the Delete key enters it again. NullStateChanged is raised on each change of
 * state, and the SendKeys and caret calls keep editing usable in a grid cell.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Windows.Forms.VisualStyles;

namespace Sage.Windows.Forms.Controls
{
    /// <summary>
    /// Custom DateTimePicker control with added support for handling Null values as a valid date value.
    /// 
    /// <br/>
    /// <br/>Date values can be set up for the following cases:
    /// <br/>null 
    /// <br/>datatable.Row(“field”) = System.DBNull.value
    /// <br/>datetimeonbjectvariable = System.DBNull.value
    /// <br/>datetimeonbjectvariable = datetime.MinValue
    /// <br/>
    /// <br/> Check the IsDateNull flag to detect wether the user entered a null value.
    /// </summary>
    public partial class DateTimePickerNullable : DateTimePicker
    {
        /// <summary>
        /// Same shape as EventHandler; it is raised with empty EventArgs on every change of the
        /// null state.
        /// </summary>
        public delegate void NullChangeHandler(object sender, EventArgs e);

        // Add Event 
        public event NullChangeHandler NullStateChanged;

        /// <summary>
        /// True while the field is blank; Value then returns DBNull.Value.
        /// </summary>
        private bool _IsNull;

        public DateTimePickerNullable()
        {
            // The default pattern to restore is the culture's short date, for example M/d/yyyy
            // under en-US, paired with a saved Format of Custom. This covers leaving the null
            // state before any format was saved.
            previousCustomFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
        }

        //*****************************************************
        //Used to reset Caret when control looses focus
        //*****************************************************
        [DllImport("user32.dll", EntryPoint = "CreateCaret", SetLastError = true)]
        static extern bool CreateCaret(IntPtr hWnd, IntPtr hBmp, int w, int h);

        [DllImport("user32.dll", EntryPoint = "SetCaretPos", SetLastError = true)]
        static extern bool SetCaretPos(int x, int y);

        [DllImport("user32.dll", EntryPoint = "ShowCaret", SetLastError = true)]
        static extern bool ShowCaret(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "DestroyCaret", SetLastError = true)]
        static extern bool DestroyCaret();

        /// <summary>
        /// Removes any caret that this control created on Delete or on focus.
        /// </summary>
        protected override  void OnLostFocus(EventArgs e)
        {
	        DestroyCaret();
	        base.OnLostFocus(e);
        }

        /// <summary>
        /// Format and CustomFormat in effect before the null state; both are restored when a real
        /// date returns.
        /// </summary>
        private DateTimePickerFormat previousFormat = DateTimePickerFormat.Custom;
        private string previousCustomFormat;

        /// <summary>
        /// Set this property to DBNull.Value or to null to set the control to a NULL state.
        /// </summary>
        public new object Value
        {
            get
            {
                // The null state reads as DBNull.Value, never as a C# null.
                if (_IsNull)
                {
                    return DBNull.Value;
                }
                return base.Value;
            }

            set
            {
                // null, DBNull.Value and a boxed DateTime.MinValue all mean no date. Any other
                // value must be a DateTime, or the cast throws InvalidCastException.
                if (value == null || value == DBNull.Value || (DateTime)value == DateTime.MinValue)
                {
                    // The formats are saved only on entry into the null state, so a second null
                    // assignment does not overwrite them with the blank pattern.
                    if (!_IsNull)
                    {
                        previousFormat = this.Format;
                        previousCustomFormat = this.CustomFormat;
                    }
                    this.Format = DateTimePickerFormat.Custom;
                    this.CustomFormat = " ";
                    _IsNull = true;
                    NotifyNullStateChange();
                    // Moves the hidden value forward by one tick so that the base setter sees a
                    // different value, even though the display stays blank.
                    base.Value = base.Value + new TimeSpan(1);
                }
                else
                {
                    // The formats are restored before the base value is set, so the new date is
                    // displayed at once.
                    if (_IsNull)
                    {
                        this.Format = previousFormat;
                        this.CustomFormat = previousCustomFormat;
                        _IsNull = false;
                        NotifyNullStateChange();
                    }
                    base.Value = (DateTime)value;
                }
            }
        }

        //Moves focus to the next cell in the DataGrid
        protected override void OnValidating(System.ComponentModel.CancelEventArgs e)
        {
            SendKeys.SendWait("{right}");
            base.OnValidating(e);
        }

        void NotifyNullStateChange()
        {
            // Notify Subscribers of change
            if (NullStateChanged != null)
            {
                NullStateChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// The setter changes only the flag. It neither switches the format nor raises
        /// NullStateChanged.
        /// </summary>
        public bool IsNullDate
        {
            get
            {
                return _IsNull;
            }
            set
            {
                _IsNull = value;
            }
        }

        /// <summary>
        /// Called when the drop-down closes.
        /// </summary>
        /// <param name="eventargs"></param>
        protected override void OnCloseUp(EventArgs eventArgs)
        {
            // The flag is always true, so only the mouse-button state decides the outcome.
            bool IsCalendarDateChanging = true;
            switch (MouseButtons)
            {
                // A close with no mouse button held, such as after a click in the calendar has
                // been released, turns a blank field into a real date.
                case MouseButtons.None:
                    // Change nulldate state to false if the drop-down closes
                    // while no mouse button is held down
                    if (IsCalendarDateChanging)
                    {
                        ChangeToNonNullDate();
                    }
                    break;
                default:
                    break;
            }
            base.OnCloseUp(eventArgs);
        }

        protected bool ChangeToNonNullDate()
        {
            // Returns true only when it actually left the null state; OnKeyDown uses this to know
            // that the typed digit must be sent again.
            if (_IsNull)
            {
                this.Format = previousFormat;
                this.CustomFormat = previousCustomFormat;

                // Added for update Grid 
                base.Value = base.Value + new TimeSpan(1);

                _IsNull = false;
                NotifyNullStateChange();

                //Move to the next cell in the Data Grid after the user selects a cell.
                SendKeys.SendWait("{right}");

                // Drops the caret that was shown while the field was blank.
                DestroyCaret();
                return true;
            }
            return false;
        }

        protected override void OnKeyDown(KeyEventArgs eventArgs)
        {
            // This method of determining if a digit was pressed relies on an invalid date having been set into the control
            // and is preferable to an earlier implementation that used KeyPress because with this method, the value holds.
            char ch = (char)eventArgs.KeyValue;
            if (eventArgs.Alt || eventArgs.Control || eventArgs.Shift)
                ch = (char)0;
            // Keypad keys can't normally be determined by a difference between charcode and keycode values, so if the keypad
            // key is used instead of the number key, the date didn't get set initially, and calendar values were initially 
            // displayed. Generally speaking, only the DateTimePicker in a DataGridView would really be effected, but to make
            // the processing more generic, this check for keypad numbers was added.
            if (ch != (char)0 && eventArgs.KeyData >= Keys.NumPad0 && eventArgs.KeyData <= Keys.NumPad9)
                ch = (char)(eventArgs.KeyData - Keys.NumPad0 + '0');

            if (char.IsDigit(ch))
            {
                // Leaving the null state resets the edit position, so the digit is sent again as a
                // main-keyboard key to enter it into the now visible date.
                if (ChangeToNonNullDate())
                {
                    // If the date was null, it is reset back to today's date. If the user typed a digit, we need to start over with
                    // being able to enter digits in any field of the date. But, DateTimePicker directly handles digits NumPad digits.
                    // To get around that, the following SendKeys line will simulate pressing the corresponding number key on the
                    // main keyboard if a NumPad key is pressed.
                    SendKeys.SendWait((ch).ToString());
                }
            }

            base.OnKeyDown(eventArgs);

            // Delete raises CloseUp, shows a caret if the field was not already blank, and then
            // sets the null state.
            if (eventArgs.KeyCode == Keys.Delete)
            {
                base.OnCloseUp(eventArgs);
                // Added Code for Positioning the cursor after DBNull
                if (Value != DBNull.Value)
                {
                    // A caret 1 pixel wide and 6 pixels shorter than the control, placed at (3,3),
                    // marks the blank field as editable.
                    CreateCaret(this.Handle, IntPtr.Zero, 1, Height - 6);
                    SetCaretPos(3, 3); //Hardcoding this position for now, since this is the rare exception, not the rule
                    ShowCaret(this.Handle);
                }
                Value = DBNull.Value;
            }
        }

        /// <summary>
        /// A control that holds a date makes a round trip through the null state on focus. Each
        /// step adds one tick to the hidden value and raises NullStateChanged, so the date ends two
        /// ticks later after two events, and a right-arrow key is sent.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            if (!IsNullDate)
            {
                Value = DBNull.Value;
                ChangeToNonNullDate();
            }

            base.OnGotFocus(e);
            // If the field is still blank after base handling, a caret is drawn because the blank
            // format shows no edit position.
            if (IsNullDate)
            {
                CreateCaret(this.Handle, IntPtr.Zero, 1, Height - 6);
                SetCaretPos(3, 3); //Hardcoding this position for now, since this is the rare exception, not the rule
                ShowCaret(this.Handle);
            }
        }

    }
}
