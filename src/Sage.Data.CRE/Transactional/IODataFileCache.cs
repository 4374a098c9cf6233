/*
 * Keeps a list of opened virtual data files for each cursor mode and hands out record or header
 * references from them, reusing an open file as long as it does not already serve the same table.
 * GetTableRef picks or opens a file and records the returned reference in that file's entry;
 * ReleaseTableRef removes the reference and closes the file once it has no references and no
 * locks, unless KeepDataFilesOpen is set. SetLockReference and RemoveLockReference flag the entry
 * holding a reference so that a locked file is not closed. New files are created by reflection
 * from the configured type, built with the folder and opened with the stored name and transaction
 * group.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Sage.Data.CRE.Transactional
{
    /// <summary>
    /// This class supplies the necessary information for a Record
    /// or Header re: to which data file it should use.
    /// </summary>
    internal class IODataFileCache : ICloneable
    {
        // The table info is associated with a pool of files.
        //A pool is the list of open files for a transaction group and
        //for a given open mode.  Different transaction groups
        //may or may not share a pool and it depends on whether
        //the files are based on the same location or virtual folder.
        //Most of the time, folders are unique to a tsConnection.
        private IVirtualDataFolder  _folder;
        private string              _fullName;
        /// <summary>
        /// Must have a constructor accepting the folder, since OpenFile creates it through
        /// Activator with that single argument.
        /// </summary>
        private Type                _fileType;
        private int                 _tranGroup;
        /// <summary>
        /// Maps a CursorMode to a List&lt;FileTableInfo&gt;; FileList creates each entry lazily,
        /// and entries are never removed, only their lists shrink.
        /// </summary>
        private Hashtable           _modePool;
        private bool                _bKeepFilesOpen;

        public IODataFileCache(IVirtualDataFolder folder, string fullName, Type type, int tranGroup)
		{
		    _folder   = folder;
            _fullName = fullName;
            _fileType = type;  // type of IVirtualDataFile
            _tranGroup = tranGroup;

            _modePool = new Hashtable();
		}

		public string FullName 
		{
            get { return _fullName; }
            set { _fullName = value; }
        }

        /// <summary>
        /// Setting false sweeps every pool at once and closes each file with no references and no
        /// locks. Setting true closes nothing and stops later releases from closing files.
        /// </summary>
        public bool KeepDataFilesOpen
        {
            get
            {
                return _bKeepFilesOpen;
            }
            set
            {
                _bKeepFilesOpen = value;
                if(!_bKeepFilesOpen)
                {
                    this.ReleaseUnreferencedFiles();
                }
            }
        }

        /// <summary>
        /// A file qualifies only when none of its references is the same kind of table with the
        /// same number, so one file serves many tables but never the same table twice. Example: if
        /// file A already serves record 3, a second request for record 3 skips A and opens file B,
        /// while a request for record 4 reuses A. If no file qualifies, a new one is opened in the
        /// given mode, added to that mode's list and used for the reference.
        /// </summary>
        public object GetTableRef(CursorMode mode, TableInfo info, bool open_incompatible)
        {
            object tableRef = null;
            List<FileTableInfo> fileList = this.FileList(mode);
            
            foreach(FileTableInfo fileInfo in fileList)
            {
                bool match = true;
                foreach(object ti in fileInfo.TableRefs)
                {
                    switch(info.TableType)
                    {
                        case TableTypes.Record:
                            IVirtualRecord e = ti as IVirtualRecord;
                            if (e != null && info.TableNum == e.RecordNum)
                                match = false;
                            break;

                        case TableTypes.Header:
                            IVirtualHeader h = ti as IVirtualHeader;
                            if (h != null && info.TableNum == h.HeaderNum)
                                match = false;
                            break;
                    }
                    if(!match)
                        break;
                }
                
                if(match)
                {
                    tableRef = this.TableRefFromFile(info.TableType, fileInfo.DataFileRef, info.TableNum);
                    fileInfo.TableRefs.Add(tableRef);
                    break;
                }
            }

            if(tableRef == null)
            {
                IVirtualDataFile dataFile = this.OpenFile(mode, open_incompatible);
                FileTableInfo fileInfo = new FileTableInfo(dataFile);
                fileList.Add(fileInfo);
                tableRef = TableRefFromFile(info.TableType, dataFile, info.TableNum);
                fileInfo.TableRefs.Add(tableRef);
            }
                
            return tableRef;
        }

        /// <summary>
        /// Record and Header look up the numbered table in the file's Data; any other TableTypes
        /// value throws ApplicationException.
        /// </summary>
        public object TableRefFromFile(TableTypes type, IVirtualDataFile file, int num)
        {
            switch(type)
            {
                case TableTypes.Record: return file.Data.GetRecord(num);
                case TableTypes.Header: return file.Data.GetHeader(num);
                default: throw new ApplicationException("Unknown table type.");
            }
        }

        /// <summary>
        /// Flags the first entry whose reference list contains tableRef, compared with Equals; a
        /// reference not found in any pool is ignored. HasLocks is a single flag, not a count.
        /// </summary>
        public void SetLockReference(object tableRef)
        {
            foreach(List<FileTableInfo> fileList in _modePool.Values)
            {
                foreach(FileTableInfo fileInfo in fileList)
                {
                    if(fileInfo.TableRefs.Contains(tableRef))
                    {
                        // Set the atomic flag
                        fileInfo.HasLocks = true;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Clears the flag without closing the file; an idle file then closes only on a later
        /// ReleaseTableRef or when KeepDataFilesOpen is set to false.
        /// </summary>
        public void RemoveLockReference(object tableRef)
        {
            foreach(List<FileTableInfo> fileList in _modePool.Values)
            {
                foreach(FileTableInfo fileInfo in fileList)
                {
                    if(fileInfo.TableRefs.Contains(tableRef))
                    {
                        fileInfo.HasLocks = false;
                        return;
                    }
                }
            }
        }
        
        /// <summary>
        /// Removes the reference and, if that leaves the file idle, closes it and drops its entry.
        /// Removing from the list during the loop is harmless because the method returns at once
        /// instead of continuing the enumeration.
        /// </summary>
        public void ReleaseTableRef(object tableRef)
        {
            foreach(List<FileTableInfo> fileList in _modePool.Values)
            {
                foreach(FileTableInfo fileInfo in fileList)
                {
                    if(fileInfo.TableRefs.Contains(tableRef))
                    {
                        fileInfo.TableRefs.Remove(tableRef);
                        bool closed = this.ReleaseUnreferencedFile(fileInfo);
                        if (closed) {
                            fileList.Remove(fileInfo);
                        }
                        return;
                    }
                }
            }
        }

        // Private methods

        private void ReleaseUnreferencedFiles()
        {
            foreach(List<FileTableInfo> fileList in _modePool.Values)
            {
                // Closing files may invalidate an enumerator, so gather a list
                // of the entries that are closed first, then remove them.
                ArrayList removeList = new ArrayList();
                foreach(FileTableInfo fileInfo in fileList)
                {
                    if(this.ReleaseUnreferencedFile(fileInfo))
                    {
                        removeList.Add(fileInfo);
                    }
                }

                foreach(FileTableInfo info in removeList)
                {
                    fileList.Remove(info);
                }
            }
        }

        // returns true if the file was closed
        private bool ReleaseUnreferencedFile(FileTableInfo info)
        {
            bool closed = false;
            // All three conditions must hold. The file is closed through IVirtualDictionaryFile,
            // so the concrete file type must implement that interface or the cast throws
            // InvalidCastException.
            if(!this.KeepDataFilesOpen && info.TableRefs.Count == 0 && !info.HasLocks)
            {
                ((IVirtualDictionaryFile)info.DataFileRef).Close();
                closed = true;
            }
            return closed;
        }

        /// <summary>
        /// The empty list is stored before it is returned, so items a caller adds to it are found
        /// by later lookups for the same mode.
        /// </summary>
        private List<FileTableInfo> FileList(CursorMode mode)
        {
            List<FileTableInfo> fileList = _modePool[mode] as List<FileTableInfo>;

            if(fileList == null)
            {
                fileList = new List<FileTableInfo>();
                _modePool.Add(mode, fileList);
            }

            return fileList;
        }
        
        /// <summary>
        /// Copies only the construction settings: the clone starts with an empty pool and
        /// KeepDataFilesOpen false, and shares no open files with the original.
        /// </summary>
        public object Clone()
        {
            IODataFileCache cloned = new IODataFileCache(_folder, _fullName, _fileType, _tranGroup);
            return cloned;
        }

		private IVirtualDataFile OpenFile(CursorMode mode, bool open_incompatible)
		{
            IVirtualDataFile file = 
                (IVirtualDataFile)Activator.CreateInstance(_fileType, new object[] { _folder });
            file.Open(_fullName, _tranGroup, mode, open_incompatible);

            return file;
        }

        /// <summary>
        /// One opened file, the table references handed out from it, and a flag telling whether any
        /// of them holds locks; an entry with no references and no locks can be closed.
        /// </summary>
        private class FileTableInfo
        {
            public IVirtualDataFile     DataFileRef;
            public ArrayList            TableRefs;
            public bool                 HasLocks;

            public FileTableInfo(IVirtualDataFile dataRef)
            {
                this.DataFileRef = dataRef;
                this.TableRefs = new ArrayList();
                this.HasLocks = false;
            }
        }
    }
}
