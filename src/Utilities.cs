/*
 * Static helpers that locate install folders and shares and build command strings for freeze,
 * thaw, maintenance, reboot and uninstall actions on client machines. Local paths come from a
 * registry value under HKLM, while share paths are formed from the core server name fetched afresh
 * on each call. AmAdditionalConsole compares that name with the local host name, and
 * PromptForPassword uses the result to decide between a dialog and a warning. The command builders
 * only concatenate strings, so a password or user name is inserted exactly as given. The six token
 * fields are private and only read.
 */
using System;
using System.Text;
using System.IO;
using Microsoft.Win32;
using LANDesk.ManagementSuite;
using LANDesk.ManagementSuite.Database;
using System.Web.Services.Protocols;
using System.Windows.Forms;

namespace LANDesk.ManagementSuite.Obvilix
{
    public class Utilities
    {
        /// <summary>
        /// On the core machine this shows the password dialog modally and disposes it once the
        /// dialog closes; on any other console it shows a localized warning instead. Each call
        /// triggers a fresh core-name lookup.
        /// </summary>
        public static void PromptForPassword()
        {
            if (!Utilities.AmAdditionalConsole())
            {
                PasswordPrompt Prompt = new PasswordPrompt();
                Prompt.ShowDialog();
                Prompt.Dispose();
            }
            else
            {
				MessageBox.Show(ResourceMgr.GetString("df_passwords_settable_only_on_core_dlg_text"), ResourceMgr.GetString("notice_dlg_title"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        public static string GetHelpFilePath()
        {
            // No separator is inserted, so the result depends on the registry value carrying its
            // own trailing separator. If the key or value is missing the helper returns null,
            // which concatenation treats as empty, leaving the bare file name.
            return Utilities.GetLdmainPathFromRegistry() + "DeepFreezePluginHelp.pdf";
        }

        public static string GetLdlogonPathFromRegistry()
        {
            return Utilities.GetLdmainPathFromRegistry() + "ldlogon";
        }

        public static string GetLdmainPathFromRegistry()
        {
            string LdmainPath = null;
            // OpenSubKey returns null when the key is absent, and GetValue returns null when the
            // value is absent, so either case yields a null path; a value that is not a string
            // makes the cast throw InvalidCastException.
            RegistryKey DestKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\LANDesk\\ManagementSuite\\Setup");

            if (DestKey != null)
            {
                LdmainPath = (string)DestKey.GetValue("LdmainPath");
            }
            return LdmainPath;
        }

        public static string GetScriptsDir()
        {
            // For a core named "core1" this gives \\core1\ldmain\\DFTasks, because GetLdMainPath
            // already ends in a backslash.
            return GetLdMainPath() + "\\DFTasks";
        }

        public static string GetLdMainPath()
        {
            // For a core named "core1" this gives \\core1\ldmain\ with a trailing backslash, so
            // callers can append names directly.
            return "\\\\" + Utilities.GetCoreServername() + "\\ldmain\\";
        }

        public static string GetLdLogonPath()
        {
            return "\\\\" + Utilities.GetCoreServername() + "\\ldlogon\\";
        }

        public static string GetCoreServername()
        {
            string CoreServername;

            TaskApi oTaskApi = new TaskApi();
            // The name arrives only through the out parameter; a new TaskApi is built on every
            // call, so nothing is cached.
            oTaskApi.GetCoreServerName(out CoreServername);
            return CoreServername;
        }

        /// <summary>
        /// Returns false only when the local host name matches the core name, either
        /// case-insensitively as read or after trimming whitespace; any other outcome leaves the
        /// default true.
        /// </summary>
        public static bool AmAdditionalConsole()
        {
            bool AmAdditionalConsole = true;
            string coreServer = Utilities.GetCoreServername().ToLower();

            string localhost;
            try
            {
                localhost = System.Net.Dns.GetHostName().ToLower();
            }
            catch (Exception)
            {
                // A DNS failure substitutes fixed placeholder text, so the comparison still runs
                // and the machine counts as an additional console unless the core name equals that
                // text.
                localhost = "EXCEPTION!";
            }

            // When a diagnostic flag is on, both names are written to a file that File.CreateText
            // creates or overwrites; the quotes around each value make leading or trailing
            // whitespace visible.
            if (PersistData.TestServerNameEnabled())
            {
                string FileName = "c:\\TestServerName.txt";
                using (StreamWriter sw = File.CreateText(FileName))
                {
                    sw.WriteLine("coreServer = '" + coreServer + "'");
                    sw.WriteLine("localhost = '" + localhost + "'");
                }
            }

            if (String.Compare(localhost, coreServer, true) == 0)
            {
                AmAdditionalConsole = false;
            }
            else
            {
                // Trimming lets "core1 " and "core1" match; CompareTo is case-sensitive here, but
                // both strings were already lowercased.
                coreServer = coreServer.Trim();
                localhost = localhost.Trim();
                if (localhost.CompareTo(coreServer) == 0)
                {
                    AmAdditionalConsole = false;
                }
            }

            return AmAdditionalConsole;
        }

        /// <summary>
        /// Each token is appended verbatim after the password: the three reboot tokens by the
        /// freeze, thaw and maint builders, the three next-boot tokens by the GetDfcNext builders.
        /// </summary>
        private static string s_DfcRebootFrozen = "{D8723BDC-7EAE-48f4-AEC6-FC66FCAB89A6}";         // force a reboot in frozen mode, regardless of state
        private static string s_DfcRebootThawed = "{2B57166A-2775-4e8b-BFBA-538A2B1B1DAD}";         // force a reboot in thawed mode, regardless of state
        private static string s_DfcRebootMaint = "{5FECC362-F30F-43cb-9492-D132E8180B0E}";          // force a reboot in maint mode, regardless of state
        private static string s_DfcNextFreeze = "{412936B6-BBA2-4666-993B-39FFF5B0AEBC}";           // force a transition on the next reboot to frozen mode
        private static string s_DfcNextThaw = "{12AB586F-057D-4ffd-A5EB-14818B5601EA}";             // force a transition on the next reboot to thawed mode
        private static string s_DfcNextMaint = "{E510498C-7B5A-4030-B7EE-3E94F01DC263}";            // force a transition on the next reboot to maint mode

        public static string GetDfcCommand()
        {
            return "ldk.exe";
        }
        
        public static string GetDfcCmdPassword(string sPassword)
        {
			// The trailing space lets a token be appended directly, so password "pw" gives
			// "ldk.exe pw ".
			return GetDfcCommand() + " " + sPassword + " ";
        }

        /// <summary>
        /// With bCmd false only the arguments "pw {token}" come back, without the executable; with
        /// bCmd true the result is "ldk.exe pw {token}".
        /// </summary>
        public static string GetDfcFreezeCmd(string sPassword, bool bCmd)
        {
            if (!bCmd)
            {
                return sPassword + " " + s_DfcRebootFrozen;
            }
            else
            {
                return GetDfcCmdPassword(sPassword) + s_DfcRebootFrozen;
            }
        }

        /// <summary>
        /// Same two shapes as the freeze builder, using the thawed token.
        /// </summary>
        public static string GetDfcThawCmd(string sPassword, bool bCmd)
        {
            if (!bCmd)
            {
                return sPassword + " " + s_DfcRebootThawed;
            }
            else
            {
                return GetDfcCmdPassword(sPassword) + s_DfcRebootThawed;
            }
        }

        public static string GetDfcMaintCmd(string sPassword, bool bCmd)
        {
            if (!bCmd)
            {
                return sPassword + " " + s_DfcRebootMaint;
            }
            else
            {
                return GetDfcCmdPassword(sPassword) + s_DfcRebootMaint;
            }
        }

        /// <summary>
        /// The next-boot builders have no bCmd choice and always include the executable.
        /// </summary>
        public static string GetDfcNextFreezeCmd(string sPassword)
        {  
            return GetDfcCmdPassword(sPassword) + s_DfcNextFreeze;
        }

        public static string GetDfcNextThawCmd(string sPassword)
        {
            return GetDfcCmdPassword(sPassword) + s_DfcNextThaw;
        }

        public static string GetDfcNextMaintCmd(string sPassword)
        {
            return GetDfcCmdPassword(sPassword) + s_DfcNextMaint;
        }

        public static void GetMacFreezeCommand(string username, string password, out string cmd, out string parameters)
        {
            cmd = "/Library/Application\\ Support/Obvilix/Deep\\ Freeze/CLI ";
            parameters = "\\\"" + username + "\\\"  \\\"" + password + "\\\" bootFrozen";
        }
        
        public static string GetMacFreezeCommand(string username, string password)
        {
            string cmd, parameters;
            Utilities.GetMacFreezeCommand(username, password, out cmd, out parameters);
            return cmd + parameters;
        }

        public static void GetMacFreezeContextCommand(string username, string password, out string cmd, out string parameters)
        {
            // Unlike GetMacFreezeCommand, the path is unescaped with no trailing space, the quotes
            // are plain, and the verb is rebootFrozen.
            cmd = "/Library/Application Support/Obvilix/Deep Freeze/CLI";
            parameters = "\"" + username + "\"  \"" + password + "\" rebootFrozen";
        }

        public static void GetMacThawCommand(string username, string password, out string cmd, out string parameters)
        {
            cmd = "/Library/Application\\ Support/Obvilix/Deep\\ Freeze/CLI ";
            parameters = "\\\"" + username + "\\\"  \\\"" + password + "\\\" bootThawed";
        }

        public static string GetMacThawCommand(string username, string password)
        {
            string cmd, parameters;
            Utilities.GetMacThawCommand(username, password, out cmd, out parameters);
            return cmd + parameters;
        }

        public static void GetMacThawContextCommand(string username, string password, out string cmd, out string parameters)
        {
            cmd = "/Library/Application Support/Obvilix/Deep Freeze/CLI";
            parameters = "\"" + username + "\"  \"" + password + "\" rebootThawed";
        }

        public static string GetMacUninstallCommand(string username, string password)
        {
            // A single string, with one space between the quoted credentials where the freeze and
            // thaw forms use two.
            return "/Library/Application\\ Support/Obvilix/Deep\\ Freeze/CLI \\\"" + username + "\\\" \\\"" + password + "\\\" uninstall";
        }

        public static string GetMacRebootCommand()
        {
            return "sudo reboot";
        }

        public static string GetRemexecCmd(string sFile)
        {
            // The file name is taken after the last separator, a Windows or a Unix one, and given
            // a leading backslash, so "C:\pkg\a.msi" and "/pkg/a.msi" give "\a.msi", which
            // supplies the separator after DFAutoTask.
            int index = sFile.LastIndexOfAny(new char[] { '\\', '/' });     // file name starting at its last path separator
            string filename = "\\" + sFile.Substring(index + 1);
            // The dot is searched in the whole path, so a path without one makes Substring(-1)
            // throw ArgumentOutOfRangeException, and an extension other than .exe or .msi returns
            // the empty string.
            int extensionIndex = sFile.LastIndexOf(".");                // find type of file - MSI or EXE
            String filetype = sFile.Substring(extensionIndex);          // save file type .exe or .msi
            String remexecCmd = "";                                     // initialize
            // For example, "C:\pkg\Setup.MSI" lowercases to ".msi" and gives msiexec /i
            // <qt/>%LDMS_CLIENT_DIR%\DFAutoTask\Setup.MSI<qt/> /quiet with two trailing spaces.
            if (filetype.ToLower().CompareTo(".exe") == 0)  // if .exe
            {
                remexecCmd = "<qt/>" + GetLDClientFolder() + GetDFAutoFolder() + filename + "<qt/>";
            }
            else if (filetype.ToLower().CompareTo(".msi") == 0) // if .msi
            {
                remexecCmd = "msiexec /i <qt/>" + GetLDClientFolder() + GetDFAutoFolder() + filename + "<qt/> /quiet  "; 
            }
            return remexecCmd;
        }

        public static string GetDFAutoFolder()
        {
            return "DFAutoTask"; 
        }

        public static string GetLDClientFolder()
        {
            // The variable is left unexpanded, and its trailing backslash lets folder and file
            // names be appended directly.
            return "%LDMS_CLIENT_DIR%\\";
        }

        public static string GetCopyCmdRestart()
        {
            // Two paths separated by a comma: the reboot executable under %DTMDIR%, then the same
            // file name in the client folder.
            return @"%DTMDIR%\FarReboot.exe, " + GetLDClientFolder() + "FarReboot.exe";
        }

        public static string GetExecCmdRestart()
        {
            // Points at the copied executable in the client folder, wrapped in <qt/> markers like
            // the .exe case of GetRemexecCmd.
            return "<qt/>" + GetLDClientFolder() + "FarReboot.exe<qt/>";
        }
    }
}
