/*
 * A fixed dialog that shows an installer's file name above a text box holding its command line. OK
 * and Cancel close it through their DialogResult values, and Enter and Escape trigger them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LANDesk.ManagementSuite.Obvilix
{
	/// <summary>
	/// Edits the REMEXEC command line of an automatic update task's installer. The caller sets
	/// m_FileName and m_Cmdline and reads m_Cmdline back on OK.
	/// </summary>
	public class EditCmdLineDlg : System.Windows.Forms.Form
	{
		public System.Windows.Forms.Label m_FileName;
		/// <summary>
		/// The dialog adds no handling of its own, so the caller reads exactly what was typed.
		/// </summary>
		public System.Windows.Forms.TextBox m_Cmdline;
		private System.Windows.Forms.Button m_OK_Button;
		private System.Windows.Forms.Button m_Cancel_Button;

		private System.ComponentModel.Container components = null;

		public EditCmdLineDlg()
		{
			InitializeComponent();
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
			this.m_FileName = new System.Windows.Forms.Label();
			this.m_Cmdline = new System.Windows.Forms.TextBox();
			this.m_OK_Button = new System.Windows.Forms.Button();
			this.m_Cancel_Button = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// m_FileName
			// 
			this.m_FileName.Location = new System.Drawing.Point(8, 16);
			this.m_FileName.Name = "m_FileName";
			this.m_FileName.Size = new System.Drawing.Size(480, 16);
			this.m_FileName.TabIndex = 0;
			// 
			// m_Cmdline
			// 
			this.m_Cmdline.Location = new System.Drawing.Point(8, 40);
			this.m_Cmdline.Name = "m_Cmdline";
			this.m_Cmdline.Size = new System.Drawing.Size(480, 20);
			this.m_Cmdline.TabIndex = 1;
			this.m_Cmdline.Text = "";
			// 
			// m_OK_Button
			// 
			this.m_OK_Button.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.m_OK_Button.Location = new System.Drawing.Point(328, 72);
			this.m_OK_Button.Name = "m_OK_Button";
			this.m_OK_Button.TabIndex = 2;
			this.m_OK_Button.Text = "OK";
			// 
			// m_Cancel_Button
			// 
			this.m_Cancel_Button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_Cancel_Button.Location = new System.Drawing.Point(412, 72);
			this.m_Cancel_Button.Name = "m_Cancel_Button";
			this.m_Cancel_Button.TabIndex = 3;
			this.m_Cancel_Button.Text = "Cancel";
			// 
			// EditCmdLineDlg
			// 
			this.AcceptButton = this.m_OK_Button;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.m_Cancel_Button;
			this.ClientSize = new System.Drawing.Size(496, 104);
			this.Controls.Add(this.m_FileName);
			this.Controls.Add(this.m_Cmdline);
			this.Controls.Add(this.m_OK_Button);
			this.Controls.Add(this.m_Cancel_Button);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EditCmdLineDlg";
			this.Text = "Edit Command Line";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
