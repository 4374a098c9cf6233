/*
 * Captures and restores a DataGridView's column layout. RetrieveGridState copies each column's
 * display position, visibility, width and name into a GridState. LoadGridState applies a saved
 * state by matching columns on name and skips names the grid no longer has.
 */
using System.Windows.Forms;
using Sage.Windows.Forms.AOF;

namespace Sage.Windows.Forms.CRE.Controls {
	public class DataGridViewGridStateComponent {

		private DataGridView _dgv;

		public DataGridViewGridStateComponent( DataGridView dgv ) {

			_dgv = dgv;
		}

		public GridState RetrieveGridState() {

			GridState gs = new GridState();

			ColState cs;

			foreach( DataGridViewColumn dgvc in _dgv.Columns ) {

				cs = new ColState();

				cs.Location = dgvc.DisplayIndex;

				cs.Hidden = ! dgvc.Visible;

				cs.Width = dgvc.Width;

				cs.DataName = dgvc.Name;

				gs.Columns.Add( cs );
			}

			return gs;

		}

		public void LoadGridState( GridState gs ) {

			DataGridViewColumn dgvc;

			foreach( ColState cs in gs.Columns ) {

				dgvc = _dgv.Columns[ cs.DataName ];

				// A saved column whose name is missing from the grid is ignored, so an old layout
				// can be loaded after columns are removed.
				if ( dgvc != null ) {

					dgvc.DisplayIndex = cs.Location < _dgv.Columns.Count ? cs.Location : _dgv.Columns.Count - 1;

					dgvc.Visible = ! cs.Hidden;

					dgvc.Width = cs.Width;
				}
			}
		}

	}
}
