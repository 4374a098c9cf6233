// Stand-in for the Sage.AOF working set (the agent framework's shared named values) and its message board.
using System;
using System.Collections;

namespace Sage.AOF
{
    public class WorkingSet : IDisposable
    {
        Hashtable _values = new Hashtable();
        MessageBoard _board = new MessageBoard();

        public bool Contains(string name) { return _values.ContainsKey(name); }

        public object GetValue(string name) { return _values[name]; }

        public void SetValue(string name, object value) { _values[name] = value; }

        public MessageBoard MessageBoard() { return _board; }

        public void Dispose() { _values.Clear(); }
    }

    /// <summary>Hands each message sent to the handlers of MessageSent.</summary>
    public class MessageBoard
    {
        public event Action<string, object> MessageSent;

        public void SendMessage(string xml, object sender)
        {
            if (MessageSent != null)
                MessageSent(xml, sender);
        }
    }
}
