using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Reflection;

namespace Sage.Data.CRE
{
	/// <summary>
	/// Summary description for xSQLParser.
	/// This parser reads the xSQL stored procedures and generates a 
	/// stored proecedure object that is used by the query processor.
	/// </summary>
	sealed class xSQLParser
	{
		private ArrayList _storedProcedures = new ArrayList();  // a list of processed procedures
		
		public xSQLParser()
		{
		}

		public ArrayList Parse(string storedProcedures)
		{
			//Rough logic;
			// broken down procedures by blank lines
			// find comments
			// put them in current store procedure.
			string[] procs = storedProcedures.Split(new char[]{'\n'});
			string currentProc = string.Empty;
			string originalText = string.Empty;
			string currentComment = string.Empty;

			foreach (string eachLine in procs)
			{
				string trimmedLine = eachLine.Trim();

				if (trimmedLine.StartsWith("--"))
				{
					// still accumulating comments
					currentComment += trimmedLine + "\r\n";
				}
				else
				{
					if (trimmedLine.Length > 0)
					{
						// reading a procedure
						currentProc += " " + trimmedLine;
						originalText += String.Format("\n{0}", eachLine);
					}
					else
					{
						// terminating a procedure
						CleanAndAddRawProcedure( currentProc, originalText, currentComment );
						currentProc = string.Empty;
						currentComment = string.Empty;
						originalText = string.Empty;
					}
				}
			}
			CleanAndAddRawProcedure( currentProc, originalText, currentComment );

			return _storedProcedures;
		}

		private void CleanAndAddRawProcedure( string currentProc, string originalText, string commentBlock )
		{
			if (currentProc.Length == 0)
				return;

			if( commentBlock.EndsWith( "\r\n" ) ) // get rid of trailing returns from the comment
				commentBlock = commentBlock.Substring(0, commentBlock.Length - 2);
			else if( commentBlock.EndsWith( "\n" ) )
				commentBlock = commentBlock.Substring(0, commentBlock.Length - 1);

			currentProc = currentProc.Replace("\r"," "); // remove returns
			originalText = originalText.Replace("\r",""); // remove returns
			currentProc = currentProc.Replace("\t"," "); // replace tabs
			StoredProcedure newProc = new StoredProcedure();
			currentProc = currentProc.TrimStart();
			newProc.CommentBlock = commentBlock;
			newProc.RawText = currentProc;
			newProc.OriginalText = originalText;

			Parse(newProc);
			_storedProcedures.Add(newProc);
		}

		private void Parse(StoredProcedure p)
		{
			//Logic
			// get the name & parameters
			// check to see if it's a select select statement
			// check to see if it's an update statement
			// check to see if it's a delete statement
			// check to see if it's an insert statement

			GetName(p);
			GetParameters(p);
			GetSelectValue(p);
			if (p.TypeOfQuery == StoredProcedure.QueryType.NONE)
				IsUpdateQuery(p);
			if (p.TypeOfQuery == StoredProcedure.QueryType.NONE)
				IsDeleteQuery(p);
			if (p.TypeOfQuery == StoredProcedure.QueryType.NONE)
				IsInsertQuery(p);
			if (p.TypeOfQuery == StoredProcedure.QueryType.NONE)
				IsCreateQuery(p);
			GetWhereLogic(p);

			if (p.Name.Length == 0)
				p.ErrorList.Add("StoredProcedure is missing name. Syntax is [CREATE PROCEDURE spName (@Param1 dataType[(size)], @Param2 dataType[(size)]) AS] SELECT|UPDATE|DELETE|INSERT");

			if (p.TypeOfQuery == StoredProcedure.QueryType.NONE)
				p.ErrorList.Add(String.Format("Illformed query: {0}\r\n. SQL parser cannot parse the query. Syntax is [CREATE PROCEDURE spName (@Param1 dataType[(size)], @Param2 dataType[(size)]) AS] SELECT|UPDATE|DELETE|INSERT", p.RawText));

			// Check that fields specify a table name if more than one table specified
			CheckFieldsForTableName(p);

			// Check for unsupported fields in the where clause, such as notes link
			CheckWhereClauseForUnsupportedFields( p );
		}

		private void CheckWhereClauseForUnsupportedFields(StoredProcedure p)
		{
			if( p.WhereClause.Contains( DataProviderConstants.NOTES ) || p.WhereClause.Contains( DataProviderConstants.LINKS ) )
				p.ErrorList.Add(ProviderResources.InvalidNotesLinksFieldUsageInWhereClause);
		}

		private void CheckFieldsForTableName(StoredProcedure p)
		{
			if (p.TypeOfQuery == StoredProcedure.QueryType.SELECT)
			{
				// Do this check only for select statements where field names are returned
				// need to check where clause and select fields.
				string filters = TranslateWhereClause(p);
				ArrayList tokens = Tokenizer.Tokenize(filters);
				ArrayList fieldNames = GetFieldNamesFromTokens(tokens);

				StringCollection selectFields = p.SelectFields;
				foreach (string f in selectFields)
					fieldNames.Add(f);

				foreach (string f in fieldNames)
				{
					bool copmoundtableExists = (p.TableNames.Count > 1);
					// ignore select *
					if (f != "*")
					{
						bool fail = copmoundtableExists;

						foreach (string t in p.TableNames)
						{
							// if the table is a unique param version name get the real name
							string tableName = p.GetParameterFromTableParameter(t);

							if ((f.ToLower().StartsWith(String.Format(CultureInfo.CurrentCulture, "{0}.", tableName.ToLower()))) ||
								(f.ToLower().StartsWith(String.Format(CultureInfo.CurrentCulture, "{0}.", t.ToLower()))))
							{
								fail = !copmoundtableExists;
								// allow if they allow * in a compound table
								// otherwise fail
								if (copmoundtableExists && f.EndsWith("*"))
								{
									p.ErrorList.Add(String.Format(CultureInfo.CurrentCulture, ProviderResources.TableStarFormatNotSupported, f));
									break;
								}
								break;
							}
						}
						if (fail)
						{
							// no table names match
							p.ErrorList.Add(String.Format(CultureInfo.CurrentCulture, ProviderResources.FieldNameMissingTableQualifier, f));
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// sets the procedure name from the raw procedure text
		/// </summary>
		/// <param name="rawProc">the procedure holding the whole procedure text</param>
		private void GetName(StoredProcedure rawProc)
		{
			//CREATE PROCEDURE spGetCompanies(@Name string) AS
		
			// extract out the procedure name

			Regex r = new Regex( @"(?i)CREATE[\s]+PROCEDURE[\s]+(?'name'[a-zA-Z0-9_]*)[\s]*\(.*\)[\s]*AS");
	
			Match m = r.Match( rawProc.RawText );
			if (m.Success)
				rawProc.Name = m.Groups["name"].Value;

		}

		private string[] ExamineInsertValues(string[] names, string rawValues)
		{
			ArrayList valuaList = new ArrayList();

			Regex r2 = new Regex("(?'value'\'.*?\'[\\s]*,)|(?'value'\\\".*?\\\"[\\s]*,)|(?'value'[^,\"\']*?[\\s]*,)|(?'value'\'.*?\'[\\s]*)|(?'value'\\\".*?\\\"[\\s]*)|(?'value'[^,\"\']*[\\s]*)");
			MatchCollection valsMatches = r2.Matches(rawValues);
			foreach (Match match in valsMatches)
			{
				string val = match.Groups["value"].Value;
				if (val.EndsWith(","))
					val = val.Remove(val.Length - 1);
				val = val.Trim();
				if (val.Length > 0)
					valuaList.Add(val);
			}
			return (string[])valuaList.ToArray(typeof(string));
		}

		private void GetParameters(StoredProcedure rawProc)
		{
			//CREATE PROCEDURE spGetCompanies(@Name string) AS
		
			Regex r = new Regex( @"(?i)\((?'preamble'.*)\)[\s]*AS");
	
			Match m = r.Match( rawProc.RawText );
			if (m.Success)
			{
				// extract out the procedure parameters

				// make sure the raw proc has the preamble
				string preamble = m.Groups["preamble"].Value;

				string[] fields = preamble.Split(new char[]{','});

				foreach( string s in fields )
				{
					if (s.Length > 0)
					{
						SQLParameter smallField = new SQLParameter();
						if (!smallField.Initialize( s ))
							rawProc.ErrorList.Add( String.Format("Parameter format is invalid for param {0}.  Format is @ParamName datatype[(size)]", s));
						rawProc.Parameters.Add( smallField );
					}
				}
			}
		}

		private ArrayList ParseOutTables(string[] tables, StoredProcedure rawProc)
		{
			ArrayList newTableList = new ArrayList();
			// loop through array removing the @
			foreach (string t in tables)
			{
				string tableName = t.Trim();

				// skip the file name;
				if (tableName.StartsWith("@@"))
					tableName = tableName.Remove(0,1);
				else if (tableName.StartsWith("@"))
				{
					tableName = tableName.Remove(0,1);
					// ok we've got a table parameter
					tableName = "__param" + tableName; // put the magic prefix on the table names
					string template = rawProc.GetTemplateFromTableParameter(tableName);
					if ((template == tableName) || (template.Length == 0))
						rawProc.ErrorList.Add("Parameterized table is not in the correct format.  Format is \"@parameter<templatetable>\"");
				}
				newTableList.Add(tableName.Trim());
			}
			return newTableList;
		}

		private void GetTableAliases(StoredProcedure rawProc)
		{
			Regex r = new Regex(@"(?i)(?'original'.*)[\s]+AS[\s]+(?'alias'.*)");
			ArrayList tempTableNames = new ArrayList();

			// go through all the table names and extract any alias information.
			foreach (string t in rawProc.TableNames)
			{
				// see if they used the format Table1 as T1
				Match m = r.Match(t);

				// if they did, take the original table name and make it alias as the alias
				if (m.Success)
				{
					string original = m.Groups["original"].Value.Trim();
					string aliasName = m.Groups["alias"].Value.Trim();

					// save it in our hash
					rawProc.TableAliasHash.Add(aliasName, original); // match the long name with the short name.
					tempTableNames.Add(aliasName); // put the alias name in the list so it can be fetched.
				}
				else
				{
					// not aliased, just add it to the temp list.
					tempTableNames.Add(t);
				}
			}

			// replace the table name array. The aliased ones are now the originals
			// the original ones are now the aliases.
			rawProc.TableNames = tempTableNames;
		}

		private void GetFieldAliases(StoredProcedure rawProc)
		{
			Regex r = new Regex(@"(?i)(?'original'.*)[\s]+AS[\s]+(?'alias'.*)");
			StringCollection tempSelectFields = new StringCollection();

			// go through all the table names and extract any alias information.
			foreach (string f in rawProc.SelectFields)
			{
				// see if they used the format Table1 as T1
				Match m = r.Match(f);

				// if they did, take the original table name and map it to the alias
				if (m.Success)
				{
					string original = m.Groups["original"].Value.Trim();
					string aliasName = m.Groups["alias"].Value.Trim();

					// throw up if user reused the alias.  We can't do that.
					if (rawProc.FieldAliasHash.ContainsKey(aliasName))
						throw new DataException(String.Format("Field alias {0} can only be used once.", aliasName));

					// throw an exception if the fields is aliased more than 1 time.  We can't handle this
					// e.g.   select a as A, b as A OR select a as A, b as B
					if (rawProc.FieldAliasHash.ContainsValue(original))
						throw new DataException(String.Format("Fields cannot be aliased more than once in a query."));

					// save it in our hash
					rawProc.FieldAliasHash.Add(aliasName, original); // match the long name with the short name.
					tempSelectFields.Add(original); // put the original name in the list so it can be fetched.
				}
				else
				{
					// not aliased, just add it to the temp list.
					tempSelectFields.Add(f);
				}
			}

			// replace the table name array. The aliased ones are now the originals
			// the original ones are now the aliases.
			rawProc.SelectFields = tempSelectFields;
		}

		private bool ContainsSubQuery(string whereClause)
		{
			Regex r = new Regex(selectRegularExpression);
			Match m = r.Match(whereClause);
			return m.Success;
		}

		private const string selectRegularExpression = @"(?i)([\s]+|)(?'lock'SELECT AND LOCK |SELECT )[\s]*(?'distinct'DISTINCT |)[\s]*(?'selectfields'.*)[\s]+FROM[\s]+(?'tables'[@<>a-zA-Z0-9_/'\| ,]*)(?'ending'WHERE |ORDER BY )|(?i)([\s]+|)(?'lock'SELECT AND LOCK |SELECT )[\s]*(?'distinct'DISTINCT |)[\s]*(?'selectfields'.*)[\s]+FROM[\s]+(?'tables'[@<>a-zA-Z0-9_/'\| ,]*)|(?i)([\s]+|)(?'lock'UNLOCK)[\s]+(?'tables'[@<>a-zA-Z0-9_/'\|]*)";

		private void GetWhereLogic(StoredProcedure rawProc)
		{
			// possible sql where clauses QR syntax.
			// where clause_risk  sort by column
			// where clause_risk
			// sort by column
			
			Regex r = new Regex(@"(?i)ORDER BY[\s]+(?'orderbyclause'.*)[\s]+SELECT_BACK_COLUMNS[\s]*=[\s]*(?'selectbackcolumns'.*)[\s]+BY[\s]+(?'primaryKeyColumn'.*)" +
				@"|(?i)WHERE[\s]+(?'whereclause'.*)[\s]+ORDER BY[\s]+(?'orderbyclause'.*)[\s]+SELECT_BACK_COLUMNS[\s]*=[\s]*(?'selectbackcolumns'.*)[\s]+BY[\s]+(?'primaryKeyColumn'.*)" +
				@"|(?i)WHERE[\s]+(?'whereclause'.*)[\s]+SELECT_BACK_COLUMNS[\s]*=[\s]*(?'selectbackcolumns'.*)[\s]+BY[\s]+(?'primaryKeyColumn'.*)" +
				@"|(?i)ORDER BY[\s]+(?'orderbyclause'.*)" +
				@"|(?i)WHERE[\s]+(?'whereclause'.*)[\s]+ORDER BY[\s]+(?'orderbyclause'.*)" +
				@"|(?i)WHERE[\s]+(?'whereclause'.*)"
				);

			Match m = r.Match(rawProc.RawText);
			if (m.Success)
			{
				rawProc.WhereClause = m.Groups["whereclause"].Value;
				rawProc.OrderByClause = m.Groups["orderbyclause"].Value;

				// restore the @ for the parameteres
				// if we find one in the where clause replace it with the
				// param name version
				foreach (SQLParameter p in rawProc.Parameters)
				{
					string paramName = p.Name;
					paramName = StoredProcedure.TranslateParamsForDisplay(paramName);
					rawProc.WhereClause = rawProc.WhereClause.Replace(paramName, p.Name);
				}

				if (ContainsSubQuery(rawProc.WhereClause))
					rawProc.ErrorList.Add( ProviderResources.SubqueriesNotSupported );

				// translate backslashes and quotation marks
				rawProc.WhereClause = rawProc.WhereClause.Replace("\\", "\\\\").Replace("\"", "\\\"");
			}
		}

		private void GetSelectValue(StoredProcedure rawProc)
		{
			// extract out the is syntax.
			Regex r = new Regex(selectRegularExpression);
			Match m = r.Match(rawProc.RawText);

			if( m.Success)
			{
				rawProc.TypeOfQuery = StoredProcedure.QueryType.SELECT;
				// got a select procedure -- next get the selection fields and set 
				// them up in the SP object
				rawProc.SelectStatement = m.Groups["selectfields"].Value.Trim();
				string distinct = m.Groups["distinct"].Value.ToUpper();
				string ending = m.Groups["ending"].Value.ToUpper();
				if (distinct == "DISTINCT ")
				{
					rawProc.Distinct = true;
				}

				string lockvalue = m.Groups["lock"].Value.ToUpper();
				if (lockvalue.ToUpper() == "SELECT AND LOCK ")
				{
					rawProc.Lock = StoredProcedure.LockAction.Lock;
				}
				else if (lockvalue.ToUpper() == "UNLOCK")
				{
					rawProc.Lock = StoredProcedure.LockAction.Unlock;
				}

				StringCollection selectFields = new StringCollection();
				string[] fields = rawProc.SelectStatement.Split(new char[]{','});
				// loop through fields and process
				// handle params translation.
				foreach (string f in fields)
				{
					if (f.Trim().Length != 0)
					{
						string s = f.Trim();
						// restore the @ for the parameteres
						// if we find one in the where clause replace it with the
						// param name version
						foreach (SQLParameter p in rawProc.Parameters)
						{
							string paramName = p.Name;
							paramName = StoredProcedure.TranslateParamsForDisplay(paramName);
							s = s.Replace(paramName, p.Name);
						}
						selectFields.Add(s);
					}
				}
				rawProc.SelectFields = selectFields;

				// Get the table names
				string ts = m.Groups["tables"].Value;
				string[] tableNames = ts.Split(new char[]{','});
				rawProc.TableNames = ParseOutTables(tableNames, rawProc);

				GetTableAliases(rawProc);
				GetFieldAliases(rawProc);
			}

			// Check to see if an aggregate function is used.
			// this gets special treatment because of the unusula syntax for parsing it
			// this should be FUNCTION(FIELD)
			CheckForAggregateFunctions(rawProc);
		}

		private string SetupParam(string param, string wrap)
		{
			// handle params
			if (param.Substring(0, 1) == "@")
				return string.Format("__param{0}", param.Remove(0, 1));
			else
				return string.Format("{0}{1}{0}", wrap, param);
		}

		private void CheckForAggregateFunctions(StoredProcedure rawProc)
		{
			Regex r = new Regex(@"(?i)(?'func'.*)\((?'field'.*)\)");

			Match m = r.Match(rawProc.SelectStatement);
			if (m.Success)
			{
				string fields = rawProc.SelectStatement;
				string[] aggregateFields = fields.Split(new char[]{','});
				// aggregate functions should only work on one field
				// if any functions are found the rawProc.SelectStatement should be ONLY the
				// datafield.
				if (aggregateFields.Length > 1)
				{
					rawProc.ErrorList.Add(string.Format("Aggregate functions may only contain 1 parameter and cannot be combined with any other field in the SELECT clause:... {0} ...", rawProc.SelectStatement));
					return;
				}

				string function = m.Groups["func"].Value;
				string innerField = m.Groups["field"].Value;

				rawProc.SelectStatement = innerField;
				rawProc.SelectFields.Clear();
				rawProc.SelectFields.Add(innerField);

				function = function.ToUpper();
				FieldInfo info = rawProc.Aggregate.GetType().GetField(function);
				if (info != null)
				{
					// this should not cause an exception.  We're checking it above.
					rawProc.Aggregate = (StoredProcedure.AggregateFunction)info.GetValue(info);
				}
				else
				{
					rawProc.ErrorList.Add(string.Format("Invalid aggregate function: {0}", function));
				}

				if ((innerField == "*" && rawProc.Aggregate != StoredProcedure.AggregateFunction.COUNT) || innerField.IndexOf(",") != -1)
				{
					rawProc.ErrorList.Add(string.Format("{0} can only take a single argument and * is not allowed.", function));
				}
			}
		}

		private void IsCreateQuery(StoredProcedure rawProc)
		{
			Regex r = new Regex(@"(?i)CREATE FILE[\s]+\""(?'filename'.*)\""[\s]+WITH[\s]+\""(?'settings'.*)\""");

			Match m = r.Match(rawProc.RawText);
			if (m.Success)
			{
				rawProc.TypeOfQuery = StoredProcedure.QueryType.CREATE;
				rawProc.FileName = SetupParam(m.Groups["filename"].Value, "\"");
				string settingsGroup = m.Groups["settings"].Value;
				string[] settings = settingsGroup.Split(new char[]{','});
				rawProc.DictionaryName = SetupParam(settings[0].Trim(), "\"");
				if (settings.Length == 2)
				{
					rawProc.FileCode = SetupParam(settings[1].Trim(), "");
				}
			}
		}

		private void IsUpdateQuery(StoredProcedure rawProc)
		{
			// handle syntax:  UPDATE TABLES SET WHERE SELECT_BACK_COLUMNS=COLUMN1, COLUMN2 BY PRIMARYKEY
			// handle syntax:  UPDATE TABLES SET WHERE
			// handle syntax:  UPDATE TABLES SET
			
			Regex r = new Regex(@"(?i)UPDATE[\s]+(?'tables'[@<>a-zA-Z0-9_/'\| ,]*)[\s]+SET[\s]+(?'setclauses'.*)[\s]+WHERE[\s]+(?'wherefilter'.*)[\s]+SELECT_BACK_COLUMNS[\s]*=[\s]*(?'selectbackcolumns'.*)[\s]+BY[\s]+(?'primaryKeyColumn'.*)" +
				@"|(?i)UPDATE[\s]+(?'tables'[@<>a-zA-Z0-9_/'\| ,]*)[\s]+SET[\s]+(?'setclauses'.*)[\s]+WHERE" +
				@"|(?i)UPDATE[\s]+(?'tables'[@<>a-zA-Z0-9_/'\|,]*)[\s]+SET[\s]+(?'setclauses'.*)");

			Match m = r.Match(rawProc.RawText);
			if (m.Success)
			{
				// got an update procedure -- next get the selection fields and set 
				rawProc.TypeOfQuery = StoredProcedure.QueryType.UPDATE;
				// Get the table names and parse them.
				string ts = m.Groups["tables"].Value;
				string[] tables = ts.Split(new char[]{','});
				rawProc.TableNames = ParseOutTables(tables, rawProc);

				// get the set clauses
				string setClauses = m.Groups["setclauses"].Value;
				// get the selectback columns
				rawProc.SelectBackColumns = GetSelectBackColumns(rawProc, m.Groups["selectbackcolumns"].Value);
				rawProc.SelectBackPrimaryKeyColumns = GetSelectBackColumns(rawProc, m.Groups["primaryKeyColumn"].Value);

				// see how they've setup the clauses
				// the object returned will parse out the set clauses into field names and values.
				ProcessSetFields pf = new ProcessSetFields();
				pf.Execute(setClauses, rawProc);
			}
		}

		private void IsDeleteQuery(StoredProcedure rawProc)
		{
			Regex r = new Regex(@"(?i)DELETE[\s]+FROM[\s]+(?'tablenames'[@<>a-zA-Z0-9_/'\| ,]*)[\s]+WHERE|(?i)DELETE[\s]+FROM[\s]+(?'tablenames'[@<>a-zA-Z0-9_/'\| ,]*)[\s]*");

			Match m = r.Match(rawProc.RawText);
			if (m.Success)
			{
				// got a delete procedure
				rawProc.TypeOfQuery = StoredProcedure.QueryType.DELETE;
				// Get the table names and parse them.
				string ts = m.Groups["tablenames"].Value;
				string[] tables = ts.Split(new char[]{','});
				rawProc.TableNames = ParseOutTables(tables, rawProc);
			}
		}

		private void IsInsertQuery(StoredProcedure rawProc)
		{
			// handle syntax:   INSERT INTO TABLES(COLUMNNAMES) VALUES(DATA) SELECT_BACK_COLUMNS=COLUMN1, COLUMN2 BY PRIMARYKEY
			// handle syntax:	INSERT INTO TABLES(COLUMNNAMES) VALUES(DATA)

			Regex r = new Regex(@"(?i)INSERT[\s]+INTO[\s]+(?'tables'[@<>a-zA-Z0-9_/'\| ,]*)[\s]*\((?'names'.*)\)[\s]*VALUES[\s]*\((?'values'.*)\)[\s]+SELECT_BACK_COLUMNS[\s]*=[\s]*(?'selectbackcolumns'.*)[\s]+BY[\s]+(?'primaryKeyColumn'.*)" +
				@"|(?i)INSERT[\s]+INTO[\s]+(?'tables'[@<>a-zA-Z0-9_/'\| ,]*)[\s]*\((?'names'.*)\)[\s]*VALUES[\s]*\((?'values'.*)\)");
			Match m = r.Match(rawProc.RawText);
			if (m.Success)
			{
				// got an insert procedure -- next get the fields and values
				rawProc.TypeOfQuery = StoredProcedure.QueryType.INSERT;
				// Get the table names and parse them.
				string ts = m.Groups["tables"].Value;
				string[] tables = ts.Split(new char[]{','});
				rawProc.TableNames = ParseOutTables(tables, rawProc);

				// get the selectback columns
				rawProc.SelectBackColumns = GetSelectBackColumns( rawProc, m.Groups["selectbackcolumns"].Value );
				rawProc.SelectBackPrimaryKeyColumns = GetSelectBackColumns(rawProc, m.Groups["primaryKeyColumn"].Value);

				// get the fields
				string fieldNames = m.Groups["names"].Value;
				string[] fields = fieldNames.Split(new char[]{','});
				string fieldValues = m.Groups["values"].Value;
				string[] values = fieldValues.Split(new char[]{','});

				// catch the case where the values contain commas inside quotes
				if (values.Length != fields.Length)
				{
					values = ExamineInsertValues( fields, m.Groups["values"].Value);
				}

				// it may still be wrong
				if (values.Length != fields.Length)
					rawProc.ErrorList.Add("Failed to parse insert query.  Check VALUES syntax, it may be incorrect.");

				// save the fieldnames
				foreach (string f in fields)
				{
					rawProc.FieldNames.Add(f.Trim());
				}
				// handle params
				foreach (string paramValue in values)
				{
					string s = paramValue.Trim();
					// restore the @ for the parameteres
					// if we find one in the where clause replace it with the
					// param name version
					foreach (SQLParameter p in rawProc.Parameters)
					{
						string paramName = p.Name;
						paramName = StoredProcedure.TranslateParamsForDisplay(paramName);
						s = s.Replace(paramName, p.Name);
					}
					rawProc.FieldValues.Add(s);
				}
			}
		}

		/// <summary>
		/// return a list of the columns from the selectback of an update or insert procedure
		/// </summary>
		/// <param name="sp">the procedure that collects format errors</param>
		/// <param name="columns">the selectback column text</param>
		/// <returns></returns>
        public static List<DataColumn> GetSelectBackColumns(StoredProcedure sp, string columns)
		{
			// columns contains something like:
			//  Field1 as Type, Field2 as Integer
			// we need to extract out just field 1 and convert "Type" into a real datatype.
			string[] fields = columns.Split(new char[] { ',' });

            List<DataColumn> returnList = new List<DataColumn>();
			foreach (string field in fields)
			{
			    if (field.Trim().Length > 0)
			    {
                    Match m = _extractSelectBackFields.Match(field);
				    if (!m.Success)
					    sp.ErrorList.Add("Select back column format is incorrect.  Format is: SELECT_BACK_COLUMNS = Column1 as Type, Column2 as Type BY PrimaryKey as Type");
				    else
				    {
					    Type columnType = Type.GetType(string.Format(CultureInfo.CurrentCulture, "System.{0}", m.Groups["type"].Value.Trim()));
					    if (columnType == null)
						    sp.ErrorList.Add(string.Format(CultureInfo.CurrentCulture, "Select back column type {0} is not a valid System type.", m.Groups["type"].Value.Trim()));
					    else
						    returnList.Add(new DataColumn(m.Groups["field"].Value.Trim(), columnType));
				    }
				}
			}

			return returnList;
		}

		/// <summary>
		/// static function to look at a whereclause, and return the clause with table parameters and field aliases resolved.
		/// </summary>
		/// <param name="sp">the procedure whose where clause is in the form ((field1 = "" &amp; field2 = "") || (field1 = "" &amp; field2 = ""))</param>
		/// <returns>the translated where clause.</returns>
		public static string TranslateWhereClause(StoredProcedure sp)
		{
			string filters = sp.WhereClause;

			// s = filters
			// foreach table in tableheader
			//	 newtable = sp.GetParameterFromTableParameter(tableParam)
			//   s = s.replace(tableParam, newTable)
			foreach (string tableParam in sp.TableNames)
			{
				string newTable = sp.GetParameterFromTableParameter(tableParam);
				filters = filters.Replace(tableParam, newTable);
			}

			// process out the aliases
			filters = ReplaceFieldAliases(filters, sp.FieldAliasHash);
			return filters;
		}

		public static string ReplaceFieldAliases(string filters, Hashtable fieldAliasHash)
		{
			string tmpFilter = "";
			ParenRemover pr = new ParenRemover();
			ArrayList tempList = new ArrayList();

			// replace all of the fieldnames
			// if we encounter an aliases we need to process them out.
			ArrayList whereTokens = pr.Process(filters);
			for (int i = 0; i < whereTokens.Count; i++)
			{
				IToken t = (IToken)whereTokens[i];
				// replace any fieldnames or data
				if (t is ElementToken)
				{
					Match m = _extractInformation.Match(t.Text);
					// once I've got all of the pieces. I may want to use them
					if (m.Success)
					{
						string dataFieldName = m.Groups[FIELDNAME].Value;
						string fieldValue = m.Groups[FIELDVALUE].Value;
						string operation = m.Groups[OPERATION].Value.ToUpper();
						string leftQuote = m.Groups[LEFTQUOTE].Value; // quote chars in front of the field value;
						string rightQuote = m.Groups[RIGHTQUOTE].Value; // quote chars behind the field value

						string tablePart = "";
						string newFieldName = "";
						GetOriginalFieldName(dataFieldName, ref tablePart, ref newFieldName, fieldAliasHash);

						string newFieldValue = fieldValue;
						// Check if field value is a field(we don't want to replace anything inside of quotes)
						string rightTablePart = "";
						if (leftQuote.Length == 0 && rightQuote.Length == 0)
						{ 
							GetOriginalFieldName(fieldValue, ref rightTablePart, ref newFieldValue, fieldAliasHash);
						}

						t.Text = string.Format("{0}{1} {2} {5}{3}{4}{6}", tablePart, newFieldName, operation, rightTablePart, newFieldValue, leftQuote, rightQuote);
					}
				}
				tempList.Add(t.Text);
			}
			tmpFilter = string.Join(" ", (string[])tempList.ToArray(typeof(string))).Replace("||", "OR").Replace("&&", "AND");
		
			return tmpFilter;
		}

		private static Regex _extractInformation = new Regex(
			// handle 'NOT LIKE' operator only.
		@"(?i)[\s]*(?'fieldname'.+?)[\s]+(?'operation'NOT LIKE)[\s]+(?'leftquote'[""']?)(?'fieldvalue'.*?)(?'rightquote'[""']?)[\s]*\Z" +
			// handle 'LIKE' operator only.
		@"|[\s]*(?'fieldname'.+?)[\s]+(?'operation'LIKE)[\s]+(?'leftquote'[""']?)(?'fieldvalue'.*?)(?'rightquote'[""']?)[\s]*\Z" +
			// handle normal operators.
		@"|[\s]*(?'fieldname'.+?)[\s]*(?'operation'[<>=]+)[\s]*(?'leftquote'[""']?)(?'fieldvalue'.*?)(?'rightquote'[""']?)[\s]*\Z");

		private static Regex _extractSelectBackFields = new Regex(@"(?i)(?'field'.*)[\s]+AS[\s]+(?'type'\w*)");

		private static string FIELDNAME = "fieldname";
		private static string OPERATION = "operation";
		private static string FIELDVALUE = "fieldvalue";
		private static string LEFTQUOTE = "leftquote";
		private static string RIGHTQUOTE = "rightquote";
		public static Regex ExtractInformation
		{
			get
			{
				return _extractInformation;
			}
		}

		/// <summary>
		/// split a field name into its table part and field part, and replace an alias with the real field name.
		/// </summary>
		/// <param name="fieldName"></param>
		/// <param name="tablePart"></param>
		/// <param name="newFieldName"></param>
		/// <param name="fieldAliasHash"></param>
		private static void GetOriginalFieldName(string fieldName, ref string tablePart, ref string newFieldName, Hashtable fieldAliasHash)
		{
			newFieldName = fieldName;
			tablePart = "";
			string[] parts = newFieldName.Split(new char[] {'.'});
			if (parts.Length > 1)
			{
				newFieldName = parts[1];
				tablePart = string.Format("{0}.", parts[0]);
			}

			// loop through the fieldaliases.  See if one matches the fields we found.
			foreach (string aliasName in fieldAliasHash.Keys)
			{
				string original = fieldAliasHash[aliasName].ToString();
				string[] fieldPart = original.Split(new char[] { '.' });
				if (fieldPart.Length > 1)
					original = fieldPart[1];

				// translate between the alias and the real field name.
				if (string.Compare(aliasName, newFieldName, true) == 0)
				{
					newFieldName = original;
					break;
				}
			}
		}

		public static ArrayList GetFieldNamesFromTokens(ArrayList tokens)
		{
			ArrayList filteredFields = new ArrayList();
			for (int i = 0; i < tokens.Count; i++)
			{
				IToken t = (IToken)tokens[i];
				if (t is ElementToken)
				{
					Match m = _extractInformation.Match(t.Text);
					if (m.Success)
					{
						string fieldName = m.Groups[FIELDNAME].Value;
						filteredFields.Add(fieldName);
					}
				}
			}
			return filteredFields;
		}
	}
}
