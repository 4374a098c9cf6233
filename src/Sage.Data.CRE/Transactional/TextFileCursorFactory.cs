/*
 * Registers text files by table name and opens cursors on them. Name lookup ignores case.
 * GetTables lists each registered name under the fixed TEXT_FILE type. CursorFactory returns null
 * unless the type matches and the name is registered, and reloads the file before wrapping it in a
 * new cursor. Close drops the file table and the connection.
 */
using System.Collections;

namespace Sage.Data.CRE.Transactional
{
	internal class TextFileCursorFactory : ICursorFactory
	{
		private const string TableType = "TEXT_FILE";
		private IDataConnection     _con;
		private Hashtable           _files;

        public TextFileCursorFactory(IDataConnection con)
		{
		    _con = con;
		    _files = new Hashtable(CaseInsensitiveHashCodeProvider.Default, CaseInsensitiveComparer.Default);
		}
		
		public void Add(ITextFile textFile)
		{
		    // Hashtable.Add throws ArgumentException when a name differing only in case is already
		    // registered.
		    _files.Add(textFile.TableName, textFile);
		}

		public TableSchemaInfo[] GetTables()
		{
		    TableSchemaInfo[] schemaInfo = new TableSchemaInfo[_files.Count];
		    
            int i = 0;
            foreach (string key in _files.Keys)
            {
                schemaInfo[i].TableName =  key;
                schemaInfo[i].TableType = TableType;
                i++;
            }

		    return schemaInfo;
		}
		
		public IDataCursor CursorFactory(string tableName, string tableType, CursorMode mode, bool open_incompatible)
		{
		    if(tableType != TableType)
		        return null;
		        
		    ITextFile textFile = _files[tableName] as ITextFile;
		    
		    if(textFile == null)
		        return null;
		    
		    // Give the file an opportunity to reload if necessary.
		    textFile.Load();
		    
		    return new TextFileCursor(_con, textFile);
		}
		
		public void Close()
		{
		    _files = null;
		    _con = null;
		}
    }
}
