/*
 * Shows the wait cursor for the span of a using block: the constructor switches Cursor.Current to
 * the wait cursor and Dispose switches it back. The earlier cursor is not recorded, so disposal
 * always restores Cursors.Default, whatever was showing before.
 */
namespace Sage.Windows.Forms.Controls
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// LifetimeManagedWaitCursor: RAII Cursor management.
    /// Uses Dispose to revert back to default mouse cursor when this goes out of scope
    /// </summary>
    public class LifetimeManagedWaitCursor : IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LifetimeManagedWaitCursor"/> class.
        /// </summary>
        public LifetimeManagedWaitCursor()
        {
            Cursor.Current = Cursors.WaitCursor;  
        }

        #region IDisposable

        /// <summary>
        /// Clean up resource
        /// </summary>
        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }

        /// <summary>
        /// OnDispose
        /// </summary>
        /// <param name="disposing">If set to <c>true</c> disposing.</param>
        protected void Dispose( bool disposing )
        {
            if( disposing )
            {
                // Only reached through the public Dispose; no finalizer is declared, so the
                // disposing=false path does nothing.
                Cursor.Current = Cursors.Default;  
            }
        }

        #endregion
    }
}
