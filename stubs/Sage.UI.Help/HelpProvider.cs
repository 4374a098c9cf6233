// Stand-in for the suite's form help provider (Sage.UI.Help.HelpProvider): shows a topic of the form's help file
// through Windows Forms' Help (the help file itself, core.chm, is not in the repo).
using System.Windows.Forms;

namespace Sage.UI.Help
{
    public class HelpProvider
    {
        public string FormHelpFile { get; set; }
        public string FormHelpTopicPage { get; set; }
        public Control Parent { get; set; }

        public void ShowFormHelp()
        {
            System.Windows.Forms.Help.ShowHelp(Parent, FormHelpFile, HelpNavigator.Topic, FormHelpTopicPage);
        }
    }
}
