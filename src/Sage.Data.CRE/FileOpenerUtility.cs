/*
 * Opens or creates data files by full path and hands out file numbers. The number-to-path map and
 * the set of access-denied opens are static, so every instance shares them under a lock on the
 * map. Each open attaches to the file, closes it again, and records the number. A path counts as
 * in use while any earlier open of it is recorded with denied access, or while this open asks for
 * denial. Status and the last path belong to the instance and describe its latest call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Sage.Data.CRE.Transactional;

namespace Sage.Data.CRE
{
	/// <summary>
	/// Opens, creates and closes the data files of a data folder through the record engine and keeps the status
	/// of the last call. A file opened with the share mode denied is in use for every other open until it is closed.
	/// </summary>
	public class FileOpenerUtility
	{
		/// <summary>
		/// Shared by all instances: file number to full path of every file not yet closed.
		/// </summary>
		private static Dictionary<short, string> _openFiles = new Dictionary<short, string>();
		/// <summary>
		/// Keys are "path#number" for opens made with access denied. Comparison ignores case.
		/// </summary>
		private static Dictionary<string, int> _exclusive = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
		/// <summary>
		/// Numbers start at 1; 0 is returned on failure.
		/// </summary>
		private static short _lastFileNum;

		private string _dataFolder;
		private string _fileNameAndPath = string.Empty;
		private tsErrorCodes _status = tsErrorCodes.tsIO_VALID;
		private bool _denyAccess;

		/// <summary>
		/// Requires the session's accounting info to be set and to be a CREPervasiveConnectionInfo;
		/// otherwise construction throws.
		/// </summary>
		public FileOpenerUtility()
			: this(((CREPervasiveConnectionInfo)CurrentConnectionInfo.GetAccountingInfo()).Database, "", "")
		{
		}

		/// <summary>
		/// userId and password are not kept.
		/// </summary>
		public FileOpenerUtility(string dataFolderPath, string userId, string password)
		{
			_dataFolder = dataFolderPath;
		}

		public short OpenDataFile(string nameOnly, string ext)
		{
			return Open(nameOnly, ext, false, 0);
		}

		public short OpenOrCreateDataFile(string nameOnly, string ext, short fileCode)
		{
			return Open(nameOnly, ext, true, fileCode);
		}

		public string DataFileNameAndPath()
		{
			return _fileNameAndPath;
		}

		public short XioStatus()
		{
			return (short)_status;
		}

		/// <summary>
		/// Unknown numbers are ignored; closing frees the path for opens that deny access.
		/// </summary>
		public void CloseDataFile(short fileNum)
		{
			lock (_openFiles)
			{
				string path;
				if (_openFiles.TryGetValue(fileNum, out path))
				{
					_openFiles.Remove(fileNum);
					_exclusive.Remove(path + "#" + fileNum);
				}
			}
		}

		public void SetShareMode(bool denyAccess)
		{
			_denyAccess = denyAccess;
		}

		private short Open(string nameOnly, string ext, bool create, short fileCode)
		{
			// Set before any check, so DataFileNameAndPath names the attempted file even after a
			// failure.
			_fileNameAndPath = Path.Combine(_dataFolder, nameOnly + "." + ext);
			_status = tsErrorCodes.tsIO_VALID;
			lock (_openFiles)
			{
				foreach (KeyValuePair<short, string> open in _openFiles)
				{
					// Same path, ignoring case. If the earlier open denied access, or this one
					// asks to, the result is in use.
					if (string.Equals(open.Value, _fileNameAndPath, StringComparison.OrdinalIgnoreCase)
						&& (_denyAccess || _exclusive.ContainsKey(open.Value + "#" + open.Key)))
					{
						_status = tsErrorCodes.tsIN_USE;
						return 0;
					}
				}
				XioDataFile file = new XioDataFile(null);
				try
				{
					// Creates only a missing file; its dictionary comes from the extension, so
					// "dat" uses "DAT.DCT".
					if (create && !File.Exists(_fileNameAndPath))
						file.Create(_fileNameAndPath, ext.ToUpperInvariant() + ".DCT", 0, fileCode, 0, CursorMode.ReadWrite);
					else
						file.Open(_fileNameAndPath, 0, CursorMode.ReadWrite, false);
					// The engine file is closed at once; the returned number is only bookkeeping
					// here.
					file.Close();
				}
				catch (TSMarshalDataException e)
				{
					// "Not found" for a file that exists on disk is reported as corrupt data.
					_status = e.GetErrorCode() == tsErrorCodes.tsFILE_NOT_FOUND && File.Exists(_fileNameAndPath) ? tsErrorCodes.tsCORRUPT_DATA : e.GetErrorCode();
					return 0;
				}
				catch (System.Xml.XmlException)
				{
					_status = tsErrorCodes.tsCORRUPT_DATA;
					return 0;
				}
				// Incremented while the lock is held, so concurrent opens get distinct numbers.
				short fileNum = ++_lastFileNum;
				_openFiles[fileNum] = _fileNameAndPath;
				if (_denyAccess)
					_exclusive[_fileNameAndPath + "#" + fileNum] = 1;
				return fileNum;
			}
		}
	}
}
