// Stand-in for Sage.Windows.Forms.AOF's best-fit (type-ahead) contract and the MINOVIO best-fit agent,
// which takes its adapter from the working set and moves to the first row starting with the typed prefix.
using System;
using System.Windows.Forms;
using Sage.AOF;

namespace Sage.Windows.Forms.AOF
{
    public interface IBestFitAdapter
    {
        int GetRowCount(object o);
        int GetCurrentRowIndex(object o);
        void SetCurrentRowIndex(object o, int index);
        string GetRowValue(object o, int rowIndex);
        string GetSourceTableName(object o);
        string GetCurrentFieldName(object o);
        event EventHandler<BestFitEventArgs> BestFit;
    }

    public class BestFitEventArgs : EventArgs
    {
        public BestFitEventArgs(KeyPressEventArgs e) { KeyPressArgs = e; Prefix = e.KeyChar.ToString(); IgnoreCase = true; FindIndex = -1; }

        public BestFitEventArgs(string prefix, bool ignoreCase) { Prefix = prefix; IgnoreCase = ignoreCase; FindIndex = -1; }

        public KeyPressEventArgs KeyPressArgs { get; private set; }
        public string Prefix { get; private set; }
        public bool IgnoreCase { get; private set; }
        public int FindIndex { get; set; }
        public string FindString { get; set; }
    }
}

namespace Sage.Windows.Forms.AOF.MINOVIO
{
    public class BestFitAgent : Agent
    {
        public string BestFitAdapterName { get; set; }

        protected override void OnActivate()
        {
            ((IBestFitAdapter)workingSet.GetValue(BestFitAdapterName)).BestFit += Adapter_BestFit;
        }

        void Adapter_BestFit(object sender, BestFitEventArgs e)
        {
            IBestFitAdapter adapter = (IBestFitAdapter)workingSet.GetValue(BestFitAdapterName);
            StringComparison comparison = e.IgnoreCase ? StringComparison.CurrentCultureIgnoreCase : StringComparison.CurrentCulture;
            for (int row = 0; row < adapter.GetRowCount(sender); row++)
            {
                string value = adapter.GetRowValue(sender, row);
                if (value != null && value.StartsWith(e.Prefix, comparison))
                {
                    e.FindIndex = row;
                    e.FindString = value;
                    break;
                }
            }
            if (e.KeyPressArgs != null && e.FindIndex >= 0)
            {
                adapter.SetCurrentRowIndex(sender, e.FindIndex);
                e.KeyPressArgs.Handled = true;
            }
        }
    }
}
