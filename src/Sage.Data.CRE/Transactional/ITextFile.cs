/*
 * A file at a path, exposed as a named DataTable with Load and Save.
 */
using System.Data;

namespace Sage.Data.CRE.Transactional
{
    internal interface ITextFile
    {
        string TableName { get;}
        DataTable Table { get;}
        string Path { get;}
        void Load();
        void Save();
    }
}
