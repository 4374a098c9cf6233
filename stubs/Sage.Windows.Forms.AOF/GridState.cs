// Stand-in for Sage.Windows.Forms.AOF's saved grid layout: one ColState per column.
using System.Collections.Generic;

namespace Sage.Windows.Forms.AOF
{
    public class GridState
    {
        public List<ColState> Columns = new List<ColState>();
    }

    public class ColState
    {
        public int Location;
        public bool Hidden;
        public int Width;
        public string DataName;
    }
}
