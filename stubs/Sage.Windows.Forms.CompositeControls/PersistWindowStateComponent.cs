// Stand-in for Sage.Windows.Forms.CompositeControls' window-state component: restores the form's bounds
// on Load and saves them on FormClosed, through part 013's FormStatePersist under "<folder>_<file>".
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Sage.Windows.Forms.Controls;

namespace Sage.Windows.Forms.CompositeControls
{
    public class PersistWindowStateComponent : Component
    {
        Form _form;

        public PersistWindowStateComponent(IContainer container) { container.Add(this); }

        public bool PersistenceEnabled { get; set; }
        public string SettingsFolderName { get; set; }
        public string SettingsFileName { get; set; }

        public Form Form
        {
            get { return _form; }
            set
            {
                _form = value;
                _form.Load += delegate { if (PersistenceEnabled) FormStatePersist.LoadWindowPosition(_form, InstanceId, true); };
                _form.FormClosed += delegate { if (PersistenceEnabled) FormStatePersist.SaveWindowPosition(_form, InstanceId, true); };
            }
        }

        string InstanceId { get { return SettingsFolderName + "_" + SettingsFileName; } }
    }
}
