/*
 * Shows a fixed-size dialog that offers three registration choices, with "Register now" selected
 * at start, and a single OK button that closes it with DialogResult.OK. Callers read the choice
 * from the two public radio buttons after it closes.
 */
using LANDesk.ManagementSuite.WinConsole;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace LANDesk.ManagementSuite.Obvilix
{
	public class PreRegistrationDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// Kept private, so a caller can tell that "Do not register" was chosen only when neither
		/// public radio button is checked.
		/// </summary>
		private System.Windows.Forms.RadioButton radioButton3;
		private System.Windows.Forms.Button button1;
		public System.Windows.Forms.RadioButton m_RegisterNowBtn;
		public System.Windows.Forms.RadioButton m_RemindRegistrationBtn;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public PreRegistrationDlg()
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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PreRegistrationDlg));
            this.label1 = new System.Windows.Forms.Label();
            this.m_RegisterNowBtn = new System.Windows.Forms.RadioButton();
            this.m_RemindRegistrationBtn = new System.Windows.Forms.RadioButton();
            this.radioButton3 = new System.Windows.Forms.RadioButton();
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(19, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(312, 32);
            this.label1.TabIndex = 4;
            this.label1.Text = "Help us make our products better. Registration only requires limited user informa" +
                "tion and will remain confidential.";
            // 
            // m_RegisterNowBtn
            // 
            this.m_RegisterNowBtn.Checked = true;
            this.m_RegisterNowBtn.Location = new System.Drawing.Point(40, 72);
            this.m_RegisterNowBtn.Name = "m_RegisterNowBtn";
            this.m_RegisterNowBtn.TabIndex = 1;
            this.m_RegisterNowBtn.TabStop = true;
            this.m_RegisterNowBtn.Text = "Register now";
            // 
            // m_RemindRegistrationBtn
            // 
            this.m_RemindRegistrationBtn.Location = new System.Drawing.Point(40, 96);
            this.m_RemindRegistrationBtn.Name = "m_RemindRegistrationBtn";
            this.m_RemindRegistrationBtn.Size = new System.Drawing.Size(152, 24);
            this.m_RemindRegistrationBtn.TabIndex = 2;
            this.m_RemindRegistrationBtn.Text = "Remind me in 30 days";
            // 
            // radioButton3
            // 
            this.radioButton3.Location = new System.Drawing.Point(40, 120);
            this.radioButton3.Name = "radioButton3";
            this.radioButton3.Size = new System.Drawing.Size(152, 24);
            this.radioButton3.TabIndex = 3;
            this.radioButton3.Text = "Do not register";
            // 
            // button1
            // 
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button1.Location = new System.Drawing.Point(124, 168);
            this.button1.Name = "button1";
            this.button1.TabIndex = 0;
            this.button1.Text = "OK";
            // 
            // PreRegistrationDlg
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(338, 205);
            this.Controls.Add(this.radioButton3);
            this.Controls.Add(this.m_RemindRegistrationBtn);
            this.Controls.Add(this.m_RegisterNowBtn);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.button1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "PreRegistrationDlg";
            this.Text = "Obvilix Deep Freeze plug-in registration";
            this.ResumeLayout(false);
        }
		#endregion
	}
}
