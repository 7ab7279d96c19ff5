/*
 * Builds the text of one scheduled-task script and writes it to the scripts folder. The script's
 * content comes from the task type and from the file paths set on the instance. CreateTask gets
 * numbered REMCOPY and REMEXEC lines from GetWindowsCommands and GetMacCommands, and AppendSection
 * puts each non-empty list under its header. The static members serve the task dialogs: they map
 * types to suffixes and names, suggest an unused name and check a typed one. For types that copy a
 * file, the matching Set...Filepath must be called before CreateTask, because FileName reads that
 * path.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace LANDesk.ManagementSuite.Obvilix
{
	/// <summary>
	/// One task script: a custom script of the console's scheduled-task runner, written to the
	/// scripts folder as "&lt;task name&gt;&lt;suffix&gt;", the suffix telling the task type.
	/// Windows and Mac commands stand in sections of their own. No password is written: the
	/// script names the stored values as core-side %...% variables.
	/// </summary>
	public class DFTask
	{
		// Command lines for which Utilities has no builder.
		private const string s_WinInstallArgs = " /install";
		private const string s_WinUninstallArgs = " /uninstall";
		private const string s_WinUninstallLeaveSeedArgs = " /uninstall /leaveseed";
		private const string s_WinUpgradeArgs = " /upgrade";
		private const string s_DfcConfigUpdateArgs = "/config ";
		private const string s_StatusUpdateProgram = "DFStatusUpdate.exe";
		private const string s_WinDeleteCmd = "cmd.exe /c del ";
		private const string s_MacTargetDir = "/tmp/";
		private const string s_MacInstallCmd = "sudo installer -target / -pkg ";

		private const string s_WinSection = "[MACHINES]";
		private const string s_MacSection = "[MAC_MACHINES]";
		private const string s_Quote = "<qt/>";

		// Indexed by EDeepFreezeTaskType.
		private static string[] s_Suffixes = { "", ".freeze", ".thaw", ".maint", ".install", ".uninstall",
			".uninstallseed", ".upgrade", ".configupdate", ".statusdeploy", ".statusremove", ".autoupdate" };
		/// <summary>
		/// Lines up by index with s_Suffixes. Index 0 holds empty strings, and
		/// GetTaskTypeFromSuffix never returns it.
		/// </summary>
		private static string[] s_Names = { "", "freeze", "thaw", "maintenance", "install", "uninstall",
			"uninstall leave seed", "software upgrade", "configuration update", "deploy status update",
			"remove status update", "automatic update" };
		private static char[] s_InvalidNameChars = { '\\', '/', ':', '*', '?', '<', '>', '|', '"' };

		private EDeepFreezeTaskType m_eTaskType;
		private string m_ScriptsDir;
		private string m_Name;
		private string m_WinInstallerFilepath;
		private string m_MacInstallerFilepath;
		private string m_WinConfigUpdateFilepath;

		public bool IncludeWinSection = true;
		public bool IncludeMacSection = true;

		// Automatic update only: the installer restarts the computer itself; the installer's path
		// followed by its REMEXEC command; the files copied beside it.
		public bool m_bNoReboot = false;
		/// <summary>
		/// Read in pairs. For example, [a.exe, c1, b.exe, c2] copies a.exe and b.exe, then runs c1
		/// and c2. With an odd count, the last path is copied but nothing is run for it.
		/// </summary>
		public ArrayList m_InstallFilesList = new ArrayList();
		public ArrayList m_AdditionalFilesList = new ArrayList();

		public DFTask(EDeepFreezeTaskType eTaskType, string scriptsDir, string name)
		{
			m_eTaskType = eTaskType;
			m_ScriptsDir = scriptsDir;
			m_Name = name;
		}

		public void SetWindowsDfInstallerFilepath(string filepath)
		{
			m_WinInstallerFilepath = filepath;
		}

		public void SetMacInstallerFilepath(string filepath)
		{
			m_MacInstallerFilepath = filepath;
		}

		public void SetWindowsDfConfigUpdateFilepath(string filepath)
		{
			m_WinConfigUpdateFilepath = filepath;
		}

		public string GetScriptFilepath()
		{
			// Example: scripts folder D, name "Lab" and type thaw give D\Lab.thaw. The name is not
			// checked here; TasknameIsValid does that.
			return m_ScriptsDir + "\\" + m_Name + GetSuffixFromTaskType(m_eTaskType);
		}

		/// <summary>
		/// Writes the script; false, with nothing written, when the file can't be written.
		/// </summary>
		public bool CreateTask()
		{
			// The Windows section comes before the Mac one. When neither platform has commands for
			// the type, an empty file is still written.
			StringBuilder script = new StringBuilder();
			if (IncludeWinSection)
				AppendSection(script, s_WinSection, GetWindowsCommands());
			if (IncludeMacSection)
				AppendSection(script, s_MacSection, GetMacCommands());

			// Only the write is guarded, so exceptions raised while building the commands reach
			// the caller. An existing file at the same path is overwritten.
			try
			{
				File.WriteAllText(GetScriptFilepath(), script.ToString());
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		private ArrayList GetWindowsCommands()
		{
			string password = CoreVariable(PersistData.DfcPasswordRegKeyName);
			string clientDir = Utilities.GetLDClientFolder();
			ArrayList commands = new ArrayList();

			// A type with no case here, such as invalid, gives an empty list and so no Windows
			// section.
			switch (m_eTaskType)
			{
				case EDeepFreezeTaskType.freeze:
					AddExec(commands, Utilities.GetDfcFreezeCmd(password, true));
					break;
				case EDeepFreezeTaskType.thaw:
					AddExec(commands, Utilities.GetDfcThawCmd(password, true));
					break;
				case EDeepFreezeTaskType.maint:
					AddExec(commands, Utilities.GetDfcMaintCmd(password, true));
					break;
				case EDeepFreezeTaskType.install:
					AddCopyAndRun(commands, m_WinInstallerFilepath, s_WinInstallArgs);
					break;
				case EDeepFreezeTaskType.uninstall:
					AddCopyAndRun(commands, m_WinInstallerFilepath, s_WinUninstallArgs);
					break;
				case EDeepFreezeTaskType.uninstall_leave_seed:
					AddCopyAndRun(commands, m_WinInstallerFilepath, s_WinUninstallLeaveSeedArgs);
					break;
				case EDeepFreezeTaskType.upgrade:
					AddCopyAndRun(commands, m_WinInstallerFilepath, s_WinUpgradeArgs);
					break;
				case EDeepFreezeTaskType.update:
					// The config file is copied into the client folder first. The command then
					// names that copy, wrapped in s_Quote, after the password-prefixed command and
					// s_DfcConfigUpdateArgs.
					string configFile = clientDir + FileName(m_WinConfigUpdateFilepath);
					AddCopy(commands, m_WinConfigUpdateFilepath, configFile);
					AddExec(commands, Utilities.GetDfcCmdPassword(password) + s_DfcConfigUpdateArgs + s_Quote + configFile + s_Quote);
					break;
				case EDeepFreezeTaskType.miniscanInstall:
					// Copies the status program from the logon folder into the client folder and
					// runs that copy. The remove case only deletes the same file.
					AddCopy(commands, Utilities.GetLdLogonPath() + s_StatusUpdateProgram, clientDir + s_StatusUpdateProgram);
					AddExec(commands, s_Quote + clientDir + s_StatusUpdateProgram + s_Quote);
					break;
				case EDeepFreezeTaskType.miniscanUninstall:
					AddExec(commands, s_WinDeleteCmd + s_Quote + clientDir + s_StatusUpdateProgram + s_Quote);
					break;
				case EDeepFreezeTaskType.auto_update:
					// Restart thawed, so that what the installer changes is kept, and be frozen
					// again from the restart that follows the installer.
					string autoDir = clientDir + Utilities.GetDFAutoFolder() + "\\";
					AddExec(commands, Utilities.GetDfcThawCmd(password, true));
					for (int i = 0; i < m_InstallFilesList.Count; i += 2)
						AddCopy(commands, (string)m_InstallFilesList[i], autoDir + FileName((string)m_InstallFilesList[i]));
					foreach (string file in m_AdditionalFilesList)
						AddCopy(commands, file, autoDir + FileName(file));
					AddExec(commands, Utilities.GetDfcNextFreezeCmd(password));
					for (int i = 1; i < m_InstallFilesList.Count; i += 2)
						AddExec(commands, (string)m_InstallFilesList[i]);
					// Otherwise the restart program's copy line is written before the line that
					// runs it.
					if (!m_bNoReboot)
					{
						AddCopy(commands, Utilities.GetCopyCmdRestart());
						AddExec(commands, Utilities.GetExecCmdRestart());
					}
					break;
			}
			return commands;
		}

		private ArrayList GetMacCommands()
		{
			string user = CoreVariable(PersistData.MacDfUsernameRegKeyName);
			string password = CoreVariable(PersistData.MacDfPasswordRegKeyName);
			ArrayList commands = new ArrayList();

			// Only freeze, thaw, install and uninstall have Mac commands; any other type writes no
			// Mac section. Freeze and thaw each end with a reboot, but uninstall does not.
			switch (m_eTaskType)
			{
				case EDeepFreezeTaskType.freeze:
					AddExec(commands, Utilities.GetMacFreezeCommand(user, password));
					AddExec(commands, Utilities.GetMacRebootCommand());
					break;
				case EDeepFreezeTaskType.thaw:
					AddExec(commands, Utilities.GetMacThawCommand(user, password));
					AddExec(commands, Utilities.GetMacRebootCommand());
					break;
				case EDeepFreezeTaskType.install:
					string installer = s_MacTargetDir + FileName(m_MacInstallerFilepath);
					AddCopy(commands, m_MacInstallerFilepath, installer);
					AddExec(commands, s_MacInstallCmd + installer);
					break;
				case EDeepFreezeTaskType.uninstall:
					AddExec(commands, Utilities.GetMacUninstallCommand(user, password));
					break;
			}
			return commands;
		}

		private void AddCopyAndRun(ArrayList commands, string installerFilepath, string args)
		{
			// Example: installer path X\setup.exe with s_WinUninstallArgs writes a REMCOPY of it
			// to setup.exe in the client folder. It then writes a REMEXEC of that quoted path
			// followed by " /uninstall".
			string installer = Utilities.GetLDClientFolder() + FileName(installerFilepath);
			AddCopy(commands, installerFilepath, installer);
			AddExec(commands, s_Quote + installer + s_Quote + args);
		}

		private static void AddExec(ArrayList commands, string command)
		{
			// The number is the list's current count, which is shared with REMCOPY lines, so
			// install writes REMCOPY0 and then REMEXEC1. Numbering restarts at 0 in each
			// platform's list.
			commands.Add("REMEXEC" + commands.Count + "=" + command);
		}

		private static void AddCopy(ArrayList commands, string source, string destination)
		{
			AddCopy(commands, source + ", " + destination);
		}

		private static void AddCopy(ArrayList commands, string sourceAndDestination)
		{
			commands.Add("REMCOPY" + commands.Count + "=" + sourceAndDestination);
		}

		private static void AppendSection(StringBuilder script, string header, ArrayList commands)
		{
			// An empty list adds neither header nor lines, which is how a platform with nothing to
			// do is left out.
			if (commands.Count == 0)
				return;
			script.Append(header).Append("\r\n");
			foreach (string command in commands)
				script.Append(command).Append("\r\n");
		}

		private static string CoreVariable(string name)
		{
			return "%" + name + "%";
		}

		// The file name after the last separator, a Windows or a Mac one.
		private static string FileName(string filepath)
		{
			// With no separator, LastIndexOfAny gives -1, so "setup.exe" comes back whole, while
			// "/tmp/a/pkg.pkg" gives "pkg.pkg".
			return filepath.Substring(filepath.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
		}

		public static string SuggestScriptname(EDeepFreezeTaskType eTaskType)
		{
			int numIniAlreadyExist;
			return SuggestScriptname(eTaskType, out numIniAlreadyExist);
		}

		/// <summary>
		/// The type's plain name, numbered when a task of that name exists; numIniAlreadyExist is
		/// how many scripts of that type exist.
		/// </summary>
		public static string SuggestScriptname(EDeepFreezeTaskType eTaskType, out int numIniAlreadyExist)
		{
			string scriptsDir = Utilities.GetScriptsDir();
			// Counted by the type's suffix, and 0 when the folder is missing. The count has no
			// effect on the name chosen.
			numIniAlreadyExist = Directory.Exists(scriptsDir)
				? Directory.GetFiles(scriptsDir, "*" + GetSuffixFromTaskType(eTaskType)).Length : 0;

			string name = s_Names[(int)eTaskType];
			bool bDuplicate;
			// Tries the plain name, then "<name> 2", "<name> 3" and so on. Example: with a freeze
			// task "freeze" and a thaw task "freeze 2" present, the result is "freeze 3".
			for (int i = 2; !TasknameIsValid(name, out bDuplicate); i++)
				name = s_Names[(int)eTaskType] + " " + i;
			return name;
		}

		public static string GetSuffixFromTaskType(EDeepFreezeTaskType eTaskType)
		{
			return s_Suffixes[(int)eTaskType];
		}

		public static EDeepFreezeTaskType GetTaskTypeFromSuffix(string suffix)
		{
			// Starts at 1 so the empty suffix never matches. The match ignores case but needs the
			// leading dot: ".THAW" gives thaw, while "thaw" gives invalid.
			for (int i = 1; i < s_Suffixes.Length; i++)
			{
				if (String.Compare(s_Suffixes[i], suffix, true) == 0)
					return (EDeepFreezeTaskType)i;
			}
			return EDeepFreezeTaskType.invalid;
		}

		/// <summary>
		/// False for a name holding a character that a file name can't, and false with bDuplicate
		/// set when a task of that name exists under any type: both would be scheduled as the same
		/// scripts\NAME.INI.
		/// </summary>
		public static bool TasknameIsValid(string name, out bool bDuplicate)
		{
			bDuplicate = false;
			// bDuplicate stays false for this failure, so callers can tell the two failures apart.
			if (name.IndexOfAny(s_InvalidNameChars) >= 0)
				return false;

			string scriptsDir = Utilities.GetScriptsDir();
			if (Directory.Exists(scriptsDir))
			{
				foreach (string file in Directory.GetFiles(scriptsDir))
				{
					// Only files whose extension is a task suffix count, so "Lab.txt" does not
					// block "Lab" but "LAB.thaw" does.
					if (String.Compare(Path.GetFileNameWithoutExtension(file), name, true) == 0
						&& GetTaskTypeFromSuffix(Path.GetExtension(file)) != EDeepFreezeTaskType.invalid)
					{
						bDuplicate = true;
						return false;
					}
				}
			}
			return true;
		}
	}
}
