/*
 * Holds references to the main window's shared menu item, tool strips, buttons and status bar so
 * child windows can enable them or hook their Click events. It has no behaviour of its own.
 */
using System.Windows.Forms;

namespace OpenGuide
{
    /// <summary>
    /// The main window's shared tool strips and buttons, handed to the windows that use them.
    /// </summary>
    public class GUIResource
    {
        public ToolStripMenuItem FileStdMotorSave;
        public ToolStrip FileToolStrip;
        public ToolStripButton FileBtn_Open;
        public ToolStripButton FileBtn_Save;
        public ToolStripButton FileBtn_Print;
        public ToolStripButton FileBtn_Help;
        public ToolStrip DeviceToolStrip;
        public ToolStripButton DevBtn_SaveParam;
        public ToolStripButton DevBtn_WriteParam;
        public ToolStripButton DevBtn_ReadParam;
        public ToolStripButton DevBtn_ResetAlarm;
        /// <summary>
        /// FormScopeBode enables this strip and hooks its zoom buttons while it has focus, then
        /// disables it again on Leave.
        /// </summary>
        public ToolStrip ScopeToolStrip;
        public ToolStripButton ScopeBtn_Switch;
        public ToolStripButton ScopeBtn_ZoomIn;
        public ToolStripButton ScopeBtn_ZoomOut;
        public ToolStripButton ScopeBtn_Previous;
        public ToolStripButton ScopeBtn_Reset;
        public ToolStripButton ScopeBtn_FFT;
        public ToolStripButton ScopeBtn_Bode;
        public ToolStripButton ScopeBtn_SinErr;
        public ToolStrip EncToolStrip;
        public ToolStripButton EncBtn_EncBackup;
        public StatusStrip StatusBarStrip;
    }
}
