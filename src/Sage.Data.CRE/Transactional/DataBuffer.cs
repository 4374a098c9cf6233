/*
 * Exposes the public fields of a given type as a record buffer whose values can be reached by
 * field number, by field name or by ordinal position, reading and writing one instance of that
 * type through reflection. The constructor scans the type's public fields once. It keeps those
 * that carry FieldAttribute and are not marked Ignore, and from them builds lookup tables by name
 * and by number, an ordered list of non-internal fields for ordinal access, and a list of key
 * fields that makes up the only index. Clear creates the instance that every indexer and typed
 * Get/Put method then works on. InternalBufferObject lets a caller swap in another instance of
 * exactly the same type.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;

namespace Sage.Data.CRE.Transactional
{
    internal class DataBuffer : IDataRecordBuffer, IDataFieldSchema, IDataIndexSchema
    {
        /// <summary>
        /// Pairs a reflected field with its attribute. Lookups return copies of this struct, and
        /// neither member is changed after construction.
        /// </summary>
        private struct Field
        {
            public Field(FieldInfo info, FieldAttribute attr)
            {
                Info = info;
                Attr = attr;
            }

            public FieldInfo Info;
            public FieldAttribute Attr;
        };

        private Type _type;
        private object _buffer;
        /// <summary>
        /// Ordinal order is the order in which GetFields returned the fields, with internal fields
        /// skipped, so an ordinal and a field number can differ.
        /// </summary>
        private List<Field> _fields;
        private List<Field> _primaryKey;
        /// <summary>
        /// Keys are compared ignoring case, so "file_id" and "FILE_ID" find the same field.
        /// </summary>
        private Hashtable _nameMap;
        /// <summary>
        /// Keyed by the boxed attribute Number. Hashtable compares boxed ints by value, so a lookup
        /// with a freshly boxed int finds the entry.
        /// </summary>
        private Hashtable _numMap;

        public DataBuffer(Type type)
        {
            _type = type;
            _fields = new List<Field>();
            _primaryKey = new List<Field>();
            _nameMap = new Hashtable(StringComparer.OrdinalIgnoreCase);
            _numMap = new Hashtable();

            // GetFields with no arguments returns only public fields, so non-public fields never
            // become part of the record, even when they carry FieldAttribute.
            FieldInfo[] fields = _type.GetFields();

            foreach (FieldInfo info in fields)
            {
                FieldAttribute attr = (FieldAttribute)Attribute.GetCustomAttribute(info, typeof(FieldAttribute));

                // A field with no FieldAttribute, or one with Ignore set, cannot be reached by any
                // lookup.
                if (attr != null && !attr.Ignore)
                {
                    Field field = new Field(info, attr);

                    // Internal fields can still be reached by name and number, but they are left
                    // out of FieldCount, ordinal access and GetValues/PutValues.
                    if (!attr.Internal)
                    {
                        _fields.Add(field);
                    }

                    // Hashtable.Add throws on a duplicate key, so two fields that share a name
                    // (ignoring case) or a number make the constructor throw.
                    _nameMap.Add(attr.Name, field);
                    _numMap.Add(attr.Number, field);

                    // Key fields are kept in scan order, and that order becomes the column order
                    // of index 0.
                    if (attr.Key)
                    {
                        _primaryKey.Add(field);
                    }
                }
            }

            // Creating the instance here means the indexers work before anything is loaded. The
            // type needs a public parameterless constructor, or must be a value type, for
            // Activator.CreateInstance to succeed.
            Clear();
        }

        ~DataBuffer()
        {
            CloseBuffer();
        }

        /// <summary>
        /// Drops every reference, after which any lookup or value access hits a null table or list.
        /// </summary>
        public void CloseBuffer()
        {
            _type = null;
            _fields = null;
            _primaryKey = null;
            _buffer = null;
            _nameMap = null;
            _numMap = null;
        }

        public object InternalBufferObject
        {
            get
            {
                return (_buffer);
            }
            set
            {
                // The check needs the exact type, so an instance of a derived type is rejected. A
                // null value fails at GetType before the comparison is made.
                if (value.GetType() != _type)
                {
                    throw new InvalidCastException();
                }

                _buffer = value;
            }
        }

        /// <summary>
        /// Hashtable returns null for a missing key, and that null is turned into an
        /// IndexOutOfRangeException naming the field.
        /// </summary>
        private Field GetField(string name)
        {
            object obj = _nameMap[name];

            if (obj == null)
            {
                throw new IndexOutOfRangeException(String.Format("Field name {0} was not found.", name));
            }

            return ((Field)obj);
        }

        private Field GetField(int num)
        {
            object obj = _numMap[num];

            if (obj == null)
            {
                throw new IndexOutOfRangeException(String.Format("Field number {0} was not found.", num));
            }

            return ((Field)obj);
        }

        /// <summary>
        /// The ordinal counts only non-internal fields. An out-of-range ordinal throws from the
        /// List indexer.
        /// </summary>
        private Field GetFieldByOrdinal(int ord)
        {
            return (_fields[ord]);
        }

        public int FieldCount
        {
            get
            {
                return (_fields.Count);
            }
        }

        /// <summary>
        /// Unlike GetField, this reports a missing name by returning false instead of throwing.
        /// Internal fields count as valid names.
        /// </summary>
        public bool IsValidFieldName(string name)
        {
            object obj = _nameMap[name];

            if (obj == null)
            {
                return (false);
            }

            return (true);
        }

        public int GetFieldNum(string name)
        {
            return (GetField(name).Attr.Number);
        }

        public int GetFieldNumByOrdinal(int ord)
        {
            return (GetFieldByOrdinal(ord).Attr.Number);
        }

        public string GetFieldName(int num)
        {
            return (GetField(num).Attr.Name);
        }

        /// <summary>
        /// The description is the attribute's Name, because no separate text is stored.
        /// </summary>
        public string GetFieldDescription(int num)
        {
            return (GetField(num).Attr.Name);
        }

        public Type GetFieldType(int num)
        {
            return (GetField(num).Info.FieldType);
        }

        /// <summary>
        /// There is exactly one index, the primary key, with number 0 and the name "PrimaryKey".
        /// </summary>
        public int IndexCount
        {
            get
            {
                return (1);
            }
        }

        public int GetIndexNum(string name)
        {
            // The name is compared case-sensitively, unlike field names.
            if (name == "PrimaryKey")
            {
                return (0);
            }

            string msg = String.Format("No index with name {0} was found.", name);

            throw new ArgumentException(msg, "name");
        }

        public string GetIndexName(int num)
        {
            if (num == 0)
            {
                return ("PrimaryKey");
            }

            string msg = String.Format("No index number {0} was found.", num);

            throw new ArgumentException(msg, "num");
        }

        public int GetIndexNumByOrdinal(int ord)
        {
            if (ord == 0)
            {
                return (0);
            }

            throw new IndexOutOfRangeException();
        }

        /// <summary>
        /// With key fields A (number 1) and then B (number 3) in scan order, this returns {"A","B"}
        /// and GetIndexFieldNumbers returns {1,3}. With no key fields both return empty arrays.
        /// </summary>
        public string[] GetIndexFieldNames(int num)
        {
            if (num == 0)
            {
                string[] array = new string[_primaryKey.Count];

                for (int i = 0; i < _primaryKey.Count; i++)
                {
                    Field field = _primaryKey[i];

                    array[i] = field.Attr.Name;
                }

                return (array);
            }

            string msg = String.Format("No index number {0} was found.", num);

            throw new ArgumentException(msg, "num");
        }

        public int[] GetIndexFieldNumbers(int num)
        {
            if (num == 0)
            {
                int[] array = new int[_primaryKey.Count];

                for (int i = 0; i < _primaryKey.Count; i++)
                {
                    Field field = _primaryKey[i];

                    array[i] = field.Attr.Number;
                }

                return (array);
            }

            string msg = String.Format("No index number {0} was found.", num);

            throw new ArgumentException(msg, "num");
        }

        public IDataFieldSchema FieldSchema
        {
            get
            {
                return (this);
            }
        }

        /// <summary>
        /// Values are read from and written to whatever instance _buffer holds right now.
        /// FieldInfo.SetValue throws ArgumentException when the value cannot be assigned to the
        /// field's type.
        /// </summary>
        public object this[int num]
        {
            get
            {
                Field field = GetField(num);

                return (field.Info.GetValue(_buffer));
            }
            set
            {
                Field field = GetField(num);

                field.Info.SetValue(_buffer, value);
            }
        }

        public object this[string name]
        {
            get
            {
                Field field = GetField(name);

                return (field.Info.GetValue(_buffer));
            }
            set
            {
                Field field = GetField(name);

                field.Info.SetValue(_buffer, value);
            }
        }

        /// <summary>
        /// Replaces the instance with a new default one, so all earlier values are lost, including
        /// an object set through InternalBufferObject.
        /// </summary>
        public void Clear()
        {
            _buffer = Activator.CreateInstance(_type);
        }

        /// <summary>
        /// Copies min(FieldCount, values.Length) values in ordinal order. For example, 5 fields
        /// into a 3-slot array fill slots 0 to 2 and return 3. With a longer array, the extra slots
        /// are left as they were.
        /// </summary>
        public int GetValues(object[] values)
        {
            int count = _fields.Count;

            if (count > values.Length)
            {
                count = values.Length;
            }

            for (int i = 0; i < count; i++)
            {
                Field field = GetFieldByOrdinal(i);

                values[i] = field.Info.GetValue(_buffer);
            }

            return (count);
        }

        /// <summary>
        /// Uses the same min rule as GetValues. Fields beyond values.Length keep their current
        /// values.
        /// </summary>
        public int PutValues(object[] values)
        {
            int count = _fields.Count;

            if (count > values.Length)
            {
                count = values.Length;
            }

            for (int i = 0; i < count; i++)
            {
                Field field = GetFieldByOrdinal(i);

                field.Info.SetValue(_buffer, values[i]);
            }

            return (count);
        }

        /// <summary>
        /// The typed getters unbox, so the requested type must match the stored type exactly. For
        /// example, an int field read with GetInt64 throws InvalidCastException.
        /// </summary>
        public bool GetBoolean(int num)
        {
            return ((bool)this[num]);
        }

        public void PutBoolean(int num, bool b)
        {
            this[num] = b;
        }

        public byte GetByte(int num)
        {
            return ((byte)this[num]);
        }

        public void PutByte(int num, byte by)
        {
            this[num] = by;
        }

        public sbyte GetSByte(int num)
        {
            return ((sbyte)this[num]);
        }

        public void PutSByte(int num, sbyte by)
        {
            this[num] = by;
        }

        /// <summary>
        /// Chunked byte and char access is not offered, so both the get and put forms throw
        /// NotSupportedException.
        /// </summary>
        public long GetBytes(int num, long fieldOffset, byte[] buffer, int bufferOffset, int length)
        {
            throw new NotSupportedException();
        }

        public long PutBytes(int num, long fieldOffset, byte[] buffer, int bufferOffset, int length)
        {
            throw new NotSupportedException();
        }

        public char GetChar(int num)
        {
            return ((char)this[num]);
        }

        public void PutChar(int num, char ch)
        {
            this[num] = ch;
        }

        public long GetChars(int num, long fieldOffset, char[] buffer, int bufferOffset, int length)
        {
            throw new NotSupportedException();
        }

        public long PutChars(int num, long fieldOffset, char[] buffer, int bufferOffset, int length)
        {
            throw new NotSupportedException();
        }

        public ushort GetUInt16(int num)
        {
            return ((ushort)this[num]);
        }

        public void PutUInt16(int num, ushort n)
        {
            this[num] = n;
        }

        public uint GetUInt32(int num)
        {
            return ((uint)this[num]);
        }

        public void PutUInt32(int num, uint n)
        {
            this[num] = n;
        }

        public short GetInt16(int num)
        {
            return ((short)this[num]);
        }

        public void PutInt16(int num, short n)
        {
            this[num] = n;
        }

        public int GetInt32(int num)
        {
            return ((int)this[num]);
        }

        public void PutInt32(int num, int n)
        {
            this[num] = n;
        }

        public long GetInt64(int num)
        {
            return ((long)this[num]);
        }

        public void PutInt64(int num, long n)
        {
            this[num] = n;
        }

        /// <summary>
        /// A field that holds a string is parsed with DateTime.Parse under the current culture. Any
        /// other value is unboxed as a DateTime.
        /// </summary>
        public DateTime GetDateTime(int num)
        {
            object obj = this[num];
            string str = obj as string;

            if (str != null)
            {
                return (System.DateTime.Parse(str));
            }
            else
            {
                return ((DateTime)obj);
            }
        }

        public void PutDateTime(int num, DateTime dt)
        {
            this[num] = dt;
        }

        public decimal GetDecimal(int num)
        {
            return ((decimal)this[num]);
        }

        public void PutDecimal(int num, decimal dec)
        {
            this[num] = dec;
        }

        public Guid GetGuid(int num)
        {
            return ((Guid)this[num]);
        }

        public void PutGuid(int num, Guid guid)
        {
            this[num] = guid;
        }

        public double GetDouble(int num)
        {
            return ((double)this[num]);
        }

        public void PutDouble(int num, double dbl)
        {
            this[num] = dbl;
        }

        public float GetFloat(int num)
        {
            return ((float)this[num]);
        }

        public void PutFloat(int num, float fl)
        {
            this[num] = fl;
        }

        /// <summary>
        /// A null field value comes back as null, because casting null to string succeeds.
        /// </summary>
        public string GetString(int num)
        {
            return ((string)this[num]);
        }

        public void PutString(int num, string s)
        {
            this[num] = s;
        }
    }
}
