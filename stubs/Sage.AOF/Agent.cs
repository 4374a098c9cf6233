// Stand-in for the Sage.AOF agent base: a component (extender agents sit on forms) that the host creates, sets
// its properties and activates on a working set; the agent does its work in OnActivate.
using System.ComponentModel;
using System.Xml.Serialization;

namespace Sage.AOF
{
    public abstract class Agent : Component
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
    }
}
