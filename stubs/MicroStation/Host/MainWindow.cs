// Part of the MicroStation stand-in: the main window, a key-in field over the message list.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ustation
{
    sealed class MainWindow : Form
    {
        readonly Session m_session;
        readonly TextBox m_keyin = new TextBox { Dock = DockStyle.Top };
        readonly ListBox m_messages = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };

        public MainWindow(Session session)
        {
            m_session = session;
            Text = "MicroStation stand-in - " + session.File.FileName;
            Size = new Size(720, 420);
            Controls.Add(m_messages);
            Controls.Add(m_keyin);
            foreach (string message in session.Messages)
                m_messages.Items.Add(message);
            session.MessageAdded += OnMessage;
            session.Exited += () => BeginInvoke((Action)Close);
            m_keyin.KeyDown += OnKeyinKeyDown;
            FormClosing += (sender, e) => m_session.Exit();
        }

        void OnMessage(string text)
        {
            if (InvokeRequired)
            {
                BeginInvoke((Action<string>)OnMessage, text);
                return;
            }
            m_messages.Items.Add(text);
            m_messages.TopIndex = m_messages.Items.Count - 1;
        }

        void OnKeyinKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Enter)
                return;
            e.SuppressKeyPress = true;
            string keyin = m_keyin.Text;
            m_keyin.Clear();
            m_session.Keyin(keyin);
        }
    }
}
