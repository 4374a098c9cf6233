/*
 * Draws an animated busy image near the top-left corner of a user control, with one label per
 * caption line to its right. ControlText rebuilds the labels, and Start and Stop register and
 * unregister OnFrameChanged with ImageAnimator. Each frame change invalidates just the image area,
 * so OnPaint advances and redraws the frame. ExactSize reports a size that fits the label lines
 * plus fixed padding, so a host can size the control. Public entry points marshal to the control's
 * creating thread, and m_lock serializes use of the bitmap between the animator callback, painting
 * and disposal.
 */
namespace Sage.Windows.Forms.Controls
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;

    /// <summary>
    /// This control displays an animated waiting caption when a process is busy.
    /// </summary> 
    public class WaitProgressControl : System.Windows.Forms.UserControl
    {
        #region Data Members

        /// <summary>
        /// Layout constants in pixels: each label is 16 high and sits 16 below the previous one,
        /// labels start at x 56, and GIF_WIDTH_PAD is the width ExactSize adds to the longest
        /// label.
        /// </summary>
        private const int LABEL_HEIGHT = 16;
        private const int LABEL_WIDTH_PAD = 4;
        private const int GIF_WIDTH_PAD = 64;
        private const int LABEL_LOCATION_X = 56;
        private const int OFFSET_Y = 40;

        // This defines the offset into the control of the animated image.
        private static readonly Point _gifPoint = new Point( 8, 8 );

        private Bitmap _animatedImage;
        /// <summary>
        /// Read outside the lock by Start, Stop and OnFrameChanged as an early exit, and written
        /// only inside the lock.
        /// </summary>
        private bool _animationRunning = false;
        private Object m_lock = new Object();

        private Label[] _labels;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Starts as an empty array rather than null because CreateLabels reads its Length.
        /// </summary>
        private string[] _text = new string[0];
        #endregion

        #region Constructor/Disposal
        /// <summary>
        /// Constructor
        /// </summary>
        public WaitProgressControl()
        {
            InitializeComponent();
            
            // Together these styles route all painting through OnPaint into an off-screen buffer,
            // which avoids flicker as frames are redrawn; ResizeRedraw repaints the whole control
            // when it is resized.
            this.SetStyle( ControlStyles.DoubleBuffer, true );
            this.SetStyle( ControlStyles.ResizeRedraw, true );
            this.SetStyle( ControlStyles.UserPaint, true );
            this.SetStyle( ControlStyles.AllPaintingInWmPaint, true );

            // Loads the image from an embedded resource named wait.gif, looked up in this type's
            // assembly under its namespace; the constructor throws if that resource is absent.
            _animatedImage = new Bitmap( this.GetType(), "wait.gif" );
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if ( disposing )
            {
                if ( components != null ) components.Dispose();
                // Stopping before the bitmap is disposed unregisters the frame callback. The lock
                // keeps the disposal from overlapping a paint or frame change that is using the
                // bitmap.
                Stop();
                lock (m_lock)
                {
                    if ( _animatedImage != null )
                    {
                        _animatedImage.Dispose();
                        _animatedImage = null;
                    }
                }
            }
            base.Dispose( disposing );
        }
        #endregion

        #region Properties

        /// <summary>
        /// Label to display with the graphics.
        /// </summary>
        public string[] ControlText
        {
            get { return _text; }
            set 
            {
                // The array is stored as given, not copied, and must not be null because
                // CreateLabels reads its Length.
                _text = value;
                CreateLabels();
            }
        }
        #endregion

        #region Construction/Teardown
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Name = "WaitProgressControl";
        }
        #endregion

        /// <summary>
        /// Create Labels.
        /// </summary>
        private void CreateLabels()
        {
            // Labels are child controls and must be created on the control's own thread, so a call
            // from another thread is re-run there synchronously and then returns.
            if ( this.InvokeRequired )
            {
                this.Invoke( new MethodInvoker(CreateLabels) );
                return;
            }

            this.SuspendLayout();
            if ( _labels != null )
            {
                // Old labels are removed and disposed so that repeated assignments leave no stale
                // child controls behind.
                foreach ( Label label in _labels )
                {
                    this.Controls.Remove(label);
                    label.Dispose();
                }
            }
            using ( Graphics g = this.CreateGraphics() )
            {
                _labels = new Label[_text.Length];
                for ( int i = 0; i < _text.Length; i++ )
                {
                    _labels[i] = new Label();
                    // Width is the measured text width in the control's font, truncated, plus 4
                    // pixels; a caption measuring 120.7 becomes a label 124 wide and 16 high.
                    _labels[i].Size = new System.Drawing.Size((int)g.MeasureString(_text[i],this.Font).Width +LABEL_WIDTH_PAD,LABEL_HEIGHT);
                    _labels[i].TabIndex = i;
                    // Line i is placed at y = 16 + 16 * i, so three lines sit at 16, 32 and 48.
                    _labels[i].Location = new System.Drawing.Point(LABEL_LOCATION_X,LABEL_HEIGHT+i*LABEL_HEIGHT);
                    _labels[i].Text = _text[i];
                }
                this.Controls.AddRange( _labels );
            }
            // Passing false resumes layout without forcing the pending layout pass; the labels are
            // placed by explicit Location values.
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Get the width of the longest label.
        /// </summary>
        /// <returns> Width of the longest label. </returns>
        private int GetLongestLabelWidth()
        {
            // Stays 0 when no labels have been created yet.
            int longestWidth = 0;

            if ( _labels != null )
            {
                foreach ( Label label in _labels )
                {
                    if ( label.Width > longestWidth )
                    {
                        longestWidth = label.Width;
                    }
                }
            }
            return longestWidth;
        }

        #region Public Methods

        /// <summary>
        /// Begin graphic animation.
        /// </summary>
        public void Start()
        {
            // Returns early when already animating, so OnFrameChanged is never registered twice.
            if ( _animationRunning )
            {
                return;
            }

            // this should be called on the same thread that originally created the control.
            if ( this.InvokeRequired )
            {
                this.Invoke( new MethodInvoker( Start ) );
                return;
            }
            lock ( m_lock )
            {
                // Begin the animation only once.
                if ( ImageAnimator.CanAnimate( _animatedImage ) )
                {
                    ImageAnimator.Animate( _animatedImage, new EventHandler(OnFrameChanged) );
                    _animationRunning = true;
                }
            }
        }

        /// <summary>
        /// End graphic animation. Does not restore to earlier state.
        /// </summary>
        public void Stop()
        {
            if ( !_animationRunning )
            {
                return;
            }

            // this should be called on the same thread that originally created the control.
            if ( this.InvokeRequired )
            {
                this.Invoke( new MethodInvoker( Stop ) );
                return;
            }

            lock ( m_lock )
            {
                // The flag is cleared before unregistering, so callbacks arriving afterwards
                // return at their first check. A new EventHandler for the same method and target
                // compares equal to the registered one, which is what lets StopAnimate find it.
                _animationRunning = false;
                ImageAnimator.StopAnimate( _animatedImage, new EventHandler(OnFrameChanged) );
            }
        }

        /// <summary>
        /// Delegate for supporting thread transitions working around the getter nature of this method.
        /// </summary>
        private delegate Size GetExactSizeDelegate();

        /// <summary>
        /// Get the dimensions this control needs to display on screen correctly.
        /// </summary>
        /// <returns> Size in pixels of the control when text and animation is visible. </returns>
        public Size ExactSize()
        {
            // Reads label sizes, so a call from another thread runs on the control's thread
            // through Invoke and returns the boxed Size.
            if ( this.InvokeRequired )
            {
                GetExactSizeDelegate exactSizeDelegate = new GetExactSizeDelegate(ExactSize);
                return (Size)this.Invoke( exactSizeDelegate );
            }

            // Width is the longest label plus 64 and height is 16 per label plus 32; two labels
            // 100 and 140 wide give 204 by 64. _labels is created only by CreateLabels, so
            // ControlText must have been set first.
            return new Size( GetLongestLabelWidth() + GIF_WIDTH_PAD, (_labels.Length * LABEL_HEIGHT) + 2 * LABEL_HEIGHT );
        }
        #endregion

        #region Event Handling

        /// <summary>
        /// Call from OnPaint for drawing of custom graphics.
        /// Uses custom double buffering to present smooth animation.
        /// </summary>
        /// <param name="e"> ev </param>
        protected override void OnPaint( PaintEventArgs e ) 
        {
            base.OnPaint( e );
            lock ( m_lock )
            {
                if ( _animationRunning )
                {
                    // UpdateFrames moves the bitmap to the frame that is due now, so each repaint
                    // shows the current frame; when not animating, the current frame is drawn
                    // unchanged.
                    ImageAnimator.UpdateFrames();
                }
                e.Graphics.DrawImage(_animatedImage, _gifPoint );
            }
         }

        /// <summary>
        /// Event Handler - Frame changed
        /// </summary>
        /// <param name="o"> Sender </param>
        /// <param name="e"> Event Arguments </param>
        private void OnFrameChanged( Object o, EventArgs e )
        {
            if (!_animationRunning)
            {
                return;
            }
            lock ( m_lock )
            {
                if ( this.InvokeRequired )
                {
                    // ImageAnimator raises this on its own thread. BeginInvoke posts the call to
                    // the UI thread without waiting, which matters because a blocking Invoke here
                    // would hold m_lock while OnPaint on that thread waits for it.
                    this.BeginInvoke( new EventHandler( this.OnFrameChanged ), new object[] { o, e });
                }
                else
                {
                    // Invalidate the image bounding box so that it is repainted on the next invocation of OnPaint
                    GraphicsUnit unit = GraphicsUnit.Pixel; 
                    // Only the image bounds, shifted by the (8, 8) draw offset, are invalidated,
                    // so the labels are not repainted on every frame.
                    RectangleF invalidRectangle = _animatedImage.GetBounds( ref unit );
                    invalidRectangle.Offset( _gifPoint.X, _gifPoint.Y );
                    using ( Region invalidRegion = new Region( invalidRectangle ) )
                    {
                        this.Invalidate( invalidRegion );
                    }
                }
            }
        }

        #endregion
    }
}
