using System;

namespace Sage.Data.CRE.Transactional
{
	/// <summary>
	/// Use the <see cref="FieldAttribute"/> to associate a class member
	/// or property with legacy data fields.  Attach this to any field or
	/// property that is part of your persisted data.
	/// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public sealed class FieldAttribute : Attribute
	{
            

		private string	_name;
		private int		_num;
		private bool	_key;
		private bool	_ignore;
		private bool	_internal;

		/// <summary>
		/// Use this constructor to specify the name and number of non-key fields
		/// that make up your persistent data class.
		/// </summary>
		/// <param name="name">Name of the field as it is in the legacy data.</param>
		/// <param name="num">Field number in the legacy data.</param>
		public FieldAttribute(string name, int num)
			: this(name, num, false)
		{
		}

		/// <summary>
		/// Use this constructor to specify the name and number of key fields that
		/// make up your persistent data class.
		/// </summary>
		/// <param name="name">Name of the field as it is in the legacy data.</param>
		/// <param name="num">Field number in the legacy data.</param>
		/// <param name="key"><code>true</code> to specify the field is a key field.</param>
		public FieldAttribute(string name, int num, bool key)
		{
			_name = name;
			_num = num;
			_key = key;
			_ignore = false;
		}

		/// <summary>
		/// Legacy data field name fetch.
		/// </summary>
		public string Name
		{
			get { return _name; }
		}

		/// <summary>
		/// Legacy data field number fetch.
		/// </summary>
		public int Number
		{
			get { return _num; }
		}

		/// <summary>
		/// Indicates whether or not this is a key field. 
		/// </summary>
		public bool Key
		{
			get { return _key; }
			set { if (value && !_internal) _key = value; }
		}

		/// <summary>
		/// Specifies that this field should be ignored when mapping class to legacy data.
		/// </summary>
		public bool Ignore
		{
			get { return _ignore; }
			set { _ignore = value; }
		}

		/// <summary>
		/// Indicates that this field should <b>not</b> have any auto-generated properties
		/// to communicate with database
		/// </summary>
		public bool Internal
		{
            get { return _internal; }
            set { _internal = value; _key = false; }
		}
	}
}
