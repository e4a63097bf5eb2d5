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
            // FormMain_Load only ticks the saved language, so its UI culture is set before the
            // window is built.
            if (!string.IsNullOrEmpty(Settings.Default.Main_Language))
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(Settings.Default.Main_Language);
            Application.Run(new FormMain());
        }
    }
}
