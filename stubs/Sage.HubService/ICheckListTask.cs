// Stand-in for the Sage.HubService checklist task contract that CheckListTaskLauncher implements.
namespace Sage.HubService
{
    public interface ICheckListTask
    {
        void LaunchChecklist(string sTaskID);
        void LaunchPage(string sPage, string sTitle);
        object ObjectReference { get; set; }
    }
}
