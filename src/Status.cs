/*
 * A small progress window, built in the designer, that reports progress while a collection of
 * images downloads. UpdateDisplayGroup names the group and resets the bar, and each UpdateProgress
 * call sets the maximum and advances one step. Ticking the check box writes the inverse straight
 * into Globals.Settings.ShowStatus, and the Close button only closes the form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace HurricaneView
{
    public class Status : System.Windows.Forms.Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public Status()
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Status));
            this.checkBox_dontshow = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.button_OK = new System.Windows.Forms.Button();
            this.label_collection = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // checkBox_dontshow
            // 
            this.checkBox_dontshow.AutoSize = true;
            this.checkBox_dontshow.Location = new System.Drawing.Point(12, 134);
            this.checkBox_dontshow.Name = "checkBox_dontshow";
            this.checkBox_dontshow.Size = new System.Drawing.Size(127, 17);
            this.checkBox_dontshow.TabIndex = 0;
            this.checkBox_dontshow.Text = "Don\'t show this again";
            this.checkBox_dontshow.UseVisualStyleBackColor = true;
            this.checkBox_dontshow.CheckedChanged += new System.EventHandler(this.checkBox_dontshow_CheckedChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(30, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(293, 22);
            this.label1.TabIndex = 1;
            this.label1.Text = "Downloading collection of images";
            // 
            // button_OK
            // 
            this.button_OK.Location = new System.Drawing.Point(265, 134);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(75, 23);
            this.button_OK.TabIndex = 2;
            this.button_OK.Text = "Close";
            this.button_OK.UseVisualStyleBackColor = true;
            this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
            // 
            // label_collection
            // 
            this.label_collection.Location = new System.Drawing.Point(34, 53);
            this.label_collection.Name = "label_collection";
            this.label_collection.Size = new System.Drawing.Size(284, 18);
            this.label_collection.TabIndex = 3;
            this.label_collection.Text = "Downloading images";
            this.label_collection.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(34, 83);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(284, 18);
            this.progressBar.TabIndex = 4;
            // 
            // Status
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Info;
            this.ClientSize = new System.Drawing.Size(352, 163);
            this.ControlBox = false;
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.label_collection);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.checkBox_dontshow);
            this.ForeColor = System.Drawing.SystemColors.InfoText;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Status";
            this.Opacity = 0.9;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.Windows.Forms.CheckBox checkBox_dontshow;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button button_OK;
        private Label label_collection;
        private ProgressBar progressBar;

        /// <summary>
        /// Resets the bar to zero, so call it before the UpdateProgress calls for a new group.
        /// </summary>
        internal void UpdateDisplayGroup(string GroupName)
        {
            label_collection.Text = string.Format("Downloading collection for {0}", GroupName);
            progressBar.Value = 0;
        }

        private void button_OK_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void checkBox_dontshow_CheckedChanged(object sender, EventArgs e)
        {
            // Writes to the shared settings at once on every toggle, without waiting for the form
            // to close; unticking sets ShowStatus back to true.
            Globals.Settings.ShowStatus = !checkBox_dontshow.Checked;
        }

        /// <summary>
        /// Set the maximum and advance the progress by one step
        /// </summary>
        /// <param name="p"></param>
        internal void UpdateProgress(int p)
        {
            // Maximum is set on every call, so each call should pass the group's total. Increment
            // stops at Maximum, so a total of 4 fills the bar after four calls from zero, and
            // extra calls leave it full.
            progressBar.Maximum = p;
            progressBar.Increment(1);
        }
    }
}
