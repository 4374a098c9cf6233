using System;
using System.Data;
using Sage.Data.CRE;

namespace Examples
{
    /// <summary>A host of the data provider (parts 001, 005): runs one xSQL statement through tsDbCommand and prints
    /// the rows and the records affected. "call &lt;procedure&gt;" calls a stored procedure, a single word reads that
    /// table (TableDirect); parameters are @name=value (a string) or @name:Type=value (Type a System type).</summary>
    static class Sql
    {
        public static int Run(string[] args)
        {
            using (tsDbConnection connection = new tsDbConnection())
            {
                connection.ConnectionString = args[0];
                connection.Open();
                tsDbCommand command = connection.CreateCommand();
                string text = args[1].Trim();
                if (text.StartsWith("call ", StringComparison.OrdinalIgnoreCase))
                {
                    command.CommandType = CommandType.StoredProcedure;
                    text = text.Substring(5).Trim();
                }
                else if (text.IndexOf(' ') < 0)
                    command.CommandType = CommandType.TableDirect;
                command.CommandText = text;
                for (int i = 2; i < args.Length; i++)
                {
                    int eq = args[i].IndexOf('=');
                    string[] name = args[i].Substring(0, eq).Split(':');
                    object value = args[i].Substring(eq + 1);
                    if (name.Length > 1)
                        value = Convert.ChangeType(value, Type.GetType("System." + name[1], true, true));
                    command.Parameters.Add(new tsDbDataParameter(name[0], value));
                }
                using (IDataReader reader = command.ExecuteReader())
                {
                    for (int i = 0; i < reader.FieldCount; i++)
                        Console.Write(reader.GetName(i) + "\t");
                    Console.WriteLine();
                    while (reader.Read())
                    {
                        for (int i = 0; i < reader.FieldCount; i++)
                            Console.Write(Convert.ToString(reader.GetValue(i)) + "\t");
                        Console.WriteLine();
                    }
                    Console.WriteLine("records affected: " + reader.RecordsAffected);
                }
                connection.Close();
            }
            return 0;
        }
    }
}
