// Stand-in for the framework's data accessor (Sage.Data.AOF): runs a "CALL <procedure dll>;<class>;<procedure>
// [!Type:Name:Default:@WorkingSetKey] …" command through the repo's own tsDbConnection/tsDbCommand on the
// connection given, each parameter's value taken from the working set.
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using Sage.AOF;
using Sage.Data.CRE;

namespace Sage.Data.AOF
{
    public interface IConnectionInfo
    {
        string ConnectionString { get; }
    }

    /// <summary>A connection string with its flags (for example "rls"), set by name.</summary>
    public class ConnectionInfo : IConnectionInfo
    {
        readonly Dictionary<string, bool> _flags = new Dictionary<string, bool>();
        string _connectionString;

        public ConnectionInfo(string connectionString) { _connectionString = connectionString; }

        public string ConnectionString
        {
            get
            {
                string flags = "";
                foreach (string name in _flags.Keys)
                    flags += ";" + name + "=" + _flags[name];
                return _connectionString + flags;
            }
        }

        public void SetFlag(string name, bool value) { _flags[name] = value; }
    }

    public interface IDbCommands
    {
        string Command(string commandName);
    }

    public class DataAccessor
    {
        static readonly Regex Parameter = new Regex(@"\[!(?<type>\w+):(?:(?<name>\w+):\w+:)?@(?<key>\w+)\]");

        readonly IConnectionInfo _connection;

        public DataAccessor(IConnectionInfo connection) { _connection = connection; }

        public DataTable GetDataTable(string command, WorkingSet ws)
        {
            DataTable table = new DataTable();
            using (tsDbConnection con = Open())
            using (tsDbCommand cmd = Prepare(con, command, ws))
            {
                tsDbDataAdapter adapter = new tsDbDataAdapter();
                adapter.SelectCommand = cmd;
                adapter.Fill(table);
            }
            return table;
        }

        public int ExecuteNonQueryCommand(string command, WorkingSet ws)
        {
            using (tsDbConnection con = Open())
            using (tsDbCommand cmd = Prepare(con, command, ws))
                return cmd.ExecuteNonQuery();
        }

        tsDbConnection Open()
        {
            tsDbConnection con = new tsDbConnection();
            con.ConnectionString = _connection.ConnectionString;
            con.Open();
            return con;
        }

        static tsDbCommand Prepare(tsDbConnection con, string command, WorkingSet ws)
        {
            string text = Regex.Replace(command.Trim(), "^CALL\\s+", "", RegexOptions.IgnoreCase);
            tsDbCommand cmd = new tsDbCommand();
            cmd.Connection = con;
            cmd.CommandType = CommandType.StoredProcedure;
            foreach (Match m in Parameter.Matches(text))
                cmd.Parameters.Add(new tsDbDataParameter("@" + (m.Groups["name"].Success ? m.Groups["name"].Value : m.Groups["key"].Value), ws.GetValue("@" + m.Groups["key"].Value)));
            cmd.CommandText = Parameter.Replace(text, "").Trim();
            return cmd;
        }
    }
}
