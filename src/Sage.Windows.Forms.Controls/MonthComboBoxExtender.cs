/*
 * Gives every ComboBox a PopulateMonth property in the designer; setting it to true binds the box
 * to a table of twelve months, with Id values 1 to 12 and the current culture's month names as
 * display text. The flag for each box is kept in a hashtable keyed by the combo box.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Globalization;

namespace Sage.Windows.Forms.Controls
{
	/// <summary>
	/// Extender that fills combo boxes with the localized month names.
	/// </summary>
	[ProvideProperty("PopulateMonth", typeof(ComboBox))]
	public class MonthComboBoxExtender : System.ComponentModel.Component, System.ComponentModel.IExtenderProvider
	{
		private Hashtable _htMonthControls;
		
		public MonthComboBoxExtender()
		{
			_htMonthControls = new Hashtable();	
		}

		#region Public Provider properties

		public bool GetPopulateMonth(ComboBox cmbx)
		{
			// Boxes that were never set report false.
			return (_htMonthControls != null && _htMonthControls.Contains(cmbx) && (bool)_htMonthControls[cmbx]);
		}

		public void SetPopulateMonth(ComboBox cmbx, bool value)
		{
			if(cmbx == null)
				throw new System.ArgumentNullException("cmbx");

			if(_htMonthControls != null) 
				_htMonthControls[cmbx] = value;

			// Setting false only records the flag; a list that is already bound stays in place.
			if(value && cmbx != null)
			{
				// Each call builds a new table, so bound boxes never share a data source.
				cmbx.DataSource = MonthTable;
				cmbx.ValueMember = "Id";
				cmbx.DisplayMember = "Description";
			}
		}

		#endregion
		#region IExtenderProvider members

		public bool CanExtend(object extendee)
		{
			return (extendee is ComboBox);
		}

		#endregion

		#region Private members

		/// <summary>
		/// Builds and returns a table of months with their localized representation.
		/// </summary>
		private DataTable MonthTable
		{
			get
			{
				DataTable tbl = new DataTable();
				tbl.Locale = System.Globalization.CultureInfo.CurrentCulture;
				DataColumn obj;
			
				obj = new DataColumn(Constants.ID, Type.GetType("System.UInt16"));
				tbl.Columns.Add(obj);

				obj = new DataColumn(Constants.DESCRIPTION, Type.GetType("System.String"));
				tbl.Columns.Add(obj);

				ushort i = 1;
                // A null provider yields the current culture's format info, whose MonthNames has
                // thirteen entries, so the loop adds Ids 1 to 13 before the final row is dropped.
                System.Globalization.DateTimeFormatInfo dtfi = System.Globalization.DateTimeFormatInfo.GetInstance(null);
                string[] months = dtfi.MonthNames;

                foreach (string s in months) 
                    tbl.Rows.Add(i++, s);

				//remove last blank element
				tbl.Rows.RemoveAt(tbl.Rows.Count - 1);
				return tbl;
			}
		}
		#endregion

		#region Constants
		
		internal static class Constants {
			public const string ID = "Id";
			public const string DESCRIPTION = "Description";
		}
		#endregion

	}
}
