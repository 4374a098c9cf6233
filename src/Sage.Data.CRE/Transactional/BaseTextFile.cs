/*
 * Base for text files that are loaded into and saved from an in-memory DataTable. A subclass
 * supplies the schema and primary key in its constructor through SetTableSchema and SetPrimaryKey,
 * and the parsing and writing through LoadFromStream and SaveToStream, which Load and Save call
 * with the resolved file path.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using Sage.Configuration;

namespace Sage.Data.CRE.Transactional
{
	// CORE-2844: Translate platform repository (metatables) file operations.
	// CORE-3461: Open allowing for shared read, exclusive write.
	public abstract class BaseTextFile : ITextFile
	{
		private DataTable table;
		private string path;

		public BaseTextFile(string tableName, string textFilePath)
		{
			this.table = new DataTable(tableName);
			this.path = PathRegistrar.ResolveUrl(textFilePath);
		}
		#region Template Methods

		protected abstract void LoadFromStream(TextReader reader, DataTable table);
		protected abstract void SaveToStream(TextWriter writer, DataTable table);

		protected void SetTableSchema(DataColumn[] columns)
		{
			table.Columns.AddRange(columns);
		}

		protected void SetPrimaryKey(DataColumn[] key)
		{
			table.PrimaryKey = key;
		}

		#endregion Template Methods

		#region ITextFile Members

		public string Path
		{
			get { return path; }
		}

		public string TableName
		{
			get { return table.TableName; }
		}

		public DataTable Table
		{
			get { return table; }
		}

		public void Load()
		{
			// A missing file leaves the table's current rows untouched.
			if (!File.Exists(path))
			{
				return;
			}
			try
			{
				// Always clear the table first
				table.Clear();

				// Now begin to load from stream
				table.BeginLoadData();
				using (StreamReader sr = new StreamReader(path))
				{
					LoadFromStream(sr, table);
				}
			}
			finally
			{
				// EndLoadData runs even if parsing throws, re-enabling constraints; a duplicate
				// primary key among loaded rows surfaces here.
				table.EndLoadData();
			}
		}

		public void Save()
		{
			FileAttributes attrs = File.Exists(path) ? File.GetAttributes(path) : FileAttributes.Normal;
			if ((attrs & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
			{
				// CORE-3030: Remove read-only.
				attrs &= ~FileAttributes.ReadOnly;
				File.SetAttributes(path, attrs);
			}
			// Truncates an existing file or creates a new one, with no sharing while the subclass
			// writes.
			using (FileStream fs = new FileStream(path, File.Exists(path) ? FileMode.Truncate : FileMode.CreateNew, FileAccess.Write, FileShare.None))
			using (StreamWriter sw = new StreamWriter(fs))
			{
				SaveToStream(sw, table);
			}
		}
		#endregion
		/// <summary>
		/// Skips null or empty tokens and returns the next one, leaving index just past it.
		/// </summary>
		protected static string NextNonEmpty(string[] tokens, ref int index)
		{
			while ((index < tokens.Length)
				&& ((tokens[index] == null) || (tokens[index] == string.Empty)))
			{
                index++;
			}
            return tokens[index++]; // then get current token and move on
		}
    }
}
