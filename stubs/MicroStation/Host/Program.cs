// Part of the MicroStation stand-in: ustation.exe DESIGNFILE. Opens the design file in a main window with
// a key-in field and a message list; key-ins also come from standard input, one a line.
using System;
using System.Threading;
using System.Windows.Forms;

namespace Ustation
{
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: ustation DESIGNFILE");
                return 2;
            }
            Application.EnableVisualStyles();
            Session session = new Session(args[0]);
            MainWindow window = new MainWindow(session);
            window.Shown += (sender, e) => new Thread(() => ReadKeyins(window, session)) { IsBackground = true }.Start();
            Application.Run(window);
            return null == session.LastError ? 0 : 1;
        }

        static void ReadKeyins(MainWindow window, Session session)
        {
            string line;
            while (!session.HasExited && null != (line = Console.ReadLine()))
            {
                string keyin = line;
                window.Invoke((Action)(() => session.Keyin(keyin)));
            }
        }
    }
}
