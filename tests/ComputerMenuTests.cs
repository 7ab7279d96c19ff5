/*
 * Drives the console's right-click menu for a single computer, as the tool fills it. The password
 * prompt must store its three values. A Windows freeze must hand a command to ShutdownReboot, and
 * unsupported Mac commands must stop at a message. Console output, captured in Output, shows what
 * reached the host.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using LANDesk.ManagementSuite.Obvilix;
using LANDesk.ManagementSuite.WinConsole;
using Xunit;

namespace Tests
{
	public class ComputerMenuTests : CoreTest
	{
		/// <summary>
		/// The two Mac computers differ only in name and version string, so the version alone
		/// selects which message appears.
		/// </summary>
		private static readonly Computer WindowsXP = new Computer("WS-XP", "Microsoft Windows XP", "5.1", 2600);
		private static readonly Computer MacTiger = new Computer("MAC-TIGER", "Mac OS X", "10.4", 8);
		private static readonly Computer MacJaguar = new Computer("MAC-JAGUAR", "Mac OS X", "10.2", 8);

		// The console's right-click menu of one computer, filled by the tool; clicks the item.
		private static void ClickComputerMenu(Computer computer, string item)
		{
			// A null sender is passed when raising the event; Single fails the test if the submenu
			// or the item is missing or appears twice.
			WinConsoleContextMenu menu = new WinConsoleContextMenu(new List<Computer> { computer });
			Computer.RaiseAddingContextMenus(null, menu);
			MenuItem tool = menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == "Deep Freeze");
			tool.MenuItems.Cast<MenuItem>().Single(m => m.Text == item).PerformClick();
		}

		[Fact]
		public void UpdatePasswordsStoresTheThreeValues()
		{
			OpenTool();

			// A single PasswordPrompt dialog is expected; the answer fills all three boxes before
			// pressing OK.
			var seen = Answering(form =>
			{
				Control<TextBox>(form, "m_DfcPassword_Textbox").Text = "dfc-pw";
				Control<TextBox>(form, "m_MacUsername_Textbox").Text = "macadmin";
				Control<TextBox>(form, "m_MacPassword_Textbox").Text = "mac-pw";
				Click(form, "m_OK_Button");
			}, () => ClickComputerMenu(WindowsXP, "Update Password(s)"));

			Assert.Equal(new[] { "PasswordPrompt" }, seen);
			// The values are read back from PersistData in the order they were typed.
			Assert.Equal(new[] { "dfc-pw", "macadmin", "mac-pw" },
				new[] { PersistData.DfcPassword, PersistData.DfMacUsername, PersistData.DfMacPassword });
		}

		[Fact]
		public void FreezeOnWindowsHandsLdkAndThePasswordToShutdownReboot()
		{
			PersistData.DfcPassword = "dfc-pw";
			OpenTool();

			ClickComputerMenu(WindowsXP, "Freeze");

			// The line carries the computer name and an ldk.exe command with the stored password
			// written in; Trim drops the trailing newline.
			Assert.Equal("ShutdownReboot WS-XP Program: ldk.exe dfc-pw {D8723BDC-7EAE-48f4-AEC6-FC66FCAB89A6}",
				Output.ToString().Trim());
		}

		[Fact]
		public void MaintenanceOnAMacAndFreezeOnMac102StopAtTheirMessages()
		{
			// All three passwords are set, so neither refusal below can come from a missing
			// password.
			PersistData.DfcPassword = "dfc-pw";
			PersistData.DfMacUsername = "macadmin";
			PersistData.DfMacPassword = "mac-pw";
			OpenTool();

			var seen = Accepting(() =>
			{
				ClickComputerMenu(MacTiger, "Maintenance");
				ClickComputerMenu(MacJaguar, "Freeze");
			});

			// The messages come from the resource table and appear in click order.
			Assert.Equal(new[] {
				"Error: " + ResourceMgr.GetString("bad_context_cmd_for_mac_dlg__text"),
				"Error: " + ResourceMgr.GetString("bad_os_for_context_cmd_dlg__text") }, seen);
			// Empty output shows that neither click reached the host.
			Assert.Equal("", Output.ToString());
		}
	}
}
