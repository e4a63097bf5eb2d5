/*
 * Shows a title and a message in a small top-most window above the bottom-right corner of the
 * primary screen's working area, without taking the focus, and closes it when its timer fires.
 * ShowMsg is the only way to create one, and the timer is disposed along with the form.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ExtCtrl.Component
{
    /// <summary>
    /// A small notification window at the bottom right of the screen that closes by itself.
    /// </summary>
    public class TaskBarNotifier : Form
    {
        /// <summary>
        /// Four seconds, in milliseconds, before the window closes itself.
        /// </summary>
        private readonly Timer timer = new Timer { Interval = 4000 };

        private TaskBarNotifier(string title, string message)
        {
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.Manual;
            Size = new Size(260, 110);
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            // Leaves an 8-pixel margin from the working area's right and bottom edges.
            Location = new Point(area.Right - Width - 8, area.Bottom - Height - 8);
            Text = title;
            Controls.Add(new Label { Dock = DockStyle.Fill, Text = message, Padding = new Padding(8), Name = "labelMessage" });
            timer.Tick += (s, e) => Close();
            timer.Start();
        }

        /// <summary>
        /// Keeps the focus in whatever window the user is working in.
        /// </summary>
        protected override bool ShowWithoutActivation { get { return true; } }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                timer.Dispose();
            base.Dispose(disposing);
        }

        public static void ShowMsg(string title, string message)
        {
            new TaskBarNotifier(title, message).Show();
        }
    }
}
