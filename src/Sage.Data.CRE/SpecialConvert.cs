/*
 * Wraps Convert.ChangeType, turning "0"/"1" into false/true for Boolean targets and null or DBNull
 * into an empty string for String targets.
 */
using System;
namespace Sage.Data.CRE
{
	internal static class SpecialConvert
	{
		public static object ChangeType(object value, Type toType)
		{
			object result = null;

			if(toType == typeof(Boolean))
			{
				if(value != null && (value.ToString() == "0" || value.ToString() == "1"))
				{
					result = (value.ToString() == "1")? true : false;
				}
			}
			if(toType == typeof(System.String))
			{
				if(value == null || value == DBNull.Value)
					result = "";
			}
			// Any other case, such as "true" for Boolean, goes to Convert.ChangeType.
			if(result == null)
			{
				result = Convert.ChangeType(value, toType);
			}
			return result;
		}
	}
}
