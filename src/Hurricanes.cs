using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace HurricaneView
{
    /// <summary>
    /// The main window.
    /// </summary>
    public class Hurricanes : System.Windows.Forms.Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public Hurricanes()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Hurricanes));
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.toolStripButton_buynow = new System.Windows.Forms.ToolStripButton();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel_network = new System.Windows.Forms.ToolStripStatusLabel();
            this.imageList_network = new System.Windows.Forms.ImageList(this.components);
            this.toolStrip.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton_buynow});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(484, 25);
            this.toolStrip.TabIndex = 0;
            // 
            // toolStripButton_buynow
            // 
            this.toolStripButton_buynow.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton_buynow.Name = "toolStripButton_buynow";
            this.toolStripButton_buynow.Size = new System.Drawing.Size(55, 22);
            this.toolStripButton_buynow.Text = "Buy now";
            this.toolStripButton_buynow.Click += new System.EventHandler(this.toolStripButton_buynow_Click);
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel_network});
            this.statusStrip.Location = new System.Drawing.Point(0, 339);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(484, 22);
            this.statusStrip.TabIndex = 1;
            // 
            // toolStripStatusLabel_network
            // 
            this.toolStripStatusLabel_network.Name = "toolStripStatusLabel_network";
            this.toolStripStatusLabel_network.Size = new System.Drawing.Size(79, 17);
            this.toolStripStatusLabel_network.Text = "Not connected";
            // 
            // imageList_network
            // 
            this.imageList_network.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageList_network.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList_network.Images.Add("network_ok", ((System.Drawing.Image)(resources.GetObject("imageList_network.network_ok"))));
            this.imageList_network.Images.Add("network_unavailable", ((System.Drawing.Image)(resources.GetObject("imageList_network.network_unavailable"))));
            this.imageList_network.Images.Add("network_warning", ((System.Drawing.Image)(resources.GetObject("imageList_network.network_warning"))));
            // 
            // Hurricanes
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(484, 361);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.toolStrip);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Hurricanes";
            this.Text = Globals.WindowTitle;
            this.Load += new System.EventHandler(this.Hurricanes_Load);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private ToolStrip toolStrip;
        private ToolStripButton toolStripButton_buynow;
        private StatusStrip statusStrip;
        internal ToolStripStatusLabel toolStripStatusLabel_network;
        internal ImageList imageList_network;

        private void Hurricanes_Load(object sender, EventArgs e)
        {
            BuynowButtonManager();
        }

        /// <summary>
        /// The Buy now button shows while the copy is unlicensed.
        /// </summary>
        internal void BuynowButtonManager()
        {
            toolStripButton_buynow.Visible = Globals.ArmStatus.Split('|')[3] == "DEFAULT";
        }

        private void toolStripButton_buynow_Click(object sender, EventArgs e)
        {
            new Register().ShowDialog(this);
        }
    }
}
