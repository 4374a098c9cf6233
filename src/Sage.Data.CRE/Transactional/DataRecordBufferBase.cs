/*
 * Supplies an abstract record buffer in which every typed getter and setter goes through the
 * abstract indexers, so a subclass only has to provide field access by number and by name, a field
 * schema and Clear. Typed getters unbox the stored object with a direct cast: the value must
 * already be exactly that type, otherwise an InvalidCastException is thrown, and a null value read
 * as a value type throws NullReferenceException. GetValues and PutValues copy between an array and
 * the buffer in schema ordinal order, translating each ordinal to a field number through the
 * schema.
 */
using System;

namespace Sage.Data.CRE.Transactional
{
    internal abstract class DataRecordBufferBase : IDataRecordBuffer
    {
        /// <summary>
        /// Copies at most values.Length fields. With a 5-field schema and a 3-item array, ordinals
        /// 0 to 2 are read and 3 is returned. Slot i gets the field the schema maps ordinal i to,
        /// so slots follow ordinal order, not field numbers.
        /// </summary>
        public int GetValues(object[] values)
        {
            IDataFieldSchema schema = this.FieldSchema;
            int num = schema.FieldCount;

            if(num > values.Length)
                num = values.Length;
            
            // The schema is asked for each field number separately, so ordinals and field numbers
            // may differ; for example, ordinal 0 may be field 7.
            for(int i = 0 ; i < num ; i++)
            {
                int fnum = schema.GetFieldNumByOrdinal(i);
                values[i] = this[fnum];
            }

            return num;
        }

        /// <summary>
        /// Mirror of GetValues: writes values[i] into the field at ordinal i and stops at the
        /// shorter of the array and the schema. Extra array items are ignored, fields past the
        /// array keep their values, and the count written is returned.
        /// </summary>
        public int PutValues(object[] values)
        {
            IDataFieldSchema schema = this.FieldSchema;
            int num = schema.FieldCount;

            if(num > values.Length)
                num = values.Length;
            
            for(int i = 0 ; i < num ; i++)
            {
                int fnum = schema.GetFieldNumByOrdinal(i);
                this[fnum] = values[i];
            }

            return num;
        }

        public bool GetBoolean(int num)
        {
            return (bool)this[num];
        }

        public void PutBoolean(int num, bool b)
        {
            this[num] = b;
        }

        public byte GetByte(int num)
        {
            return (byte)this[num];
        }

        public void PutByte(int num, byte by)
        {
            this[num] = by;
        }

        public SByte GetSByte(int num)
        {
            return (SByte)this[num];
        }

        public void PutSByte(int num, SByte by)
        {
            this[num] = by;
        }

        public long GetBytes(int num, long fieldOffset, byte[] buffer, int bufferOffset, int length)
        {
            return 0;
        }

        public long PutBytes(int num, long fieldOffset, byte[] buffer, int bufferOffset, int length)
        {
            return 0;
        }

        public char GetChar(int num)
        {
            return (char)this[num];
        }

        public void PutChar(int num, char ch)
        {
            this[num] = ch;
        }

        public long GetChars(int num, long fieldOffset, char[] buffer, int bufferOffset, int length)
        {
            return 0;
        }

        public long PutChars(int num, long fieldOffset, char[] buffer, int bufferOffset, int length)
        {
            return 0;
        }

        public UInt16 GetUInt16(int num)
        {
            return (UInt16)this[num];
        }

        public void PutUInt16(int num, UInt16 n)
        {
            this[num] = n;
        }

        public UInt32 GetUInt32(int num)
        {
            return (UInt32)this[num];
        }

        public void PutUInt32(int num, UInt32 n)
        {
            this[num] = n;
        }

        public Int16 GetInt16(int num)
        {
            return (Int16)this[num];
        }

        public void PutInt16(int num, Int16 n)
        {
            this[num] = n;
        }

        public Int32 GetInt32(int num)
        {
            return (Int32)this[num];
        }

        public void PutInt32(int num, Int32 n)
        {
            this[num] = n;
        }

        public Int64 GetInt64(int num)
        {
            return (Int64)this[num];
        }

        public void PutInt64(int num, Int64 n)
        {
            this[num] = n;
        }

        /// <summary>
        /// Accepts either a stored DateTime or a string. Strings go through DateTime.Parse with the
        /// current culture, so a malformed string throws FormatException; any other stored type
        /// fails the final cast.
        /// </summary>
        public DateTime GetDateTime(int num)
        {
            object obj = this[num];
            string s = obj as String;
            
            if(s != null)
                return DateTime.Parse(s);
                
            return (DateTime)obj;
        }

        public void PutDateTime(int num, DateTime dt)
        {
            this[num] = dt;
        }

        public decimal GetDecimal(int num)
        {
            return (decimal)this[num];
        }

        public void PutDecimal(int num, decimal dec)
        {
            this[num] = dec;
        }

        public Guid GetGuid(int num)
        {
            return (Guid)this[num];
        }

        public void PutGuid(int num, Guid guid)
        {
            this[num] = guid;
        }

        public double GetDouble(int num)
        {
            return (double)this[num];
        }

        public void PutDouble(int num, double dbl)
        {
            this[num] = dbl;
        }

        public float GetFloat(int num)
        {
            return (float)this[num];
        }

        public void PutFloat(int num, float fl)
        {
            this[num] = fl;
        }

        public string GetString(int num)
        {
            return (string)this[num];
        }

        public void PutString(int num, string s)
        {
            this[num] = s;
        }

        /// <summary>
        /// These members carry all storage; every typed accessor above reaches data only through
        /// the indexers, so changing how a subclass maps numbers or names changes all of them.
        /// </summary>
        public abstract void Clear();
        public abstract IDataFieldSchema FieldSchema {get;}
        /// <summary>
        /// The numeric indexer is the one used by GetValues, PutValues and every typed Get and Put
        /// method.
        /// </summary>
        public abstract object this[int num]{get; set;}
        public abstract object this[string name]{get; set;}
    }
}
