/*
 * Describes one ListSelector column. Name binds to the data property and forms part of the
 * saved-settings names, and HeaderText is displayed.
 */
namespace Sage.Windows.Forms.CRE.Controls
{
  public class ListSelectorColumn
  {
    public ListSelectorColumn(string name, string headerText, string numberFormat, bool rightAlign)
    {
      Name = name;
      HeaderText = headerText;
      NumberFormat = numberFormat;
      RightAlign = rightAlign;
    }

    public string Name { get; set; }
    public string HeaderText { get; set; }
    public string NumberFormat { get; set; }
    public bool RightAlign { get; set; }
  }
}
