/*
 * Opens a named checklist page either inside the host shell or, when no shell was given, in the
 * Windows help viewer. The shell comes only from the constructor and the working set only through
 * ObjectReference. LaunchPage reads the working set for an optional file origin and builds a link
 * from that origin and the page. It then either posts an execute-task message to the shell's local
 * message board or shows the link as a help topic. ObjectReference must hold a working set before
 * a non-empty page is launched, because LaunchPage reads it unconditionally.
 */
using System;
using System.Data;
using System.Windows.Forms;

using Sage.UI.AppShell;
using Sage.Windows.Forms.AOF;
using Sage.Windows.Forms.Controls;
using Sage.Windows.Forms.CRE.Controls.Properties;
using Sage.Messaging;

namespace Sage.Windows.Forms.CRE.Controls
{
    /// <summary>
    /// Task launcher to be used for tasks where the CRE has been used
    /// to create task/page templates that can be used on-line or off-line
    /// in the SimpleCRE...
    /// </summary>
    public class CheckListTaskLauncher : IDisposable, Sage.HubService.ICheckListTask
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used, which sends every page to the
        /// help viewer instead of the message board.
        /// </summary>
        private IAppShell _appShell;
        /// <summary>
        /// Source of the optional "CheckListFileOrigin" value that LaunchPage combines with the
        /// page name to build the link.
        /// </summary>
        private Sage.AOF.WorkingSet _wSet;

        /// <summary>
        /// Constructor
        /// </summary>
        public CheckListTaskLauncher()
        {
        }

        /// <summary>
        /// Constructor - this sets the AppShell reference
        /// </summary>
        /// <param name="appShell">IAppShell instance</param>
        [CLSCompliant(false)]
        public CheckListTaskLauncher(IAppShell appShell)
            : this()
        {
            _appShell = appShell;
        }

        /// <summary>
        /// Destructor...
        /// </summary>
        ~CheckListTaskLauncher()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Dispose reference resources
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // The finalizer would only repeat Dispose(false), so it is suppressed once explicit
            // disposal has run.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose reference resources
        /// </summary>
        void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Used as a startup entry-point for tasks being launched from the MINOVIO
        /// 
        /// This is only useful for loading a download package along with checklist start page
        /// </summary>
        /// <param name="sTaskID">String form of the data XID to be loaded for the
        /// Check List task.</param>
        /// <remarks>
        /// For a small install, where Checklist content is implemented in conjunction
        /// with an MINOVIO/STC, the LaunchChecklist method will be invoked with either
        /// an empty task ID (No downloaded content) or the MINOVIO Order (task) XID for
        /// which downloaded Checklist content was selected.
        /// </remarks>
        public virtual void LaunchChecklist(string sTaskID)
        {
        }

        /// <summary>
        /// Launch a Page within the task...
        /// 
        /// The page is sent via application messages when an application
        /// shell is available; otherwise the HTML Help engine is invoked.
        /// </summary>
        /// <param name="sPage">Page value</param>
        /// <param name="sTitle">Page title</param>
        public void LaunchPage(string sPage, string sTitle)
        {
            if(sPage == null)
                throw new ArgumentNullException("sPage");

            // An empty page name is accepted but does nothing: no message is sent and no help is
            // shown.
            if (sPage.Length > 0)
            {
                string sFileOrigin = String.Empty;
                if (_wSet.Contains("CheckListFileOrigin"))
                {
                    sFileOrigin = (string)_wSet.GetValue("CheckListFileOrigin");
                }

                // With an origin, the ChecklistPageURL resource is filled with the origin as
                // argument 0 and the page as argument 1. With no origin the link is the page
                // unchanged, so page "intro.htm" with no origin gives the link "intro.htm".
                string sHelpLink = (sFileOrigin.Length > 0) ?
                                   String.Format(
                                   System.Globalization.CultureInfo.CurrentCulture,
                                   Sage.Windows.Forms.CRE.Controls.Properties.Resources.ChecklistPageURL,
                                   sFileOrigin,
                                   sPage)
                                   :
                                   sPage;

                //
                // Use Sage.Desktop implementation to do this via application messages 
                // that're asynchronously handled inside our Page Frame...
                //

                if (_appShell != null)
                {
                    // The message carries its type here and its payload in ExtendedXml, filled
                    // from the DesktopWebLink resource with page, link and title as arguments 0, 1
                    // and 2; only the message's Xml is sent.
                    Sage.Messaging.IMessageTypeDescriptor m =
                                new MessageTypeDescriptor(tsAppShellMessages.EXECUTE_TASK);

                    m.ExtendedXml = String.Format(
                                    System.Globalization.CultureInfo.CurrentCulture,
                                    Sage.Windows.Forms.CRE.Controls.Properties.Resources.DesktopWebLink,
                                    sPage,
                                    sHelpLink,
                                    sTitle);

                    _appShell.LocalMessageBoard.SendMessage(m.Xml, null);
                }
                else
                {
                    // With no shell, the link is opened as a help topic with no parent control,
                    // and the title is not used on this path.
                    Help.ShowHelp(null, sHelpLink, HelpNavigator.Topic);
                }
            }
        }


        /// <summary>
        /// Object reference (must be a AOF Working Set object)
        /// </summary>
        public object ObjectReference
        {
            get
            {
                return _wSet;
            }
            set
            {
                // The as-cast stores null for any object that is not a working set, instead of
                // throwing.
                _wSet = (value as Sage.AOF.WorkingSet);
            }
        }

    }
}
