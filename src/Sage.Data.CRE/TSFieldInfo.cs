/*
 * Describes one field: its table, name, number, type, description and whether it is a notes or
 * links field. An instance is built from an IDataFieldSchema by field name or by field number, or
 * restored from XML. GetXml and SetXml use reflection over the public properties to write them out
 * as attributes of a single FieldInfo element and to read them back. Whenever the field name
 * changes, SetAttachmentOrLink recomputes the attachment flag. Instances sort by field number.
 */
using System;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

namespace Sage.Data.CRE {
	#region TSFieldInfo: ITSFieldInfo

	internal sealed class TSFieldInfo : System.IComparable, ITSFieldInfo {
		private string	_tableName;
		private string	_fieldName;
		private string	_fieldDescription;
		private int		_num;
		private Type	_type;
		private bool	_attachmentOrLink = false;

		#region Constructor

		public TSFieldInfo(Sage.Data.CRE.Transactional.IDataFieldSchema field, string tableName, string fieldName) {
			_tableName          = tableName;
			_fieldName          = fieldName;
			_num                = field.GetFieldNum(fieldName);
			_type               = field.GetFieldType(_num);
			_fieldDescription   = field.GetFieldDescription(_num);
			SetAttachmentOrLink();
		}

		public TSFieldInfo(Sage.Data.CRE.Transactional.IDataFieldSchema field, string tableName, int fieldNum) {
			_tableName          = tableName;
			_num                = fieldNum;
			_fieldName          = field.GetFieldName(_num);
			_type               = field.GetFieldType(_num);
			_fieldDescription   = field.GetFieldDescription(_num);
			SetAttachmentOrLink();
		}

		public TSFieldInfo(string xml) {
			SetXml(xml);
		}
		
		public TSFieldInfo() {}

		#endregion
		#region Private Methods

		/// <summary>
		/// The flag is true only when the field name equals the NOTES or LINKS constant. A null
		/// name matches neither type pattern, so it falls to the default case and the flag becomes
		/// false.
		/// </summary>
		private void SetAttachmentOrLink() {
			switch (_fieldName) {
				case string notes when notes == DataProviderConstants.NOTES:
				case string links when links == DataProviderConstants.LINKS:
					_attachmentOrLink = true;
					break;
				default:
					_attachmentOrLink = false;
					break;
			}
		}
		#endregion
		#region Properties
		public Type DataType {
			get {
				return _type;
			}
			set {
				_type = value;
			}
		}

		//This is INTENTIONAL
		[XmlIgnore]
		// This is NOT intentional, there is no way to set length on this object
		public int Length { 
			get {
				return 0;
			}
			set { ; } 
		}

		public string Name {
			get {
				// With no table name, only the bare field name is returned; otherwise the result
				// is "TABLE.FIELD".
				if(_tableName == null || _tableName.Length <= 0)
					return _fieldName;
				return _tableName + "." + _fieldName;
			} 
			set {
				string name = value;
				// Only the first two dot-separated parts are used, so "A.B.C" sets table A and
				// field B. A name without a dot replaces only the field name and keeps the
				// existing table name.
				if(name.IndexOf(".") != -1) {
					string[] names = name.Split('.');
					_tableName = names[0];
					_fieldName = names[1];
				} else _fieldName = value;
				SetAttachmentOrLink();
			}
		}

		public string Description {
			get {
				return _fieldDescription;
			} 
			set {
				_fieldDescription = value;
			}
		}
		public int FieldNumber {
			get {
				return _num;
			}
			set {
				_num = value;
			}
		}

		public bool IsAttachmentOrLink {
			get {
				return _attachmentOrLink;
			}
			set {
				_attachmentOrLink = value;
			}
		}
		
		[XmlIgnore]
		public string Xml {
			get {
				return GetXml();
			}
			set {
				SetXml(value);
			}
		}
		#endregion
		#region IComparable Members

		/// <summary>
		/// Ordering uses FieldNumber alone, so two fields from different tables with the same
		/// number compare as equal. Any object that is not a TSFieldInfo also compares as 0.
		/// </summary>
		public int CompareTo(Object obj) {
			if(obj is TSFieldInfo) {
				TSFieldInfo tsfi = (TSFieldInfo)obj;
				if(this.FieldNumber > tsfi.FieldNumber)
					return 1;
				else if(this.FieldNumber < tsfi.FieldNumber)
					return -1;
				else
					return 0;
			}
			// Don't think we should ever get here but we have to or throw an exception;
			return 0;
		}

		#endregion
		#region Private Methods
		/// <summary>
		/// This writes one attribute per public property that lacks XmlIgnore, which excludes
		/// Length and Xml. A null value such as an unset DataType produces an empty attribute.
		/// DataType is written with Type.ToString(), which gives the full type name without an
		/// assembly name.
		/// </summary>
		private string GetXml() {
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<FieldInfo/>");
			PropertyInfo[] properties = this.GetType().GetProperties();
			foreach (PropertyInfo property in properties) {
				XmlAttribute attribute = doc.CreateAttribute(property.Name);
				bool serialize = Serialize(property);
				if (serialize) {
					object val = property.GetValue(this, null);
					if (val != null)
						attribute.Value = val.ToString();
					doc.DocumentElement.Attributes.Append(attribute);
				}
			}
			return doc.OuterXml;
		}

		/// <summary>
		/// Only attributes declared directly on the property are checked (inherit is false). A
		/// single XmlIgnoreAttribute is enough to exclude it.
		/// </summary>
		private bool Serialize(PropertyInfo p) {
			bool serialize = true;
			object[] attributes = p.GetCustomAttributes(false);
			if (attributes == null)
				return serialize;
			foreach (object attribute in attributes) {
				if (attribute is XmlIgnoreAttribute) {
					serialize = false;
					break;
				}
			}
			return serialize;
		}

		private void SetXml(string xml) {
			XmlDocument doc = new XmlDocument();
			// With no resolver, the document's external references are not fetched while it loads.
			doc.XmlResolver = null;
			doc.LoadXml(xml);
			// Attributes with no matching public property are ignored. Type-valued properties go
			// through Type.GetType, which yields null when the name cannot be resolved. Other
			// properties go through Convert.ChangeType, which throws on a value that cannot be
			// converted.
			foreach (XmlAttribute attribute in doc.DocumentElement.Attributes) {
				PropertyInfo property = this.GetType().GetProperty(attribute.Name);
				if (property != null) {
					if (property.PropertyType == typeof(Type)) {
						Type type = Type.GetType(attribute.Value.ToString());
						property.SetValue(this, type, null);
					}
					else
						property.SetValue(this, Convert.ChangeType(attribute.Value, property.PropertyType), null);
				}
			}
			// This runs after all attributes are applied, so the flag always follows the final
			// field name and overrides any IsAttachmentOrLink value read from the XML.
			SetAttachmentOrLink();
		}
		#endregion
	}

	#endregion
}
