/*
 * Covers the task list and the task creation dialog. The tool writes five default scripts on first
 * start only. DFTaskConfig validates names and files before it writes a script. The Delete key
 * removes a task once its question is answered. Scripts are checked as exact text in TasksDir.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LANDesk.ManagementSuite.Obvilix;
using Xunit;

namespace Tests
{
	public class TaskTests : CoreTest
	{
		/// <summary>
		/// Windows and Mac sections are each numbered from 0; the passwords remain %...%
		/// placeholders, never stored values.
		/// </summary>
		private const string FreezeScript =
			"[MACHINES]\r\n" +
			"REMEXEC0=ldk.exe %E9A9B782DF4E% {D8723BDC-7EAE-48f4-AEC6-FC66FCAB89A6}\r\n" +
			"[MAC_MACHINES]\r\n" +
			"REMEXEC0=/Library/Application\\ Support/Obvilix/Deep\\ Freeze/CLI \\\"%17E6C704CE31%\\\"  \\\"%BC1279503BEC%\\\" bootFrozen\r\n" +
			"REMEXEC1=sudo reboot\r\n";

		[Fact]
		public void FirstStartListsTheFiveDefaultTasks()
		{
			DeepFreezePlugin tool = OpenTool();

			// Each entry is the task name, then "#" and its image index, in list order.
			Assert.Equal(new[] { "freeze#0", "thaw#1", "maintenance#2", "deploy status update#10", "remove status update#11" },
				ListedTasks(tool));
			Assert.Equal(FreezeScript, Script("freeze.freeze"));
		}

		[Fact]
		public void NextStartWritesNoDefaultTaskAgain()
		{
			// The first opening writes the defaults; after the thaw script is deleted, a second
			// opening does not write it again.
			OpenTool().Dispose();
			File.Delete(TasksDir + "thaw.thaw");

			Assert.DoesNotContain("thaw#1", ListedTasks(OpenTool()));
		}

		[Fact]
		public void CreateTaskButtonWritesAFreezeTaskWithoutThePassword()
		{
			PersistData.DfcPassword = "s3cret";
			DeepFreezePlugin tool = OpenTool();
			// "freeze 2" is suggested because the default "freeze" task exists.
			DFTaskConfig dlg = new DFTaskConfig(EDeepFreezeTaskType.freeze, tool);
			dlg.Show();
			Assert.Equal("freeze 2", Control<TextBox>(dlg, "textBox_DFTaskName").Text);
			Control<TextBox>(dlg, "textBox_DFTaskName").Text = "lab freeze";

			Click(dlg, "button_CreateDFTask");

			Assert.True(dlg.IsDisposed);
			// Even with "s3cret" stored, the script matches FreezeScript with placeholders.
			Assert.Equal(FreezeScript, Script("lab freeze.freeze"));
			// ListExistingTasks reloads the list from the tasks folder before the check.
			tool.ListExistingTasks();
			Assert.Contains("lab freeze#0", ListedTasks(tool));
		}

		[Fact]
		public void CreateTaskButtonWritesAnInstallTaskForWindowsAndMac()
		{
			// The files must exist; empty ones are enough.
			string win = Path.GetTempPath() + "DFWks.exe", mac = Path.GetTempPath() + "DFMac.pkg";
			File.WriteAllText(win, "");
			File.WriteAllText(mac, "");
			DFTaskConfig dlg = new DFTaskConfig(EDeepFreezeTaskType.install, OpenTool());
			dlg.Show();
			Control<CheckBox>(dlg, "checkBox_WinFileToUpload").Checked = true;
			Control<TextBox>(dlg, "textBox_PcFilepath").Text = win;
			Control<CheckBox>(dlg, "checkBox_MacFileToUpload").Checked = true;
			Control<TextBox>(dlg, "textBox_MacFilepath").Text = mac;

			Click(dlg, "button_CreateDFTask");

			// The script is named install.install. The Windows file is copied to the client folder
			// and run with /install; the Mac package goes to /tmp and is installed with sudo
			// installer.
			Assert.Equal(
				"[MACHINES]\r\n" +
				"REMCOPY0=" + win + ", %LDMS_CLIENT_DIR%\\DFWks.exe\r\n" +
				"REMEXEC1=<qt/>%LDMS_CLIENT_DIR%\\DFWks.exe<qt/> /install\r\n" +
				"[MAC_MACHINES]\r\n" +
				"REMCOPY0=" + mac + ", /tmp/DFMac.pkg\r\n" +
				"REMEXEC1=sudo installer -target / -pkg /tmp/DFMac.pkg\r\n",
				Script("install.install"));
			// The chosen paths are stored for the next dialog.
			Assert.Equal(win, PersistData.LastWinInstallFile);
			Assert.Equal(mac, PersistData.LastMacInstallFile);
		}

		[Fact]
		public void MacBrowseButtonOpensTheFileDialogForAPathBoxOfBlanks()
		{
			DFTaskConfig dlg = new DFTaskConfig(EDeepFreezeTaskType.install, OpenTool());
			dlg.Show();
			Control<CheckBox>(dlg, "checkBox_MacFileToUpload").Checked = true;
			Control<TextBox>(dlg, "textBox_MacFilepath").Text = "   ";

			// A path of blanks still opens the file dialog, seen as DialogForm; closing it leaves
			// the text unchanged.
			var seen = Answering(form => form.Close(), () => Click(dlg, "button_BrowseForMacFile"));

			Assert.Equal(new[] { "DialogForm" }, seen);
			Assert.Equal("   ", Control<TextBox>(dlg, "textBox_MacFilepath").Text);
		}

		[Fact]
		public void CreateTaskButtonRefusesAnInvalidOrDuplicateNameAndAMissingFile()
		{
			DeepFreezePlugin tool = OpenTool();
			DFTaskConfig freeze = new DFTaskConfig(EDeepFreezeTaskType.freeze, tool);
			freeze.Show();
			TextBox name = Control<TextBox>(freeze, "textBox_DFTaskName");
			DFTaskConfig install = new DFTaskConfig(EDeepFreezeTaskType.install, tool);
			install.Show();
			Control<CheckBox>(install, "checkBox_WinFileToUpload").Checked = true;
			Control<TextBox>(install, "textBox_PcFilepath").Text = "/nowhere/DFWks.exe";

			var seen = Accepting(() =>
			{
				name.Text = "";
				Click(freeze, "button_CreateDFTask");
				name.Text = "a/b";
				Click(freeze, "button_CreateDFTask");
				// "Thaw" is refused as a duplicate of "thaw", so the name check ignores case.
				name.Text = "Thaw";
				Click(freeze, "button_CreateDFTask");
				// A missing Windows file is refused even though the name is valid.
				Click(install, "button_CreateDFTask");
			});

			Assert.Equal(new[] {
				"Error: Please enter a task name.",
				"Error: A task name cannot contain any of the following characters: \\/:*?<>|\"",
				"Error: A task of this name already exists. Please choose another name.",
				"Error: The Windows file does not exist." }, seen);
			// Only the five default scripts remain, so none of the refusals wrote a file.
			Assert.Equal(5, Directory.GetFiles(TasksDir).Length);
			Assert.False(freeze.IsDisposed || install.IsDisposed);
		}

		[Fact]
		public void CreateTaskButtonKeepsTheDialogWhenTheScriptCannotBeWritten()
		{
			// A directory holding the script's name makes the write fail.
			Directory.CreateDirectory(TasksDir + "blocked.freeze");
			DFTaskConfig dlg = new DFTaskConfig(EDeepFreezeTaskType.freeze, OpenTool());
			dlg.Show();
			Control<TextBox>(dlg, "textBox_DFTaskName").Text = "blocked";

			Click(dlg, "button_CreateDFTask");

			// After the failed write the dialog stays open and keeps the typed name.
			Assert.False(dlg.IsDisposed);
			Assert.Equal("blocked", Control<TextBox>(dlg, "textBox_DFTaskName").Text);
		}

		[Fact]
		public void DeleteKeyDeletesTheChosenTaskAfterTheQuestion()
		{
			DeepFreezePlugin tool = OpenTool();
			ListView list = Control<ListView>(tool, "listView_DFTasks");
			list.Items.Cast<ListViewItem>().Single(i => i.Text == "thaw").Selected = true;

			var seen = Accepting(() => Raise(list, "OnKeyDown", new KeyEventArgs(Keys.Delete)));

			// The question names the task after a blank line and three spaces.
			Assert.Equal(new[] { "Delete Tasks: Delete this task?\r\n\r\n   thaw" }, seen);
			Assert.False(File.Exists(TasksDir + "thaw.thaw"));
			Assert.DoesNotContain("thaw#1", ListedTasks(tool));
		}
	}
}
