/*
 * Turns a parsed StoredProcedure into a public static CodeDom method and stores it on the
 * procedure's Code. GenerateCode copies the connection and procedure into fields that every
 * private helper reads. It then adds descriptive attributes and declares the parameters. It checks
 * each table name against the data bridge and fills the method body by loading an embedded text
 * template for the query type, replacing its numbered placeholders with generated C# fragments.
 * Problems are recorded in the procedure's ErrorList; exceptions thrown inside the body-building
 * step are caught there. The four-argument GenerateCode first builds a calling-convention string,
 * then delegates to the two-argument overload.
 */
using System;
using System.Data;
using System.CodeDom;
using System.Collections;
using System.Globalization;
using System.Collections.Specialized;
using System.IO;
using System.Collections.Generic;
using Sage.Data.AOF;

namespace Sage.Data.CRE
{
	/// <summary>
	/// This class generates C# code required to make many kinds of SQL statements. 
	/// This code conforms to the Microsoft CodeGeneration and DOM subset of classes.
	/// It performs parameter substitution, generates code depending on the type of
	/// query to be executed.
	/// </summary>
	internal sealed class xSQLCodeGenerator
	{
		/// <summary>
		/// Both fields are overwritten by every GenerateCode call and read by all private helpers,
		/// so one instance works on one procedure at a time.
		/// </summary>
		private StoredProcedure _sourceProcedure;
		private IDataBridge _dbConnection;

		/// <summary>
		/// Generates a namespace
		/// </summary>
		/// <param name="nameSpace">Namespace to generate</param>
		public CodeNamespace GenerateNamespace(string nameSpace)
		{
			CodeNamespace ns = new CodeNamespace(nameSpace);
			// These using directives are emitted into the generated namespace, so generated bodies
			// can name types from them without full qualification.
			ns.Imports.Add(new CodeNamespaceImport("System"));
			ns.Imports.Add(new CodeNamespaceImport("System.Collections"));
			ns.Imports.Add(new CodeNamespaceImport("System.Data"));
			ns.Imports.Add(new CodeNamespaceImport("Sage.Data.CRE"));
			ns.Imports.Add(new CodeNamespaceImport("Sage.LiveCode.CodeSpace"));
			ns.Imports.Add(new CodeNamespaceImport("System.Collections.Specialized"));
			
			return ns;
		}

		/// <summary>
		/// Generates a skeleton class to be wrapped inside a namespace for code generation.
		/// Returns a CodeTypeDeclaration object.
		/// </summary>
		/// <param name="nameSpace">Namespace to place the class in</param>
		/// <param name="className">Name of the class</param>
		public CodeTypeDeclaration GenerateClass(CodeNamespace nameSpace, string className)
		{
			CodeTypeDeclaration codeClass = new CodeTypeDeclaration(className);
			codeClass.IsClass = true;
			codeClass.Attributes = MemberAttributes.Public;
			// The class is attached to the namespace before it is returned, so the caller only
			// needs to add members to it.
			nameSpace.Types.Add(codeClass);
			return codeClass;
		}

		/// <summary>
		/// Builds a calling-convention string from the procedure's parameters and stores it on the
		/// procedure, then runs the two-argument overload, which emits it as a StoredProcedureCall
		/// attribute.
		/// </summary>
		public void GenerateCode(IDataBridge dbConnection, StoredProcedure sourceProcedure, string nameSpace, string className, string targetFile)
		{
			if (dbConnection == null)
				throw new xSQLCodeGeneratorException("Databridge connection missing.");
			if (sourceProcedure == null)
				throw new xSQLCodeGeneratorException("invalid source procedure.");
			_dbConnection = dbConnection;
			_sourceProcedure = sourceProcedure;

			List<string> parameterInfoEntries = new List<string>();

			foreach (SQLParameter param in sourceProcedure.Parameters)
			{
				// Original-value parameters take their source column from the SplatName; all
				// others take it from the Name.
				string sourceColumn = StoredProcedure.IsOriginalParam(param.SplatName) ? StoredProcedure.GetSourceColumnFromOriginalParam(param.SplatName) : StoredProcedure.GetSourceColumnFromParam(param.Name);
				string paramName = param.SplatName;
				// Drops the namespace prefix from the type's full name, e.g. typeof(int) gives
				// "System.Int32" and so "Int32".
				string dataType = param.DataType.ToString().Substring("System.".Length);
				string defaultType = StoredProcedure.IsOriginalParam(param.SplatName) ? "Original" : "Default";
				// Each entry has the form [!type:column:Original-or-Default:name], e.g.
				// [!Int32:Qty:Default:Qty] for a plain Int32 parameter over column Qty.
				string paramInfo = string.Format(CultureInfo.CurrentCulture, "[!{0}:{1}:{2}:{3}]", dataType, sourceColumn, defaultType, paramName);
				parameterInfoEntries.Add(paramInfo);
			}

			// Only the file name of targetFile is kept, not its directory. It is followed by
			// namespace.class, the procedure name, a space and the parameter entries joined by ",
			// ".
			string callingConvention = string.Format(CultureInfo.CurrentCulture, "call tspath://shared/{0};{1}.{2};{3} {4}", System.IO.Path.GetFileName(targetFile), nameSpace, className, _sourceProcedure.Name, String.Join(", ", parameterInfoEntries.ToArray()));
			_sourceProcedure.CallingConvention = callingConvention;

			// The overload repeats the null checks and resets the fields; it reads
			// CallingConvention back from the procedure when adding attributes.
			GenerateCode(dbConnection, sourceProcedure);
		}

		/// <summary>
		/// Generates code for the sourceProcedure's method and stores it in the procedure's Code.
		/// </summary>
		/// <param name="dbConnection">An active dbConnection to be passed into the sourceProcedure.</param>
		/// <param name="sourceProcedure">StoredProcedure to be converted into code.</param>
		public void GenerateCode(IDataBridge dbConnection, StoredProcedure sourceProcedure)
		{
			if (dbConnection == null)
				throw new xSQLCodeGeneratorException("Databridge connection missing.");
			if (sourceProcedure == null)
				throw new xSQLCodeGeneratorException("invalid source procedure.");
			_dbConnection = dbConnection;
			_sourceProcedure = sourceProcedure;

			CodeMemberMethod method = new CodeMemberMethod();
			method.Attributes = MemberAttributes.Final | MemberAttributes.Public | MemberAttributes.Static;
			// These attribute steps run before the try block below, so an exception thrown by any
			// of them, such as the one from TranslateAliasTableForActualTable, leaves GenerateCode
			// uncaught.
			AddStoredProcedureColumnsAttribute(method);
			AddTableNameAttribute(method);
			AddCallingConventionAttribute(method);
			AddAliasMappingAttributes(method);
			AddOriginalQueryAttribute(method);
			method.Name = _sourceProcedure.Name;
			// SELECT returns a DataSet, INSERT and UPDATE return a DataTable, and DELETE, CREATE
			// and any other query type return void.
			if (_sourceProcedure.TypeOfQuery == StoredProcedure.QueryType.SELECT)
				method.ReturnType = new CodeTypeReference(typeof(DataSet));
			else if (_sourceProcedure.TypeOfQuery == StoredProcedure.QueryType.INSERT || _sourceProcedure.TypeOfQuery == StoredProcedure.QueryType.UPDATE)
				method.ReturnType = new CodeTypeReference(typeof(DataTable));
			else
				method.ReturnType = new CodeTypeReference(typeof(void));

			
			//add "real" parameters
			foreach (SQLParameter param in _sourceProcedure.Parameters)
			{
				Type paramType = param.DataType;
				// DateTime parameters are declared as object so callers can pass null or DBNull;
				// the insert and update fragments test for exactly those values before calling
				// Convert.ToDateTime.
				if (paramType == typeof(DateTime))
					paramType = typeof(object);
				// The declared name must equal param.Name, because GetParameterHash emits code
				// that refers to each argument by that name.
				CodeParameterDeclarationExpression codeParam = new CodeParameterDeclarationExpression( paramType, param.Name );
				method.Parameters.Add(codeParam);
			}


			//add "fake" parameters
			CodeParameterDeclarationExpression codeParamDBCon = new CodeParameterDeclarationExpression(typeof(IDataBridge), "dbconnection");
			// The generated fragments from ResolveTableNames call dbconnection.GetTableName, so
			// this parameter name must stay "dbconnection".
			method.Parameters.Add(codeParamDBCon);

			CodeParameterDeclarationExpression codeRecordsAffectedParam = new CodeParameterDeclarationExpression( typeof(int), "recordsaffected");
			// As a C# out parameter, recordsaffected must be assigned by the template body on
			// every path.
			codeRecordsAffectedParam.Direction = FieldDirection.Out;
			method.Parameters.Add(codeRecordsAffectedParam);

			string textToReplace;

			try
			{
				bool validTableNames = true;

				// Each table parameter is expanded through its alias and then reduced to its
				// template before checking. The first bad name is logged and stops the loop. An
				// empty TableNames list counts as valid.
				foreach (string tableParam in _sourceProcedure.TableNames)
				{
					textToReplace = GetFullTableParameter(tableParam);
					validTableNames = ValidTableName(_sourceProcedure.GetTemplateFromTableParameter(textToReplace));
					if (!validTableNames)
					{
						_sourceProcedure.ErrorList.Add(String.Format("Bad Table: {0}", tableParam));
						break;
					}
				}
				// With a bad table no body is generated, but the method with its signature and
				// attributes is still stored in Code below.
				if (validTableNames)
					switch (_sourceProcedure.TypeOfQuery)
					{
						case(StoredProcedure.QueryType.SELECT):
							AddSelectCode(method);
							break;
						case(StoredProcedure.QueryType.INSERT):
							AddInsertCode(method);
							break;
						case(StoredProcedure.QueryType.DELETE):
							AddDeleteCode(method);
							break;
						case(StoredProcedure.QueryType.UPDATE):
							AddUpdateCode(method);
							break;
						case(StoredProcedure.QueryType.CREATE):
							AddCreateCode(method);
							break;
					}
				// Code is only set when no exception escaped the body-building step; a thrown
				// lookup failure leaves Code unchanged.
				_sourceProcedure.Code = method;
			}
			catch(Exception ex)
			{
				// The exception message is only logged when the procedure still reports itself
				// Valid.
				if (_sourceProcedure.Valid)
					_sourceProcedure.ErrorList.Add(String.Format("Exception thrown: {0}", ex.Message));
			}
		}

		/// <summary>
		/// Generates code for a SELECT statement.
		/// </summary>
		/// <param name="method">Method to attach the code to.</param>
		private void AddSelectCode(CodeMemberMethod method)
		{
			string selectFields = "";
			StringCollection fieldsList = _sourceProcedure.SelectFields;

			// For "*" or an empty list no field statements are generated, and the template
			// receives an empty string.
			if (fieldsList.Count > 0 && fieldsList[0] != "*")
			{
				foreach(string field in fieldsList)
				{
					// Called only for its check: an unknown field is logged and throws, which
					// aborts generation through the catch in GenerateCode.
					GetVerifiedFieldInfo(field);
					// A field qualified by one of the table names gets that prefix replaced by the
					// table's parameter form; other fields pass through unchanged.
					string parameterizedField = GetParameterizedField(_sourceProcedure.TableNames, field);
					selectFields += String.Format("selectFields.Add(\"{0}\");\r\n", parameterizedField);
				}
			}

			bool strictCount = false;

			// strictCount comes back true only for COUNT with an empty WHERE clause.
			string aggregateFunction = GetAggregateFunction(_sourceProcedure.TableNames, fieldsList, ref strictCount);

			string lockAction = "LockAction.None";
			switch (_sourceProcedure.Lock)
			{
				case(StoredProcedure.LockAction.Lock):
					lockAction = "LockAction.Lock";
					break;
				case(StoredProcedure.LockAction.Unlock):
					lockAction = "LockAction.Unlock";
					break;
			}
			ArrayList paramTableNames = new ArrayList();
			foreach (string tableName in _sourceProcedure.TableNames)
				paramTableNames.Add(_sourceProcedure.GetParameterFromTableParameter(tableName));
			// The parameter form of every table, comma-joined, fills placeholder {0} of the
			// template.
			string paramDelim = String.Join(",", (string[]) paramTableNames.ToArray(typeof(string)));
			// Array position i replaces {i} in the template: {0} tables, {1} WHERE, {2} field
			// list, {3} aggregate, {4} parameter hash, {5} ORDER BY, {6} DISTINCT, {7} strict
			// count, {8} lock, {9} table aliases, {10} field aliases, {11} table name resolution.
			AddMethodText(method, "Sage.Data.CRE.Relational.SelectProcedure.txt",
				new string[] { 
												 paramDelim,
												 BreakupWhereClause(xSQLParser.TranslateWhereClause(_sourceProcedure)),
												 selectFields,
												 aggregateFunction,
												 GetParameterHash(),
												 "\"" + _sourceProcedure.OrderByClause + "\"",
												 _sourceProcedure.Distinct?"true":"false",
												 strictCount?"true":"false",
												 lockAction,
												 GetTableAliasHash(),
												 GetFieldAliasHash(),
												 ResolveTableNames()});
		}
		
		/// <summary>
		/// Generates code for a CREATE DATASET statement
		/// </summary>
		private void AddCreateCode(CodeMemberMethod method)
		{
			// CREATE substitutes only {0} file name, {1} dictionary name and {2} file code.
			AddMethodText(method, "Sage.Data.CRE.Relational.CreateProcedure.txt", 
				new string[] {	_sourceProcedure.FileName,
							  _sourceProcedure.DictionaryName,
							  _sourceProcedure.FileCode });
		}

		/// <summary>
		/// Generates code for an INSERT statement
		/// </summary>
		private void AddInsertCode(CodeMemberMethod method)
		{
			string insertValues = "";
			// FieldNames and FieldValues are read in parallel by index, one insertValues statement
			// per field.
			for(int i = 0; i < _sourceProcedure.FieldNames.Count; i++)
			{
				// An unknown field throws here, so every field is checked before any template is
				// loaded.
				ITSFieldInfo fieldInfo = GetVerifiedFieldInfo(_sourceProcedure.FieldNames[i].ToString());
				
				// Trace for 'O''Brien "x"': escaping gives 'O''Brien \"x\"', swapping the outer
				// quotes gives "O''Brien \"x\"", and collapsing '' gives "O'Brien \"x\"", a valid
				// C# literal.
				string fieldValue = EscapeQuotedLiteral(_sourceProcedure.FieldValues[i].ToString());

				if (fieldValue.Length > 0)
				{
					if (fieldValue[0] == '\'')
					{
						fieldValue = fieldValue.Remove(0, 1);
						fieldValue = fieldValue.Insert(0, "\"");
					}
					if (fieldValue[fieldValue.Length - 1] == '\'')
					{ 
						fieldValue = fieldValue.Remove(fieldValue.Length - 1, 1);
						fieldValue = fieldValue.Insert(fieldValue.Length, "\"");
					}

					fieldValue = fieldValue.Replace("''", "'");
				}

				// DateTime fields go through Convert.ToDateTime, with a null/DBNull pass-through
				// when the value is a parameter. All other fields are cast to the field's type,
				// e.g. insertValues.Add("Qty",(System.Int32)5).
				switch (fieldInfo.DataType.ToString())
				{
					case("System.DateTime"):
						if (StoredProcedure.IsParam(fieldValue))
							insertValues += String.Format("insertValues.Add(\"{0}\",{1} == null || {1} is DBNull?{1}:System.Convert.ToDateTime({1}));\r\n", _sourceProcedure.FieldNames[i], fieldValue );
						else
							insertValues += String.Format("insertValues.Add(\"{0}\",System.Convert.ToDateTime({1}));\r\n", _sourceProcedure.FieldNames[i], fieldValue );
						break;
					default:
						insertValues += String.Format("insertValues.Add(\"{0}\",({2}){1});\r\n", _sourceProcedure.FieldNames[i], fieldValue, fieldInfo.DataType.ToString() );
						break;
				}
			}
			ArrayList paramTableNames = new ArrayList();
			foreach (string tableName in _sourceProcedure.TableNames)
				paramTableNames.Add(_sourceProcedure.GetParameterFromTableParameter(tableName));
			string paramDelim = String.Join(",", (string[]) paramTableNames.ToArray(typeof(string)));
			// Placeholders: {0} tables, {1} value statements, {2} WHERE, {3} parameter hash, {4}
			// table name resolution, {5} select-back columns.
			AddMethodText(method, "Sage.Data.CRE.Relational.InsertProcedure.txt", 
				new string[] {	paramDelim,
											insertValues,
											BreakupWhereClause(xSQLParser.TranslateWhereClause(_sourceProcedure)),
											GetParameterHash(),
											ResolveTableNames(),
											GetSelectBackColumns()
											});
		}

		/// <summary>
		/// Generates code for an UPDATE statement
		/// </summary>
		private void AddUpdateCode(CodeMemberMethod method)
		{
			string updateValues = "";
			
			// Matches the insert loop, except that a value naming another column is turned into a
			// marker string instead of a literal.
			for(int i = 0; i < _sourceProcedure.FieldNames.Count; i++)
			{
				ITSFieldInfo fieldInfo = GetVerifiedFieldInfo(_sourceProcedure.FieldNames[i].ToString());
				
				string fieldValue = EscapeQuotedLiteral(_sourceProcedure.FieldValues[i].ToString());
				bool forceString = false;

				if (fieldValue.Length > 0)
				{
					if (fieldValue[0] == '\'')
					{
						fieldValue = fieldValue.Remove(0, 1);
						fieldValue = fieldValue.Insert(0, "\"");
					}
					if (fieldValue[fieldValue.Length - 1] == '\'')
					{ 
						fieldValue = fieldValue.Remove(fieldValue.Length - 1, 1);
						fieldValue = fieldValue.Insert(fieldValue.Length, "\"");
					}

					fieldValue = fieldValue.Replace("''", "'");


					// The lookup uses the raw value, before any quote conversion. If it names a
					// field of one of the tables, the value becomes "___ITSFieldInfo___" followed
					// by that field's XML, with double quotes turned into single ones so the
					// literal stays valid.
					ITSFieldInfo extendedFieldInfo = GetFieldObject(_sourceProcedure.TableNames, _sourceProcedure.FieldValues[i].ToString());

					if (extendedFieldInfo != null)
					{
						string fieldXml = extendedFieldInfo.Xml;

						fieldValue = String.Format("\"___ITSFieldInfo___{0}\"", fieldXml.Replace("\"", "'"));
						forceString = true;
					}
				}

				switch (fieldInfo.DataType.ToString())
				{
					case("System.DateTime"):
						if (StoredProcedure.IsParam(fieldValue))
							updateValues += String.Format("updateValues.Add(\"{0}\",{1} == null || {1} is DBNull?{1}:System.Convert.ToDateTime({1}));\r\n", _sourceProcedure.FieldNames[i], fieldValue );
						else
							updateValues += String.Format("updateValues.Add(\"{0}\",System.Convert.ToDateTime({1}));\r\n", _sourceProcedure.FieldNames[i], fieldValue );
						break;
					default:
						// Marker values are cast to string, not to the target field's type.
						if (forceString)
							updateValues += String.Format("updateValues.Add(\"{0}\",({2}){1});\r\n", _sourceProcedure.FieldNames[i], fieldValue, typeof(string).ToString() );
						else
							updateValues += String.Format("updateValues.Add(\"{0}\",({2}){1});\r\n", _sourceProcedure.FieldNames[i], fieldValue, fieldInfo.DataType.ToString() );
						break;
				}
			}

			ArrayList paramTableNames = new ArrayList();
			foreach (string tableName in _sourceProcedure.TableNames)
				paramTableNames.Add(_sourceProcedure.GetParameterFromTableParameter(tableName));
			string paramDelim = String.Join(",", (string[]) paramTableNames.ToArray(typeof(string)));

			// The placeholders are the same as for INSERT, with update statements in {1}.
			AddMethodText(method, "Sage.Data.CRE.Relational.UpdateProcedure.txt", 
				new string[] {	paramDelim,
											updateValues,
											BreakupWhereClause(xSQLParser.TranslateWhereClause(_sourceProcedure)),
											GetParameterHash(),
											ResolveTableNames(),
											GetSelectBackColumns()
											});
		}

		/// <summary>
		/// Generates code for a DELETE statement
		/// </summary>
		private void AddDeleteCode(CodeMemberMethod method)
		{
			ArrayList paramTableNames = new ArrayList();
			foreach (string tableName in _sourceProcedure.TableNames)
				paramTableNames.Add(_sourceProcedure.GetParameterFromTableParameter(tableName));
			string paramDelim = String.Join(",", (string[]) paramTableNames.ToArray(typeof(string)));
			
			// DELETE needs only {0} tables, {1} WHERE, {2} parameter hash and {3} table name
			// resolution.
			AddMethodText(method, "Sage.Data.CRE.Relational.DeleteProcedure.txt", 
				new string[] {	paramDelim,
											BreakupWhereClause(xSQLParser.TranslateWhereClause(_sourceProcedure)),
											GetParameterHash(),
											ResolveTableNames()
											});
		}

		/// <summary>
		/// Only values of two or more characters wrapped in single quotes are escaped; parameters
		/// and numbers come back unchanged.
		/// </summary>
		private static string EscapeQuotedLiteral(string value)
		{
			if (value.Length > 1 && value[0] == '\'' && value[value.Length - 1] == '\'')
				return value.Replace(@"\", @"\\").Replace("\"", @"\""");
			return value;
		}

		private ITSFieldInfo GetVerifiedFieldInfo(string fieldName)
		{
			ITSFieldInfo fieldInfo = GetFieldObject(_sourceProcedure.TableNames, fieldName);
			if (fieldInfo == null)
			{
				// The message is logged before throwing, because GenerateCode's catch adds only
				// the exception text.
				_sourceProcedure.ErrorList.Add(String.Format("Unable to locate field {0} in any of the chosen database tables.", fieldName));
				throw new xSQLCodeGeneratorException("Field not found.");
			}
			return fieldInfo;
		}

		// collect the primary key columns and the select-back columns.
		private string GetSelectBackColumns()
		{
			// Primary-key columns come first, then the other select-back columns. Each line adds a
			// column whose type is resolved by full name through Type.GetType when the generated
			// code runs. The result is empty when both lists are empty.
			List<string> columns = new List<string>();

			foreach (DataColumn pkColumn in _sourceProcedure.SelectBackPrimaryKeyColumns)
				columns.Add(string.Format(CultureInfo.CurrentCulture,
					"selectBackColumns.Columns.Add(\"{0}\", Type.GetType(\"{1}\"));", pkColumn.ColumnName, pkColumn.DataType.FullName));

			foreach (DataColumn Column in _sourceProcedure.SelectBackColumns)
				columns.Add(string.Format(CultureInfo.CurrentCulture,
					"selectBackColumns.Columns.Add(\"{0}\", Type.GetType(\"{1}\"));", Column.ColumnName, Column.DataType.FullName));

			return string.Join("\r\n", columns.ToArray());
		}

		private string ResolveTableNames()
		{
			ArrayList parameterizedTableNames = new ArrayList();
			foreach (string tableParam in _sourceProcedure.TableNames)
			{
				// A table without an alias entry (null) is used as written.
				string translatedTableParam = (_sourceProcedure.TableAliasHash[tableParam] == null)?tableParam:_sourceProcedure.TableAliasHash[tableParam].ToString();
				string tableName = _sourceProcedure.GetRecordTypeFromTableParameter(translatedTableParam);
				string actualTableParameter = StoredProcedure.TranslateParamsForUse(_sourceProcedure.GetParameterFromTableParameter(translatedTableParam));
				// Tables whose record type is empty get no GetTableName line. Each emitted line
				// reassigns the table's parameter variable with the name returned by dbconnection.
				if (tableName.Length > 0)
				{
					parameterizedTableNames.Add(String.Format("{0} = dbconnection.GetTableName({0}, \"{1}\");", actualTableParameter, tableName ));
				}
			}
			return string.Join("\r\n", (string[]) parameterizedTableNames.ToArray( typeof( string) ) );
		}
		private string GetParameterHash()
		{
			string parameterHashes = "";
			foreach(SQLParameter parameter in _sourceProcedure.Parameters)
			{
				// Emits parameterHash.Add("Qty", Qty) for each parameter, so the template can look
				// up argument values by name. The name must match the declared method parameter.
				parameterHashes += String.Format("parameterHash.Add(\"{0}\", {0});\r\n", parameter.Name);
			}
			return parameterHashes;
		}
		private string GetTableAliasHash()
		{
			string aliasHashTableValues = "";
			foreach (string key in _sourceProcedure.TableAliasHash.Keys)
			{
				// Each alias key is mapped to the parameter form of the table it stands for.
				aliasHashTableValues += string.Format("tableAliasHash.Add(\"{0}\", \"{1}\");\r\n", key, _sourceProcedure.GetParameterFromTableParameter(_sourceProcedure.TableAliasHash[key].ToString()));
			}

			return aliasHashTableValues;
		}
		private string GetFieldAliasHash()
		{
			string aliasHashTableValues = "";
			foreach (string key in _sourceProcedure.FieldAliasHash.Keys)
			{
				//do it backwards here, since we want to store the lookup with the prover field name.
				aliasHashTableValues += string.Format("fieldAliasHash.Add(\"{0}\", \"{1}\");\r\n", (string)_sourceProcedure.FieldAliasHash[key], key);
			}
			return aliasHashTableValues;
		}

		private void AddCallingConventionAttribute(CodeMemberMethod method)
		{
			// Only set when a calling convention exists, as the four-argument GenerateCode
			// ensures; its text is placed between quotes as is.
			if (!String.IsNullOrEmpty(_sourceProcedure.CallingConvention))
				method.CustomAttributes.Add(new CodeAttributeDeclaration("StoredProcedureCall", new CodeAttributeArgument(new CodeSnippetExpression("\"" + _sourceProcedure.CallingConvention + "\""))));
		}

		private void AddTableNameAttribute(CodeMemberMethod method)
		{
			// Only the first table's name is recorded in this attribute.
			if (_sourceProcedure.TableNames.Count > 0)
				method.CustomAttributes.Add(new CodeAttributeDeclaration("StoredProcedureTableName", new CodeAttributeArgument(new CodeSnippetExpression("\"" + _sourceProcedure.TableNames[0].ToString() + "\""))));
		}

		private void AddStoredProcedureColumnsAttribute(CodeMemberMethod method)
		{
			// No attribute is added when there are no select fields; otherwise each field is
			// trimmed and quoted, so "*" yields {"*"}.
			if (_sourceProcedure.SelectFields.Count > 0)
			{
				CodeArrayCreateExpression attributeParameters = new CodeArrayCreateExpression(typeof(string), _sourceProcedure.SelectFields.Count);
				foreach (string attribute in _sourceProcedure.SelectFields)
				{
					attributeParameters.Initializers.Add(new CodeSnippetExpression("\"" + attribute.Trim() + "\""));
				}

				method.CustomAttributes.Add(new CodeAttributeDeclaration("StoredProcedureColumns", new CodeAttributeArgument(attributeParameters)));
			}
		}

		private void AddAliasMappingAttributes(CodeMemberMethod method)
		{
			// These form four parallel arrays: per select field, its alias column name and its
			// column with the actual table; per table, the name as written and its actual name.
			// The attribute is added even when both lists are empty.
			CodeArrayCreateExpression aliasColumnNames = new CodeArrayCreateExpression(typeof(string), _sourceProcedure.SelectFields.Count);
			CodeArrayCreateExpression aliasColumnTableFormat = new CodeArrayCreateExpression(typeof(string), _sourceProcedure.SelectFields.Count);
			CodeArrayCreateExpression aliasTableNames = new CodeArrayCreateExpression(typeof(string), _sourceProcedure.TableNames.Count);
			CodeArrayCreateExpression actualTableNames = new CodeArrayCreateExpression(typeof(string), _sourceProcedure.TableNames.Count);


			foreach (string attribute in _sourceProcedure.SelectFields)
			{
				aliasColumnNames.Initializers.Add(new CodeSnippetExpression("\"" + GetAliasColumnName(attribute) + "\""));
				aliasColumnTableFormat.Initializers.Add(new CodeSnippetExpression("\"" + TranslateAliasTableForActualTable(attribute) + "\""));
			}

			foreach (string tableName in _sourceProcedure.TableNames)
			{
				aliasTableNames.Initializers.Add(new CodeSnippetExpression("\"" + tableName + "\""));
				actualTableNames.Initializers.Add(new CodeSnippetExpression("\"" + GetActualTableName(tableName) + "\""));
			}

			method.CustomAttributes.Add(new CodeAttributeDeclaration("StoredProcedureAliasInformationAttribute", 
				new CodeAttributeArgument(aliasColumnNames), 
				new CodeAttributeArgument(aliasColumnTableFormat), 
				new CodeAttributeArgument(aliasTableNames),
				new CodeAttributeArgument(actualTableNames)));
		}

		/// <summary>
		/// This translates the column name from one with the alias table name to one with the actual table name.
		/// This is done so non-alias select-back sqls can use the column names to determine the actual table name
		/// and strip away the alias.
		/// </summary>
		/// <param name="column">A column name being used in the select clause.</param>
		private string TranslateAliasTableForActualTable(string column)
		{
			// Example: "c.Name" with alias c mapped to Customers gives "Customers.Name"; an
			// unqualified name comes back unchanged.
			string[] splitColumn = column.Split('.');	// 0 = table name, 1 = column name
			if (splitColumn.Length == 1)
				return column;
			else if (splitColumn.Length == 2)
			{
				return string.Format("{0}.{1}", 
														_sourceProcedure.TableAliasHash.ContainsKey(splitColumn[0])? _sourceProcedure.TableAliasHash[splitColumn[0]]: splitColumn[0], 
														splitColumn[1]);
			}
			else
			{
				// A name with two or more dots throws. This runs from AddAliasMappingAttributes,
				// outside GenerateCode's try, so it reaches the caller.
				throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// This returns the actual table name for the passed in table 
		/// name (which could be an alias).
		/// </summary>
		/// <param name="table">The table name, this can be an alias.</param>
		private string GetActualTableName(string table)
		{
			string tableFormat = table;
			if (_sourceProcedure.TableAliasHash.Contains(table))
				tableFormat = _sourceProcedure.TableAliasHash[table].ToString();
			return tableFormat;
		}

		/// <summary>
		/// This returns the alias table name for the passed in column name.
		/// </summary>
		/// <param name="column">A column name, this should have an alias table as the prefix.</param>
		private string GetAliasColumnName(string column)
		{
			string columnName = column;
			// This is a reverse lookup over all keys; if several keys map to the same column, the
			// one enumerated last wins.
			foreach (string key in _sourceProcedure.FieldAliasHash.Keys)
			{
				if (_sourceProcedure.FieldAliasHash[key].ToString() == column)
					columnName = key;
			}
			return columnName;
		}

		private void AddOriginalQueryAttribute(CodeMemberMethod method)
		{
			// Backslashes and double quotes are escaped so the raw query can sit inside a C#
			// string literal.
			string queryText = _sourceProcedure.RawText.Replace(@"\", @"\\").Replace("\"", @"\""");

			// break this up into chunks, because of the limit on the length of string constants.
			while (queryText.Length > 2000)
			{
				int chunkLength = 2000;
				int trailingSlashes = 0;
				while (trailingSlashes < chunkLength && queryText[chunkLength - 1 - trailingSlashes] == '\\')
					trailingSlashes++;
				// An odd run of trailing backslashes means the cut would split an escape such as
				// \", so the chunk is shortened by one. With one trailing backslash at position
				// 2000, the chunk is 1999 long.
				if (trailingSlashes % 2 == 1)
					chunkLength--;
				string queryTextChunk = queryText.Substring(0, chunkLength);
				method.CustomAttributes.Add(new CodeAttributeDeclaration("StoredProcedureOriginalQuery", new CodeAttributeArgument(new CodeSnippetExpression("\"" + queryTextChunk + "\""))));
				queryText = queryText.Substring(chunkLength);
			}

			// The remainder, up to 2000 characters and possibly empty, always becomes the last
			// attribute.
			method.CustomAttributes.Add(new CodeAttributeDeclaration("StoredProcedureOriginalQuery", new CodeAttributeArgument(new CodeSnippetExpression("\"" + queryText + "\""))));
		}

		/// <summary>
		/// Adds lines of static text from embedded text files into the current method's set of statements.
		/// This allows for a much more readable set of functions which are customizable for every different
		/// type of SQL query.
		/// </summary>
		/// <param name="method">Method to attach the code to.</param>
		/// <param name="streamid">Name of the embedded resource in this assembly that holds the method text.</param>
		/// <param name="replacements">Optional set of strings to keyword replace in the resource text. To be used to help 
		/// replace class names with real namespace information, and generate type names.</param>
		private void AddMethodText(CodeMemberMethod method, string streamid, object[] replacements)
		{
			Stream resourceStream;
			TextReader stringReader;
			string textToLoad;

			// A resource name that is not found yields a null stream and the StreamReader
			// constructor throws. Inside GenerateCode that ends up as a logged exception.
			using (resourceStream = GetType().Assembly.GetManifestResourceStream(streamid))
			using (stringReader = new StreamReader(resourceStream))
				textToLoad = stringReader.ReadToEnd();
			if (replacements != null)
			{
				// Placeholders are replaced in index order across the whole text, so a replacement
				// that itself contains a later token such as {3} would be substituted again.
				for (int i = 0; i < replacements.Length; i++)
					textToLoad = textToLoad.Replace("{" + i.ToString() + "}", replacements[i].ToString());
			}
			// The loaded text is added as one raw snippet statement, so CodeDom does not check it.
			CodeSnippetStatement methodtext = new CodeSnippetStatement(textToLoad);
			method.Statements.Add(methodtext);
		}
		private string GetAggregateFunction(ArrayList tableNames, StringCollection selectFields, ref bool strictCount)
		{
			strictCount = false;
			string aggregateFunction = "";

			// Errors here are only logged: the aggregate string stays empty and generation
			// continues.
			if (_sourceProcedure.Aggregate != StoredProcedure.AggregateFunction.NONE)
			{
				switch (_sourceProcedure.Aggregate)
				{
					case(StoredProcedure.AggregateFunction.AVG):
					case(StoredProcedure.AggregateFunction.MAX):
					case(StoredProcedure.AggregateFunction.MIN):
					case(StoredProcedure.AggregateFunction.SUM):
						if(selectFields.Count == 0)
						{
							_sourceProcedure.ErrorList.Add(String.Format("{0} requires a field over which it may perform its function.", _sourceProcedure.Aggregate.ToString()));
							break;
						}
						// AVG, MAX, MIN and SUM always work on the first select field.
						string field = selectFields[0];
						ITSFieldInfo fieldInfo = GetFieldObject(tableNames, field);

						if (fieldInfo == null)
						{
							_sourceProcedure.ErrorList.Add(String.Format("{0} requires a field over which it may perform its function. {1} is not a valid field.", _sourceProcedure.Aggregate.ToString(), field));
							break;
						}

						bool isAvgOrSum = _sourceProcedure.Aggregate == StoredProcedure.AggregateFunction.SUM || _sourceProcedure.Aggregate == StoredProcedure.AggregateFunction.AVG;
                        // SUM and AVG accept only double, int, short, ushort, uint and float
                        // fields; for example a decimal or long field is rejected. MAX and MIN
                        // accept any type.
                        if (isAvgOrSum && 
                            fieldInfo.DataType != typeof(double) && 
                            fieldInfo.DataType != typeof(int) && 
                            fieldInfo.DataType != typeof(short) && 
                            fieldInfo.DataType != typeof(ushort) && 
                            fieldInfo.DataType != typeof(uint) &&
                            fieldInfo.DataType != typeof(float))
                        {
							_sourceProcedure.ErrorList.Add(String.Format("{0} is not a valid type. {1} cannot be used with {2}.", fieldInfo.DataType, field, _sourceProcedure.Aggregate.ToString()));
							break;
						}
						aggregateFunction = String.Format("Aggregates.{0}(returnvalue, (string)selectFields[0]);", _sourceProcedure.Aggregate.ToString());
						break;
					case(StoredProcedure.AggregateFunction.COUNT):
						aggregateFunction = "Aggregates.COUNT(returnvalue);";
						// COUNT never logs errors, and strictCount is true only when there is no
						// WHERE clause.
						strictCount = _sourceProcedure.WhereClause.Length == 0;
						break;
				}
			}
			return aggregateFunction;
		}

		private bool ValidTableName(string table)
		{
			bool validTable = false;
			try
			{
				//first, we look for the relational sql statements
				if (_dbConnection.ValidTableName("SYSTEM_DCT_FILE_DEFS"))
				{
					//first let's try and use the sql string to see if we get a match.
					validTable = _dbConnection.ValidTableName(table);
					if (!validTable)
					{
						int rowsPending = 0;

						// if this doesn't work, then we need to translate the sql and do the old rewrite.
						DataSet dsResults = SystemStoredProcedures.sp_getDataTableNames(_dbConnection, out rowsPending);

						DataRow[] tables = dsResults.Tables[0].Select(String.Format("TableNames='{0}'", table));
						// Exactly one matching row is required, so no match or duplicate matches
						// both count as invalid.
						validTable = tables.Length == 1;
					}
				}
				else
				{
					validTable = _dbConnection.ValidTableName(table);
				}
			}
			catch
			{
				// Any exception, including one from the lookup procedure or the row filter, makes
				// the table invalid.
				validTable = false;
			}
			return validTable;
		}

		// the first format of this call is used for parameterized strings which have a table name attached.
		// We need to break the fields into something that can be compared against the live data structure, and
		// isolate the fieldname from the table name.
		private ITSFieldInfo GetFieldObject(ArrayList tables, string field)
		{
			ITSFieldInfo fieldInfo = null;
			// Tables are tried in order and the first non-null result wins. Because field is
			// passed by ref, a prefix stripped on one table stays stripped for later tables.
			foreach(string table in tables)
			{
				string templateTable = "";

				if (GetFieldAndTable(table, ref field, out templateTable))
				{
					fieldInfo = GetFieldObject(templateTable, field);	
					if (fieldInfo != null)
						break;
				}
			}
			return fieldInfo;
		}

		private ITSFieldInfo GetFieldObject(string table, string field)
		{
			ITSFieldInfo fldInfo = null;

			// With SYSTEM_DCT_FILE_DEFS present, exceptions from the bridge lookup are swallowed
			// and the schema procedure is used as a fallback. Otherwise the bridge is asked
			// directly and its exceptions propagate.
			if (_dbConnection.ValidTableName("SYSTEM_DCT_FILE_DEFS"))
			{
				try
				{
					//first we need to verify that this field is valid via the data dictionary
					fldInfo = _dbConnection.GetFieldObject( table, field );
				}
				catch{}

				if (fldInfo == null)
				{
					//second, we see if this field exists as a real table field.
					int rowsPending = 0;
					DataSet dsResults = SystemStoredProcedures.sp_getFieldSchemaData(table, "SYSTEM", field, _dbConnection, out rowsPending);
					// No schema row means no field; otherwise only the first row's values are
					// copied into a new TSFieldInfo.
					if (dsResults.Tables[0].Rows.Count == 0)
						return null;
					DataRow row = dsResults.Tables[0].Rows[0];

					TSFieldInfo fieldData = new TSFieldInfo();
					fieldData.DataType = (Type)row["DataType"];
					fieldData.Description = (string)row["ColumnDescription"];
					fieldData.FieldNumber = (int)row["FieldId"];
					fieldData.Name = (string)row["ColumnName"];
					fldInfo = fieldData;

				}
			}
			else
			{
				fldInfo = _dbConnection.GetFieldObject( table, field );
			}

			return fldInfo;

		}

		private bool GetFieldAndTable(string table, ref string field, out string templateTable)
		{
			// The template name is resolved, then expanded through the alias table and resolved
			// again at the end.
			templateTable = _sourceProcedure.GetTemplateFromTableParameter(table);

			bool fieldHasTable = field.IndexOf(".") != -1;	
			bool thisIsTheCorrectTable = field.StartsWith(string.Format("{0}.", table), StringComparison.Ordinal);
			if (thisIsTheCorrectTable )
				field = field.Remove(0, table.Length + 1);
		
			templateTable = GetFullTableParameter(templateTable);
			templateTable = _sourceProcedure.GetTemplateFromTableParameter(templateTable);

			// Returns true for an unqualified field (any table may hold it) or for one prefixed by
			// this table, whose prefix is removed. Example with table "c": "c.Name" gives true and
			// "Name", "o.Total" gives false, and "Name" gives true.
			return (fieldHasTable && thisIsTheCorrectTable)?true:!fieldHasTable;
		}

		private string GetParameterizedField(ArrayList tableNames, string field)
		{
			string parameterizedField = field;

			// The first table whose name prefixes the field wins; unqualified or unmatched fields
			// come back unchanged.
			foreach (string table in tableNames)
			{
				string templateTable = _sourceProcedure.GetParameterFromTableParameter(table);
				
				bool thisIsTheCorrectTable = field.StartsWith(string.Format("{0}.", table), StringComparison.Ordinal);
				if (thisIsTheCorrectTable)
				{
					parameterizedField = String.Format("{0}.{1}", templateTable, field.Remove(0, table.Length + 1));
					break;
				}
			}
			return parameterizedField;
		}


		/// <summary>
		/// This function takes certain tableParameters that can have unique aliases, Example:
		/// sp_viewModulus(configItemAccounts)(SampleBcAccount).
		/// </summary>
		private string GetFullTableParameter(string table)
		{
			// A table without an alias entry is returned as is.
			if (_sourceProcedure.TableAliasHash[table] != null)
				return _sourceProcedure.TableAliasHash[table].ToString();
			return table;
		}

		private string BreakupWhereClause(string whereClause)
		{
			string value = "";
			string whereClauseBreak = whereClause;
			int currentLength = whereClauseBreak.Length;
			// Clauses over 1980 characters are emitted as concatenated 990-character literals. A
			// 2500-character clause gives "990 chars"+ followed by "1510 chars".
			while (currentLength > 1980)
			{
				string whereFragment = whereClauseBreak.Substring(0, 990);
				if (whereFragment.Length != 0)
					value += String.Format("\"{0}\"+\r\n", whereFragment);
				whereClauseBreak = whereClauseBreak.Substring(990);
				currentLength = whereClauseBreak.Length;
			}
			if (whereClauseBreak.Length != 0)
				value += String.Format("\"{0}\"", whereClauseBreak);

			// For an empty clause, value is empty: this step makes it a single quote, and the next
			// step, seeing length 1, closes it to the empty literal "".
			if (!value.StartsWith("\""))
				value = "\"" + value;
			if (!value.EndsWith("\"") || value.Length == 1)
				value += "\"";

			return value;
		}
	}
}
