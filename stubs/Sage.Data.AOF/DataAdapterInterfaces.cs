// Stand-in for the Sage.Data.AOF data-adapter contracts that tsDbDataAdapter implements (the working set is Sage.AOF.WorkingSet).
using System.Data.Common;
using Sage.AOF;

namespace Sage.Data.AOF
{
    public delegate void RowUpdatingHandler(object sender, RowUpdatingEventArgs e);

    public delegate void RowUpdatedHandler(object sender, RowUpdatedEventArgs e);

    public interface IDataAdapterExtensions
    {
        void SetWorkingSet(Sage.AOF.WorkingSet ws);
    }

    public interface ISupportUpdateNotification
    {
        event RowUpdatingHandler RowUpdating;
        event RowUpdatedHandler RowUpdated;
    }
}
