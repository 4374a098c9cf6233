// Stand-in for the Sage.AOF working set: named values handed to agents, data adapters and accessors, and the
// message boards agents send messages on (shared by scope; no subscriber answers).
using System;
using System.Collections;

namespace Sage.AOF
{
    public enum WorkingSetScope { Default, Global, AnyThread }

    public static class Constants
    {
        /// <summary>The working-set name of the session.</summary>
        public const string Session = "Session";
    }

    public class WorkingSet : IDisposable
    {
        Hashtable _values = new Hashtable();
        static Hashtable _boards = new Hashtable();
        static Hashtable _anyThread = Hashtable.Synchronized(new Hashtable());

        public bool Contains(string name) { return _values.ContainsKey(name); }

        public object GetValue(string name) { return _values[name]; }

        public void SetValue(string name, object value) { _values[name] = value; }

        public void AddValue(string name, object value) { _values[name] = value; }

        public void RemoveValue(string name) { _values.Remove(name); }

        /// <summary>Values of scope AnyThread are seen by every working set of the process.</summary>
        Hashtable Values(WorkingSetScope scope) { return scope == WorkingSetScope.AnyThread ? _anyThread : _values; }

        public bool Contains(string name, WorkingSetScope scope) { return Values(scope).ContainsKey(name); }

        public object GetValue(string name, WorkingSetScope scope) { return Values(scope)[name]; }

        public void AddValue(string name, object value, WorkingSetScope scope) { Values(scope)[name] = value; }

        public void RemoveValue(string name, WorkingSetScope scope) { Values(scope).Remove(name); }

        public MessageBoard MessageBoard() { return MessageBoard(WorkingSetScope.Default); }

        public MessageBoard MessageBoard(WorkingSetScope scope)
        {
            lock (_boards)
            {
                if (!_boards.ContainsKey(scope))
                    _boards[scope] = new MessageBoard();
                return (MessageBoard)_boards[scope];
            }
        }

        public void Dispose() { _values.Clear(); }
    }

    /// <summary>Hands each message sent to the handlers of MessageSent; answers with an empty
    /// response (no subscriber answers here).</summary>
    public class MessageBoard
    {
        public event Action<string, object> MessageSent;

        public string SendMessage(string messageTypeXml, object payload)
        {
            if (MessageSent != null)
                MessageSent(messageTypeXml, payload);
            return "";
        }
    }
}
