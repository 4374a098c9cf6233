/*
 * Catalog row for one item of a field, keyed by file, field and item ids, with an abbreviation and
 * a description.
 */
namespace Sage.Data.CRE.Transactional
{
	public struct ItemAlpha
	{
		[Field("FILE_ID", 1, Key=true)]
		public int FileID;
		[Field("FIELD_ID", 2, Key=true)]
		public int FieldID;
		[Field("ITEM_ID", 3, Key=true)]
		public int ItemID;
		[Field("ITEM_ABBR", 4)]
		public string ItemAbbr;
		[Field("ITEM_DESC", 5)]
		public string ItemDesc;
	}
}
