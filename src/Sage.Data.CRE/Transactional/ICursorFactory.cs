/*
 * Lists available tables and opens cursors on them by name and type.
 */
namespace Sage.Data.CRE.Transactional
{
    internal interface ICursorFactory
    {
        TableSchemaInfo[] GetTables();
        IDataCursor CursorFactory(string tableName, string tableType, CursorMode mode, bool open_incompatible);
        void Close();
    }
}
