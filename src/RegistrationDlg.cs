/*
 * Collects registration details and sends them to a web service, and stays open until the call
 * succeeds or the user gives up. Checking the account box switches input between a user ID alone
 * and the e-mail, organization and contact name fields, and HasUserId_CheckedChanged keeps the
 * enabled controls in step with it. RegisterBtnClick checks the input, calls the service, shows
 * progress in the status label and records the outcome in m_bSuccess before closing.
 */
using LANDesk.ManagementSuite.WinConsole;
using System;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using System.Text.RegularExpressions;

namespace LANDesk.ManagementSuite.Obvilix
{
	public class RegistrationDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.TextBox m_UserIdTextbox;
		private System.Windows.Forms.TextBox m_ContactNameTextbox;
		private System.Windows.Forms.Label m_ContactNameLabel;
		private System.Windows.Forms.TextBox m_OrganizationTextbox;
		private System.Windows.Forms.Label m_OrganizationLabel;
		private System.Windows.Forms.Label m_UserIdLabel;
		private System.Windows.Forms.CheckBox m_HasUserId_Checkbox;
		private System.Windows.Forms.TextBox m_EmailTextbox;
		private System.Windows.Forms.CheckBox m_WindowsCheckbox;
		private System.Windows.Forms.CheckBox m_LinuxCheckbox;
		private System.Windows.Forms.CheckBox m_MacCheckbox;
		private System.Windows.Forms.Label m_StatusNotification;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Set true only after a successful registration. It stays false when the user answers No
		/// to a retry or closes with Cancel, so callers check it after the dialog closes.
		/// </summary>
		public bool m_bSuccess = false;

		public RegistrationDlg()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(RegistrationDlg));
            this.m_StatusNotification = new System.Windows.Forms.Label();
            this.m_LinuxCheckbox = new System.Windows.Forms.CheckBox();
            this.m_MacCheckbox = new System.Windows.Forms.CheckBox();
            this.m_WindowsCheckbox = new System.Windows.Forms.CheckBox();
            this.m_HasUserId_Checkbox = new System.Windows.Forms.CheckBox();
            this.m_UserIdTextbox = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.m_ContactNameTextbox = new System.Windows.Forms.TextBox();
            this.m_ContactNameLabel = new System.Windows.Forms.Label();
            this.m_OrganizationTextbox = new System.Windows.Forms.TextBox();
            this.m_OrganizationLabel = new System.Windows.Forms.Label();
            this.m_EmailTextbox = new System.Windows.Forms.TextBox();
            this.m_UserIdLabel = new System.Windows.Forms.Label();
            this.button2 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.SuspendLayout();
            // 
            // m_StatusNotification
            // 
            this.m_StatusNotification.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.m_StatusNotification.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.m_StatusNotification.Location = new System.Drawing.Point(22, 343);
            this.m_StatusNotification.Name = "m_StatusNotification";
            this.m_StatusNotification.Size = new System.Drawing.Size(376, 23);
            this.m_StatusNotification.TabIndex = 15;
            this.m_StatusNotification.Text = "Status: Please register with Obvilix.";
            // 
            // m_LinuxCheckbox
            // 
            this.m_LinuxCheckbox.Location = new System.Drawing.Point(277, 291);
            this.m_LinuxCheckbox.Name = "m_LinuxCheckbox";
            this.m_LinuxCheckbox.TabIndex = 14;
            this.m_LinuxCheckbox.Text = "Linux";
            // 
            // m_MacCheckbox
            // 
            this.m_MacCheckbox.Location = new System.Drawing.Point(157, 291);
            this.m_MacCheckbox.Name = "m_MacCheckbox";
            this.m_MacCheckbox.TabIndex = 13;
            this.m_MacCheckbox.Text = "Macintosh";
            // 
            // m_WindowsCheckbox
            // 
            this.m_WindowsCheckbox.Checked = true;
            this.m_WindowsCheckbox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_WindowsCheckbox.Location = new System.Drawing.Point(45, 291);
            this.m_WindowsCheckbox.Name = "m_WindowsCheckbox";
            this.m_WindowsCheckbox.TabIndex = 12;
            this.m_WindowsCheckbox.Text = "Windows";
            // 
            // m_HasUserId_Checkbox
            // 
            this.m_HasUserId_Checkbox.Checked = true;
            this.m_HasUserId_Checkbox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_HasUserId_Checkbox.Location = new System.Drawing.Point(29, 75);
            this.m_HasUserId_Checkbox.Name = "m_HasUserId_Checkbox";
            this.m_HasUserId_Checkbox.Size = new System.Drawing.Size(312, 24);
            this.m_HasUserId_Checkbox.TabIndex = 2;
            this.m_HasUserId_Checkbox.Text = "I have an account with Obvilix Labs";
            this.m_HasUserId_Checkbox.CheckedChanged += new System.EventHandler(this.HasUserId_CheckedChanged);
            // 
            // m_UserIdTextbox
            // 
            this.m_UserIdTextbox.Location = new System.Drawing.Point(173, 107);
            this.m_UserIdTextbox.MaxLength = 50;
            this.m_UserIdTextbox.Name = "m_UserIdTextbox";
            this.m_UserIdTextbox.Size = new System.Drawing.Size(208, 20);
            this.m_UserIdTextbox.TabIndex = 4;
            this.m_UserIdTextbox.Text = "";
            // 
            // label5
            // 
            this.label5.Enabled = false;
            this.label5.Location = new System.Drawing.Point(45, 143);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(88, 23);
            this.label5.TabIndex = 5;
            this.label5.Text = "E-mail:";
            // 
            // m_ContactNameTextbox
            // 
            this.m_ContactNameTextbox.Enabled = false;
            this.m_ContactNameTextbox.Location = new System.Drawing.Point(173, 211);
            this.m_ContactNameTextbox.MaxLength = 50;
            this.m_ContactNameTextbox.Name = "m_ContactNameTextbox";
            this.m_ContactNameTextbox.Size = new System.Drawing.Size(208, 20);
            this.m_ContactNameTextbox.TabIndex = 10;
            this.m_ContactNameTextbox.Text = "";
            // 
            // m_ContactNameLabel
            // 
            this.m_ContactNameLabel.Enabled = false;
            this.m_ContactNameLabel.Location = new System.Drawing.Point(45, 211);
            this.m_ContactNameLabel.Name = "m_ContactNameLabel";
            this.m_ContactNameLabel.Size = new System.Drawing.Size(120, 23);
            this.m_ContactNameLabel.TabIndex = 9;
            this.m_ContactNameLabel.Text = "Contact Name:";
            // 
            // m_OrganizationTextbox
            // 
            this.m_OrganizationTextbox.Enabled = false;
            this.m_OrganizationTextbox.Location = new System.Drawing.Point(173, 179);
            this.m_OrganizationTextbox.MaxLength = 50;
            this.m_OrganizationTextbox.Name = "m_OrganizationTextbox";
            this.m_OrganizationTextbox.Size = new System.Drawing.Size(208, 20);
            this.m_OrganizationTextbox.TabIndex = 8;
            this.m_OrganizationTextbox.Text = "";
            // 
            // m_OrganizationLabel
            // 
            this.m_OrganizationLabel.Enabled = false;
            this.m_OrganizationLabel.Location = new System.Drawing.Point(45, 179);
            this.m_OrganizationLabel.Name = "m_OrganizationLabel";
            this.m_OrganizationLabel.Size = new System.Drawing.Size(120, 23);
            this.m_OrganizationLabel.TabIndex = 7;
            this.m_OrganizationLabel.Text = "Organization:";
            // 
            // m_EmailTextbox
            // 
            this.m_EmailTextbox.Enabled = false;
            this.m_EmailTextbox.Location = new System.Drawing.Point(173, 139);
            this.m_EmailTextbox.MaxLength = 50;
            this.m_EmailTextbox.Name = "m_EmailTextbox";
            this.m_EmailTextbox.Size = new System.Drawing.Size(208, 20);
            this.m_EmailTextbox.TabIndex = 6;
            this.m_EmailTextbox.Text = "";
            // 
            // m_UserIdLabel
            // 
            this.m_UserIdLabel.Location = new System.Drawing.Point(45, 107);
            this.m_UserIdLabel.Name = "m_UserIdLabel";
            this.m_UserIdLabel.Size = new System.Drawing.Size(120, 23);
            this.m_UserIdLabel.TabIndex = 3;
            this.m_UserIdLabel.Text = "Obvilix Labs user ID:";
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(133, 384);
            this.button2.Name = "button2";
            this.button2.TabIndex = 0;
            this.button2.Text = "Register";
            this.button2.Click += new System.EventHandler(this.RegisterBtnClick);
            // 
            // button1
            // 
            this.button1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button1.Location = new System.Drawing.Point(221, 384);
            this.button1.Name = "button1";
            this.button1.TabIndex = 1;
            this.button1.Text = "Cancel";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(16, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(408, 32);
            this.label1.TabIndex = 16;
            this.label1.Text = "Help us make our products better. Please fill out the required information below" +
                " in order to install the Deep Freeze plug-in. your information remains confident" +
                "ial.";
            // 
            // groupBox1
            // 
            this.groupBox1.Location = new System.Drawing.Point(21, 67);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(376, 176);
            this.groupBox1.TabIndex = 17;
            this.groupBox1.TabStop = false;
            // 
            // groupBox2
            // 
            this.groupBox2.Location = new System.Drawing.Point(21, 267);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(376, 56);
            this.groupBox2.TabIndex = 11;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Current Deep Freeze products installed on:";
            // 
            // RegistrationDlg
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(432, 413);
            this.Controls.Add(this.m_StatusNotification);
            this.Controls.Add(this.m_LinuxCheckbox);
            this.Controls.Add(this.m_MacCheckbox);
            this.Controls.Add(this.m_WindowsCheckbox);
            this.Controls.Add(this.m_HasUserId_Checkbox);
            this.Controls.Add(this.m_UserIdTextbox);
            this.Controls.Add(this.m_ContactNameTextbox);
            this.Controls.Add(this.m_OrganizationTextbox);
            this.Controls.Add(this.m_EmailTextbox);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.m_ContactNameLabel);
            this.Controls.Add(this.m_OrganizationLabel);
            this.Controls.Add(this.m_UserIdLabel);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "RegistrationDlg";
            this.Text = "Obvilix Deep Freeze plug-in registration";
            this.ResumeLayout(false);
        }
		#endregion

		private void RegisterBtnClick(object sender, System.EventArgs e)
		{
			string errorMsg = "";
			// Failures start out as retryable. This is cleared for input errors and a rejected
			// user ID, which the user must correct instead of resending.
			bool bNeedsRetry = true;
			try
			{
				bool bHasUserId		= m_HasUserId_Checkbox.Checked;
				// Only the fields for the chosen mode are read; the others are sent as empty
				// strings.
				string userId		= bHasUserId ? m_UserIdTextbox.Text : "";
				string contact		= "";
				string source		= "ABC";
				string org			= bHasUserId ? "" : m_OrganizationTextbox.Text;
				string name			= bHasUserId ? "" : m_ContactNameTextbox.Text;
				string title		= "";
				string email		= bHasUserId ? "" : m_EmailTextbox.Text;
				string addr			= "";

				// The platforms form a bit mask of Windows 1, Mac 2 and Linux 4, so ticking
				// Windows and Linux gives 5, which is sent as "5".
				int iPlatform = 0;
				if ( m_WindowsCheckbox.Checked	) iPlatform     |= 0x1;
				if ( m_MacCheckbox.Checked		) iPlatform     |= 0x2;
				if ( m_LinuxCheckbox.Checked	) iPlatform		|= 0x4;

				string platform = iPlatform.ToString();

				// At least one platform must be ticked, plus either a non-empty user ID or all
				// three contact fields.
				bool bFilledInAllFields =	(iPlatform > 0)  &&
											((bHasUserId		   && userId != "")		||
											(email != "" && org != "" && name != ""));

				// The e-mail pattern is applied only without an account; with one, the empty
				// e-mail passes.
				bool bValidEmail =	bHasUserId ||
									Regex.IsMatch(email, @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$");

				if ( bFilledInAllFields && bValidEmail )
				{
					AuthHeader rHeader = new AuthHeader();
					rHeader.AuthName = "YOUR_AUTH_NAME";
					rHeader.AuthKey = "YOUR_AUTH_KEY";

					RegistrationInsertWS ws = new RegistrationInsertWS();
					ws.AuthHeaderValue = rHeader;
                
					m_StatusNotification.Text		= "Status: Trying to connect to the server. Please wait...";
					m_StatusNotification.ForeColor	= SystemColors.Highlight;
					// Refresh repaints the label at once, because the blocking service call below
					// would otherwise keep the message from showing.
					m_StatusNotification.Refresh();

					int resultCode = 0;
					// All four address parameters receive the same empty string. Any result other
					// than ERROR or NOT_INSERTED leaves errorMsg empty and counts as success.
					REGRESULT regResult = ws.InsertRegistration( userId, contact, source, org, name, title, platform, email, addr, addr, addr, addr, out resultCode );

					if ( REGRESULT.ERROR == regResult )
					{
						errorMsg = "Failed to register due to server error. Would you like to try again?";
					}
					else if ( REGRESULT.NOT_INSERTED == regResult )
					{
						// Code 100 is reported as a wrong user ID. Retrying unchanged cannot help,
						// so only OK is offered.
						if ( 100 == resultCode )
						{
							errorMsg = "Please provide a correct Obvilix Labs user ID.";
							bNeedsRetry = false;
						}
						else
						{
							errorMsg = "Failed to register due to server error. Would you like to try again?";
						}
					}
				}
				else
				{
					if ( false == bFilledInAllFields ) errorMsg			 = "Please provide all fields.";
					// This appends, so both messages can show at once.
					if ( false == bValidEmail		 ) errorMsg		    += "\nPlease provide a correct e-mail address.";					
					bNeedsRetry = false;
				}
			}
			catch ( System.Net.WebException )
			{
				// Only network failures are caught here; other exceptions leave the handler.
				errorMsg = "Unable to connect to the server.  Would you like to try again?";
			}

			m_StatusNotification.Text		= errorMsg != "" ? "Status: Error while registering. Please try again." : "Status: Successfully registered. Thank you.";
			if ( errorMsg != "" )	m_StatusNotification.ForeColor	= Color.Red;
			m_StatusNotification.Refresh();
       
			if ( errorMsg != "" )
			{
				DialogResult dlgResult = MessageBox.Show(
					this,
					errorMsg,
					ResourceMgr.GetString( "error_dlg_title" ),
					bNeedsRetry ? MessageBoxButtons.YesNo : MessageBoxButtons.OK,
					MessageBoxIcon.Error );

				// Yes, or OK when no retry was offered, keeps the dialog open with the status
				// reset for another try; only No closes it.
				if ( DialogResult.No == dlgResult )
				{
					m_bSuccess = false;
					Close();
				}
				else
				{
					m_StatusNotification.Text		= "Status: Please register with Obvilix.";
					m_StatusNotification.ForeColor	= SystemColors.ControlText;
					m_StatusNotification.Refresh();
				}
			}
			else
			{
				m_bSuccess = true;
				MessageBox.Show(
					this,
					"Thank you for registering with Obvilix",
					"Success",
					MessageBoxButtons.OK,
					MessageBoxIcon.Information );

				Close();
			}
		}

		/// <summary>
		/// Enables the user ID pair when the box is checked, and the e-mail, organization and
		/// contact pairs when it is not, matching the fields RegisterBtnClick reads.
		/// </summary>
		private void HasUserId_CheckedChanged(object sender, System.EventArgs e)
		{
            bool bHasUserId = m_HasUserId_Checkbox.Checked;

			m_UserIdLabel.Enabled					= bHasUserId;
			m_UserIdTextbox.Enabled					= bHasUserId;
			m_EmailTextbox.Enabled					= ! bHasUserId;
			label5.Enabled							= ! bHasUserId;
			m_OrganizationLabel.Enabled				= ! bHasUserId;
			m_OrganizationTextbox.Enabled			= ! bHasUserId;
			m_ContactNameLabel.Enabled	            = ! bHasUserId;
			m_ContactNameTextbox.Enabled            = ! bHasUserId;
		}
	}
}
