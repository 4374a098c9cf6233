// Stand-in for Sage.Data.AOF.DataAccessor: runs a command on the repo's own data provider (tsDbConnection,
// tsDbCommand); a "CALL <procedure dll>;<class>;<procedure> …" command calls that stored procedure. Each parameter token [!Type:…:@Name] of the command becomes the parameter @Name, its value
// taken from the working set value of that name.
using System;
using System.Data;
using System.Text.RegularExpressions;
using Sage.AOF;
using Sage.Data.CRE;

namespace Sage.Data.AOF
{
    public interface IDbCommands
    {
        string Command(string commandName);
    }

    public class DataAccessor
    {
        public const string RawCommandsGroup = "RAW_DB_COMMANDS";

        IConnectionInfo _connectionInfo;

        public DataAccessor(IConnectionInfo connectionInfo)
        {
            _connectionInfo = connectionInfo;
        }

        public DataTable GetDataTable(string group, string command, WorkingSet ws)
        {
            return GetDataTable(command, ws);
        }

        public DataTable GetDataTable(string command)
        {
            return GetDataTable(command, null);
        }

        public DataTable GetDataTable(string command, WorkingSet ws)
        {
            using (tsDbConnection connection = Open())
            {
                tsDbDataAdapter adapter = new tsDbDataAdapter();
                adapter.SelectCommand = CreateCommand(connection, command, ws);
                DataTable table = new DataTable();
                adapter.Fill(table);
                return table;
            }
        }

        public int ExecuteNonQueryCommand(string command, WorkingSet ws)
        {
            using (tsDbConnection connection = Open())
                return CreateCommand(connection, command, ws).ExecuteNonQuery();
        }

        tsDbConnection Open()
        {
            tsDbConnection connection = new tsDbConnection();
            connection.ConnectionString = _connectionInfo.ConnectionString;
            connection.Open();
            return connection;
        }

        static tsDbCommand CreateCommand(tsDbConnection connection, string command, WorkingSet ws)
        {
            tsDbCommand cmd = new tsDbCommand();
            cmd.Connection = connection;
            // CALL <procedure dll>;<class>;<procedure> [tokens]: the procedure is called with the tokens as its parameters
            bool call = Regex.IsMatch(command, @"^\s*CALL\s", RegexOptions.IgnoreCase);
            if (call)
                cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = Regex.Replace(call ? Regex.Replace(command.Trim(), @"^CALL\s+", "", RegexOptions.IgnoreCase) : command, @"\[!([^\]]*)\]", delegate(Match m)
            {
                string[] parts = m.Groups[1].Value.Split(':');
                string name = parts[parts.Length - 1];
                cmd.Parameters.Add(new tsDbDataParameter(name, ws != null && ws.Contains(name) ? ws.GetValue(name) : DBNull.Value));
                return call ? "" : name;
            }).Trim();
            return cmd;
        }
    }
}
