/*
 * Dispatches on the first argument to one example's Run, passing it the remaining arguments, and
 * returns that example's exit code.
 */
using System;
using System.Linq;

namespace Examples
{
    /// <summary>Plays the host of each library or plug-in: <c>Examples.exe &lt;name&gt; …</c>.</summary>
    static class Program
    {
        static int Main(string[] args)
        {
            string[] rest = args.Skip(1).ToArray();
            // With no arguments FirstOrDefault yields null, which matches no case, so the usage
            // text goes to stderr and the exit code is 2; names are matched case-sensitively.
            switch (args.FirstOrDefault())
            {
                case "launcher": return Launcher.Run(rest);
                case "remoteprint": return RemotePrint.Run(rest);
                case "tables": return Tables.Run(rest);
                case "sql": return Sql.Run(rest);
                case "agents": return Agents.Run(rest);
                case "menus": return Menus.Run(rest);
                case "cloud": return Cloud.Run(rest);
                case "controls": return Controls.Run(rest);
                case "xsqlc": return Xsqlc.Run(rest);
                case "crecontrols": return CreControls.Run(rest);
                default:
                    Console.Error.WriteLine("usage: Examples.exe <example> … (the examples and their arguments are in README.md)");
                    return 2;
            }
        }
    }
}
