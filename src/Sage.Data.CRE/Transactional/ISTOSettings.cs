/*
 * Settings exposed as a named DataTable with explicit Load and Save.
 */
using System.Data;

namespace Sage.Data.CRE.Transactional
{
    internal interface ISTOSettings
    {
        string TableName { get;}
        DataTable Table { get;}
        void Load();
        void Save();
    }
}
