/*
 * Shows a dockable panel with a fixed tree of driver functions and reports which leaf the user
 * picks. The constructor builds the controls, then the nodes, whose image indices follow the order
 * of keys in imageList1. Selecting a leaf clears the selection and raises FuncTreeSelect with the
 * node's Name string as sender, not this form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace OpenGuide
{
    public class FormFuncTree : DockContent
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TreeView treeView1;
        private System.Windows.Forms.ImageList imageList1;

        public event EventHandler FuncTreeSelect;
        /// <summary>
        /// Setting true on a visible panel does nothing, so its current dock position is kept; only
        /// a hidden panel is shown again, docked on the left of its DockPanel.
        /// </summary>
        public bool IsShow
        {
            get
            {
                return !IsHidden;
            }
            set
            {
                if (value == false)
                {
                    this.Hide();
                }
                else if (this.IsHidden)
                {
                    this.Show(this.DockPanel, DockState.DockLeft);
                }
            }
        }
        public FormFuncTree()
        {
            InitializeComponent();
            InitializeTreeviewNodes();
        }
        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // A node with no descendants is a leaf; the root and group nodes raise nothing.
            if (e.Node.GetNodeCount(true) == 0)
            {
                //Release the focus for enabling the display of the new activated module
                treeView1.SelectedNode = null;
                // Because the selection was cleared, picking the same leaf again fires AfterSelect
                // and this event again.
                this.FuncTreeSelect(e.Node.Name, new EventArgs());
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormFuncTree));
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // treeView1
            // 
            resources.ApplyResources(this.treeView1, "treeView1");
            this.treeView1.ImageList = this.imageList1;
            this.treeView1.Name = "treeView1";
            this.treeView1.ShowNodeToolTips = true;
            this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "Driver.png");
            this.imageList1.Images.SetKeyName(1, "Setting.png");
            this.imageList1.Images.SetKeyName(2, "Device Setup.png");
            this.imageList1.Images.SetKeyName(3, "View.png");
            this.imageList1.Images.SetKeyName(4, "Parameter.png");
            this.imageList1.Images.SetKeyName(5, "Alarm.png");
            this.imageList1.Images.SetKeyName(6, "Monitor.png");
            this.imageList1.Images.SetKeyName(7, "Status.png");
            this.imageList1.Images.SetKeyName(8, "Digital IO.png");
            this.imageList1.Images.SetKeyName(9, "Contro.png");
            this.imageList1.Images.SetKeyName(10, "Auto-Tuning.png");
            this.imageList1.Images.SetKeyName(11, "Response.png");
            this.imageList1.Images.SetKeyName(12, "Test.png");
            this.imageList1.Images.SetKeyName(13, "Jog.png");
            this.imageList1.Images.SetKeyName(14, "Position.png");
            this.imageList1.Images.SetKeyName(15, "Force Output.png");
            // 
            // FormFuncTree
            // 
            this.AutoHidePortion = 180D;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.treeView1);
            this.DockAreas = ((WeifenLuo.WinFormsUI.Docking.DockAreas)(((WeifenLuo.WinFormsUI.Docking.DockAreas.Float | WeifenLuo.WinFormsUI.Docking.DockAreas.DockLeft)
                        | WeifenLuo.WinFormsUI.Docking.DockAreas.DockRight)));
            this.HideOnClose = true;
            this.Name = "FormFuncTree";
            this.ResumeLayout(false);
        }

        private void InitializeTreeviewNodes()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormFuncTree));
            TreeNode[] root = new TreeNode[]{new TreeNode("Driver",0,0)};
            // In each group the first node goes under the root and the rest under that first node,
            // so Setting holds Device Setup. The two numbers are image and selected-image indices.
            TreeNode[][] ChildNodes = new TreeNode[][]{
                new TreeNode[]{new TreeNode("Setting",1,1), new TreeNode("Device Setup",2,2)},
                new TreeNode[]{new TreeNode("View",3,3), new TreeNode("Parameter",4,4), new TreeNode("Alarm",5,5)},
                new TreeNode[]{new TreeNode("Monitor",6,6), new TreeNode("Status",7,7), new TreeNode("Digital IO",8,8)},
                new TreeNode[]{new TreeNode("Control",9,9), new TreeNode("Auto Tuning",10,10), new TreeNode("Scope",11,11)},
                new TreeNode[]{new TreeNode("Test",12,12), new TreeNode("Jog",13,13), new TreeNode("Position",14,14), new TreeNode("Forced Output",15,15)},
            };
            //Load Root treeview node
            this.treeView1.Nodes.Add(root[0]);
            // The assignment sets Name to the built-in text and also passes it as the resource
            // key, so resources can replace the shown text while the key stays fixed.
            resources.ApplyResources(root[0], root[0].Name = root[0].Text);
            //Load Child treeview nodes
            for (int i = 0; i < ChildNodes.Length; i++)
            {
                root[0].Nodes.Add(ChildNodes[i][0]);
                resources.ApplyResources(ChildNodes[i][0],ChildNodes[i][0].Name = ChildNodes[i][0].Text);

                for (int j = 1; j < ChildNodes[i].Length; j++)
                {
                    resources.ApplyResources(ChildNodes[i][j],ChildNodes[i][j].Name = ChildNodes[i][j].Text);
                    ChildNodes[i][0].Nodes.Add(ChildNodes[i][j]);
                }
            }
            //default expand all node
            treeView1.ExpandAll();
        }
    }
}
