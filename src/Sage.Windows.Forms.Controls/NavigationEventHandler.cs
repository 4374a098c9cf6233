namespace Sage.Windows.Forms.Controls
{
    /// <summary>
    /// Event that is raised when user attempts to navigate to another address.
    /// </summary>
    /// <param name="sender">sender object.</param>
    /// <param name="e">arguments for the event.</param>
    public delegate void NavigationEventHandler( object sender, NavigationEventArgs e );
}
