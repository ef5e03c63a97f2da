// Part of the MicroStation stand-in: its element-properties window, opened by the host key-in properties. It
// shows the rows the registered element property enablers give for the selected element in the property pane;
// an edit of a row goes back through its enabler.
using System.Drawing;
using System.Windows.Forms;
using Bentley.ECObjects.UI;
using Bentley.Internal.MicroStation.Elements;
using PropertyManager = Bentley.Properties.PropertyManager;

namespace Ustation
{
    public sealed class PropertiesWindow : Form
    {
        static PropertiesWindow s_window;
        readonly Session m_session = Session.Current;
        readonly ECPropertyPane m_pane = new ECPropertyPane { Dock = DockStyle.Fill };

        PropertiesWindow()
        {
            Text = "Properties";
            Size = new Size(360, 480);
            Controls.Add(m_pane);
            m_session.Exited += Dispose;
        }

        // the window of the running session, made on first use
        public static PropertiesWindow Current
        {
            get
            {
                if (null == s_window || s_window.IsDisposed || !ReferenceEquals(s_window.m_session, Session.Current))
                    s_window = new PropertiesWindow();
                return s_window;
            }
        }

        // the key-in properties: the first selected element's properties, shown
        public void Open()
        {
            if (0 == m_session.SelectionSet.Count)
            {
                m_session.Message("Select an element first");
                return;
            }
            Element element = Element.Of(m_session.File.FindElement(m_session.SelectionSet[0]));
            m_pane.Instances = PropertyManager.Instance.GetElementProperties(element, (ECPropertyPane.PropertyCategory)(-1), false);
            m_session.Message(element.Name + ": " + m_pane.Instances.Count + " property instance(s)");
            Show();
            Activate();
        }

        // closing only hides the window; it goes with the session
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (CloseReason.UserClosing == e.CloseReason && !m_session.HasExited)
            {
                e.Cancel = true;
                Hide();
            }
        }
    }
}
