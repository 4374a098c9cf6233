using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Collections.Specialized;
using Sage.Data.CRE.Transactional;

namespace Sage.Data.CRE
{
	internal sealed class FilterBuilder
	{
		static string FIELDNAME = "fieldname";
		static string OPERATION = "operation";
		static string FIELDVALUE = "fieldvalue";
		static string LEFTQUOTE = "leftquote";
		static string RIGHTQUOTE = "rightquote";

		static string DESC = " DESC";
		static string ASC = " ASC";

		public enum PushDownOverride {
			NOOVERRIDE,
			PUSHDOWN_OFF,
			PUSHDOWN_ON
		}

		public static bool DescendingSort(string sortClause)
		{
			bool desc = false;

			if(sortClause.Length > 0 && sortClause.Trim().ToUpper().EndsWith(DESC))
			{
				desc = true;
			}

			return desc;
		}

		private static bool SettingSameValues(object oParameter1, object oParameter2, Hashtable htParameters)
		{
			if(GetValue(oParameter1,htParameters) == null)
			{
				return null == GetValue(oParameter2,htParameters);
			}
			else if(GetValue(oParameter2,htParameters) == null)
			{
				return null == GetValue(oParameter1,htParameters);
			}
			else
			{
				return GetValue(oParameter1,htParameters).ToString() == GetValue(oParameter2,htParameters).ToString();
			}
		}

		public static ArrayList AdjustFilters(IDataCursor cursor, ArrayList Tokens, Hashtable parameterHash, 
			ref Hashtable primaryKeys, ref ArrayList localFilters,ref Hashtable values)
		{
			ArrayList PrimaryKeyIndex = new ArrayList(cursor.IndexSchema.GetIndexFieldNames(cursor.Index));
			ArrayList keyQueryTokens = new ArrayList();
			int TokenCount = Tokens.Count;
			for(int i = 0;i<TokenCount;i++)
			{
				IToken tok = (IToken)Tokens[i];
				if(tok is ElementToken)
				{
					Match m = xSQLParser.ExtractInformation.Match(tok.Text);
					if(m.Success)
					{
						string fieldname = m.Groups[FIELDNAME].Value;
						string fieldvalue = m.Groups[FIELDVALUE].Value;
						string operation = m.Groups[OPERATION].Value.ToUpper();

						if(operation != "=")
							throw new DataException("Unable to perform this type of filtering, operations must be '=' only.");

						if(PrimaryKeyIndex.Contains(fieldname.ToUpper()))
						{
							primaryKeys.Add(fieldname,GetValue(fieldvalue,parameterHash));
							ElementToken newtok = (ElementToken)tok.Copy();
							keyQueryTokens.Add(newtok);
							keyQueryTokens.Add(new AndToken());
						}
							//This next condition checks for RecordLevelSecurity and RecordNumberFilter operations
							//because we do not want them copied into the local filters. They need to be processed separately.
						else if(((fieldname == "_RNF_") || (fieldname == "_RLS_") || (fieldname == "_PUSHDOWN_")) && (operation == "="))
						{
							if(operation == "=")
							{
								ElementToken newtok = (ElementToken)tok.Copy();
								keyQueryTokens.Add(newtok);
								keyQueryTokens.Add(new AndToken());
							}
						}
						else if( values != null && values[fieldname] != null && 
							SettingSameValues(fieldvalue,values[fieldname],parameterHash)
							)
						{
							//This is here for backwards compatibility with existing data.
							//Query Values take priority over the static values,
							//but if the query values are duplicates of static
							//values they shouldn't appear as a local filter also
							values.Remove(fieldname);
						}
						else if(((values != null) && (values[fieldname] != null)) || (values == null))
						{
							//We need to rebuild the query element with escape 
							//characters before it is sent off for processing
							string fieldtest = String.Format("{0}{1}{2}",fieldname,operation,fieldvalue);
							ElementToken elem = new ElementToken();
							elem.Text = fieldtest;
							localFilters.Add(elem);
							localFilters.Add(new AndToken());
						}
					}
				}
				else if(tok is OrToken)
					throw new DataException("OR present: Unable to process filters for this query.");
			}
			
			//Remove the last token if its a AND
			if(keyQueryTokens.Count >= 2)
			{
				keyQueryTokens.RemoveAt(keyQueryTokens.Count - 1);
			}
			if(localFilters.Count >= 2)
			{
				localFilters.RemoveAt(localFilters.Count - 1);
			}
			if((keyQueryTokens.Count == 0) && (PrimaryKeyIndex.Count != 0))
				throw new DataException("Unable to perform filtering, primary key information is missing");

			return keyQueryTokens;
		}

		//This method is used with SQL when we've got a where clause of primary keys,
		//and we've got values that we want to filter client side.
		public static bool MeetsFilterCriteria(IDataCursor cursor,ArrayList filters, Hashtable parameterHash, ref Hashtable currentValues)
		{
			bool meetscriteria = true;
			foreach(IToken tok in filters)
			{
				if(tok is ElementToken)
				{
					Match m = xSQLParser.ExtractInformation.Match(tok.Text);
					if(m.Success)
					{
						string fieldname = m.Groups[FIELDNAME].Value;
						string fieldvalue = m.Groups[FIELDVALUE].Value;
						string operation = m.Groups[OPERATION].Value.ToUpper();
						if(cursor.RecordBuffer[fieldname] == DBNull.Value)
						{
							int i = cursor.RecordBuffer.FieldSchema.GetFieldNum(fieldname);
							Type type = cursor.RecordBuffer.FieldSchema.GetFieldType(i);
							if(type == typeof(DateTime))
							{
								object param = GetValue(fieldvalue, parameterHash);
								if(param != DBNull.Value && param != null)
									meetscriteria = false;
								//If only the other side is DBNull, there's no way for them to match
							}
							else
							{
								//Only DateTime fields may translate to DBNull.
								CultureInfo culture = CultureInfo.CurrentCulture;
								throw new DataException(String.Format(culture, "Unexpected translation to DBNull: {0}->DBNull is not allowed.", type.Name));
							}
						}
						else
						{
							object original = SpecialConvert.ChangeType(cursor.RecordBuffer[fieldname], cursor.RecordBuffer[fieldname].GetType());
							//Convert the filter to the type of the field
							object value = SpecialConvert.ChangeType(GetValue(fieldvalue, parameterHash), cursor.RecordBuffer[fieldname].GetType());
							if(!original.Equals(value))
							{
								meetscriteria = false;
							}
						}
						currentValues.Add(fieldname,cursor.RecordBuffer[fieldname]);
					}
				}
			}
			return meetscriteria;
		}

		public static bool KeyedQuery(IDataCursor cursor, ArrayList tokens, Hashtable values)
		{
			bool success = true;
			ArrayList PrimaryKeyIndex = new ArrayList(cursor.IndexSchema.GetIndexFieldNames(cursor.Index));
			foreach(IToken tok in tokens)
			{
				if(tok is ElementToken)
				{
					Match m = xSQLParser.ExtractInformation.Match(tok.Text);
					if(m.Success)
					{
						string fieldname = m.Groups[FIELDNAME].Value;

						if(PrimaryKeyIndex.Contains(fieldname.ToUpper()))
						{
							//This is here for backwards compatibility with existing data.
							//this behavior is consistent with the standard FilterBuilder.
							//Query Values take priority over the static values,
							//but if the query values are duplicates of static
							//values they shouldn't appear as a local filter also
							if(values != null && values[fieldname] != null)
							{
								success = false;
								break;
							}
							else
								PrimaryKeyIndex.Remove(fieldname.ToUpper());
						}
					}
				}
				else if(tok is OrToken)
				{
					success = false;
					break;
				}
			}
			if(PrimaryKeyIndex.Count != 0)
				return false;
			return success;
		}

		public static ArrayList BuildFilters(ArrayList Tokens, IDataFieldSchema fieldSchema,  Hashtable parameterHash, ref ArrayList rlsSettings, 
			ref DictionaryEntry rnfPair, ref PushDownOverride pushDownOverride)
		{
			pushDownOverride = PushDownOverride.NOOVERRIDE;
			ArrayList MetraFilters = new ArrayList();
			for(int i = 0; i < Tokens.Count;i++)
			{
				IToken tok = (IToken)Tokens[i];
				if(tok is ElementToken)
				{
					Match m = xSQLParser.ExtractInformation.Match(tok.Text);
					if(m.Success)
					{
						string fieldname = m.Groups[FIELDNAME].Value;
						string fieldvalue = m.Groups[FIELDVALUE].Value;
						string operation = m.Groups[OPERATION].Value.ToUpper();
						if(!CheckRLS(fieldname, operation, fieldvalue, parameterHash, ref rlsSettings) &&
							!CheckRNF(fieldname, operation, fieldvalue, parameterHash, ref rnfPair)		&&
							!CheckPDO(fieldname, operation, fieldvalue, ref pushDownOverride))
						{
							try
							{
								ValueFilter filter = new ValueFilter();
								filter._fieldNumber = fieldSchema.GetFieldNum(fieldname);
								//Default is empty space, so no need for setting unless we have to 
								//handle the AND or OR
								if(i+1 < Tokens.Count-1)
								{
									if(Tokens[i+1] is AndToken)
									{
										filter._connector = FilterConnector.And;
									}
									else if(Tokens[i+1] is OrToken)
									{
										filter._connector = FilterConnector.Or;
									}
									else
									{
										filter._connector = FilterConnector.SPACE;
									}
								}

								switch( operation )
								{
									case "<":
										filter._compareOperator = FilterCompareOperator.LT; break;
									case ">":
										filter._compareOperator = FilterCompareOperator.GT; break;
									case "<=":
										filter._compareOperator = FilterCompareOperator.LE; break;
									case ">=":
										filter._compareOperator = FilterCompareOperator.GE; break;
									case "=":
									case "==":
										filter._compareOperator = FilterCompareOperator.EQ; break;
									case "<>":
										filter._compareOperator = FilterCompareOperator.NE; break;
									case "LIKE":
										filter._compareOperator = FilterCompareOperator.LIKE; break;
									case "NOT LIKE":
										filter._compareOperator = FilterCompareOperator.NOT_LIKE; break;
								}
								//Collapse the doubled single quotes that would be found inside a string
								fieldvalue = fieldvalue.Replace("''","'");
								SetFieldValue(filter, fieldvalue, parameterHash, fieldSchema);

								MetraFilters.Add(filter);
							}
							catch(Exception ex)
							{
								Exception setException = new FilterBuilderException(String.Format("Invalid expression: {0}.  Field name:{1} is unknown.", tok.Text, fieldname), ex);
								throw setException;
							}
						}
					}
					else
					{
						throw new FilterBuilderException(String.Format("Invalid expression: {0}", tok.Text));
					}
				}
			}

			if(MetraFilters.Count > 0)
			{
				((ValueFilter)MetraFilters[MetraFilters.Count - 1])._connector = FilterConnector.SPACE;
			}

			return MetraFilters;
		}

		public static bool CanPushDown(ArrayList filters, IDataCursor dataCursor)
		{
			IDataFieldSchema schema = dataCursor.RecordBuffer.FieldSchema;
			IRecordMetaData meta = dataCursor as IRecordMetaData;
			if(meta != null && meta.IsCustom())
			{
				//Cannot push down custom field filters
				return false;
			}
			if(filters.Count == 0 || filters.Count > 100 )
			{
				return false;
			}
			bool bReturn = true;
			int andCount = 0;
			int orCount = 0;
			for(int i = 0; i < filters.Count; i++)
			{
				ValueFilter filter = (ValueFilter)filters[i];
				if(filter._connector == FilterConnector.And)
				{
					andCount++;
				}
				else if(filter._connector == FilterConnector.Or)
				{
					orCount++;
				}
				if(filter._compareOperator == FilterCompareOperator.LIKE || filter._compareOperator == FilterCompareOperator.NOT_LIKE 
					|| filter._compareOperator == FilterCompareOperator.GT || filter._compareOperator == FilterCompareOperator.GE  || filter._compareOperator == FilterCompareOperator.LT || filter._compareOperator == FilterCompareOperator.LE )

				{
					bReturn = false;
					break;
				}
				if(filter._valueIsFieldNumber)
				{
					bReturn = false;
					break;
				}
				Type type = schema.GetFieldType(filter._fieldNumber);
				if(type == typeof(Double) || type == typeof(Single))
				{
					bReturn = false;
					break;
				}
			}//for each filter

			if(bReturn)
			{
				//Ok, I can push the filters down to core, but lets make sure 
				//they are all and connectors or all or connectors.
				//we don't want to try to push down a mixture of and and or filters, because they might
				//have precedence orders.
				bReturn = ((andCount > 0 && orCount == 0) || (andCount == 0 && orCount > 0) ||  (andCount == 0 && orCount == 0));
			}
			return bReturn;
		}

		public static StringCollection GetFieldNamesFromFilters(ArrayList filters, IDataFieldSchema schema)
		{
			StringCollection names = new StringCollection();
			foreach(ValueFilter filter in filters)
			{
				names.Add(schema.GetFieldName(filter._fieldNumber));
				if(filter._valueIsFieldNumber)
				{
					names.Add(schema.GetFieldName((int)filter._value));
				}
			}
			return names;
		}

		public static object GetValue(object fieldvalue, Hashtable parameterHash)
		{
			object returnValue = null;
			if((parameterHash != null) && (parameterHash.ContainsKey(fieldvalue)))
			{
				returnValue = parameterHash[fieldvalue];
			}
			else
			{
				returnValue = fieldvalue;
			}
			return returnValue;
		}

		private static bool CheckRLS(string fieldName, string operation, string fieldValue, Hashtable parameterHash, ref ArrayList rlsSettings)
		{
			bool isRLS = false;
			if(fieldName == "_RLS_" && operation == "=")
			{
				ArrayList list = new ArrayList();
				string[] roles = fieldValue.Split(new char[] {','});
				foreach(string value in roles)
				{
					string test = value.Trim();
					//RLS will try to attempt to convert anything to an int
					try
					{
						int val = (int)Convert.ChangeType(GetValue(test, parameterHash), typeof(System.Int32));
						list.Add(val);
					}
					catch(Exception ex)
					{
						throw new FilterBuilderException(String.Format("Unable to convert argument to integer: {0}. Syntax is _RLS_=(authid, authid, etc). Error: {1}", value, ex.Message));
					}
				}
				rlsSettings = list;
				isRLS = true;
			}
			return isRLS;
		}

		private static bool CheckRNF(string fieldName, string operation, string fieldValue, Hashtable parameterHash, ref DictionaryEntry rnfPair)
		{
			bool isRNF = false;
			if(fieldName == "_RNF_" && operation == "=")
			{
				string[] rows = fieldValue.Split(new char[] {','});
				if(rows.Length != 2)
				{
					throw new FilterBuilderException(String.Format("Invalid format for Record Number Filter, format is _RNF=firstrow,lastrow"));
				}
				rnfPair = new DictionaryEntry(Convert.ChangeType(GetValue(rows[0].Trim(), parameterHash), typeof(System.Int32)),Convert.ChangeType(GetValue(rows[1].Trim(), parameterHash), typeof(System.Int32)));
				isRNF = true;
			}
			return isRNF;
		}

		private static bool CheckPDO(string fieldName, string operation, string fieldValue, ref PushDownOverride pushDownOverride)
		{
			bool isPDO = false;
			if(fieldName == "_PUSHDOWN_" && operation == "=")
			{
				string mode = fieldValue.Trim();
				pushDownOverride = (PushDownOverride)Convert.ToInt32(mode);
				isPDO = true;
			}
			return isPDO;
		}

		private static void SetFieldValue(ValueFilter filter, string fieldValue, Hashtable parameterHash, IDataFieldSchema fieldSchema)
		{
			if(fieldSchema.IsValidFieldName(fieldValue))
			{
				filter._valueIsFieldNumber = true;
				filter._value = fieldSchema.GetFieldNum(fieldValue);
			}
			if(!filter._valueIsFieldNumber && filter._value == null)
			{
				if(fieldSchema.GetFieldType(filter._fieldNumber) == typeof(System.DateTime))
				{
					if(GetValue(fieldValue, parameterHash) == null || GetValue(fieldValue, parameterHash) == DBNull.Value)
					{
						filter._value = null;
						return;
					}
				}
				//Convert the value to the type of the field.
				filter._value = SpecialConvert.ChangeType(GetValue(fieldValue, parameterHash), fieldSchema.GetFieldType(filter._fieldNumber));
			}
		}

		public static string ModifyFiltersForTable(string table, ArrayList allTables, ArrayList tokens, 
			ref StringCollection fieldsForTable)
		{
			string filter;

			//this is the filter we return which contains the where clause we're going to send back
			//start out with nothing.
			filter = "";

			//eventually we'll only want to send back selected fields for each table
			//that are necessary to make the join process work (if they don't also select).
			//this makes it more efficient, and allows for filtering on fields that we don't
			//necessarily select for.
			Regex regex = new Regex(@"(?i)[ ]*(?'fieldname'.+?)[ ]+(?'operation'NOT LIKE)[ ]+[""']?(?'fieldvalue'.*?)[""']?[ ]*\Z|[ ]*(?'fieldname'.+?)[ ]+(?'operation'LIKE)[ ]+[""']?(?'fieldvalue'.*?)[""']?[ ]*\Z|[ ]*(?'fieldname'.+?)[ ]*(?'operation'[<>=]+)[ ]*(?'leftquote'[""']?)(?'fieldvalue'.*?)(?'rightquote'[""']?)[ ]*\Z");
			ArrayList tokensToRemove = new ArrayList();
			int i;

			for(i=0;i<tokens.Count;i++)
			{
				IToken tok = (IToken)tokens[i];
				if(tok is ElementToken)
				{
					Match m = regex.Match(tok.Text);
					string fieldname = m.Groups[FIELDNAME].Value;
					string fieldvalue = m.Groups[FIELDVALUE].Value;
					string operation = m.Groups[OPERATION].Value.ToUpper();
					fieldvalue = String.Format("{0}{1}{2}",m.Groups[LEFTQUOTE].Value,fieldvalue,
						m.Groups[RIGHTQUOTE].Value);
					string table1 = "";
					string table2 = "";
					string lvalue = fieldvalue;
					string rvalue = fieldname;

					//There are situations where a filter is built by XML that causes Left and 
					//Right to be switched!  To determine Right and Left, we need to check
					//against foreign table name collections!
					bool datayes = FromForeignTable(fieldname, allTables, false, ref table2, ref rvalue);
					bool countyes = FromForeignTable(fieldvalue, allTables, true, ref table1, ref lvalue);
					if(countyes)
					{
						if(table1 == table)
						{
							//Add the field to the select list only if it's not already there.
							if(!fieldsForTable.Contains(lvalue))
								fieldsForTable.Add(lvalue);
						}
					}
					if(datayes)
					{
						if(table2 == table)
						{
							if(!fieldsForTable.Contains(rvalue))
								fieldsForTable.Add(rvalue);
							if((countyes && table1 == table) || !countyes)
							{
								tok.Text = String.Format("{0} {1} {2}",rvalue,operation,lvalue);
							}
							else
							{
								tokensToRemove.Add(i);
							}
						}
						else
						{
							tokensToRemove.Add(i);
						}
					}
					else
					{
						//remove the token from the token list because we're creating a localFilter instead.
						tokensToRemove.Add(i);
					}
				}
				else if(tok is OrToken)
				{
					throw new DataBridgeBaseException("OR keyword invalid in this context.  The OR keyword is not allowed within a join operation.");
				}
			}

			//remove the tokens that we're pulling out as local filters
			ArrayList tokensToKeep = new ArrayList();
			for(i=0;i<tokens.Count;i++)
			{
				if(tokensToRemove.Contains(i))
				{
					i++; //conjunction    
				}
				else if(!((tokens[i] is OpenParenToken) || (tokens[i] is CloseParenToken)))
				{
					tokensToKeep.Add(((IToken)tokens[i]).Text);
				}
			}
			filter = (string)string.Join(" ",(string[])tokensToKeep.ToArray(typeof(string)));
			filter = filter.Replace("&&","AND");

			// Trailing Filter with OR Works - if you specify an OR at the end, it stays intact.  We don't check that.
			if(filter.EndsWith(" AND "))
			{
				//Remove the last AND in the where clause
				filter = filter.Remove(filter.Length - " AND ".Length," AND ".Length);
			}
			if(filter.StartsWith(" AND "))
			{
				//Remove the first AND in the where clause
				filter = filter.Remove(0," AND ".Length);
			}
			return filter;
		}

		public static bool FromForeignTable(string fieldvalue, ArrayList foreignTables, bool isRValue, ref string fromTable, ref string newValue)
		{
			bool found = false;
			//if it's an rvalue (on the right side of the comparison) and it's quoted, then
			//it's not a foreign field, it's a hardcoded string
			if(isRValue && fieldvalue.Trim().StartsWith("'") && fieldvalue.Trim().EndsWith("'"))
			{
				return false;
			}

			foreach (string foreignTable in foreignTables)	
			{     
				if((fieldvalue.Length>foreignTable.Length) && 
					(fieldvalue.IndexOf(".") != -1) &&
					(fieldvalue.Substring(0,fieldvalue.IndexOf(".")) == foreignTable))
				{
					found = true;
					newValue = fieldvalue.Substring(foreignTable.Length + 1);
					fromTable = foreignTable;
					break;
				}
			}

			//Here we perform a resolution of the fieldvalue name to see if it came from a table
			//we didn't specify as being part of the join.  (an error condition!)
			//end result, found is still false, the default.
			if(isRValue && !found && fieldvalue.IndexOf(".") != -1)
			{
				try
				{
					System.Convert.ToDouble(fieldvalue);
				}
				catch(Exception)
				{
					CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
					string exception = ProviderResources.UnableToFindTable;
					object[] objects = new object[]{fieldvalue};
					throw new System.Data.InvalidExpressionException(String.Format(culture, exception, objects));
				}

			}
			return found;
		}

		public static string ExtractJoinCriteria(string primarytable, ArrayList allTables, Hashtable parameterHash,
			ArrayList tokens, bool allTablesAvailable, ref StringCollection fieldsFromTable1)
		{
			string filter;

			//this is the filter we return which contains the where clause we're going to send back
			//start out with nothing.
			filter = "";

			//this is sort of going to be like a mini-parser.  For now I'm just going to match
			//this is the pattern we're looking for (field <:> field).
			//It's more challenging than I even originally thought because a where clause can be
			//a mixture of stuff that's applicable and that's not applicable.

			//This uses a regex to parse out only the elements of the filter conditions
			//that represent join criteria.  Then we'll build up a filter that only has
			//those conditions for the join.

			//modified because 'NOT LIKE' statements were getting screwed up
			Regex regex = new Regex(@"(?i)[ ]*(?'fieldname'.+?)[ ]*(?'operation'[<>=]+)[ ]*(?'leftquote'[""']?)(?'fieldvalue'.*?)(?'rightquote'[""']?)[ ]*\Z|[ ]*(?'fieldname'.+?)[ ]+(?'operation'NOT LIKE)[ ]+[""']?(?'fieldvalue'.*?)[""']?[ ]*\Z|[ ]*(?'fieldname'.+?)[ ]+(?'operation'LIKE)[ ]+[""']?(?'fieldvalue'.*?)[""']?[ ]*\Z");
			ArrayList thisjoin = new ArrayList();

			int i;

			for (i = 0; i < tokens.Count; i++)
			{
				IToken tok = (IToken)tokens[i];
				if (tok is ElementToken)
				{
					Match m = regex.Match(tok.Text);
					string fieldname = m.Groups[FIELDNAME].Value;
					string fieldvalue = m.Groups[FIELDVALUE].Value;
					string operation = m.Groups[OPERATION].Value.ToUpper();

					//replace the table name prefix with the correct real table name (in case they're remapped)
					fieldname = ReplaceTableParameter(fieldname, parameterHash);
					fieldvalue = ReplaceTableParameter(fieldvalue, parameterHash);

					fieldvalue = String.Format("{0}{1}{2}",m.Groups[LEFTQUOTE].Value,fieldvalue,
						m.Groups[RIGHTQUOTE].Value);
					string lTable="";
					string rTable="";
					string lvalue="";
					string rvalue="";

					//There are situations where a filter is built by XML that causes Left and 
					//Right to be switched!  To determine Right and Left, we need to check
					//against foreign table name collections!
					bool datayes = FromForeignTable(fieldname, allTables, false, ref lTable, ref lvalue);
					bool countyes = FromForeignTable(fieldvalue, allTables, (allTablesAvailable)?true:false, ref rTable, ref rvalue);

					if(datayes)
					{
						if(countyes)
						{
							if(lTable != rTable) //if they're from different tables, it's a join so we want to keep it
							{                       //otherwise we only want fields from ONE of the 2 join tables  
								//check to see if these fields are from the first table.  if
								//they are, add them to our "don't include in the separate filters set".
								if(lTable == primarytable)
								{
									fieldsFromTable1.Add(lvalue);
								}
								if(rTable == primarytable)
								{
									fieldsFromTable1.Add(rvalue);
								}
								thisjoin.Add(String.Format("{0}{1}{2}",fieldname,operation,fieldvalue));
							}
						}
					}
				}
			}

			//construct our special join filters for the fields from each table that
			//refer to the "other" table (mutually exclusive columns).. will return something
			//like this: 4 criteria, 2 tables
			// [table1col1 != table2col1 AND table1col2 = table2col2] only for table 1
			// [table1col1 != table2col1 AND table1col2 = table2col2] only for table 2
			//the OR keyword should never be passed into this class, so
			// without any additional processing, we're binding tokens together
			// with AND 


			//Grab an AND token to join these tokens
			AndToken newToken = new AndToken();
			filter = (string)string.Join(newToken.Text,(string[])thisjoin.ToArray(typeof(string)));

			return filter;
		}

		public static string ReplaceTableParameter(string fieldname, Hashtable parameterHash)
		{
			//need to split out the table name prefix, and then replace it
			string[] bits = fieldname.Split(new char[] {'.'});
			if((bits.Length < 2) || (parameterHash[bits[0]] == null))
			{
				//no table name replaced needed
				return fieldname;
			}

			return string.Format("{0}.{1}",parameterHash[bits[0]].ToString(),bits[1]);
		}

		public static bool DetermineIndexEligability(string sortClause, IDataCursor cursor, int Index, ref int recommendedIndex)
		{
			IDataIndexSchema indexSchema = cursor.IndexSchema;
			IDataFieldSchema fieldSchema = cursor.RecordBuffer.FieldSchema;
			bool sortable = false;
			if(sortClause.Length > 0)
			{
				List<int> sortFieldNumbers = new List<int>();
				sortFieldNumbers = ParseSortClause(fieldSchema, sortClause);
				sortable = DetermineIndexEligability(sortFieldNumbers, indexSchema, Index, ref recommendedIndex, true);
			}
			return sortable;
		}

		public static bool DetermineIndexEligability(ArrayList filters, IDataIndexSchema schema, int Index, ref int currentRecommendation)
		{
			bool sortable = true;
			List<int> fieldNames = new List<int>();
			foreach(ValueFilter filter in filters)
			{
				if((filter._connector != FilterConnector.And && filter._connector != FilterConnector.SPACE) || filter._compareOperator != FilterCompareOperator.EQ)
				{
					sortable = false;
					break;
				}
				if(!fieldNames.Contains(filter._fieldNumber))
				{
					fieldNames.Add(filter._fieldNumber);
				}
				else
				{
					sortable = false;
				}
			}
			if(sortable)
			{
				sortable = DetermineIndexEligability(fieldNames, schema, Index, ref currentRecommendation);
			}
			return sortable;
		}

		private static bool DetermineIndexEligability(List<int> fieldNumbers, IDataIndexSchema schema, int Index, ref int currentRecommendation, bool ordered = false)
		{
			bool sortable = false;
			currentRecommendation = Index;
			for(int i = 0; i < schema.IndexCount; i++)
			{
				int CORE_index = schema.GetIndexNumByOrdinal(i);
				sortable = DetermineIndexEligability(fieldNumbers, schema,CORE_index, ordered);
				if(sortable)
				{
					currentRecommendation = CORE_index;
					break;
				}
			}
			return sortable;
		}

		private static bool DetermineIndexEligability(List<int> fieldNumbers, IDataIndexSchema schema, int Index, bool ordered = false)
		{
			bool sortable = true;
			ArrayList LIndexFields = new ArrayList(schema.GetIndexFieldNumbers(Index));
			if(fieldNumbers.Count != LIndexFields.Count)
			{
				return false;
			}

			foreach (int indexName in LIndexFields)
			{
				if(!fieldNumbers.Contains(indexName) || (ordered && fieldNumbers.IndexOf(indexName) != LIndexFields.IndexOf(indexName)))
				{
					sortable = false;
					break;
				}
			}
			foreach (int sortName in fieldNumbers)
			{
				if(!LIndexFields.Contains(sortName))
				{
					sortable = false;
					break;
				}
			}

			return sortable;
		}

		private static List<int> ParseSortClause(IDataFieldSchema schema, string sortClause)
		{
			//Strip ASC - this may no longer be needed since we're handling it 
			//in the QueryBuilder.  (need special handling of ASC)
			sortClause = sortClause.Trim();
			if(sortClause.Trim().ToUpper().EndsWith(ASC))
			{
				sortClause = sortClause.Remove(sortClause.Length - ASC.Length);
			}
			else if(sortClause.Trim().ToUpper().EndsWith(DESC))
			{
				sortClause = sortClause.Remove(sortClause.Length - DESC.Length);
			}

			//NOTE: Trimming the ' DESC' is largely pointless since we don't do anything special
			//with it, but I thought I should anyway since it will help to eliminate some weirdness
			//around the comma-seperated word splitting

			//then split it up by commas
			string[] sorts = sortClause.Split(new char[] {','});

			List<int> sortFieldNumbers = new List<int>();
			int sortFieldNumber;

			//split between commas and strip space around the field name (orders can be
			//in the form of "orderid desc, customid desc")
			//we need to keep the tables and order together because we need to search by
			//table so we want them grouped together
			foreach (string sortField in sorts)	
			{
				//assumes Order Inline, that is SortField PairInLine.
				sortFieldNumber = schema.GetFieldNum(sortField.Trim());
				//we can't sort if we're requesting the same field in a sort more than once?!?!
				if(!sortFieldNumbers.Contains(sortFieldNumber))
				{
					sortFieldNumbers.Add(sortFieldNumber);
				}
			}

			return sortFieldNumbers;
		}
	}
}
