// Stand-in for MicroStation's docking (Bentley.Windowing): WindowManager docks a control as a panel of the
// main window. Nothing docks here: the panel is shown as a normal top-level window.
using System.Drawing;
using System.Windows.Forms;

namespace Bentley.Windowing
{
    /// <summary>
    /// This enum has no members here, unlike the library's; any location is only a cast number, and
    /// DockPanel ignores it.
    /// </summary>
    public enum DockLocation { }

    public sealed class WindowManager
    {
        static readonly WindowManager s_microStation = new WindowManager();

        public static WindowManager GetForMicroStation()
        {
            return s_microStation;
        }

        // a form is shown itself, any other control in a new form; dockedSize has no use without docking
        public WindowContent DockPanel(Control control, string name, string title, DockLocation location, Size minimumSize, Size dockedSize)
        {
            Form form = control as Form;
            if (null == form)
            {
                form = new Form { ClientSize = control.Size };
                control.Dock = DockStyle.Fill;
                form.Controls.Add(control);
            }
            form.Name = name;
            form.Text = title;
            form.MinimumSize = minimumSize;
            form.Show();
            return new WindowContent(form);
        }
    }

    public sealed class WindowContent
    {
        readonly Form m_form;

        internal WindowContent(Form form)
        {
            m_form = form;
        }

        public bool CanDockHorizontally { get; set; }
        public string IconName { get; set; }

        public System.Drawing.Icon Icon
        {
            get { return m_form.Icon; }
            set { m_form.Icon = value; }
        }

        public bool Minimized { get { return FormWindowState.Minimized == m_form.WindowState; } }

        // never in a tab group: nothing docks
        public bool Tabbed { get { return false; } }

        public bool Active { get { return Form.ActiveForm == m_form; } }

        public void Focus()
        {
            m_form.Activate();
        }

        public void Close()
        {
            if (!m_form.IsDisposed)
                m_form.Close();
        }
    }
}
