using System;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using Sage.AOF;
using Sage.Data.AOF;

namespace Sage.Data.CRE
{
	/// <summary>
	/// This is DataAdapter class for the Tds Data Provider.
	/// </summary>
	/// <include file='Namespace.doc.xml' path='doc/members[@name="tsDbDataAdapter"]/fill/*' />
	[Designer("Sage.Design.DataDesigner")]
	public class tsDbDataAdapter : DbDataAdapter, IDbDataAdapter, IDataAdapterExtensions, Sage.Data.AOF.ISupportUpdateNotification
	{
		private tsDbCommand _selectCommand=null;
		private tsDbCommand _insertCommand=null;
		private tsDbCommand _deleteCommand=null;
		private tsDbCommand _updateCommand=null;
		private WorkingSet _extraParameters=null;
		
		/// <include file='Namespace.doc.xml' path='doc/members[@name="tsDbDataAdapter"]/ctor/*' />
		public tsDbDataAdapter() : base() 
		{			
		}

		/// <summary>
		/// Occurs during Update before a command is executed against the data source.
		/// </summary>
		public event RowUpdatingHandler RowUpdating;  
		
		/// <summary>
		/// Occurs during Update after a command is executed against the data source.
		/// </summary>
		public event RowUpdatedHandler RowUpdated;  

		/// <include file='Namespace.doc.xml' path='doc/members[@name="tsDbDataAdapter"]/SetWorkingSet/*' />
		public void SetWorkingSet(WorkingSet ws)
		{
			_extraParameters = ws;
		}

		#region Overridden virtuals
		/// <summary>
		/// Initializes a new instance of the <see cref="RowUpdatedEventArgs"/> class.
		/// </summary>
		/// <value>A <see cref="RowUpdatedEventArgs"/> object.</value>
		protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow row, System.Data.IDbCommand command, StatementType type, DataTableMapping tableMapping)
		{
			return new tsRowUpdatedEventArgs(row, command, type, tableMapping);
		}
		
		/// <summary>
		///  Initializes a new instance of the <see cref="RowUpdatingEventArgs"/> class.
		/// </summary>
		/// <value>A <see cref="RowUpdatingEventArgs"/> object</value>
		protected override RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow row, System.Data.IDbCommand command, StatementType type, DataTableMapping tableMapping)
		{
			return new tsRowUpdatingEventArgs(row, command, type, tableMapping);
		}
		
		/// <summary>
		///  Initiates the <see cref="RowUpdated"/> event.
		/// </summary>
		/// <value>A <see cref="RowUpdatedEventArgs"/> object</value>
		protected override void OnRowUpdated(RowUpdatedEventArgs value)
		{
			if ((value.Status == UpdateStatus.ErrorsOccurred) 
				&& (value.RecordsAffected == 0)
				&& value.Errors is DBConcurrencyException)
			{
				value.Status = UpdateStatus.Continue;
			}
			if (RowUpdated != null)
			{
				RowUpdated(this, value);
			}
		}
		
		/// <summary>
		///  Initiates the <see cref="RowUpdating"/> event.
		/// </summary>
		/// <value>A <see cref="RowUpdatingEventArgs"/> object</value>
		protected override void OnRowUpdating(RowUpdatingEventArgs value)
		{
			if (_extraParameters != null)
			{
				IDataParameterCollection collection = value.Command.Parameters;
				foreach (IDbDataParameter par in collection)
				{
					if (_extraParameters.Contains(par.ParameterName))
					{
						par.Value = _extraParameters.GetValue(par.ParameterName);
					}
				}
			}
			if (RowUpdating != null)
			{
				RowUpdating(this, value);
			}
		}
		#endregion

		#region Public Properties
		/// <value>Sets or gets the tsDbCommand object to be used to execute the Update.</value>
		public new tsDbCommand UpdateCommand
		{
			get { return _updateCommand; }
			set { _updateCommand = value; }
		}

		/// <value>Sets or gets the tsDbCommand object to be used to execute the Select.</value>
		public new tsDbCommand SelectCommand
		{
			get { return _selectCommand; }
			set { _selectCommand = value; }
		}

		/// <value>Sets or gets the tsDbCommand object to be used to execute the Delete.</value>
		public new tsDbCommand DeleteCommand
		{
			get { return _deleteCommand; }
			set { _deleteCommand = value; }
		}

		/// <value>Sets or gets the tsDbCommand object to be used to execute the Insert.</value>
		public new tsDbCommand InsertCommand
		{
			get { return _insertCommand; }
			set { _insertCommand = value; }
		}
		#endregion
		
		/// <value>Sets or gets the tsDbCommand object to be used to execute the Update.</value>
		IDbCommand IDbDataAdapter.UpdateCommand
		{
			get { return _updateCommand; }
			set { _updateCommand = (tsDbCommand)value; }
		}
		
		/// <value>Sets or gets the tsDbCommand object to be used to execute the Select.</value>
		IDbCommand IDbDataAdapter.SelectCommand
		{
			get { return _selectCommand; }
			set { _selectCommand = (tsDbCommand)value; }
		}

		/// <value>Sets or gets the tsDbCommand object to be used to execute the Delete.</value>
		IDbCommand IDbDataAdapter.DeleteCommand
		{
			get { return _deleteCommand; }
			set { _deleteCommand = (tsDbCommand)value; }
		}

		/// <value>Sets or gets the tsDbCommand object to be used to execute the Insert.</value>
		IDbCommand IDbDataAdapter.InsertCommand
		{
			get { return _insertCommand; }
			set { _insertCommand = (tsDbCommand)value; }
		}

	}
}
