// Stand-in for Sage.Data.AOF.DataAccessor: runs a command on the repo's own data provider (tsDbConnection,
// tsDbCommand). Each parameter token [!Type:…:@Name] of the command becomes the parameter @Name (the name the
// procedure declares), its value taken from the working set value of that name. "CALL <procedure> [!…], [!…]"
// calls the stored procedure (built-in sp_…, or dll;class;procedure) with those parameters. A table comes back in a
// DataSet of its own, as the callers name it (ReportDataHelpers sets its DataSetName).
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
                DataTable table = new DataSet().Tables.Add();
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
            Match call = Regex.Match(command, @"^\s*CALL\s+", RegexOptions.IgnoreCase);
            cmd.CommandText = Regex.Replace(command.Substring(call.Length), @"\[!([^\]]*)\]", delegate(Match m)
            {
                string[] parts = m.Groups[1].Value.Split(':');
                string name = parts[parts.Length - 1];
                cmd.Parameters.Add(new tsDbDataParameter(name, ws != null && ws.Contains(name) ? ws.GetValue(name) : DBNull.Value));
                return call.Success ? "" : name;
            });
            if (call.Success)
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = cmd.CommandText.TrimEnd(' ', ',');
            }
            return cmd;
        }
    }
}
