using System;
using System.Data;
using Sage.Data.CRE;
using Sage.Diagnostics;
using Sage.Data.MetaData;
using Sage.AOF;
using Sage.Business.AOF;

namespace Sage.Business.CRE
{
    /// <summary>
    /// Manages the auto assignment of a new child row to its parent.
    /// </summary>
    public class ForeignKeyNewRowAssignmentAgent : IEntityRulesAgent
    {
        public const string FOCUS_ROW = "FOCUS_ROW";
        public DataTable _childTable;

        public void Activate(WorkingSet workingset, DataTable table)
        {
            _childTable = table;

            AddExtendedPropertytoParents(FOCUS_ROW);
            _childTable.TableNewRow += new DataTableNewRowEventHandler(_childTable_TableNewRow);
        }

        /// <summary>
        /// The Dispose(bool disposing) executes In the following two scenarios. 
        /// When disposing equals true, the method has been called directly or indirectly 
        /// by a user's code. Managed and unmanaged resources can be disposed. 
        /// When disposing equals false, the method has been called by the runtime 
        /// from inside the finalizer and you should not reference other objects. 
        /// Only unmanaged resources can be disposed.
        /// </summary>
        /// <remarks>
        /// If any exceptions are thrown, that is fine.
        /// If the method is being done in a finalizer, it will be ignored. 
        /// If it is thrown by client code calling Dispose, it is propagated back up to the client.
        /// </remarks>
        /// <param name="disposing">Managed and unmanaged resource indicator.</param>
        public void Dispose(bool disposing)
        {
            if (_childTable != null)
            {
                _childTable.TableNewRow -= new DataTableNewRowEventHandler(_childTable_TableNewRow);
            }
        }

        private void _childTable_TableNewRow(object sender, DataTableNewRowEventArgs e)
        {
            try
            {
                foreach (Constraint constraint in _childTable.Constraints)
                {
                    if (constraint is ForeignKeyConstraint)
                    {
                        ForeignKeyConstraint fk = (ForeignKeyConstraint)constraint;

                        if ((fk.RelatedTable.ExtendedProperties.ContainsKey(FOCUS_ROW)) && (fk.RelatedTable.ExtendedProperties[FOCUS_ROW] != null))
                        {
                            if (fk.Columns.GetLength(0) == 1)
                            {
                                e.Row[fk.Columns[0]] = ((DataRow)fk.RelatedTable.ExtendedProperties[FOCUS_ROW])[fk.RelatedColumns[0]];
                            }
                        }
                        else
                        {
                            throw new DataException(
                                String.Format("Parent table - {0}, FOCUS_ROW is null.",
                                fk.RelatedTable.TableName));
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ErrorTrace.WriteLine(this, exc.Message);
                throw;
            }
        }

        private void AddExtendedPropertytoParents(string property)
        {
            foreach (Constraint constraint in _childTable.Constraints)
            {
                if (constraint is ForeignKeyConstraint)
                {
                    // Set the Focus IDs (the foreign keys) in the parent's extended property
                    ForeignKeyConstraint fk = (ForeignKeyConstraint)constraint;
                    if (!(fk.RelatedTable.ExtendedProperties.ContainsKey(property)))
                    {
                        fk.RelatedTable.ExtendedProperties.Add(property, null);
                    }
                }
            }
        }
    }
}
