using System;
using System.Collections;
using System.Reflection;

namespace Sage.MINOVIO.CloudIntegration.Common
{
	public static class HashCode
	{
		/// <summary>
		/// Metod to generate hashcode for list of each items.
		/// </summary>
		public static long GenerateHashCode(object[] itemArray)
		{
			long hashCode = 0;
			if (itemArray != null)
			{
				foreach (object item in itemArray)
				{
					hashCode = hashCode + GetHashCode(item);
				}
			}
			return hashCode;
		}

		private static int GetHashCode<T>(T entity)
		{
			long hash = 0;
			if (entity != null)
			{
				// If this is a string, return the hash code.
				if (entity is string)
				{
                    hash = entity.GetHashCode();
				}
				else  // Otherwise, get all the properties on the entity and get a single hash code for this object.
				{
					Type type = entity.GetType();
					PropertyInfo[] props = type.GetProperties();
					foreach (PropertyInfo prop in props)
					{
                        object value = prop.GetValue(entity, null);
						if (value != null)
						{
							// If this property is a collection, loop through all items and get their hash codes.
                            if (value is ICollection)
							{
                                var coll = value as ICollection;
                                if (coll.Count > 0)
                                {
                                    int i = 0;
                                    foreach (var item in coll)
                                    {
                                        i++;
                                        if (item != null)
                                        {
                                            hash = hash + (item.GetType().GetProperties().Length == 0 ? item.GetHashCode() : GetHashCode(item));
                                        }
                                    }
                                }
							}
							else
							{
                                hash = hash + value.GetHashCode();
							}
						}
					}
				}
			}
			return (int)(hash % 2147483646L);
		}
	}
}
