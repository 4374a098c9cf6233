using System;
using System.Collections;

namespace Sage.Data.CRE.Transactional
{
	/// <summary>
	/// Base class for connection WindowsCore cursor factory
	/// </summary>
	internal class ConnectionCursorFactory : ICursorFactory
	{
		private class TableTypeInfo
		{
			public string TableTypePrefix;
			public IDataConnection Connection;

			public TableTypeInfo(string prefix, IDataConnection con)
			{
				this.TableTypePrefix = prefix;
				this.Connection = con;
			}
		}

		private Hashtable _cons;
		private const string TableTypeSuffix = "_CONNECTION";

		public ConnectionCursorFactory()
		{
			this._cons = new Hashtable(StringComparer.InvariantCultureIgnoreCase);
		}

        /// <summary>
        /// Installs an IDataConnection into the ConnectionCursorFactory ans assigns it a table name prefix
        /// </summary>
        /// <param name="prefix">prefix or identifier associated with identified connection</param>
        /// <param name="con">The IDataConnection to install</param>
		public void Add(string prefix, IDataConnection con)
		{
			this._cons.Add(prefix + TableTypeSuffix, new TableTypeInfo(prefix, con));
		}

		private string TableNamePrefix(string prefix)
		{
			return prefix.ToUpper() + "_";
		}

		#region ICursorFactory Members
        /// <summary>
        /// Retrieves an array of the Tables in the various database connections installed in the ConnectionCursorFactory.
        /// </summary>
        /// <returns>A complete list of TableSchemaInfo objects, one for each table installed in the ConnectionCursorFactory's databases</returns>
        public TableSchemaInfo[] GetTables()
		{
			ArrayList all = new ArrayList();

			foreach(TableTypeInfo info in this._cons.Values)
			{
				IDataCursor c = info.Connection.Schema.Tables();
				bool fetch = c.FetchFirst();
				while(fetch)
				{
					string table_name = (string) c.RecordBuffer["TABLE_NAME"];
					if(!table_name.StartsWith("ZZ") )
					{
						string final = this.TableNamePrefix(info.TableTypePrefix) + table_name;
						string type = info.TableTypePrefix + ConnectionCursorFactory.TableTypeSuffix;
						all.Add(new TableSchemaInfo(final, type));
					}
					fetch = c.FetchNext();
				}
			}

			return (TableSchemaInfo[]) all.ToArray(typeof(TableSchemaInfo));
		}

        /// <summary>
        /// Creates a cursor object for the connected data.
        /// </summary>
        /// <param name="tableName">The table to be attached to</param>
        /// <param name="tableType">Connection type that identifies the right connection to attach through, WindowsCore/Advantage/SQL un/cust.</param>
        /// <param name="mode">The cursor's CursorMode</param>
        /// <param name="open_incompatible">Flag to indicate opening an incompatible record</param>
		public IDataCursor CursorFactory(string tableName, string tableType, CursorMode mode, bool open_incompatible)
		{
			TableTypeInfo ti = (TableTypeInfo) this._cons[tableType];
			if(ti == null)
				return null;

			string prefix = this.TableNamePrefix(ti.TableTypePrefix);
			string name = tableName.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) ? tableName.Substring(prefix.Length) : tableName;
			return ti.Connection.CreateCursor(name, mode, open_incompatible);
		}

        /// <summary>
        /// Releases any locks or resources used by the cursors and databases used within.
        /// </summary>
        public void Close()
		{
			foreach(TableTypeInfo c in this._cons.Values)
				c.Connection.Close();

			this._cons = null;
		}
		#endregion

    }
}
