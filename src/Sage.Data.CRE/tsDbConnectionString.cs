/*
 * Parses and rebuilds semicolon-separated key=value connection strings held in a StringDictionary.
 * Parse resets to the defaults provider=System and dbq=local and then merges the text, while
 * ParseAdd merges without resetting. The typed properties read and write the same entries. The
 * database path is unescaped on input and escaped again when Value rebuilds the string. Setting
 * the Provider property to anything other than System clears the database path.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Text;

namespace Sage.Data.CRE
{
	public sealed class tsDbConnectionString
	{
		#region Keys
		public const string PVD = "provider";
		public const string DBQ			= "dbq";
		public const string UID			= "uid";
		public const string PWD			= "pwd";
		public const string RLS         = "rls";    // bool
		public const string CCM			= "_disable_cache_coherency_manager";
        public const string DCC			= "do_compatibility_check";
		public const string DEV			= "devid";
		#endregion

		/// <summary>
		/// StringDictionary keys are case-insensitive and stored in lower case, so "DBQ" and "dbq"
		/// refer to one entry.
		/// </summary>
		private StringDictionary dict;

		/// <summary>
		/// Shared instance built from an empty string, so it holds only the two default entries.
		/// </summary>
		public static readonly tsDbConnectionString SystemDefault = new tsDbConnectionString();
		
		public tsDbConnectionString() : this(string.Empty)
		{
		}

		public tsDbConnectionString(string cs)
		{
			dict = new StringDictionary();
			Parse(cs);
		}

		public string this[string key]
		{
			get { return dict[key]; }
			set { dict[key] = value; }
		}

		public void Defaults()
		{
			dict.Clear();
			dict[PVD] = "System";
			dict[DBQ] = "local";
		}

        /// <summary>Parses the connection string and replaces any existing values.</summary>
        /// <param name="cs">Connection string</param>
        public void Parse(string cs)
        {
            Defaults();
            ParseAdd(cs);
        }

        /// <summary>Parses the connection string, inserting / replacing values without removing other parameters.</summary>
        public void ParseAdd(string cs)
        {
            char[] delChar = { ';' };
            char[] delEq = { '=' };

            // Example: "uid=a=b;pwd" gives uid the value "a=b", because each pair splits only at
            // its first equals sign, and gives pwd an empty value.
            string[] keyValPairs = cs.Split(delChar);

            foreach (string keyValPair in keyValPairs)
            {
                if (keyValPair.Length > 0)
                {
                    string[] vals = keyValPair.Split(delEq, 2);

                    // Keys are trimmed but values keep their spaces, and a part with an empty key
                    // is skipped.
                    string key = vals[0].Trim();

                    if (key.Length > 0)
                    {
                        string val = String.Empty;
                        if (vals.Length > 1)
                            val = vals[1];

                        // Only the dbq value goes through the path unescape; every other value is
                        // stored as written, replacing any earlier value.
                        if (key == DBQ)
                            dict[key] = ConnectionStringPathEscapeTool.DescapePath(val);
                        else
                            dict[key] = val;
                    }
                }
            }

            // For SQL specific connection strings, set db back to null.
            if (this.Provider != "System" && Database == "local")
                Database = String.Empty;
        }

		public void Add(string key, string value)
		{
			// Unlike the indexer, Add throws if the key is already present.
			dict.Add(key, value);
		}

		public void Remove(string key)
		{
			dict.Remove(key);
		}

		public string Provider
		{
			get { return dict[PVD]; }
			set 
			{
				// The value is matched case-insensitively against the known providers and is
				// stored as given.
				foreach (string pvr in Transactional.ConnectionFactory.Providers)
					if (String.Compare(value, pvr, true) == 0)
					{
						dict[PVD] = value;
						// for SQL specific connection strings, the dbq is not relevant
						if (String.Compare(value, "System", true) != 0)
							dict[DBQ] = string.Empty;
						return;
					}
				
				// Reached only when no provider matched.
				throw new ArgumentOutOfRangeException("Provider", value, "Provider is not a valid provider.");
			}
		}

		public string Database
		{
			get { return dict[DBQ]; }
			set { dict[DBQ] = value; }
		}

		public string UserID
		{
			get { return dict[UID] ?? string.Empty; }
			// Setting a user clears the password, so a password must be set after the user.
			set { dict[UID] = value; dict[PWD] = String.Empty; }
		}

		public string Password
		{
			get { return dict[PWD] ?? String.Empty; }
			set { dict[PWD] = value; }
		}

		public string DeveloperID
		{
			get { return dict[DEV]; }
			set { dict[DEV] = value; }
		}

        public bool DisableCacheCoherencyManager
        {
            // A missing entry reads as false; text that is not a boolean throws FormatException.
            get { return Convert.ToBoolean(dict[CCM]); }
            set { dict[CCM] = value.ToString(); }
        }

		public bool RecordSecurity
		{
			get 
			{ 
				string val = dict[RLS];
				return val == null ? false : Convert.ToBoolean(val);
			}
			// Stored in lower case, as "true" or "false".
			set { dict[RLS] = value.ToString().ToLower(); }
		}

		public bool CompatibilityCheck
		{
			get 
			{ 
				string val = dict[DCC];
				return val == null ? false : Convert.ToBoolean(val); 
			}
			set { dict[DCC] = value.ToString().ToLower(); }
		}

		public string Value
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				// Pairs come out in the dictionary's enumeration order with lower-case keys, which
				// is not necessarily the order in which they were parsed.
				foreach (DictionaryEntry de in dict)
				{
					if (sb.Length > 0)
						sb.Append(";");
					sb.AppendFormat("{0}={1}", de.Key, (string)de.Key == DBQ ? ConnectionStringPathEscapeTool.EscapePath((string)de.Value) : de.Value);
				}
				return sb.ToString();
			}
		}

		public StringDictionary Dictionary
		{
			// Returns the live dictionary, so edits made through it change this connection string.
			get 
			{return dict;}
		}
	}
}
