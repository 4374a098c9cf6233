/*
 * Serves cursors over settings tables. Settings objects are registered by table name, with case
 * ignored. GetTables lists them all under the type MINOVIO_SETTINGS. CursorFactory loads the
 * requested settings and wraps them in a MINOVIOSettingsCursor.
 */
using System.Collections;

namespace Sage.Data.CRE.Transactional {
	#region MINOVIOSettingsCursorFactory: ICursorFactory

	internal class MINOVIOSettingsCursorFactory : ICursorFactory {
		private const string TableType = "MINOVIO_SETTINGS";
		private IDataConnection _con;
		private Hashtable _MINOVIOSettingsItems;

		#region Constructor

		public MINOVIOSettingsCursorFactory(IDataConnection con) {
			_con = con;
			_MINOVIOSettingsItems = new Hashtable(System.Collections.CaseInsensitiveHashCodeProvider.Default, System.Collections.CaseInsensitiveComparer.Default);
		}

		#endregion

		#region Public Methods

		public void Add(ISTOSettings MINOVIOSettings) {
			// Hashtable.Add throws ArgumentException if a table name is already registered,
			// ignoring case.
			_MINOVIOSettingsItems.Add(MINOVIOSettings.TableName, MINOVIOSettings);
		}

		#endregion

		#region ICursorFactory Members

		public TableSchemaInfo[] GetTables() {
			TableSchemaInfo[] tableInfo = new TableSchemaInfo[_MINOVIOSettingsItems.Count];
			int i = 0;
			foreach (string tableName in _MINOVIOSettingsItems.Keys) {
				tableInfo[i].TableName = tableName;
				tableInfo[i].TableType = TableType;
				i++;
			}
			return tableInfo;
		}

		public IDataCursor CursorFactory(string tableName, string tableType, CursorMode mode, bool open_incompatible) {
			// The type check is case-sensitive, unlike the table-name lookup.
			if (tableType != TableType)
			    return null;
		    
			ISTOSettings MINOVIOSettings = _MINOVIOSettingsItems[tableName] as ISTOSettings;
			if (MINOVIOSettings == null)
				return null;
			
			// Settings are loaded again each time a cursor is created.
			MINOVIOSettings.Load();

			return new MINOVIOSettingsCursor(_con, MINOVIOSettings);
		}

		/// <summary>
		/// After Close, both fields are null, so Add, GetTables and CursorFactory must not be
		/// called.
		/// </summary>
		public void Close() {
			// Clear tables
			_MINOVIOSettingsItems = null;
			// Null out connection
			_con = null;
		}

		#endregion
	}

	#endregion
}
