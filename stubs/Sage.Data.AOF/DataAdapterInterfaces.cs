// Stand-in for the Sage.Data.AOF data-adapter contracts that tsDbDataAdapter implements.
using System.Data.Common;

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
