using System;
using System.Reflection;
using System.Data;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Sage.Configuration;

namespace Sage.Data.CRE
{	
	/// <summary>
	/// The built-in system stored procedures of the data provider.
	/// </summary>
	internal sealed class SystemStoredProcedures
	{

        ///<summary>
        /// Resource is internal in compiled code.
        /// </summary>
        public const int SP_SPEC_EMBEDDED_RESOURCE = 4;

        /// <summary>
        /// Class name is name of class in specified DLL, no namespace.
        /// </summary>
        public const int SP_SPEC_CLASS_IN_DLL = 3;

        /// <summary>
        /// Class name is name of class in this DLL with namespace.
        /// </summary>
        public const int SP_SPEC_CLASS_IN_THIS_DLL_WITH_NAMESPACE = 2;

        /// <summary>
        /// Class name is name of class in this DLL without namespace.
        /// </summary>
        public const int SP_SPEC_CLASS_IN_THIS_DLL_SANS_NAMESPACE = 1;

        /// <summary>
        /// To turn cursor caching on and off.
        /// </summary>
        /// <param name="__paramOn">Yes/No</param>
        /// <param name="dbConnection">DataBridge object</param>
        /// <param name="recordsAffected">Yes.</param>
        /// <returns></returns>
        public static DataSet sp_CursorCaching(bool __paramOn, IDataBridge dbConnection, out int recordsAffected)
        {
			DataSet results = new DataSet();
			results.Tables.Add(new DataTable());
			results.Tables[0].Columns.Add("cursorCaching");
			
			recordsAffected = 0;
			if (dbConnection == null)
				throw new System.ArgumentException("Bad Connection", "dbConnection");
			if (__paramOn)
			{
				(dbConnection as IDataBridgeCacheManagement).StartCursorCaching();
			}
			else
			{
				(dbConnection as IDataBridgeCacheManagement).StopCursorCaching();
			}
			results.Tables[0].Rows.Add(new object[]{__paramOn.ToString()});
			return results;
		}

        /// <summary>
        /// To turn data file caching on and off.
        /// </summary>
        /// <param name="__paramOn">Yes/No</param>
        /// <param name="dbConnection">DataBridge object</param>
        /// <param name="recordsAffected">Yes.</param>
        /// <returns></returns>
        public static DataSet sp_DataFileCaching(bool __paramOn, IDataBridge dbConnection, out int recordsAffected)
        {
			DataSet results = new DataSet();
			results.Tables.Add(new DataTable());
			results.Tables[0].Columns.Add("cursorCaching");
			
			recordsAffected = 0;
			if (dbConnection == null)
				throw new System.ArgumentException("Bad Connection", "dbConnection");
			(dbConnection as ITransactional).Transactional.SetKeepDataFilesOpen(__paramOn);
			results.Tables[0].Rows.Add(new object[]{__paramOn.ToString()});
			return results;
		}

        /// <summary>
        /// To get all the table names in a data file based on a data source.
        /// </summary>
        /// <param name="dbConnection">DataBridge object.</param>
        /// <param name="recordsAffected">Yes.</param>
        /// <returns></returns>
        public static DataSet sp_getTableNames(IDataBridge dbConnection, out int recordsAffected)
		{
			DataSet results = new DataSet();

			recordsAffected = 0;
			if (dbConnection == null)
				throw new System.ArgumentException("Bad Connection", "dbConnection");

			DataTable dataTable = dbConnection.ExecuteScan("ZZ_SCHEMA_TABLES", "", null, null, null, null, 0, "");
			dataTable.TableName = "TableNames";

			results.Tables.Add(dataTable.Copy());
			recordsAffected = dataTable.Rows.Count;
			return results;
		}

        /// <summary>
        /// To get aliases based on a stored procedure.
        /// </summary>
        /// <param name="__paramStoredProcedureCall">Stored procedure call.</param>
        /// <param name="dbConnection">DataBridge object.</param>
        /// <param name="recordsAffected">Yes.</param>
        /// <returns></returns>
        public static DataSet sp_getColumnAliasMappings(string __paramStoredProcedureCall, IDataBridge dbConnection, out int recordsAffected)
        {
            DataSet results = new DataSet();

            recordsAffected = 0;
            if (dbConnection == null)
                throw new System.ArgumentException("Bad Connection", "dbConnection");

            Regex regex = new Regex("(?'fullyqualifiedname'.*;.*;.*)");
            Match match = regex.Match(__paramStoredProcedureCall);

            if (match.Success)
            {
                object spInstance = SystemStoredProcedures.GetInstance(match.Groups["fullyqualifiedname"].Value, dbConnection);
                StoredProcedureTableNameAttribute tableNameAttribute = null;
                StoredProcedureAliasInformationAttribute aliasAttribute = null;
                object[] customAttributes = spInstance.GetType().GetMethod(GetProcedureName(__paramStoredProcedureCall)).GetCustomAttributes(false);

                foreach (object attrib in customAttributes)
                {
                    if (attrib is StoredProcedureAliasInformationAttribute)
                    {
                        aliasAttribute = attrib as StoredProcedureAliasInformationAttribute;
                    }
                    
                    if (attrib is StoredProcedureTableNameAttribute)
                    {
                        tableNameAttribute = attrib as StoredProcedureTableNameAttribute;
                    }
                }

                results = GetColumnAliasMappings(aliasAttribute, tableNameAttribute);
                recordsAffected = results.Tables[0].Rows.Count;
            }

			return results;
		}

        /// <summary>
        /// To activate a key on a data file.
        /// </summary>
        /// <param name="__paramFileName">Data file name.</param>
        /// <param name="__paramKeyNumber">Key number.</param>
        /// <param name="__paramActivate">Yes/No</param>
        /// <param name="dbConnection">DataBridge object</param>
        /// <param name="recordsAffected">Yes.</param>
        /// <returns></returns>
        public static DataSet sp_ActivateKey(string __paramFileName, int __paramKeyNumber, bool __paramActivate, IDataBridge dbConnection, out int recordsAffected)
        {
            recordsAffected = 0;
			
            DataSet results = new DataSet();
            DataTable dataRows = results.Tables.Add();
            dataRows.Columns.Add("Results", typeof(bool));
			
			if(dbConnection is IDataBridgeKeys)
			{
                string fileType = "";

                try
                {
                    if (__paramFileName.LastIndexOf(".") < 0)
                        throw new ArgumentException();
                    fileType = __paramFileName.Substring(__paramFileName.LastIndexOf(".") + 1);
                }
                catch (Exception)
                {
                    throw new DataException("File name does not include extension.  Unable to derive file type from the file name.");
                }

                // Activate/Deactivate the key on the specific file.
                if (__paramActivate)
                {
                    (dbConnection as IDataBridgeKeys).ActivateKey(fileType, __paramFileName, __paramKeyNumber);
                }
                else
                {
                    (dbConnection as IDataBridgeKeys).DeactivateKey(fileType, __paramFileName, __paramKeyNumber);
                }

                // Get the key(s) to make sure it worked.
                dataRows.Rows.Add((dbConnection as IDataBridgeKeys).IsKeyActive(fileType, __paramFileName, __paramKeyNumber));
			}
			
			return results;
		}

        /// <summary>
        /// To get the original query from a database call.
        /// </summary>
        /// <param name="__paramStoredProcedure">Stored procedure call.</param>
        /// <param name="dbConnection">DataBridge object.</param>
        /// <param name="recordsAffected">Yes.</param>
        /// <returns></returns>
        public static DataSet sp_getOriginalQuery(string __paramStoredProcedure, IDataBridge dbConnection, out int recordsAffected)
        {
            DataSet results = new DataSet();
            DataTable dataRows = results.Tables.Add();
            dataRows.Columns.Add("Results");

            recordsAffected = 0;
            object spInstance = SystemStoredProcedures.GetInstance(__paramStoredProcedure, dbConnection);

            if (spInstance != null)
            {
                string procedureName = GetProcedureName(__paramStoredProcedure);
                MethodInfo method = spInstance.GetType().GetMethod(procedureName);
                object[] customAttributes = method.GetCustomAttributes(typeof(StoredProcedureOriginalQueryAttribute), false);
                StoredProcedureOriginalQueryAttribute originalQueryAttribute;
                string query = "";

                foreach (Attribute attrib in customAttributes)
                {
		            originalQueryAttribute = (attrib as StoredProcedureOriginalQueryAttribute);
                    query += originalQueryAttribute.OriginalQuery;
                }

                dataRows.Rows.Add(new object[1] { query });
            }

            return results;
        }

        /// <summary>
        /// Recieve records matching a field's initial snippet of data.
        /// </summary>
        /// <param name="__paramTableName">Table name.</param>
        /// <param name="__paramFieldName">Table's field name.</param>
        /// <param name="__paramSelectFieldsCommaDelimited">Fields to select.</param>
        /// <param name="__paramUnformattedFieldValue">Value to search for.</param>
        /// <param name="dbConnection">DataBridge object.</param>
        /// <param name="recordsAffected">Yes.</param>
        /// <returns></returns>
        public static DataSet sp_getRecordsLikeSectioned(string __paramTableName,
                                                            string __paramFieldName,
                                                            string __paramSelectFieldsCommaDelimited,
                                                            string __paramUnformattedFieldValue,
                                                            IDataBridge dbConnection,
                                                            out int recordsAffected)
        {
            //convert unformatted value to formatted by section
            //return resultset that matches from selected fields list
            //  this cannot select the field which is being converted.

            DataTable fieldData = SystemStoredProcedures.sp_getFieldSchemaData(__paramTableName, "DATA", __paramFieldName, dbConnection, out recordsAffected).Tables[0];
			DataTable sectionData = DataSchemaBuilder.GetSectionsTable(dbConnection);

            if (fieldData.Rows[0]["DataType"] != typeof(string))
                throw new Exception("Works only with string types");

            // Calculate how much data is in this fields sections
            DataRow[] sections = sectionData.Select(string.Format("{0}={1} and {2}<>0 and {3}<>0", "FLDCODE", fieldData.Rows[0]["CorrespondenceCode"], "CSLEN", "SECTION"));
            int mySectionLength = 0;
            foreach (DataRow section in sections)
            {
                mySectionLength += (ushort) section["CSLEN"];
            }

            string[] list;
            StringCollection sList;
            DataSet results;

            // Pad out the data until it is fully formatted..
            int m = (int) __paramUnformattedFieldValue.Length;
            while (__paramUnformattedFieldValue.Length < mySectionLength)
            {
                __paramUnformattedFieldValue += '0';
            }

            DataSet formattedSet = SystemStoredProcedures.sp_getFormattedText(__paramTableName, __paramFieldName, __paramUnformattedFieldValue, dbConnection, out recordsAffected);
            string formattedText = (string) formattedSet.Tables[0].Rows[0][0];

            // Calculate how much data is in one only this fields sections
            int j;
            j = m;
            int n;
            n = 0;
            foreach (DataRow section in sections)
            {
                n += (ushort) section["CSLEN"];
                if (j > n)
                {
                    j++;
                }
            }

            formattedText = formattedText.Remove(j, formattedText.Length - j);

            list = __paramSelectFieldsCommaDelimited.Split(new char[] {','});
            sList = new StringCollection();
            foreach (string fieldName in list)
            {
                sList.Add(fieldName.Trim());
            }
            results = new DataSet();
            results.Tables.Add(dbConnection.ExecuteScan(__paramTableName, string.Format("{0} like '{1}%'", __paramFieldName, formattedText.Replace("'", "''")),
                                                                        null,
                                                                        null,
                                                                        sList,
                                                                        null,
                                                                        0,
                                                                        ""));

			return results;
        }

        /// <summary>
        /// Gets default values from a schema.
        /// </summary>
        /// <param name="__paramTableName">Name of the table.</param>
        /// <param name="dbConnection">DataBridge object.</param>
        /// <param name="recordsAffected">Yes.</param>
        /// <returns></returns>
        public static DataSet sp_getDefaultValues(string __paramTableName, IDataBridge dbConnection, out int recordsAffected)
        {
            DataSet results = null;
            
            if (dbConnection.ValidTableName(__paramTableName))
            {
                StringCollection options = new StringCollection();
                options.Add(DataProviderConstants.DEFAULT_VALUES);
                DataTable dataTable = dbConnection.ExecuteScan(__paramTableName, "", null, null, options, null, 0, "");
                recordsAffected = dataTable.Rows.Count;

                DataSet dataSet = SystemStoredProcedures.sp_getSchemaData(__paramTableName, "DATA", dbConnection, out recordsAffected);
                DataTable fieldsTable = dataSet.Tables[0];
                DataTable customLists = null;
                DataTable schemaFieldsTable = null;

                foreach (DataRow fieldRow in fieldsTable.Rows)
                {
                    bool formatted = (bool)fieldRow["Formatted"];
                    bool isAlphaChoice = (bool)fieldRow["AlphaChoice"];
                    int code = (int)fieldRow["CorrespondenceCode"];

                    if (formatted)
                    {
                        if (isAlphaChoice && code != 0)
                        {
                            dataTable.Rows[0][fieldRow["ColumnName"].ToString()] = GetDefaultValueFromList(dbConnection, ref customLists, ref schemaFieldsTable, code);
                        }
                    }
                }

                results = new DataSet();
                results.Tables.Add(dataTable.Copy());
            }
            else
            {
                results = SystemStoredProcedures.sp_getSchemaData(__paramTableName, "SYSTEM", dbConnection.GetSystemConnection(), out recordsAffected);

                DataTable table = results.Tables.Add();
                object[] arrayOfDefaults = new object[results.Tables[0].Rows.Count];
                int i = 0;

                foreach (DataRow row in results.Tables[0].Rows)
                {
                    DataColumn fileColumn = table.Columns.Add(row["FieldName"].ToString(), (Type) row["DataType"]);
                    fileColumn.Caption = row["FieldDescription"].ToString();
                    if (fileColumn.DataType == typeof(DateTime))
                    {
                        fileColumn.DefaultValue = new DateTime(1, 1, 1);
                        arrayOfDefaults[i] = new DateTime(1, 1, 1);
                    }
                    else if (fileColumn.DataType == typeof(string))
                    {
                        fileColumn.DefaultValue = "";
                        arrayOfDefaults[i] = "";
                    }
                    else
                    {
                        fileColumn.DefaultValue = Convert.ChangeType(row["InitialValue"], fileColumn.DataType);
                        arrayOfDefaults[i] = Convert.ChangeType(row["InitialValue"], fileColumn.DataType);
                    }
                    i++;
                }

                table.Rows.Add(arrayOfDefaults);
                results.Tables.RemoveAt(0);
            }

            return results;
        }

        private static string GetDefaultValueFromList(IDataBridge dbConnection, ref DataTable customLists, ref DataTable fieldsTable, int code)
        {
            string tmp = "";

            if (customLists == null)
            {
                customLists = dbConnection.ExecuteScan("CTL_TS_CUSTOM_LISTS", "", null, null, null, null, 0, "");
            }

            if (customLists != null)
            {
                DataRow[] customListsRows = customLists.Select(string.Format("FLDCOD={0} and LSTDEF=true", code));

                if (customListsRows.Length == 1)
                {
                    tmp = customListsRows[0]["LSTITEM"].ToString();
                }
                else
                {
                    if (fieldsTable == null)
                    {
                        fieldsTable = dbConnection.GetSystemConnection().ExecuteScan("FLD_TS_CUSTOM_LISTS", "", null, null, null, null, 0, "");
                    }

                    if (fieldsTable != null)
                    {
                        customListsRows = fieldsTable.Select(string.Format("FIELD_CODE={0} and LIST_DEFAULT=true", code));
                    }

                    if (customListsRows.Length == 1)
                    {
                        tmp = customListsRows[0]["LIST_ITEM"].ToString();
                    }
                }
            }

            return tmp;
        }

        /// <summary>
        /// Gets data table names.
        /// </summary>
        /// <param name="dbConnection">DataBridge object.</param>
        /// <param name="recordsAffected">Yes.</param>
        /// <returns></returns>
        public static DataSet sp_getDataTableNames(IDataBridge dbConnection, out int recordsAffected)
		{
			DataSet results = new DataSet();

            recordsAffected = 0;
			if (dbConnection == null)
				throw new System.ArgumentException("Bad Connection", "dbConnection");
			
			DataTable table = DataSchemaBuilder.GetDataTables(dbConnection.GetSystemConnection());

			results.Tables.Add(table.Copy());
            recordsAffected = table.Rows.Count;
			return results;
		}

        /// <summary>
        /// Gets the names of a stored procedure.
        /// </summary>
        /// <param name="__paramStoredProcedureName">Name of the stored procedure.</param>
        /// <param name="dbConnection">DataBridge object.</param>
        /// <param name="recordsAffected">Yes.</param>
        /// <returns></returns>
        public static DataSet sp_getStoredProcedureNames(string __paramStoredProcedureName, IDataBridge dbConnection, out int recordsAffected)
        {
			recordsAffected = 0;
			if (dbConnection == null)
				throw new System.ArgumentException("Bad Connection", "dbConnection");
			
			DataSet results = new DataSet();
			DataTable table = new DataTable("StoredProcedureNames");
			results.Tables.Add(table);
			table.Columns.Add("Names", typeof(string));

			object storedProcedureInstance = GetInstance(__paramStoredProcedureName, dbConnection);
			if (storedProcedureInstance != null)
			{
				MethodInfo[] methods = storedProcedureInstance.GetType().GetMethods();

				foreach (MethodInfo method in methods)
				{
					if (method.IsStatic && method.IsPublic && method.Name.Substring(0, 2) == "sp")
					{
                        table.Rows.Add(new object[1] { method.Name });
						recordsAffected++;
					}
				}
			}

            if (!(storedProcedureInstance is SystemStoredProcedures))
            {
                SystemStoredProcedures systemStoredProcedures = new SystemStoredProcedures();
                MethodInfo[] methods = systemStoredProcedures.GetType().GetMethods();

                foreach (MethodInfo method in methods)
                {
                    if (method.IsStatic && method.IsPublic && method.Name.Substring(0, 2) == "sp")
                    {
                        table.Rows.Add(new object[1] { method.Name });
                        recordsAffected++;
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Gets the parameters that can be passed in for a stored procedure.
        /// </summary>
        /// <param name="__paramStoredProcedureName">Stored procedure name.</param>
        /// <param name="dbConnection">DataBridge object.</param>
        /// <param name="recordsAffected">Yes.</param>
        /// <returns></returns>
        public static DataSet sp_getStoredProcedureParameters(string __paramStoredProcedureName, IDataBridge dbConnection, out int recordsAffected)
        {
            recordsAffected = 0;
            if (dbConnection == null)
                throw new System.ArgumentException("Bad Connection", "dbConnection");

            DataSet results = new DataSet();
            DataTable table = new DataTable(GetProcedureName(__paramStoredProcedureName) + "_Parameters");
            results.Tables.Add(table);
            table.Columns.Add("ParameterName", typeof(string));
            table.Columns.Add("DataType", typeof(string));

            object storedProcedureInstance = GetInstance(__paramStoredProcedureName, dbConnection);
            MethodInfo method = null;
            
            if (storedProcedureInstance != null)
            {
                method = storedProcedureInstance.GetType().GetMethod(GetProcedureName(__paramStoredProcedureName));
            }

            if (method == null)
            {
                SystemStoredProcedures systemStoredProcedures = new SystemStoredProcedures();
                method = systemStoredProcedures.GetType().GetMethod(GetProcedureName(__paramStoredProcedureName));
            }

            if (method != null)
            {
                ParameterInfo[] paramInfo = method.GetParameters();
                string newName;

                foreach (ParameterInfo param in paramInfo)
                {
                    if (param.ParameterType == typeof(IDataBridge))
                    {
                        break;
                    }

                    newName = StoredProcedure.TranslateParamsForDisplay(param.Name);
                    table.Rows.Add(new object[2]{ newName, param.ParameterType });
                    recordsAffected++;
                }
            }

            return results;
        }

        /// <summary>
        /// Get all of the defined fields for a file.
        /// </summary>
        /// <param name="__paramTableName">Name of the table.</param>
        /// <param name="dbConnection">DataBridge object.</param>
        /// <param name="recordsAffected">Yes.</param>
        /// <returns></returns>
        public static DataSet sp_getFieldDefinitions(string __paramTableName, IDataBridge dbConnection, out int recordsAffected)
		{
			if (dbConnection == null)
				throw new System.ArgumentException("Bad Connection", "dbConnection");

			ArrayList fields = dbConnection.GetFields(__paramTableName);
			DataTable dt = new DataTable();
			dt.Columns.Add("Name");
			dt.Columns.Add("Description");
			dt.Columns.Add("DataType");
			dt.Columns.Add("FieldNumber");

			foreach (ITSFieldInfo tsfi in fields)
			{
                dt.Rows.Add(new object[] { tsfi.Name, tsfi.Description, tsfi.DataType.FullName, tsfi.FieldNumber.ToString() });
			}
			DataSet ds = new DataSet();
			ds.Tables.Add(dt);
			recordsAffected = dt.Rows.Count;
			return ds;
		}


        /// <summary>
        /// Get the section count.
        /// </summary>
        /// <param name="__paramTableName">Name of the table.</param>
        /// <param name="__paramFieldName">Name of the field.</param>
        /// <param name="dbConnection">DataBridge object.</param>
        /// <param name="recordsAffected">Yes.</param>
        /// <returns></returns>
        public static DataSet sp_getSectionCount(string __paramTableName, string __paramFieldName, IDataBridge dbConnection, out int recordsAffected)
        {
            if (dbConnection == null)
                throw new System.ArgumentException("Bad Connection", "dbConnection");
            if (!(dbConnection is IDataBridgeFormatting))
                throw new System.ArgumentException("Bad Connection", "dbConnection");

            // Get field data.
            DataSet results = SystemStoredProcedures.sp_getFieldSchemaData(__paramTableName, "SYSTEM", __paramFieldName, dbConnection, out recordsAffected);

            int count = 0;
            
            if ((bool)results.Tables[0].Rows[0]["Formatted"])
            {
                count = (dbConnection as IDataBridgeFormatting).GetSectionCount((int)results.Tables[0].Rows[0]["CorrespondenceCode"]);
            }
			
            results = new DataSet();
            results.Tables.Add().Columns.Add("Result");
            results.Tables[0].Rows.Add(new object[] { count });
			recordsAffected = 1;

			return results;
		}

        /// <summary>
        /// Get a section by the correspondence code, section number and the data.
        /// </summary>
        /// <param name="__paramFieldCode">Correspondence code.</param>
        /// <param name="__paramSectionNumber">Section number.</param>
        /// <param name="__paramSection">Section.</param>
        /// <param name="__paramText">Field data.</param>
        /// <param name="dbConnection">DataBridge object.</param>
        /// <param name="recordsAffected">Yes.</param>
        /// <returns></returns>
        public static DataSet sp_getSectionByFieldCodeAndSectionNumber(int __paramFieldCode, int __paramSectionNumber, int __paramSection, string __paramText, IDataBridge dbConnection, out int recordsAffected)
        {
            if (dbConnection == null)
                throw new System.ArgumentException("Bad Connection", "dbConnection");
            if (!(dbConnection is IDataBridgeFormatting))
                throw new System.ArgumentException("Bad Connection", "dbConnection");

            string tmp = __paramText;
            tmp = (dbConnection as IDataBridgeFormatting).GetSection(__paramFieldCode, __paramSectionNumber, __paramSection, __paramText);

            DataSet results = new DataSet();
            results.Tables.Add().Columns.Add("Result");
            results.Tables[0].Rows.Add(new object[] { tmp });

            recordsAffected = 1;

            return results;
        }

        /// <summary>
        /// Gets a section of a field.
        /// </summary>
        /// <param name="__paramTableName">Name of the table.</param>
        /// <param name="__paramFieldName">Name of the field.</param>
        /// <param name="__paramSection">Section.</param>
        /// <param name="__paramText">Data in the field.</param>
        /// <param name="dbConnection">DataBridge Object.</param>
        /// <param name="recordsAffected">Yes.</param>
        /// <returns></returns>
        public static DataSet sp_getSection(string __paramTableName, string __paramFieldName, int __paramSection, string __paramText, IDataBridge dbConnection, out int recordsAffected)
        {
            if (dbConnection == null)
                throw new System.ArgumentException("Bad Connection", "dbConnection");
            if (!(dbConnection is IDataBridgeFormatting))
                throw new System.ArgumentException("Bad Connection", "dbConnection");

			// Get field data.
			DataSet results = SystemStoredProcedures.sp_getFieldSchemaData(__paramTableName, "SYSTEM", __paramFieldName, dbConnection, out recordsAffected);
			
			string tmp = __paramText;
            if ((bool)results.Tables[0].Rows[0]["Formatted"])
            {
                tmp = (dbConnection as IDataBridgeFormatting).GetSection((int)results.Tables[0].Rows[0]["CorrespondenceCode"], (int)results.Tables[0].Rows[0]["SectionNumber"], __paramSection, __paramText);
            }
			
			results = new DataSet();
			results.Tables.Add().Columns.Add("Result");
			results.Tables[0].Rows.Add(new object[] { tmp });
			recordsAffected = 1;

			return results;
		}

        /// <summary>
        /// Gets the formatted text based on the correspondence code.
        /// </summary>
        /// <param name="__paramFieldCode">Correspondence code.</param>
        /// <param name="__paramSection">Section.</param>
        /// <param name="__paramText">Data in the field.</param>
        /// <param name="dbConnection">DataBridge object.</param>
        /// <param name="recordsAffected">Yes.</param>
        /// <returns></returns>
        public static DataSet sp_getFormattedTextByFieldCode(int __paramFieldCode, int __paramSection, string __paramText, IDataBridge dbConnection, out int recordsAffected)
        {
            return FormatText(__paramFieldCode, __paramSection, __paramText, dbConnection, true, out recordsAffected);
        }

        /// <summary>
        /// Gets the unformatted text based on the correspondence code.
        /// </summary>
        /// <param name="__paramFieldCode">Correspondence code.</param>
        /// <param name="__paramSection">Section.</param>
        /// <param name="__paramText">Data in the field.</param>
        /// <param name="dbConnection">DataBridge object.</param>
        /// <param name="recordsAffected">Yes.</param>
        /// <returns></returns>
        public static DataSet sp_getUnformattedTextByFieldCode(int __paramFieldCode, int __paramSection, string __paramText, IDataBridge dbConnection, out int recordsAffected)
        {
            return FormatText(__paramFieldCode, __paramSection, __paramText, dbConnection, false, out recordsAffected);
        }

        /// <summary>
        /// Gets formatted text.
        /// </summary>
        /// <param name="__paramTableName">Name of the table.</param>
        /// <param name="__paramFieldName">Name of the field.</param>
        /// <param name="__paramText">Data in the field.</param>
        /// <param name="dbConnection">DataBridge object.</param>
        /// <param name="recordsAffected">Yes.</param>
        /// <returns></returns>
        public static DataSet sp_getFormattedText(string __paramTableName, string __paramFieldName, string __paramText, IDataBridge dbConnection, out int recordsAffected)
        {
            if (dbConnection == null)
                throw new System.ArgumentException("Bad Connection", "dbConnection");
            if (!(dbConnection is IDataBridgeFormatting))
                throw new System.ArgumentException("Bad Connection", "dbConnection");


			// Get field data.
			DataSet results = SystemStoredProcedures.sp_getFieldSchemaData(__paramTableName, "SYSTEM", __paramFieldName, dbConnection, out recordsAffected);
			
			string tmp = __paramText;
            if ((bool)results.Tables[0].Rows[0]["Formatted"])
			{
                tmp = (dbConnection as IDataBridgeFormatting).FormatField((int)results.Tables[0].Rows[0]["CorrespondenceCode"], (int)results.Tables[0].Rows[0]["SectionNumber"], __paramText, true);
			}
			
			results = new DataSet();
			results.Tables.Add().Columns.Add("Result");
			results.Tables[0].Rows.Add(new object[] {tmp});
			recordsAffected = 1;

			return results;
		}

        /// <summary>
        /// Get the formatted text based on section.
        /// </summary>
        /// <param name="__paramTableName">Name of the table.</param>
        /// <param name="__paramFieldName">Name of the field.</param>
        /// <param name="__paramText">Data in the field.</param>
        /// <param name="__paramSection">Section.</param>
        /// <param name="dbConnection">DataBridge object.</param>
        /// <param name="recordsAffected">Yes.</param>
        /// <returns></returns>
        public static DataSet sp_getFormattedTextBySection(string __paramTableName, string __paramFieldName, string __paramText, int __paramSection, IDataBridge dbConnection, out int recordsAffected)
        {
            if (dbConnection == null)
                throw new System.ArgumentException("Bad Connection", "dbConnection");
            if (!(dbConnection is IDataBridgeFormatting))
                throw new System.ArgumentException("Bad Connection", "dbConnection");


			// Get field data.
			DataSet results = SystemStoredProcedures.sp_getFieldSchemaData(__paramTableName, "SYSTEM", __paramFieldName, dbConnection, out recordsAffected);
			
			string tmp = __paramText;
            if ((bool)results.Tables[0].Rows[0]["Formatted"])
            {
                tmp = (dbConnection as IDataBridgeFormatting).FormatField((int)results.Tables[0].Rows[0]["CorrespondenceCode"], __paramSection, __paramText, true);
			}
			
			
			results = new DataSet();
			results.Tables.Add().Columns.Add("Result");
			results.Tables[0].Rows.Add(new object[] {tmp});
			recordsAffected = 1;
            return results;
        }

        /// <summary>
        /// Gets an unformatted text field.
        /// </summary>
        /// <param name="__paramTableName">Name of the table.</param>
        /// <param name="__paramFieldName">Name of the field.</param>
        /// <param name="__paramText">Text in the field.</param>
        /// <param name="dbConnection">DataBridge object.</param>
        /// <param name="recordsAffected">Yes.</param>
        /// <returns></returns>
        public static DataSet sp_getUnformattedText(string __paramTableName, string __paramFieldName, string __paramText, IDataBridge dbConnection, out int recordsAffected)
        {
			if (dbConnection == null)
				throw new System.ArgumentException("Bad Connection", "dbConnection");
            if (!(dbConnection is IDataBridgeFormatting))
                throw new System.ArgumentException("Bad Connection", "dbConnection");

			// Get field data.
			DataSet results = SystemStoredProcedures.sp_getFieldSchemaData(__paramTableName, "SYSTEM", __paramFieldName, dbConnection, out recordsAffected);
			
			string tmp = __paramText;
            if ((bool)results.Tables[0].Rows[0]["Formatted"])
            {
                tmp = (dbConnection as IDataBridgeFormatting).FormatField((int)results.Tables[0].Rows[0]["CorrespondenceCode"], (int)results.Tables[0].Rows[0]["SectionNumber"], __paramText, false);
			}
			
			results = new DataSet();
			results.Tables.Add().Columns.Add("Result");
			results.Tables[0].Rows.Add(new object[] {tmp});
			recordsAffected = 1;

			return results;
		}

        /// <summary>
        /// Delay caching.
        /// </summary>
        /// <param name="__paramDelay">Yes/No</param>
        /// <param name="connection">DataBridge object.</param>
        /// <param name="recordsAffected">Yes.</param>
        /// <returns></returns>
        public static DataSet sp_DelayCacheFlush(bool __paramDelay, IDataBridge connection, out int recordsAffected)
        {
            recordsAffected = 0;

            if (connection is IDataBridgeCacheManagement)
            {
                (connection as IDataBridgeCacheManagement).DelayCacheFlush(__paramDelay);
            }

			return null;
		}

        /// <summary>
        /// Flush the cache.
        /// </summary>
        /// <param name="connection">DataBridge object.</param>
        /// <param name="recordsAffected">Yes.</param>
        /// <returns></returns>
        public static DataSet sp_FlushCache(IDataBridge connection, out int recordsAffected)
        {
            recordsAffected = 0;

            if (connection is IDataBridgeCacheManagement)
            {
                (connection as IDataBridgeCacheManagement).FlushCache();
            }

			return null;
		}

        /// <summary>
        /// Gets the schema data for a table.
        /// </summary>
        /// <param name="__paramTableName">Name of the table.</param>
        /// <param name="__paramType">Correspondence code or file code.</param>
        /// <param name="__paramFieldName">Name of the field.</param>
        /// <param name="dbConnection">DataBridge object.</param>
        /// <param name="recordsAffected">Yes.</param>
        /// <returns></returns>
        public static DataSet sp_getFieldSchemaData(string __paramTableName, string __paramType, string __paramFieldName, IDataBridge dbConnection, out int recordsAffected)
        {
            if (dbConnection == null)
                throw new System.ArgumentException("Bad Connection", "dbConnection");


            DataTable table = DataSchemaBuilder.SetupTable(dbConnection, __paramTableName);
            DataSchemaBuilder.GetSchemaDetails(table, __paramTableName, __paramType, __paramFieldName, dbConnection);

            DataSet results = new DataSet();
            results.Tables.Add(table.Copy());
            recordsAffected = table.Rows.Count;
            return results;
		}


        /// <summary>
        /// Gets the schema data for a table.
        /// </summary>
        /// <param name="__paramTableName">Name of the table.</param>
        /// <param name="__paramType">Correspondence code or file code.</param>
        /// <param name="dbConnection">DataBridge object.</param>
        /// <param name="recordsAffected">Yes.</param>
        /// <returns></returns>
        public static DataSet sp_getSchemaData(string __paramTableName, string __paramType, IDataBridge dbConnection, out int recordsAffected)
		{
            if (dbConnection == null)
                throw new System.ArgumentException("Bad Connection", "dbConnection");
            

			DataTable table = DataSchemaBuilder.SetupTable(dbConnection, __paramTableName);
			DataSchemaBuilder.GetSchemaDetails(table, __paramTableName, __paramType, "", dbConnection);
			
			DataSet results = new DataSet();
			results.Tables.Add(table.Copy());
			recordsAffected = table.Rows.Count;
			return results;
		}

        /// <summary>
        /// Get the primary keys for a table.
        /// </summary>
        /// <param name="__paramTableName">Name of the table.</param>
        /// <param name="__paramType">Yes.</param>
        /// <param name="dataBridge">DataBridge object.</param>
        /// <param name="recordsAffected">Yes.</param>
        /// <returns></returns>
        public static DataSet sp_getPrimaryKeys(string __paramTableName, string __paramType, IDataBridge dataBridge, out int recordsAffected)
		{
			DataSet results = SystemStoredProcedures.sp_getSchemaData(__paramTableName,
				__paramType, dataBridge, out recordsAffected);
			DataSet pks = new DataSet();

			//create schema for return from proc
			DataTable table = pks.Tables.Add();
			table.Columns.Add("FieldName");
			foreach (DataRow row in results.Tables[0].Rows)
			{
				if ((bool)row["PrimaryKeyField"])
				{
					table.Rows.Add(new object[] {row["FieldName"]});
				}
			}
			recordsAffected = table.Rows.Count;
			return pks;
		}

        /// <summary>
        /// Get meta information for a stored procedure.
        /// </summary>
        /// <param name="__paramStoredProcedureName">Stored procedure name.</param>
        /// <param name="dbConnection">DataBridge object.</param>
        /// <param name="recordsAffected">Yes.</param>
        /// <returns></returns>
        public static DataSet sp_getStoredProcedureMetaInfo(string __paramStoredProcedureName, IDataBridge dbConnection, out int recordsAffected)
        {
            recordsAffected = 0;
            if (dbConnection == null)
                throw new System.ArgumentException("Bad Connection", "dbConnection");

            DataSet results = new DataSet();
            DataTable table = new DataTable(GetProcedureName(__paramStoredProcedureName) + "_MetaInfo");
            results.Tables.Add(table);
            table.Columns.Add("TableName", typeof(string));
            table.Columns.Add("ColumnNames", typeof(string));

            object storedProcedureInstance = GetInstance(__paramStoredProcedureName, dbConnection);
            MethodInfo method = null;

            if (storedProcedureInstance != null)
            {
                method = storedProcedureInstance.GetType().GetMethod(GetProcedureName(__paramStoredProcedureName));
            }

            if (method != null)
            {
                try
                {
                    object[] tableNameAttr = method.GetCustomAttributes(typeof(StoredProcedureTableNameAttribute), true);
                    object[] columnsAttr = method.GetCustomAttributes(typeof(StoredProcedureColumnsAttribute), true);

                    if (tableNameAttr.Length == 1 && columnsAttr.Length == 1)
                        table.Rows.Add(new object[]
						{
                                     ((StoredProcedureTableNameAttribute)tableNameAttr[0]).StoredProcedureTableName,
                                     ((StoredProcedureColumnsAttribute)columnsAttr[0]).Columns.ToString()
						}
                        );
                }
                catch { }
            }

            return results;
        }

        /// <summary>
        /// Gets meta data on a table.
        /// </summary>
        /// <param name="__paramTableName">Name of the table.</param>
        /// <param name="dbConnection">DataBridge object.</param>
        /// <param name="recordsAffected">Yes.</param>
        /// <returns></returns>
        public static DataSet sp_getTableMetaData(string __paramTableName, IDataBridge dbConnection, out int recordsAffected)
        {
            recordsAffected = 0;
            if (dbConnection == null)
                throw new System.ArgumentException("Bad Connection", "dbConnection");

            DataSet results = new DataSet();

			// Gets a table with an index _RNF_=0,0.
            DataTable table = dbConnection.ExecuteScan(__paramTableName, "_RNF_=0,0", null, null, null, null, 0, "");
            table.TableName = __paramTableName;
            results.Tables.Add(table.Copy());
            recordsAffected = table.Rows.Count;
            return results;
        }

        /// <summary>
        /// This takes and unformatted text value then formats it.
        /// </summary>
        /// <param name="__paramFieldCode">Correspondence code.</param>
        /// <param name="__paramSection">Yes.</param>
        /// <param name="__paramText">Text to format.</param>
        /// <param name="dbConnection">Yes.</param>
        /// <param name="format">Yes/No</param>
        /// <param name="recordsAffected">Yes.</param>
        /// <returns></returns>
        /// <remarks>
        /// This can't be passed a table name and field name because
        /// the field names will not be correct from the file perspective
        /// (these are the column names, not the field names) and the code
        /// below depends on finding the correct field item.  In order for
        /// this to work, the data passed into this is in the format of
        /// fieldName = '12345login35235w23445SOON        0001211001123'
        /// </remarks>
        private static DataSet FormatText(int __paramFieldCode, int __paramSection, string __paramText, IDataBridge dbConnection, bool format, out int recordsAffected)
        {
            if (dbConnection == null)
                throw new System.ArgumentException("Bad Connection", "dbConnection");
            if (!(dbConnection is IDataBridgeFormatting))
                throw new System.ArgumentException("Bad Connection", "dbConnection");

            string tmp = __paramText;
            tmp = (dbConnection as IDataBridgeFormatting).FormatField(__paramFieldCode, __paramSection, __paramText, format);

            // Build the data set to return.
            DataSet results = new DataSet();
            results.Tables.Add().Columns.Add("Result");
            results.Tables[0].Rows.Add(new object[] { tmp });

            recordsAffected = 1;

            return results;
        }

        private static DataSet GetColumnAliasMappings(StoredProcedureAliasInformationAttribute aliasInformationAttribute, StoredProcedureTableNameAttribute tableNameAttribute)
        {
            DataTable table = new DataTable();
            table.Columns.Add("AliasColumn");
            table.Columns.Add("OriginalColumn");
            table.Columns.Add("OriginalTable");

            bool alsoSingleTable = false;
            if (aliasInformationAttribute == null || tableNameAttribute == null)
            {
                DataSet emptyResults = new DataSet();
                emptyResults.Tables.Add(table);
                return emptyResults;
            }
            string primaryTableName = aliasInformationAttribute.GetActualTableName(tableNameAttribute.StoredProcedureTableName);

            table.ExtendedProperties.Add("PrimaryKeyTable", primaryTableName);

            Dictionary<string, string> aliases = aliasInformationAttribute.AliasToActualColumnNames;

            foreach (string alias in aliases.Keys)
            {
                string tableName = aliasInformationAttribute.GetTrueActualTableName(alias);

                if (tableName.Length == 0)
                {
                    tableName = primaryTableName;
                    alsoSingleTable = true;
                }
                
                table.Rows.Add(new object[3] { alias, aliasInformationAttribute.GetOnlyActualColumnName(alias), tableName });
            }

            if (alsoSingleTable)
            {
                table.ExtendedProperties.Add("SingleTableName", primaryTableName);
            }

            DataSet results = new DataSet();
            results.Tables.Add(table);

            return results;
        }

        /// <summary>
        /// given a stored procedure name, get an instance of the intended 
        /// object
        /// valid: beverages.dll;company.beverages;SelectSoftDrinks
        /// default: SelectSoftDrinks
        /// </summary>
        /// <param name="storedProcedureName"></param>
        /// <returns></returns>
        public static object GetInstance(string storedProcedureName, IDataBridge connection)
        {
            object instance = null;
            string[] names = storedProcedureName.Split(new Char[] { ';' });
            
            if (names.Length == 3)
            {
                // Extra Dll and class name
                string assemblyPath = PathRegistrar.ResolveUrl(names[0]);
                string assemblyKey = string.Format("{0};{1}", assemblyPath, names[1]);
                if (_assemblyHash.Contains(assemblyKey))
                {
                    instance = _assemblyHash[assemblyKey];
                }
                else
                {
                    Assembly assembly = System.Reflection.Assembly.LoadFrom(assemblyPath);
                    instance = assembly.CreateInstance(names[1]);
                    _assemblyHash.Add(assemblyKey, instance);
                }                
            }
            else if (names.Length == 2 || names.Length == 1)
            {
                instance = new SystemStoredProcedures();
            }
            else if(names.Length >= 4)
            {
                // FromSPS
                // 1) look into the resource and look for its name
                // 2) if found, extract resource and compile code using the 
                // xSQLController
                // 3) use templates, etc and return instance of that object.
                string pathOfDll = PathRegistrar.ResolveUrl(names[0]);
                string hashKey = string.Format("{0};{1};{2}", pathOfDll, names[1], names[2]);
                
                if (_spHash.Contains(hashKey))
                {
                    instance = _spHash[hashKey];
                }
                else
                {
                    Assembly source = System.Reflection.Assembly.LoadFrom(pathOfDll);
                    string query;
                    using (System.IO.StreamReader reader = new System.IO.StreamReader(source.GetManifestResourceStream(names[2])))
                    {
                        query = reader.ReadToEnd();
                    }
                    StoredProcedure sp = new StoredProcedure();
                    GenerateStoredProcedure(query, connection, ref sp);
                    instance = sp.spClass;
                    _spHash.Add(hashKey, instance);
                }
            }

            return instance;
        }

        /// <summary>
        /// given a stored procedure name, extract the procedure name from it
        /// e.g.,
        /// beverages.dll;company.beverages;SoftDrinks --> SoftDrinks
        /// Default >> self
        /// </summary>
        /// <param name="storedProcedureName"></param>
        /// <returns></returns>
        public static string GetProcedureName(string storedProcedureName)
        {
            string procedureName = "";
            string[] names = storedProcedureName.Split(new Char[] { ';' });
            if (names.Length == 4)
                procedureName = names[3];
            else if (names.Length == 3)
                procedureName = names[2];
            else if (names.Length == 2)
                procedureName = names[1];
            else if (names.Length == 1)
                procedureName = storedProcedureName;
                
            return procedureName.Trim();
        }

        public static void GenerateStoredProcedure(string query, IDataBridge connection, ref StoredProcedure storedProcedure)
        {
            xSQLController controller = new xSQLController();
            controller.Initialize(connection);
            ArrayList procedures = controller.Parse(query);

            foreach (StoredProcedure proc in procedures)
            {
                if (!proc.Valid)
                    throw new xSQLParserException(proc.Errors);
            }

            // Generate a random class name to avoid compile errors.
            System.Random rand = new System.Random(DateTime.Now.Millisecond);

            controller.GenerateCode(procedures);
            foreach (StoredProcedure proc in procedures)
            {
                if (!proc.Valid)
                    throw new xSQLParserException(proc.Errors);
            }
            string className = "sp" + rand.Next(100000000);
            Assembly spAssembly = controller.Compile(procedures, "tmp", className, "", "", "");
            storedProcedure = (StoredProcedure)procedures[0];
            storedProcedure.spAssembly = spAssembly;
            storedProcedure.spClass = spAssembly.CreateInstance("tmp." + className);
        }

        private static Hashtable _assemblyHash = new Hashtable();
        private static Hashtable _spHash = new Hashtable();
    }
}
