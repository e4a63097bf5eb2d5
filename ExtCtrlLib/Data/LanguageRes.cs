using System;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

namespace ExtCtrl.Data
{
    /// <summary>
    /// Switches the UI culture and relabels a control tree from its own resources.
    /// </summary>
    public static class LanguageRes
    {
        public static event EventHandler CurrentCultureUIChanged;

        /// <summary>
        /// Relabels the control in the current UI culture.
        /// </summary>
        public static void Apply(Control control)
        {
            Apply(control, Thread.CurrentThread.CurrentUICulture.Name);
        }

        /// <summary>
        /// Sets the UI culture ("en", "zh-TW", "zh-CN") and takes the texts of the control, its
        /// children, its menu and tool strip items and its tree nodes from the control's
        /// resources.
        /// </summary>
        public static void Apply(Control control, string language)
        {
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(language);
            Relabel(control);
            if (CurrentCultureUIChanged != null)
                CurrentCultureUIChanged(control, EventArgs.Empty);
        }

        private static void Relabel(Control control)
        {
            Type type = control.GetType();
            if (Array.IndexOf(type.Assembly.GetManifestResourceNames(), type.FullName + ".resources") < 0)
                return;
            var resources = new ComponentResourceManager(type);
            ApplyText(resources, control, "$this");
            ApplyChildren(resources, control);
        }

        private static void ApplyChildren(ComponentResourceManager resources, Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                ApplyText(resources, child, child.Name);
                // A status bar's texts follow the program's state, not the language.
                var strip = child as ToolStrip;
                if (strip != null && !(strip is StatusStrip))
                    ApplyItems(resources, strip.Items);
                var tree = child as TreeView;
                if (tree != null)
                    ApplyNodes(resources, tree.Nodes);
                if (child is UserControl)
                    Relabel(child);
                else
                    ApplyChildren(resources, child);
            }
        }

        private static void ApplyItems(ComponentResourceManager resources, ToolStripItemCollection items)
        {
            foreach (ToolStripItem item in items)
            {
                string text = resources.GetString(item.Name + ".Text");
                if (text != null)
                    item.Text = text;
                string tip = resources.GetString(item.Name + ".ToolTipText");
                if (tip != null)
                    item.ToolTipText = tip;
                var menu = item as ToolStripDropDownItem;
                if (menu != null)
                    ApplyItems(resources, menu.DropDownItems);
            }
        }

        private static void ApplyNodes(ComponentResourceManager resources, TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                string text = resources.GetString(node.Name + ".Text");
                if (text != null)
                    node.Text = text;
                ApplyNodes(resources, node.Nodes);
            }
        }

        private static void ApplyText(ComponentResourceManager resources, Control control, string name)
        {
            string text = resources.GetString(name + ".Text");
            if (text != null)
                control.Text = text;
        }
    }
}
