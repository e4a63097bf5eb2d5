// Stand-in for the docking library's DockContent at the 2.x API (see Skin.cs): a form hosted as a
// tab of a DockPanel; hiding removes the tab, showing again puts it back, and closing a
// HideOnClose content hides it. ShowDialog of a content that was never docked is a plain dialog.
// Mono raises no Enter or Leave for a form inside another window, so the panel raises them when
// a content is shown, its tab is chosen or one of its controls is entered.
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI.Docking
{
    public class DockContent : Form
    {
        private TabPage page;
        private DockState state;
        private bool isHidden = true;
        private bool entered;

        public DockPanel DockPanel { get; private set; }
        public bool HideOnClose { get; set; }
        public DockAreas DockAreas { get; set; }
        public double AutoHidePortion { get; set; }
        public string TabText { get; set; }
        public string ToolTipText { get; set; }
        public bool IsHidden { get { return isHidden; } }

        public void Show(DockPanel dockPanel)
        {
            Show(dockPanel, page == null ? DockState.Document : state);
        }

        public void Show(DockPanel dockPanel, DockState dockState)
        {
            if (page == null)
            {
                TopLevel = false;
                FormBorderStyle = FormBorderStyle.None;
                Dock = DockStyle.Fill;
                page = new TabPage();
                page.Controls.Add(this);
                WatchEnter(this);
            }
            page.Text = string.IsNullOrEmpty(TabText) ? Text : TabText;
            DockPanel = dockPanel;
            state = dockState;
            isHidden = false;
            dockPanel.Add(this, page, dockState);
            base.Show();
        }

        private void WatchEnter(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                child.Enter += (s, e) => DockPanel.Activate(this);
                WatchEnter(child);
            }
        }

        internal void SetEntered(bool enter)
        {
            if (enter == entered)
                return;
            if (enter)
                OnEnter(System.EventArgs.Empty);
            else
                OnLeave(System.EventArgs.Empty);
        }

        protected override void OnEnter(System.EventArgs e)
        {
            entered = true;
            base.OnEnter(e);
        }

        protected override void OnLeave(System.EventArgs e)
        {
            entered = false;
            base.OnLeave(e);
        }

        public new void Hide()
        {
            isHidden = true;
            if (DockPanel != null)
                DockPanel.Remove(page);
            base.Hide();
        }

        protected override void OnTextChanged(System.EventArgs e)
        {
            base.OnTextChanged(e);
            if (page != null && string.IsNullOrEmpty(TabText))
                page.Text = Text;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (e.Cancel || page == null || e.CloseReason != CloseReason.UserClosing && e.CloseReason != CloseReason.None)
                return;
            if (HideOnClose)
            {
                e.Cancel = true;
                Hide();
            }
            else
            {
                DockPanel.Remove(page);
                page = null;
                isHidden = true;
            }
        }
    }
}
