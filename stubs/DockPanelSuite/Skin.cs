// Stand-in for the docking library at the 2.x API the program is written for (the registry serves
// only 3.x, whose Skin is read-only and which shows no window without theme packages that are not
// served): the skin classes FormMain fills. The stand-in keeps them and draws plain tabs.
using System.Drawing;
using System.Drawing.Drawing2D;

namespace WeifenLuo.WinFormsUI.Docking
{
    public class DockPanelSkin
    {
        public AutoHideStripSkin AutoHideStripSkin { get; set; }
        public DockPaneStripSkin DockPaneStripSkin { get; set; }
    }

    public class AutoHideStripSkin
    {
        public DockPanelGradient DockStripGradient { get; set; }
        public TabGradient TabGradient { get; set; }
        public Font TextFont { get; set; }
    }

    public class DockPaneStripSkin
    {
        public DockPaneStripGradient DocumentGradient { get; set; }
        public DockPaneStripToolWindowGradient ToolWindowGradient { get; set; }
        public Font TextFont { get; set; }
    }

    public class DockPanelGradient
    {
        public Color StartColor { get; set; }
        public Color EndColor { get; set; }
        public LinearGradientMode LinearGradientMode { get; set; }
    }

    public class TabGradient : DockPanelGradient
    {
        public Color TextColor { get; set; }
    }

    public class DockPaneStripGradient
    {
        public TabGradient ActiveTabGradient { get; set; }
        public DockPanelGradient DockStripGradient { get; set; }
        public TabGradient InactiveTabGradient { get; set; }
    }

    public class DockPaneStripToolWindowGradient : DockPaneStripGradient
    {
        public TabGradient ActiveCaptionGradient { get; set; }
        public TabGradient InactiveCaptionGradient { get; set; }
    }
}
