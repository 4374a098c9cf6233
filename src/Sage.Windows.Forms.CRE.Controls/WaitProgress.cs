/*
 * Runs a caller's worker delegate on a new thread while a modal wait form is shown, and blocks the
 * caller until the work ends. Every static ShowDialog overload wraps a single string into a
 * one-element array and defaults the apartment state to Unknown. It then builds a WaitProgress,
 * which creates a WaitProgressForm. The form's Load handler starts the animation and launches the
 * thread. The thread calls the worker, records any exception, and closes the form by marshalling
 * back to the UI thread. When the modal call returns, a recorded exception is rethrown to the
 * caller wrapped in WaitProgressException.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Sage.Business.Shared;
using Sage.Windows.Forms.Controls;

namespace Sage.Windows.Forms.CRE.Controls
{
  
  /// <summary>
  /// This class provides a way to show progress via a control that implements
  /// .Net's IWin32Window. It accomplishes this by instantiating a context sensitive
  /// delegate and executing it on a new thread.
  /// </summary>
  public sealed class WaitProgress
  {
    #region Members

    /// <summary>
    /// Lines of text given to the progress control.
    /// </summary>
    private string[] _text;
    private WorkerDelegate _worker;
    /// <summary>
    /// Stays null when no args overload was used, and is then passed to WorkerEventArgs as null.
    /// </summary>
    private object[] _workerParams;
    /// <summary>
    /// Unknown means the worker thread keeps its default apartment.
    /// </summary>
    private ApartmentState _state;
    /// <summary>
    /// Kept so ThreadException can be read after the modal form has closed.
    /// </summary>
    private WaitProgressForm _form;

    #endregion

    #region Constructors
    
    /// <summary>
    /// This method is used to display the control and take care of all the threading
    /// needed for the actual work. The client must pass a delegate to the method that 
    /// does the work and a control that displays the status and will close itself when completed.
    /// </summary>
    /// <param name="worker">Delegate that is exectued as the actual "work"</param>
    /// <param name="text">Used to display in the same way as the Text property on controls</param>
    public static void ShowDialog(WorkerDelegate worker, string text)
    {
      // Each single-string overload only wraps the text and forwards, ending in an array overload.
      ShowDialog(worker, new string[] { text });
    }

    /// <summary>
    /// This method is used to display the control and take care of all the threading needed for the actual work.
    /// The client must pass a delegate to the method that does the work and a control that displays the status and
    /// will close itself when completed.
    /// </summary>
    /// <param name="worker">Delegate that is exectued as the actual "work"</param>
    /// <param name="text">Used to display in the same way as the Text property on controls</param>
    /// <param name="state">Indicates the thread should be STA or MTA</param>
    public static void ShowDialog(WorkerDelegate worker, string text, ApartmentState state)
    {
      ShowDialog(worker, new string[] { text }, state);
    }

    /// <summary>
    /// This method is used to display the control and take care of all the threading needed for the actual work.
    /// The client must pass a delegate to the method that does the work and a control that displays the status and
    /// will close itself when completed.
    /// </summary>
    /// <param name="worker">Delegate that is exectued as the actual "work"</param>
    /// <param name="args">Parameters to pass into the Delegate</param>
    /// <param name="text">Used to display in the same way as the Text property on controls</param>
    public static void ShowDialog(WorkerDelegate worker, object[] args, string text)
    {
      ShowDialog(worker, args, new string[] { text });
    }

    /// <summary>
    /// This method is used to display the control and take care of all the threading needed for the actual work.
    /// The client must pass a delegate to the method that does the work and a control that displays the status and
    /// will close itself when completed.
    /// </summary>
    /// <param name="worker">Delegate that is exectued as the actual "work"</param>
    /// <param name="args">Parameters to pass into the Delegate</param>
    /// <param name="text">Used to display in the same way as the Text property on controls</param>
    /// <param name="state">Indicates the thread should be STA or MTA</param>
    public static void ShowDialog(WorkerDelegate worker, object[] args, string text, ApartmentState state)
    {
      ShowDialog(worker, args, new string[] { text }, state);
    }

    /// <summary>
		/// This method is used to display the control and take care of all the threading needed for the actual work.
		/// The client must pass a delegate to the method that does the work and a control that displays the status and
		/// will close itself when completed.
		/// </summary>
		/// <param name="worker">Delegate that is exectued as the actual "work"</param>
    /// <param name="text">Used to display in the same way as the Text property on controls</param>
    public static void ShowDialog(WorkerDelegate worker, string[] text)
    {
      // ApartmentState.Unknown makes ExecuteThread skip SetApartmentState.
      ShowDialog(worker, text, ApartmentState.Unknown);
    }

    /// <summary>
    /// This method is used to display the control and take care of all the threading needed for the actual work.
    /// The client must pass a delegate to the method that does the work and a control that displays the status and
    /// will close itself when completed.
    /// </summary>
    /// <param name="worker">Delegate that is exectued as the actual "work"</param>
    /// <param name="text">Used to display in the same way as the Text property on controls</param>
    /// <param name="state">Indicates the thread should be STA or MTA</param>
    public static void ShowDialog(WorkerDelegate worker, string[] text, ApartmentState state)
    {
      // Blocks until the form closes, and throws WaitProgressException if the worker threw.
      WaitProgress work = new WaitProgress(worker, text, state);
      work.ShowDialog();
    }
    
    /// <summary>
    /// This method is used to display the control and take care of all the threading needed for the actual work.
    /// The client must pass a delegate to the method that does the work and a control that displays the status and
    /// will close itself when completed.
    /// </summary>
    /// <param name="worker">Delegate that is exectued as the actual "work"</param>
    /// <param name="args">Parameters to pass into the Delegate</param>
    /// <param name="text">Used to display in the same way as the Text property on the controls</param>
    public static void ShowDialog(WorkerDelegate worker, object[] args, string[] text)
    {
      ShowDialog(worker, args, text, ApartmentState.Unknown);
    }

    /// <summary>
    /// This method is used to display the control and take care of all the threading needed for the actual work.
    /// The client must pass a delegate to the method that does the work and a control that displays the status and
    /// will close itself when completed.
    /// </summary>
    /// <param name="worker">Delegate that is exectued as the actual "work"</param>
    /// <param name="args">Parameters to pass into the Delegate</param>
    /// <param name="text">Used to display in the same way as the Text property on the controls</param>
    /// <param name="state">Indicates the thread should be STA or MTA</param>
    public static void ShowDialog(WorkerDelegate worker, object[] args, string[] text, ApartmentState state)
    {
      // Same as the overload without args, except the array reaches the worker inside
      // WorkerEventArgs.
      WaitProgress work = new WaitProgress(worker, args, text, state);
      work.ShowDialog();
    }

    /// <summary>
		/// Constructor
		/// </summary>
		/// <param name="worker">Delegate reference that is exectued as the actual "work"</param>
    /// <param name="text">Used to display in the same way as the Text property on controls</param>
    /// <param name="state">Apartment thread state shall we spin this guy up..</param>
    internal WaitProgress(WorkerDelegate worker, string[] text, ApartmentState state)
		{
      _worker = worker;
      _text = text;
      _state = state;
		}

    /// <summary>
    /// This constructor allows a parameter object to be passed to the delegate for execution.
    /// </summary>
    /// <param name="worker">Delegate reference that is exectued as the actual "work"</param>
    /// <param name="args">Parameter object to pass into the Delegate</param>
    /// <param name="text">Used to display in the same way as the Text property on controls</param>
    /// <param name="state">Apartment thread state shall we spin this guy up..</param>
    internal WaitProgress(WorkerDelegate worker, object[] args, string[] text, ApartmentState state) : this(worker, text, state)
    {
      // Assigned after the chained constructor has stored worker, text and state.
      _workerParams = args;
    }
    #endregion

    #region Helpers

    /// <summary>
    /// Build the form, set up the thread, and return to the client when all is complete.
    /// </summary>
    private void ShowDialog()
    {
      // Build the display.
      _form = new WaitProgressForm(_worker, _workerParams, _text, _state);
      // Modal. This returns only after the worker thread's CloseForm has closed the form.
      _form.ShowDialog();
      _form.Dispose();

      // If an exception was thrown, rethrow it.
      if (_form.ThreadException != null)
      {
        // The worker's exception becomes the inner exception and supplies the message, so its
        // stack trace stays reachable through InnerException.
        throw new WaitProgressException(_form.ThreadException);
      }
    }
    #endregion
	}

  /// <summary>
  /// Generic custom exception for the Wait Progress object.
  /// </summary>
  [Serializable]
  [System.Runtime.InteropServices.ComVisible(false)]
  public class WaitProgressException : Sage.Diagnostics.LoggingBaseException
  {
    /// <summary>
    /// Passed to the base class as the source of every instance built with a message or inner
    /// exception.
    /// </summary>
    private const string SOURCE = "WaitProgress";

    /// <summary>
    /// Deserialization Constructor
    /// </summary>
    protected WaitProgressException(System.Runtime.Serialization.SerializationInfo si, System.Runtime.Serialization.StreamingContext sc): base(si,sc)
    {
    }

    /// <summary>
    /// Default Constructor
    /// </summary>
    public WaitProgressException() {}

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="errorMsg">The error message</param>
    public WaitProgressException(string errorMsg) : base(SOURCE, errorMsg) {}

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="inner">the inner exception</param>
    public WaitProgressException(Exception inner) : base(SOURCE, inner.Message, inner) {}
  }

  /// <summary>
  /// The internal form used to present progress from the controls that are waitable.
  /// </summary>
  internal class WaitProgressForm : Form
  {
    private WaitProgressControl waitProgressControl;
    private WorkerDelegate _worker;
    private object[] _workerParams;
    private ApartmentState _state;
    /// <summary>
    /// Written on the worker thread before it closes the form. It is read on the UI thread after
    /// ShowDialog returns, so it is already set by then.
    /// </summary>
    private Exception _threadException;

    /// <summary>
    /// Default Constructor
    /// </summary>
    public WaitProgressForm(WorkerDelegate worker, object[] args, string[] text, ApartmentState state)
    {
      InitializeComponent();
      // The text is assigned before SetFormSize, so ExactSize is asked only once the control holds
      // its lines.
      this.waitProgressControl.ControlText = text;
      _worker = worker;
      _workerParams = args;
      _state = state;
      this.SetFormSize();
    }

    /// <summary>
    /// Designer generated code... modified as needed
    /// </summary>
    private void InitializeComponent()
    {
      this.waitProgressControl = new Sage.Windows.Forms.Controls.WaitProgressControl();
      this.SuspendLayout();
      // 
      // waitProgressControl
      // 
      this.waitProgressControl.ControlText = new string[0];
      this.waitProgressControl.Dock = System.Windows.Forms.DockStyle.Fill;
      this.waitProgressControl.Location = new System.Drawing.Point(0, 0);
      this.waitProgressControl.Name = "waitProgressControl";
      this.waitProgressControl.Size = new System.Drawing.Size(292, 266);
      this.waitProgressControl.TabIndex = 0;
      // 
      // WaitProgressForm
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(292, 266);
      this.ControlBox = false;
      this.Controls.Add(this.waitProgressControl);
      this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "WaitProgressForm";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Load += new System.EventHandler(this.WaitProgressForm_OnLoad);
      this.Closed += new System.EventHandler(this.WaitProgressForm_OnClosed);
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Public Property - The exception encountered in the delegate.
    /// </summary>
    public Exception ThreadException
    {
      // Null when the worker finished without throwing.
      get { return (_threadException); }
    }

    /// <summary>
    /// Event handler for the Form Load event.
    /// </summary>
    private void WaitProgressForm_OnLoad(object sender, EventArgs e)
    {
      // Load fires as the modal form is shown. The worker therefore starts only once the form has
      // a window handle, which CloseForm's BeginInvoke needs.
      waitProgressControl.Start();
      this.BringToFront();
      this.ExecuteThread();
    }
    /// <summary>
    /// Private Event handler for the Form Closed event.
    /// </summary>
    private void WaitProgressForm_OnClosed(object sender, EventArgs e)
    {
      // Stops the control's animation and disposes the control once the form has closed.
      waitProgressControl.Stop();
      waitProgressControl.Dispose();
    }

    /// <summary>
    /// This code sets the exact size of the form based upon the requirements of the control or contorls used.
    /// </summary>
    private void SetFormSize()
    {
      this.SuspendLayout();
      // Replaces the designer's 292 by 266 client area with the size the control reports.
      ClientSize = waitProgressControl.ExactSize();
      this.ResumeLayout(false);
    }

    /// <summary>
    /// From here we static instantiate a delegate and call execute asyncronously.
    /// </summary>
    private void ExecuteThread()
    {
      // A foreground thread by default, so a running worker keeps the process alive.
      Thread t = new Thread(new ThreadStart(this.DoWorkThreadFn));
      // A new thread does not inherit the creator's cultures, so they are copied to keep worker
      // formatting and resource lookups the same as on the UI thread.
      t.CurrentCulture = Thread.CurrentThread.CurrentCulture;
      t.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;

      if (_state != ApartmentState.Unknown)
      {
        // SetApartmentState must come before Start, because the thread's apartment cannot change
        // once it is running.
        t.SetApartmentState(_state);
      }
      
      t.Start();
    }

    /// <summary>
    /// This is the method that gets spun into a thread.
    /// </summary>
    private void DoWorkThreadFn()
    {
      // This will allow the form to show before doing the work
      if (_worker != null)
      {
        // Sleep(0) gives up the rest of the time slice before the work begins.
        Thread.Sleep(0);
        try
        {
          // The form itself is the sender, and the args array travels inside WorkerEventArgs.
          _worker(this, new WorkerEventArgs(_workerParams));
        }
        catch (Exception e)
        {
          // The exception is kept for the UI thread instead of escaping this thread, where an
          // unhandled exception would end the process.
          _threadException = e;
        }
        finally
        {
          // Runs on success and failure alike, so the modal ShowDialog returns after any worker
          // outcome.
          this.CloseForm();
        }
      }
    }

    /// <summary>
    /// Private Thread-safe method of closing the form.
    /// </summary>
    private void CloseForm()
    {
      // From the worker thread, BeginInvoke posts this same method to the UI thread without
      // waiting, and the second call then reaches Close.
      if (this.InvokeRequired)
      {
        base.BeginInvoke(new MethodInvoker(CloseForm));
        return;
      }
      this.Close();
    }
  }
}
