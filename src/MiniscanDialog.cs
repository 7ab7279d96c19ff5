/*
 * Takes a name for a deploy or remove status update task, prefilled with a suggested unused name.
 * It hands the name, with the constructor's type, to CreateTaskFromName.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LANDesk.ManagementSuite.Obvilix
{
	/// <summary>
	/// Dialog for a deploy or remove status update task: a task name and Create Task.
	/// </summary>
	public class MiniscanDialog : BaseTask
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox m_TaskName_Textbox;
		private System.Windows.Forms.Button m_CreateTask_Button;
		private System.Windows.Forms.Button m_Cancel_Button;

		private System.ComponentModel.Container components = null;

		private EDeepFreezeTaskType m_eTaskType;

		public MiniscanDialog(EDeepFreezeTaskType eTaskType)
		{
			m_eTaskType = eTaskType;
			InitializeComponent();
			// Any type other than miniscanInstall gets the remove title.
			this.Text = (eTaskType == EDeepFreezeTaskType.miniscanInstall)
				? "Create a Deploy Status Update Task" : "Create a Remove Status Update Task";
			m_TaskName_Textbox.Text = DFTask.SuggestScriptname(m_eTaskType);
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
			this.m_TaskName_Textbox = new System.Windows.Forms.TextBox();
			this.m_CreateTask_Button = new System.Windows.Forms.Button();
			this.m_Cancel_Button = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(72, 16);
			this.label1.TabIndex = 3;
			this.label1.Text = "Task Name:";
			// 
			// m_TaskName_Textbox
			// 
			this.m_TaskName_Textbox.Location = new System.Drawing.Point(80, 12);
			this.m_TaskName_Textbox.Name = "m_TaskName_Textbox";
			this.m_TaskName_Textbox.Size = new System.Drawing.Size(240, 20);
			this.m_TaskName_Textbox.TabIndex = 0;
			this.m_TaskName_Textbox.Text = "";
			// 
			// m_CreateTask_Button
			// 
			this.m_CreateTask_Button.Location = new System.Drawing.Point(160, 48);
			this.m_CreateTask_Button.Name = "m_CreateTask_Button";
			this.m_CreateTask_Button.Size = new System.Drawing.Size(80, 23);
			this.m_CreateTask_Button.TabIndex = 1;
			this.m_CreateTask_Button.Text = "Create Task";
			this.m_CreateTask_Button.Click += new System.EventHandler(this.CreateTaskButton_Click);
			// 
			// m_Cancel_Button
			// 
			this.m_Cancel_Button.Location = new System.Drawing.Point(248, 48);
			this.m_Cancel_Button.Name = "m_Cancel_Button";
			this.m_Cancel_Button.Size = new System.Drawing.Size(72, 23);
			this.m_Cancel_Button.TabIndex = 2;
			this.m_Cancel_Button.Text = "Cancel";
			this.m_Cancel_Button.Click += new System.EventHandler(this.OnCancel_Click);
			// 
			// MiniscanDialog
			// 
			this.AcceptButton = this.m_CreateTask_Button;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(328, 80);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.m_TaskName_Textbox);
			this.Controls.Add(this.m_CreateTask_Button);
			this.Controls.Add(this.m_Cancel_Button);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MiniscanDialog";
			this.ResumeLayout(false);
		}
		#endregion

		private void CreateTaskButton_Click(object sender, System.EventArgs e)
		{
			// When CreateTaskFromName returns false, the dialog stays open with the name as typed,
			// so the user can change it and try again.
			if (CreateTaskFromName(m_eTaskType, m_TaskName_Textbox.Text))
			{
				Close();
			}
		}

		private void OnCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}
	}
}
