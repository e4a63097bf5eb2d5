using System;
using System.Linq;
using System.Windows.Forms;
using OpenGuide;
using SerialDriverLib;

namespace Tests
{
    /// <summary>
    /// A DrvResource connected through a COMPort to the drive stand-in, with the drive's answers
    /// stored on the window thread as FormMain does.
    /// </summary>
    public sealed class Station : IDisposable
    {
        public readonly DriveLink Link = new DriveLink();
        public readonly DrvResource Drv = new DrvResource();
        readonly Form host = new Form();

        public Station()
        {
            host.CreateControl();
            var handle = host.Handle;
            Drv.Servo.AddDevice(COMPort.DevName, new COMPort());
            var rs232 = (COMPort)Drv.Servo.SelectDev(COMPort.DevName);
            rs232.PortName = Link.Port;
            rs232.BaudRate = 921600;
            Drv.Servo.RecvParameters += (data, e) => host.BeginInvoke(new Action(() => { foreach (var d in data) Drv.SyncUpdateParam(d); }));
            SerialPump.Pump.Start(Drv.Servo);
            Drv.Servo.Connect();
            DriveLink.WaitFor(() => Drv.DrvIsConnected);
        }

        /// <summary>Shows a window docked in a main window, as FormMain shows it.</summary>
        public T Dock<T>(T content) where T : WeifenLuo.WinFormsUI.Docking.DockContent
        {
            var panel = new WeifenLuo.WinFormsUI.Docking.DockPanel { Dock = DockStyle.Fill };
            host.Controls.Add(panel);
            host.Show();
            content.Show(panel);
            Application.DoEvents();
            return content;
        }

        /// <summary>A GUIResource whose strips and buttons stand alone.</summary>
        public static GUIResource Gui()
        {
            var gui = new GUIResource();
            foreach (var field in typeof(GUIResource).GetFields())
                field.SetValue(gui, Activator.CreateInstance(field.FieldType));
            return gui;
        }

        /// <summary>The parameter writes the stand-in has taken, as "index value".</summary>
        public string[] Writes()
        {
            return Link.Requests().Where(r => r.StartsWith("W ")).Select(r => r.Substring(2)).ToArray();
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Runs act on the next modal window that opens on this thread within 30 s.
        /// </summary>
        public static void OnDialog(Action<Form> act)
        {
            var open = Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList();
            var timer = new Timer { Interval = 100 };
            int ticks = 0;
            timer.Tick += (s, e) =>
            {
                if (++ticks > 300)
                    timer.Dispose();
                Form dialog = Application.OpenForms.Cast<Form>().ToList().LastOrDefault(f => f.Modal && !open.Contains(f));
                if (dialog == null)
                    return;
                timer.Dispose();
                act(dialog);
            };
            timer.Start();
        }

        /// <summary>The text of an open message box (Mono's message box draws it itself).</summary>
        public static string MessageText(Form box)
        {
            var text = box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            return text == null ? null : (string)text.GetValue(box);
        }

        /// <summary>Answers a file dialog with the given path.</summary>
        public static void ChooseFile(Form dialog, string path)
        {
            ComboBox name = dialog.Controls.OfType<ComboBox>().FirstOrDefault(c => c.DropDownStyle == ComboBoxStyle.DropDown);
            if (name == null)
                throw new InvalidOperationException("not a file dialog: " + dialog.Text + " " + MessageText(dialog));
            name.Text = path;
            ((IButtonControl)dialog.AcceptButton).PerformClick();
        }

        public void Dispose()
        {
            Drv.Servo.Disconnect();
            host.Dispose();
            Link.Dispose();
        }
    }
}
