/*
 * Describes an index by its name, number, field numbers and field names.
 */
namespace Sage.Data.CRE.Transactional
{
	internal struct IndexSchemaInfo
	{
        public string Name;
		public int Num;
		public int[] FieldNums;
        public string[] FieldNames;
	}
}
