namespace Sage.Data.CRE
{
	/// <summary>
	/// Cache coherency control.  Disable, re-enable, reset control features.
	/// </summary>
	public interface ICacheCoherencyControl
	{
		/// <summary>
		/// Enable or disable coherency control.
		/// </summary>
		bool Enabled { get; set; }

		/// <summary>
		/// Reset or reenable control. Resetting will automatically reenable
		/// as well.
		/// </summary>
		void Reset();
	}

	/// <summary>
	/// interface definition for cache management functions
	/// </summary>
	public interface IDataBridgeCacheManagement
	{
		/// <summary>
		/// Flushes the cache
		/// </summary>
		void FlushCache();

		/// <summary>
		/// Allows or locks the cache flush
		/// </summary>
		/// <param name="delay">bool - true - lock cache flush, false - allow cache flush</param>
		void DelayCacheFlush( bool delay );

		/// <summary>
		/// Event to disconnect our service HOST
		/// </summary>
		event ConnectionRefreshedEventHandler ConnectionRefreshed;

		/// <summary>
		/// Occurs when any of the tables that compose a System instance
		/// is changed
		/// </summary>
		event TableChangedHandler TableChanged;

		/// <summary>
		/// Begins file change watching.
		/// </summary>
		void StartCursorCaching();

		/// <summary>
		/// Stops monitoring file changes.
		/// </summary>
		void StopCursorCaching();
	}


	/// <summary>
	/// Interface for formatting field text and its sections
	/// </summary>
	public interface IDataBridgeFormatting
	{		 
		/// <summary>
		/// Formats the text of a field section
		/// </summary>
		/// <param name="code">int - code of the field</param>
		/// <param name="sectionnumber">int - the section number</param>
		/// <param name="text">string - the text to format</param>
		/// <param name="format">bool - true to format the text</param>
		/// <returns>string - the formatted text</returns>
		string FormatField( int code, int sectionnumber, string text, bool format );

        /// <summary>
		/// Gets the number of sections contained in a given field
		/// </summary>
		/// <param name="fieldCode">int - the code of the field</param>
		/// <returns>int - number of sections</returns>
		int GetSectionCount( int fieldCode );

		/// <summary>
		/// Gets the requested section of fieldText
		/// </summary>
		/// <param name="fieldCode">int - code of the field</param>
		/// <param name="sectionNumber">int - the section that should be retrieved</param>
		/// <param name="section">int - which section to be retrieved</param>
		/// <param name="text">string - the text to retrieve sections from</param>
		/// <returns>string - the text of section</returns>
		string GetSection( int fieldCode, int sectionNumber, int section,  string text );
	}

	/// <summary>
	/// To activate Alternate Keys 
	/// This is an experimental api to make the configuration software CE KEy Configuartor work.
	/// Key activation and Deactivation will happen in the Mas200 server 
	/// </summary>
	public interface IDataBridgeKeys
	{
		/// <summary>
		/// To activate Alternate Keys
		/// </summary>
		/// <param name="fileType">Abbr</param>
		/// <param name="filename">File Name</param>
		/// <param name="keyNumber">Key Number</param>
		void ActivateKey(string fileType, string filename, int keyNumber);

		/// <summary>
		/// To deactivate Alternate Keys
		/// </summary>
		/// <param name="fileType">ABbr</param>
		/// <param name="filename">File Name</param>
		/// <param name="keyNumber">Key Number</param>
		void DeactivateKey(string fileType, string filename, int keyNumber);

		/// <summary>
		/// To check alternate key is active
		/// </summary>
		/// <param name="fileType">Abbr</param>
		/// <param name="filename">File Name</param>
		/// <param name="keyNumber">Key Number</param>
		/// <returns>a boolean value that says if the given key is active or not</returns>
		bool IsKeyActive(string fileType, string filename, int keyNumber);
	}

	/// <summary>
	/// interface definition for native legacy error codes
	/// </summary>
	public enum tsErrorCodes
	{
		tsIO_VALID = 0,

		tsIO_ERROR = 1,

		tsDEVICE_NOT_FOUND = 2,

		tsFILE_NOT_FOUND = 3,

		tsFILE_EXISTS = 4,

		tsNO_ROOM = 5,

		tsWRITE_PROTECT = 6,

		tsIN_USE = 7,

		tsDEMO_VERSION = 8,

		tsAT_START = 9,

		tsAT_END = 10,

		tsINVALID_KEY = 11,

		tsWRONG_PASSWORD = 12,

		tsIO_VOID = 13,

		tsCORRUPT_DATA = 14,

		tsINCOMPATIBLE_FILE = 15,

		tsSECURITY_VIOLATION = 16,

		tsTOO_MANY_OPEN_FILES = 17,

		tsINCONSISTENT_KEY = 18,

		tsTRANSACTION_RUNNING = 19,

		tsTRANSACTION_NOT_RUNNING = 20,

		tsRLS_AUTH_FAILURE = 21,

		tsFILE_POOL_POOL_FULL = 22,

		tsFILE_POOL_ITEM_NOT_FOUND = 23,

		tsFILE_POOL_NOT_INITIALIZED = 24,

		tsIO_MISSING_HEADER = 25,

		tsIO_HEADER_NOT_LOCKED = 26,

		tsIO_RECORD_NOT_LOCKED = 27,

		tsIO_INCOMPATIBLE_RECORD_TYPES = 28,

		tsIO_RECORD_NOT_SAVED = 29,

		tsIO_INVALID_RECORD_TYPE = 30,

		tsIO_INVALID_FIELD_BYTES = 31,

		tsIO_CORRUPT_DICTIONARY = 32,

		tsIO_INVALID_REQUEST = 33,

		tsIO_INVALID_FILE_NUMBER = 34,

		tsIO_FILE_NOT_OPEN = 35,

		tsIO_INVALID_KEY_NUMBER = 36,

		tsIO_INVALID_DATA_FIELD = 37,

		tsIO_HEADER_NOT_AVAILABLE = 38,

		tsIO_INVALID_HEADER_NUMBER = 39,

		tsIO_INVALID_SAVE_NUM = 40,

		tsIO_TOO_MANY_FILES = 41,

		tsIO_BAD_ALTERNATE_KEY = 42,

		tsIO_CANNOT_DELETE_ALTERNATE = 43,

		tsIO_MUST_BE_RADIO_LIST_OR_COMBO = 44,

		tsIO_INVALID_ITEM_INDEX = 45,

		tsIO_ITEM_ALPHA_READ_ERROR = 46,

		tsIO_MUST_BE_USER_DEFINED_RECORD = 47,

		tsIO_CANNOT_ADD_KEY_FIELD = 48,

		tsIO_FILE_OPENED_READ_ONLY = 49,

		tsIO_DATA_FILE_REQUIRED = 50,

		tsIO_CANNOT_CHANGE_ALTERNATE = 51,

		tsIO_MISSING_FIELD_NAME = 52,

		tsIO_DUPLICATE_FIELD_NAME = 53,

		tsIO_MISSING_FIELD_DESC = 54,

		tsIO_INVALID_FIELD_TYPE = 55,

		tsIO_INVALID_FIELD_CLASS_TYPE = 56,

		tsIO_INVALID_FIELD_CLASS_NUM = 57,

		tsIO_CANNOT_SPECIFY_FIELD_INIT_VALUE = 58,

		tsIO_MISSING_FIELD_DEFAULT_WIDTH = 59,

		tsIO_INVALID_FIELD_LENGTH = 60,

		tsIO_CANNOT_SPECIFY_FIELD_LENGTH = 61,

		tsIO_CANNOT_CHANGE_FIELD_ATTRIBUTE = 62,

		tsIO_NOTES_NOT_LOCKED = 63,

		tsIO_OUT_OF_MEMORY = 64,

		tsIO_INVALID_FILE_LINK_BUFFER = 65,

		tsIO_ABORT = 66,

		OK = tsIO_VALID, FileNotFound = tsFILE_NOT_FOUND, InUse = tsIN_USE, CorruptData = tsCORRUPT_DATA,
		IncompatibleFile = tsINCOMPATIBLE_FILE, SecurityViolation = tsSECURITY_VIOLATION,
		NO_ACCESS_TO_FILE = tsSECURITY_VIOLATION, NO_MEMORY = tsIO_OUT_OF_MEMORY
	}
	/// <summary>
	/// Any exception encountered when accessing legacy data should implement this interface.
	/// The events can use this wrapper to retrieve the error code.
	/// </summary>
	public interface IDetailedLegacyDataException
	{
		/// <summary>
		/// Status or error code from the operation.
		/// </summary>
		/// <returns>Status code.</returns>
		short GetStatusCode();

		/// <summary>
		/// Error code from the operation.
		/// </summary>
		/// <returns>Error code.</returns>
		tsErrorCodes GetErrorCode();

		/// <summary>
		/// Context info.
		/// </summary>
		/// <returns>Context in which the code was executing when the error occurred.</returns>
		string GetContext();

		/// <summary>
		/// Operation.
		/// </summary>
		/// <returns>string describing what operation the code was performing when the error occurred.</returns>
		string GetOperation();

		/// <summary>
		/// File name. 
		/// Which file was being acted on when this error occurred (if it exists.)
		/// </summary>
		/// <returns>Name of the file being acted on.</returns>
		string GetFileName();

		/// <summary>
		/// File description. 
		/// File's description.
		/// </summary>
		/// <returns>File description.</returns>
		string GetFileDescription();
	}
}
