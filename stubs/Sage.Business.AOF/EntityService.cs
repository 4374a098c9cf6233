// Stand-in for the Sage.Business.AOF entity service: runs "Service:Command". The service RAW_DB_COMMANDS runs
// the command text on the connection through DataAccessor (result "NewDataTable"); any other service is one a
// ResourceAgentFactory has registered: its command's agents are activated on a working set holding the input
// parameters and the connection, and the named return values are read from that working set.
using System.Collections;
using System.Data;
using Sage.AOF;
using Sage.Data.AOF;
using Sage.Data.CRE;

namespace Sage.Business.AOF
{
    public interface IEntityRulesAgent
    {
        void Activate(WorkingSet ws, DataTable table);
    }

    public class EntityService
    {
        public const string ConnectionKey = "ConnectionInfo";

        IConnectionInfo _connectionInfo;

        public EntityService(IConnectionInfo connectionInfo)
        {
            _connectionInfo = connectionInfo;
        }

        public static IConnectionInfo GetDefaultConnection(WorkingSet ws)
        {
            if (ws != null && ws.Contains(ConnectionKey))
                return (IConnectionInfo)ws.GetValue(ConnectionKey);
            return CurrentConnectionInfo.GetAccountingInfo() ?? CurrentConnectionInfo.GetSystemInfo();
        }

        public Hashtable ExecuteAndReturn(string serviceCommand, string returnName)
        {
            return ExecuteAndReturn(serviceCommand, new Hashtable(), returnName);
        }

        public Hashtable ExecuteAndReturn(string serviceCommand, Hashtable inParams, params string[] returnNames)
        {
            int colon = serviceCommand.IndexOf(':');
            string service = serviceCommand.Substring(0, colon);
            string command = serviceCommand.Substring(colon + 1);
            Hashtable result = new Hashtable();
            using (WorkingSet ws = new WorkingSet())
            {
                foreach (DictionaryEntry p in inParams)
                    ws.SetValue((string)p.Key, p.Value);
                ws.SetValue(ConnectionKey, _connectionInfo);
                if (service == DataAccessor.RawCommandsGroup)
                {
                    ws.SetValue("NewDataTable", new DataAccessor(_connectionInfo).GetDataTable(command, ws));
                }
                else
                {
                    ResourceAgentFactory factory = ResourceAgentFactory.Find(service);
                    if (factory == null)
                        throw new System.ArgumentException("Unknown service " + service, "serviceCommand");
                    foreach (Agent agent in factory.CreateAgents(command))
                        agent.Activate(ws);
                }
                foreach (string name in returnNames)
                    result[name] = ws.GetValue(name);
            }
            return result;
        }
    }
}
