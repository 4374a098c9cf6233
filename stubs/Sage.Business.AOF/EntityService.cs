// Stand-in for the Sage.Business.AOF entity service: runs "Service:Command". The service RAW_DB_COMMANDS runs
// the command text on the connection through DataAccessor (result "NewDataTable"); any other service is one a
// ResourceAgentFactory has registered: its command's agents are activated on a working set holding the input
// parameters and the connection, and the named return values are read from that working set.
// With a folder, it is the entity service of the security tables and its session: keeps the security tables as DataTables in one
// XML file, Security.xml, under the folder the TS_SECURITY setting (environment) gives, by default Security under the
// application data folder; a missing file starts from the shipped tsPath://Shared/Security.xml.
// UpdateEntity writes the added, changed and deleted rows of a DataSet into the file by primary key.
using System.Collections;
using System.Data;
using System.IO;
using Sage.AOF;
using Sage.Configuration;
using Sage.Data.AOF;
using Sage.Data.CRE;

namespace Sage.Business.AOF
{
    public interface IEntityRulesAgent
    {
        void Activate(WorkingSet ws, DataTable table);
    }

    public interface IEntityService
    {
        void UpdateEntity(DataSet data);
    }

    public class Session
    {
        public string Folder;
    }

    public static class SessionFactoryLoader
    {
        public static Session GetSession()
        {
            Session session = new Session();
            session.Folder = System.Environment.GetEnvironmentVariable("TS_SECURITY") ?? Path.Combine(Paths.Accounting.ApplicationDataFolder, "Security");
            return session;
        }
    }

    public static class EntityServiceFactory
    {
        public static IEntityService Create(Session session)
        {
            return new EntityService(session.Folder);
        }

        public static IEntityService Create(CRESession session)
        {
            return Create(SessionFactoryLoader.GetSession());
        }
    }

    public class EntityService : IEntityService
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

        readonly string file;

        public EntityService(string folder)
        {
            file = Path.Combine(folder, "Security.xml");
        }

        /// <summary>A fresh copy of the stored table, in a DataSet of its own.</summary>
        public DataTable GetTable(string name)
        {
            return Load().Tables[name];
        }

        public void UpdateEntity(DataSet data)
        {
            DataSet stored = Load();
            foreach (DataTable table in data.Tables)
            {
                DataTable target = stored.Tables[table.TableName];
                foreach (DataRow row in table.Rows)
                {
                    if (row.RowState == DataRowState.Unchanged)
                        continue;
                    DataRowVersion version = row.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Current;
                    object[] key = new object[target.PrimaryKey.Length];
                    for (int i = 0; i < key.Length; i++)
                        key[i] = row[target.PrimaryKey[i].ColumnName, version];
                    DataRow old = target.Rows.Find(key);
                    if (row.RowState == DataRowState.Deleted)
                    {
                        if (old != null)
                            old.Delete();
                    }
                    else if (old != null)
                        old.ItemArray = row.ItemArray;
                    else
                        target.Rows.Add(row.ItemArray);
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            stored.AcceptChanges();
            stored.WriteXml(file);
            data.AcceptChanges();
        }

        /// <summary>Deletes the stored rows whose column holds the value.</summary>
        public void Delete(string tableName, string column, string value)
        {
            DataTable table = GetTable(tableName);
            foreach (DataRow row in table.Select(column + "='" + value.Replace("'", "''") + "'"))
                row.Delete();
            UpdateEntity(table.DataSet);
        }

        DataSet Load()
        {
            DataSet data = new DataSet("Security");
            Add(data, "Roles", 1, "RoleId", "RoleName");
            Add(data, "Activities", 1, "ActivityId", "ActivityName", "AlternateActivityId", "DisplayName", "Description");
            DataTable categories = Add(data, "ActivityCategories", 1, "ActivityCategoryId", "ActivityCategoryName", "DisplayName", "Description", "ParentActivityCategoryId");
            categories.Columns.Add("Displayed", typeof(bool)).DefaultValue = false;
            categories.Columns.Add("Tracked", typeof(bool)).DefaultValue = false;
            categories.Columns.Add("RelativeOrdering", typeof(short)).DefaultValue = (short)0;
            categories.Columns.Add("LeftNumber", typeof(int)).DefaultValue = 0;
            categories.Columns.Add("RightNumber", typeof(int)).DefaultValue = 0;
            Add(data, "CategoryActivities", 2, "ActivityCategoryId", "ActivityId");
            Add(data, "RoleActivities", 2, "RoleId", "ActivityId");
            Add(data, "RoleCategories", 2, "RoleId", "ActivityCategoryId");
            string source = File.Exists(file) ? file : PathRegistrar.ResolveUrl("tsPath://Shared/Security.xml");
            if (File.Exists(source))
                data.ReadXml(source, XmlReadMode.IgnoreSchema);
            data.AcceptChanges();
            return data;
        }

        static DataTable Add(DataSet data, string name, int keyColumns, params string[] columns)
        {
            DataTable table = data.Tables.Add(name);
            foreach (string column in columns)
                table.Columns.Add(column, typeof(string)).DefaultValue = "";
            DataColumn[] key = new DataColumn[keyColumns];
            for (int i = 0; i < keyColumns; i++)
                key[i] = table.Columns[i];
            table.PrimaryKey = key;
            return table;
        }
    }
}
