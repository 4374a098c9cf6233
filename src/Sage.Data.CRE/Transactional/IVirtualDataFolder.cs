/*
 * Exposes a native handle, refresh and close, standard and custom description lookups, and key
 * activation by abbreviation, file name and key number.
 */
using System;

namespace Sage.Data.CRE.Transactional
{
	public interface IVirtualDataFolder
	{
		IntPtr Handle
		{
			get;
		}

		void Refresh();
		
		void Close();
		
		string StandardDescription(string desc);
		
		string CustomDescription(string desc);

		void ActivateKey(string abbr, string filename, int keyNumber, bool activate);

		bool IsKeyActive(string abbr, string filename, int keyNumber);
	}
}
