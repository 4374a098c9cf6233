/*
 * Collects data files found to be corrupt into a DataTable that has an auto-numbered key column
 * and one row per distinct full path. Callers register folder specs with AddFolderSpec and then
 * call ScanForCorruptFiles, which walks each spec's matching folders and records every folder
 * whose gateway file is absent; AddRow can also be called directly. The filled table is read
 * through Table, and StatusString supplies the text stored beside each numeric status.
 * CorruptDataFileException carries a CorruptionStatus that can be changed after construction.
 */
using System;
using System.Data;
using System.IO;
using System.Collections.Generic;

namespace Sage.Data.CRE.Transactional
{
	/// <summary>
	/// Exception thrown when a data file is detected to be corrupt
	/// </summary>
	/// 
	internal sealed class CorruptDataFileException : ApplicationException
	{

		CorruptionStatus _status;

		public CorruptDataFileException(CorruptionStatus status) : base()
		{
			_status = status;
		}

		public CorruptionStatus Status
		{
			get { return _status; }
			set { _status = value; }
		}
	}

	/// <summary>
	/// Builds a DataTable containing information about corrupt data files
	/// </summary>
	internal class CorruptDataFilesTable
	{
		// --------------------------------
		// Column identifiers
		// --------------------------------

		public const string CORRUPT_FILE_ID = "CORRUPT_FILE_ID";
		public const string FULLNAME       = "FULLNAME";	
		public const string DIRECTORY      = "DIRECTORY";	
		public const string FILENAME       = "FILENAME";	
		public const string EXTENSION      = "EXTENSION";	
		public const string STATUS         = "STATUS";
		public const string STATUS_STRING  = "STATUS_STRING";

		// --------------------------------
		// Members
		// --------------------------------
		private DataTable _table;
		private List<FolderSpec> _folderSpecs;
		/// <summary>
		/// Kept per instance because a DataColumn can belong to only one DataTable; the array order
		/// fixes the column order, and index 0 is the key.
		/// </summary>
		private DataColumn[] _columns = new DataColumn[] 
		{
			new DataColumn(CORRUPT_FILE_ID, typeof(int)),
			new DataColumn(FULLNAME,        typeof(string)),
			new DataColumn(DIRECTORY,       typeof(string)),
			new DataColumn(FILENAME,        typeof(string)),
			new DataColumn(EXTENSION,       typeof(string)),
			new DataColumn(STATUS,          typeof(int)),
			new DataColumn(STATUS_STRING,   typeof(string))
		};

		// ----------------------------------
		// Construction and initialization
		// ----------------------------------
		public CorruptDataFilesTable(string name)
		{
			_folderSpecs = new List<FolderSpec>();
			_table = new DataTable(name);

			// initialize the table
			_columns[0].AutoIncrement = true;
			_table.Columns.AddRange(_columns);		
			// With the default seed and step of the auto-increment column, the first row gets ID
			// 0, the next gets 1, and so on.
			_table.PrimaryKey = new DataColumn[] { _columns[0] };
		}

		// ----------------------------------
		// Public Properties
		// ----------------------------------

		public DataTable Table
		{
			get { return _table; }
		}

		// ----------------------------------
		// Public Methods
		// ----------------------------------

		public void AddRow(string fullFilePath, CorruptionStatus status)
		{
			try
			{
				// Single quotes are doubled for the Select expression, so a path like C:\O'Neil\x
				// becomes 'C:\O''Neil\x'; if that path is already present, the call adds nothing.
				string Filter = "FULLNAME = '" + (fullFilePath == null ? null : fullFilePath.Replace("'", "''")) + "'";
				DataRow[] Rows = _table.Select(Filter);

				if (Rows.Length > 0)
				{
					return;
				}
			}
			catch (Exception)
			{
			}

			// If the duplicate check throws, the error is ignored and the row is still added.
			FileInfo info = new FileInfo(fullFilePath);
			DataRow row = _table.NewRow();

			row[FULLNAME]      = info.FullName;
			row[DIRECTORY]     = info.DirectoryName;
			row[FILENAME]      = PervasiveDataFileInfo.FileNameFromGateway(fullFilePath);
			row[EXTENSION]     = PervasiveDataFileInfo.ExtensionFromGateway(fullFilePath);
			row[STATUS]        = (int) status;
			row[STATUS_STRING] = StatusString(status);

			_table.Rows.Add(row);
		}

		/// <summary>
		/// Only three statuses have text, and any other value throws ApplicationException; AddRow
		/// calls this before Rows.Add, so no row is added for such a status.
		/// </summary>
		public static string StatusString(CorruptionStatus status)
		{

			switch (status)
			{

				case CorruptionStatus.NoPVData:
					return "Data folder under PVData is missing";

				case CorruptionStatus.NoDataDictionary:
					return "Data dictionary is missing";

				case CorruptionStatus.NoGateway:
					return "Gateway file is missing";

				default:
					throw new ApplicationException("Unhandled corrupt data file status");
			}
		}

		public void AddFolderSpec(string dir, string fileSpec)
		{
			string path = Path.Combine(dir, PervasiveDataFileInfo.DataSubfolder());
			// Dots become underscores, so a spec such as *.dat is matched as *_dat against folder
			// names under the data subfolder rather than against files.
			string spec = fileSpec.Replace('.', '_');
			FolderSpec fs = new FolderSpec(path, spec);
			_folderSpecs.Add(fs);
		}

		public void ScanForCorruptFiles()
		{
			CheckForMissingGatewayFiles();
		}

		// Looks for data files that are missing their gateway files
		private void CheckForMissingGatewayFiles()
		{
			foreach (FolderSpec fs in _folderSpecs)
			{
				// An error for one spec, such as a missing folder, ends only that spec's scan; the
				// remaining specs are still checked.
				try
				{
					// Each matching data folder is mapped to its gateway path, and the path is
					// recorded as NoGateway when that file does not exist.
					string[] dirs = Directory.GetDirectories(fs.Path, fs.Spec);

					foreach (string df in dirs)
					{
						string gf = PervasiveDataFileInfo.GatewayFromDataFolder(df);

						if (!File.Exists(gf))
						{
							AddRow(gf, CorruptionStatus.NoGateway);
						}
					}
				}
				catch (Exception)
				{
				}
			}
		}

		// --------------------------------
		// Private classes
		// --------------------------------

		private struct FolderSpec
		{
			public string Path;
			public string Spec;
			public FolderSpec(string path, string spec)
			{
				Path = path;
				Spec = spec;
			}
		}
	}
}
