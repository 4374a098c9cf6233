/*
 * Describes the indexes of one record type in a virtual dictionary. The constructor builds the key
 * list once. It starts with an entry of ID 0 for the primary key, taken from the record
 * definition. Each alternate key of the file that belongs to this record number follows, with its
 * position in the file's key list as its ID. The lookup methods scan that list by ID or by
 * description, and field names are resolved through the dictionary on each call.
 */
using System;
using System.Collections.Generic;

namespace Sage.Data.CRE.Transactional
{
	/// <queryable />
	class IORecordIndexSchema : IDataIndexSchema
	{				
		private IVirtualDictionary _dct;
		private List<KeyDef> _keys;

		/// <summary>
		/// num is the record number; it selects both the record definition and which alternate keys
		/// are kept.
		/// </summary>
		public IORecordIndexSchema(IVirtualDictionary dct, int num)
		{
			_dct = dct;
			_keys = new List<KeyDef>();

			KeyDef key = new KeyDef();

			// primary index description doesn't exist
			key.KeyID = 0;
			key.KeyDescription = "PrimaryKey";			
			RecordDef recdef = _dct.GetRecordDef(num);
			key.NumFields = recdef.NumKeyFields;

            // The primary key's fields are taken to be consecutive from StartField, and all
            // fifteen slots are filled; only the first NumFields are read later. Example:
            // StartField 10 and NumKeyFields 2 give FieldNum1 10 and FieldNum2 11, and callers see
            // fields 10 and 11.
            int i = 0;
            key.FieldNum1 = recdef.StartField + i++;
            key.FieldNum2 = recdef.StartField + i++;
            key.FieldNum3 = recdef.StartField + i++;
            key.FieldNum4 = recdef.StartField + i++;
            key.FieldNum5 = recdef.StartField + i++;
            key.FieldNum6 = recdef.StartField + i++;
            key.FieldNum7 = recdef.StartField + i++;
            key.FieldNum8 = recdef.StartField + i++;
            key.FieldNum9 = recdef.StartField + i++;
            key.FieldNum10 = recdef.StartField + i++;
            key.FieldNum11 = recdef.StartField + i++;
            key.FieldNum12 = recdef.StartField + i++;
            key.FieldNum13 = recdef.StartField + i++;
            key.FieldNum14 = recdef.StartField + i++;
            key.FieldNum15 = recdef.StartField + i++;

			_keys.Add(key);

			// Alternate keys are numbered from 1 up to NumAltKeys, and only those whose RecordNum
			// matches are kept. IDs can therefore have gaps: if keys 1 and 3 belong here, the IDs
			// are 0, 1 and 3.
			FileDef fdef = _dct.GetFileDef();
			
			// add the real keys.
			for (int j = 1; j <= fdef.NumAltKeys; j ++)
			{
				KeyDef keyDef = _dct.GetKeyDef(j);
				if (num == keyDef.RecordNum)
				{
					keyDef.KeyID = j;
					_keys.Add(keyDef);
				}
			}
		}

		#region Helper function
		/// <summary>
		/// Puts the fifteen FieldNum properties in slot order so callers can index them by key
		/// position.
		/// </summary>
		private int[] GetKeyFields(KeyDef keyDef)
		{
			int[] fields = new int[15];
			fields[0] = keyDef.FieldNum1;
			fields[1] = keyDef.FieldNum2;
			fields[2] = keyDef.FieldNum3;
			fields[3] = keyDef.FieldNum4;
			fields[4] = keyDef.FieldNum5;
			fields[5] = keyDef.FieldNum6;
			fields[6] = keyDef.FieldNum7;
			fields[7] = keyDef.FieldNum8;
			fields[8] = keyDef.FieldNum9;
			fields[9] = keyDef.FieldNum10;
			fields[10] = keyDef.FieldNum11;
			fields[11] = keyDef.FieldNum12;
			fields[12] = keyDef.FieldNum13;
			fields[13] = keyDef.FieldNum14;
			fields[14] = keyDef.FieldNum15;

			return fields;
		}

		#endregion

		#region IDataIndexSchema Members

		/// <include file='Interfaces.doc.xml' path='doc/members[@name="IDataIndexSchema"]/IndexCount/*' />
		public int IndexCount
		{
			get { return _keys.Count; }
		}

		/// <include file='Interfaces.doc.xml' path='doc/members[@name="IDataIndexSchema"]/GetIndexNum/*' />
		public int GetIndexNum(string name)
		{
            // The first match by description wins, compared case-sensitively with ordinal string
            // equality; an unknown name raises ArgumentException.
            foreach (KeyDef key in _keys)
            {
                if (name == key.KeyDescription)
                    return key.KeyID;
            }

            string msg = string.Format("No index with name {0} was found.", name);
            throw new ArgumentException(msg, "name");
		}

		/// <include file='Interfaces.doc.xml' path='doc/members[@name="IDataIndexSchema"]/GetIndexName/*' />
		public string GetIndexName(int num)
		{
            foreach (KeyDef key in _keys)
            {
                if (num == key.KeyID)
                    return key.KeyDescription;
            }

            string msg = string.Format("No index number {0} was found.", num);
            throw new ArgumentException(msg, "num");
        }

		/// <include file='Interfaces.doc.xml' path='doc/members[@name="IDataIndexSchema"]/GetIndexNumByOrdinal/*' />
		public int GetIndexNumByOrdinal(int ord)
		{
            // ord is a position in the list, not an ID: with IDs 0, 1 and 3, ordinal 2 returns 3.
            // An ord outside 0 to IndexCount-1 raises the List indexer's
            // ArgumentOutOfRangeException.
            return _keys[ord].KeyID;
		}

		/// <include file='Interfaces.doc.xml' path='doc/members[@name="IDataIndexSchema"]/GetIndexFieldNames/*' />
		public string[] GetIndexFieldNames(int num)
		{
			foreach (KeyDef key in _keys)
			{
				if (num == key.KeyID)
				{
					// Only the first NumFields slots are turned into names, each through a
					// dictionary field lookup, in key order.
					int[] fields = GetKeyFields(key);
					string[] names = new string[key.NumFields];
					for (int i = 0; i < key.NumFields; i ++)
					{
						FieldDef fDef = _dct.GetFieldDef(fields[i]);
						names[i] = fDef.FieldName;
					}
					return names;
				}
			}
            string msg = string.Format("No index number {0} was found.", num);
            throw new ArgumentException(msg, "num");
		}

		/// <include file='Interfaces.doc.xml' path='doc/members[@name="IDataIndexSchema"]/GetIndexFieldNums/*' />
		public int[] GetIndexFieldNumbers(int num)
		{
			foreach (KeyDef key in _keys)
			{
				if (num == key.KeyID)
				{
					int[] fields = GetKeyFields(key);
					int[] nums = new int[key.NumFields];
					for (int i = 0; i < key.NumFields; i ++)
					{
						nums[i] = fields[i];
					}
					return nums;
				}
			}
            string msg = string.Format("No index number {0} was found.", num);
            throw new ArgumentException(msg, "num");

		}
		#endregion
	}
}
