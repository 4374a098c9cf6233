namespace Sage.Windows.Forms.Controls
{
    using System.Windows.Forms;

    /// <summary>
    /// Handler that receives a height value from a collapsible container.
    /// </summary>
    public delegate void CollapsibleContainerControlEventHandler(int nHeight);
}
