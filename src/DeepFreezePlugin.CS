using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.Diagnostics;
using System.Reflection;

using LANDesk.ManagementSuite.WinConsole.Tools;
using System.IO;
using System.Text;

using LANDesk.ManagementSuite.Database;
using LANDesk.ManagementSuite.WinConsole;



namespace LANDesk.ManagementSuite.Obvilix
{
	public class DeepFreezePlugin : LANDesk.ManagementSuite.WinConsole.Tools.ToolForm{

		private const string ldScriptsSubdir = @"scripts\";
		private const string ldScriptExt = @".INI";

		private System.Windows.Forms.ToolBar toolBar1;
		private System.Windows.Forms.ToolBarButton toolBarButton_Freeze;
		private System.Windows.Forms.ToolBarButton toolBarButton_Thaw;
		private System.Windows.Forms.ToolBarButton toolBarButton_Maint;
		private System.Windows.Forms.ImageList imageList1;

		private System.Windows.Forms.ToolBarButton sep1;
		private System.Windows.Forms.ToolBarButton sep2;
		private System.Windows.Forms.ToolBarButton toolBarButton_Delete;
		private System.Windows.Forms.ToolBarButton toolBarButton_Help;
		private System.Windows.Forms.ListView listView_DFTasks;
		private System.Windows.Forms.ContextMenu contextMenu_DFTask;

		private System.Windows.Forms.ToolBarButton toolBarButton_InstallDF;
		private System.Windows.Forms.ToolBarButton toolBarButton_UninstallDF;
		private System.Windows.Forms.ToolBarButton sep3;
		private System.Windows.Forms.ToolBarButton toolBarButton_UninstallDFLeaveSeed;
		private System.Windows.Forms.ToolBarButton toolBarButton_DFSoftwareUpdate;
		private System.Windows.Forms.ToolBarButton toolBarButton_DFConfigUpdate;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolBarButton toolBarButton_UninstallMiniscan;
		private System.Windows.Forms.ToolBarButton toolBarButton_InstallMiniscan;
		private System.Windows.Forms.ToolBarButton toolBarButton_AutoTask;

		public DeepFreezePlugin ()
		{
			InitializeComponent();

			this.Text = ResourceMgr.GetString("DFPlugin_title");
			
			toolBarButton_Freeze.ToolTipText = ResourceMgr.GetString("FreezeButton_tt");
			toolBarButton_Thaw.ToolTipText = ResourceMgr.GetString("ThawButton_tt");
			toolBarButton_Maint.ToolTipText = ResourceMgr.GetString("MainButton_tt");
			toolBarButton_InstallDF.ToolTipText = ResourceMgr.GetString("InstallDFButton_tt");
			toolBarButton_UninstallDF.ToolTipText = ResourceMgr.GetString("UninstallDFButton_tt");
			toolBarButton_UninstallDFLeaveSeed.ToolTipText = 
				ResourceMgr.GetString("UninstallLeaveSeedButton_tt");
			toolBarButton_DFSoftwareUpdate.ToolTipText = ResourceMgr.GetString("DFSoftwareUpdateButton_tt");
			toolBarButton_DFConfigUpdate.ToolTipText = ResourceMgr.GetString("DFConfigUpdateButton_tt");
			toolBarButton_Delete.ToolTipText = ResourceMgr.GetString("delete_tasks");
			toolBarButton_Help.ToolTipText = ResourceMgr.GetString("Help_Toolbarbutton_tt");
			toolBarButton_InstallMiniscan.ToolTipText = "Create a Deploy Status Update Task";
			toolBarButton_UninstallMiniscan.ToolTipText = "Create a Remove Status Update Task";
			toolBarButton_AutoTask.ToolTipText = "Create an Automatic Update Task";


			if (!bHookedContextMenusNotify)
			{
				//A context menu handler is "registered" with the wincons via a 
				//simple event handler 
				Computer.AddingContextMenus += new Computer.AddContextMenusHandler(Computer_AddingContextMenus);
				bHookedContextMenusNotify = true;
			}

			// Configure the listview
			listView_DFTasks.View = View.Details;
			// Add a default column to the Listview of "Tasks"
			ColumnHeader tasksCol = new ColumnHeader();
			tasksCol.Text = ResourceMgr.GetString("tasks");
			tasksCol.Width = listView_DFTasks.Width/2;
			listView_DFTasks.Columns.Add(tasksCol);
			listView_DFTasks.Bounds = new Rectangle(new Point(10, 10), new Size(300, 200));

			string scriptsDir = Utilities.GetScriptsDir();
			if (!Directory.Exists(scriptsDir))
			{
				try
				{
					Directory.CreateDirectory(scriptsDir);
				}
				catch
				{
					string msg = ResourceMgr.GetString("cant_create_task_dir_dlg_caption") + scriptsDir;
					string title = ResourceMgr.GetString("error_dlg_title");
					MessageBox.Show(msg, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}

			// if this flag has not been set, and there wasn't an error creating the directory,
			//   create any default tasks that do not exist.
			if (PersistData.InitialTasksCreated == false && Directory.Exists(scriptsDir))
			{
				int numIniAlreadyExist;

				// freeze task
				string freezeScriptname = DFTask.SuggestScriptname
					(EDeepFreezeTaskType.freeze, out numIniAlreadyExist);
				if (numIniAlreadyExist == 0)
				{
					DFTask dft = new DFTask(EDeepFreezeTaskType.freeze, scriptsDir, freezeScriptname);
					dft.CreateTask();
				}

				// thaw task
				string thawScriptname = DFTask.SuggestScriptname
					(EDeepFreezeTaskType.thaw, out numIniAlreadyExist);
				if (numIniAlreadyExist == 0)
				{
					DFTask dft = new DFTask(EDeepFreezeTaskType.thaw, scriptsDir, thawScriptname);
					dft.CreateTask();
				}

				// maint task
				string maintScriptname = DFTask.SuggestScriptname
					(EDeepFreezeTaskType.maint, out numIniAlreadyExist);
				if (numIniAlreadyExist == 0)
				{
					DFTask dft = new DFTask(EDeepFreezeTaskType.maint, scriptsDir, maintScriptname);
					dft.CreateTask();
				}

				// Deploy Status Update
				string miniscanInstallScriptname = DFTask.SuggestScriptname
					(EDeepFreezeTaskType.miniscanInstall, out numIniAlreadyExist);
				if (numIniAlreadyExist == 0)
				{
					DFTask dft = new DFTask(EDeepFreezeTaskType.miniscanInstall, scriptsDir, miniscanInstallScriptname);
					dft.CreateTask();
				}

				// Remove Status Update
				string miniscanUninstallScriptname = DFTask.SuggestScriptname
					(EDeepFreezeTaskType.miniscanUninstall, out numIniAlreadyExist);
				if (numIniAlreadyExist == 0)
				{
					DFTask dft = new DFTask(EDeepFreezeTaskType.miniscanUninstall, scriptsDir, miniscanUninstallScriptname);
					dft.CreateTask();
				}


				PersistData.InitialTasksCreated = true;
			}

			// add all existing scripts to the listview
			ListExistingTasks();

			// initially set delete disabled
			toolBarButton_Delete.Enabled = false;

			// handle registration
			DoPerformRegistration();
		}

		//This is how the context menu handler is registered.
		private void Computer_AddingContextMenus(object sender, WinConsoleContextMenu menu)
		{

		    ArrayList subMenuItemList = new ArrayList();
			subMenuItemList.Add( new WinConsoleMenuItem(ResourceMgr.GetMenuString("sub_menu_item__freeze"),
				new EventHandler(HandleContextFunction_Freeze), false, true, false, false));
			subMenuItemList.Add( new WinConsoleMenuItem(ResourceMgr.GetMenuString("sub_menu_item__thaw"),
				new EventHandler(HandleContextFunction_Thaw), false, true, false, false));
			subMenuItemList.Add( new WinConsoleMenuItem(ResourceMgr.GetMenuString("sub_menu_item__maint"),
				new EventHandler(HandleContextFunction_Maint), false, true, false, false));
			subMenuItemList.Add( new WinConsoleMenuItem(ResourceMgr.GetMenuString("sep"),
				new EventHandler(HandleContextSeparator), false, true, false, false));
			subMenuItemList.Add( new WinConsoleMenuItem(ResourceMgr.GetMenuString("sub_menu_item__UpdateDfcPw"),
				new EventHandler(HandleContextFunction_UpdateDfcPw), false, true, false, false));

			MenuItem [] subMenuItems=new MenuItem[subMenuItemList.Count];
			for (int index = 0; index < subMenuItemList.Count; index++)
			{
				subMenuItems[index] = (System.Windows.Forms.MenuItem) subMenuItemList[index];
			}

			menu.Add( ResourceMgr.GetMenuString("sep"),
				new EventHandler(HandleContextSeparator) );
			menu.Add( ResourceMgr.GetMenuString("obvilix_context_menu_label"), subMenuItems);
			menu.Add( ResourceMgr.GetMenuString("sep"),
				new EventHandler(HandleContextSeparator) );

		}

		// handler for the separator entries of the context menu; does nothing
		public static void HandleContextSeparator(object sender, System.EventArgs e)
		{
		}

		private enum EOSValidity { invalid, WindowsValid, WindowsInvalid, MacOsValid, MacOsInvalid};

		// determine if the OS version can use the necessary classes
		private EOSValidity CheckOS(ref Computer c)
		{
			EOSValidity eOSValidity = EOSValidity.invalid;

			string csOS = c.OperatingSystemName;
			uint uiBuild = c.OperatingSystemBuild;
			string csVersion = c.OperatingSystemVersion;

			// presume anything with "win" or "mic" isn't OSX

			if (eOSValidity == EOSValidity.invalid)
			{
				if (csOS.ToLower().StartsWith("mic") || csOS.ToLower().StartsWith("win"))
				{
					string [] pieces = csVersion.Split( new Char [] {'.'} );
					if (pieces.Length >= 2)
					{
						// OS numbers are like  <Major>.<Minor> [ .<Build> ]
						// we need 4.0 or later
						int major = int.Parse(pieces[0]);
						int minor = int.Parse(pieces[1]);
						if (major >= 4 && minor >= 0)
							eOSValidity = EOSValidity.WindowsValid;
						else
							eOSValidity = EOSValidity.WindowsInvalid;
					}
				}
			}

			// mac versions must be 10.3 or later

			if (eOSValidity == EOSValidity.invalid)
			{
				if (csOS.ToLower().StartsWith("mac"))
				{
					string [] pieces = csVersion.Split( new Char [] {'.'} );
					if (pieces.Length >= 2)
					{
						// OS numbers are like  <Major>.<Minor> [ .<Build> ]
						// we need 10.3 or later
						int major = int.Parse(pieces[0]);
						int minor = int.Parse(pieces[1]);
						if (major > 10 || (major == 10 && minor >= 3))
							eOSValidity = EOSValidity.MacOsValid;
						else if (major > 0 && major <= 10)
							eOSValidity = EOSValidity.MacOsInvalid;
					}
				}
			}


			return eOSValidity;
		}

		private void DisplayBadOsForCmdMessage(EDeepFreezeTaskType eTaskType, EOSValidity eOSOK)
		{
			if (eTaskType == EDeepFreezeTaskType.maint && eOSOK == EOSValidity.MacOsValid)
			{
				MessageBox.Show(ResourceMgr.GetString("bad_context_cmd_for_mac_dlg__text"),
					ResourceMgr.GetString("error_dlg_title"),
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			else
			{
				MessageBox.Show(ResourceMgr.GetString("bad_os_for_context_cmd_dlg__text"),
					ResourceMgr.GetString("error_dlg_title"),
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}


		// ensure that a password for the right OS is set. if not, put dialog up
		//    return false if the task cannot be performed
		private bool bCheckPasswordsAndOS(EOSValidity osOk, EDeepFreezeTaskType task)
		{
			bool bTaskOk = true;

			bool bDfcPwSet, bMacPwSet;
			checkIfPasswordsSet(out bDfcPwSet, out bMacPwSet);


			// do context menus need password check?
			if (osOk == EOSValidity.WindowsValid)
			{
				// Check if DFC password was set
				if (!bDfcPwSet)
				{
					MessageBox.Show(ResourceMgr.GetString("dfc_password_not_set_dlg_text"),
						ResourceMgr.GetString("warning_dlg_title"),
						MessageBoxButtons.OK, MessageBoxIcon.Warning);

					bTaskOk = false;
				}
			}
			else if (osOk == EOSValidity.MacOsValid)
			{
				// make sure a task involving an mac os is passed
				if (task == EDeepFreezeTaskType.maint)
				{
					DisplayBadOsForCmdMessage(task, osOk);
					bTaskOk = false;
				}
				else
				{
					if (! bMacPwSet)
					{
						// specialized message if OS checks out
						MessageBox.Show(ResourceMgr.GetString("mac_password_not_set_dlg_text"),
							ResourceMgr.GetString("warning_dlg_title"),
							MessageBoxButtons.OK, MessageBoxIcon.Warning);
						bTaskOk = false;
					}
				}
			}
			else
			{
				// unsupported
				DisplayBadOsForCmdMessage(task, osOk);
				bTaskOk = false;
			}

			return bTaskOk;
		}

		private void ExecuteShutdownReboot(string cmd, string parameters, Computer c, bool bReboot)
		{
			ShutdownRebootForm.Go(c, ShutdownReboot.CommandType.Program, cmd, parameters);

			if (bReboot)
			{
				ShutdownRebootForm.Go(c, ShutdownReboot.CommandType.Reboot, null, null);
			}
		}


		private void HandleContextFunction_Freeze (object sender, System.EventArgs e)
		{
			WinconsoleEventArgs wce = e as WinconsoleEventArgs;
			if (wce == null || wce.bFirstHandler == false || wce.Nodes == null)
				return;

			Computer c = wce.Nodes[0] as Computer;
			EOSValidity osOk = CheckOS(ref c);
			string cmd, param;

			bool bPwOk = bCheckPasswordsAndOS(osOk, EDeepFreezeTaskType.freeze);

			if (bPwOk)
			{
				if (osOk == EOSValidity.WindowsValid)
				{
					try
					{
						ExecuteShutdownReboot(Utilities.GetDfcCommand(),
							Utilities.GetDfcFreezeCmd(PersistData.DfcPassword, false), c, false);
					}
					catch
					{
						MessageBox.Show("Error retrieving Deep Freeze Password", ResourceMgr.GetString("error_dlg_title"),
							MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
				else if (osOk == EOSValidity.MacOsValid)
				{
					try
					{
						Utilities.GetMacFreezeContextCommand(PersistData.DfMacUsername, PersistData.DfMacPassword,
							out cmd, out param);
						ExecuteShutdownReboot(cmd, param, c, false);
					}
					catch
					{
						MessageBox.Show("Error retrieving DFMac Username/Password", ResourceMgr.GetString("error_dlg_title"),
							MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
				else
				{
					DisplayBadOsForCmdMessage(EDeepFreezeTaskType.thaw, osOk);
				}

			}
		}

		private void HandleContextFunction_Thaw (object sender, System.EventArgs e)
		{
			WinconsoleEventArgs wce = e as WinconsoleEventArgs;
			if (wce == null || wce.bFirstHandler == false || wce.Nodes == null)
				return;

			Computer c = wce.Nodes[0] as Computer;
			EOSValidity osOk = CheckOS(ref c);
			string cmd, param;

			bool bPwOk = bCheckPasswordsAndOS(osOk, EDeepFreezeTaskType.thaw);

			if (bPwOk)
			{
				if (osOk == EOSValidity.WindowsValid)
				{
					try
					{
						ExecuteShutdownReboot(Utilities.GetDfcCommand(),
							Utilities.GetDfcThawCmd(PersistData.DfcPassword, false), c, false);
					}
					catch
					{
						MessageBox.Show("Error retrieving Deep Freeze Password", ResourceMgr.GetString("error_dlg_title"),
							MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
				else if (osOk == EOSValidity.MacOsValid)
				{
					try
					{
						Utilities.GetMacThawContextCommand(PersistData.DfMacUsername,
							PersistData.DfMacPassword,
							out cmd, out param);
						ExecuteShutdownReboot(cmd, param, c, false);
					}
					catch
					{
						MessageBox.Show("Error retrieving DFMac Username/Password", ResourceMgr.GetString("error_dlg_title"),
							MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
				else
				{
					DisplayBadOsForCmdMessage(EDeepFreezeTaskType.thaw, osOk);
				}

			}
		}

		private void HandleContextFunction_Maint (object sender, System.EventArgs e)
		{
			WinconsoleEventArgs wce = e as WinconsoleEventArgs;
			if (wce == null || wce.bFirstHandler == false || wce.Nodes == null)
				return;

			Computer c = wce.Nodes[0] as Computer;
			EOSValidity osOk = CheckOS(ref c);
			bool bPwOk = bCheckPasswordsAndOS(osOk, EDeepFreezeTaskType.maint);

			if (bPwOk)
			{
				if (osOk == EOSValidity.WindowsValid)
				{
					try
					{
						ExecuteShutdownReboot(Utilities.GetDfcCommand(),
							Utilities.GetDfcMaintCmd(PersistData.DfcPassword, false), c, false);
					}
					catch
					{
						MessageBox.Show("Error retrieving Deep Freeze Password", ResourceMgr.GetString("error_dlg_title"),
							MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
				else
				{
					DisplayBadOsForCmdMessage(EDeepFreezeTaskType.maint, osOk);
				}
			}
		}

		public static void HandleContextFunction_UpdateDfcPw(object sender, System.EventArgs e)
		{
			Utilities.PromptForPassword();
		}

		public static void HandleSampleContextFunction(object sender, System.EventArgs e)
		{
			WinconsoleEventArgs we = e as WinconsoleEventArgs;

			try
			{
				Trace.WriteLine("(((");

				ResourceManager myRes = new ResourceManager("DeepFreezePlugin.DFResources", Assembly.GetExecutingAssembly());
				string deepfreeze = myRes.GetString("deepfreeze");
				Trace.WriteLine("GetString(deepfreeze) returned: " + deepfreeze );
				Trace.WriteLine(")))" );
			}
			catch (Exception exc)
			{
				Trace.WriteLine("in GetString(), got exception: " + exc.ToString());
			}

			if (we == null || we.bFirstHandler == false || we.Nodes == null)
				return;

			if (we.Nodes.Count == 1)
				MessageBox.Show("The Computer " + we.Nodes[0].Name + " was selected and passed to the pluggin");
			else
				MessageBox.Show( we.Nodes.Count + " were selected and passed to the menu handler");
		}



		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DeepFreezePlugin));
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			this.toolBarButton_Freeze = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton_Thaw = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton_Maint = new System.Windows.Forms.ToolBarButton();
			this.sep1 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton_InstallDF = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton_UninstallDF = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton_UninstallDFLeaveSeed = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton_DFSoftwareUpdate = new System.Windows.Forms.ToolBarButton();
			this.sep2 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton_DFConfigUpdate = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton_InstallMiniscan = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton_UninstallMiniscan = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton_AutoTask = new System.Windows.Forms.ToolBarButton();
			this.sep3 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton_Delete = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton_Help = new System.Windows.Forms.ToolBarButton();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.listView_DFTasks = new System.Windows.Forms.ListView();
			this.contextMenu_DFTask = new System.Windows.Forms.ContextMenu();
			this.SuspendLayout();
			// 
			// toolBar1
			// 
			this.toolBar1.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																						this.toolBarButton_Freeze,
																						this.toolBarButton_Thaw,
																						this.toolBarButton_Maint,
																						this.sep1,
																						this.toolBarButton_InstallDF,
																						this.toolBarButton_UninstallDF,
																						this.toolBarButton_UninstallDFLeaveSeed,
																						this.toolBarButton_DFSoftwareUpdate,
																						this.sep2,
																						this.toolBarButton_DFConfigUpdate,
																						this.toolBarButton_InstallMiniscan,
																						this.toolBarButton_UninstallMiniscan,
																						this.toolBarButton_AutoTask,
																						this.sep3,
																						this.toolBarButton_Delete,
																						this.toolBarButton_Help});
			this.toolBar1.DropDownArrows = true;
			this.toolBar1.ImageList = this.imageList1;
			this.toolBar1.Location = new System.Drawing.Point(0, 0);
			this.toolBar1.Name = "toolBar1";
			this.toolBar1.ShowToolTips = true;
			this.toolBar1.Size = new System.Drawing.Size(504, 28);
			this.toolBar1.TabIndex = 0;
			this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
			// 
			// toolBarButton_Freeze
			// 
			this.toolBarButton_Freeze.ImageIndex = 0;
			// 
			// toolBarButton_Thaw
			// 
			this.toolBarButton_Thaw.ImageIndex = 1;
			// 
			// toolBarButton_Maint
			// 
			this.toolBarButton_Maint.ImageIndex = 2;
			// 
			// sep1
			// 
			this.sep1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarButton_InstallDF
			// 
			this.toolBarButton_InstallDF.ImageIndex = 3;
			// 
			// toolBarButton_UninstallDF
			// 
			this.toolBarButton_UninstallDF.ImageIndex = 4;
			// 
			// toolBarButton_UninstallDFLeaveSeed
			// 
			this.toolBarButton_UninstallDFLeaveSeed.ImageIndex = 5;
			// 
			// toolBarButton_DFSoftwareUpdate
			// 
			this.toolBarButton_DFSoftwareUpdate.ImageIndex = 6;
			// 
			// sep2
			// 
			this.sep2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarButton_DFConfigUpdate
			// 
			this.toolBarButton_DFConfigUpdate.ImageIndex = 7;
			// 
			// toolBarButton_InstallMiniscan
			// 
			this.toolBarButton_InstallMiniscan.ImageIndex = 10;
			// 
			// toolBarButton_UninstallMiniscan
			// 
			this.toolBarButton_UninstallMiniscan.ImageIndex = 11;
			// 
			// toolBarButton_AutoTask
			// 
			this.toolBarButton_AutoTask.ImageIndex = 12;
			// 
			// sep3
			// 
			this.sep3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarButton_Delete
			// 
			this.toolBarButton_Delete.ImageIndex = 8;
			// 
			// toolBarButton_Help
			// 
			this.toolBarButton_Help.ImageIndex = 9;
			// 
			// imageList1
			// 
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Magenta;
			// 
			// listView_DFTasks
			// 
			this.listView_DFTasks.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView_DFTasks.Location = new System.Drawing.Point(0, 28);
			this.listView_DFTasks.Name = "listView_DFTasks";
			this.listView_DFTasks.Size = new System.Drawing.Size(504, 226);
			this.listView_DFTasks.SmallImageList = this.imageList1;
			this.listView_DFTasks.TabIndex = 1;
			this.listView_DFTasks.View = System.Windows.Forms.View.Details;
			this.listView_DFTasks.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listView_DFTasks_KeyDown);
			this.listView_DFTasks.DoubleClick += new System.EventHandler(this.listView_DFTasks_DoubleClick);
			this.listView_DFTasks.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listView_DFTasks_MouseUp);
			this.listView_DFTasks.SelectedIndexChanged += new System.EventHandler(this.listView_DFTasks_SelectedIndexChanged);
			// 
			// contextMenu_DFTask
			// 
			this.contextMenu_DFTask.Popup += new System.EventHandler(this.contextMenu_DFTask_Popup);
			// 
			// DeepFreezePlugin
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(504, 254);
			this.Controls.Add(this.listView_DFTasks);
			this.Controls.Add(this.toolBar1);
			this.Name = "DeepFreezePlugin";
			this.Text = "Deep Freeze Manager";
			this.ResumeLayout(false);

		}
		#region Class Disposal Implementation
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			DFTaskConfig dlg = null;
			MiniscanDialog miniscanDlg = null;

			switch(toolBar1.Buttons.IndexOf(e.Button))
			{
				case 0:   // freeze
					dlg = new DFTaskConfig(EDeepFreezeTaskType.freeze, this);
					dlg.ShowDialog();
					ListExistingTasks();
					break;

				case 1:   // thaw
					dlg = new DFTaskConfig(EDeepFreezeTaskType.thaw, this);
					dlg.ShowDialog();
					ListExistingTasks();
					break;

				case 2:   // maint
					dlg = new DFTaskConfig(EDeepFreezeTaskType.maint, this);
					dlg.ShowDialog();
					ListExistingTasks();
					break;

					// install consoles
				case 4:
					dlg = new DFTaskConfig(EDeepFreezeTaskType.install, this);
					dlg.ShowDialog();
					ListExistingTasks();
					break;
					
				case 5:
					dlg = new DFTaskConfig(EDeepFreezeTaskType.uninstall, this);
					dlg.ShowDialog();
					ListExistingTasks();
					break;

				case 6:
					dlg = new DFTaskConfig(EDeepFreezeTaskType.uninstall_leave_seed, this);
					dlg.ShowDialog();
					ListExistingTasks();
					break;
				
				case 7:
					dlg = new DFTaskConfig(EDeepFreezeTaskType.upgrade, this);
					dlg.ShowDialog();
					ListExistingTasks();
					break;
				
				case 9:
					dlg = new DFTaskConfig(EDeepFreezeTaskType.update, this);
					dlg.ShowDialog();
					ListExistingTasks();
					break;

				// Miniscan
				case 10:
					miniscanDlg = new MiniscanDialog(EDeepFreezeTaskType.miniscanInstall);
					miniscanDlg.ShowDialog();
					ListExistingTasks();
					break;

				case 11:
					miniscanDlg = new MiniscanDialog(EDeepFreezeTaskType.miniscanUninstall);
					miniscanDlg.ShowDialog();
					ListExistingTasks();
					break;
				case 12:
					AutoTaskDlg autoTaskDlg = new AutoTaskDlg();
					autoTaskDlg.ShowDialog();
					ListExistingTasks();	
					break;

				case 14:  // Delete
					DeleteSelectedTasks(listView_DFTasks.SelectedItems);
					ListExistingTasks();
					break;

				case 3:
				case 8:
				case 13:
				default:
					break;

				case 15:  // Help
					Help.ShowHelp(this, Utilities.GetHelpFilePath());
					break;

			}
		} 

		private void DeleteSelectedTasks(ListView.SelectedListViewItemCollection selectedTasks)
		{
			string msgboxtext = "";
			int numItemsToDelete = selectedTasks.Count;

			if (numItemsToDelete == 1)
			{
				msgboxtext = ResourceMgr.GetString("delete_header_singular") + "\r\n\r\n";
				msgboxtext += "   ";
				msgboxtext += selectedTasks[0].Text;
			}
			else if (numItemsToDelete > 1)		// substitute plural message
			{
				msgboxtext = ResourceMgr.GetString("delete_header_plural") + "\r\n\r\n";
				for (int index=0; index<numItemsToDelete; index++)
				{
					msgboxtext += "   ";
					msgboxtext += selectedTasks[index].Text;
					msgboxtext += "\r\n";
				}
			}

			if (numItemsToDelete > 0)
			{
				// user chooses whether or not to delete files
				DialogResult result = MessageBox.Show(msgboxtext, 
                    ResourceMgr.GetString("delete_tasks"),
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question);

				// delete selected files
				string ScriptsDir = Utilities.GetScriptsDir();
				if (DialogResult.Yes == result)
				{
					for (int index=0; index<numItemsToDelete; index++)
					{
						ListViewItem iter = selectedTasks[index];
						string filename = iter.Tag as string;
						string fullpath = ScriptsDir + @"\" + filename;
						try
						{
							File.Delete(fullpath);
						}
						catch(Exception)
						{
							MessageBox.Show(ResourceMgr.GetString("error_deleting_file_mb_text"),
								ResourceMgr.GetString("error_dlg_title"),
								MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					}
				}
			}
		}

		private void listView_DFTasks_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if ((e.Button == MouseButtons.Right) && (listView_DFTasks.SelectedItems.Count > 0))
			{
				contextMenu_DFTask.Show(this.listView_DFTasks, new Point(e.X, e.Y));
			}
		}

		private void contextMenu_DFTask_Popup(object sender, System.EventArgs e)
		{
			contextMenu_DFTask.MenuItems.Clear();

			// "Schedule task" exists if 1 and only 1 item was selected
			if (listView_DFTasks.SelectedItems.Count == 1)
			{
				MenuItem menuitemSched = new MenuItem(ResourceMgr.GetString("task_context_menu__schedule_task"));
				menuitemSched.Click += new EventHandler(this.menuItemSched_Click);
				this.contextMenu_DFTask.MenuItems.Add(menuitemSched);

				MenuItem menuitemSep1 = new MenuItem(ResourceMgr.GetString("sep"));
				this.contextMenu_DFTask.MenuItems.Add(menuitemSep1);

				// "Edit ScriptName.ini" exists if 1 and only 1 item was selected
				MenuItem menuitemEdit = new MenuItem(ResourceMgr.GetString("task_context_menu__edit_task"));
				menuitemEdit.Click += new EventHandler(this.menuItemEdit_Click);
				this.contextMenu_DFTask.MenuItems.Add(menuitemEdit);

				// "Upgrade DFC Password"
				MenuItem menuitemUpdatePw = 
					new MenuItem(ResourceMgr.GetString("task_context_menu__update_dfc_pw"));
				menuitemUpdatePw.Click += new EventHandler(this.menuItemUpdatePw_Click);
				this.contextMenu_DFTask.MenuItems.Add(menuitemUpdatePw);
			}

			// "Delete" exists if 1 or more items were selected
			MenuItem menuitemDelete = new MenuItem(ResourceMgr.GetString("task_context_menu__delete_task"));
			menuitemDelete.Click += new EventHandler(this.menuItemDelete_Click);
			this.contextMenu_DFTask.MenuItems.Add(menuitemDelete);
		}

		private void checkIfPasswordsSet (out bool bDfcPwSet, out bool bMacPwSet)
		{
			try
			{
				string str;

				// Check if DFC password was set
				str = PersistData.DfcPassword;
				bDfcPwSet = (str != null && str.Length > 0);

				// Check if DFMac password was set
				str = PersistData.DfMacPassword;
				string strUser = PersistData.DfMacUsername;
				bMacPwSet = (str != null && str.Length > 0 &&
					strUser != null && strUser.Length > 0);
			}
			catch
			{
				bDfcPwSet = false;
				bMacPwSet = false;
				MessageBox.Show("Error retrieving Deep Freeze Passwords", ResourceMgr.GetString("error_dlg_title"),
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void menuItemSched_Click(object sender, System.EventArgs e)
		{
			if (listView_DFTasks.SelectedItems.Count == 1)
			{
				string scheduleableTaskName;
				string tagsuffix = Path.GetExtension(listView_DFTasks.SelectedItems[0].Tag as string);
				EDeepFreezeTaskType eTaskType = DFTask.GetTaskTypeFromSuffix(tagsuffix);

				// get whether DF passwords are set
				bool bDfcPwSet, bMacPwSet;
				checkIfPasswordsSet(out bDfcPwSet, out bMacPwSet);

				// for the commands that need a pw, put up dialog if the needed password isn't set
				switch(eTaskType)
				{
					case EDeepFreezeTaskType.freeze:
					case EDeepFreezeTaskType.thaw:
						if (bDfcPwSet==false && bMacPwSet==false)
						{
							MessageBox.Show(
								ResourceMgr.GetString("Password_not_set_dlg_caption"),
								ResourceMgr.GetString("Password_not_set_dlg_title"),
								MessageBoxButtons.OK, MessageBoxIcon.Warning);
							return;
						}
						break;
					case EDeepFreezeTaskType.maint:
					case EDeepFreezeTaskType.upgrade:
					case EDeepFreezeTaskType.update:
					case EDeepFreezeTaskType.auto_update:
						// only a password that works for windows Deep Freeze is needed
						if (bDfcPwSet==false)
						{
							MessageBox.Show(
								ResourceMgr.GetString("password_not_set_dlg_caption_windows_only"),
								ResourceMgr.GetString("Password_not_set_dlg_title"),
								MessageBoxButtons.OK, MessageBoxIcon.Warning);
							return;
						}
						break;

				}

				// can proceed. make copy of ini in ldmain/scripts
				if (CopyScriptToScriptsDir(listView_DFTasks.SelectedItems[0].Tag as string, out scheduleableTaskName))
				{
					ScheduleTask(scheduleableTaskName);
				}
			}
		}

		private void menuItemEdit_Click(object sender, System.EventArgs e)
		{
			string taskfile = listView_DFTasks.SelectedItems[0].Tag as string;
			string ScriptsDir = Utilities.GetScriptsDir();
			string taskfilepath = ScriptsDir + @"\" + taskfile;

			Process.Start("notepad", "\"" + taskfilepath + "\"");
		}
		private void menuItemDelete_Click(object sender, System.EventArgs e)
		{
			DeleteSelectedTasks(listView_DFTasks.SelectedItems);
			ListExistingTasks();
		}
		private void menuItemUpdatePw_Click(object sender, System.EventArgs e)
		{
			Utilities.PromptForPassword();
		}

		private void listView_DFTasks_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// disable delete if no items are selected
			toolBarButton_Delete.Enabled = (listView_DFTasks.SelectedItems.Count > 0);
		}

		// this general function is called not only on plugin startup, but also after an operation
		// that may have added or deleted an INI file in the scripts directory.
		public void ListExistingTasks()
		{
			// clear the list
			ListView.ListViewItemCollection listItems = listView_DFTasks.Items;
			listItems.Clear();

			DirectoryInfo di = new DirectoryInfo (Utilities.GetScriptsDir() );

			// list freeze tasks
			if (di.Exists)
			{
				FileInfo[] rgFiTasks = di.GetFiles("*" + DFTask.GetSuffixFromTaskType(EDeepFreezeTaskType.freeze));
				foreach(FileInfo fi in rgFiTasks)
				{
					string displayname = fi.Name.Substring(0, fi.Name.LastIndexOf(@"."));
					string tag = fi.Name;
					ListViewItem lvitem = new ListViewItem(displayname, (int)TaskImageIndex.FreezeCmd);
					lvitem.Tag = tag;
					listView_DFTasks.Items.Add(lvitem );
				}
			}

                        // list thaw tasks
			if (di.Exists)
			{
				FileInfo[] rgFiTasks = di.GetFiles("*" + DFTask.GetSuffixFromTaskType(EDeepFreezeTaskType.thaw));
				foreach(FileInfo fi in rgFiTasks)
				{
					string displayname = fi.Name.Substring(0, fi.Name.LastIndexOf(@"."));
					string tag = fi.Name;
					ListViewItem lvitem = new ListViewItem(displayname, (int)TaskImageIndex.ThawCmd);
					lvitem.Tag = tag;
					listView_DFTasks.Items.Add(lvitem );
				}
			}

                        // list maint tasks
			if (di.Exists)
			{
				FileInfo[] rgFiTasks = di.GetFiles("*" + DFTask.GetSuffixFromTaskType(EDeepFreezeTaskType.maint));
				foreach(FileInfo fi in rgFiTasks)
				{
					string displayname = fi.Name.Substring(0, fi.Name.LastIndexOf(@"."));
					string tag = fi.Name;
					ListViewItem lvitem = new ListViewItem(displayname, (int)TaskImageIndex.MaintCmd);
					lvitem.Tag = tag;
					listView_DFTasks.Items.Add(lvitem );
				}
			}

			// list install tasks
			if (di.Exists)
			{
				FileInfo[] rgFiTasks = di.GetFiles("*" + DFTask.GetSuffixFromTaskType(EDeepFreezeTaskType.install));
				foreach(FileInfo fi in rgFiTasks)
				{
					string displayname = fi.Name.Substring(0, fi.Name.LastIndexOf(@"."));
					string tag = fi.Name;
					ListViewItem lvitem = new ListViewItem(displayname, (int)TaskImageIndex.DFInstallCmd);
					lvitem.Tag = tag;
					listView_DFTasks.Items.Add(lvitem );
				}
			}

			// list uninstall tasks
			if (di.Exists)
			{
				FileInfo[] rgFiTasks = di.GetFiles("*" + DFTask.GetSuffixFromTaskType(EDeepFreezeTaskType.uninstall));
				foreach(FileInfo fi in rgFiTasks)
				{
					string displayname = fi.Name.Substring(0, fi.Name.LastIndexOf(@"."));
					string tag = fi.Name;
					ListViewItem lvitem = new ListViewItem(displayname, (int)TaskImageIndex.DFUninstallCmd);
					lvitem.Tag = tag;
					listView_DFTasks.Items.Add(lvitem );
				}
			}

			// list uninstall leave seed tasks
			if (di.Exists)
			{
				FileInfo[] rgFiTasks = di.GetFiles("*" + DFTask.GetSuffixFromTaskType
					(EDeepFreezeTaskType.uninstall_leave_seed));
				foreach(FileInfo fi in rgFiTasks)
				{
					string displayname = fi.Name.Substring(0, fi.Name.LastIndexOf(@"."));
					string tag = fi.Name;
					ListViewItem lvitem = new ListViewItem(displayname, (int)TaskImageIndex.DFUninstallLeaveSeedCmd);
					lvitem.Tag = tag;
					listView_DFTasks.Items.Add(lvitem );
				}
			}

			// list upgrade tasks
			if (di.Exists)
			{
				FileInfo[] rgFiTasks = di.GetFiles("*" + DFTask.GetSuffixFromTaskType(EDeepFreezeTaskType.upgrade));
				foreach(FileInfo fi in rgFiTasks)
				{
					string displayname = fi.Name.Substring(0, fi.Name.LastIndexOf(@"."));
					string tag = fi.Name;
					ListViewItem lvitem = new ListViewItem(displayname, (int)TaskImageIndex.DFUpgradeCmd);
					lvitem.Tag = tag;
					listView_DFTasks.Items.Add(lvitem );
				}
			}

			// list update tasks
			if (di.Exists)
			{
				FileInfo[] rgFiTasks = di.GetFiles("*" + DFTask.GetSuffixFromTaskType(EDeepFreezeTaskType.update));
				foreach(FileInfo fi in rgFiTasks)
				{
					string displayname = fi.Name.Substring(0, fi.Name.LastIndexOf(@"."));
					string tag = fi.Name;
					ListViewItem lvitem = new ListViewItem(displayname, (int)TaskImageIndex.DFUpdateCmd);
					lvitem.Tag = tag;
					listView_DFTasks.Items.Add(lvitem );
				}
			}

			//list Miniscan Install tasks
			if (di.Exists)
			{
				FileInfo[] rgFiTasks = di.GetFiles("*" + DFTask.GetSuffixFromTaskType(EDeepFreezeTaskType.miniscanInstall));
				foreach (FileInfo fi in rgFiTasks)
				{
					string displayname = fi.Name.Substring(0, fi.Name.LastIndexOf(@"."));
					string tag = fi.Name;
					ListViewItem lvitem = new ListViewItem(displayname, (int)TaskImageIndex.MiniscanInstall);
					lvitem.Tag = tag;
					listView_DFTasks.Items.Add(lvitem);
				}
			}

			//list Miniscan uninstall tasks
			if (di.Exists)
			{
				FileInfo[] rgFiTasks = di.GetFiles("*" + DFTask.GetSuffixFromTaskType(EDeepFreezeTaskType.miniscanUninstall));
				foreach (FileInfo fi in rgFiTasks)
				{
					string displayname = fi.Name.Substring(0, fi.Name.LastIndexOf(@"."));
					string tag = fi.Name;
					ListViewItem lvitem = new ListViewItem(displayname, (int)TaskImageIndex.MiniscanUninstall);
					lvitem.Tag = tag;
					listView_DFTasks.Items.Add(lvitem);
				}
			}

			//list automatic updates
			if (di.Exists)
			{
				FileInfo[] rgFiTasks = di.GetFiles("*" + DFTask.GetSuffixFromTaskType(EDeepFreezeTaskType.auto_update));
				foreach (FileInfo fi in rgFiTasks)
				{
					string displayname = fi.Name.Substring(0, fi.Name.LastIndexOf(@"."));
					string tag = fi.Name;
					ListViewItem lvitem = new ListViewItem(displayname, (int)TaskImageIndex.AutoUpdate);
					lvitem.Tag = tag;
					listView_DFTasks.Items.Add(lvitem);
				}
			}
			// set delete as disabled
			if (listView_DFTasks.SelectedItems.Count == 0)
			{
				listView_DFTasks_SelectedIndexChanged(null, null);
			}

	}

		// copy a file from the "scripts" subdirectory of the user's data dir to
		//   the LANdesk\ldmain\scripts subdir. Throws away the path because the "schedule"
		//   window uses it to get the list of valid INIs
		internal bool CopyScriptToScriptsDir(string scriptFilename, out string scheduleableTask)
		{
			scheduleableTask = "";

			// compute schedulable taskname
			string schedid = Path.GetFileNameWithoutExtension(scriptFilename);

			// get LANdesk run dir
			string ldmain = Utilities.GetLdMainPath();

			// add scripts subdir
			string ldmain_scripts = ldmain + ldScriptsSubdir;

			// compute output filename
			string outputscript = ldmain_scripts + schedid + ldScriptExt;

			// compute input filename
			string UsersScriptsDir = Utilities.GetScriptsDir();
			string inputScript = UsersScriptsDir + @"\" + scriptFilename;

			// ok to go ahead
			try
			{
				File.Copy(inputScript, outputscript, true);
				scheduleableTask = schedid;
			}
			catch
			{
				return false;
			}

			return true;
		}
		internal int ScheduleTask(string Name)
		{
			TASK_CFG_DATA taskCfg;
			TASK_DATA data = new TASK_DATA();
			TaskApi Api = new TaskApi();

			GetTaskCfg(out taskCfg, Name);

			data.cfgid = taskCfg.cfgid;

			data.taskName = Name;

			int id = Api.AddTask(data);

			IScheduler scheduler = FormMain.GetTool(
                "LANDesk.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler.TaskSchedulerForm") as IScheduler;
			if (scheduler != null)
			{
				scheduler.SelectTask(id);
			}

			return id;
		}

		private bool GetTaskCfg(out TASK_CFG_DATA taskCfg, string Name)
		{
			TaskApi Api = new TaskApi();

			#region check for all existing 'Execute INI Scripts' tasks
			if (Api.FindFirstTaskConfiguration("Execute INI Script", out taskCfg))
			{
				do
				{
					//programs are null-terminated...
					string fullLine = Encoding.UTF8.GetString(taskCfg.sParams);
					fullLine = fullLine.Substring(0, fullLine.Length - 1);	// remove null-termination

					fullLine = RemoveScriptExtentionIfExists(fullLine);

					if (fullLine.CompareTo(Name) == 0)
						return true;
				} while(Api.FindNextTaskConfiguration(out taskCfg));
			}
			#endregion

			taskCfg = new TASK_CFG_DATA();
			taskCfg.cfgid = 0;
			taskCfg.exeid = GetExeIdn();
			taskCfg.szCfgName = Name;

			string formattedName = AddScriptExtentionIfNeeded(Name) + "=";
			taskCfg.sParams = Encoding.UTF8.GetBytes(formattedName);

			//null terminate the string
			taskCfg.sParams[taskCfg.sParams.Length - 1] = 0;

			taskCfg.cfgid = Api.AddTaskConfiguration(taskCfg);
			
			if (0 == taskCfg.cfgid)
			{
				MessageBox.Show("Failed to save Task Configuration");
				return false;
			}
			else
				return true;
		}

		private static string RemoveScriptExtentionIfExists(string scriptName)
		{
			if (scriptName.Length >= 4 && scriptName.Substring(scriptName.Length - 4, 4).ToUpper() == ldScriptExt)
				scriptName = scriptName.Substring(0, scriptName.Length - 4);
			return scriptName;
		}

		private static string AddScriptExtentionIfNeeded(string scriptName)
		{
			if (scriptName.Length <= 4 ||
				scriptName.Substring(scriptName.Length - 4, 4).ToUpper() != ldScriptExt)
				scriptName += ".ini";
			return scriptName;
		}
		private static int GetExeIdn()
		{
			TaskApi Api = new TaskApi();
			SNAPIN_DATA data;
			if (!Api.FindSnapin("Execute INI Script", out data))
			{
				Api.RegisterTaskSnapin("Execute INI Script", "CustJob.exe", "");
				if (!Api.FindSnapin("Execute INI Script", out data))
				{
					return 0;
				}
			}

			return data.exeid;
		}

		private ArrayList GetScheduledTasks(string Name)
		{
			TaskApi Api = new TaskApi();
			TASK_DATA data;
			TASK_CFG_DATA cfgData;

			ArrayList TaskList = new ArrayList();

			if (Api.FindFirstScriptTask(out data))
			{
				do
				{
					if (Api.FindTaskConfiguration(data.cfgid, out cfgData))
					{
						string fullLine = Encoding.UTF8.GetString(cfgData.sParams, 0, cfgData.sParams.Length - 1);

						if (RemoveScriptExtentionIfExists(fullLine).ToUpper() == Name.ToUpper())
						{
							TaskList.Add(data);
						}
					}
				} while (Api.FindNextScriptTask(out data));
			}

			return TaskList;
		}

		private void listView_DFTasks_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyData == Keys.Delete)
			{
				DeleteSelectedTasks(listView_DFTasks.SelectedItems);
				ListExistingTasks();
			}
			else if (e.KeyData == Keys.F5)
			{
				ListExistingTasks();
			}
		}

		private void listView_DFTasks_DoubleClick(object sender, System.EventArgs e)
		{
			menuItemSched_Click(null, null);
		}

		private static bool bHookedContextMenusNotify = false;

		private void DoPerformRegistration()
		{
			if (!Utilities.AmAdditionalConsole())
			{
				// test for the flag that says there is an unregistered DFC on
				// at least one, and the chance to skip registration was not
				// previously taken.
				if (PersistData.RegistrationNeeded)
				{
					// put up alert asking if they want to do it now or later
					PreRegistrationDlg preDlg = new PreRegistrationDlg();
					preDlg.ShowDialog();

					// register now, keep the reminder, or unset the flag
					if (preDlg.m_RegisterNowBtn.Checked)
					{
						RegistrationDlg regDlg = new RegistrationDlg();
						regDlg.ShowDialog();
						if (regDlg.m_bSuccess)
						{
							PersistData.RegistrationNeeded = false;
						}
					}
					else if (preDlg.m_RemindRegistrationBtn.Checked)
					{
						PersistData.RegistrationNeeded = true;
					}
					else
					{
						PersistData.RegistrationNeeded = false;
					}
				}
			}
		}

	}
}
