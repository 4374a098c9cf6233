/*
 * Opens named data files through a FileOpenerUtility to confirm they can be reached, and turns any
 * nonzero I/O status into a status value, an error message and a title. Callers can queue names
 * with AddDataFileToFileList and check them all at once, or check single files. When reservation
 * is on, each successfully opened handle is kept in a table keyed by the name as passed, until
 * ReleaseFiles closes them all. Otherwise each handle is closed right after the check. The Get*
 * properties describe only the most recent open call, because every open resets them first.
 */
namespace Sage.Business.CRE
{
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.IO;

    using Sage.Data.CRE;
    using Sage.Diagnostics;
    using Sage.LS1.Logging;
    using Sage.Business.CRE.Properties;

    [Description( "This component ensures access to TS data files." )]
    [CLSCompliant( false )]
    public class PervasiveFileOpener
    {
        /// <summary>
        /// When true, successful opens keep their handle in _fileInformation; when false, the
        /// handle is closed as soon as the open succeeds.
        /// </summary>
        private bool                    _bReserveFiles;
        private FileOpenerUtility       _fileOpener;
        private StringCollection        _fileNameCollection;
        /// <summary>
        /// Maps the file name exactly as the caller passed it, extension included, to the short
        /// file number held open. It is filled only in reserve mode and emptied by ReleaseFiles.
        /// </summary>
        private Hashtable               _fileInformation;

        /// <summary>
        /// These fields are reset at the start of every OpenDataFile or OpenOrCreateDataFile call,
        /// so they never carry results over from an earlier file.
        /// </summary>
        private PervasiveFileOpenerStatus   _pvFileOpenerStatus;
        private string                      _pvFullFileNameAndPath  = string.Empty;
        private string                      _pvFileOpenerErrorMsg   = string.Empty;
        private string                      _pvFileOpenerErrorTitle = string.Empty;
        private short                       _lastFileNum;
        /// <summary>
        /// Starts as shared and is changed only by SetExclusiveSharedFileMode.
        /// </summary>
        private bool                        _pvSharedFileMode = true;

        public PervasiveFileOpener( bool bReserveFilesToEnsureLaterAccess )
        {
            _bReserveFiles     = bReserveFilesToEnsureLaterAccess;
            _fileOpener        = new FileOpenerUtility();
            _fileNameCollection = new StringCollection();
            _fileInformation    = new Hashtable();
        }

        /// <summary>
        /// The folder path must be non-empty. User ID and password may be empty strings but not
        /// null.
        /// </summary>
        public PervasiveFileOpener( string strDataFolderPath, string strUserID, string strPassword, bool bReserveFilesToEnsureLaterAccess )
        {
            ArgumentValidator.ValidateNonEmptyString( strDataFolderPath, "strDataFolderPath", "PervasiveFileOpener.PervasiveFileOpener" );
            ArgumentValidator.ValidateNonNullReference( strUserID,       "strUserID",         "PervasiveFileOpener.PervasiveFileOpener" );
            ArgumentValidator.ValidateNonNullReference( strPassword,     "strPassword",       "PervasiveFileOpener.PervasiveFileOpener" );

            _bReserveFiles      = bReserveFilesToEnsureLaterAccess;

            _fileOpener         = new FileOpenerUtility( strDataFolderPath, strUserID, strPassword );
            _fileNameCollection = new StringCollection();
            _fileInformation    = new Hashtable();
        }

        public string GetError
        {
            get { return( _pvFileOpenerErrorMsg ); }
        }

        public string GetErrorTitle
        {
            get { return( _pvFileOpenerErrorTitle ); }
        }

        public PervasiveFileOpenerStatus GetStatus
        {
            get { return( _pvFileOpenerStatus ); }
        }

        public string GetFullFileName
        {
            get { return (_pvFullFileNameAndPath); }
        }

        /// <summary>
        /// Holds the reserved handle in reserve mode. It is 0 after a successful open without
        /// reservation.
        /// </summary>
        public short GetFileNumber
        {
            get { return( _lastFileNum ); }
        }

        public bool GetSharedFileMode
        {
            get { return( _pvSharedFileMode ); }
        }

        public void AddDataFileToFileList( string strFileName )
        {
            ArgumentValidator.ValidateNonEmptyString( strFileName, "strFileName", "PervasiveFileOpener.AddDataFileToFileList" );

            // Duplicates are appended as well, so a repeated name is opened once per entry by the
            // Ensure methods.
            _fileNameCollection.Add( strFileName );
        }

        public void RemoveDataFileFromFileList( string strFileName )
        {
            ArgumentValidator.ValidateNonEmptyString( strFileName, "strFileName", "PervasiveFileOpener.RemoveDataFileFromFileList" );

            // StringCollection.Remove drops only the first matching entry; a name that is not in
            // the list is ignored.
            if( _fileNameCollection.Contains( strFileName ) )
            {
                _fileNameCollection.Remove( strFileName );
            }
        }

        /// <summary>
        /// Stops at the first file that does not open as valid, so later names are not tried and
        /// the error properties describe that file. An empty list returns true.
        /// </summary>
        public bool EnsureFileListAccessibility()
        {
            foreach( string strFileName in _fileNameCollection )
            {
                if( PervasiveFileOpenerStatus.pvfoIO_VALID != OpenDataFile( strFileName, false ) )
                {
                    return( false );
                }
            }

            return( true );
        }

        /// <summary>
        /// Same as EnsureFileListAccessibility, except that a file reported missing while treated
        /// as optional does not stop the loop. Every other error still returns false at once.
        /// </summary>
        public bool EnsureOptionalFileListAccessibility()
        {
            PervasiveFileOpenerStatus status;

            foreach( string strFileName in _fileNameCollection )
            {
                status = OpenDataFile( strFileName, true );

                if (   PervasiveFileOpenerStatus.pvfoIO_VALID           != status
                    && PervasiveFileOpenerStatus.pvfoOPTIONAL_FILE_NOT_FOUND != status )
                {
                    return( false );
                }
            }

            return( true );
        }

        public bool EnsureSingleFileAccessibility( string strFileName )
        {
            if( PervasiveFileOpenerStatus.pvfoIO_VALID != OpenDataFile( strFileName, false ) )
            {
                return( false );
            }

            return( true );
        }

        /// <summary>
        /// Only pvfoIO_VALID counts as success, so a missing optional file still returns false
        /// here, although its status is pvfoOPTIONAL_FILE_NOT_FOUND.
        /// </summary>
        public bool EnsureSingleFileAccessibility( string strFileName, bool bOptional )
        {
            if( PervasiveFileOpenerStatus.pvfoIO_VALID != OpenDataFile( strFileName, bOptional ) )
            {
                return( false );
            }

            return( true );
        }

        /// <summary>
        /// Closes every nonzero reserved file number, then clears the table so a later open of the
        /// same name records a fresh handle.
        /// </summary>
        public void ReleaseFiles()
        {
            IDictionaryEnumerator fileEnumerator = _fileInformation.GetEnumerator();

            while(  fileEnumerator.MoveNext() )
            {
                short fileNum = (short)fileEnumerator.Value;

                if( 0 != fileNum )
                {
                    _fileOpener.CloseDataFile( fileNum );
                }
            }

            _fileInformation.Clear();
        }

        /// <summary>
        /// Resets the last-call state, opens the file, and on success either reserves or closes the
        /// handle. On failure it fills in status and messages through InterpretError.
        /// </summary>
        public PervasiveFileOpenerStatus OpenDataFile( string strFileName, bool bOptional )
        {
            ArgumentValidator.ValidateNonEmptyString( strFileName, "strFileName", "PervasiveFileOpener.OpenDataFile" );

            _pvFileOpenerStatus = PervasiveFileOpenerStatus.pvfoIO_VALID;
            _pvFileOpenerErrorMsg = string.Empty;
            _pvFileOpenerErrorTitle = string.Empty;
            _pvFullFileNameAndPath = string.Empty;
            _lastFileNum = 0;

            // For example, "Customer.dat" gives extension "dat" (the dot is trimmed) and name
            // "Customer". Any directory part of the argument is dropped.
            string strExtension    = Path.GetExtension( strFileName ).TrimStart( '.' );
            string strFileNameOnly = Path.GetFileNameWithoutExtension( strFileName );

            _lastFileNum = _fileOpener.OpenDataFile( strFileNameOnly, strExtension );

            // Must be read before InterpretError runs, because the error message is formatted with
            // this path.
            _pvFullFileNameAndPath = _fileOpener.DataFileNameAndPath();

            // A zero status from the utility is treated as success.
            if( 0 == _fileOpener.XioStatus() )
            {
               if( _bReserveFiles == true )
                {
                    // The name is already reserved, so the new handle is closed and the earlier
                    // number is returned. This keeps at most one held handle per name.
                    if( _fileInformation.ContainsKey( strFileName ) )
                    {
                        _fileOpener.CloseDataFile( _lastFileNum );
                        _lastFileNum = (short)_fileInformation[ strFileName ];
                    }
                    else
                    {
                        _fileInformation.Add( strFileName, _lastFileNum );
                    }
                }
                else
                {
                    // Without reservation, the open only proves access, and GetFileNumber reports
                    // 0.
                    _fileOpener.CloseDataFile( _lastFileNum );
                    _lastFileNum = 0;
                }
            }
            else
            {
                InterpretError( strFileName, _fileOpener.XioStatus(), bOptional );
            }

            return( _pvFileOpenerStatus );
        }

        /// <summary>
        /// Follows the same flow as OpenDataFile, but asks the utility to open or create the file
        /// using fileCode. It shares the same reservation table, so a name reserved by either
        /// method is not reserved twice.
        /// </summary>
        public PervasiveFileOpenerStatus OpenOrCreateDataFile( string strFileName, bool bOptional, short fileCode )
        {
            ArgumentValidator.ValidateNonEmptyString( strFileName, "strFileName", "PervasiveFileOpener.OpenOrCreateDataFile" );

            _pvFileOpenerStatus = PervasiveFileOpenerStatus.pvfoIO_VALID;
            _pvFileOpenerErrorMsg = string.Empty;
            _pvFileOpenerErrorTitle = string.Empty;
            _pvFullFileNameAndPath = string.Empty;
            _lastFileNum = 0;

            string strExtension    = Path.GetExtension( strFileName ).TrimStart( '.' );
            string strFileNameOnly = Path.GetFileNameWithoutExtension( strFileName );

            _lastFileNum = _fileOpener.OpenOrCreateDataFile( strFileNameOnly, strExtension, fileCode );
            _pvFullFileNameAndPath = _fileOpener.DataFileNameAndPath();

            if( 0 == _fileOpener.XioStatus() )
            {
                if( _bReserveFiles == true )
                {
                    if( _fileInformation.ContainsKey( strFileName ) )
                    {
                        _fileOpener.CloseDataFile( _lastFileNum );
                        _lastFileNum = (short)_fileInformation[ strFileName ];
                    }
                    else
                    {
                        _fileInformation.Add( strFileName, _lastFileNum );
                    }
                }
                else
                {
                    _fileOpener.CloseDataFile( _lastFileNum );
                    _lastFileNum = 0;
                }
            }
            else
            {
                InterpretError( strFileName, _fileOpener.XioStatus(), bOptional );
            }

            return( _pvFileOpenerStatus );
        }

        public void SetExclusiveSharedFileMode( bool bDenyAccess )
        {
            _fileOpener.SetShareMode( bDenyAccess );
            // GetSharedFileMode reports the inverse of the deny flag: deny true means not shared.
            _pvSharedFileMode = !bDenyAccess;
        }

        /// <summary>
        /// Starts from a valid, empty state. For any nonzero status it writes a generic
        /// cannot-access message containing the full path, then appends text specific to the code
        /// and sets the matching title and status.
        /// </summary>
        private void InterpretError( string strFileName, short ioStatus, bool bOptional )
        {
            _pvFileOpenerStatus     = PervasiveFileOpenerStatus.pvfoIO_VALID;
            _pvFileOpenerErrorMsg   = string.Empty;
            _pvFileOpenerErrorTitle = string.Empty;

            if( ( int )tsErrorCodes.OK != ioStatus )
            {
                _pvFileOpenerErrorMsg = string.Format( Constants.PervasiveFileOpener_CANNOT_ACCESS_FILE, _pvFullFileNameAndPath );
                _pvFileOpenerErrorTitle = Constants.PervasiveFileOpener_CANNOT_ACCESS_FILE_title;
            }

            switch( ( tsErrorCodes )ioStatus )
            {
                case tsErrorCodes.FileNotFound:
                    _pvFileOpenerErrorMsg   += Constants.PervasiveFileOpener_FILE_NOT_FOUND;
                    _pvFileOpenerErrorTitle = Constants.PervasiveFileOpener_FILE_NOT_FOUND_title;
                    _pvFileOpenerStatus = PervasiveFileOpenerStatus.pvfoFILE_NOT_FOUND;

                    // For example, a not-found file that is optional ends with the generic,
                    // not-found and optional texts all appended, and status
                    // pvfoOPTIONAL_FILE_NOT_FOUND.
                    if( true == bOptional )
                    {
                        _pvFileOpenerErrorMsg   += Constants.PervasiveFileOpener_OPTIONAL_FILE_NOT_FOUND;
                        _pvFileOpenerErrorTitle = Constants.PervasiveFileOpener_FILE_NOT_FOUND_title;
                        _pvFileOpenerStatus     = PervasiveFileOpenerStatus.pvfoOPTIONAL_FILE_NOT_FOUND;
                    }
                    break;

                case tsErrorCodes.InUse:
                    _pvFileOpenerErrorMsg += Constants.PervasiveFileOpener_IN_USE;
                    _pvFileOpenerErrorTitle = Constants.PervasiveFileOpener_IN_USE_title;
                    _pvFileOpenerStatus = PervasiveFileOpenerStatus.pvfoIN_USE;
                    break;

                case tsErrorCodes.CorruptData:
                    _pvFileOpenerErrorMsg += Constants.PervasiveFileOpener_CORRUPT_DATA;
                    _pvFileOpenerErrorTitle = Constants.PervasiveFileOpener_CORRUPT_DATA_title;
                    _pvFileOpenerStatus = PervasiveFileOpenerStatus.pvfoCORRUPT_DATA;
                    break;

                case tsErrorCodes.IncompatibleFile:
                    _pvFileOpenerErrorMsg += Constants.PervasiveFileOpener_INCOMPATIBLE_FILE;
                    _pvFileOpenerErrorTitle = Constants.PervasiveFileOpener_INCOMPATIBLE_FILE_title;
                    _pvFileOpenerStatus = PervasiveFileOpenerStatus.pvfoINCOMPATIBLE_FILE;
                    break;

                case tsErrorCodes.SecurityViolation:
                    _pvFileOpenerErrorMsg += Constants.PervasiveFileOpener_SECURITY_VIOLATION;
                    _pvFileOpenerErrorTitle = Constants.PervasiveFileOpener_SECURITY_VIOLATION_title;
                    _pvFileOpenerStatus = PervasiveFileOpenerStatus.pvfoSECURITY_VIOLATION;
                    break;

                default:
                    // An unrecognised nonzero code keeps the generic cannot-access title and gets
                    // the unhandled-error text. A status equal to OK leaves everything valid and
                    // empty.
                    if( (int)tsErrorCodes.OK != ioStatus )
                    {
                        _pvFileOpenerErrorMsg += Constants.PervasiveFileOpener_UNHANDLED_ERROR;
                        _pvFileOpenerStatus = PervasiveFileOpenerStatus.pvfoERROR_NOT_HANDLED;
                    }
                    break;
            }
        }
    }
}
