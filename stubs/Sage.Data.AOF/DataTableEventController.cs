// Stand-in for the framework's DataTableEventController: a presenter's hub that hands a table's row-changing
// events to agents; its row handler raises RowChangingOrChanged for each row change the host passes on.
using System.Data;

namespace Sage.Data.AOF
{
    public class DataTableEventController
    {
        RowHandler _rowHandler = new RowHandler();

        public RowHandler RowChangingHandler() { return _rowHandler; }

        public class RowHandler
        {
            public event DataRowChangeEventHandler RowChangingOrChanged;
        }
    }
}
