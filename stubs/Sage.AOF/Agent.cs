// Stand-in for the Sage.AOF agent base: a designer component activated with a working set.
using System.ComponentModel;

namespace Sage.AOF
{
    public class Agent : Component
    {
        protected WorkingSet workingSet;

        public string InstanceName { get; set; }

        public void Activate(WorkingSet ws)
        {
            workingSet = ws;
            OnActivate();
        }

        protected virtual void OnActivate() { }
    }
}
