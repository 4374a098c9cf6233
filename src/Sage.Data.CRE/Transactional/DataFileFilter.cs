/*
 * Accepts a scanned data file only if a per-file folder exists under its PVData folder and that
 * folder holds a dictionary named after the file's extension. Any other file is rejected, and
 * every registered handler is told the file name and the reason. The constructor caches the
 * existing folder and dictionary paths once, and UseThisFile checks that cache before going to
 * disk.
 */
namespace Sage.Data.CRE.Transactional
{
	using System.IO;
	using System.Collections.Specialized;
	
	/// <summary>
	/// Accepts only data files that have a data folder and a dictionary.
	/// </summary>
	internal class DataFileFilter : IFileScannerFilter
	{
		
		StringCollection _directories;
		StringCollection _dictionaries;
		public delegate void ExcludedFileFoundHandler(string fileName, CorruptionStatus status);
		private event ExcludedFileFoundHandler _excludedFound;
		/// <summary>
		/// Each assignment adds a handler rather than replacing the earlier ones.
		/// </summary>
		public ExcludedFileFoundHandler ExcludedFound
		{
			set
			{
				_excludedFound += value;
			}
		}

		public DataFileFilter(string dbq)
		{
			_directories = new StringCollection();
			_dictionaries = new StringCollection();
  
			// Only the direct subfolders of PVData are collected.
			string[] matches = Directory.GetDirectories(Path.Combine(dbq, "PVData"), "*.*");
			if(null != matches && 0 != matches.Length)
			{
				_directories.AddRange(matches);
			}

			foreach(string s in _directories)
			{
				matches = Directory.GetFiles(s, "*.DCT");
				if(null != matches && 0 != matches.Length)
				{
					_dictionaries.AddRange(matches);
				}
			}
		}

		public bool UseThisFile(string fileName)
		{
			bool retVal = true;
			try
			{
				string dir = Path.GetDirectoryName(fileName);
				// Dots become underscores, so C:\D\ABC.GL is matched to the folder
				// C:\D\PVData\ABC_GL.
				string filenameOnly = Path.GetFileName(fileName).Replace('.', '_');

				string pvData = Path.Combine(dir, "PVData");
				string data = Path.Combine(pvData, filenameOnly);
				if(!_directories.Contains(data) && !Directory.Exists(data))
				{
					throw new CorruptDataFileException(CorruptionStatus.NoPVData);
				}

				string ext = Path.GetExtension(fileName).Substring(1);
				// For C:\D\ABC.GL the dictionary expected is C:\D\PVData\ABC_GL\GL.DCT.
				string dct = Path.Combine(data, string.Format("{0}.DCT", ext));
				if(!_dictionaries.Contains(dct) && !File.Exists(dct))
				{
					throw new CorruptDataFileException(CorruptionStatus.NoDataDictionary);
				}
			}
			catch(CorruptDataFileException err)
			{
				// Both failures end here, so the file is skipped and handlers receive NoPVData or
				// NoDataDictionary.
				retVal = false;
				if(_excludedFound != null)
				    _excludedFound(fileName, err.Status);
			}

			return retVal;
		}
    }
}
