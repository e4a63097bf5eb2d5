// Stand-in for the docking library's DockPanel at the 2.x API (see Skin.cs): left-docked contents
// share a tab strip on the left beside a splitter, documents are tabs filling the rest; a tab's
// context menu closes its content.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI.Docking
{
    /// <summary>
    /// This stub has only Document and DockLeft; the library's DockState also has Float, DockRight,
    /// DockTop, DockBottom, Hidden and the auto-hide states.
    /// </summary>
    public enum DockState { Document, DockLeft }

    /// <summary>
    /// This stub lacks the library's DockTop, DockBottom and Document flags.
    /// </summary>
    [Flags]
    public enum DockAreas { Float = 1, DockLeft = 2, DockRight = 4 }

    public enum DocumentStyle { DockingWindow }

    public class DockPanel : Panel
    {
        private readonly TabControl leftTabs = new TabControl { Dock = DockStyle.Fill, Alignment = TabAlignment.Bottom };
        private readonly TabControl documentTabs = new TabControl { Dock = DockStyle.Fill };
        private readonly Panel leftArea = new Panel { Dock = DockStyle.Left, Visible = false };
        private readonly Splitter splitter = new Splitter { Dock = DockStyle.Left, Visible = false };
        private double dockLeftPortion = 0.25;
        private DockContent activeContent;

        /// <summary>
        /// This stub only stores these sizes; the library uses them for floating windows and for
        /// the bottom, right and top areas.
        /// </summary>
        public Size DefaultFloatWindowSize { get; set; }
        public double DockBottomPortion { get; set; }
        public double DockRightPortion { get; set; }
        public double DockTopPortion { get; set; }
        public DocumentStyle DocumentStyle { get; set; }
        public DockPanelSkin Skin { get; set; }

        /// <summary>
        /// Width of the left area: pixels above 1, else a share of the panel.
        /// </summary>
        public double DockLeftPortion
        {
            get { return dockLeftPortion; }
            set { dockLeftPortion = value; leftArea.Width = (int)(value > 1 ? value : Width * value); }
        }

        public DockPanel()
        {
            leftArea.Controls.Add(leftTabs);
            Controls.Add(documentTabs);
            Controls.Add(splitter);
            Controls.Add(leftArea);
            foreach (TabControl tabs in new[] { leftTabs, documentTabs })
            {
                var menu = new ContextMenuStrip();
                menu.Items.Add("Close", null, CloseSelected);
                tabs.ContextMenuStrip = menu;
                tabs.SelectedIndexChanged += Tabs_SelectedIndexChanged;
            }
        }

        internal void Add(DockContent content, TabPage page, DockState state)
        {
            TabControl tabs = state == DockState.DockLeft ? leftTabs : documentTabs;
            if (page.Parent != tabs)
            {
                Remove(page);
                tabs.TabPages.Add(page);
            }
            tabs.SelectedTab = page;
            UpdateLeftArea();
            Activate(content);
        }

        /// <summary>
        /// Makes the content the active one: the one before it leaves, it enters.
        /// </summary>
        internal void Activate(DockContent content)
        {
            if (activeContent == content)
                return;
            if (activeContent != null)
                activeContent.SetEntered(false);
            activeContent = content;
            if (content != null)
                content.SetEntered(true);
        }

        internal void Remove(TabPage page)
        {
            var tabs = page.Parent as TabControl;
            if (tabs != null)
                tabs.TabPages.Remove(page);
            if (activeContent != null && activeContent.Parent == page)
                Activate(null);
            UpdateLeftArea();
        }

        private void UpdateLeftArea()
        {
            splitter.Visible = leftArea.Visible = leftTabs.TabCount > 0;
        }

        private static DockContent ContentOf(TabPage page)
        {
            return page == null || page.Controls.Count == 0 ? null : page.Controls[0] as DockContent;
        }

        private void CloseSelected(object sender, EventArgs e)
        {
            var tabs = (TabControl)((ContextMenuStrip)((ToolStripItem)sender).Owner).SourceControl;
            DockContent content = ContentOf(tabs.SelectedTab);
            if (content != null)
                content.Close();
        }

        private void Tabs_SelectedIndexChanged(object sender, EventArgs e)
        {
            DockContent content = ContentOf(((TabControl)sender).SelectedTab);
            if (content != null)
                Activate(content);
        }
    }
}
