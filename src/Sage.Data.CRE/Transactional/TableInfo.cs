/*
 * Describes a table by name, kind and number, defaulting to an empty name, Unknown type and number
 * 0. Clone returns a separate object holding the same three values.
 */
using System;

namespace Sage.Data.CRE.Transactional
{
    /// <summary>
    /// This represents a table, either a virtual record or header
    /// </summary>
    internal class TableInfo : ICloneable
    {
        public string TableName;
        public TableTypes TableType;
        public int TableNum;

        public TableInfo()
        {
            TableName = string.Empty;
            TableType = TableTypes.Unknown;
            TableNum = 0;
        }

        public object Clone()
        {
            TableInfo ti = new TableInfo();
            ti.TableName = this.TableName;
            ti.TableType = this.TableType;
            ti.TableNum = this.TableNum;
            return ti;
        }
    }
}
