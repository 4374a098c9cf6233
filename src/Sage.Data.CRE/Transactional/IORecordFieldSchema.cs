/*
 * Presents one record definition of a virtual dictionary as a field schema. The record definition
 * supplies the count and the first field number, and the dictionary answers all name, description
 * and type lookups.
 */
using System;

namespace Sage.Data.CRE.Transactional
{
	internal class IORecordFieldSchema : IDataFieldSchema, IDataFieldSchemaEx
	{
		private IVirtualDictionary _dct;
		private RecordDef _recDef;

		public IORecordFieldSchema(IVirtualDictionary dct, int num)
		{
			_dct = dct;
			_recDef = _dct.GetRecordDef( num );
		}

		#region IDataFieldSchema Members

		public int FieldCount { get { return _recDef.NumFields; } }

		public bool IsValidFieldName( string name )
		{
			return _dct.IsValidFieldName( name );
		}

		public int GetFieldNum( string name )
		{
			// The name is upper-cased before the lookup here, while IsValidFieldName passes it on
			// unchanged.
			return _dct.GetFieldNum( name.ToUpper() );
		}

		public int GetFieldNumByOrdinal( int i )
		{
			// Field numbers are counted across the whole dictionary: with StartField 40, ordinal 2
			// maps to field 42.
			return _recDef.StartField + i;
		}

		public string GetFieldName( int num )
		{
			return _dct.GetFieldDef( num ).FieldName;
		}

		public string GetFieldDescription( int num )
		{
			return _dct.GetFieldDef( num ).FieldDescription;
		}

		public Type GetFieldType( int num )
		{
			return _dct.GetFieldType( num );
		}

		#endregion

		#region IDataFieldSchemaEx Members

		public FieldDef GetFieldDef( int num )
		{
			return _dct.GetFieldDef( num );
		}

		#endregion
	}
}
