/*
 * Field schema for one header definition. The field count and the ordinal mapping come from the
 * HeadDef, while name, description, type and validity checks are passed to the shared dictionary.
 */
using System;

namespace Sage.Data.CRE.Transactional {
	internal class IOHeaderFieldSchema : IDataFieldSchema, IDataFieldSchemaEx {
		private IVirtualDictionary _dct;
		private HeadDef _headDef;
		#region Constructor
		public IOHeaderFieldSchema(IVirtualDictionary dct, int num) {
			_dct = dct;
			_headDef = _dct.GetHeadDef(num);
		}
		#endregion
		#region Public Methods

		#region IDataFieldSchema Members

		public int FieldCount {
			get { return _headDef.NumFields; }
		}

		public bool IsValidFieldName(string name) {
			return _dct.IsValidFieldName(name);
		}

		public int GetFieldNum(string name) {
			// The name is upper-cased before lookup, so "amount" and "AMOUNT" resolve to the same
			// field.
			return _dct.GetFieldNum(name.ToUpper());
		}

		public int GetFieldNumByOrdinal(int i) {
			// Header fields are numbered consecutively from StartField; with StartField 10,
			// ordinal 2 is field 12.
			return _headDef.StartField + i;
		}

		public string GetFieldName(int num) {
			return _dct.GetFieldDef(num).FieldName;
		}

		public string GetFieldDescription(int num) {
			return _dct.GetFieldDef(num).FieldDescription;
		}

		public Type GetFieldType(int num) {
			return _dct.GetFieldType(num);
		}

		#endregion

		public FieldDef GetFieldDef(int num){
			return _dct.GetFieldDef(num);
		}

		#endregion
	}
}
