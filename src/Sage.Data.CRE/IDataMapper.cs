using System.Collections.Generic;
using Sage.Data.CRE.Transactional;
using System.Collections;

namespace Sage.Data.CRE
{
	/// <summary>
	/// Gives the service layer access to the notes and links of a data object
	/// without putting those fields into the core mapper itself.
	/// </summary>
	public interface IDataMapperNotesAndAttachments
	{
		/// <summary>
		/// Sets the notes field in the IDataObject
		/// </summary>
		/// <param name="dataObject">the object to fill</param>
		/// <param name="value">the notes to set</param>
		void SetNotes(object dataObject, string value);

		/// <summary>
		/// Gets the notes field from an IDataObject
		/// </summary>
		/// <param name="dataObject">the object to pull the notes from</param>
		/// <returns>notes value</returns>
		string GetNotes(object dataObject);

        /// <summary>
        /// Sets the links field in the IDataObject
        /// </summary>
        /// <param name="dataObject">the object to fill</param>
        /// <param name="value">the links to set</param>
        void SetLinks(object dataObject, ArrayList value);

        /// <summary>
        /// Gets the links field from an IDataObject
        /// </summary>
        /// <param name="dataObject">the object to pull the links from</param>
        /// <returns>links value</returns>
        ArrayList GetLinks(object dataObject);
	}

	/// <summary>
	/// Provides the necessary vehicle for translating data routed through 
	/// a data object, in and out.
	/// </summary>
	public interface IDataMapper
	{
		/// <summary>
		/// Returns a list of all field names mapped for the object
		/// </summary>
		/// <returns>Field names.</returns>
		IEnumerable<string> GetFields();

		/// <summary>
		/// Returns a list of field names defining a key
		/// </summary>
		/// <param name="keyNum">Key number</param>
		/// <returns>Key field names.</returns>
		IEnumerable<string> GetKeyFields(int keyNum);

		/// <summary>
		/// Sets a data object property to value where property is based on fieldName
		/// </summary>
		/// <param name="dataObject">The data object.</param>
		/// <param name="fieldName">The field name.</param>
		/// <param name="value">The value to set.</param>
		void SetField(object dataObject, string fieldName, object value);

		/// <summary>
		/// Retrieves a data object property value based on fieldName
		/// </summary>
		/// <param name="dataObject">The data object.</param>
		/// <param name="fieldName">The field name.</param>
		/// <returns>The field value.</returns>
		object GetField(object dataObject, string fieldName);

		/// <summary>
		/// Called before we iterate over all the fields.
		/// </summary>
		/// <param name="dataObject">The data object.</param>
		void BeginLoadData(object dataObject);

		/// <summary>
		/// Called after we've iterated over all the fields.
		/// </summary>
		/// <param name="dataObject">The data object.</param>
		void EndLoadData(object dataObject);
	}
}
