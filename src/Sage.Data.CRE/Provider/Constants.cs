/*
 * Holds string keys for description and file-name extended properties.
 */
namespace Sage.Data.CRE.Provider
{
	public class Constants
	{
		public class ExtendedProperty
		{
			public const string Description = "Description";
			public const string FileName = "FileName";

			public ExtendedProperty()
			{
			}
		}
	}
}
