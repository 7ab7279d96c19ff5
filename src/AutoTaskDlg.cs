/*
 * Windows Forms dialog that gathers one install file (exe or msi) with its REMEXEC command line,
 * up to ten additional files, a task name and a no-reboot flag, then passes them to
 * CreateTaskFromName from the base class. The "..." button replaces the single install row, and
 * "+" appends files after a capacity check and a duplicate check. Double-clicking the install row
 * or pressing Edit opens EditCmdLineDlg on that row. After each add or remove,
 * ShouldEnableAddButtons re-syncs the button states. Create validates the files first and closes
 * the form only when the task is created.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace LANDesk.ManagementSuite.Obvilix {
	public class AutoTaskDlg : BaseTask {
		private const int m_InstallListMax = 1;
		/// <summary>
		/// Cap on additional files, enforced both by the capacity check in AddFileToList and by
		/// disabling "+" in ShouldEnableAddButtons.
		/// </summary>
		private const int m_AdditionalListMax = 10;

		private System.Windows.Forms.Button button4;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox3;
		public  System.Windows.Forms.ListBox m_AdditionalFilesListbox;
		private System.Windows.Forms.Button m_AddInstallFile_Button;
		private System.Windows.Forms.Button m_RemoveAdditFile_Button;
		private System.Windows.Forms.Button m_AddAdditFile_Button;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox m_TaskName_Textbox;
		private string m_sTaskName; 
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		public  System.Windows.Forms.ListView  m_InstallFilesListview;
		private System.Windows.Forms.Button m_EditCmdLine_Button;
		private System.Windows.Forms.CheckBox m_NoReboot_Checkbox;

		private System.ComponentModel.Container components = null;		

		/// <summary>
		/// Public, and set from the checkbox only when Create passes validation, so it stays false
		/// after Cancel.
		/// </summary>
		public bool m_bNoReboot = false;
		/// <summary>
		/// The same task type seeds the suggested name here and is passed to CreateTaskFromName on
		/// Create.
		/// </summary>
		private EDeepFreezeTaskType m_eTaskType = EDeepFreezeTaskType.auto_update;

		public AutoTaskDlg()
		{
			m_sTaskName = "Automatic Update Task";
			InitializeComponent();
			// Must follow InitializeComponent, which creates the textbox.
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
		/// <summary>
		/// Wires every click and selection handler; Edit and "-" start disabled until a row or
		/// selection exists.
		/// </summary>
		private void InitializeComponent()
		{
			this.button4 = new System.Windows.Forms.Button();
			this.m_AdditionalFilesListbox = new System.Windows.Forms.ListBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.m_NoReboot_Checkbox = new System.Windows.Forms.CheckBox();
			this.m_InstallFilesListview = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.m_AddInstallFile_Button = new System.Windows.Forms.Button();
			this.m_EditCmdLine_Button = new System.Windows.Forms.Button();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.m_AddAdditFile_Button = new System.Windows.Forms.Button();
			this.m_RemoveAdditFile_Button = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.m_TaskName_Textbox = new System.Windows.Forms.TextBox();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.groupBox1.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.SuspendLayout();
			// 
			// button4
			// 
			this.button4.Location = new System.Drawing.Point(440, 304);
			this.button4.Name = "button4";
			this.button4.TabIndex = 12;
			this.button4.Text = "Cancel";
			this.button4.Click += new System.EventHandler(this.OnCancel_Click);
			// 
			// m_AdditionalFilesListbox
			// 
			this.m_AdditionalFilesListbox.Location = new System.Drawing.Point(14, 200);
			this.m_AdditionalFilesListbox.Name = "m_AdditionalFilesListbox";
			this.m_AdditionalFilesListbox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.m_AdditionalFilesListbox.Size = new System.Drawing.Size(480, 69);
			this.m_AdditionalFilesListbox.TabIndex = 16;
			this.m_AdditionalFilesListbox.SelectedIndexChanged += new System.EventHandler(this.OnAdditFilesSelectionChanged);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.m_NoReboot_Checkbox);
			this.groupBox1.Controls.Add(this.m_InstallFilesListview);
			this.groupBox1.Controls.Add(this.m_AddInstallFile_Button);
			this.groupBox1.Controls.Add(this.m_EditCmdLine_Button);
			this.groupBox1.Location = new System.Drawing.Point(5, 48);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(520, 112);
			this.groupBox1.TabIndex = 17;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Install/Uninstall File";
			// 
			// m_NoReboot_Checkbox
			// 
			this.m_NoReboot_Checkbox.Location = new System.Drawing.Point(8, 72);
			this.m_NoReboot_Checkbox.Name = "m_NoReboot_Checkbox";
			this.m_NoReboot_Checkbox.Size = new System.Drawing.Size(320, 24);
			this.m_NoReboot_Checkbox.TabIndex = 23;
			this.m_NoReboot_Checkbox.Text = "Only check if the install file reboots the computer";
			// 
			// m_InstallFilesListview
			// 
			this.m_InstallFilesListview.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																								  this.columnHeader1,
																								  this.columnHeader2});
			this.m_InstallFilesListview.FullRowSelect = true;
			this.m_InstallFilesListview.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.m_InstallFilesListview.Location = new System.Drawing.Point(8, 24);
			this.m_InstallFilesListview.MultiSelect = false;
			this.m_InstallFilesListview.Name = "m_InstallFilesListview";
			this.m_InstallFilesListview.Scrollable = false;
			this.m_InstallFilesListview.Size = new System.Drawing.Size(480, 40);
			this.m_InstallFilesListview.TabIndex = 20;
			this.m_InstallFilesListview.View = System.Windows.Forms.View.Details;
			this.m_InstallFilesListview.DoubleClick += new System.EventHandler(this.OnClick_EditCmdLine);
			this.m_InstallFilesListview.SelectedIndexChanged += new System.EventHandler(this.OnInstallFilesSelectionChanged);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "File Name";
			this.columnHeader1.Width = 469;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "REMEXEC Command";
			this.columnHeader2.Width = 270;
			// 
			// m_AddInstallFile_Button
			// 
			this.m_AddInstallFile_Button.Location = new System.Drawing.Point(488, 41);
			this.m_AddInstallFile_Button.Name = "m_AddInstallFile_Button";
			this.m_AddInstallFile_Button.Size = new System.Drawing.Size(24, 23);
			this.m_AddInstallFile_Button.TabIndex = 18;
			this.m_AddInstallFile_Button.Text = "...";
			this.m_AddInstallFile_Button.Click += new System.EventHandler(this.AddInstallFile_Button_Click);
			// 
			// m_EditCmdLine_Button
			// 
			this.m_EditCmdLine_Button.Enabled = false;
			this.m_EditCmdLine_Button.Location = new System.Drawing.Point(392, 80);
			this.m_EditCmdLine_Button.Name = "m_EditCmdLine_Button";
			this.m_EditCmdLine_Button.Size = new System.Drawing.Size(120, 23);
			this.m_EditCmdLine_Button.TabIndex = 22;
			this.m_EditCmdLine_Button.Text = "Edit Command Line";
			this.m_EditCmdLine_Button.Click += new System.EventHandler(this.OnClick_EditCmdLine);
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.m_AddAdditFile_Button);
			this.groupBox3.Controls.Add(this.m_RemoveAdditFile_Button);
			this.groupBox3.Location = new System.Drawing.Point(6, 176);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(520, 104);
			this.groupBox3.TabIndex = 18;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Additional Files";
			// 
			// m_AddAdditFile_Button
			// 
			this.m_AddAdditFile_Button.Location = new System.Drawing.Point(488, 24);
			this.m_AddAdditFile_Button.Name = "m_AddAdditFile_Button";
			this.m_AddAdditFile_Button.Size = new System.Drawing.Size(24, 23);
			this.m_AddAdditFile_Button.TabIndex = 20;
			this.m_AddAdditFile_Button.Text = "+";
			this.m_AddAdditFile_Button.Click += new System.EventHandler(this.AddAdditFile_Button_Click);
			// 
			// m_RemoveAdditFile_Button
			// 
			this.m_RemoveAdditFile_Button.Enabled = false;
			this.m_RemoveAdditFile_Button.Location = new System.Drawing.Point(488, 48);
			this.m_RemoveAdditFile_Button.Name = "m_RemoveAdditFile_Button";
			this.m_RemoveAdditFile_Button.Size = new System.Drawing.Size(24, 23);
			this.m_RemoveAdditFile_Button.TabIndex = 21;
			this.m_RemoveAdditFile_Button.Text = "-";
			this.m_RemoveAdditFile_Button.Click += new System.EventHandler(this.RemoveAdditFile_Button_Click);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 16);
			this.label2.Name = "label2";
			this.label2.TabIndex = 20;
			this.label2.Text = "Task Name:";
			// 
			// m_TaskName_Textbox
			// 
			this.m_TaskName_Textbox.Location = new System.Drawing.Point(80, 12);
			this.m_TaskName_Textbox.Name = "m_TaskName_Textbox";
			this.m_TaskName_Textbox.Size = new System.Drawing.Size(400, 20);
			this.m_TaskName_Textbox.TabIndex = 21;
			this.m_TaskName_Textbox.Text = "";
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(360, 304);
			this.button1.Name = "button1";
			this.button1.TabIndex = 11;
			this.button1.Text = "Create Task";
			this.button1.Click += new System.EventHandler(this.CreateTaskButton_Click);
			// 
			// button2
			// 
			this.button2.Location = new System.Drawing.Point(16, 304);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(120, 23);
			this.button2.TabIndex = 13;
			this.button2.Text = "Update Password(s)";
			this.button2.Click += new System.EventHandler(this.PasswordsButton_Click);
			// 
			// groupBox4
			// 
			this.groupBox4.Location = new System.Drawing.Point(5, 288);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(520, 8);
			this.groupBox4.TabIndex = 14;
			this.groupBox4.TabStop = false;
			// 
			// AutoTaskDlg
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(530, 335);
			this.Controls.Add(this.m_TaskName_Textbox);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.m_AdditionalFilesListbox);
			this.Controls.Add(this.button4);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.groupBox4);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "AutoTaskDlg";
			this.Text = "Create an Automatic Update Task";
			this.groupBox1.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void AddInstallFile_Button_Click(object sender, System.EventArgs e)
		{
			AddFileToList(true);
		}

		// Opens a file picker to let user select file(s) to add to either 
		// the "install files" or "additional files" list

		private void AddFileToList(bool bInstall)
		{
			try
			{
				OpenFileDialog dialog = new OpenFileDialog();
				dialog.CheckPathExists = true;
				// Only the additional list accepts several files; the install picker returns
				// exactly one path in FileNames.
				if(!bInstall)
				{
					dialog.Multiselect = true;
				}

				dialog.Title = "Browse...";
				dialog.InitialDirectory = Utilities.GetLdMainPath();
				dialog.Filter = bInstall ? "Executable and Msi Files (*.exe; *.msi)|*.exe; *.msi" : "All Files (*.*)|*.*";
			
				DialogResult result = dialog.ShowDialog(); 

				if (DialogResult.OK == result)
				{
					int iFilesLeft = 0;
					int iSelectedFiles = dialog.FileNames.Length;
					string sMore = "more";				

					if(bInstall)
					{
						// Clearing first makes the picked file replace any earlier install row, so
						// the list never holds more than one row.
						m_InstallFilesListview.Items.Clear();
					}
					else
					{
						// Example: with 7 files listed and 5 picked, iFilesLeft is 3 < 5, so the
						// error says "maximum of 3 more" and nothing is added.
						iFilesLeft = m_AdditionalListMax - m_AdditionalFilesListbox.Items.Count;
						// On an empty list "more" is dropped, giving "a maximum of 10  file(s)".
						sMore = (m_AdditionalFilesListbox.Items.Count == 0) ? "" : sMore;

						if(iFilesLeft < iSelectedFiles)
						{
							string s = "You have selected " + 
								iSelectedFiles + " file(s), but you can add a maximum of " +
								iFilesLeft + " " + sMore + " file(s). Please try again.";
							MessageBox.Show(s,
								ResourceMgr.GetString("error_dlg_title"),
								MessageBoxButtons.OK,
								MessageBoxIcon.Error); 
							return;
						}
					}

					// Go through the selected file(s) and add them to the proper list(s).
					// We check for duplicate files, add them to "dupFiles" and then 
					// report them to the user.
					string dupFiles = "";
					// Duplicates are reported together in one message, while new paths are still
					// added.
					foreach (string filePath in dialog.FileNames)
					{
						bool bInList = false;

						if(bInstall)
						{
							foreach (ListViewItem i in m_InstallFilesListview.Items)
							{
								foreach(ListViewItem.ListViewSubItem si in i.SubItems)
								{
									// Checks the path against every column of each row, and the
									// comparison is case-sensitive.
									if(filePath.CompareTo(si.Text) == 0)
									{
										bInList = true;
										break;
									}
								}
							}
						}
						else
						{
							// Contains uses string equality, so paths differing only in case count
							// as different files.
							bInList = m_AdditionalFilesListbox.Items.Contains(filePath);
						}

						if(!bInList)
						{
							if(bInstall)
							{
								// The default REMEXEC command is derived from the path and can
								// later be changed through OnClick_EditCmdLine.
								string sCmd = Utilities.GetRemexecCmd(filePath);
								string[] columns = { filePath, sCmd };
								ListViewItem item = new  ListViewItem(columns);
								m_InstallFilesListview.Items.Add(item);
							}
							else
							{
								m_AdditionalFilesListbox.Items.Add(filePath);
							}
						}
						else
						{
							dupFiles += "\n" + filePath;
						}
					}

					// If we have any files that are already in the list, display a message box.
					if(dupFiles != "")
					{
						string s = "The following file(s):" + dupFiles + "\nalready exist(s) in the list.";
						MessageBox.Show(s,
							ResourceMgr.GetString("error_dlg_title"),
							MessageBoxButtons.OK,
							MessageBoxIcon.Error); 

					}
					
					// Runs after both additions and partial duplicate rejections so Edit and "+"
					// match the new counts.
					ShouldEnableAddButtons();
				}
			}
			catch(System.Exception)
			{
				MessageBox.Show("Error adding the selected file(s) to the list.",
					ResourceMgr.GetString("error_dlg_title"),
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
			}
		}

														   
		private void RemoveInstallFile_Button_Click(object sender, System.EventArgs e)
		{
			RemoveFilesFromList(true);
		}

		private void AddAdditFile_Button_Click(object sender, System.EventArgs e)
		{
			AddFileToList(false);
		}

		private void RemoveAdditFile_Button_Click(object sender, System.EventArgs e)
		{
			RemoveFilesFromList(false);
		}

		private void RemoveFilesFromList(bool bInstall)
		{
			int filesToRemove = 0;

			if(bInstall)
			{
				filesToRemove = m_InstallFilesListview.SelectedIndices.Count;
			}
			else
			{
				filesToRemove = m_AdditionalFilesListbox.SelectedIndices.Count;
			}

			// Walks the selected indices from last to first so each removal leaves the lower
			// indices unshifted; e.g. with 1 and 3 selected, 3 goes first, then 1.
			for(int i = filesToRemove - 1; i >= 0; i--)
			{
				if(bInstall)
				{
					m_InstallFilesListview.Items.RemoveAt(m_InstallFilesListview.SelectedIndices[i]);
				}
				else
				{
					m_AdditionalFilesListbox.Items.RemoveAt(m_AdditionalFilesListbox.SelectedIndices[i]);
				}
			}

			ShouldEnableAddButtons();
		}

		private void ShouldEnableAddButtons()
		{
			// Edit needs exactly one install row, and "+" turns off once the list reaches 10
			// files.
			m_EditCmdLine_Button.Enabled = m_InstallFilesListview.Items.Count == 1;
			m_AddAdditFile_Button.Enabled = (m_AdditionalFilesListbox.Items.Count < m_AdditionalListMax);
		}

		private void OnInstallFilesSelectionChanged(object sender, System.EventArgs e)
		{
			// The install list is single-select, so this enables Edit whenever its row is
			// selected.
			m_EditCmdLine_Button.Enabled = (m_InstallFilesListview.SelectedItems.Count == 1);
		}

		private void OnAdditFilesSelectionChanged(object sender, System.EventArgs e)
		{
			// Keeps "-" usable only while at least one additional file is selected.
			m_RemoveAdditFile_Button.Enabled = (m_AdditionalFilesListbox.SelectedIndices.Count > 0);
		}

		private void PasswordsButton_Click(object sender, System.EventArgs e)
		{
			// Prompt for Enterprise Console password
			Utilities.PromptForPassword();
		}
			
		private void CreateTaskButton_Click(object sender, System.EventArgs e)
		{	
			bool bAllFilesValid = true;

			// On an additional console every path must be UNC: "C:\setup.exe" fails, while
			// "\\server\share\setup.exe" passes. All offending paths are gathered into one warning
			// before aborting.
			if(Utilities.AmAdditionalConsole())
			{
				// Make sure that all files are in shared locations
				string badFiles = "";
				
			 
				foreach (ListViewItem i in m_InstallFilesListview.Items)
				{
					Uri fileUri = new Uri(i.SubItems[0].Text);
					if(!fileUri.IsUnc)
					{
						bAllFilesValid = false;
						badFiles += "\n" + i.SubItems[0].Text;
					}
				}
				

				foreach(string fileName in m_AdditionalFilesListbox.Items)
				{
					Uri fileUri = new Uri(fileName);
					if(!fileUri.IsUnc)
					{
						bAllFilesValid = false;
						badFiles += "\n" + fileName;
					}
				}

				if(!bAllFilesValid)
				{
					MessageBox.Show("The following files are not on shared folders:" + 
						badFiles +
						"\nPlease make sure all install and additional files are on shared folders.",
						ResourceMgr.GetString("error_dlg_title"),
						MessageBoxButtons.OK,
						MessageBoxIcon.Warning); 
					return;
				}
			}

			// Make sure there is ATLEAST ONE install/uninstall file (abort if NONE)
			if(m_InstallFilesListview.Items.Count <= 0)
			{
				// User hasn't selected an install file. They cannot create a task without
				// at least ONE install file. 
				MessageBox.Show("Please add an install file to the task.",
					ResourceMgr.GetString("error_dlg_title"),
					MessageBoxButtons.OK,
					MessageBoxIcon.Error); 
				return;
			}
		
			// Copied only after validation so the public flag reflects a task that is actually
			// being created.
			m_bNoReboot = m_NoReboot_Checkbox.Checked;

			// Create the task and store it in the DF Tasks database
			if(CreateTaskFromName(m_eTaskType, m_TaskName_Textbox.Text))
			{
				// Success - close the dialog
				Close();
			}
		}

		/// <summary>
		/// Always edits row 0, which is the only install row the list can hold.
		/// </summary>
		private void OnClick_EditCmdLine(object sender, System.EventArgs e)
		{
			// Create a dlg to edit REMEXEC cmd line
			EditCmdLineDlg dlg = new EditCmdLineDlg();

			// Get REMEXEC cmd line from list
			ListViewItem item = m_InstallFilesListview.Items[0];

			// Set fileName and REMEXEC cmdline in dlg
			string infile = item.SubItems[0].Text;
			string s = infile;
			// Example: a 60-character path shows as "..." plus its last 50 characters.
			if(infile.Length > 50)
			{
				// Display only the last 50 chars.
				s = "..." + infile.Substring(infile.Length - 50);
			}
			dlg.m_FileName.Text = "Command line for '" + s + "' file is:";
			// Prefills the dialog with the current command; only OK writes the edited text back to
			// column 1.
			dlg.m_Cmdline.Text = item.SubItems[1].Text;

			// Show dlg modally
			DialogResult result = dlg.ShowDialog();

			// Check result
			if(result == DialogResult.OK)
			{
				// Modify item of list view
				item.SubItems[1].Text = dlg.m_Cmdline.Text;
			}
			// A dialog shown with ShowDialog is not disposed on close, so it is disposed here.
			dlg.Dispose();
		}

		private void OnCancel_Click(object sender, System.EventArgs e)
		{
			// Closes without creating a task or touching m_bNoReboot.
			Close();
		}

	} // class
} // namespace
