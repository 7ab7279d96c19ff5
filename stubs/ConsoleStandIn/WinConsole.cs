// Stand-in for the host console's computer nodes, right-click menus, shutdown/reboot form, tool
// lookup and scheduler window, with only the members that the plug-in calls. The console is a
// Windows program that can't be had here: nothing is run on any computer, the shutdown/reboot
// form and the scheduler print what they are handed to standard output.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LANDesk.ManagementSuite.Database;

namespace LANDesk.ManagementSuite.WinConsole
{
	public class Computer
	{
		public delegate void AddContextMenusHandler(object sender, WinConsoleContextMenu menu);

		/// <summary>
		/// Raised when the console builds the right-click menu of the selected computers, so that
		/// tools can add their items.
		/// </summary>
		public static event AddContextMenusHandler AddingContextMenus;

		public Computer(string name, string osName, string osVersion, uint osBuild)
		{
			Name = name;
			OperatingSystemName = osName;
			OperatingSystemVersion = osVersion;
			OperatingSystemBuild = osBuild;
		}

		public string Name { get; private set; }
		public string OperatingSystemName { get; private set; }
		public string OperatingSystemVersion { get; private set; }
		public uint OperatingSystemBuild { get; private set; }

		/// <summary>
		/// The console's part: lets every registered tool add its items to the menu.
		/// </summary>
		public static void RaiseAddingContextMenus(object sender, WinConsoleContextMenu menu)
		{
			if (AddingContextMenus != null)
				AddingContextMenus(sender, menu);
		}
	}

	/// <summary>
	/// The right-click menu of the computers selected in the console.
	/// </summary>
	public class WinConsoleContextMenu : ContextMenu
	{
		public WinConsoleContextMenu(List<Computer> selectedComputers)
		{
			Nodes = selectedComputers;
		}

		public List<Computer> Nodes { get; private set; }

		public void Add(string text, EventHandler onClick)
		{
			MenuItems.Add(new MenuItem(text, onClick));
		}

		public void Add(string text, MenuItem[] items)
		{
			MenuItems.Add(new MenuItem(text, items));
		}
	}

	/// <summary>
	/// A menu item whose click hands the selected computers to its handler.
	/// </summary>
	public class WinConsoleMenuItem : MenuItem
	{
		private EventHandler m_Handler;

		// The four flags are the console's display options; the stand-in has no use for them.
		public WinConsoleMenuItem(string text, EventHandler handler, bool option1, bool option2, bool option3, bool option4)
			: base(text)
		{
			m_Handler = handler;
		}

		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			WinConsoleContextMenu menu = GetContextMenu() as WinConsoleContextMenu;
			m_Handler(this, new WinconsoleEventArgs(true, menu == null ? null : menu.Nodes));
		}
	}

	public class WinconsoleEventArgs : EventArgs
	{
		public bool bFirstHandler;
		public List<Computer> Nodes;

		public WinconsoleEventArgs(bool firstHandler, List<Computer> nodes)
		{
			bFirstHandler = firstHandler;
			Nodes = nodes;
		}
	}

	public class ShutdownReboot
	{
		public enum CommandType { Program, Reboot }
	}

	public class ShutdownRebootForm
	{
		/// <summary>
		/// Runs nothing: prints the computer, the command type, the program and its parameters.
		/// </summary>
		public static void Go(Computer computer, ShutdownReboot.CommandType type, string program, string parameters)
		{
			Console.WriteLine("ShutdownReboot {0} {1}: {2} {3}", computer.Name, type, program, parameters);
		}
	}

	public interface IScheduler
	{
		void SelectTask(int taskId);
	}

	public class FormMain
	{
		private const string s_SchedulerToolName = "LANDesk.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler.TaskSchedulerForm";
		private static TaskScheduler s_Scheduler = new TaskScheduler();

		/// <summary>
		/// Answers the scheduler window for its tool name, and null for any other tool.
		/// </summary>
		public static object GetTool(string toolName)
		{
			return toolName == s_SchedulerToolName ? s_Scheduler : null;
		}

		private class TaskScheduler : IScheduler
		{
			public void SelectTask(int taskId)
			{
				TASK_DATA task;
				TASK_CFG_DATA cfg;
				if (TaskApi.FindTask(taskId, out task) && new TaskApi().FindTaskConfiguration(task.cfgid, out cfg))
				{
					string ini = System.Text.Encoding.UTF8.GetString(cfg.sParams).TrimEnd('\0');
					Console.WriteLine("Scheduler: task {0} '{1}' runs {2}", taskId, task.taskName, ini);
				}
			}
		}
	}
}
