// Stand-in for the Sage.AOF agent base: the host creates an agent, sets its properties and activates it on a
// working set; the agent does its work in OnActivate.
using System;
using System.Xml.Serialization;

namespace Sage.AOF
{
    public abstract class Agent : IDisposable
    {
        protected WorkingSet workingSet;
        string _instanceName = "";

        [XmlIgnore]
        public string InstanceName
        {
            get { return _instanceName; }
            set { _instanceName = value; }
        }

        public void Activate(WorkingSet ws)
        {
            workingSet = ws;
            OnActivate();
        }

        protected abstract void OnActivate();

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
