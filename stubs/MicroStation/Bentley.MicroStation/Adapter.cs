// Stand-in for Bentley.MicroStation.WinForms.Adapter: the base of MicroStation's WinForms dialogs. Here it
// is a plain Form; attached to an add-in it closes when the add-in unloads.
using System.Drawing;
using System.Windows.Forms;
using Bentley.Windowing;

namespace Bentley.MicroStation.WinForms
{
    public class Adapter : Form
    {
        AddIn m_addIn;
        string m_helpNamespace;
        string m_helpTag;

        // MicroStation reopens the dialog with AutoOpenKeyin at the next start; the stand-in keeps no session
        public bool AutoOpen { get; set; }
        public string AutoOpenKeyin { get; set; }
        // docking shows it as a normal window
        public bool NETDockable { get; set; }
        public string IconName { get; set; }

        public void AttachAsTopLevelForm(IMatchLifetime owner, bool matchLifetime)
        {
            Detach();
            m_addIn = matchLifetime ? owner as AddIn : null;
            if (null != m_addIn)
                m_addIn.UnloadingEvent += OnOwnerUnloading;
        }

        public void SetHelpInfo(string helpNamespace, string helpTag)
        {
            m_helpNamespace = helpNamespace;
            m_helpTag = helpTag;
        }

        public void SetLocation(Point location)
        {
            StartPosition = FormStartPosition.Manual;
            Location = location;
        }

        public void Restore()
        {
            if (FormWindowState.Minimized == WindowState)
                WindowState = FormWindowState.Normal;
            Activate();
        }

        // F1: there is no help viewer; the host's message list names the topic
        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            base.OnHelpRequested(hevent);
            Ustation.Session session = Ustation.Session.Current;
            if (!hevent.Handled && null != session)
            {
                session.Message("Help: " + m_helpNamespace + " " + m_helpTag);
                hevent.Handled = true;
            }
        }

        void OnOwnerUnloading(AddIn sender, AddIn.UnloadingEventArgs eventArgs)
        {
            Detach();
            Close();
        }

        void Detach()
        {
            if (null != m_addIn)
                m_addIn.UnloadingEvent -= OnOwnerUnloading;
            m_addIn = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Detach();
            base.Dispose(disposing);
        }
    }
}
