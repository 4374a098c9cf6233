/*
 * Exposes a file cursor, its record buffer, a dictionary, plus Close.
 */
namespace Sage.Data.CRE.Transactional
{
    internal interface IFileManager
    {
        void Close();
        IDataCursor Files { get; }
        IDataRecordBuffer FileBuffer { get; }
        IVirtualDictionary Dictionary { get; }
    }
}
