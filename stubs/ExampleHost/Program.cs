// Example host: does the console's part in starting the plug-in. It prepares what the console's
// installation provides on the core, starts the registration service stand-in, and shows a main
// window that lists stand-in computers, whose right-click menu the tools fill, beside the tool.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Windows.Forms;
using LANDesk.ManagementSuite.Obvilix;
using LANDesk.ManagementSuite.WinConsole;
using Microsoft.Win32;

namespace ExampleHost
{
	public class Program
	{
		[STAThread]
		public static void Main()
		{
			PrepareCore();
			new RegistrationService(ConfigurationManager.AppSettings["DeepFreezePlugin.RegistrationInsertWS"]);
			Application.Run(new ConsoleWindow());
		}

		/// <summary>
		/// What the console's installation provides on the core, this machine: the Setup key's
		/// LdmainPath, the key that stores the client passwords, and the ldmain share, here the
		/// folder /HOST/ldmain, with its scripts folder and the plug-in's help file.
		/// </summary>
		public static void PrepareCore()
		{
			string ldmain = "/" + System.Net.Dns.GetHostName() + "/ldmain/";
			Directory.CreateDirectory(ldmain + "scripts");
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DeepFreezePluginHelp.pdf"),
				ldmain + "DeepFreezePluginHelp.pdf", true);
			Registry.LocalMachine.CreateSubKey(@"SOFTWARE\LANDesk\ManagementSuite\Setup").SetValue("LdmainPath", ldmain);
			Registry.LocalMachine.CreateSubKey(@"SOFTWARE\LANDesk\ManagementSuite\Stamping\Data");
		}
	}

	public class ConsoleWindow : Form
	{
		private ListView m_Computers = new ListView();

		public ConsoleWindow()
		{
			Text = "Console";
			ClientSize = new System.Drawing.Size(860, 320);

			m_Computers.View = View.Details;
			m_Computers.FullRowSelect = true;
			m_Computers.Dock = DockStyle.Left;
			m_Computers.Width = 340;
			m_Computers.Columns.Add("Computer", 110);
			m_Computers.Columns.Add("Operating system", 150);
			m_Computers.Columns.Add("Version", 60);
			AddComputer(new Computer("WS-XP", "Microsoft Windows XP", "5.1", 2600));
			AddComputer(new Computer("MAC-TIGER", "Mac OS X", "10.4", 8));
			AddComputer(new Computer("MAC-JAGUAR", "Mac OS X", "10.2", 8));
			m_Computers.MouseUp += new MouseEventHandler(Computers_MouseUp);

			Form tool = new DeepFreezePlugin();
			tool.TopLevel = false;
			tool.FormBorderStyle = FormBorderStyle.None;
			tool.Dock = DockStyle.Fill;
			Controls.Add(tool);
			Controls.Add(m_Computers);
			tool.Show();
		}

		private void AddComputer(Computer computer)
		{
			ListViewItem item = new ListViewItem(new string[] {
				computer.Name, computer.OperatingSystemName, computer.OperatingSystemVersion });
			item.Tag = computer;
			m_Computers.Items.Add(item);
		}

		// The console's right-click menu: each tool adds its items for the selected computers.
		private void Computers_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Right || m_Computers.SelectedItems.Count == 0)
				return;
			List<Computer> selected = new List<Computer>();
			foreach (ListViewItem item in m_Computers.SelectedItems)
				selected.Add((Computer)item.Tag);
			WinConsoleContextMenu menu = new WinConsoleContextMenu(selected);
			Computer.RaiseAddingContextMenus(this, menu);
			menu.Show(m_Computers, e.Location);
		}
	}
}
