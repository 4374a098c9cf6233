using System; 
using System.Data; 
using System.ComponentModel; 

namespace Sage.Data.CRE
{
	/// <summary>
	///	This class is used to store parameter data used to populate a tsDbDataParameterCollection object.
	/// </summary>
	[ToolboxItem(false)]
	[DesignTimeVisible(false)]
    public class tsDbDataParameter : System.ComponentModel.Component, System.Data.IDbDataParameter, System.ICloneable
    {
		#region Private Fields
        private byte	_precision; 
        private byte	_scale; 
        private int		_size; 
        private System.Data.ParameterDirection _direction = System.Data.ParameterDirection.Input; 
        private System.Data.DataRowVersion _version = System.Data.DataRowVersion.Current; 
        private System.Type _coreType; 
        private object	_value; 
        private string	_paramname; 
        private string	_sourcecolumn; 
		#endregion // #region Private Fields

        /// <summary>
		/// 
        /// </summary>
		/// <remarks></remarks>
        private System.ComponentModel.Container components = null;

		/// <summary>
		/// 
		/// </summary>
		/// <param name="container"></param>
		/// <remarks></remarks>
		public tsDbDataParameter(System.ComponentModel.IContainer container)
		{
	        container.Add(this);
			InitializeComponent();
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="parameterName"></param>
		/// <param name="type"></param>
		/// <param name="size"></param>
		/// <param name="sourceColumn"></param>
		/// <param name="direction"></param>
		/// <param name="version"></param>
		/// <remarks></remarks>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public tsDbDataParameter(
			string parameterName, Type type,int size, string sourceColumn,
			ParameterDirection direction, DataRowVersion version)
		{
			this.ParameterName			= parameterName;
			this._coreType				= type;
			this.Size					= size;
			this.SourceColumn			= sourceColumn;
			this.Direction				= direction;
			this.SourceVersion			= version;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="container"></param>
		/// <param name="parameterName"></param>
		/// <param name="type"></param>
		/// <param name="size"></param>
		/// <param name="sourceColumn"></param>
		/// <param name="direction"></param>
		/// <param name="version"></param>
		/// <remarks></remarks>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public tsDbDataParameter(
			System.ComponentModel.IContainer container, string parameterName, Type type,
			int size, string sourceColumn, ParameterDirection direction,
			DataRowVersion version)
		{
			if (container != null)
			{
				container.Add(this);
			}
			this.ParameterName			= parameterName;
			this._coreType				= type;
			this.Size					= size;
			this.SourceColumn			= sourceColumn;
			this.Direction				= direction;
			this.SourceVersion			= version;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="parameterName"></param>
		/// <param name="type"></param>
		/// <param name="size"></param>
		/// <param name="direction"></param>
		/// <param name="precision"></param>
		/// <param name="scale"></param>
		/// <param name="srcColumn"></param>
		/// <param name="srcVersion"></param>
		/// <param name="value"></param>
		/// <remarks></remarks>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public tsDbDataParameter(
			string parameterName, Type type, int size, ParameterDirection direction,
			byte precision, byte scale, string srcColumn, DataRowVersion srcVersion,
			object value)
		{
			this.ParameterName			= parameterName;
			this._coreType				= type;
			this.Size					= size;
			this.Direction				= direction;
			this.Precision				= precision;
			this.Scale					= scale;
			this.SourceColumn			= srcColumn;
			this.SourceVersion			= srcVersion;
			this.Value					= value;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="parameterName"></param>
		/// <param name="value"></param>
		/// <remarks></remarks>
		public tsDbDataParameter(string parameterName, object value)
		{
			this.ParameterName			= parameterName;
			this.Value					= value;
		}

		/// <summary>
		/// This constructor is used for cloning a parameter.
		/// </summary>
		/// <remarks></remarks>
		public tsDbDataParameter()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The type of the data to be stored in this parameter.  This property is
		/// used to parse data into the correct underlying database data types.
		/// </summary>
        /// <returns></returns>
		/// <remarks></remarks>
		public Type CoreType
		{
			get
			{
				if (this._coreType == null & this._value != null)
				{
					this._coreType		= this._value.GetType();
				}
				return this._coreType;
			}
			set
			{
				this._coreType			= value;
			}
		}

		/// <summary>
		/// Returns the value of this parameter as the type specified by _coreType.
		/// </summary>
        /// <returns></returns>
		/// <remarks></remarks>
		public object GetConvertedValue()
		{
			if (this._value == null || this._value == System.DBNull.Value)
			{
				return null;
			}

			if (this.CoreType != null)
			{
				return System.Convert.ChangeType(this._value, this.CoreType);
			}
			return this._value;
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		/// <remarks></remarks>
		private void InitializeComponent()
		{
			this.components				= new System.ComponentModel.Container();
		}

		#region IDataParameter Members

		/// <summary>
		/// The number of digits you can displayj in a numeric value.
		/// This is basically a place holder.
		/// </summary>
        /// <value></value>
		/// <returns></returns>
		/// <remarks></remarks>
		public byte Precision
		{
			get
			{
				return this._precision;
			}
			set
			{
				this._precision			= value;
			}
		}

		/// <summary>
		/// The number of digits after the decimal place.
		/// This is basically a place holder.
		/// </summary>
        /// <value></value>
		/// <returns></returns>
		/// <remarks></remarks>
		public byte Scale
		{
			get
			{
				return this._scale;
			}
			set
			{
				this._scale				= value;
			}
		}

		/// <summary>
		/// The width of the value of this parameter. Useful for a string
		/// type parameter.
		/// </summary>
        /// <value></value>
		/// <returns></returns>
		/// <remarks></remarks>
		public int Size
		{
			get
			{
				return this._size;
			}
			set
			{
				this._size				= value;
			}
		}

		/// <summary>
		/// Defines which way this parameter is passed: in, out, both.
		/// </summary>
        /// <value></value>
		/// <returns></returns>
		/// <remarks></remarks>
		public System.Data.ParameterDirection Direction
		{
			get
			{
				return this._direction;
			}
			set
			{
				this._direction			= value;
			}
		}

		/// <summary>
		/// Returns the DbType that maps to this parameter.
		/// </summary>
        /// <value></value>
		/// <returns></returns>
		/// <remarks></remarks>
		public System.Data.DbType DbType
		{
			get
			{
				if (this.CoreType != null)
				{
					return ToDbType(this.CoreType.ToString());
				}
				else
				{
					return DbType.Object;
				}
			}
			set
			{
				this._coreType			= ToType(value);
			}
		}

		/// <summary>
		/// This must be here in order to implement IDataParameter. I have no idea
		/// why this parameter is here but the best I've been able to determine is
		/// that it returns the value being assigned to, or to be used by a stored
		/// procedure or SQL statement. In this case it returns the val.
		/// </summary>
        /// <value></value>
		/// <returns></returns>
		/// <remarks></remarks>
		public object Value
		{
			get
			{
				return this._value;
			}
			set
			{
				this._value				= value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
        /// <value></value>
		/// <returns></returns>
		/// <remarks></remarks>
		public bool IsNullable
		{
			get
			{
				return false;
			}
		}
		#endregion

		#region IDataParameter

		/// <summary>
		/// 
		/// </summary>
        /// <value></value>
		/// <returns></returns>
		/// <remarks></remarks>
		public System.Data.DataRowVersion SourceVersion
		{
			get
			{
				return _version;
			}
			set
			{
				_version				= value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
        /// <value></value>
		/// <returns></returns>
		/// <remarks></remarks>
		public string ParameterName
		{
			get
			{
				return _paramname;
			}
			set
			{
				_paramname				= value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
        /// <value></value>
		/// <returns></returns>
		/// <remarks></remarks>
		public string SourceColumn
		{
			get
			{
				return _sourcecolumn;
			}
			set
			{
				_sourcecolumn			= value;
			}
		}
		#endregion IDataParameter

		#region ICloneable
		/// <summary>
		/// 
		/// </summary>
        /// <returns></returns>
		/// <remarks></remarks>
		public object Clone()
		{
			tsDbDataParameter param			= new tsDbDataParameter();

			param.ParameterName				= this.ParameterName; 
			param.Precision					= this.Precision; 
			param.Scale						= this.Scale; 
			param.Size						= this.Size; 
			param.SourceColumn				= this.SourceColumn; 
			param.SourceVersion				= this.SourceVersion; 
			param.Direction					= this.Direction;
			param.CoreType					= this._coreType;
			param.Value						= this.Value;
			return param;
		}

		#endregion ICloneable

		#region Helper Methods

		/*
		 * These parameters help map the .NET types to the underlying database
		 * types. AccountingDataProvider can accomodate all of them except for
		 * Char. Attempting to parse a Char will result in a SageCRE.Exceptions.tsDbDataParameterException.
		 * Type Name	--	 DbType	--		Validated to save
		 * 
		 * BLOB:
		 * 
		 * Character/String Classes:
		 * String		--	 String	--			Yes			As String
		 * Char			--	 Byte	--			No
		 * 
		 * Number Classes: Char doesn't get picked up or saved properly.
		 * Byte			--	 Byte	--			Yes			As Byte
		 * Decimal		--   Decimal	--			Yes			As Single
		 * Double		--	 Double	--			Yes			As Double
		 * Int16		--	 Int16 --			Yes			As Int16
		 * Int32		--	 Int32	--			Yes			As Int32
		 * SByte		--	 SByte  --			No
		 * Single		--	 Single --			Yes			As Single
		 * Int64		--	 Int64	--			Yes			As Double
		 * UInt16		--	 UInt16 --			Yes			As UInt16
		 * UInt32		--	 UInt32 --			Yes			As UInt32
		 * UInt64		--	 UInt64 --			Yes			As Double
		 * 
		 * Bit Type (may be) Directly Supported but Validation Failed:
		 * Bool			--	 Boolean?			Yes			As Byte
		 * 
		 * Date Classes:      Comes back as a string because it is being parsed "as" a string.
		 * DateTime		--	 DateTime			Yes			As String
		 */

		/// <summary>
		/// Converts the string type version (type.ToString()),
		/// into an actual database type.
		/// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
		/// <remarks></remarks>
		static public System.Data.DbType ToDbType(string type)
		{
			// Cut off System from the beginning of the type 
			// if it appears.
			if (type.IndexOf("System.") == 0)
			{
				type						= type.Substring(
					"System.".Length, type.Length - "System.".Length); 
			}
			
			// Build a type of the DbType enumerations.
			System.Type enumType			= typeof(System.Data.DbType); 
			try
			{
				// Discard Char since it's interpreted as a Byte, which gets us
				// into infinite recursion.
				if (type.CompareTo("Char") == 0)
				{
					type					= "Byte"; 
				}
				else if (type.CompareTo("Byte[]") == 0)
				{
					type					= "Binary";
				}

				// The enum type contains QualifiedName variables, just weird; we need to extract
				// a field using GetField. 
                return (System.Data.DbType)enumType.GetField(type).GetValue(enumType); 
			}
			catch(System.Exception ex)
			{
				throw new tsDbDataParameterException(string.Format(
					"Unsupported type: {0}.  Error: {1}", type.ToString(),
					ex.Message));
			}
		}

		/// <summary>
		/// 
		/// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
		/// <remarks></remarks>
		private System.Type ToType(DbType type)
		{
			try
			{
				return
					System.Type.GetType("System." + type.ToString(), true);
			}
			catch(System.Exception ex)
			{
				throw new tsDbDataParameterException(string.Format(
					"Unsupported database Type: {0}.  Error: {1}", type.ToString(),
					ex.Message));
			}
		}
		#endregion Helper Methods
	}
}
