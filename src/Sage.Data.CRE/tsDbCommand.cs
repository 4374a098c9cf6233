using System;
using System.IO;
using System.Data;
using System.Reflection;
using Sage.Configuration;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Collections;

namespace Sage.Data.CRE
{
    /// <summary>
    /// The tsDbCommand is used to invoke commands against your tsDbConnection.  You can define
    /// arbitrary SQL statements, or really any command you would like to issue 
    /// (including executing stored procedures). The methods or functions represented as stored procedures 
    /// in your provider use special naming conventions for
    /// their parameters.  Parameters within this command object itself use a
    /// different normal naming conventions.
    /// </summary>
    [ToolboxItem(false), DesignTimeVisible(false)]
    public class tsDbCommand : System.ComponentModel.Component, System.Data.IDbCommand
    {
        private tsDbConnection _connection;
        private string _commandText;
        private CommandType _commandType = CommandType.Text;
        private tsDataParameterCollection _dataParameterCollection = new tsDataParameterCollection();
        private StoredProcedure _storedProcedure;
        private System.ComponentModel.Container components;
        private object _storedProcedureContainer;
        private string _storedProcedureName;
        private System.Data.UpdateRowSource _updateMethod = System.Data.UpdateRowSource.Both;
        private int _rowSetSize = -1;
        private static GeneratedStoredProcedureCache _generatedStoredProcedureCache = new GeneratedStoredProcedureCache();
        private System.Reflection.Assembly _systemStoredProceduresAssembly;
        private const string SYSTEM_STOREDPROCEDURES = "Sage.Data.CRE.Provider.dll";

        /// <summary>
        /// RowSetSize is not a standard property of the IDbCommand interface - its use is
        /// optional in your own provider
        /// </summary>
        public int RowSetSize
        {
            get { return _rowSetSize; }
            set { _rowSetSize = value; }
        }

        /// <summary>
        /// Constructor allowing container (i.e., VS.Net forms and controls) to add its
        /// own component
        /// </summary>
        /// <param name="container"></param>
        public tsDbCommand(System.ComponentModel.IContainer container)
        {
            container.Add(this);
			InitializeComponent();

        }

        public tsDbCommand()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        public void Initialize(tsDbConnection connection)
        {
            _connection = connection;
        }

        public object Execute(out int recordsAffected)
        {
            object returnValue = null;

            Prepare();
            PrepareContainer();
            recordsAffected = 0;

            MethodInfo storedProcedureMethod = GetMethod();

            if (storedProcedureMethod != null)
            {
                ArrayList paramList = PrepareParameters(storedProcedureMethod);
                try
                {
                    object[] parameterArray = paramList.ToArray();
                    returnValue = storedProcedureMethod.Invoke(_storedProcedureContainer, parameterArray);
                    recordsAffected = (int)parameterArray[parameterArray.Length - 1];
                }
                catch (ArgumentException e)
                {
                    // let's see if a valid inner exception exists..
                    string errorMsg = e.Message;

                    if (e.InnerException != null)
                    {
                        errorMsg = e.InnerException.Message;
                    }

                    throw new DataException(string.Format("Error Executing Command: {0}. {1}, offending Parameter: {2}", CommandText, errorMsg, e.ParamName));
                }
                catch (TargetInvocationException e)
                {
                    // if the inner exception
                    // is available, let's throw that!

                    if (e.InnerException != null)
                    {
                        throw e.InnerException;
                    }
                    else
                    {
                        throw new DataException(string.Format("Error Executing Command: {0}. {1}", CommandText, e.Message), e);
                    }
                }
                catch (SystemException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    throw new DataException(string.Format("Error Executing Command: {0}. {1}", CommandText, e.Message), e);
                }
            }

            return (returnValue);
        }

        [Localizable(true), RefreshProperties(System.ComponentModel.RefreshProperties.All), Editor(typeof(CollectionEditor), typeof(System.Drawing.Design.UITypeEditor)), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public tsDataParameterCollection Parameters
        {
            get { return _dataParameterCollection; }
        }

        /// <summary>
        /// A reference to the connection object to be used in executing the command
        /// </summary>
        public tsDbConnection Connection
        {
            get { return _connection; }
            set { _connection = value; }
        }

        /// <summary>
        /// Creates a new instance of the tsDbDataParameter object
        /// </summary>
        /// <returns></returns>
        public tsDbDataParameter CreateParameter()
        {
            return (new tsDbDataParameter());
        }

        /// <summary>
        /// A reference to the transaction the command should involve
        /// </summary>
        public tsDbTransaction Transaction
        {
            get { return (null); }
            set { /* read only */ }
        }

        /// <summary>
        /// Attempts to cancel the execution of an IDbCommand
        /// </summary>
        public void Cancel()
        {
            throw new tsDbCommandException("function currently not supported.");
        }

        /// <summary>
        /// Converts regular ado data command syntax to a representation
        /// our provider understands
        /// </summary>
        public void Prepare()
        {
            if (_connection == null)
            {
                throw new tsDbCommandException("invalid connection.");
            }

            string storedProcedure = SetupCreate();

            switch (_commandType)
            {
                case CommandType.TableDirect:
                    storedProcedure += "select * from " + _commandText;
                    GenerateStoredProcedure(storedProcedure);
                    break;

                case CommandType.Text:
                    storedProcedure += _commandText;
                    GenerateStoredProcedure(storedProcedure);
                    break;

                case CommandType.StoredProcedure:
                    InterpretCommandText();
                    break;
            }
        }

        /// <summary>
        /// Determines the type of execution performed against the database
        /// </summary>
        public CommandType CommandType
        {
            get { return _commandType; }
            set { _commandType = value; }
        }

        /// <summary>
        /// Accepts the command behavior, but ignores it
        /// </summary>
        /// <param name="behavior"></param>
        /// <returns></returns>
        public System.Data.IDataReader ExecuteReader(CommandBehavior behavior)
        {
            return (ExecuteReader());
        }

        /// <summary>
        /// Executes a Data reader
        /// </summary>
        /// <returns></returns>
        public System.Data.IDataReader ExecuteReader()
        {
            if (_connection == null)
            {
                throw new tsDbCommandException("invalid connection.");
            }

            tsDataReader reader = new tsDataReader();
            int recordsAffected = 0;
            object executeResults = Execute(out recordsAffected);
            System.Data.DataSet ds = executeResults as System.Data.DataSet;
            System.Data.DataTable dt = executeResults as System.Data.DataTable;

            if (ds != null)
            {
				reader.Fill(ds, recordsAffected, _connection);
            }
            else if (dt != null)
            {
                System.Data.DataSet tempDs = new System.Data.DataSet();
                tempDs.Tables.Add(dt);
                reader.Fill(tempDs, recordsAffected, _connection);
            }
            else
            {
                reader.Fill(null, recordsAffected, _connection);
            }

            reader.RowSetSize = this.RowSetSize;
            return (reader);
        }

        /// <summary>
        /// Executes a query that only needs to return a single value
        /// </summary>
        /// <returns></returns>
        public object ExecuteScalar()
        {
            if (_connection == null)
            {
                throw new tsDbCommandException("invalid connection.");
            }

            int rowCount = 0;
            object executeResults = this.Execute(out rowCount);
            System.Data.DataSet results = executeResults as System.Data.DataSet;
            System.Data.DataTable table = (results != null && results.Tables.Count > 0) ? results.Tables[0] : executeResults as System.Data.DataTable;

            if (table != null && table.Rows.Count > 0)
                return table.Rows[0][0];
            else
                return null;
        }

        /// <summary>
        /// Executes a non select statement against the database
        /// </summary>
        /// <returns></returns>
        public int ExecuteNonQuery()
        {
            if (_connection == null)
            {
                throw new tsDbCommandException("invalid connection.");
            }

            int rowCount = 0;
            this.Execute(out rowCount);
            return rowCount;
        }
        #region --------------  Non supported Properties  ----------------

        /// <summary>
        /// TimeOut property, not supported
        /// </summary>
        public int CommandTimeout
        {
            get { return (0); }
            set { /* do nothing */ }
        }
        #endregion

        #region --------------  IDbCommand Implementations  ----------------
        System.Data.IDbDataParameter System.Data.IDbCommand.CreateParameter()
        {
            return new tsDbDataParameter();
        }

        System.Data.IDbConnection System.Data.IDbCommand.Connection
        {
            get { return _connection; }
            set
            {
                System.Data.IDbConnection connection = value;

                if (connection is tsDbConnection)
                {
                    this._connection = connection as tsDbConnection;
                }
                else
                {
                    throw new tsDbCommandException("Connection is not a valid type.  This command object cannot use this type of connection.");
                }
            }
        }

        public System.Data.UpdateRowSource UpdatedRowSource
        {
            get
            {
                return _updateMethod;
            }
            set
            {
                _updateMethod = value;
            }
        }

        public string CommandText
        {
            get { return _commandText; }
            set { _commandText = value; }
        }

        System.Data.IDataParameterCollection System.Data.IDbCommand.Parameters
        {
            get { return _dataParameterCollection; }
        }

        System.Data.IDbTransaction System.Data.IDbCommand.Transaction
        {
            get { return (null); }
            set { /* read only */ }
        }
        #endregion

        /// <summary>
        /// Generates the stored procedure dynamically...
        /// VERY IMPORTANT:
        /// If the stored procedure works, good. Otherwise you will see weird results.
        /// </summary>
        private void GenerateStoredProcedure(string query)
        {
            //----------------------------------------------------------------------------
            // caching mechanism for dynamically generated procedures
            if (_generatedStoredProcedureCache.HasStoredProcedure(query))
            {
                // We already have a stored procedure, use that.
                _storedProcedureContainer = _generatedStoredProcedureCache.GetStoredProcedureContainer(query);
                _storedProcedureName = _generatedStoredProcedureCache.GetStoredProcedureName(query);

                // don't need to do anything else
                return;
            }
            else
            {

                // Our cache doesn't have a previously desired stored procedure,
                // so we need to get a new one.
                Sage.Data.CRE.SystemStoredProcedures.GenerateStoredProcedure(query, _connection.DataBridge, ref _storedProcedure);

                _storedProcedureContainer = _storedProcedure.spClass;
                _storedProcedureName = "sp";
                if (!_generatedStoredProcedureCache.HasStoredProcedure(query))
                {
                    _generatedStoredProcedureCache.Add(query, _storedProcedureName, _storedProcedureContainer);
                }
            }
            //----------------------------------------------------------------------------
        }

        private System.Collections.ArrayList PrepareParameters(MethodInfo info)
        {
            System.Collections.ArrayList paramList = new System.Collections.ArrayList();
            ParameterInfo[] sProcParams = info.GetParameters();
            ParameterInfo lastParameter = null;

            foreach (ParameterInfo param in sProcParams)
            {
                // an IDataBridge object will typically be the second to last parameter in the
                // proc, and we need to call these things, so let's make sure we don't go
                // that far (since no parameter object will exist for this)
                lastParameter = param;
                if (param.ParameterType == typeof(IDataBridge))
                {
                    break;
                }

                string key = StoredProcedure.TranslateParamsForDisplay(param.Name);
                tsDbDataParameter dataParam = this.Parameters[key];
                paramList.Add(dataParam.GetConvertedValue());
            }

            int recordsAffected = 0;

            // we need to add the IdataBridge and RecordsAffected, since these things are necessary
            // to our returns but not necessarily expressed as parameters
            if (lastParameter.ParameterType == typeof(IDataBridge))
            {
                paramList.Add(this._connection.DataBridge);
            }
            paramList.Add(recordsAffected);

            return (paramList);
        }

        private void PrepareContainer()
        {
            if ((_storedProcedureContainer == null) && (_storedProcedureName != null))
            {
                //----------------------------------------------------------------------------
                if (_systemStoredProceduresAssembly == null)
					_systemStoredProceduresAssembly = (GetType().Assembly);
				
				object systemProcedures = _systemStoredProceduresAssembly.CreateInstance("Sage.Data.CRE.SystemStoredProcedures");

				_storedProcedureContainer = systemProcedures;
                //----------------------------------------------------------------------------
            }
        }

        private MethodInfo GetMethod()
        {
            if (_storedProcedureContainer == null || _storedProcedureName == null)
                return null;

            Type storedProcContainerType = _storedProcedureContainer.GetType();
            MethodInfo info = storedProcContainerType.GetMethod(_storedProcedureName.Trim());

            if (info == null)
            {
                //----------------------------------------------------------------------------
                if (_systemStoredProceduresAssembly == null)
                {
                    _systemStoredProceduresAssembly = typeof(SystemStoredProcedures).Assembly;
                }

                object systemProcedures = _systemStoredProceduresAssembly.CreateInstance("Sage.Data.CRE.SystemStoredProcedures");

                if (systemProcedures != null)
                    info = systemProcedures.GetType().GetMethod(_storedProcedureName);
            }

            if (info == null)
            {
                throw new DataException(string.Format("Unable to locate stored procedure method {0} in {1}", _storedProcedureName, _storedProcedureContainer.GetType().FullName));
            }
            return (info);
        }

        /// <summary>
        /// Interprets a command text.  If it matches the correct pattern (dll ; namespace.classname ; procedurename) then the
        /// internals of this class will be setup to know how to invoke such a command.
        /// </summary>
        private void InterpretCommandText()
        {
            string[] tokens = _commandText.Split(';');

            //----------------------------------------------------------------------------
            // stream procedures
            if (tokens.Length == 4)
            {
                if (tokens[1] == "stream")
                {
                    _storedProcedureName = tokens[3].Trim();
                    _storedProcedureContainer = Sage.Data.CRE.SystemStoredProcedures.GetInstance(_commandText, Connection.DataBridge);
                }
            }
            else if (tokens.Length == 3)
            {
                // This function will try to create the object with the Dll / type name passed in.
                if (_storedProcedureContainer == null || _storedProcedureName == null || _storedProcedureContainer.ToString() != tokens[1].Trim() || _storedProcedureName != tokens[2].Trim())
                {
                    Assembly asm = Assembly.LoadFrom(PathRegistrar.ResolveUrl(tokens[0].Trim()));
                    _storedProcedureContainer = asm.CreateInstance(tokens[1].Trim());
                    _storedProcedureName = tokens[2].Trim();
                }
            }
            else if (tokens.Length == 2)
            {
                this._storedProcedureContainer = null;
                _storedProcedureName = tokens[1].Trim();
            }
            else if (tokens.Length == 1)
            {
                this._storedProcedureContainer = null;
                _storedProcedureName = tokens[0].Trim();
            }
        }

        private string SetupCreate()
        {
            //----------------------------------------------------------------------------
            bool paramsExist = false;
            string createProcedure = "CREATE PROCEDURE sp (";
            foreach (tsDbDataParameter param in this.Parameters)
            {
                createProcedure += param.ParameterName + " " + param.CoreType + ", ";
                paramsExist = true;
            }

            if (paramsExist == true)
            {
                createProcedure = createProcedure.Substring(0, createProcedure.Length - 2);
            }

            createProcedure += ") AS ";
            //
            //----------------------------------------------------------------------------
            return createProcedure;
        }
    }
}
