/*
 * Declares a record's field values, addressed either by field number or by name, with FieldSchema
 * giving the field list behind both. Values can be read and written as object through the
 * indexers, in bulk through object arrays, or through typed Get and Put pairs for common .NET
 * types, including offset-based byte and char copies.
 */
using System;

namespace Sage.Data.CRE.Transactional
{
	public interface IDataRecordBuffer
	{
		IDataFieldSchema FieldSchema
		{
			get;
		}

		/// <summary>
		/// Gives untyped access by number; the name indexer below covers the same fields, and
		/// FieldSchema.GetFieldNum turns a name into its number.
		/// </summary>
		object this[int num]
		{
			get;set;
		}

		object this[string name]
		{
			get;set;
		}

		void Clear();

		int GetValues(object[] values);

		int PutValues(object[] values);

		bool GetBoolean(int num);

		void PutBoolean(int num, bool b);

		byte GetByte(int num);

		void PutByte(int num, byte by);

		/// <summary>
		///  Warning: A default value is supplied based on the mapped data type from CRE.
		/// The mapping is as follows: Alphanumeric -> string; Date -> string; Decimal -> string; Month -> string;
		/// Numeric -> int
		/// </summary>
		sbyte GetSByte(int num); 

		void PutSByte(int num, sbyte by);

		/// <summary>
		/// Follows the chunked-copy shape of ADO.NET's IDataRecord.GetBytes: an offset within the
		/// field, a destination array with its own offset, and a length, returning a long.
		/// </summary>
		long GetBytes(int num, long fieldOffset, byte[] buffer, int bufferOffset, int length);

		long PutBytes(int num, long fieldOffset, byte[] buffer, int bufferOffset, int length);

		char GetChar(int num);

		void PutChar(int num, char ch);

		long GetChars(int num, long fieldOffset, char[] buffer, int bufferOffset, int length);

		long PutChars(int num, long fieldOffset, char[] buffer, int bufferOffset, int length);

		DateTime GetDateTime(int num);

		void PutDateTime(int num, DateTime dt);

		decimal GetDecimal(int num);

		void PutDecimal(int num, decimal dec);

		double GetDouble(int num);

		void PutDouble(int num, double dbl);

		float GetFloat(int num);

		void PutFloat(int num, float fl);

		Guid GetGuid(int num);

		void PutGuid(int num, Guid guid);

		UInt16 GetUInt16(int num);

		void PutUInt16(int num, UInt16 by);

		UInt32 GetUInt32(int num);

		void PutUInt32(int num, UInt32 by);

		Int16 GetInt16(int num);

		void PutInt16(int num, Int16 n);

		Int32 GetInt32(int num);

		void PutInt32(int num, Int32 n); 

		Int64 GetInt64(int num);

		void PutInt64(int num, Int64 n);

		string GetString(int num);

		void PutString(int num, string s);
	}
}
