namespace Sage.Data.CRE.Transactional
{
	/// <summary>
	/// Each table format object in the data dictionary fields
	/// file (FLDR) specifies a corresponding formatter object.
	/// </summary>
	///
	internal sealed class DataFormatter : IDataFormat
	{
		//
		// Class members
		//

		private IVirtualDataFolder _folder;
		private Sage.Data.CRE.Transactional.DataFormat _internalFormatter = new DataFormat();

		//
		// Construction and initialization
		//

		public DataFormatter(IVirtualDataFolder DataFolder)
		{
			_folder = DataFolder;
		}

		//
		// IDataFormat implementation
		//

		public string FormatField(int fieldcode, int sectionnumber, string data)
		{
			return _internalFormatter.FormatField(_folder, fieldcode, sectionnumber, data);
		}

		public string UnformatField(int fieldcode, int sectionnumber, string data)
		{
			Sage.Data.CRE.Transactional.DataFormat fmt = new Sage.Data.CRE.Transactional.DataFormat();
			return _internalFormatter.UnformatField(_folder, fieldcode, sectionnumber, data);
		}

		public string GetSection(int fieldcode, int sectionnumber, int section, string data)
		{
			return _internalFormatter.GetSection(_folder, fieldcode, sectionnumber, section, data);
		}

		public short GetNumSections(int fieldcode)
		{
			return _internalFormatter.GetNumSections(_folder, fieldcode);
		}
	}
}
