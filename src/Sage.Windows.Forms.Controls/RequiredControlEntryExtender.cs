/*
 * Marks chosen controls as required through a designer Required property, tints them while
 * enabled, and refuses to let focus leave one whose trimmed Text is empty. SetRequired stores the
 * flag, tints the control and hooks its events once; SetHostControl hooks the host, usually the
 * form, so its Validating rechecks every required control and its Enter shows a deferred error.
 * Validation is skipped while a super target control has focus or, with ListenForCloseEvents on,
 * when the last filtered message was a close or non-client click. The failed control,
 * deferred-error flag and recorded child results are shared by these paths.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Sage.Windows.Forms.Controls
{
    [ProvideProperty("Required", typeof(System.Windows.Forms.Control))]
    public class RequiredControlEntryExtender : System.ComponentModel.Component, IExtenderProvider, IMessageFilter
    {
        private const int WM_NCLBUTTONDOWN = 161;
        private const int WM_CLOSE = 16;
        private const int WM_SYSCOMMAND = 274;
        private const int SC_CLOSE = 61536;
        /// <summary>
        /// Maps each registered Control to its boxed Required flag; a missing entry reads as false
        /// in GetRequired.
        /// </summary>
        private Hashtable _htRequired;
        private Hashtable _htDefaultEnabledColors;
        private Color _requiredTintingColor;
        private Color _defaultEnabledTintingColor;
        private Color _defaultDisabledTintingColor;
        private string _requiredErrorMessage;
        private string _requiredErrorMessageTitle;
        private MessageBoxButtons _requiredErrorMessageButtons;
        private MessageBoxIcon _requiredErrorMessageIcon;
        /// <summary>
        /// Controls whose focus suppresses validation; entries that are not Controls are ignored.
        /// </summary>
        private ICollection _collectionSuperTargetControls;
        /// <summary>
        /// Registration-order list; whole-form checks walk it in this order and stop at the first
        /// empty field.
        /// </summary>
        private ArrayList _collectionRequiredControls;
        /// <summary>
        /// Control whose failure is pending or already reported; FailedValidate uses it to fail
        /// that control once more without a second message box.
        /// </summary>
        private Control _FailedValidateAllControl;
        /// <summary>
        /// Maps each descendant of the host that has validated to the CancelEventArgs of its latest
        /// Validating event, or to null once consumed by ClearResults.
        /// </summary>
        private Hashtable _recentResults;
        /// <summary>
        /// While true, FailedValidate reports no failure and the next host Enter shows the message.
        /// </summary>
        private bool _displayErrorOnActivate;
        private Message _message;
        private bool _listenForCloseEvents;

        /// <summary>
        /// Native message box, owned by the process main window, used for every required-field
        /// warning.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern uint MessageBox(IntPtr hWnd, String text, String caption, int options);

        public RequiredControlEntryExtender()
            : base()
        {
            _recentResults = new Hashtable();
            _htRequired = new Hashtable();
            _htDefaultEnabledColors = new Hashtable();
            _collectionRequiredControls = new ArrayList();

            //set defaults
            _defaultEnabledTintingColor = Control.DefaultBackColor;
            _defaultDisabledTintingColor = Control.DefaultBackColor;
            _requiredTintingColor = System.Drawing.Color.LightYellow;
            _requiredErrorMessage = "You have left a required field empty. Enter information in this field in order to move on.";
            _requiredErrorMessageTitle = "Required Fields Missing";
            _requiredErrorMessageButtons = System.Windows.Forms.MessageBoxButtons.OK;
            _requiredErrorMessageIcon = System.Windows.Forms.MessageBoxIcon.Hand;
        }

        //this method returns the value of the Required property for the control passed to it
        #region "provide property methods"
        public bool GetRequired(Control control)
        {
            return _htRequired != null && _htRequired.Contains(control) && ((bool)_htRequired[control]) == true;
        }
        //this method sets the value of the Required property for the control passed to it
        public void SetRequired(Control control, bool value)
        {
            //maintain a hashtable of Controls and the value of the Required property
            //notice that we cannot simply use the built-in tag, for example,
            //with a TextBox because someone else could possibly use the tag,
            //which would break this functionality.

            if (_htRequired != null)
            {
                // Setting false keeps the control in _collectionRequiredControls; FailedValidate
                // then skips it because its flag is false.
                _htRequired[control] = value;
            }

            // Captures the current color before tinting, so a control that is no longer required,
            // or is enabled again, gets it back.
            InitializeControlBackColor(control);

            SetControlBackColor(control);

            // The list check keeps repeated SetRequired calls from attaching the same handlers
            // again or adding a second list entry.
            if (!_collectionRequiredControls.Contains(control))
            {
                control.Validating += new CancelEventHandler(this.OnValidating);
                control.EnabledChanged += new EventHandler(this.OnEnabledChanged);
                control.BackColorChanged += new EventHandler(this.control_BackColorChanged);
                
                //maintain collection of controls that need to be validated when ValidateAllControls is called
                //or when a SuperTargetControl loses focus
                _collectionRequiredControls.Add(control);
            }

        }
        #endregion

        public void SetHostControl(Control ctrl)
        {
            if (ctrl == null)
                throw new ArgumentNullException("ctrl");

            // Enter shows any error deferred by SetInvalidControl or a silent ValidateAllControls.
            ctrl.Enter += new EventHandler(this.ctrl_Enter);

            ctrl.Validating += new CancelEventHandler(this.OnValidateAllControls);

            // Listen walks only the children present now, so controls added to the host later are
            // not recorded for OnValidateAllControls.
            Listen(ctrl);

        }
        #region "properties"

        public Color RequiredTintingColor
        {
            get { return _requiredTintingColor; }
            set
            {
                _requiredTintingColor = value;
            }
        }

        public string RequiredErrorMessage
        {
            get { return _requiredErrorMessage; }
            set
            {
                _requiredErrorMessage = value;
            }
        }

        public string RequiredErrorMessageTitle
        {
            get { return _requiredErrorMessageTitle; }
            set
            {
                _requiredErrorMessageTitle = value;
            }
        }

        public MessageBoxIcon RequiredErrorMessageIcon
        {
            get { return _requiredErrorMessageIcon; }
            set
            {
                _requiredErrorMessageIcon = value;
            }
        }

        public bool ListenForCloseEvents
        {
            get { return _listenForCloseEvents; }
            set
            {
                _listenForCloseEvents = value;
                // Adds this object as an application-wide message filter, so PreFilterMessage sees
                // every queued message; false removes it.
                if (_listenForCloseEvents)
                    Application.AddMessageFilter(this);
                else
                    Application.RemoveMessageFilter(this);
            }
        }

        public ICollection SuperTargetControls
        {
            get { return _collectionSuperTargetControls; }
            set
            {
                _collectionSuperTargetControls = value;
            }
        }

        #endregion

        public bool SuperTargetControlHasFocus()
        {
            // Determine if the click target was a canceling event that should NOT 
            // perform validation, such as clicking the form's close or minimize buttons
            if (this.CancelableMessage())
                return true;

            if (this.SuperTargetControls != null)
            {
                foreach (Object o in this.SuperTargetControls)
                {
                    Control c;
                    c = o as Control;

                    if (c != null && c.Focused)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Marks a control as invalid, so that a message box will appear
        /// the next time the host control is entered
        /// </summary>
        public void SetInvalidControl(Control ctrl)
        {
            // Nothing is shown now; ctrl_Enter focuses ctrl and shows the message when the host is
            // next entered, and FailedValidate passes everything until then.
            _FailedValidateAllControl = ctrl;
            _displayErrorOnActivate = true;
        }

        /// <summary>
        /// This is a method that the developer can call to validate all required controls on a form
        /// Developers would call this method, for example, when clicking the Save or OK button on a form
        /// If this method is called and the form fails the validation, then the first control to
        /// fail is set to be the focused control
        /// </summary>
        public bool ValidateAllControls(bool bDisplayErrorMessage)
        {
            // Saved because the listen state is switched off during a displayed check and must be
            // restored on every exit path.
            bool bOriginalListenState = this.ListenForCloseEvents;
            
            //The OnValidateAllControls event will fire (if it is being listened to) - let's set that flag to false as we don't need it
            if (bDisplayErrorMessage)
            {
                // With the filter off, CancelableMessage returns false, so a stale close message
                // cannot make the check pass.
                this.ListenForCloseEvents = false;
                // Clearing pending state keeps FailedValidate from returning false early or
                // failing a control silently without its message.
                _displayErrorOnActivate = false;
                _FailedValidateAllControl = null;
            }
            

            foreach (Control c in _collectionRequiredControls)
            {
                if (FailedValidate(c, false, bDisplayErrorMessage))
                {
                    if (bDisplayErrorMessage)
                    {
                        // Focus goes to the first failing field after FailedValidate has already
                        // shown the message.
                        c.Focus();
                        this.ListenForCloseEvents = bOriginalListenState;
                    }
                    else
                    {
                        // In silent mode the failure is deferred until the next host Enter, which
                        // focuses c and shows the message.
                        _displayErrorOnActivate = true;
                        _FailedValidateAllControl = c;
                    }
                    return false;
                }
            }
            if (bDisplayErrorMessage)
            {
                this.ListenForCloseEvents = bOriginalListenState;
            }
            return true;
        }

        public bool ValidateAllControls()
        {
            return this.ValidateAllControls(false);
        }

        /// <summary>
        /// This is the actual event handler that fires for the custom HostControl
        /// This is usually the form that the controls are on
        /// </summary>
        #region "event handlers"

        private void OnValidateAllControls(object sender, CancelEventArgs e)
        {
            //control validating events may have been canceled because they were in a SuperTargetControl
            //once it loses focus, we need to review all the recorded validating events and establish
            //what caused the canceling
            if (!RecentResultsAvailable())
            {
                // No child has validated since the last clear, so nothing is checked and the host
                // is allowed to lose focus.
                return;
            }
            else
            {
                // Any recorded child cancellation, such as an empty required field refused by
                // OnValidating, cancels the host as well.
                foreach (Object o in _recentResults.Keys)
                {
                    if (_recentResults[o] != null)
                    {
                        System.ComponentModel.CancelEventArgs eCancel;
                        eCancel = (System.ComponentModel.CancelEventArgs) _recentResults[o];
                        if (eCancel.Cancel)
                        {
                            e.Cancel = true;    // ensure the form also cancels if any control does                            
                        }
                    }
                }
                // Keys stay with null values so the next host validation only reacts to newly
                // recorded child results.
                ClearResults();

                if (!e.Cancel)
                {
                    foreach (Control c in _collectionRequiredControls)
                    {
                        if (FailedValidate(c, true, true))
                        {
                            // Set after the message so the next FailedValidate on c fails silently
                            // instead of showing a second box.
                            _FailedValidateAllControl = c;
                            c.Focus();
                            e.Cancel = true;
                            return;
                        }
                    }
                }
            }
        }

        //this is the actual event handler that fires for each control that has the Required Property set to true
        private void OnValidating(object sender, CancelEventArgs e)
        {
            // Only evaluate the control if the event has not already been canceled
            if (!e.Cancel)
            {
                // Skipped when an earlier handler has already cancelled, so the same departure
                // never shows two messages.
                e.Cancel = FailedValidate((Control)sender, true, true);
            }
        }
        private void RecordValidatingResult(object sender, CancelEventArgs e)
        {
            // Stores the event-args object itself, so the host later reads its final Cancel value
            // after every handler, including OnValidating, has run.
            UpdateResults(sender, e);
        }

        private void OnEnabledChanged(object sender, EventArgs e)
        {
            SetControlBackColor((Control)sender);
        }
        #endregion

        #region "Back Color specific code"

        private void InitializeControlBackColor(Control ctrl)
        {
            if (ctrl != null)
            {
                // The enabled color is kept per control, and the tint is not taken as that color.
                if (!_htDefaultEnabledColors.Contains(ctrl) || ctrl.BackColor != _requiredTintingColor)
                    _htDefaultEnabledColors[ctrl] = ctrl.BackColor;
                _defaultDisabledTintingColor = System.Drawing.SystemColors.Control;
            }
        }

        private void SetControlBackColor(Control ctrl)
        {
            if (ctrl != null)
            {
                // ctrl must already have an entry in _htRequired; SetRequired writes it before
                // calling here.
                if (ctrl.Enabled && (bool)_htRequired[ctrl])
                {
                    ctrl.BackColor = _requiredTintingColor;
                    
                }
                else
                {
                    if (ctrl.Enabled)
                    {
                        ctrl.BackColor = (Color)_htDefaultEnabledColors[ctrl];
                    }
                    else
                    {
                        ctrl.BackColor = _defaultDisabledTintingColor;
                    }

                }
            }
        }
        #endregion

        #region misc private methods

        private void UpdateResults(object sender, CancelEventArgs e)
        {
            if (_recentResults.Contains(sender))
            {
                _recentResults[sender] = e;
            }
            else
            {
                _recentResults.Add(sender, e);
            }

        }
        private bool RecentResultsAvailable()
        {
            bool bRecentResultsAvailable = false;
            foreach (Object o in _recentResults.Keys)
            {
                if (_recentResults[o] != null)
                {
                    bRecentResultsAvailable = true;
                    break;
                }
            }
            return bRecentResultsAvailable;
        }
        private void ClearResults()
        {
            // A new table is built rather than nulling values while enumerating Keys, because
            // changing a Hashtable during enumeration invalidates the enumerator.
            Hashtable ht = new Hashtable();
            foreach (Object o in _recentResults.Keys)
            {
                ht.Add(o, null);
            }
            _recentResults = ht;
        }
        private void Listen(Control containerControl)
        {
            // Recurses through all descendants, required or not, so every child Validating is
            // recorded.
            foreach (Control control in containerControl.Controls)
            {
                control.Validating += new CancelEventHandler(this.RecordValidatingResult);
                if (control.Controls.Count > 0)
                {
                    Listen(control);
                }
            }
        }

        private bool FailedValidate(Control ctrl, bool bValidateVisibleControlsOnly, bool bDisplayErrorMessage)
        {
            // Prevents problem where an error message may be displayed twice
            if (this._displayErrorOnActivate)
                return false;

            if (ctrl != null)
            {
                // A focused super target control or a close or non-client click makes the field
                // pass.
                if (this.SuperTargetControlHasFocus())
                    return false;

                // Requires an entry in _htRequired; disabled controls never fail.
                if ((bool)_htRequired[ctrl] == true && ctrl.Enabled == true)
                {
                    if (bValidateVisibleControlsOnly == false || ctrl.Visible == true)
                    {
                        // Whitespace counts as empty: a Text of three spaces trims to length 0 and
                        // fails.
                        if (ctrl.Text == null || ctrl.Text.Length == 0 || ctrl.Text.Trim().Length == 0)
                        {
                            if (bDisplayErrorMessage)
                            {
                                if (ctrl == _FailedValidateAllControl) // This is to get around stupid double message box problem.
                                {
                                    // Cleared so only one silent failure is granted; the next
                                    // failure of this control shows the message again.
                                    _FailedValidateAllControl = null;
                                    return true;
                                }

                                //This is to stop the listener from autodisplaying, since we will manually focus & Focus off an error message.
                                _FailedValidateAllControl = null;
                                // The call blocks until the box is dismissed; focus is then put
                                // back on the empty field.
                                MessageBox(Process.GetCurrentProcess().MainWindowHandle, _requiredErrorMessage, _requiredErrorMessageTitle, (int)_requiredErrorMessageIcon | 0x2000 | 0x00010000 | 0x00040000);
                                ctrl.Focus();
                            }
                            return true;

                        }
                    }
                }
            }

            return false;
        }
        #endregion

        public bool CanExtend(object extendee)
        {
            //for now, let us return true for all controls
            if (extendee is Control)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private void ctrl_Enter(object sender, System.EventArgs e)
        {
            // Entered while a deferred error is pending: refocus the failed field and show the
            // message once.
            if (_displayErrorOnActivate)
            {
                if (_FailedValidateAllControl != null)
                    _FailedValidateAllControl.Focus();
                
                // The flag is cleared before the blocking box so a later Enter does not show it
                // again, and so FailedValidate resumes checking.
                _displayErrorOnActivate = false;
                MessageBox(Process.GetCurrentProcess().MainWindowHandle, this._requiredErrorMessage, this._requiredErrorMessageTitle, (int)this._requiredErrorMessageIcon | 0x2000 | 0x00010000 | 0x00040000);
            }
        }

        private void control_BackColorChanged(object sender, EventArgs e)
        {
            Control c = (Control)sender;
            if (c != null)
            {
                // The tint itself is ignored so the extender's own recoloring does not replace the
                // remembered enabled color.
                if (c.Enabled && c.BackColor != _requiredTintingColor)
                {
                    _htDefaultEnabledColors[c] = c.BackColor;
                }
                if (!c.Enabled)
                {
                    _defaultDisabledTintingColor = c.BackColor;
                }
            }
        }

		/// <summary>
		/// Determines whether the last message was a close request or a non-client click,
		/// which should not trigger validation.
		/// </summary>
		private bool CancelableMessage()
		{
            // _message is only kept current while the filter is installed, so it is read only
            // then.
            if (_listenForCloseEvents)
            {
                // A window close or any mouse press on a non-client area, such as the title bar or
                // its buttons.
                if (_message.Msg == WM_CLOSE || _message.Msg == WM_NCLBUTTONDOWN)
                {
                    return true;
                }
                else if (_message.Msg == WM_SYSCOMMAND && (int)_message.WParam == SC_CLOSE)
                {
                    // A close chosen through the system command, such as the system menu.
                    return true;
                }
            }
			return false;
		}
        public bool PreFilterMessage(ref Message m)
        {
            // Only records the message; returning false lets it be dispatched normally.
            _message = m;
            return false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Application.RemoveMessageFilter(this);
            base.Dispose(disposing);
        }
    }
}
