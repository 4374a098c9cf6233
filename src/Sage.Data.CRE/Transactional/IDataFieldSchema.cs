using System;

namespace Sage.Data.CRE.Transactional
{
	public interface IDataFieldSchema
	{
		int FieldCount
		{
			get;
		}
		
		string GetFieldName(int num);
		
		string GetFieldDescription(int num);
		
		int GetFieldNum(string name);
		
		int GetFieldNumByOrdinal(int ord);
		
		Type GetFieldType(int num);
		
		bool IsValidFieldName(string name);
	}

	/// <summary>
	/// Extensions to IDataFieldSchema.
	/// </summary>
	public interface IDataFieldSchemaEx
	{
		/// <summary>
		/// Returns a <see cref="FieldDef"/> stucture from the database representing the data
		/// for a single, indentified field.
		/// </summary>
		/// <param name="num">The field number for the field.</param>
		/// <returns>A <see cref="FieldDef"/> structure containing the field's meta-data.</returns>
		FieldDef GetFieldDef(int num);
	}
}
