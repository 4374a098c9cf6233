/*
 * Makes the Enter key in the list grid click the hosting form's accept button instead of moving to
 * the next row, so Enter confirms the highlighted row.
 */
using System.Windows.Forms;

namespace Sage.Windows.Forms.CRE.Controls
{
  internal class ListSelectorDataGridView : DataGridView
  {
    protected override bool ProcessDialogKey(Keys keyData)
    {
      if (keyData == Keys.Return)
      {
        FindForm().AcceptButton.PerformClick();
        return true;
      }
      else
        return base.ProcessDialogKey(keyData);
    }

    /// <summary>
    /// Enter reaches the grid through both key paths, so both intercept it.
    /// </summary>
    protected override bool ProcessDataGridViewKey(KeyEventArgs e)
    {
      if (e.KeyData == Keys.Return)
      {
        FindForm().AcceptButton.PerformClick();
        return true;
      }
      else
        return base.ProcessDataGridViewKey(e);
    }
  }
}
