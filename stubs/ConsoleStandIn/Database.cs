// Stand-in for the host console's task API. The console's database can't be had here: snap-ins,
// task configurations and scheduled tasks are kept in memory for the life of the process, and
// this machine is the core server.
using System.Collections.Generic;

namespace LANDesk.ManagementSuite.Database
{
	public struct SNAPIN_DATA
	{
		public int exeid;
		public string name;
	}

	public struct TASK_CFG_DATA
	{
		public int cfgid;
		public int exeid;
		public string szCfgName;
		public byte[] sParams;
	}

	public struct TASK_DATA
	{
		public int cfgid;
		public string taskName;
	}

	public class TaskApi
	{
		private static List<SNAPIN_DATA> s_Snapins = new List<SNAPIN_DATA>();
		private static List<TASK_CFG_DATA> s_Configurations = new List<TASK_CFG_DATA>();
		// A task's id is its index in this list plus one.
		private static List<TASK_DATA> s_Tasks = new List<TASK_DATA>();

		private List<TASK_CFG_DATA> m_FoundConfigurations;
		private int m_NextConfiguration;
		private int m_NextTask;

		public void GetCoreServerName(out string coreServerName)
		{
			coreServerName = System.Net.Dns.GetHostName();
		}

		public bool FindSnapin(string name, out SNAPIN_DATA snapin)
		{
			snapin = s_Snapins.Find(s => s.name == name);
			return snapin.name != null;
		}

		public void RegisterTaskSnapin(string name, string program, string parameters)
		{
			SNAPIN_DATA snapin = new SNAPIN_DATA();
			snapin.exeid = s_Snapins.Count + 1;
			snapin.name = name;
			s_Snapins.Add(snapin);
		}

		/// <summary>
		/// Starts a walk over the task configurations of the named snap-in.
		/// </summary>
		public bool FindFirstTaskConfiguration(string snapinName, out TASK_CFG_DATA cfg)
		{
			SNAPIN_DATA snapin;
			FindSnapin(snapinName, out snapin);
			m_FoundConfigurations = s_Configurations.FindAll(c => snapin.name != null && c.exeid == snapin.exeid);
			m_NextConfiguration = 0;
			return FindNextTaskConfiguration(out cfg);
		}

		public bool FindNextTaskConfiguration(out TASK_CFG_DATA cfg)
		{
			cfg = new TASK_CFG_DATA();
			if (m_FoundConfigurations == null || m_NextConfiguration >= m_FoundConfigurations.Count)
				return false;
			cfg = m_FoundConfigurations[m_NextConfiguration++];
			return true;
		}

		/// <summary>
		/// Stores the configuration and answers its new id, above 0.
		/// </summary>
		public int AddTaskConfiguration(TASK_CFG_DATA cfg)
		{
			cfg.cfgid = s_Configurations.Count + 1;
			s_Configurations.Add(cfg);
			return cfg.cfgid;
		}

		public bool FindTaskConfiguration(int cfgid, out TASK_CFG_DATA cfg)
		{
			cfg = s_Configurations.Find(c => c.cfgid == cfgid);
			return cfg.cfgid != 0;
		}

		/// <summary>
		/// Stores the task and answers its new id, above 0.
		/// </summary>
		public int AddTask(TASK_DATA task)
		{
			s_Tasks.Add(task);
			return s_Tasks.Count;
		}

		public bool FindFirstScriptTask(out TASK_DATA task)
		{
			m_NextTask = 0;
			return FindNextScriptTask(out task);
		}

		public bool FindNextScriptTask(out TASK_DATA task)
		{
			task = new TASK_DATA();
			if (m_NextTask >= s_Tasks.Count)
				return false;
			task = s_Tasks[m_NextTask++];
			return true;
		}

		/// <summary>
		/// The scheduler window's look-up of a task by its id.
		/// </summary>
		internal static bool FindTask(int taskId, out TASK_DATA task)
		{
			task = new TASK_DATA();
			if (taskId < 1 || taskId > s_Tasks.Count)
				return false;
			task = s_Tasks[taskId - 1];
			return true;
		}
	}
}
