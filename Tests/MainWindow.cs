/*
 * Drives the real FormMain from a test on the test's own thread. Start sets the UI culture from
 * the saved language, then creates and shows the form. Close closes and disposes it the way a user
 * would, so Close followed by Start gives a fresh start with the settings the first window saved.
 * Get reads the form's private fields by reflection, and Windows, Drv and State are built on it.
 * Dispose disconnects a connected drive, closes the form if it is still open, and writes back
 * DeviceSetup.xml.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using OpenGuide;
using WeifenLuo.WinFormsUI.Docking;

namespace Tests
{
    /// <summary>
    /// FormMain as Program starts it (UI culture from the saved language), shown and running on
    /// the test's thread; DeviceSetup.xml is put back as it was afterwards.
    /// </summary>
    public sealed class MainWindow : IDisposable
    {
        /// <summary>
        /// The program's device-setup file, which sits in the test's base directory.
        /// </summary>
        static readonly string SetupFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DeviceSetup.xml");
        /// <summary>
        /// Setup text to write back on Dispose. It is null when keepSetup is set, and then the file
        /// is left as the window saved it.
        /// </summary>
        readonly string savedSetup;
        public FormMain Form;

        public MainWindow(bool keepSetup = false)
        {
            savedSetup = keepSetup ? null : File.ReadAllText(SetupFile);
            // The pump is started before the form is created.
            SerialPump.Pump.Start();
            Start();
        }

        /// <summary>The program's saved language (its Settings class is internal).</summary>
        public static string Language
        {
            get { return (string)SettingsType.GetProperty("Main_Language").GetValue(Settings); }
            set
            {
                // Save persists the value, so the next Start reads it even after the form was
                // closed.
                SettingsType.GetProperty("Main_Language").SetValue(Settings, value);
                SettingsType.GetMethod("Save").Invoke(Settings, null);
            }
        }

        static Type SettingsType { get { return typeof(FormMain).Assembly.GetType("OpenGuide.Properties.Settings"); } }
        /// <summary>
        /// The static Default instance that the program itself reads and writes.
        /// </summary>
        static object Settings { get { return SettingsType.GetProperty("Default").GetValue(null); } }

        public void Start()
        {
            string language = Language;
            // A null or empty language keeps the thread's current UI culture.
            if (!string.IsNullOrEmpty(language))
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(language);
            // The culture is set before the form exists so that the form is built in the saved
            // language.
            Form = new FormMain();
            Form.Show();
            // There is no message loop on the test thread, so DoEvents runs the messages that Show
            // queued.
            Application.DoEvents();
        }

        /// <summary>Closes the window as the user does, which saves the settings.</summary>
        public void Close()
        {
            Form.Close();
            Form.Dispose();
            Application.DoEvents();
        }

        public T Get<T>(string field)
        {
            // GetField returns null for a name that is not a private instance field of FormMain,
            // and the call then throws.
            return (T)typeof(FormMain).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Form);
        }

        public Dictionary<string, DockContent> Windows { get { return Get<Dictionary<string, DockContent>>("FormDict"); } }
        public DrvResource Drv { get { return Get<DrvResource>("DrvRes"); } }
        public ToolStripStatusLabel State { get { return Get<ToolStripStatusLabel>("statusStripState"); } }

        public void Click(string item)
        {
            // PerformClick runs the item's handlers. DoEvents lets any messages they post run
            // before the test goes on.
            Get<ToolStripItem>(item).PerformClick();
            Application.DoEvents();
        }

        /// <summary>Connects through the Device Setup window to the port at the given baud rate.</summary>
        public void Connect(string port = "/dev/ttyUSB0", string baud = "921600")
        {
            // Clicking the menu item makes sure the Device Setup window is in FormDict before it
            // is looked up.
            Click("menuStripDeviceSetup");
            var setup = Windows["Device Setup"];
            Station.Find<ComboBox>(setup, "comboBoxCOM").SelectedItem = port;
            Station.Find<ComboBox>(setup, "comboBoxBaudrate").SelectedItem = baud;
            // Only starts the connection. Callers wait on State or on another label to see the
            // result.
            Station.Find<Button>(setup, "btnConnect").PerformClick();
        }

        public void Dispose()
        {
            // The form is already disposed after a Close with no Start following it, and then it
            // is not touched again.
            if (!Form.IsDisposed)
            {
                // Disconnects first so that the drive link is ended before the form goes away.
                if (Drv.DrvIsConnected)
                    Drv.Servo.Disconnect();
                Close();
            }
            if (savedSetup != null)
                File.WriteAllText(SetupFile, savedSetup);
        }
    }
}
