/*
 * Describes a table's indexes as a fixed array of entries. Each entry has a name, a number, and
 * parallel arrays of field names and field numbers. The static methods build the common layouts,
 * and every lookup scans the array in order, throwing ArgumentException when nothing matches.
 */
using System;

namespace Sage.Data.CRE.Transactional
{
	internal sealed class DataIndexSchema : IDataIndexSchema
	{
		private IndexSchemaInfo[] _info;

		public static DataIndexSchema NoKey()
		{
			IndexSchemaInfo[] info = new IndexSchemaInfo[1];
			// The number -1 marks the entry that has no key fields.
			info[0].Name = "NoKey";
			info[0].Num = -1;
			info[0].FieldNames = new string[ 0 ];
			info[0].FieldNums  = new int[ 0 ];
			return new DataIndexSchema(info);
		}
		public static DataIndexSchema PrimaryKey(string[] names, int[] nums)
		{
			IndexSchemaInfo[] info = new IndexSchemaInfo[1];
			info[0].Name = "PrimaryKey";
			// The primary key always uses number 0, and the given arrays are stored by reference.
			info[0].Num = 0;
			info[0].FieldNames = names;
			info[0].FieldNums  = nums;
			return new DataIndexSchema(info);
		}
		public static DataIndexSchema PrimaryKeyAndNoKey(string[] names, int[] nums)
		{
			// Array order sets the ordinals: PrimaryKey is ordinal 0 and NoKey is ordinal 1, so
			// GetIndexNumByOrdinal(1) returns -1.
			IndexSchemaInfo[] info = new IndexSchemaInfo[2];
			info[0].Name = "PrimaryKey";
			info[0].Num = 0;
			info[0].FieldNames = names;
			info[0].FieldNums  = nums;
			info[1].Name = "NoKey";
			info[1].Num = -1;
			info[1].FieldNames = new string[ 0 ];
			info[1].FieldNums  = new int[ 0 ];
			return new DataIndexSchema(info);
		}
		
		public DataIndexSchema(IndexSchemaInfo[] info)
		{
			_info = info;
		}
		
		public int IndexCount { get { return _info.Length; } }
		
		public int GetIndexNum(string name)
		{
			for (int i=0; i < _info.Length; i++) 
			{
				// Case-sensitive match; the first entry with that name wins.
				if (string.Compare(name, _info[i].Name) == 0)
				{
					return _info[i].Num;
				}
			}
			string message = string.Format("No index with name {0} was found.", name);
			throw new ArgumentException(message, "name");
		}
		
		public string GetIndexName(int num)
		{
			for (int i=0; i < _info.Length; i++) 
			{
				if (_info[i].Num == num)
				{
					return _info[i].Name;
				}
			}
			string message = string.Format("No index number {0} was found.", num);
			throw new ArgumentException(message, "num");
		}

		public int GetIndexNumByOrdinal(int ord)
		{
			// No search is done: ord is an array position, and a value out of range throws
			// IndexOutOfRangeException.
			return _info[ord].Num;
		}
		
		public string[] GetIndexFieldNames(int num)
		{
			for (int i=0; i < _info.Length; i++) 
			{
				if (_info[i].Num == num) 
				{
					// Returns the stored array itself, so changes made by the caller alter this
					// schema.
					return _info[i].FieldNames;
				}
			}
			string message = string.Format("No index number {0} was found.", num);
			throw new ArgumentException(message, "num");
		}
		
		public int[] GetIndexFieldNumbers(int num)
		{
			for (int i=0; i < _info.Length; i++) 
			{
				if (_info[i].Num == num) 
				{
					return _info[i].FieldNums;
				}
			}
			string message = string.Format("No index number {0} was found.", num);
			throw new ArgumentException(message, "num");
		}
	}
}
