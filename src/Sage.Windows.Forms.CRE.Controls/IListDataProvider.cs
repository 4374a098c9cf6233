using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Data;

namespace Sage.Windows.Forms.CRE.Controls
{
  /// <summary>
  /// IListDataProvider
  /// </summary>
  public interface IListDataProvider
  {
    /// <summary>
    ///Gets the data source.
    /// </summary>
    /// <value>The data source.</value>
    DataTable GridDataSource { get; }
    /// <summary>
    ///Gets the column headings.
    /// </summary>
    /// <value>The column headings.</value>
    StringCollection ColumnHeadings { get; }

    /// <summary>
    ///Gets the hidden columns.
    /// </summary>
    /// <value>The hidden columns.</value>
    StringCollection HiddenColumns { get; }

    /// <summary>
    ///Gets the name of the meta data table.
    /// </summary>
    /// <value>The name of the meta data table.</value>
    string MetaDataTableName { get; }

    /// <summary>
    ///Gets the default name of the value member.
    /// </summary>
    /// <value>The default name of the value member.</value>
    string DefaultValueMember { get; }

    /// <summary>
    ///Gets the default name of the display member.
    /// </summary>
    /// <value>The default name of the display member.</value>
    string DefaultDisplayMember { get; }

    /// <summary>
    /// Validates the specified sender.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.ComponentModel.CancelEventArgs"/> instance containing the event data.</param>
    void Validate(object sender, CancelEventArgs e);

    /// <summary>
    /// Occurs when [data source requeried].
    /// </summary>
    event EventHandler DataSourceRequeried;

    /// <summary>
    /// Gets the default width of the column.
    /// </summary>
    /// <param name="strColumn">Name of the column.</param>
    /// <returns></returns>
    int GetDefaultColumnWidth(string strColumn);

    /// <summary>
    /// Gets the max width of the column.
    /// </summary>
    /// <param name="strColumn">Name of the column.</param>
    /// <returns></returns>
    int GetMaxColumnWidth(string strColumn);

    /// <summary>
    /// Formats the specified text.
    /// </summary>
    /// <param name="text">The text to format.</param>
    /// <returns></returns>
    string Format(string text);

    /// <summary>
    /// Finds the exact value for the given text.
    /// </summary>
    /// <param name="text">The text to search for.</param>
    /// <param name="value">The value returned from the find.</param>
    /// <returns></returns>
    bool FindExact(string text, out string value);

    /// <summary>
    /// Gets the row represented by the specified value.
    /// </summary>
    /// <param name="value">The value of the row to retrieve.</param>
    /// <returns></returns>
    DataRow GetRow(object value);

    /// <summary>
    /// Refreshes the list data from the backend, discarding any previously retrieved data.
    /// </summary>
    void Requery();

    /// <summary>
    /// Gets the proper comparer for the given column name
    /// </summary>
    /// <param name="strColumnName"></param>
    /// <returns></returns>
    IComparer GetComparer(string strColumnName);
  }
}
