/*
 * Saves and restores a form's location and client size as four string properties in the store
 * named after the form, optionally scoped by an instance ID. Loading applies values only when all
 * four are present. Saving happens only while the form is in the normal window state, so closing
 * while maximized or minimized keeps the previous record. The one-argument overloads use no
 * instance ID and always include the size.
 */
namespace Sage.Windows.Forms.Controls 
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Static class that persist Form properties
	/// </summary>
	public class FormStatePersist 
	{
		private FormStatePersist() {}

		/// <summary>
		/// Loads the persisted form position/size and apply them to the specified form.
		/// </summary>
		/// <param name="form">The form to set its position and size.</param>
		public static void LoadWindowPosition(Form form) 
		{
			LoadWindowPosition(form, null, true);
		}
		
		/// <summary>
		/// Loads the persisted form position/size and apply them to the specified form.
		/// </summary>
		/// <param name="form">The form to set its position and size.</param>
		/// <param name="instanceId">The instance id of the form.</param>
		/// <param name="bLoadSize"><b>True</b> if load and set the form size, otherwise only set location.</param>
		public static void LoadWindowPosition(Form form, string instanceId, bool bLoadSize) 
		{
			if (form == null) 
			{
				throw new ArgumentNullException("form");
			}
			StateSerializer serializer = new StateSerializer(form.Name, instanceId);
			try
			{
				FormPos     pos = new FormPos();
			
				if (pos.Deserialize(serializer)) 
				{
					// A manual start position makes Windows Forms honour the Location set below
					// instead of its default placement; the window state is reset so the stored normal
					// bounds apply.
					form.StartPosition = FormStartPosition.Manual;
					form.WindowState = FormWindowState.Normal;
				
					if (bLoadSize) 
					{
						// The stored size is the client area, which excludes the title bar and
						// borders.
						form.ClientSize = pos.ClientSize;
					}
					form.Location = pos.Location;
				}
			}
			finally
			{
				serializer.Close();
			}
		}

		/// <summary>
		/// Saves the specified form position and size to a persisted storage.
		/// </summary>
		/// <param name="form">The form to save its position and size.</param>
		public static void SaveWindowPosition(Form form) 
		{
			SaveWindowPosition(form, null, true);
		}

		/// <summary>
		/// Saves the specified form position and size to a persisted storage.
		/// </summary>
		/// <param name="form">The form to save its position and size.</param>
		/// <param name="instanceId">The instance id of the form.</param>
		/// <param name="bSaveSize"><b>True</b> if save the form size, otherwise only location.</param>
		public static void SaveWindowPosition(Form form, string instanceId, bool bSaveSize) 
		{
			if (form == null) 
			{
				throw new ArgumentNullException("form");
			}
			if (form.WindowState == FormWindowState.Normal) 
			{
				FormPos     pos = new FormPos();
				
				// When the size is not saved, ClientSize stays an empty Size and is written as
				// zeros, which still count as present on the next load.
				if (bSaveSize) 
				{
					pos.ClientSize = form.ClientSize;
				}
				
				pos.Location = form.Location;
				
				StateSerializer serializer = new StateSerializer(form.Name, instanceId);
				pos.Serialize(serializer);
				serializer.Close();
			}
		}

		#region File private datatypes

		/// <summary>
		/// This class contains the window state information 
		/// </summary>
		private class FormPos 
		{		    
			internal Point Location;
			internal Size ClientSize;

			internal FormPos() {}
			
			internal void Serialize(StateSerializer serializer) 
			{
				// Values are written with the current culture and parsed with it in Deserialize,
				// so both sides rely on the same culture's number format.
				serializer.WriteProperty("Location.X", System.Convert.ToString(Location.X, System.Globalization.CultureInfo.CurrentCulture));
				serializer.WriteProperty("Location.Y", System.Convert.ToString(Location.Y, System.Globalization.CultureInfo.CurrentCulture));
				serializer.WriteProperty("ClientSize.Height", System.Convert.ToString(ClientSize.Height, System.Globalization.CultureInfo.CurrentCulture));
				serializer.WriteProperty("ClientSize.Width", System.Convert.ToString(ClientSize.Width, System.Globalization.CultureInfo.CurrentCulture));
				serializer.Save();
			}

			internal bool Deserialize(StateSerializer serializer) 
			{
				string x = serializer.ReadProperty("Location.X");
				string y = serializer.ReadProperty("Location.Y");
				string height = serializer.ReadProperty("ClientSize.Height");
				string width = serializer.ReadProperty("ClientSize.Width");
				
				bool     ok = false;
				
				// All four values must be non-empty; if any is empty nothing is assigned, and
				// false tells the caller to leave the form's default placement.
				if (x.Length > 0 && y.Length > 0 && height.Length > 0 && width.Length > 0)
				{
					ok = true;
					Location.X = System.Convert.ToInt32(x, System.Globalization.CultureInfo.CurrentCulture);
					Location.Y = System.Convert.ToInt32(y, System.Globalization.CultureInfo.CurrentCulture);
					ClientSize.Height = System.Convert.ToInt32(height, System.Globalization.CultureInfo.CurrentCulture);
					ClientSize.Width = System.Convert.ToInt32(width, System.Globalization.CultureInfo.CurrentCulture);
				}
				return ok;
			}
		}
		#endregion		
	}
}
