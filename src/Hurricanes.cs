/*
 * Main window that lists the current storms, downloads their image frames, shows the forecast map
 * of the selected storm and opens the looping thumbnail tile. An update scrapes the imagery page
 * for floater links and turns them into "tag|url" area strings. It fills the list with the tags,
 * then scrapes each area's folder in every download style and hands the .jpg links to an
 * ImageHandler, and finally reads the prediction feed. Choosing a storm writes its tag into
 * Globals.Settings.State, where the tile reads it. Window geometry is kept in the same State: it
 * is restored on Load and written back on resize and on closing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text.RegularExpressions;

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
            this.toolStripButton_update = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_thumbnail = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_buynow = new System.Windows.Forms.ToolStripButton();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel_network = new System.Windows.Forms.ToolStripStatusLabel();
            this.imageList_network = new System.Windows.Forms.ImageList(this.components);
            this.listBox_storms = new System.Windows.Forms.ListBox();
            this.pictureBox_map = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_map)).BeginInit();
            this.toolStrip.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton_update,
            this.toolStripButton_thumbnail,
            this.toolStripButton_buynow});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(484, 25);
            this.toolStrip.TabIndex = 0;
            // 
            // toolStripButton_update
            // 
            this.toolStripButton_update.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton_update.Name = "toolStripButton_update";
            this.toolStripButton_update.Size = new System.Drawing.Size(49, 22);
            this.toolStripButton_update.Text = "Update";
            this.toolStripButton_update.Click += new System.EventHandler(this.toolStripButton_update_Click);
            // 
            // toolStripButton_thumbnail
            // 
            this.toolStripButton_thumbnail.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton_thumbnail.Name = "toolStripButton_thumbnail";
            this.toolStripButton_thumbnail.Size = new System.Drawing.Size(91, 22);
            this.toolStripButton_thumbnail.Text = "Thumbnail view";
            this.toolStripButton_thumbnail.Click += new System.EventHandler(this.toolStripButton_thumbnail_Click);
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
            // listBox_storms
            // 
            this.listBox_storms.Dock = System.Windows.Forms.DockStyle.Left;
            this.listBox_storms.IntegralHeight = false;
            this.listBox_storms.Location = new System.Drawing.Point(0, 25);
            this.listBox_storms.Name = "listBox_storms";
            this.listBox_storms.Size = new System.Drawing.Size(160, 314);
            this.listBox_storms.TabIndex = 2;
            this.listBox_storms.SelectedIndexChanged += new System.EventHandler(this.listBox_storms_SelectedIndexChanged);
            // 
            // pictureBox_map
            // 
            this.pictureBox_map.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBox_map.Location = new System.Drawing.Point(160, 25);
            this.pictureBox_map.Name = "pictureBox_map";
            this.pictureBox_map.Size = new System.Drawing.Size(324, 314);
            this.pictureBox_map.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox_map.TabIndex = 3;
            this.pictureBox_map.TabStop = false;
            // 
            // Hurricanes
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(484, 361);
            this.Controls.Add(this.pictureBox_map);
            this.Controls.Add(this.listBox_storms);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.toolStrip);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Hurricanes";
            this.Text = Globals.WindowTitle;
            this.Load += new System.EventHandler(this.Hurricanes_Load);
            this.Resize += new System.EventHandler(this.Hurricanes_Resize);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Hurricanes_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_map)).EndInit();
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private ToolStrip toolStrip;
        private ToolStripButton toolStripButton_update;
        private ToolStripButton toolStripButton_thumbnail;
        private ToolStripButton toolStripButton_buynow;
        private ListBox listBox_storms;
        private PictureBox pictureBox_map;
        private StatusStrip statusStrip;
        /// <summary>
        /// Internal so that code outside the form can reach the network label and its icons; the
        /// network test reads the label's text.
        /// </summary>
        internal ToolStripStatusLabel toolStripStatusLabel_network;
        internal ImageList imageList_network;

        /// <summary>
        /// Null until the first update, so selecting a storm before then shows no map.
        /// </summary>
        private Predictions predictions = null;
        /// <summary>
        /// At most one tile is held; once closed (disposed) it is replaced by a new one on the next
        /// thumbnail click.
        /// </summary>
        private Thumbnail tile = null;

        private void Hurricanes_Load(object sender, EventArgs e)
        {
            // Read first: the resize below writes the state back.
            FormWindowState state = Globals.Settings.State.WindowState;
            // An empty saved size means no geometry was ever saved, so the designer's default
            // location and size stay.
            if (Globals.Settings.State.WindowSize != Size.Empty)
            {
                this.Location = Globals.Settings.State.WindowPosition;
                this.Size = Globals.Settings.State.WindowSize;
            }
            // The state is set after the bounds, so a window restored from maximized returns to
            // the saved normal bounds.
            this.WindowState = state;

            BuynowButtonManager();

            // Null arguments are fine because the click handler never reads them.
            if (Globals.Settings.ShowTile)
                toolStripButton_thumbnail_Click(null, null);
        }

        private void Hurricanes_Resize(object sender, EventArgs e)
        {
            // Autoscaling resizes the window before it shows; only a shown window's state is kept.
            if (this.Visible)
                SaveWindowState();
        }

        private void Hurricanes_FormClosing(object sender, FormClosingEventArgs e)
        {
            SaveWindowState();
            // Closing the tile saves its position too.
            if (tile != null)
                tile.Close();
        }

        /// <summary>
        /// Kept in State for the tile's "Switch to main view" and for the next start. A minimized
        /// or maximized window keeps the last normal position and size.
        /// </summary>
        private void SaveWindowState()
        {
            Globals.Settings.State.WindowState = this.WindowState;
            if (this.WindowState == FormWindowState.Normal)
            {
                Globals.Settings.State.WindowPosition = this.Location;
                Globals.Settings.State.WindowSize = this.Size;
            }
        }

        /// <summary>
        /// Lists the storms, downloads their new frames in every download style, then reads the
        /// forecast maps.
        /// </summary>
        private void toolStripButton_update_Click(object sender, EventArgs e)
        {
            // An expired or unconnected copy downloads nothing; the status bar says why.
            if (!NetworkHandler.CheckNetworkStatus())
                return;

            // A new status window opens on each update, and Globals.StatusWindow is the shared
            // reference to it. Every use below checks it first, since the user can close the
            // window part way through.
            if (Globals.Settings.ShowStatus)
            {
                Globals.StatusWindow = new Status();
                Globals.StatusWindow.Show(this);
            }

            List<string> areas = GetStormAreas();
            listBox_storms.Items.Clear();
            foreach (string area in areas)
                listBox_storms.Items.Add(Utilities.DecodeAreaTag(area));
            // The first listed storm becomes active; for example, areas ["Hurricane Ernesto|…",
            // "Tropical Storm Florence|…"] give "Hurricane Ernesto". With no storms the previous
            // value stays.
            if (areas.Count > 0)
                Globals.Settings.State.ActiveStorm = Utilities.DecodeAreaTag(areas[0]);

            foreach (string area in areas)
            {
                if (Globals.StatusWindow != null && !Globals.StatusWindow.IsDisposed)
                    Globals.StatusWindow.UpdateDisplayGroup(Utilities.DecodeAreaTag(area));

                // The folder URL is the area URL plus the style key plus "/". The trailing slash
                // matters: without it, new Uri(folder, href) would replace the key segment instead
                // of resolving the href inside the folder.
                foreach (Globals.ImageStyle style in Globals.DownloadStyles)
                {
                    Uri folder = new Uri(Utilities.DecodeAreaUrl(area) + Globals.ImageStyleKeys[(int)style] + "/");
                    ImageHandler IH = new ImageHandler();
                    IH.ImagePath = area;
                    // Only links ending in ".jpg" count as frames, and each relative href is
                    // resolved against the style folder.
                    foreach (Match link in Links(new HtmlDownloader(folder.ToString()).GetPage()))
                    {
                        if (link.Groups[1].Value.EndsWith(".jpg"))
                            IH.ImagePaths.Add(new Uri(folder, link.Groups[1].Value).ToString());
                    }
                    IH.GetWxImage_NOAA(style);

                    // Called once per style step of every area, each time with the number of
                    // download styles.
                    if (Globals.StatusWindow != null && !Globals.StatusWindow.IsDisposed)
                        Globals.StatusWindow.UpdateProgress(Globals.DownloadStyles.Length);
                }
            }

            // Fetched only after all frames are in; the new object replaces the maps of any
            // earlier update.
            predictions = new Predictions();
            predictions.GetFeed();

            // Reselects the storm chosen before the update, now that the list has been refilled
            // and the maps exist. The resulting SelectedIndexChanged shows that storm's map.
            listBox_storms.SelectedItem = Globals.Settings.State.SelectedItemTag;
        }

        /// <summary>
        /// Each floater linked from the imagery page gives an area string "tag|url", the tag being
        /// the link's text. Floaters that are no storm are left out.
        /// </summary>
        private static List<string> GetStormAreas()
        {
            List<string> areas = new List<string>();
            // Floater links are those starting with ImageryFolderT up to its "{0}" placeholder, so
            // ImageryFolderT must contain "{0}"; otherwise Substring gets a length of -1 and
            // throws.
            string floater = Globals.ImageryFolderT.Substring(0, Globals.ImageryFolderT.IndexOf("{0}"));

            foreach (Match link in Links(new HtmlDownloader(Globals.ImageryPage).GetPage()))
            {
                string href = link.Groups[1].Value;
                string tag = link.Groups[2].Value.Trim();
                // The tag is lowercased before the check, so FakeStormTags entries match only if
                // they are lowercase themselves.
                if (href.StartsWith(floater) && !Array.Exists(Globals.FakeStormTags, fake => tag.ToLower().Contains(fake)))
                    areas.Add(tag + "|" + href);
            }

            return areas;
        }

        /// <summary>
        /// The links of a page: group 1 is the href, group 2 the text.
        /// </summary>
        private static MatchCollection Links(string page)
        {
            // Matches only anchors whose first attribute is a double-quoted href and whose text
            // holds no nested tag; any other link is skipped. Case is ignored.
            return Regex.Matches(page, "<a\\s+href=\"([^\"]*)\"[^>]*>([^<]*)</a>", RegexOptions.IgnoreCase);
        }

        private void listBox_storms_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Clearing the list during an update raises this event with nothing selected.
            if (listBox_storms.SelectedItem == null)
                return;

            // The tile loops the selected storm's frames.
            string tag = (string)listBox_storms.SelectedItem;
            // SelectedItemTag is what the next update reselects.
            Globals.Settings.State.SelectedItemTag = tag;
            Globals.Settings.State.SelectedImageFilenameTag = tag;

            // With no predictions yet, or no map for this tag, map stays null and the picture box
            // is cleared.
            Image map = null;
            if (predictions != null)
                predictions.PredictionMaps.TryGetValue(tag, out map);
            pictureBox_map.Image = map;
        }

        private void toolStripButton_thumbnail_Click(object sender, EventArgs e)
        {
            if (tile == null || tile.IsDisposed)
                tile = new Thumbnail();
            tile.Show();
        }

        /// <summary>
        /// The Buy now button shows while the copy is unlicensed.
        /// </summary>
        internal void BuynowButtonManager()
        {
            // ArmStatus is '|'-separated, and a fourth field of "DEFAULT" shows the button. A
            // status with fewer than four fields throws.
            toolStripButton_buynow.Visible = Globals.ArmStatus.Split('|')[3] == "DEFAULT";
        }

        private void toolStripButton_buynow_Click(object sender, EventArgs e)
        {
            // Modal over the main window.
            new Register().ShowDialog(this);
        }
    }
}
