/*
 * Holds the parsed parts of one SQL statement: query type, tables, fields, values, where and
 * order-by clauses, parameters, aliases and selected-back columns. It also holds the generated
 * CodeDom method, the compiled assembly and the instance used to run the statement. Execute uses
 * reflection to call the instance method named by Name. Static helpers convert parameter names
 * between a display form using "@" and "?" and a use form using the PARAM and QMARK tokens, and
 * recognise three "Original_" prefixes. SQLParameter parses a "@name type" declaration into a
 * use-form name and a System Type, mapping DbType names that have no System type of the same name.
 */
using System;
using System.Reflection;
using System.CodeDom.Compiler;
using System.CodeDom;
using System.Collections;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using Microsoft.CSharp;
using System.Data;
using System.Collections.Generic;

namespace Sage.Data.CRE
{
	/// <summary>
	/// This class represents the actual SQL statement itself. 
	/// </summary>
	public sealed class StoredProcedure
	{

		/// <summary>
		/// NONE is an alias of GARBAGE because both are 0. SELECT is 1, and the later members count
		/// on from it, 2 through 5.
		/// </summary>
		public enum QueryType{GARBAGE=0, SELECT=1, UPDATE, INSERT, DELETE, CREATE, NONE=GARBAGE}
		private QueryType _queryType = QueryType.GARBAGE;

		public enum AggregateFunction{NONE, AVG, COUNT, MAX, MIN, SUM}


		private string _callingConvention = "";
		//
		// Attributes
		//

		private ArrayList _parameters = new ArrayList();
		private StringCollection _selectFields = new StringCollection();
		private string _selectString = "";
		private ArrayList _tableNames = new ArrayList();
		private ArrayList _fieldNames = new ArrayList();
		private ArrayList _fieldValues = new ArrayList();
		private string _whereClause = "";
		private string _orderbyClause = "";
		private string _rawText = "";
		private string _originalText = "";
		private string _name = "";
		private ArrayList _errors = new ArrayList();
        private string _fileName = "";
		private string _dictionaryName = "";
		private string _fileCode = "0";
        private string _commentBlock = "";
        private List<DataColumn> _selectBackColumns = new List<DataColumn>();
        public List<DataColumn> SelectBackColumns { get { return _selectBackColumns; } set { _selectBackColumns = value; } }
        private List<DataColumn> _selectBackPrimaryKeyColumns = new List<DataColumn>();
        public List<DataColumn> SelectBackPrimaryKeyColumns { get { return _selectBackPrimaryKeyColumns; } set { _selectBackPrimaryKeyColumns = value; } }

		//
		// Properties
		//
        public string CallingConvention
		{
			get { return _callingConvention; }
			set { _callingConvention = value; }
		}

		public string Name
		{
			get { return _name; }
            set { _name = value; }
		}

        public ArrayList ErrorList
		{
			get {return _errors;}
		}

		/// <summary>
		/// Each entry is followed by "\r\n", the last one included. The result is "" when there are
		/// no errors. Every entry must be a string or the foreach cast throws.
		/// </summary>
		public string Errors
		{
			get
			{
				string errors = "";
				foreach (string err in _errors)
					errors += err + "\r\n";
				return errors;
			}
		}

		private AggregateFunction _aggregateFunction = AggregateFunction.NONE;
		public AggregateFunction Aggregate
		{
			get {return _aggregateFunction;}
			set {_aggregateFunction = value;}
		}

		/// <summary>
		/// True exactly when the error list is empty, so setting RawText makes it true again until
		/// new errors are added.
		/// </summary>
		public bool Valid
		{
            get { return (ErrorList.Count == 0); }
		}

        public string RawText
		{
			get { return _rawText; }
			set 
            { 
                // Assigning new text discards errors recorded for the previous text.
                _rawText = value;
                ErrorList.Clear(); 
            }
		}

		public string OriginalText
		{
			get { return _originalText; }
			set { _originalText = value; }
		}

		public ArrayList Parameters
		{
			get { return _parameters; }
		}

		public StringCollection SelectFields
		{
			get { return _selectFields; }
			set { _selectFields = value; }
		}

		public string SelectStatement
		{
			get { return _selectString; }
			set { _selectString = value; }
		}

		public ArrayList TableNames
		{
			get { return _tableNames; }
			set { _tableNames = value; }
		}

		public QueryType TypeOfQuery 
		{
            get { return _queryType; }
            set { _queryType = value; }
		}

		public string CommentBlock
		{
            get { return _commentBlock; }
            set { _commentBlock = value; }
		}

		public ArrayList FieldNames
		{
			get { return _fieldNames; }
		}

		public ArrayList FieldValues
		{
			get { return _fieldValues; }
		}

		public string WhereClause
		{
			get { return _whereClause; }
			set { _whereClause = value; }
		}

		public string OrderByClause
		{
            get { return _orderbyClause; }
            set { _orderbyClause = value; }
		}

        // Contains the generated CodeMemberMethod object
		private CodeMemberMethod _code = null;

        // Contains the compiled assembly that was just built
        private Assembly _assembly = null;

        // static for the message string.
		public static string PARAM = "__param";
        /// <summary>
        /// TranslateParamsForUse and TranslateParamsForDisplay swap these tokens with "@" and "?".
        /// The round trip only returns the original text if that text contains none of the token
        /// strings itself.
        /// </summary>
        public static string QMARK = "__QMARK__";


		/// <summary>
		/// Class constructor.
		/// </summary>
		public StoredProcedure()
		{
		}

		public CodeMemberMethod Code
		{
			get{return _code;}
			set { _code = value; }
		}

		public Assembly spAssembly
		{
			get{return _assembly;}
			set {_assembly = value;}
		}
		private object _instance = null;
		public object spClass
		{
			get{return _instance;}
			set {_instance = value;}
		}


		private bool _distinct = false;
		public bool Distinct
		{
			set {_distinct = value;}
			get {return _distinct;}
		}

		public enum LockAction{None, Lock, Unlock}
		private LockAction _lockAction = LockAction.None;
		public LockAction Lock
		{
			set {_lockAction = value;}
			get {return _lockAction;}
		}

		/// <summary>
		/// The file name</summary>
	    public string FileName
		{
			get{return _fileName;}
			set{_fileName = value;}
		}

        /// <summary>
        /// The Dictionary Name (defined callers)
        /// </summary>
	    public string DictionaryName
		{
			get{return _dictionaryName;}
            set{_dictionaryName = value;}
		}

        /// <summary>
        /// Files Code (pdm.fcode)
        /// </summary>
	    public string FileCode
		{
			get{return _fileCode;}
			set{_fileCode = value;}
		}

        /// <summary>
        /// Both alias tables compare keys case-insensitively (see newcihashtable).
        /// </summary>
        public Hashtable TableAliasHash
        {
            get { return _tableAliases; }
        }
        public Hashtable FieldAliasHash
        {
            get { return _fieldAliases; }
        }

        /// <summary>
        /// The keys are copied into an array before the loop, and each alias value is added to the
        /// caller's table as a key pointing back to its alias. Hashtable.Add throws if two aliases
        /// share a value or if the table already holds that value. The caller's table decides its
        /// own case rules.
        /// </summary>
        public void GetReverseFieldAliasHash(Hashtable table)
        {
            string[] keys = new string[FieldAliasHash.Count];
            FieldAliasHash.Keys.CopyTo(keys, 0);
            foreach (string s in keys)
            {
                table.Add(FieldAliasHash[s], s);
            }
        }

		/// <summary>
		/// Returns null when no instance is set. Otherwise it looks up a public method named Name
		/// on the instance's type. If there is no such method, GetMethod yields null and the call
		/// throws. Exceptions thrown inside the invoked method come back wrapped in
		/// TargetInvocationException.
		/// </summary>
		public object Execute(object [] parameters)
		{
            if (spClass == null) return null;
			return spClass.GetType().GetMethod(this.Name).Invoke(spClass, parameters);
		}

        public static string TranslateParamsForDisplay(string inputString)
        {
            string outputString = inputString.Replace(PARAM, "@");
            outputString = outputString.Replace(QMARK, "?");
            return outputString;
        }

        public static string GetSourceColumnFromParam(string parameter)
        {
            string name = TranslateParamsForDisplay(parameter);
            return name.Substring(1);
        }

        public static bool IsOriginalParam(string param)
        {
            bool tmp = IsSplatOriginalParam(param);
            if (!tmp)
                tmp = IsPlainOriginalParam(param);
            if (!tmp)
                tmp = IsParamOriginalParam(param);
            return tmp;
        }
        public static string GetSourceColumnFromOriginalParam(string param)
        {
            string splatOriginalParam = GetOriginalParamMatch(param);
            return param.Substring(splatOriginalParam.Length, param.Length - splatOriginalParam.Length);
        }

        private const string SPLATORIGINAL = "@Original_";
        private const string ORIGINAL = "Original_";
        private const string PARAMORIGINAL = "__paramOriginal_";
        private static string GetOriginalParamMatch(string param)
        {
            if (IsSplatOriginalParam(param))
                return SPLATORIGINAL;
            if (IsPlainOriginalParam(param))
                return ORIGINAL;
            if (IsParamOriginalParam(param))
                return PARAMORIGINAL;
            throw new ArgumentOutOfRangeException("param");
        }
        private static bool IsSplatOriginalParam(string param)
        {
            // The strict greater-than means a bare prefix with nothing after it does not count.
            return param.Length > SPLATORIGINAL.Length && param.Substring(0, SPLATORIGINAL.Length) == SPLATORIGINAL; 
        }
        private static bool IsParamOriginalParam(string param)
        {
            return param.Length > PARAMORIGINAL.Length && param.Substring(0, PARAMORIGINAL.Length) == PARAMORIGINAL; 
        }
        private static bool IsPlainOriginalParam(string param)
        {
            return param.Length > ORIGINAL.Length && param.Substring(0, ORIGINAL.Length) == ORIGINAL; 
        }

        /// <summary>
        /// Only the start of the value is checked. The single-argument StartsWith compares using
        /// the current culture.
        /// </summary>
        public static bool IsParam(string fieldValue)
        {
            bool param = false;
            if (fieldValue.StartsWith(PARAM) || fieldValue.StartsWith("@"))
                param = true;
            return param;
        }

        public static string TranslateParamsForUse(string inputString)
        {
            string outputString = inputString.Replace("@", PARAM);
            outputString = outputString.Replace("?", QMARK);
            return outputString;
        }

        /// <summary>
        /// Captures the text inside the first &lt;...&gt; pair, made up only of letters, digits,
        /// '_', '/', '\'', '|' and spaces.
        /// </summary>
        Regex _tableSelect = new Regex(@"<(?'table'[a-zA-Z0-9_/'\| ]*)>");

        /// <summary>
        /// For example, "cust&lt;Customer|Master&gt;" gives "Customer". Without a matching
        /// &lt;...&gt; the whole input is returned unchanged.
        /// </summary>
        public string GetTemplateFromTableParameter(string table)
        {
            string template = table;
            Match match = _tableSelect.Match(table);
            if (match.Success)
            {
                string tmp = match.Groups["table"].Value;
                template = tmp.Split('|')[0].Trim();
            }
            return template;
        }

        /// <summary>
        /// For "cust&lt;Customer|Master&gt;" this returns "Master". It returns "" when there is no
        /// match or no '|'.
        /// </summary>
        public string GetRecordTypeFromTableParameter(string table)
        {
            string recordType = "";
            Match match = _tableSelect.Match(table);
            if (match.Success)
            {
                string tmp = match.Groups["table"].Value;
                string[] str = tmp.Split('|');
                if (str.Length > 1)
                    recordType = str[1].Trim();
            }
            return recordType;
        }

        public string GetParameterFromTableParameter(string table)
        {
            string parameter = table;
            // The greedy (.*) runs up to the last '<', so "cust<Customer|Master>" gives "cust".
            // Input without '<' is returned unchanged.
            Regex regex = new Regex(@"(.*)<.*");
            Match match = regex.Match(table);
            if (match.Success)
            {
                parameter = match.Groups[1].Value;
            }
            return parameter;
        }

        private Hashtable _tableAliases = newcihashtable();
        private Hashtable _fieldAliases = newcihashtable();

        /// <summary>
        /// The hash code provider and comparer both fold case using the current culture, so "Cust"
        /// and "CUST" are the same key.
        /// </summary>
        private static System.Collections.Hashtable newcihashtable() { return new System.Collections.Hashtable(System.Collections.CaseInsensitiveHashCodeProvider.Default, System.Collections.CaseInsensitiveComparer.Default); } 
    }


    /// <summary>
    /// One parameter declared for the statement, with its use-form name, its declared type text and
    /// its resolved System type.
    /// </summary>
    public sealed class SQLParameter
	{
		private string _name;
        public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

        public string SplatName
        {
            // For example, a Name of "__paramid" gives "@id".
            get { return StoredProcedure.TranslateParamsForDisplay(_name); }
        }

		private Type _type = typeof(System.Object);
		private string _originalType = "";
		public string OriginalType
		{
			get {return _originalType;}
			set{_originalType = value;}
		}

		public Type DataType
		{
			get {return _type;}
			set {_type = value;}
		}

		public bool Initialize(string rawParameter)
		{
			bool retVal = true;
			rawParameter = rawParameter.Trim();

			Regex regStoredProcedureName = new Regex(@"(?'paramName'@.*)[ ]+(?'paramType'.*)");
			Match match = regStoredProcedureName.Match(rawParameter);
			if (match.Success)
			{
				_name = match.Groups["paramName"].Value.Trim();
                _name = _name.Replace("@", StoredProcedure.PARAM);
                _name = _name.Replace("?", StoredProcedure.QMARK);
				_originalType = match.Groups["paramType"].Value.Trim();
				_type = GetType(_originalType);

                if (_type == null)
                {
                    throw new xSQLParserException(string.Format("Unknown or unsupported type: {0} for parameter: {1}.", _originalType, _name));
                }
			}

			return retVal;
		}

		/// <summary>
		/// The name is first mapped through DbType, then resolved with "System." prefixed unless it
		/// already has that prefix. Type.GetType returns null for an unknown name and matches
		/// case-sensitively. So "int32" resolves through the DbType step to "System.Int32", while
		/// "nvarchar" becomes "System.nvarchar", which gives null.
		/// </summary>
		Type GetType(string typestring)
		{
			typestring = ConvertDbTypeToSystemType(typestring);

			Type thetype = Type.GetType(typestring);
			if (typestring.Length > "System.".Length && typestring.Substring(0, "System.".Length) == "System.")
			{
				thetype = Type.GetType(typestring);
			}
			else
			{
				thetype = Type.GetType("System." + typestring);
			}
			return thetype;
		}


		/// <summary>
		/// Get the value of a given constant for the given enumerated type.
		/// </summary>
		/// <param name="name">name of constant to get</param>
		/// <param name="enumeratedType">specific tyoe</param>
		/// <returns>-1 on error</returns>
		int GetEnumValueForString(string name, Type enumeratedType)
		{
			// -1 serves as the not-found value because valid results start at 0. Names are
			// compared after upper-casing. Only literal fields, meaning the enum constants, are
			// considered. Any exception also yields -1.
			int returnValue = -1;
			try
			{
				FieldInfo[] fieldInfo = enumeratedType.GetFields();
				if (fieldInfo == null)
					return returnValue;

				foreach (FieldInfo fieldInf in fieldInfo)
				{
					string fieldname = fieldInf.Name.ToUpper();
					string givenname = name.ToUpper();
					if ((fieldInf.IsLiteral) && (fieldname == givenname))
					{
						// The field is a static constant, so the object passed to GetValue is not
						// used.
						returnValue =  Convert.ToInt32(fieldInf.GetValue(fieldInf));
						break;
					}
				}
			}
			catch 
			{
			}
			return returnValue;
		}


		/**
		 * 
		 * The following types come straight from the C# reference board:
		 * 
		Int16	=	Signed 16-bit integer.
		Int32	=	Signed 32-bit integer.
		Int64	=	Signed 64-bit integer.
		UInt16	=	Unsigned 16-bit integer.
		UInt32	=	Unsigned 32-bit integer.
		UInt64	=	Unsigned 64-bit integer.
		Byte  =  8 bit unsigned.
		Bool	=	True/false value.
		Char	=	Unicode (16-bit) character.
		Double	=	Double-precision (64-bit) floating-point, comparable to JScript Number. Corresponds to JScript Double.
		Single	=	Single-precision (32-bit) floating-point.
		String	=	Variable-length string, comparable to JScript String.
		Object	=	Base object for all other system data types. Corresponds to JScript Object.

		 This table comes from the ADO.NET Mappings section of MSDN
					AnsiString
					AnsiStringFixedLength
					Binary
					Byte
					Boolean
					Currency
					Date
					DateTime
					Decimal
					Double
					Guid
					Int16
					Int32
					Int64
					Object
					SByte
					Single
					String
					StringFixedLength
					Time
					UInt16
					UInt32
					UInt64
					VarNumeric
		 **/
		string ConvertDbTypeToSystemType(string type)
		{
			// When the text names a DbType member, it first tries a System type of the same name,
			// such as "Int32" giving "System.Int32". For members with no such type, GetType
			// returns null, and calling ToString on it throws into the catch block, which supplies
			// a mapping. For example, "Currency" gives "System.Double". Text that is not a DbType
			// member, and members absent from the switch, come back unchanged.
			string returntype = type;
			int id = GetEnumValueForString(type, typeof(DbType));
			if (id != -1)
			{
				try
				{
					returntype = Type.GetType("System." + ((DbType)id).ToString()).ToString();
				}
				catch (Exception)
				{
					// The switch cases are upper-case, so the text is upper-cased to match them
					// whatever case the caller used.
					type = type.ToUpper();
					switch (type)
					{
						case "ANSISTRING":
						case "ANSISTRINGFIXEDLENGTH":
						case "STRINGFIXEDLENGTH":
							returntype = "System.String";
							break;
						case "DATE":
						case "TIME":
							returntype = "System.DateTime";
							break;
						case "BINARY":
							returntype = "System.Byte[]";
							break;
						case "VARNUMERIC":
							returntype = "System.Int32";
							break;
						case "CURRENCY":
							returntype = "System.Double";
							break;
					}
				}
			}
			return returntype;
		}
	}
}
