/*
 * Checks the task scripts written by the status-update toolbar button and by the automatic-update
 * dialog. Each test starts from the empty core that CoreTest prepares and presses buttons by name.
 * Modal dialogs are answered through Answering or Accepting. The test then compares the script
 * file's text exactly, so the order and the running numbers of the REMCOPY and REMEXEC lines both
 * matter.
 */
using System;
using System.IO;
using System.Windows.Forms;
using LANDesk.ManagementSuite.Obvilix;
using Xunit;

namespace Tests
{
	public class AutoAndStatusTaskTests : CoreTest
	{
		[Fact]
		public void DeployStatusUpdateButtonWritesItsTaskThroughMiniscanDialog()
		{
			// OpenTool clears the registration request, so the only dialog that Answering sees is
			// the one the button opens.
			DeepFreezePlugin tool = OpenTool();
			// The toolbar is a private field, read by reflection; the click is raised through the
			// protected OnButtonClick for Buttons[10].
			ToolBar toolBar = Field<ToolBar>(tool, "toolBar1");
			string suggested = null;

			var seen = Answering(form =>
			{
				// The name is read before Create is pressed; the first start already wrote a task
				// named "deploy status update", so the suggestion gets " 2".
				suggested = Control<TextBox>(form, "m_TaskName_Textbox").Text;
				Click(form, "m_CreateTask_Button");
			}, () => Raise(toolBar, "OnButtonClick", new ToolBarButtonClickEventArgs(toolBar.Buttons[10])));

			// Describe reports a form that is not a message box by its type name, so this list
			// holds exactly one non-message dialog.
			Assert.Equal(new[] { "MiniscanDialog" }, seen);
			Assert.Equal("deploy status update 2", suggested);
			Assert.Equal(
				"[MACHINES]\r\n" +
				"REMCOPY0=\\\\" + System.Net.Dns.GetHostName() + "\\ldlogon\\DFStatusUpdate.exe, %LDMS_CLIENT_DIR%\\DFStatusUpdate.exe\r\n" +
				"REMEXEC1=<qt/>%LDMS_CLIENT_DIR%\\DFStatusUpdate.exe<qt/>\r\n",
				Script("deploy status update 2.statusdeploy"));
			// The new task is listed with image index 10, the same as the default status-update
			// task.
			Assert.Contains("deploy status update 2#10", ListedTasks(tool));
		}

		[Fact]
		public void AutoTaskDlgWritesTheEditedCommandTheFilesAndNoRestart()
		{
			AutoTaskDlg dlg = new AutoTaskDlg();
			dlg.Show();
			string installer = "/root/pkgs/setup.msi";  // as Mono's file dialog gives it
			// The second column holds the command that GetRemexecCmd builds; for an .msi it is the
			// text asserted as shown, ending in "/quiet" and two spaces.
			dlg.m_InstallFilesListview.Items.Add(new ListViewItem(new[] { installer, Utilities.GetRemexecCmd(installer) }));
			dlg.m_AdditionalFilesListbox.Items.Add(@"C:\pkgs\a.cfg");
			dlg.m_AdditionalFilesListbox.Items.Add(@"C:\pkgs\b.dat");
			// With no restart checked, the script ends with the installer's own command and has no
			// restart lines; compare the next test.
			Control<CheckBox>(dlg, "m_NoReboot_Checkbox").Checked = true;
			string shown = null;

			// Double-clicking the list opens EditCmdLineDlg; the answer records its text, replaces
			// it and presses OK.
			Answering(form =>
			{
				EditCmdLineDlg edit = (EditCmdLineDlg)form;
				shown = edit.m_Cmdline.Text;
				edit.m_Cmdline.Text = "msiexec /i <qt/>%LDMS_CLIENT_DIR%\\DFAutoTask\\setup.msi<qt/> /qn";
				Click(edit, "m_OK_Button");
			}, () => Raise(dlg.m_InstallFilesListview, "OnDoubleClick", EventArgs.Empty));
			// On success button1 disposes the dialog, which is checked below.
			Click(dlg, "button1");

			Assert.Equal("msiexec /i <qt/>%LDMS_CLIENT_DIR%\\DFAutoTask\\setup.msi<qt/> /quiet  ", shown);
			Assert.True(dlg.IsDisposed);
			// Order: an ldk.exe run, then copies of the installer and of each additional file in
			// list order, each into DFAutoTask by file name. A second ldk.exe run and the edited
			// command follow. Numbering runs 0 to 5 across both kinds.
			Assert.Equal(
				"[MACHINES]\r\n" +
				"REMEXEC0=ldk.exe %E9A9B782DF4E% {2B57166A-2775-4e8b-BFBA-538A2B1B1DAD}\r\n" +
				"REMCOPY1=/root/pkgs/setup.msi, %LDMS_CLIENT_DIR%\\DFAutoTask\\setup.msi\r\n" +
				"REMCOPY2=C:\\pkgs\\a.cfg, %LDMS_CLIENT_DIR%\\DFAutoTask\\a.cfg\r\n" +
				"REMCOPY3=C:\\pkgs\\b.dat, %LDMS_CLIENT_DIR%\\DFAutoTask\\b.dat\r\n" +
				"REMEXEC4=ldk.exe %E9A9B782DF4E% {412936B6-BBA2-4666-993B-39FFF5B0AEBC}\r\n" +
				"REMEXEC5=msiexec /i <qt/>%LDMS_CLIENT_DIR%\\DFAutoTask\\setup.msi<qt/> /qn\r\n",
				Script("automatic update.autoupdate"));
		}

		[Fact]
		public void AutoTaskDlgRestartsTheClientUnlessTheInstallerDoes()
		{
			AutoTaskDlg dlg = new AutoTaskDlg();
			dlg.Show();
			dlg.m_InstallFilesListview.Items.Add(new ListViewItem(new[] { @"C:\pkgs\setup.exe", "<qt/>setup.exe<qt/>" }));

			Click(dlg, "button1");

			Assert.EndsWith(
				"REMEXEC3=<qt/>setup.exe<qt/>\r\n" +
				"REMCOPY4=%DTMDIR%\\FarReboot.exe, %LDMS_CLIENT_DIR%\\FarReboot.exe\r\n" +
				"REMEXEC5=<qt/>%LDMS_CLIENT_DIR%\\FarReboot.exe<qt/>\r\n",
				Script("automatic update.autoupdate"));
		}

		[Fact]
		public void AutoTaskDlgRefusesCreateTaskWithoutAnInstaller()
		{
			AutoTaskDlg dlg = new AutoTaskDlg();
			dlg.Show();

			// An empty install list is refused with a message box, whose OK button Accepting
			// presses.
			var seen = Accepting(() => Click(dlg, "button1"));

			Assert.Equal(new[] { "Error: Please add an install file to the task." }, seen);
			// A refusal leaves the dialog open and writes no script file.
			Assert.False(dlg.IsDisposed);
			Assert.False(File.Exists(TasksDir + "automatic update.autoupdate"));
		}
	}
}
