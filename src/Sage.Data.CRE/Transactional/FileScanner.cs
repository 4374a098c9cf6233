/*
 * Lists the files that match a set of directory and wildcard specifications, optionally passing
 * each one through a filter, and returns them with each spec's tag. Directory listings can be
 * shared between scanners through a static cache that is reference-counted by UseScannerCache and
 * ClearScannerCache. Separately, an instance created with caching enabled remembers its first
 * result list. A spec whose directory raises IOException or SecurityException contributes no
 * files.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security;

namespace Sage.Data.CRE.Transactional {
	#region FileScanner class

	internal sealed class FileScanner {
		/// <summary>
		/// Keys are "PATH|SPEC" in upper case, and values are the string[] returned by
		/// Directory.GetFiles.
		/// </summary>
		private static Hashtable _fileInfoCache = new Hashtable();
		private static int _useStaticCache = 0;
		private List<FileSpec> _fileSpecs;
		private IFileScannerFilter _filter;
		private List<FileScanInfo> _instanceCache;
		private readonly bool _useInstanceCache;

		#region Constructor

		public FileScanner() {
			_fileSpecs = new List<FileSpec>();
		}

		public FileScanner(bool bCacheScanResults) : this() {
			_useInstanceCache = bCacheScanResults;
		}

		#endregion
		#region Public Methods

		public static void UseScannerCache() {
			_useStaticCache++;
		}

		/// <summary>
		/// Each call should pair with an earlier UseScannerCache. The shared listings are cleared
		/// only when the count returns to exactly zero.
		/// </summary>
		public static void ClearScannerCache() {
			_useStaticCache--;
			if(_useStaticCache == 0)
				_fileInfoCache.Clear();
		}

		public void AddSpecification(string path, string spec) {
			AddSpecification(path, spec, null);
		}

		/// <summary>
		/// A null or empty path is dropped silently; the spec is not checked.
		/// </summary>
		public void AddSpecification(string path, string spec, Object[] tag) {
			if(!String.IsNullOrEmpty(path))
				_fileSpecs.Add(new FileSpec(path, spec, tag));
		}

		#endregion
		#region Properties

		public IFileScannerFilter Filter {
			get {
				return _filter;
			}
			set {
				_filter = value;
			}
		}

		#endregion
		#region Internal Methods

		/// <summary>
		/// Once cached, the same results come back even if the directory has changed, though each
		/// call returns a new array.
		/// </summary>
		internal FileScanInfo[] Scan() {
			// Reuse the results of an earlier scan when this instance caches them
			if(_useInstanceCache && _instanceCache != null)
				return _instanceCache.ToArray();

			List<FileScanInfo> results = new List<FileScanInfo>();
			foreach(FileSpec fileSpec in _fileSpecs) {
				// Each spec has its own try block, so a missing directory
				// (DirectoryNotFoundException is an IOException) skips only that spec.
				try {
					// Look up the directory listing, sharing it between scanners while the static cache is in use
					string cacheKey = String.Format("{0}|{1}", fileSpec.Path, fileSpec.Spec).ToUpper();
					string[] fileNames;
					if(_useStaticCache > 0 && _fileInfoCache.Contains(cacheKey)) {
						fileNames = (string[])_fileInfoCache[cacheKey];
					}
					else {
						fileNames = Directory.GetFiles(fileSpec.Path, fileSpec.Spec);
						if(_useStaticCache > 0)
							_fileInfoCache.Add(cacheKey, fileNames);
					}

					foreach(string fileName in fileNames) {
						// A three character extension in the spec also matches longer extensions, so skip those
						string specExtension = Path.GetExtension(fileSpec.Spec);
						// For a spec of "*.DAT", the extension ".DAT" has length 4, so "X.DATA"
						// (extension length 5) is skipped.
						if(specExtension != null && specExtension.Length == 4 && Path.GetExtension(fileName).Length != 4)
							continue;

						bool useFile = true;
						if(_filter != null) {
							try {
								useFile = _filter.UseThisFile(fileName);
							}
							catch(Exception) {
								useFile = false;
							}
						}
						if(useFile)
							results.Add(new FileScanInfo(fileName, fileSpec.Tag));
					}
				}
				catch(IOException) {
				}
				catch(SecurityException) {
				}
			}

			// The list is cached even when some specs failed, so later scans repeat the partial
			// result.
			if(_useInstanceCache)
				_instanceCache = results;
			return results.ToArray();
		}

		#endregion
		#region FileSpec struct

		/// <summary>
		/// Tag is passed unchanged into every FileScanInfo produced by this spec.
		/// </summary>
		private struct FileSpec {
			public string Path;
			public string Spec;
			public Object[] Tag;

			public FileSpec(string path, string spec, Object[] tag) {
				Path = path;
				Spec = spec;
				Tag = tag;
			}

			public override string ToString() {
				return String.Format("'{0}' [Spec='{1}']", Path, Spec);
			}
		}

		#endregion
	}

	#endregion
}
