/*
 * A form with three text boxes loaded from and saved to PersistData. Both passwords are masked
 * with '*', and the Mac user name shows in plain text. OK and Cancel close it through their
 * DialogResult values, and Enter and Escape trigger them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LANDesk.ManagementSuite.Obvilix
{
	/// <summary>
	/// Sets the passwords that tasks and the computer menu use: the DFC password, the Mac user
	/// name and the Mac password. Shows the stored values; OK stores all three, Cancel nothing.
	/// </summary>
	public class PasswordPrompt : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox m_DfcPassword_Textbox;
		private System.Windows.Forms.TextBox m_MacUsername_Textbox;
		private System.Windows.Forms.TextBox m_MacPassword_Textbox;
		private System.Windows.Forms.Button m_OK_Button;
		private System.Windows.Forms.Button m_Cancel_Button;

		private System.ComponentModel.Container components = null;

		public PasswordPrompt()
		{
			InitializeComponent();

			// These are filled after InitializeComponent, which first sets every box to an empty
			// string.
			m_DfcPassword_Textbox.Text = PersistData.DfcPassword;
			m_MacUsername_Textbox.Text = PersistData.DfMacUsername;
			m_MacPassword_Textbox.Text = PersistData.DfMacPassword;
		}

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
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.m_DfcPassword_Textbox = new System.Windows.Forms.TextBox();
			this.m_MacUsername_Textbox = new System.Windows.Forms.TextBox();
			this.m_MacPassword_Textbox = new System.Windows.Forms.TextBox();
			this.m_OK_Button = new System.Windows.Forms.Button();
			this.m_Cancel_Button = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(120, 16);
			this.label1.TabIndex = 5;
			this.label1.Text = "DFC password:";
			// 
			// m_DfcPassword_Textbox
			// 
			this.m_DfcPassword_Textbox.Location = new System.Drawing.Point(136, 12);
			this.m_DfcPassword_Textbox.Name = "m_DfcPassword_Textbox";
			this.m_DfcPassword_Textbox.PasswordChar = '*';
			this.m_DfcPassword_Textbox.Size = new System.Drawing.Size(184, 20);
			this.m_DfcPassword_Textbox.TabIndex = 0;
			this.m_DfcPassword_Textbox.Text = "";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 48);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(120, 16);
			this.label2.TabIndex = 6;
			this.label2.Text = "Mac user name:";
			// 
			// m_MacUsername_Textbox
			// 
			this.m_MacUsername_Textbox.Location = new System.Drawing.Point(136, 44);
			this.m_MacUsername_Textbox.Name = "m_MacUsername_Textbox";
			this.m_MacUsername_Textbox.Size = new System.Drawing.Size(184, 20);
			this.m_MacUsername_Textbox.TabIndex = 1;
			this.m_MacUsername_Textbox.Text = "";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 80);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(120, 16);
			this.label3.TabIndex = 7;
			this.label3.Text = "Mac password:";
			// 
			// m_MacPassword_Textbox
			// 
			this.m_MacPassword_Textbox.Location = new System.Drawing.Point(136, 76);
			this.m_MacPassword_Textbox.Name = "m_MacPassword_Textbox";
			this.m_MacPassword_Textbox.PasswordChar = '*';
			this.m_MacPassword_Textbox.Size = new System.Drawing.Size(184, 20);
			this.m_MacPassword_Textbox.TabIndex = 2;
			this.m_MacPassword_Textbox.Text = "";
			// 
			// m_OK_Button
			// 
			this.m_OK_Button.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.m_OK_Button.Location = new System.Drawing.Point(160, 112);
			this.m_OK_Button.Name = "m_OK_Button";
			this.m_OK_Button.TabIndex = 3;
			this.m_OK_Button.Text = "OK";
			this.m_OK_Button.Click += new System.EventHandler(this.OnOK_Click);
			// 
			// m_Cancel_Button
			// 
			this.m_Cancel_Button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_Cancel_Button.Location = new System.Drawing.Point(244, 112);
			this.m_Cancel_Button.Name = "m_Cancel_Button";
			this.m_Cancel_Button.TabIndex = 4;
			this.m_Cancel_Button.Text = "Cancel";
			// 
			// PasswordPrompt
			// 
			this.AcceptButton = this.m_OK_Button;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.m_Cancel_Button;
			this.ClientSize = new System.Drawing.Size(328, 144);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.m_DfcPassword_Textbox);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.m_MacUsername_Textbox);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.m_MacPassword_Textbox);
			this.Controls.Add(this.m_OK_Button);
			this.Controls.Add(this.m_Cancel_Button);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PasswordPrompt";
			this.Text = "Update Password(s)";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Runs on OK's click, including Enter through AcceptButton, before the dialog closes. Each
		/// field is stored as typed, so a cleared box stores an empty string.
		/// </summary>
		private void OnOK_Click(object sender, System.EventArgs e)
		{
			PersistData.DfcPassword = m_DfcPassword_Textbox.Text;
			PersistData.DfMacUsername = m_MacUsername_Textbox.Text;
			PersistData.DfMacPassword = m_MacPassword_Textbox.Text;
		}
	}
}
