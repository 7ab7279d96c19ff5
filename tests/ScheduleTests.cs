/*
 * Schedules tasks from the tool's list through its context menu. It checks the script copied to
 * the scripts folder, the single scheduler configuration that both schedulings share, and the stop
 * at the password warning.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using LANDesk.ManagementSuite.Database;
using LANDesk.ManagementSuite.Obvilix;
using Xunit;

namespace Tests
{
	public class ScheduleTests : CoreTest
	{
		// Chooses the task in the list, then its context menu's "Schedule task".
		private static void Schedule(DeepFreezePlugin tool, string task)
		{
			ListView list = Control<ListView>(tool, "listView_DFTasks");
			// Clearing first leaves exactly the named task selected; OnPopup is raised before the
			// menu's item is clicked.
			list.SelectedItems.Clear();
			list.Items.Cast<ListViewItem>().Single(i => i.Text == task).Selected = true;
			ContextMenu menu = Field<ContextMenu>(tool, "contextMenu_DFTask");
			Raise(menu, "OnPopup", EventArgs.Empty);
			menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == "Schedule task").PerformClick();
		}

		[Fact]
		public void SchedulingCopiesTheScriptAndReusesItsConfigurationTheSecondTime()
		{
			// A stored password lets scheduling go on; the next test shows the stop without one.
			PersistData.DfcPassword = "s3cret";
			DeepFreezePlugin tool = OpenTool();

			Schedule(tool, "freeze");
			Schedule(tool, "freeze");

			// The copy is named after the task with an .INI extension and holds the same text as
			// the task script.
			Assert.Equal(Script("freeze.freeze"), File.ReadAllText(Ldmain + "scripts/freeze.INI"));
			TaskApi api = new TaskApi();
			TASK_CFG_DATA cfg;
			int configurations = 0;
			// Walks every "Execute INI Script" configuration and counts those whose parameters are
			// "freeze.ini" followed by a NUL byte.
			for (bool found = api.FindFirstTaskConfiguration("Execute INI Script", out cfg); found; found = api.FindNextTaskConfiguration(out cfg))
				configurations += Encoding.UTF8.GetString(cfg.sParams) == "freeze.ini\0" ? 1 : 0;
			// One matching configuration after two schedulings means the second reused the first.
			Assert.Equal(1, configurations);
			var selected = Regex.Matches(Output.ToString(), @"Scheduler: task (\d+) 'freeze' runs freeze.ini");
			Assert.Equal(2, selected.Count);
			// Each scheduling adds a task with its own number, and both run freeze.ini.
			Assert.NotEqual(selected[0].Groups[1].Value, selected[1].Groups[1].Value);
		}

		[Fact]
		public void SchedulingWithoutPasswordsStopsAtTheWarning()
		{
			DeepFreezePlugin tool = OpenTool();

			var seen = Accepting(() => Schedule(tool, "freeze"));

			// The warning is described by its caption and its resource text.
			Assert.Equal(new[] { "Password not set: " + ResourceMgr.GetString("Password_not_set_dlg_caption") }, seen);
			Assert.False(File.Exists(Ldmain + "scripts/freeze.INI"));
			Assert.DoesNotContain("Scheduler", Output.ToString());
		}
	}
}
