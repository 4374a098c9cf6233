/*
 * Reads catalog entries as FileDef, HeadDef, RecordDef, KeyDef, FieldDef, ItemAlpha, SecureDef and
 * AuthDef structures, and maps field names to numbers and types.
 */
using System;

namespace Sage.Data.CRE.Transactional
{
	public interface IVirtualDictionary
	{
		FileDef GetFileDef();

		HeadDef GetHeadDef(int num);
		
		RecordDef GetRecordDef(int num);
		
		KeyDef GetKeyDef(int num);
		
		FieldDef GetFieldDef(int num);
		
		ItemAlpha GetItemAlpha(int fieldNum, int num);
		
		SecureDef GetSecureDef(int num);
		
		AuthDef GetAuthDef(int num);

		bool IsValidFieldName(string name);
		
		int GetFieldNum(string name);
		
		string GetFieldName(int num);
		
		Type GetFieldType(int num);
	}
}
