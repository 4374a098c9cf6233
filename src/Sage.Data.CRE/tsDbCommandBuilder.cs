using System;
using System.Data;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Collections;
using System.Collections.Generic;

namespace Sage.Data.CRE
{
	/// <summary>
	/// Automatically generates required commands to support storable DataSets based on SelectStatements
	/// used to construct DataAdapters.
	/// </summary>
	[ToolboxItem(false)]
	public class tsDbCommandBuilder : System.ComponentModel.Component
	{
		const string NAME = "Name";
		const string DATATYPE = "DataType";
		const string DOT_REPLACEMENT = "_DOT_REPLADCFEMENT_";

		tsDbDataAdapter _dataAdapter;
		tsDbCommand _selectCommand = new tsDbCommand();
		tsDbCommand _insertCommand = new tsDbCommand();
		tsDbCommand _deleteCommand = new tsDbCommand();
		tsDbCommand _updateCommand = new tsDbCommand();
		IContainer _parentContainer;
		IDbConnection _connection;

		public tsDbCommandBuilder(IContainer container)
		{
			//Register component with container.  Container is assumed to be the designer
			//maintained form/report container.
			_parentContainer = container;
			container.Add(this);

			InitializeComponent();
		}

		#region Public interface

		/// <summary>
		/// DataAdapter with which the CommandBuilder is associated.
		/// </summary>
		public tsDbDataAdapter DataAdapter
		{
			get { return _dataAdapter;}
			set 
			{ 
				_dataAdapter = value;
				GenerateCommands();
			}
		}

		/// <summary>
		/// Returns the command object used to DELETE records from the database for DataSet updates.
		/// </summary>
		public tsDbCommand GetDeleteCommand()
		{
			return _deleteCommand;
		}

		/// <summary>
		/// Returns the command object used to INSERT records into the database for DataSet updates.
		/// </summary>
		public tsDbCommand GetInsertCommand()
		{
			return _insertCommand;
		}

		/// <summary>
		/// Returns the command object used to UPDATE records in the database for DataSet updates.
		/// </summary>
		public tsDbCommand GetUpdateCommand()
		{
			return _updateCommand;
		}

		/// <summary>
		/// Get the the current DataSet field descriptions (as xml) from the database tables.
		/// </summary>
		public void RefreshSchema()
		{
			GenerateCommands();
		}
		#endregion

		#region Constructor

		public tsDbCommandBuilder()
		{
			InitializeComponent();
		}
		#endregion

		/// <summary>
		/// Process a stored procedure object and build the internal commands to support 
		/// subsequent DataSet updates.
		/// </summary>
		public void ProcessStoredProcedure(StoredProcedure proc, IDbConnection connection)
		{
			_connection = connection;
			ProcessSelectCommand(proc);
		}
		#region Helper methods

		protected void GenerateCommands()
		{
			if(_dataAdapter == null || _dataAdapter.SelectCommand == null)
				throw new DataException(ProviderResources.DataAdapterNotSet);

			if(_dataAdapter.SelectCommand.CommandType == CommandType.Text)
			{
				_connection = _dataAdapter.SelectCommand.Connection;
				xSQLController controller = new xSQLController();
				ArrayList procs = controller.Parse(GenerateStoredProcedureText(_dataAdapter.SelectCommand));
				if(procs.Count != 1)
				{
					throw new Exception(ProviderResources.UnexpectedParseFailure);
				}
				ProcessSelectCommand((StoredProcedure)procs[0]);
				_dataAdapter.InsertCommand = _insertCommand;
				_dataAdapter.UpdateCommand = _updateCommand;
				_dataAdapter.DeleteCommand = _deleteCommand;
			}
			else if(_dataAdapter.SelectCommand != null && _dataAdapter.SelectCommand.CommandType == CommandType.StoredProcedure)
			{
				_connection = _dataAdapter.SelectCommand.Connection;
				AddParameters(_dataAdapter.SelectCommand, null);
			}

			if(_dataAdapter.UpdateCommand != null && _dataAdapter.UpdateCommand.CommandType == CommandType.StoredProcedure)
			{
				_connection = _dataAdapter.UpdateCommand.Connection;
				AddParameters(_dataAdapter.UpdateCommand, GetSelectProcedure());
				_updateCommand =  _dataAdapter.UpdateCommand;
			}

			if(_dataAdapter.DeleteCommand != null && _dataAdapter.DeleteCommand.CommandType == CommandType.StoredProcedure)
			{
				_connection = _dataAdapter.DeleteCommand.Connection;
				AddParameters(_dataAdapter.DeleteCommand, GetSelectProcedure());
				_deleteCommand = _dataAdapter.DeleteCommand;
			}

			if(_dataAdapter.InsertCommand != null && _dataAdapter.InsertCommand.CommandType == CommandType.StoredProcedure)
			{
				_connection = _dataAdapter.InsertCommand.Connection;
				AddParameters(_dataAdapter.InsertCommand, GetSelectProcedure());
				_insertCommand =  _dataAdapter.InsertCommand;
			}
		}

		protected string GenerateStoredProcedureText(tsDbCommand command)
		{
			List<string> pList = new List<string>();
			foreach(tsDbDataParameter param in command.Parameters)
			{
				pList.Add(string.Format("{0} {1}", param.ParameterName, param.CoreType.ToString()));
			}
			
			return string.Format("Create Procedure sp332({0}) as {1}", string.Join(", ", pList.ToArray()), command.CommandText);
		}
		/// <summary>
		/// Method to provide column definitions to use with constructed INSERT, UPDATE, and DELETE commands.
		/// </summary>
		protected void ProcessSelectCommand(StoredProcedure sp)
		{
			if(_connection == null) 
				throw new DataException(ProviderResources.InvalidDataConnection);

			DataTable fieldDefinitions = new DataTable();
			fieldDefinitions.Columns.Add(NAME);
			fieldDefinitions.Columns.Add(DATATYPE);

			// For each table referenced in the sp (could be more than one if the query is joined),
			// retrieve the field definitions
			int tableCount = sp.TableNames.Count;
			for(int i = 0; i < tableCount; i++)
			{
				string table = (string)sp.TableNames[i];
				tsDbCommand command = (tsDbCommand)_connection.CreateCommand();
				command.CommandText = "sp_getFieldDefinitions";
				command.CommandType = CommandType.StoredProcedure;
				command.Parameters.Add(new tsDbDataParameter("@TableName", table));
				int recordsAffected = 0;
				DataSet definitions = (DataSet)command.Execute(out recordsAffected);
				if(definitions == null)
					throw new DataException(ProviderResources.UnableToRetrieveFieldDefinitions);

				foreach(DataRow row in definitions.Tables[0].Rows)
				{
					fieldDefinitions.Rows.Add(new Object[]{(tableCount > 1 ? string.Format("{0}.{1}", table, row[NAME]) : row[NAME]), row[DATATYPE]});
				}
			}
			CreateCommands(sp, fieldDefinitions);
		}

		/// <summary>
		/// Create internal INSERT, UPDATE, and DELETE commands.  Uses the SELECT statement's field 
		/// aliases to build <see cref="tsDbDataParameter"/> objects for the construction of the 
		/// command text.
		/// </summary>
		protected void CreateCommands(StoredProcedure sp, DataTable fieldDefinitions)
		{
			StringCollection fields = RetrieveSelectFields(sp);

			_insertCommand = (tsDbCommand)_connection.CreateCommand();
			_insertCommand.CommandType = CommandType.Text;
			_updateCommand = (tsDbCommand)_connection.CreateCommand();
			_updateCommand.CommandType = CommandType.Text;
			_deleteCommand = (tsDbCommand)_connection.CreateCommand();
			_deleteCommand.CommandType = CommandType.Text;

			string TargetTable = string.Join(",", (string[])sp.TableNames.ToArray(typeof(string)));
			string InsertSQL = string.Format("INSERT INTO {0} \n(", TargetTable);
			string UpdateSQL = string.Format("UPDATE {0} \nSET ", TargetTable);
			string DeleteSQL = string.Format("DELETE FROM {0}", TargetTable);
			string Values    = " \nVALUES(";
			string Where     = " \nWHERE ";

			List<string> FieldList = new List<string>();
			List<string> UpdateSet = new List<string>();
			List<string> WhereList = new List<string>();
			List<string> ValueList = new List<string>();

			foreach(string fName in fields)
			{
				bool AddToUpdateStatement = true;
				if(fName == DataProviderConstants.LINKS || fName == DataProviderConstants.NOTES)
				{
					AddToUpdateStatement = false;
				}

				// Some fields in the the SELECT statement may have name aliases, 
				// potentially for repeating field names in the query, and they should 
				// be reinstated for parameter construction (hence the "fName" and "field" variables).  
				// Everything else is specified by their field name.
				string fName2 = fName.Trim();
				Type fType = GetFieldType(fName2, fieldDefinitions);

				string fieldName = "@" + fName2.Replace(".", DOT_REPLACEMENT);
				string fOriginalName = "@Original_" + fName2.Replace(".", DOT_REPLACEMENT);

				string fieldSourceCol = fName2.Replace(".", DOT_REPLACEMENT);
				Hashtable hash = new Hashtable(System.Collections.CaseInsensitiveHashCodeProvider.Default, System.Collections.CaseInsensitiveComparer.Default);
				sp.GetReverseFieldAliasHash(hash);
				if (hash.ContainsKey(fName2))
				{
					fieldSourceCol = hash[fName2].ToString(); 
				}

				_insertCommand.Parameters.Add(new tsDbDataParameter(this._parentContainer, fieldName, fType, 0, fieldSourceCol, ParameterDirection.Input, DataRowVersion.Current));
				_updateCommand.Parameters.Add(new tsDbDataParameter(this._parentContainer, fieldName, fType, 0, fieldSourceCol, ParameterDirection.Input, DataRowVersion.Current));

				if (AddToUpdateStatement)
				{
					_updateCommand.Parameters.Add(new tsDbDataParameter(this._parentContainer, fOriginalName, fType, 0, fieldSourceCol, ParameterDirection.Input, DataRowVersion.Original));
					_deleteCommand.Parameters.Add(new tsDbDataParameter(this._parentContainer, fOriginalName, fType, 0, fieldSourceCol, ParameterDirection.Input, DataRowVersion.Original));
				}

				FieldList.Add(fName2);
				UpdateSet.Add(string.Format("{0}={1}", fName2, fieldName));
				ValueList.Add(fieldName);

				if (AddToUpdateStatement)
				{
					WhereList.Add(string.Format("{0}={1}", fName2, fOriginalName));
				}
			}

			InsertSQL += string.Join(", ", FieldList.ToArray());
			UpdateSQL += string.Join(", ", UpdateSet.ToArray());
			Values    += string.Join(", ", ValueList.ToArray());
			Where     += string.Join(" and ", WhereList.ToArray());

			_insertCommand.CommandText = string.Format("{0}) {1})", InsertSQL, Values);		
			_updateCommand.CommandText = string.Format("{0} {1}", UpdateSQL, Where);	
			_deleteCommand.CommandText = string.Format("{0} {1}", DeleteSQL, Where);		
		}

		#region IDbParameters roundup
		/// <summary>
		/// Generates back from Data Dictionary driver parameter collections based on an existing SELECT query
		/// assumed to derive from Data Dictionary Views.
		/// </summary>
		private void AddParameters(tsDbCommand command, StoredProcedure sp)
		{
			if (_connection == null)
				throw new DataException("No valid database connection exists.");

			tsDbCommand pCommand = command.Connection.CreateCommand();
            pCommand.CommandText = "sp_getStoredProcedureParameters";
			pCommand.CommandType = CommandType.StoredProcedure;
			pCommand.Parameters.Add(new tsDbDataParameter("@StoredProcedureName", command.CommandText));
			int recordsAffected = 0;

			DataSet parameters = (DataSet)pCommand.Execute(out recordsAffected);

			//Parameter names are formatted @tablename_dot_fieldname.  In 99% of cases
			//the fields will map to the source columns of the DataSet.  
			string fieldName;
			string paramType;
			string fieldNameOnly;

			DataRowVersion rowVer = DataRowVersion.Current;

			foreach(DataRow parameter in parameters.Tables[0].Rows)
			{
				fieldName = (string)parameter["ParameterName"];
				paramType = (string)parameter[DATATYPE];

				fieldNameOnly = fieldName.Replace("@", "").Replace(DOT_REPLACEMENT, ".");

				rowVer = DataRowVersion.Current;

				if (StoredProcedure.IsOriginalParam(fieldNameOnly))
				{
					fieldNameOnly = StoredProcedure.GetSourceColumnFromOriginalParam(fieldNameOnly);
					rowVer = DataRowVersion.Original;
				}

				string sourceColumn = fieldNameOnly;
				if (sp != null)
				{
					// get the alias instead if we have the stored procedure to use
					Hashtable hash = new Hashtable(System.Collections.CaseInsensitiveHashCodeProvider.Default, System.Collections.CaseInsensitiveComparer.Default);
					sp.GetReverseFieldAliasHash(hash);
					if (hash.ContainsKey(fieldNameOnly))
					{
						sourceColumn = hash[fieldNameOnly].ToString(); 
					}
				}

				command.Parameters.Add(new tsDbDataParameter(fieldName, System.Type.GetType(paramType), 0, sourceColumn, ParameterDirection.Input, rowVer));
			}
		}

		/// <summary>
		/// Parses the provided DataTable to retrieve the proper .NET type for the provided field name.
		/// </summary>
		protected Type GetFieldType(string field, DataTable fieldDefinitions)
		{
			Type returnedType = typeof(string);

			foreach(DataRow row in fieldDefinitions.Rows)
			{
				if( (string)row[NAME] == field)
				{
					returnedType = Type.GetType((string)row[DATATYPE]);
					break;
				}
			}
			return returnedType;
		}
		
		protected StringCollection RetrieveSelectFields(StoredProcedure sp)
		{
			//Method to build a collection of field names that will be returned by the selectCommand query.
			if(sp.SelectFields.Count == 1 && sp.SelectFields[0] == "*")
			{
				//Retrieve a list of fields for the table referenced in the sp
				tsDbCommand command = (tsDbCommand)_connection.CreateCommand();
				command.CommandText = "sp_getFieldDefinitions";
				command.CommandType = CommandType.StoredProcedure;
				command.Parameters.Add(new tsDbDataParameter("@TableName", sp.TableNames[0]));
				int recordsAffected = 0;
				DataSet definitions = (DataSet)command.Execute(out recordsAffected);
				StringCollection fields = new StringCollection();

				foreach(DataRow row in definitions.Tables[0].Rows)
				{
					fields.Add((string)row[NAME]);
				}

				return fields;
			}

			return sp.SelectFields;
		}
		#endregion
		#endregion Helper methods

		#region Helper methods
		private StoredProcedure GetSelectProcedure()
		{
			// stored procedures for update, insert and delete may need
			// the original select stored proc in order to get the original sql
			// and we need this to be able to update views properly using telesales source
			StoredProcedure selectProc = null;

			if (_dataAdapter.SelectCommand != null && _dataAdapter.SelectCommand.CommandType == CommandType.StoredProcedure)
			{
				tsDbCommand command = (tsDbCommand)_dataAdapter.SelectCommand.Connection.CreateCommand();
				command.CommandText = "sp_getOriginalQuery";
				command.CommandType = CommandType.StoredProcedure;
				command.Parameters.Add(new tsDbDataParameter("@StoredProcedure", _dataAdapter.SelectCommand.CommandText));
				string originalQuery = (string)command.ExecuteScalar();
				xSQLController controller = new xSQLController();
				ArrayList spList = controller.Parse(originalQuery);
				if (spList.Count > 0)
				{
					selectProc = (StoredProcedure)spList[0];
				}
			}

			return selectProc;
		}

		#endregion #Helper methods

		protected void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}

		private System.ComponentModel.Container components;
	}
}
