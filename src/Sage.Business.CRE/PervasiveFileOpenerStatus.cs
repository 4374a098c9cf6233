/*
 * Status codes of a file open. Zero is success, also named Success; the other values name failure
 * causes.
 */
namespace Sage.Business.CRE
{
    public enum PervasiveFileOpenerStatus
    {
        pvfoIO_VALID = 0,   /*success*/
        pvfoFILE_NOT_FOUND = 1,
        pvfoOPTIONAL_FILE_NOT_FOUND = 2,
        pvfoIN_USE = 3,
        pvfoCORRUPT_DATA = 4,
        pvfoINCOMPATIBLE_FILE = 5,
        pvfoSECURITY_VIOLATION = 6,
        pvfoERROR_NOT_HANDLED = 7,
        Success = pvfoIO_VALID
    }
}
