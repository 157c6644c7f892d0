/*
 * A small borderless, semi-transparent window that plays a looping sequence of images for a tag
 * read from shared settings. On load it restores its position, size, opacity and top-most flag
 * from Globals.Settings.State, then starts a timer. Each tick picks the tag to show: the active
 * storm in automatic mode, otherwise the selected tag. When that tag changes, the tick reloads
 * frames through ImageHandler, shows the next frame and advances the index in Loop or Rock order.
 * Dragging the picture box moves the window, and closing it stops the timer and saves location and
 * size back to settings.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace HurricaneView
{
    public class Thumbnail : Form
    {
        #region Constructor

        public Thumbnail()
        {
            InitializeComponent();
        }
        #endregion

        #region Private Variables

        private System.ComponentModel.IContainer components;
        private PictureBox pictureBox;
        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem toolStripMenuItem_exit;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem automaticToolStripMenuItem;
        private ToolStripMenuItem manualTrackerToolStripMenuItem;
        private Timer timer_loop;
        private ToolStripMenuItem openMainWindowToolStripMenuItem;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem alwaysOnTopToolStripMenuItem;
        private Label label_status;
        private ToolStripMenuItem closeThumbnailViewToolStripMenuItem;
        /// <summary>
        /// Asked for frame lists and names only when the displayed tag changes.
        /// </summary>
        private ImageHandler IH = new ImageHandler();
        /// <summary>
        /// Cursor position inside the picture box at the left press; each move is measured against
        /// it.
        /// </summary>
        private Point mouseDown = new Point(0, 0);
        /// <summary>
        /// Window location being built up during a drag, seeded from Location at the press.
        /// </summary>
        private Point dragLocation = new Point();
        /// <summary>
        /// Stays -1 until the first tick that loads a tag sets it to 0.
        /// </summary>
        private int ImageLoopIndex = -1;
        /// <summary>
        /// Filled only when Preload is on; ImageLoopNames alone decides the frame count.
        /// </summary>
        private List<Image> ImageLoopList = new List<Image>();
        private List<string> ImageLoopNames = new List<string>();
        /// <summary>
        /// Direction of travel in Rock mode, +1 or -1, flipped at either end of the list.
        /// </summary>
        private int LoopIncrement = 1;
        private Utilities.MemoryStatus MemStat;

        /// <summary>
        /// The tag wanted on this tick; when it differs from CurrentTag, frames are reloaded.
        /// </summary>
        private string SelectedImageFilenameTag = string.Empty;
        /// <summary>
        /// Internal, so code elsewhere in the assembly can clear it to force the next tick to
        /// reload.
        /// </summary>
        internal string CurrentTag = string.Empty;
        /// <summary>
        /// The first forced reload comes five minutes after construction; the tick then sets it 30
        /// minutes ahead.
        /// </summary>
        private DateTime EndTime = DateTime.Now.AddMinutes(5);

        /// <summary>
        /// Set by a left press and cleared by a left release; MouseMove only moves the window while
        /// it is true.
        /// </summary>
        private bool dragging;
        #endregion

        #region Form/Window Events

        private void Thumbnail_Load(object sender, EventArgs e)
        {
            label_status.Visible = true;

            int width;
            int height;

            width = Screen.PrimaryScreen.WorkingArea.Width;
            height = Screen.PrimaryScreen.WorkingArea.Height;

             //if this is the first run, place tile viewer in bottom right corner of screen
            if (Globals.Settings.State.TileSize == Size.Empty)
            {
                // An empty saved size means nothing was stored yet, so the designer size is kept.
                Globals.Settings.State.TileSize.Width = this.Width;
                Globals.Settings.State.TileSize.Height = this.Height;
            }

            if (Globals.Settings.State.TilePosition == Point.Empty)
            {
                // Example: a 1920x1040 working area and a 136x88 window give X = 1734 and Y = 932.
                Globals.Settings.State.TilePosition.X = width - this.Width - 50;
                Globals.Settings.State.TilePosition.Y = height - this.Height - 20;
            }

            this.Left = Globals.Settings.State.TilePosition.X;
            this.Top = Globals.Settings.State.TilePosition.Y;

            this.Width = Globals.Settings.State.TileSize.Width;
            this.Height = Globals.Settings.State.TileSize.Height;

            // TileOpacity is a percentage, so 70 becomes 0.7.
            this.Opacity = Globals.Settings.TileOpacity / 100.0;
            this.TopMost = Globals.Settings.TileTopMost;

            this.automaticToolStripMenuItem.Checked = Globals.Settings.State.TileAutomatic;
            // The two mode items are kept as opposites of each other.
            this.manualTrackerToolStripMenuItem.Checked = !this.automaticToolStripMenuItem.Checked;

            this.timer_loop.Enabled = true;
            // LoopSpeed is frames per second and must be nonzero; 4 gives 250 ms with integer
            // division.
            this.timer_loop.Interval = 1000/Globals.Settings.LoopSpeed;

            FadeIn();
        }


        public void FadeIn()
        {
        }

        public void FadeOut()
        {
        }

        /// <summary>
        /// Closing this form first runs its FormClosing, which saves tile state, before the main
        /// form is closed.
        /// </summary>
        private void toolStripMenuItem_exit_Click(object sender, EventArgs e)
        {
            this.Close();
            Globals.MainForm.Close();
        }
        #endregion

        #region MouseOver Events

        /// <summary>
        /// Only a left double-click brings back the main window.
        /// </summary>
        private void pictureBox_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // The menu handler ignores its arguments, so passing nulls is enough.
                openMainWindowToolStripMenuItem_Click(null, null);
            }
        }

        private void pictureBox_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                dragging = true;
                mouseDown.X = e.X;
                mouseDown.Y = e.Y;
                // The starting window location is kept so MouseMove can add offsets to it.
                dragLocation = this.Location;
            }
        }

        private void pictureBox_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                dragging = false;
            }
        }

        private void pictureBox_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.dragging)
            {
                // e.X is relative to the picture box, which moves with the window. Pressing at
                // (10,10) and moving to (15,12) shifts the window by (5,2), which puts the cursor
                // back at (10,10).
                dragLocation.X += e.X - mouseDown.X;
                dragLocation.Y += e.Y - mouseDown.Y;
                this.Location = dragLocation;
            }
        }
        #endregion

        #region Image Looping

        /// <summary>
        /// Runs on the timer and also directly from the mode menu handlers with null arguments.
        /// </summary>
        private void timer_loop_Tick(object sender, EventArgs e)
        {
            //once the end time has passed, set a new one and clear the current tag,
            //so all images are reloaded and new ones are picked up.
            if (this.EndTime < DateTime.Now)
            {
                this.EndTime = DateTime.Now.AddMinutes(30);
                this.CurrentTag = string.Empty;
            }

            //set the current tag to display in the thumbnail view
            if (Globals.Settings.State.TileAutomatic)
                this.SelectedImageFilenameTag = Globals.Settings.State.ActiveStorm;
            else
                this.SelectedImageFilenameTag = Globals.Settings.State.SelectedImageFilenameTag;

            // A reload also happens when EndTime passes or when ChangeBufferManagement clears
            // CurrentTag.
            if (SelectedImageFilenameTag != CurrentTag)        //this will only happen when page loads or filename changes
            {
                this.label_status.Visible = true;

                // The old frames are released; this tick puts another image in the picture box.
                foreach (Image image in ImageLoopList)
                    if (image != null)
                        image.Dispose();

                // With Preload, every frame is decoded now; without it, only names are kept and
                // one frame is loaded per tick.
                if (Globals.Settings.Preload == true)
                {
                    ImageLoopList = IH.GetLoopImages(this.SelectedImageFilenameTag, Globals.Settings.ImageStyle);
                }
                else
                {
                    ImageLoopList.Clear();
                }

                ImageLoopNames = IH.GetLoopNames(this.SelectedImageFilenameTag, Globals.Settings.ImageStyle);
                // The index is reset but LoopIncrement is not; in Rock mode a leftover -1 is
                // pulled back to 0 by the clamp below.
                ImageLoopIndex = 0;      //reset the index

                this.CurrentTag = SelectedImageFilenameTag;          //save the current file/folder name

                this.label_status.Visible = false;
            }

            if (ImageLoopNames.Count > 0)
            {
                if (Globals.Settings.Preload == true)
                    pictureBox.Image = (ImageLoopList[ImageLoopIndex] == null) ? pictureBox.ErrorImage : ImageLoopList[ImageLoopIndex];
                else
                {
                    // Each tick loads a new frame, so the one it replaces is released.
                    Image shown = pictureBox.Image;
                    // The replaced frame is disposed after the swap, but ErrorImage is never
                    // disposed because it is reused.
                    pictureBox.Image = ImageHandler.LoadImageFile(ImageLoopNames[ImageLoopIndex]);
                    if (shown != null && shown != pictureBox.ErrorImage)
                        shown.Dispose();
                }

                // End of a pass: index 0 in Rock mode, or the last index in Loop mode. Only this
                // frame gets the LoopPause interval.
                if ((Globals.Settings.LoopStyle == Globals.LoopStyle.Rock && ImageLoopIndex == 0) ||
                    (Globals.Settings.LoopStyle == Globals.LoopStyle.Loop && ImageLoopIndex == ImageLoopNames.Count-1))
                {
                    if (Globals.Settings.LoopPause > 0)
                    {
                        timer_loop.Interval = Globals.Settings.LoopPause;
                    }
                    // When this returns true for the current Preload value, clearing CurrentTag
                    // makes the next tick reload with the index at 0.
                    if (Utilities.ChangeBufferManagement(Globals.Settings.Preload))
                    {
                        CurrentTag = string.Empty; //this will reload the images, and leave off at a new location
                    }
                }
                else
                {
                    // Any other frame goes back to the normal per-frame interval.
                    timer_loop.Interval = 1000 / Globals.Settings.LoopSpeed;
                }
                
                //after each play, increment the index to the next picture.
                if (Globals.Settings.LoopStyle == Globals.LoopStyle.Loop)
                {
                    // Loop wraps after the last image. With 4 images the order is 0,1,2,3,0...
                    // and the pause follows frame 3.
                    ImageLoopIndex = (++ImageLoopIndex) % ImageLoopNames.Count;
                }
                else
                {
                    // Rock bounces between the ends. With 4 names the order is 0,1,2,3,2,1,0,1...,
                    // and the index is clamped when it reaches either end. With one name it stays
                    // at 0.
                    ImageLoopIndex += LoopIncrement;
                    if (ImageLoopIndex >= ImageLoopNames.Count - 1)
                    {
                        LoopIncrement = -1;
                        ImageLoopIndex = ImageLoopNames.Count - 1;
                    }
                    else if (ImageLoopIndex <= 0)
                    {
                        LoopIncrement = 1;
                        ImageLoopIndex = 0;
                    }
                    
                }

            }
            else
                pictureBox.Image = pictureBox.ErrorImage;
        }
        #endregion

        private void automaticToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Globals.Settings.State.TileAutomatic = true;
            this.automaticToolStripMenuItem.Checked = Globals.Settings.State.TileAutomatic;
            this.manualTrackerToolStripMenuItem.Checked = !this.automaticToolStripMenuItem.Checked;
            // A tick runs at once so the new mode's tag shows without waiting for the timer.
            timer_loop_Tick(null, null);
        }

        private void manualTrackerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Globals.Settings.State.TileAutomatic = false;
            this.automaticToolStripMenuItem.Checked = Globals.Settings.State.TileAutomatic;
            this.manualTrackerToolStripMenuItem.Checked = !this.automaticToolStripMenuItem.Checked;
            timer_loop_Tick(null, null);
        }

        private void openMainWindowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Restores the main window to its saved state, or to Normal if it was saved as
            // minimized.
            Globals.MainForm.WindowState = (Globals.Settings.State.WindowState == FormWindowState.Minimized) ? FormWindowState.Normal : Globals.Settings.State.WindowState;
        }

        private void Thumbnail_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The timer is stopped first so no tick runs while the form closes; the saved location
            // and size are what Thumbnail_Load restores next time.
            timer_loop.Enabled = false;

            Globals.Settings.State.TilePosition = new Point(this.Location.X, this.Location.Y);
            Globals.Settings.State.TileSize = new Size(this.Size.Width, this.Size.Height);
        }

        private void contextMenuStrip1_Click(object sender, EventArgs e)
        {

        }

        private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }

        private void contextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The check mark is read from the setting each time the menu opens.
            this.alwaysOnTopToolStripMenuItem.Checked = Globals.Settings.TileTopMost;
        }

        private void alwaysOnTopToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Flips the stored setting and applies it to this window at once.
            Globals.Settings.TileTopMost = !Globals.Settings.TileTopMost;
            this.TopMost = Globals.Settings.TileTopMost;
        }

        private void closeThumbnailViewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Closes only this window; its FormClosing still saves position and size.
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // components owns the context menus and the timer, so they are disposed together
                // with the form.
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls. The picture box fills the form and zooms its image, and the label
        /// is added first, so it is drawn in front of the docked picture box. The context menu
        /// items are wired to the handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Thumbnail));
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.automaticToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.manualTrackerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.alwaysOnTopToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.closeThumbnailViewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openMainWindowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItem_exit = new System.Windows.Forms.ToolStripMenuItem();
            this.timer_loop = new System.Windows.Forms.Timer(this.components);
            this.label_status = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBox
            // 
            this.pictureBox.ContextMenuStrip = this.contextMenuStrip;
            this.pictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBox.ErrorImage = ((System.Drawing.Image)(resources.GetObject("pictureBox.ErrorImage")));
            this.pictureBox.Location = new System.Drawing.Point(0, 0);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new System.Drawing.Size(136, 88);
            this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox.TabIndex = 0;
            this.pictureBox.TabStop = false;
            this.pictureBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox_MouseDown);
            this.pictureBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBox_MouseMove);
            this.pictureBox.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.pictureBox_MouseDoubleClick);
            this.pictureBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureBox_MouseUp);
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.automaticToolStripMenuItem,
            this.manualTrackerToolStripMenuItem,
            this.alwaysOnTopToolStripMenuItem,
            this.closeThumbnailViewToolStripMenuItem,
            this.openMainWindowToolStripMenuItem,
            this.toolStripSeparator2,
            this.toolStripMenuItem_exit});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new System.Drawing.Size(186, 164);
            this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
            // 
            // automaticToolStripMenuItem
            // 
            this.automaticToolStripMenuItem.Name = "automaticToolStripMenuItem";
            this.automaticToolStripMenuItem.Size = new System.Drawing.Size(185, 22);
            this.automaticToolStripMenuItem.Text = "View automatic";
            this.automaticToolStripMenuItem.Visible = false;
            this.automaticToolStripMenuItem.Click += new System.EventHandler(this.automaticToolStripMenuItem_Click);
            // 
            // manualTrackerToolStripMenuItem
            // 
            this.manualTrackerToolStripMenuItem.Checked = true;
            this.manualTrackerToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.manualTrackerToolStripMenuItem.DropDown = this.contextMenuStrip1;
            this.manualTrackerToolStripMenuItem.Name = "manualTrackerToolStripMenuItem";
            this.manualTrackerToolStripMenuItem.Size = new System.Drawing.Size(185, 22);
            this.manualTrackerToolStripMenuItem.Text = "View selected";
            this.manualTrackerToolStripMenuItem.Visible = false;
            this.manualTrackerToolStripMenuItem.Click += new System.EventHandler(this.manualTrackerToolStripMenuItem_Click);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.OwnerItem = this.manualTrackerToolStripMenuItem;
            this.contextMenuStrip1.Size = new System.Drawing.Size(61, 4);
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            this.contextMenuStrip1.Click += new System.EventHandler(this.contextMenuStrip1_Click);
            // 
            // alwaysOnTopToolStripMenuItem
            // 
            this.alwaysOnTopToolStripMenuItem.Checked = true;
            this.alwaysOnTopToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.alwaysOnTopToolStripMenuItem.Name = "alwaysOnTopToolStripMenuItem";
            this.alwaysOnTopToolStripMenuItem.Size = new System.Drawing.Size(185, 22);
            this.alwaysOnTopToolStripMenuItem.Text = "Always on top";
            this.alwaysOnTopToolStripMenuItem.Click += new System.EventHandler(this.alwaysOnTopToolStripMenuItem_Click);
            // 
            // closeThumbnailViewToolStripMenuItem
            // 
            this.closeThumbnailViewToolStripMenuItem.Name = "closeThumbnailViewToolStripMenuItem";
            this.closeThumbnailViewToolStripMenuItem.Size = new System.Drawing.Size(185, 22);
            this.closeThumbnailViewToolStripMenuItem.Text = "Close thumbnail view";
            this.closeThumbnailViewToolStripMenuItem.Click += new System.EventHandler(this.closeThumbnailViewToolStripMenuItem_Click);
            // 
            // openMainWindowToolStripMenuItem
            // 
            this.openMainWindowToolStripMenuItem.Name = "openMainWindowToolStripMenuItem";
            this.openMainWindowToolStripMenuItem.Size = new System.Drawing.Size(185, 22);
            this.openMainWindowToolStripMenuItem.Text = "Switch to main view";
            this.openMainWindowToolStripMenuItem.Click += new System.EventHandler(this.openMainWindowToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(182, 6);
            this.toolStripSeparator2.Visible = false;
            // 
            // toolStripMenuItem_exit
            // 
            this.toolStripMenuItem_exit.Name = "toolStripMenuItem_exit";
            this.toolStripMenuItem_exit.Size = new System.Drawing.Size(185, 22);
            this.toolStripMenuItem_exit.Text = "Exit";
            this.toolStripMenuItem_exit.Visible = false;
            this.toolStripMenuItem_exit.Click += new System.EventHandler(this.toolStripMenuItem_exit_Click);
            // 
            // timer_loop
            // 
            this.timer_loop.Tick += new System.EventHandler(this.timer_loop_Tick);
            // 
            // label_status
            // 
            this.label_status.AutoSize = true;
            this.label_status.ForeColor = System.Drawing.Color.Lime;
            this.label_status.Location = new System.Drawing.Point(12, 38);
            this.label_status.Name = "label_status";
            this.label_status.Size = new System.Drawing.Size(117, 13);
            this.label_status.TabIndex = 2;
            this.label_status.Text = "Buffering loop images...";
            this.label_status.Visible = false;
            // 
            // Thumbnail
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(136, 88);
            this.ControlBox = false;
            this.Controls.Add(this.label_status);
            this.Controls.Add(this.pictureBox);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Thumbnail";
            this.Opacity = 0.7D;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.TopMost = true;
            this.TransparencyKey = System.Drawing.SystemColors.Info;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Thumbnail_FormClosing);
            this.Load += new System.EventHandler(this.Thumbnail_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
