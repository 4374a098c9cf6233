/*
 * Calls Reset on an ICacheCoherencyControl when the file system signals changes. The updater
 * watches one existing file for Changed events. The manager watches a directory for created or
 * deleted files, ignoring names containing "~pvsw~.loc". Either constructor stops early if the
 * cache is null or the target does not exist, leaving its watcher unconfigured and silent. Dispose
 * unhooks the handlers, disposes the watcher and nulls it, so a second Dispose does nothing. Reset
 * is called from the watcher's event threads.
 */
using System;
using Sage.Data.CRE;
using System.IO;

namespace Sage.Data.CRE.Transactional
{
	internal class CacheCoherencyManagementUpdater : IDisposable
	{
		ICacheCoherencyControl _cache;
		FileSystemWatcher _watcher = new FileSystemWatcher();

		public CacheCoherencyManagementUpdater(string watchFile, ICacheCoherencyControl cache)
		{
			_cache = cache;
			if (_cache == null) return;
			if (!File.Exists(watchFile)) return; // nothing to do
			// The filter is set to the file name so that only events for that one file reach
			// OnFileChanged.
			_watcher.Path = Path.GetDirectoryName(watchFile);
			_watcher.Filter = Path.GetFileName(watchFile);
			_watcher.EnableRaisingEvents = true;
			_watcher.Changed += this.OnFileChanged;
		}

		void Detach()
		{
			_watcher.Changed -= this.OnFileChanged;
		}

		public void Dispose()
		{
			if (_watcher != null)
			{
				Detach();
				try
				{
					_watcher.Dispose();
				}
				catch (Exception)
				{

				}
				_watcher = null;
			}
			GC.SuppressFinalize(this);
		}

		void OnFileChanged(object sender, FileSystemEventArgs e)
		{
			if (_cache != null) _cache.Reset(); // cache is trashed, so get a new one, 
		}
	}

	internal class CacheCoherencyManager : IDisposable
	{
		ICacheCoherencyControl _cache;
		FileSystemWatcher _pathWatcher = new FileSystemWatcher();
		string _path = "";

		public CacheCoherencyManager(string path, ICacheCoherencyControl cache)
		{
			_cache = cache;
			_path = path;
			if (_cache == null) return;
			if (!Directory.Exists(_path)) return; // nothing to do

			Initialize();
		}

		void Initialize()
		{
			// "*.*" together with handlers only for Created and Deleted means any file appearing
			// in or leaving the directory triggers a check. Renames and content changes do not.
			_pathWatcher.Filter = "*.*";
			_pathWatcher.Path = _path;
			_pathWatcher.EnableRaisingEvents = true;
			_pathWatcher.Created += this.OnFileCreated;
			_pathWatcher.Deleted += this.OnFileDeleted;
		}

		void Detach()
		{
			_pathWatcher.Created -= this.OnFileCreated;
			_pathWatcher.Deleted -= this.OnFileDeleted;
		}

		/// <summary>
		/// The marker is matched case-insensitively anywhere in the name. Every other name resets
		/// the cache.
		/// </summary>
		void CheckForReset(string name)
		{
			if (name.IndexOf("~pvsw~.loc", StringComparison.CurrentCultureIgnoreCase) != -1)
				return;
			if (_cache != null) _cache.Reset(); // cache is trashed, so get a new one, 
		}

		void OnFileCreated(object sender, FileSystemEventArgs e)
		{
			CheckForReset(e.Name);
		}

		void OnFileDeleted(object sender, FileSystemEventArgs e)
		{
			CheckForReset(e.Name);
		}

		public void Dispose()
		{
			if (_pathWatcher != null)
			{
				Detach();
				try
				{
					_pathWatcher.Dispose();
				}
				catch (Exception)
				{

				}
				_pathWatcher = null;
			}
			GC.SuppressFinalize(this);
		}

	}
}
