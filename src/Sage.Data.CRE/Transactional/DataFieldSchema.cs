/*
 * Exposes an array of field descriptions through IDataFieldSchema with 1-based field numbers,
 * where number n refers to array entry n-1. Name lookups ignore case and scan the array from the
 * start, so the first matching entry wins.
 */
using System;
using Sage.Data.AOF;

namespace Sage.Data.CRE.Transactional
{
	internal sealed class DataFieldSchema : IDataFieldSchema
	{        
		private FieldSchemaInfo[] _schema;

		public DataFieldSchema(FieldSchemaInfo[] schema)
		{
			_schema = schema;
		}

        #region IDataFieldSchema Members

        public int FieldCount
        {
            get { return _schema.Length; }
        }

        public bool IsValidFieldName(string name)
        {
            bool found = false;
            for (int i = 0; i < _schema.Length; i++)
            {
                // The true argument makes the comparison ignore case under the current culture.
                if (String.Compare(name, _schema[i].FieldName, true) == 0)
                {
                    found = true; break;
                }
            }
            return found;
        }

        public int GetFieldNum(string name)
        {
            for (int i = 0; i < _schema.Length; i++)
            {
                if (String.Compare(name, _schema[i].FieldName, true) == 0)
                {
                    // For example, a name matching the first entry returns 1.
                    return i + 1;
                }
            }
            // Unknown names throw rather than returning a sentinel value. IsValidFieldName tests a
            // name without throwing.
            throw new System.IndexOutOfRangeException(
                String.Format("Field name {0} is not in this schema.", name));
        }

        public int GetFieldNumByOrdinal(int i)
        {
            // Converts a 0-based ordinal to a field number without checking its range.
            return i + 1;
        }

        public string GetFieldName(int num)
        {
            // A num of 0, or one above FieldCount, throws IndexOutOfRangeException.
            return _schema[num - 1].FieldName;
        }

        public string GetFieldDescription(int num)
        {
            // Returns the field name as the description.
            return _schema[num - 1].FieldName;
        }

        public Type GetFieldType(int num)
        {
            return _schema[num - 1].FieldType;
        }

        #endregion
    }
}
