/*
 * Shows a dialog that reports the program's licensing state and lets the user enter a licensed
 * name and key. The constructor builds the controls and calls RefreshArmInfo, which splits
 * Globals.ArmStatus on '|' and shows either the licensee or a trial or expired message with
 * purchase and license links. Clicking the license link reveals the name and key boxes and the
 * apply link. Applying passes the name and key to NetworkHandler.InstallKey, re-reads the status
 * through NetworkHandler.CheckNetworkStatus, and refreshes this dialog and the main form's
 * purchase button.
 */
namespace HurricaneView
{
  using System;
  using System.Drawing;
  using System.ComponentModel;
  using System.Windows.Forms;
  using System.Runtime.InteropServices;

  /// <summary>
  /// Summary description for Register.
  /// </summary>
  public class Register : System.Windows.Forms.Form
  {
    private System.Windows.Forms.LinkLabel linkLabel_apply;
    private System.Windows.Forms.LinkLabel linkLabel_license;
    private System.Windows.Forms.Button button_close;
    private System.Windows.Forms.LinkLabel linkLabel_buynow;
    private System.Windows.Forms.Label label_reminder;
    private System.Windows.Forms.TextBox textBox_registeredKey;
    private System.Windows.Forms.TextBox textBox_registeredName;
    private System.Windows.Forms.LinkLabel linkLabel_dralevik;
    private System.Windows.Forms.Label label_licenseInfo;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label label_version;
    private System.Windows.Forms.PictureBox pictureBox_icon;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label_registered;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    [DllImport("netsupport.dll")]
    public static extern int _InstallKey([MarshalAs(UnmanagedType.LPArray)] char[] name, [MarshalAs(UnmanagedType.LPArray)] char[] code, [MarshalAs(UnmanagedType.LPArray)] char[] result);

    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if (components != null) 
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Register));
      this.linkLabel_apply = new System.Windows.Forms.LinkLabel();
      this.linkLabel_license = new System.Windows.Forms.LinkLabel();
      this.button_close = new System.Windows.Forms.Button();
      this.linkLabel_buynow = new System.Windows.Forms.LinkLabel();
      this.label_reminder = new System.Windows.Forms.Label();
      this.textBox_registeredKey = new System.Windows.Forms.TextBox();
      this.textBox_registeredName = new System.Windows.Forms.TextBox();
      this.linkLabel_dralevik = new System.Windows.Forms.LinkLabel();
      this.label_licenseInfo = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.label_version = new System.Windows.Forms.Label();
      this.pictureBox_icon = new System.Windows.Forms.PictureBox();
      this.label1 = new System.Windows.Forms.Label();
      this.label_registered = new System.Windows.Forms.Label();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox_icon)).BeginInit();
      this.SuspendLayout();
      // 
      // linkLabel_apply
      // 
      this.linkLabel_apply.BackColor = System.Drawing.Color.Transparent;
      this.linkLabel_apply.Cursor = System.Windows.Forms.Cursors.Hand;
      this.linkLabel_apply.Image = ((System.Drawing.Image)(resources.GetObject("linkLabel_apply.Image")));
      this.linkLabel_apply.Location = new System.Drawing.Point(313, 201);
      this.linkLabel_apply.Name = "linkLabel_apply";
      this.linkLabel_apply.Size = new System.Drawing.Size(104, 20);
      this.linkLabel_apply.TabIndex = 34;
      this.linkLabel_apply.Visible = false;
      this.linkLabel_apply.Click += new System.EventHandler(this.linkLabel_apply_Click);
      this.linkLabel_apply.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_apply_LinkClicked);
      // 
      // linkLabel_license
      // 
      this.linkLabel_license.BackColor = System.Drawing.Color.Transparent;
      this.linkLabel_license.Cursor = System.Windows.Forms.Cursors.Hand;
      this.linkLabel_license.Image = ((System.Drawing.Image)(resources.GetObject("linkLabel_license.Image")));
      this.linkLabel_license.Location = new System.Drawing.Point(17, 123);
      this.linkLabel_license.Name = "linkLabel_license";
      this.linkLabel_license.Size = new System.Drawing.Size(104, 20);
      this.linkLabel_license.TabIndex = 33;
      this.linkLabel_license.Visible = false;
      this.linkLabel_license.Click += new System.EventHandler(this.linkLabel_license_Click);
      // 
      // button_close
      // 
      this.button_close.BackColor = System.Drawing.SystemColors.InactiveCaption;
      this.button_close.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.button_close.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.button_close.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.button_close.ForeColor = System.Drawing.SystemColors.InactiveCaptionText;
      this.button_close.Location = new System.Drawing.Point(313, 272);
      this.button_close.Name = "button_close";
      this.button_close.Size = new System.Drawing.Size(104, 20);
      this.button_close.TabIndex = 20;
      this.button_close.Text = "Continue";
      this.button_close.UseVisualStyleBackColor = false;
      // 
      // linkLabel_buynow
      // 
      this.linkLabel_buynow.BackColor = System.Drawing.Color.Transparent;
      this.linkLabel_buynow.Cursor = System.Windows.Forms.Cursors.Hand;
      this.linkLabel_buynow.Image = ((System.Drawing.Image)(resources.GetObject("linkLabel_buynow.Image")));
      this.linkLabel_buynow.Location = new System.Drawing.Point(313, 123);
      this.linkLabel_buynow.Name = "linkLabel_buynow";
      this.linkLabel_buynow.Size = new System.Drawing.Size(104, 20);
      this.linkLabel_buynow.TabIndex = 31;
      this.linkLabel_buynow.Visible = false;
      this.linkLabel_buynow.Click += new System.EventHandler(this.linkLabel_buynow_Click);
      // 
      // label_reminder
      // 
      this.label_reminder.BackColor = System.Drawing.Color.Transparent;
      this.label_reminder.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.label_reminder.ForeColor = System.Drawing.Color.Coral;
      this.label_reminder.Location = new System.Drawing.Point(17, 80);
      this.label_reminder.Name = "label_reminder";
      this.label_reminder.Size = new System.Drawing.Size(408, 40);
      this.label_reminder.TabIndex = 30;
      this.label_reminder.Text = "This is a 10 day evaluation version of HurricaneView.\r\nIf you would like to cont" +
        "inue using it after the evaluation period, you must purchase a license.";
      this.label_reminder.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // textBox_registeredKey
      // 
      this.textBox_registeredKey.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.textBox_registeredKey.Font = new System.Drawing.Font("Tahoma", 7.25f);
      this.textBox_registeredKey.Location = new System.Drawing.Point(17, 176);
      this.textBox_registeredKey.Name = "textBox_registeredKey";
      this.textBox_registeredKey.Size = new System.Drawing.Size(404, 19);
      this.textBox_registeredKey.TabIndex = 28;
      this.textBox_registeredKey.Text = "Enter license key";
      this.textBox_registeredKey.Visible = false;
      this.textBox_registeredKey.Enter += new System.EventHandler(this.textBox_registeredKey_Enter);
      // 
      // textBox_registeredName
      // 
      this.textBox_registeredName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.textBox_registeredName.Font = new System.Drawing.Font("Tahoma", 7.25f);
      this.textBox_registeredName.Location = new System.Drawing.Point(17, 152);
      this.textBox_registeredName.Name = "textBox_registeredName";
      this.textBox_registeredName.Size = new System.Drawing.Size(404, 19);
      this.textBox_registeredName.TabIndex = 27;
      this.textBox_registeredName.Text = "Enter licensed name";
      this.textBox_registeredName.Visible = false;
      this.textBox_registeredName.Enter += new System.EventHandler(this.textBox_registeredName_Enter);
      // 
      // linkLabel_dralevik
      // 
      this.linkLabel_dralevik.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.linkLabel_dralevik.AutoSize = true;
      this.linkLabel_dralevik.BackColor = System.Drawing.Color.Transparent;
      this.linkLabel_dralevik.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.linkLabel_dralevik.Font = new System.Drawing.Font("Arial", 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.linkLabel_dralevik.Location = new System.Drawing.Point(14, 248);
      this.linkLabel_dralevik.Name = "linkLabel_dralevik";
      this.linkLabel_dralevik.Size = new System.Drawing.Size(250, 16);
      this.linkLabel_dralevik.TabIndex = 26;
      this.linkLabel_dralevik.TabStop = true;
      this.linkLabel_dralevik.Text = "Visit www.dralevik.example on the web";
      this.linkLabel_dralevik.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_dralevik_LinkClicked);
      // 
      // label_licenseInfo
      // 
      this.label_licenseInfo.BackColor = System.Drawing.Color.Transparent;
      this.label_licenseInfo.Font = new System.Drawing.Font("Courier New", 11.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.label_licenseInfo.ForeColor = System.Drawing.Color.Red;
      this.label_licenseInfo.Location = new System.Drawing.Point(17, 61);
      this.label_licenseInfo.Name = "label_licenseInfo";
      this.label_licenseInfo.Size = new System.Drawing.Size(408, 16);
      this.label_licenseInfo.TabIndex = 25;
      this.label_licenseInfo.Text = "10 days remaining in evaluation period";
      this.label_licenseInfo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // label2
      // 
      this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.label2.BackColor = System.Drawing.Color.Transparent;
      this.label2.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.label2.ForeColor = System.Drawing.Color.MediumBlue;
      this.label2.Location = new System.Drawing.Point(17, 279);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(268, 16);
      this.label2.TabIndex = 24;
      this.label2.Text = "Copyright Dralevik Software Corp. 2006";
      // 
      // label_version
      // 
      this.label_version.BackColor = System.Drawing.Color.Transparent;
      this.label_version.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.label_version.ForeColor = System.Drawing.Color.MediumBlue;
      this.label_version.Location = new System.Drawing.Point(245, 15);
      this.label_version.Name = "label_version";
      this.label_version.Size = new System.Drawing.Size(193, 16);
      this.label_version.TabIndex = 23;
      this.label_version.Text = "Version 0.0.0.0";
      // 
      // pictureBox_icon
      // 
      this.pictureBox_icon.BackColor = System.Drawing.Color.Transparent;
      this.pictureBox_icon.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_icon.Image")));
      this.pictureBox_icon.Location = new System.Drawing.Point(3, 3);
      this.pictureBox_icon.Name = "pictureBox_icon";
      this.pictureBox_icon.Size = new System.Drawing.Size(77, 53);
      this.pictureBox_icon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
      this.pictureBox_icon.TabIndex = 22;
      this.pictureBox_icon.TabStop = false;
      // 
      // label1
      // 
      this.label1.BackColor = System.Drawing.Color.Transparent;
      this.label1.Font = new System.Drawing.Font("Arial", 14.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.label1.ForeColor = System.Drawing.Color.MediumBlue;
      this.label1.Location = new System.Drawing.Point(86, 5);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(168, 23);
      this.label1.TabIndex = 21;
      this.label1.Text = "HurricaneView";
      // 
      // label_registered
      // 
      this.label_registered.AutoSize = true;
      this.label_registered.BackColor = System.Drawing.Color.Transparent;
      this.label_registered.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.label_registered.ForeColor = System.Drawing.Color.Red;
      this.label_registered.Location = new System.Drawing.Point(87, 39);
      this.label_registered.Name = "label_registered";
      this.label_registered.Size = new System.Drawing.Size(151, 19);
      this.label_registered.TabIndex = 35;
      this.label_registered.Text = "Evaluation version";
      // 
      // Register
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
      this.ClientSize = new System.Drawing.Size(441, 298);
      this.ControlBox = false;
      this.Controls.Add(this.label_registered);
      this.Controls.Add(this.linkLabel_apply);
      this.Controls.Add(this.linkLabel_license);
      this.Controls.Add(this.button_close);
      this.Controls.Add(this.linkLabel_buynow);
      this.Controls.Add(this.label_reminder);
      this.Controls.Add(this.textBox_registeredKey);
      this.Controls.Add(this.textBox_registeredName);
      this.Controls.Add(this.linkLabel_dralevik);
      this.Controls.Add(this.label_licenseInfo);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.label_version);
      this.Controls.Add(this.pictureBox_icon);
      this.Controls.Add(this.label1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "Register";
      this.Opacity = 0.95;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox_icon)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion

    public Register()
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();

      // Must follow InitializeComponent, because it sets text and visibility on the controls
      // created there.
      RefreshArmInfo();

      label_version.Text = string.Format("Version {0}",Globals.ProgramRevision);
    }

    private void RefreshArmInfo()
    {
      // Fields used are index 1 (days left), 2 (expired flag), 3 (licensee name, or "DEFAULT" when
      // unlicensed) and 4 (key). Fewer than five fields makes the indexing below throw
      // IndexOutOfRangeException.
      string[] st = Globals.ArmStatus.Split(new char[]{'|'});
      // The licensed view needs both a name other than "DEFAULT" and Globals.ArmElements[2] not
      // equal to "True". Otherwise the trial branch runs, even when a name is present.
      if ((st[3]!="DEFAULT")&&(Globals.ArmElements[2]!="True"))
      {
        label_licenseInfo.Visible = false;
        label_registered.Text = string.Format("Licensed to {0}",st[3]);
        textBox_registeredName.Text = st[3];
        textBox_registeredKey.Text = st[4];
        linkLabel_license.Visible = false;
        linkLabel_buynow.Visible = false;
        label_reminder.Visible = false;
      }
      else
      {
        label_licenseInfo.Visible = true;
        // Example: if field 2 is "True", the label shows the expired text. If field 2 is "False"
        // and field 1 is "7", it shows "7 days left in trial period".
        if (st[2]=="True")
        {
          label_licenseInfo.Text = string.Format("This program has expired");
        }
        else
        {
          label_licenseInfo.Text = string.Format("{0} days left in trial period",st[1]);
        }
        // While the key-entry controls are shown (apply link visible), a refresh leaves the
        // purchase links and reminder hidden so they do not reappear over the entry form.
        if (!linkLabel_apply.Visible)
        {
          linkLabel_license.Visible = true;
          linkLabel_buynow.Visible = true;
          label_reminder.Visible = true;
        }
      }
    }

    private void linkLabel_apply_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
    {
    }

    private void linkLabel_apply_Click(object sender, System.EventArgs e)
    {
      char[] result = new char[256];

      // InstallKey is tried only when both boxes are non-empty, and unchanged placeholder text
      // counts as non-empty. When either box is empty, the method still reaches the status check
      // below and reports an incorrect key.
      if ((textBox_registeredName.Text!="")&&(textBox_registeredKey.Text!=""))
      {
        try
        {
          NetworkHandler.InstallKey(textBox_registeredName.Text.ToCharArray(),textBox_registeredKey.Text.ToCharArray(),result); 
        }
        catch
        {
          // When InstallKey throws, the status is re-read. Unless field 2 is "EXPIRED", the user
          // is told the key is invalid and the application exits.
          NetworkHandler.CheckNetworkStatus();
          string[] st = Globals.ArmStatus.Split(new char[]{'|'});
          if (st[2]!="EXPIRED")
          {
            linkLabel_apply.Visible = false;
            MessageBox.Show("The license key you entered for HurricaneView is invalid!\n\nYou cannot use this key with HurricaneView",Globals.MainForm.Text,MessageBoxButtons.OK,MessageBoxIcon.Hand);          
            Application.Exit();
          }
        }
      }

      // Blocks the UI thread for 2.5 seconds under a wait cursor before the license status is
      // re-read.
      Cursor.Current = Cursors.WaitCursor;
      System.Threading.Thread.Sleep(2500);
      Cursor.Current = Cursors.Default;
      
      NetworkHandler.CheckNetworkStatus();
      string[] stat = Globals.ArmStatus.Split(new char[]{'|'});
      // Success is judged only by field 3 no longer being "DEFAULT" after the refresh, not by any
      // result from InstallKey.
      if (stat[3]!="DEFAULT")
      {
        linkLabel_apply.Visible = false;
        MessageBox.Show("Thank you for registering HurricaneView\n\nBoth the Name and the Key information you entered will be required if you need to re-install HurricaneView for any reason.\nTHIS INFORMATION IS YOUR PROOF OF PURCHASE, and you may be asked to present them for future upgrades.\n\nTHIS IS THE ONLY COPY OF THESE CODES THAT YOU WILL RECEIVE SO PLEASE PRINT OR FILE THEM!",Globals.MainForm.Text,MessageBoxButtons.OK,MessageBoxIcon.Asterisk);  
      }
      else
      {
        MessageBox.Show("The license key you entered for HurricaneView is incorrect!\n\nBoth the Name and the Key information you entered must match the information you received exactly.\nPlease re-check and try again.",Globals.MainForm.Text,MessageBoxButtons.OK,MessageBoxIcon.Hand);          
      }
      // Refreshes this dialog first, then the main form's purchase button, so both reflect the new
      // status.
      RefreshArmInfo();
      Globals.MainForm.BuynowButtonManager();
    }

    private void linkLabel_license_Click(object sender, System.EventArgs e)
    {
      // Switches to key-entry mode. Because linkLabel_apply becomes visible, later calls to
      // RefreshArmInfo keep the purchase links and reminder hidden.
      this.textBox_registeredKey.Visible = true;
      this.textBox_registeredName.Visible = true;
      this.linkLabel_apply.Visible = true;
      this.linkLabel_license.Visible = false;
      this.linkLabel_buynow.Visible = false;
    }

    private void linkLabel_buynow_Click(object sender, System.EventArgs e)
    {
      // Opens the payment page with the system's default handler, then closes the dialog.
      System.Diagnostics.Process.Start("http://www.dralevik.example/payments.htm");
      this.Close();
    }

    private void linkLabel_dralevik_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
    {
      System.Diagnostics.Process.Start("http://www.dralevik.example");
      this.Close();
    }

    private void textBox_registeredName_Enter(object sender, System.EventArgs e)
    {
      // Clears the placeholder only if it is unchanged, so text the user typed survives when focus
      // returns to the box.
      if (this.textBox_registeredName.Text=="Enter licensed name")
      {
        this.textBox_registeredName.Text="";
      }
    }

    private void textBox_registeredKey_Enter(object sender, System.EventArgs e)
    {
      if (this.textBox_registeredKey.Text=="Enter license key")
      {
        this.textBox_registeredKey.Text="";
      }
    }
  }
}
