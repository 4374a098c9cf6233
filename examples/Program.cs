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
            switch (args.FirstOrDefault())
            {
                case "launcher": return Launcher.Run(rest);
                case "remoteprint": return RemotePrint.Run(rest);
                case "crecontrols": return CreControls.Run(rest);
                default:
                    Console.Error.WriteLine("usage: Examples.exe launcher [manifest.xml] | remoteprint <operation> … | crecontrols [step] [shot.png]");
                    return 2;
            }
        }
    }
}
