/*
 * Dialog that collects a task name and, for some task types, Windows and Mac file paths, then
 * writes a DF task script through DFTask. The constructor fixes the task type, and
 * ConfigureTaskForm maps it to a title, an upload file kind and one of three layouts, seeding
 * paths and check states from PersistData. Both browse buttons pick a starting folder and then
 * share HandleBrowseForFile for the open dialog. Create Task validates input in a fixed order,
 * builds the DFTask, handles an existing script of the same name, and only after a successful
 * write saves the used paths to PersistData and closes.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace LANDesk.ManagementSuite.Obvilix
{
	/// <summary>
	/// The form closes itself only from Cancel or after DFTask.CreateTask reports success; every
	/// validation failure shows a message box and leaves it open with its input intact.
	/// </summary>
	public class DFTaskConfig : System.Windows.Forms.Form
	{
		/// <summary>
		/// Appended directly to PersistData.DfInstallDir with no separator, so the joined folder is
		/// only right when DfInstallDir ends in a path separator; it is the default browse folder
		/// for installer files.
		/// </summary>
		private const string m_DFInstallProgsDir	= "DF5 Install Programs";


		private EDeepFreezeTaskType m_eTaskType;
		private DeepFreezePlugin m_ParentApp;
		private System.Windows.Forms.TextBox textBox_DFTaskName;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button button_CreateDFTask;
		private System.Windows.Forms.Button button_Cancel;
		private System.Windows.Forms.GroupBox groupBox1;
		/// <summary>
		/// Kind of file the Windows path box holds: installer for install, uninstall,
		/// uninstall_leave_seed and upgrade, rdx for update, and invalid for freeze, thaw and
		/// maint, which take no file.
		/// </summary>
		private EUploadFileType m_eUploadFileType;
		private Button button_UpdateGlobalDfcPassword;
		private TextBox textBox_PcFilepath;
		private Button button_BrowseForPcFile;
		private TextBox textBox_MacFilepath;
		private Button button_BrowseForMacFile;
		private GroupBox groupBox_Windows;
		private GroupBox groupBox_Macintosh;
		private CheckBox checkBox_WinFileToUpload;
		private CheckBox checkBox_MacFileToUpload;
		private Label label_WinFileToUpload;
		private Label label_MacFileToUpload;
		private Label label_MacNoInstReqdExpl;
		private enum EUploadFileType
		{
			invalid,
			installer,
			rdx
		};

		/// <summary>
		/// Chosen per task type in ConfigureTaskForm; it decides which group boxes show and the
		/// height passed to Size.
		/// </summary>
		private enum EWindowSize
		{
			invalid,
			big,		// Both OSes
			medium,		// Windows only
			small		// No OSes
		};


		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;


		public DFTaskConfig( EDeepFreezeTaskType eTaskType, DeepFreezePlugin parentApp )
		{
			// Must run first, because ConfigureTaskForm reads and changes the controls it creates.
			InitializeComponent();

			m_ParentApp         = parentApp;
			m_eTaskType         = eTaskType;
			// Placeholder until ConfigureTaskForm sets the real kind from the task type.
			m_eUploadFileType   = EUploadFileType.invalid;

			// Everything type-specific, including the title and layout, is applied here, so the
			// task type cannot change after construction.
			ConfigureTaskForm();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region windows forms designer stuff
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.textBox_DFTaskName = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.button_CreateDFTask = new System.Windows.Forms.Button();
			this.button_Cancel = new System.Windows.Forms.Button();
			this.textBox_PcFilepath = new System.Windows.Forms.TextBox();
			this.button_BrowseForPcFile = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.button_UpdateGlobalDfcPassword = new System.Windows.Forms.Button();
			this.groupBox_Windows = new System.Windows.Forms.GroupBox();
			this.label_WinFileToUpload = new System.Windows.Forms.Label();
			this.checkBox_WinFileToUpload = new System.Windows.Forms.CheckBox();
			this.groupBox_Macintosh = new System.Windows.Forms.GroupBox();
			this.label_MacNoInstReqdExpl = new System.Windows.Forms.Label();
			this.textBox_MacFilepath = new System.Windows.Forms.TextBox();
			this.label_MacFileToUpload = new System.Windows.Forms.Label();
			this.checkBox_MacFileToUpload = new System.Windows.Forms.CheckBox();
			this.button_BrowseForMacFile = new System.Windows.Forms.Button();
			this.groupBox_Windows.SuspendLayout();
			this.groupBox_Macintosh.SuspendLayout();
			this.SuspendLayout();
			// 
			// textBox_DFTaskName
			// 
			this.textBox_DFTaskName.Location = new System.Drawing.Point( 24, 32 );
			this.textBox_DFTaskName.Name = "textBox_DFTaskName";
			this.textBox_DFTaskName.Size = new System.Drawing.Size( 296, 20 );
			this.textBox_DFTaskName.TabIndex = 0;
			this.textBox_DFTaskName.Text = "";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point( 16, 16 );
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size( 72, 16 );
			this.label1.TabIndex = 5;
			this.label1.Text = "Task Name:";
			// 
			// button_CreateDFTask
			// 
			this.button_CreateDFTask.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.button_CreateDFTask.Location = new System.Drawing.Point( 176, 296 );
			this.button_CreateDFTask.Name = "button_CreateDFTask";
			this.button_CreateDFTask.Size = new System.Drawing.Size( 80, 23 );
			this.button_CreateDFTask.TabIndex = 3;
			this.button_CreateDFTask.Text = "Create Task";
			this.button_CreateDFTask.Click += new System.EventHandler( this.button_CreateDFTask_Click );
			// 
			// button_Cancel
			// 
			this.button_Cancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.button_Cancel.Location = new System.Drawing.Point( 264, 296 );
			this.button_Cancel.Name = "button_Cancel";
			this.button_Cancel.Size = new System.Drawing.Size( 64, 23 );
			this.button_Cancel.TabIndex = 5;
			this.button_Cancel.Text = "Cancel";
			this.button_Cancel.Click += new System.EventHandler( this.button_Cancel_Click );
			// 
			// textBox_PcFilepath
			// 
			this.textBox_PcFilepath.Location = new System.Drawing.Point( 32, 40 );
			this.textBox_PcFilepath.Name = "textBox_PcFilepath";
			this.textBox_PcFilepath.Size = new System.Drawing.Size( 256, 20 );
			this.textBox_PcFilepath.TabIndex = 0;
			this.textBox_PcFilepath.Text = "";
			// 
			// button_BrowseForPcFile
			// 
			this.button_BrowseForPcFile.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( ( System.Byte )( 0 ) ) );
			this.button_BrowseForPcFile.Location = new System.Drawing.Point( 256, 64 );
			this.button_BrowseForPcFile.Name = "button_BrowseForPcFile";
			this.button_BrowseForPcFile.Size = new System.Drawing.Size( 32, 16 );
			this.button_BrowseForPcFile.TabIndex = 4;
			this.button_BrowseForPcFile.Text = "...";
			this.button_BrowseForPcFile.Click += new System.EventHandler( this.button_BrowseForWinFile_Click );
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.groupBox1.Location = new System.Drawing.Point( 0, 280 );
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size( 328, 8 );
			this.groupBox1.TabIndex = 16;
			this.groupBox1.TabStop = false;
			// 
			// button_UpdateGlobalDfcPassword
			// 
			this.button_UpdateGlobalDfcPassword.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.button_UpdateGlobalDfcPassword.Location = new System.Drawing.Point( 8, 296 );
			this.button_UpdateGlobalDfcPassword.Name = "button_UpdateGlobalDfcPassword";
			this.button_UpdateGlobalDfcPassword.Size = new System.Drawing.Size( 120, 23 );
			this.button_UpdateGlobalDfcPassword.TabIndex = 4;
			this.button_UpdateGlobalDfcPassword.Text = "Update Password(s)";
			this.button_UpdateGlobalDfcPassword.Click += new System.EventHandler( this.button_UpdateGlobalDfcPassword_Click );
			// 
			// groupBox_Windows
			// 
			this.groupBox_Windows.Controls.Add( this.label_WinFileToUpload );
			this.groupBox_Windows.Controls.Add( this.textBox_PcFilepath );
			this.groupBox_Windows.Controls.Add( this.checkBox_WinFileToUpload );
			this.groupBox_Windows.Controls.Add( this.button_BrowseForPcFile );
			this.groupBox_Windows.Location = new System.Drawing.Point( 16, 72 );
			this.groupBox_Windows.Name = "groupBox_Windows";
			this.groupBox_Windows.Size = new System.Drawing.Size( 304, 88 );
			this.groupBox_Windows.TabIndex = 1;
			this.groupBox_Windows.TabStop = false;
			this.groupBox_Windows.Text = "Windows";
			// 
			// label_WinFileToUpload
			// 
			this.label_WinFileToUpload.Location = new System.Drawing.Point( 32, 19 );
			this.label_WinFileToUpload.Name = "label_WinFileToUpload";
			this.label_WinFileToUpload.Size = new System.Drawing.Size( 268, 16 );
			this.label_WinFileToUpload.TabIndex = 7;
			this.label_WinFileToUpload.Text = "label2";
			// 
			// checkBox_WinFileToUpload
			// 
			this.checkBox_WinFileToUpload.Location = new System.Drawing.Point( 15, 14 );
			this.checkBox_WinFileToUpload.Name = "checkBox_WinFileToUpload";
			this.checkBox_WinFileToUpload.Size = new System.Drawing.Size( 24, 24 );
			this.checkBox_WinFileToUpload.TabIndex = 6;
			this.checkBox_WinFileToUpload.CheckedChanged += new System.EventHandler( this.checkBox_WinFileToUpload_CheckedChanged );
			// 
			// groupBox_Macintosh
			// 
			this.groupBox_Macintosh.Controls.Add( this.label_MacNoInstReqdExpl );
			this.groupBox_Macintosh.Controls.Add( this.textBox_MacFilepath );
			this.groupBox_Macintosh.Controls.Add( this.label_MacFileToUpload );
			this.groupBox_Macintosh.Controls.Add( this.checkBox_MacFileToUpload );
			this.groupBox_Macintosh.Controls.Add( this.button_BrowseForMacFile );
			this.groupBox_Macintosh.Location = new System.Drawing.Point( 16, 176 );
			this.groupBox_Macintosh.Name = "groupBox_Macintosh";
			this.groupBox_Macintosh.Size = new System.Drawing.Size( 304, 88 );
			this.groupBox_Macintosh.TabIndex = 2;
			this.groupBox_Macintosh.TabStop = false;
			this.groupBox_Macintosh.Text = "Macintosh";
			// 
			// label_MacNoInstReqdExpl
			// 
			this.label_MacNoInstReqdExpl.Location = new System.Drawing.Point( 28, 23 );
			this.label_MacNoInstReqdExpl.Name = "label_MacNoInstReqdExpl";
			this.label_MacNoInstReqdExpl.Size = new System.Drawing.Size( 264, 47 );
			this.label_MacNoInstReqdExpl.TabIndex = 9;
			this.label_MacNoInstReqdExpl.Text = "Deep Freeze Mac does not require an installer file in order to uninstall.";
			// 
			// textBox_MacFilepath
			// 
			this.textBox_MacFilepath.Location = new System.Drawing.Point( 32, 40 );
			this.textBox_MacFilepath.Name = "textBox_MacFilepath";
			this.textBox_MacFilepath.Size = new System.Drawing.Size( 256, 20 );
			this.textBox_MacFilepath.TabIndex = 0;
			this.textBox_MacFilepath.Text = "";
			// 
			// label_MacFileToUpload
			// 
			this.label_MacFileToUpload.Location = new System.Drawing.Point( 32, 21 );
			this.label_MacFileToUpload.Name = "label_MacFileToUpload";
			this.label_MacFileToUpload.Size = new System.Drawing.Size( 256, 24 );
			this.label_MacFileToUpload.TabIndex = 8;
			this.label_MacFileToUpload.Text = "label2";
			// 
			// checkBox_MacFileToUpload
			// 
			this.checkBox_MacFileToUpload.Location = new System.Drawing.Point( 15, 16 );
			this.checkBox_MacFileToUpload.Name = "checkBox_MacFileToUpload";
			this.checkBox_MacFileToUpload.Size = new System.Drawing.Size( 24, 24 );
			this.checkBox_MacFileToUpload.TabIndex = 7;
			this.checkBox_MacFileToUpload.CheckedChanged += new System.EventHandler( this.checkBox_MacFileToUpload_CheckedChanged );
			// 
			// button_BrowseForMacFile
			// 
			this.button_BrowseForMacFile.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( ( System.Byte )( 0 ) ) );
			this.button_BrowseForMacFile.Location = new System.Drawing.Point( 256, 64 );
			this.button_BrowseForMacFile.Name = "button_BrowseForMacFile";
			this.button_BrowseForMacFile.Size = new System.Drawing.Size( 32, 16 );
			this.button_BrowseForMacFile.TabIndex = 4;
			this.button_BrowseForMacFile.Text = "...";
			this.button_BrowseForMacFile.Click += new System.EventHandler( this.button_BrowseForMacFile_Click );
			// 
			// DFTaskConfig
			// 
			this.AcceptButton = this.button_CreateDFTask;
			this.AutoScaleBaseSize = new System.Drawing.Size( 5, 13 );
			this.ClientSize = new System.Drawing.Size( 336, 325 );
			this.Controls.Add( this.groupBox_Macintosh );
			this.Controls.Add( this.button_UpdateGlobalDfcPassword );
			this.Controls.Add( this.groupBox1 );
			this.Controls.Add( this.textBox_DFTaskName );
			this.Controls.Add( this.button_Cancel );
			this.Controls.Add( this.button_CreateDFTask );
			this.Controls.Add( this.label1 );
			this.Controls.Add( this.groupBox_Windows );
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DFTaskConfig";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "Deep Freeze Task Editor";
			this.groupBox_Windows.ResumeLayout( false );
			this.groupBox_Macintosh.ResumeLayout( false );
			this.ResumeLayout( false );
		}
		#endregion

		/// <summary>
		/// Two passes: the first switch maps the task type to title, labels, saved paths, upload
		/// kind and layout size; the second switch applies that size to the controls. Example:
		/// upgrade yields the primary or share Windows installer label, LastWinInstallFile,
		/// installer and medium, so only the Windows group shows.
		/// </summary>
		private void ConfigureTaskForm()
		{
			EWindowSize eWindowSize = EWindowSize.invalid;
			string initialTextForOSPath = "";
			string initialTextForMacPath = "";

			string filepathForOSUpload = "";
			string filepathForMacUpload = "";

			// Restore previous state from PersistData
			checkBox_WinFileToUpload.Checked = PersistData.UploadWinFileChecked;
			// Restore both check states before the layout switch, which may override the Windows
			// one.
			checkBox_MacFileToUpload.Checked = PersistData.UploadMacFileChecked;
			// The handlers are called directly because assigning Checked a value it already has
			// raises no CheckedChanged, so the path boxes and labels would otherwise keep their
			// designer enabled state. The null sender and args are fine since the handlers use
			// neither.
			checkBox_WinFileToUpload_CheckedChanged(null, null);
			checkBox_MacFileToUpload_CheckedChanged(null, null);

			// Picks between the local-file and share-file label texts; the same console test makes
			// Create Task demand a UNC path.
			bool myConsoleIsPrimary = !Utilities.AmAdditionalConsole();

			// Tailor the task input window for the specific task type
			switch( m_eTaskType ) 
			{
				case EDeepFreezeTaskType.freeze:
					this.Text = ResourceMgr.GetString( "config_freeze_task_dlg_title" );
					m_eUploadFileType = EUploadFileType.invalid;
					eWindowSize = EWindowSize.small;
					break;
				case EDeepFreezeTaskType.thaw:
					this.Text = ResourceMgr.GetString( "config_thaw_task_dlg_title" );
					m_eUploadFileType = EUploadFileType.invalid;
					eWindowSize = EWindowSize.small;
					break;
				case EDeepFreezeTaskType.maint:
					this.Text = ResourceMgr.GetString( "config_maint_task_dlg_title" );
					m_eUploadFileType = EUploadFileType.invalid;
					eWindowSize = EWindowSize.small;
					break;
				case EDeepFreezeTaskType.install:
					this.Text = ResourceMgr.GetString( "config_install_task_dlg_title" );
					initialTextForOSPath = myConsoleIsPrimary ? ResourceMgr.GetString( "config_task_dlg__install_local_win_file_label" ) : ResourceMgr.GetString( "config_task_dlg__install_share_win_file_label" );
					initialTextForMacPath = ResourceMgr.GetString( "config_task_dlg__install_mac_file_label" );
					filepathForOSUpload = PersistData.LastWinInstallFile;
					filepathForMacUpload = PersistData.LastMacInstallFile;
					m_eUploadFileType = EUploadFileType.installer;
					eWindowSize = EWindowSize.big;
					break;
				case EDeepFreezeTaskType.uninstall:
					this.Text = ResourceMgr.GetString( "config_uninstall_task_dlg_title" );
					initialTextForOSPath = myConsoleIsPrimary ? ResourceMgr.GetString( "config_task_dlg__install_local_win_file_label" ) : ResourceMgr.GetString( "config_task_dlg__install_share_win_file_label" );
					initialTextForMacPath = ResourceMgr.GetString( "config_task_dlg__install_mac_file_label" );
					filepathForOSUpload = PersistData.LastWinInstallFile;
					filepathForMacUpload = PersistData.LastMacInstallFile;
					m_eUploadFileType = EUploadFileType.installer;
					eWindowSize = EWindowSize.big;
					break;
				case EDeepFreezeTaskType.uninstall_leave_seed:
					this.Text = ResourceMgr.GetString( "config_uninstall_lv_seed_task_dlg_title" );
					initialTextForOSPath = myConsoleIsPrimary ? ResourceMgr.GetString( "config_task_dlg__install_local_win_file_label" ) : ResourceMgr.GetString( "config_task_dlg__install_share_win_file_label" );
					filepathForOSUpload = PersistData.LastWinInstallFile;
					m_eUploadFileType = EUploadFileType.installer;
					eWindowSize = EWindowSize.medium;
					break;
				case EDeepFreezeTaskType.upgrade:
					this.Text = ResourceMgr.GetString( "config_sw_update_task_dlg_title" );
					initialTextForOSPath = myConsoleIsPrimary ? ResourceMgr.GetString( "config_task_dlg__install_local_win_file_label" ) : ResourceMgr.GetString( "config_task_dlg__install_share_win_file_label" );
					filepathForOSUpload = PersistData.LastWinInstallFile;
					m_eUploadFileType = EUploadFileType.installer;
					eWindowSize = EWindowSize.medium;
					break;
				case EDeepFreezeTaskType.update:
					this.Text = ResourceMgr.GetString( "config_config_update_task_dlg_title" );
					initialTextForOSPath = myConsoleIsPrimary ? ResourceMgr.GetString( "config_task_dlg__config_local_win_file_label" ) : ResourceMgr.GetString( "config_task_dlg__config_share_win_file_label" );
					filepathForOSUpload = PersistData.LastWinConfigFile;
					m_eUploadFileType = EUploadFileType.rdx;
					eWindowSize = EWindowSize.medium;
					break;
				default:
					// Debug.Assert only acts in debug builds; in release eWindowSize stays
					// invalid, the second switch asserts too, and the form keeps its designer
					// layout.
					Debug.Assert( false, "DFTaskConfig.ConfigureTaskForm not handling m_eTaskType=" + m_eTaskType.ToString() );
					break;
			}

			// SelectAll makes typing replace the suggested name instead of appending to it.
			textBox_DFTaskName.Text = DFTask.SuggestScriptname( m_eTaskType );
			textBox_DFTaskName.SelectAll();
			
			// Configure the task params window appropriately
			switch( eWindowSize ) 
			{
				case EWindowSize.small:
					groupBox_Windows.Visible = false;
					checkBox_WinFileToUpload.Visible = false;
					textBox_PcFilepath.Visible = false;
					button_BrowseForPcFile.Visible = false;
					groupBox_Macintosh.Visible = false;
					checkBox_MacFileToUpload.Visible = false;
					textBox_MacFilepath.Visible = false;
					button_BrowseForMacFile.Visible = false;
					// Size includes the window frame; small hides every file control so only the
					// name, password and Create/Cancel buttons remain.
					this.Size = new Size( 344, 136 /*this number is just a proxy (it's the box bottom) for the number the designer was forcing us to use; the window adjusts laster to whatever is correct*/ );
					break;
				case EWindowSize.medium:
					groupBox_Windows.Visible = true;
					checkBox_WinFileToUpload.Visible = true;
					textBox_PcFilepath.Visible = true;
					button_BrowseForPcFile.Visible = true;
					if( EDeepFreezeTaskType.uninstall == m_eTaskType ) 
					{
						checkBox_WinFileToUpload.Checked = PersistData.UploadWinFileChecked;
						checkBox_WinFileToUpload.Enabled = true;
					}
					else
					{
						// Setting Checked true here raises CheckedChanged if it was false, and
						// that handler writes true into PersistData.UploadWinFileChecked, so the
						// saved state is altered for later dialogs too.
						checkBox_WinFileToUpload.Checked = true;
						// Disabled so these single-file task types always include their Windows
						// file.
						checkBox_WinFileToUpload.Enabled = false;
					}
					groupBox_Macintosh.Visible = false;
					checkBox_MacFileToUpload.Visible = false;
					textBox_MacFilepath.Visible = false;
					button_BrowseForMacFile.Visible = false;
					label_WinFileToUpload.Text = initialTextForOSPath;
					textBox_PcFilepath.Text = filepathForOSUpload;
					if( (filepathForOSUpload != null) && (filepathForOSUpload.Length > 0) )
					{
						// A zero-length selection at Length-1 puts the caret just before the last
						// character, which scrolls the end of a long path, the file name, into
						// view.
						textBox_PcFilepath.Select( filepathForOSUpload.Length-1, 0 );
					}
					this.Size = new Size( 344, 208 + 32/*this number is a proxy for the number the designer was forcing us to use; the window adjusts later to whatever is correct*/ );
					break;
				case EWindowSize.big:
					groupBox_Windows.Visible = true;
					checkBox_WinFileToUpload.Visible = true;
					textBox_PcFilepath.Visible = true;
					button_BrowseForPcFile.Visible = true;
					checkBox_WinFileToUpload.Enabled = true;
					if( EDeepFreezeTaskType.uninstall == m_eTaskType ) 
					{
						// For uninstall the Mac group shows only an explanation label, since no
						// Mac file is asked for; Create Task still includes the Mac section.
						label_MacNoInstReqdExpl.Visible = true;
						groupBox_Macintosh.Visible = true;
						label_MacFileToUpload.Visible = false;
						checkBox_MacFileToUpload.Visible = false;
						textBox_MacFilepath.Visible = false;
						button_BrowseForMacFile.Visible = false;
					}
					else
					{
						groupBox_Macintosh.Visible = true;
						checkBox_MacFileToUpload.Visible = true;
						label_MacFileToUpload.Visible = true;
						textBox_MacFilepath.Visible = true;
						button_BrowseForMacFile.Visible = true;
						label_MacNoInstReqdExpl.Visible = false;
					}
					label_WinFileToUpload.Text = initialTextForOSPath;
					textBox_PcFilepath.Text = filepathForOSUpload;
					if( (filepathForOSUpload != null) && (filepathForOSUpload.Length > 0) )
					{
						textBox_PcFilepath.Select( filepathForOSUpload.Length-1, 0 );
					}
					label_MacFileToUpload.Text = initialTextForMacPath;
					textBox_MacFilepath.Text = filepathForMacUpload;
					if( (filepathForMacUpload != null) && (filepathForMacUpload.Length > 0) )
					{
						textBox_MacFilepath.Select( filepathForMacUpload.Length-1, 0 );
					}
					this.Size = new Size( 344, 352 /* this number is just a proxy (it's the box bottom) for the number the designer was forcing us to use; the window adjusts laster to whatever is correct */ );
					break;
				default:
					Debug.Assert( false, "DFTaskConfig.ConfigureTaskForm not handling eWindowSize=" + eWindowSize.ToString() );
					break;
			}
		}

		/// <summary>
		/// Checks run in this order and each failure returns early: empty name, scripts folder
		/// missing and not creatable, install with neither box checked, then the Windows and Mac
		/// files. Only then is the DFTask built and the duplicate-name handling done.
		/// </summary>
		private void button_CreateDFTask_Click( object sender, System.EventArgs e )
		{
			if( 0 == textBox_DFTaskName.Text.Length )
			{
				MessageBox.Show( ResourceMgr.GetString( "empty_taskName" ), ResourceMgr.GetString( "error_dlg_title" ), MessageBoxButtons.OK, MessageBoxIcon.Warning );
				return;
			}

			string scriptsDir = Utilities.GetScriptsDir();

			// Make sure the output scripts directory exists
			if( false == Directory.Exists( scriptsDir ) )
			{
				// Any exception from CreateDirectory is reported with the folder path appended to
				// the message, and no task is written.
				try 
				{
					Directory.CreateDirectory( scriptsDir );
				}
				catch
				{
					MessageBox.Show( ResourceMgr.GetString( "unable_to_create_dir" ) + scriptsDir, 
									 ResourceMgr.GetString( "error_dlg_title" ), 
									 MessageBoxButtons.OK, 
									 MessageBoxIcon.Stop );
					return;
				}
			}

			if(	(EDeepFreezeTaskType.install == m_eTaskType)
				&& (false == checkBox_MacFileToUpload.Checked)
				&& (false == checkBox_WinFileToUpload.Checked) )
			{
				MessageBox.Show( ResourceMgr.GetString( "win_file_to_upload_not_specified" ),
								 ResourceMgr.GetString( "error_dlg_title" ), 
								 MessageBoxButtons.OK, 
								 MessageBoxIcon.Stop );
				return;
			}


			// Visible is false when the control or its group box is hidden, so layouts that hide
			// the Windows section skip this validation entirely.
			if( checkBox_WinFileToUpload.Visible && checkBox_WinFileToUpload.Checked )
			{
				if( 0 == textBox_PcFilepath.Text.Length )
				{
					MessageBox.Show( ResourceMgr.GetString( "win_file_to_upload_not_specified" ),
									 ResourceMgr.GetString( "error_dlg_title" ), 
									 MessageBoxButtons.OK, 
									 MessageBoxIcon.Warning );
					return;
				}

				// Make sure the file actually exists
				if( ! File.Exists( textBox_PcFilepath.Text ) )
				{
					MessageBox.Show( ResourceMgr.GetString( "win_file_to_upload_not_does_not_exist" ),
									 ResourceMgr.GetString( "error_dlg_title" ), 
									 MessageBoxButtons.OK, 
									 MessageBoxIcon.Warning );
					return;
				}

				// A secondary console must point at a network share. Example:
				// "\\server\share\a.exe" gives a Uri with IsUnc true, while "C:\a.exe" gives a
				// file Uri with IsUnc false and is refused.
				if( Utilities.AmAdditionalConsole() )
				{
					// Make sure the file is on a share
					Uri targetFileUri = new Uri( textBox_PcFilepath.Text );
					if( false == targetFileUri.IsUnc )
					{
						MessageBox.Show( ResourceMgr.GetString( "win_file_to_upload_on_addit_console_not_on_share" ),
										 ResourceMgr.GetString( "error_dlg_title" ), 
										 MessageBoxButtons.OK, 
										 MessageBoxIcon.Warning );
						return;
					}
				}
			}

			if( checkBox_MacFileToUpload.Visible && checkBox_MacFileToUpload.Checked )
			{
				if( 0 == textBox_MacFilepath.Text.Length )
				{
					MessageBox.Show( ResourceMgr.GetString( "mac_file_to_upload_not_specified" ),
						ResourceMgr.GetString( "error_dlg_title" ), 
						MessageBoxButtons.OK, 
						MessageBoxIcon.Warning );
					return;
				}

				// Make sure the file actually exists
				if( ! File.Exists( textBox_MacFilepath.Text ) )
				{
					MessageBox.Show( ResourceMgr.GetString( "mac_file_to_upload_not_does_not_exist" ),
						ResourceMgr.GetString( "error_dlg_title" ), 
						MessageBoxButtons.OK, 
						MessageBoxIcon.Warning );
					return;
				}
			}


			// Create the task XML document
			DFTask dfTask = new DFTask( m_eTaskType, scriptsDir, textBox_DFTaskName.Text );

			if( EUploadFileType.installer == m_eUploadFileType )
			{
				// Sections start excluded and are switched on only for a checked file, so an
				// unchecked box leaves that platform out of the script.
				dfTask.IncludeWinSection = false;
				if( checkBox_WinFileToUpload.Checked ) 
				{
					dfTask.SetWindowsDfInstallerFilepath( textBox_PcFilepath.Text );
					dfTask.IncludeWinSection = true;
				}
				dfTask.IncludeMacSection = false;
				if( EDeepFreezeTaskType.uninstall == m_eTaskType ) 
				{
					// Uninstall always carries a Mac section even though no Mac file was chosen,
					// matching the explanation label shown in that layout.
					dfTask.IncludeMacSection = true;
				}
				else
				{
					if( checkBox_MacFileToUpload.Visible && checkBox_MacFileToUpload.Checked ) 
					{
						dfTask.SetMacInstallerFilepath( textBox_MacFilepath.Text );
						dfTask.IncludeMacSection = true;
					}
				}
			}
			else if( EUploadFileType.rdx == m_eUploadFileType )
			{
				// The rdx path is passed without checking the box; the medium layout forces that
				// box checked and disabled for update.
				dfTask.SetWindowsDfConfigUpdateFilepath( textBox_PcFilepath.Text );
			}

			string filePath = dfTask.GetScriptFilepath();

			// Check if task already exists
			bool isDuplicateTaskName;
			// The name check below runs only when no script exists at this path; an existing one
			// is deleted after the user confirms, so overwriting skips TasknameIsValid.
			if(	File.Exists( filePath )) 
			{
				// Check to see whether it's ok to overwrite
				System.Windows.Forms.DialogResult result = MessageBox.Show( ResourceMgr.GetString( "task_already_exists" ),
					ResourceMgr.GetString( "error_dlg_title" ), 
					MessageBoxButtons.OKCancel, 
					MessageBoxIcon.Question );

				if( DialogResult.Cancel == result )
				{
					return;
				}

				// Deleted before CreateTask runs, so if the write then fails the old script is
				// already gone.
				File.Delete( filePath );
			}
			else if( ! DFTask.TasknameIsValid( textBox_DFTaskName.Text, out isDuplicateTaskName ) )
			{
				// TasknameIsValid reports through its out flag whether the failure was a duplicate
				// name; otherwise the fixed text lists the characters it refuses.
				MessageBox.Show( isDuplicateTaskName ? ResourceMgr.GetString( "invalid_taskname__duplicate" )
																		: "A task name cannot contain any of the following characters: \\/:*?<>|\"",
					ResourceMgr.GetString( "error_dlg_title" ), 
					MessageBoxButtons.OK, 
					MessageBoxIcon.Warning );
				return;
			}

			// Write the task XML document
			if( true == dfTask.CreateTask() ) 
			{
				// Update the input filepaths as appropriate
				if( EUploadFileType.installer == m_eUploadFileType )
				{
					// Paths are saved only after CreateTask returns true, so a failed write leaves
					// the remembered paths and the open form unchanged.
					if( checkBox_WinFileToUpload.Visible && checkBox_WinFileToUpload.Checked ) 
					{
						PersistData.LastWinInstallFile = textBox_PcFilepath.Text;
					}

					if( checkBox_MacFileToUpload.Visible && checkBox_MacFileToUpload.Checked ) 
					{
						PersistData.LastMacInstallFile = textBox_MacFilepath.Text;
					}
				}
				else if( EUploadFileType.rdx == m_eUploadFileType )
				{
					PersistData.LastWinConfigFile = textBox_PcFilepath.Text;
				}

				this.Close();
			}
		}

		/// <summary>
		/// Start folder fallback: the folder of the text already in the box, then a Mac folder
		/// under the logon path, then the logon path itself, then C:\. The Mac folder name is
		/// appended directly, so GetLdLogonPath must end in a separator for it to match.
		/// </summary>
		private void button_BrowseForMacFile_Click( object sender, System.EventArgs e )
		{
			// Display the file open dialog
			OpenFileDialog openFileDlg = new OpenFileDialog();

			string initialPath;

			if( 0 < textBox_MacFilepath.Text.Length )
			{
				// setup the dialog so that the default value is what is already in the edit box

				try
				{
					// GetDirectoryName throws on malformed text, such as illegal path characters
					// or blanks alone. Any failure falls back to C:\ instead of breaking the
					// browse.
					initialPath = Path.GetDirectoryName( textBox_MacFilepath.Text );
				}
				catch
				{
					initialPath = @"C:\";
				}
			}
			else if( Directory.Exists( Utilities.GetLdLogonPath() + @"Mac" ) )
			{
				// setup the dialog so that the default value is bin\Mac
				initialPath = Utilities.GetLdLogonPath() + @"Mac";
			}
			else if( Directory.Exists( Utilities.GetLdLogonPath() ) )
			{
				// setup the dialog so that the default value is bin
				initialPath = Utilities.GetLdLogonPath();
			}
			else
			{
				initialPath = @"C:\";
			}

			string userFilePath;

			// Filter index 2 selects the second entry of the filter string set in
			// HandleBrowseForFile.
			DialogResult result = HandleBrowseForFile( openFileDlg, initialPath, 2, out userFilePath );

			if( DialogResult.OK == result ) 
			{
				textBox_MacFilepath.Text = userFilePath;
				// Same caret placement as in ConfigureTaskForm, so the file name end stays
				// visible.
				if( (userFilePath != null) && (userFilePath.Length > 0) )
				{
					textBox_MacFilepath.Select( userFilePath.Length-1, 0 );
				}
			}
		}

		/// <summary>
		/// Start folder fallback: the folder of the current text, then the install programs folder
		/// for installer task types only, then C:\.
		/// </summary>
		private void button_BrowseForWinFile_Click( object sender, System.EventArgs e )
		{
			// Display the file open dialog
			OpenFileDialog openFileDlg = new OpenFileDialog();

			string myComputerPath = @"C:\";
			string initialUserPath = myComputerPath;
			string dfInstallProgsPath = PersistData.DfInstallDir + m_DFInstallProgsDir;


			// Determine the most appropriate location to display
			if( 0 < textBox_PcFilepath.Text.Length )
			{
				// setup the dialog so that the default value is the folder of what is already in
				// the edit box

				try
				{
					// GetFullPath first resolves a relative entry against the process current
					// directory; for example "C:\tools\setup.exe" yields "C:\tools". Any exception
					// from either call falls back to C:\.
					initialUserPath = Path.GetDirectoryName( Path.GetFullPath( textBox_PcFilepath.Text ) );
				}
				catch
				{
					initialUserPath = myComputerPath;
				}
			}
			else if( ( m_eUploadFileType == EUploadFileType.installer ) && Directory.Exists( dfInstallProgsPath ) )
			{
				// setup the dialog so that the default value is Obvilix' install directory
				initialUserPath = dfInstallProgsPath;
			}
			else 
			{
				// default is "My Computer" folder
				initialUserPath = myComputerPath;
			}

			string userFilePath;

			// -1 means no preferred filter; HandleBrowseForFile turns it into 0.
			DialogResult result = HandleBrowseForFile( openFileDlg, initialUserPath, -1, out userFilePath );

			if( DialogResult.OK == result ) 
			{
				textBox_PcFilepath.Text = userFilePath;
				if( (userFilePath != null) && (userFilePath.Length > 0) )
				{
					textBox_PcFilepath.Select( userFilePath.Length-1, 0 );
				}
			}
		}

		/// <summary>
		/// Shared by both browse buttons: resets the passed dialog, sets title, filter and filter
		/// index for the task type, shows it, and on OK returns the chosen path through userFile.
		/// On any other result userFile stays the empty string and the caller ignores it.
		/// </summary>
		private DialogResult HandleBrowseForFile( OpenFileDialog openFileDlg, string seedDir, int filterIndex, out string userFile )
		{
			userFile = "";
			// Reset clears any earlier settings on the dialog, so each browse starts from only
			// what is set below.
			openFileDlg.Reset();

			openFileDlg.InitialDirectory = seedDir;

			switch( m_eTaskType ) 
			{
				case EDeepFreezeTaskType.install:
					openFileDlg.Title = ResourceMgr.GetString( "open_file_dlg_title__install" );
					openFileDlg.FilterIndex = ( -1 == filterIndex ) ? 0 : filterIndex;
					openFileDlg.InitialDirectory = seedDir;
					openFileDlg.Filter = ResourceMgr.GetString( "open_file_dlg_title__install_filter_string" ); 
					break;
				case EDeepFreezeTaskType.uninstall:
					openFileDlg.Title = ResourceMgr.GetString( "open_file_dlg_title__uninstall" );
					openFileDlg.FilterIndex = ( -1 == filterIndex ) ? 0 : filterIndex;
					openFileDlg.InitialDirectory = seedDir;
					openFileDlg.Filter = ResourceMgr.GetString( "open_file_dlg_title__install_filter_string" ); 
					break;
				case EDeepFreezeTaskType.uninstall_leave_seed:
					openFileDlg.Title = ResourceMgr.GetString( "open_file_dlg_title__uninstall_leave_seed" );
					openFileDlg.FilterIndex = ( -1 == filterIndex ) ? 0 : filterIndex;
					openFileDlg.InitialDirectory = seedDir;
					openFileDlg.Filter = ResourceMgr.GetString( "open_file_dlg_title__install_filter_string" ); 
					break;
				case EDeepFreezeTaskType.upgrade:
					openFileDlg.Title = ResourceMgr.GetString( "open_file_dlg_title__sw_upgrade" );
					openFileDlg.FilterIndex = ( -1 == filterIndex ) ? 0 : filterIndex;
					openFileDlg.InitialDirectory = seedDir;
					openFileDlg.Filter = ResourceMgr.GetString( "open_file_dlg_title__upgrade_DFWin_filter_string" ); 
					break;
				case EDeepFreezeTaskType.update:
					openFileDlg.Title = ResourceMgr.GetString( "open_file_dlg_title__config_update" );
					openFileDlg.FilterIndex = ( -1 == filterIndex ) ? 0 : filterIndex;
					openFileDlg.InitialDirectory = seedDir;
					openFileDlg.Filter = ResourceMgr.GetString( "open_file_dlg_title__update_filter_string" ); 
					break;
				default:
					// freeze, thaw and maint reach here only if a browse button is clicked while
					// hidden; the dialog then opens with no title or filter.
					Debug.Assert( false, "Invalid m_eTaskType: " + m_eTaskType.ToString() );
					break;
			}

			// The dialog must return an existing file at an existing path, and RestoreDirectory
			// puts the process current directory back after it closes, so relative paths resolved
			// later are unaffected.
			openFileDlg.AddExtension = false;
			openFileDlg.CheckFileExists = true;
			openFileDlg.CheckPathExists = true;
			openFileDlg.RestoreDirectory = true;

			DialogResult result = openFileDlg.ShowDialog();

			if( DialogResult.OK == result ) 
			{
				userFile = openFileDlg.FileName;
			}

			return result;
		}


		private void button_Cancel_Click( object sender, System.EventArgs e )
		{
			this.Close();
		}

		private void button_UpdateGlobalDfcPassword_Click(object sender, EventArgs e)
		{
			// The global password prompt is independent of this form and does not change the task
			// being built.
			Utilities.PromptForPassword();
		}

		/// <summary>
		/// Also called directly with null arguments from ConfigureTaskForm to sync the enabled
		/// state after restoring the check.
		/// </summary>
		private void checkBox_WinFileToUpload_CheckedChanged(object sender, EventArgs e)
		{
			bool isChecked = checkBox_WinFileToUpload.Checked;
			// Only the text box and label follow the check; the browse button stays enabled.
			textBox_PcFilepath.Enabled = isChecked;
			label_WinFileToUpload.Enabled = isChecked;

			// Persist it for next time it's displayed
			PersistData.UploadWinFileChecked = isChecked;
		}

		/// <summary>
		/// Mirror of the Windows handler for the Mac controls, also called directly from
		/// ConfigureTaskForm.
		/// </summary>
		private void checkBox_MacFileToUpload_CheckedChanged(object sender, EventArgs e)
		{
			bool isChecked = checkBox_MacFileToUpload.Checked;
			textBox_MacFilepath.Enabled = isChecked;
			label_MacFileToUpload.Enabled = isChecked;

			// Persist it for next time it's displayed
			PersistData.UploadMacFileChecked = isChecked;
		}
	}
}
