using System;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using OpenGuide.Properties;

namespace OpenGuide
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // The window is built in the saved language's UI culture; FormMain_Load then applies
            // that language.
            if (!string.IsNullOrEmpty(Settings.Default.Main_Language))
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(Settings.Default.Main_Language);
            Application.Run(new FormMain());
        }
    }
}
