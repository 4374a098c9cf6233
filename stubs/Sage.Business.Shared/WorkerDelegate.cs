// Stand-in for Sage.Business.Shared's worker delegate and its arguments.
using System;

namespace Sage.Business.Shared
{
    public delegate void WorkerDelegate(object sender, WorkerEventArgs e);

    public class WorkerEventArgs : EventArgs
    {
        public WorkerEventArgs(object[] args) { Args = args; }

        public object[] Args { get; private set; }
    }
}
