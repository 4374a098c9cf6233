/*
 * Holds one scanned file path with its tag array, and splits the path into name and directory only
 * for ToString.
 */
using System.IO;

namespace Sage.Data.CRE.Transactional
{
	internal struct FileScanInfo
	{
		public string File;
		public object[] Tag;

		//other info
		private string m_filename;
		private string m_directory;

		public FileScanInfo(string file, object[] tag)
		{
			File = file;
			Tag = tag;
			m_filename="";
			m_directory="";
			// If Path rejects the text, both parts stay empty and ToString still formats.
			try
			{
				m_filename = Path.GetFileName(File);
				m_directory = Path.GetDirectoryName(File);
			}
			catch
			{
			}
		}

		public override string ToString()
		{
			return string.Format( "File: '{0}', Path: '{1}'", m_filename, m_directory );
		}
	}

}
