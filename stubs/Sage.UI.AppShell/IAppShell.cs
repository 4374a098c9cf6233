// Stand-in for the Sage.UI.AppShell host shell contract: its local message board and message names.
namespace Sage.UI.AppShell
{
    public interface IAppShell
    {
        Sage.AOF.MessageBoard LocalMessageBoard { get; }
    }

    public static class tsAppShellMessages
    {
        public const string EXECUTE_TASK = "ExecuteTask";
    }
}
