/*
 * Simple value that pairs a field name with its .NET type, both set by the constructor.
 */
using System;

namespace Sage.Data.CRE.Transactional
{
	internal struct FieldSchemaInfo
	{
		public string	 FieldName;
		public System.Type FieldType;
		public FieldSchemaInfo(string name, Type type)
		{
			FieldName = name;
			FieldType = type;
		}
	}
}
