namespace LANDesk.ManagementSuite.Obvilix
{
	using System;
    using Microsoft.Win32;

	/// <summary>
	/// Wrapper class for persisting/retrieving data from the registry
	/// </summary>
	public class PersistData
	{
		public PersistData()
		{
		}

		static bool StringInArray(string[] arr, string s)
		{
			bool bStringInArray = false;

			for (int i = 0, len = arr.GetLength(0); i < len; i++)
			{
				if (arr[i] == s)
				{
					bStringInArray = true;
					break;
				}
			}

			return bStringInArray;
		}

		/// <summary>
		/// HKLM of the computer: this machine's for an empty name, else that machine's, opened
		/// remotely.
		/// </summary>
		private static RegistryKey OpenBaseKey(string computer)
		{
			return string.IsNullOrEmpty(computer) ? Registry.LocalMachine : RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, computer);
		}

		/// <summary>
		/// Ensures all of the registry keys/values exist, creating them if required
		/// </summary>
		private static bool EnsureRegKeysExist(bool bCreateIfRequired)
		{
			return EnsureRegKeysExist(string.Empty, bCreateIfRequired);
		}

		/// <summary>
		/// An empty computer name opens the local machine's HKLM, and any other name opens that
		/// machine's HKLM remotely. Returns false whenever any part of the key path was missing,
		/// even if this call then created it.
		/// </summary>
		private static bool EnsureRegKeysExist(string computer, bool bCreateIfRequired)
		{
			bool bAllValuesExist = true;
			RegistryKey key = OpenBaseKey(computer);
			// The key path is walked one segment at a time so that each missing parent key can be
			// created in turn. Opening the full path in one call would only return null.
			string [] subKeyArr = m_LdRegKey.Split('\\');
			try
			{
				foreach (string subKey in subKeyArr)
				{
					// Each segment is opened relative to the key found for the segment before it,
					// which is closed once the walk has moved on from it. Write access is
					// requested only when keys may be created.
					RegistryKey parentKey = key;
					RegistryKey rKey = key.OpenSubKey(subKey, bCreateIfRequired);
					if (rKey == null)
					{
						bAllValuesExist = false;
						
						// When only checking, the walk stops at the first missing segment. In that
						// case key is left on the last parent that was found.
						if (!bCreateIfRequired)
							break;

						// CreateSubKey returns the new key, so the next segment is created under
						// it.
						key = key.CreateSubKey(subKey);
					}
					else
					{
						key = rKey;
					}
					parentKey.Close();
				}
				// Missing values are only added when creating, and existing values are never
				// overwritten. Any registry failure is swallowed and the method returns what it
				// found so far.
				if (bCreateIfRequired)
				{
					// check for all values and create if necessary
					string[] valueNames = key.GetValueNames();
				    
				    // NOTE: Do *NOT* up the number of tasks that are created by default.
				    
					if (!StringInArray(valueNames, m_lastWinInstallFileName))
						key.SetValue(m_lastWinInstallFileName, "");
					if (!StringInArray(valueNames, m_lastWinConfigUpdateFile))
						key.SetValue(m_lastWinConfigUpdateFile, "");
					if (!StringInArray(valueNames, m_lastMacInstallFileName))
						key.SetValue(m_lastMacInstallFileName, "");
					// A new install starts with the tasks marked as not created.
					if (!StringInArray(valueNames, m_initialTasksCreated))
						key.SetValue(m_initialTasksCreated, m_tasksNotCreatedValue);
                    if (!StringInArray(valueNames, m_UpdateDfcPwChecked))
                        key.SetValue(m_UpdateDfcPwChecked, false.ToString());
                    if (!StringInArray(valueNames, m_UpdateDfMacUserPwChecked))
                        key.SetValue(m_UpdateDfMacUserPwChecked, false.ToString());
                    // Written as a DWORD 0, meaning unknown, so the cast in GetUintKeyValue
                    // succeeds and registration is reported as needed.
                    if (!StringInArray(valueNames, m_RegistrationStatus))
                        key.SetValue(m_RegistrationStatus, 0);
                }
			}
			catch (Exception)
			{
                // nothing to do...
			}
			finally
			{
				key.Close();
			}
			return bAllValuesExist;
		}

		/// <summary>
		/// Gets the value for the registry key
		/// </summary>
		private static string GetKeyValue(string keyPath, string name)
		{
			return GetKeyValue(string.Empty, keyPath, name);
		}

		/// <summary>
		/// Returns an empty string when the key or the value is missing, or when the value is not a
		/// string. A failed remote open is not caught here.
		/// </summary>
		private static string GetKeyValue(string computer, string keyPath, string name)
		{
			string keyValue = "";
			RegistryKey baseKey = OpenBaseKey(computer);
			RegistryKey rKey = baseKey.OpenSubKey(keyPath);
			if (rKey != null)
			{
				keyValue = rKey.GetValue(name) as string;
				rKey.Close();
			}
			baseKey.Close();
			if (keyValue == null)
				keyValue = "";
			return keyValue;
		}

		/// <summary>
		/// Sets the value of the key
		/// </summary>
		private static void SetKeyValue(string keyPath, string name, string keyValue)
		{
			SetKeyValue(string.Empty, keyPath, name, keyValue);
		}

		/// <summary>
		/// Writes nothing when the key does not exist, so callers run EnsureRegKeysExist first.
		/// </summary>
		private static void SetKeyValue(string computer, string keyPath, string name, string keyValue)
		{
			RegistryKey baseKey = OpenBaseKey(computer);
			RegistryKey key = baseKey.OpenSubKey(keyPath, true);
			if (key != null)
			{
				key.SetValue (name, keyValue);
				key.Close();
			}
			baseKey.Close();
		}

		/// <summary>
		/// Gets the Dword value of the key
		/// </summary>
		static private int GetUintKeyValue(string keyPath, string name)
		{
			int iValue = 0;

			try
			{
				RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath);
				if(key != null)
				{
					iValue = (int) key.GetValue (name);
					key.Close();
				}
			}
			catch (Exception e)
			{
				e.ToString();
			}

			return iValue;
		}

		/// <summary>
		/// Sets the Dword value of the key
		/// </summary>
		static private void SetUintKeyValue(string sKeyPath, string sKeyName, int uiKeyValue)
		{
			RegistryKey key = Registry.LocalMachine.OpenSubKey(sKeyPath,true);
			if(key != null)
			{
				key.SetValue(sKeyName, uiKeyValue);
				key.Close();
			}
		}

#region Public Interface

        public static bool RegistrationNeeded
		{
			get
			{
				EnsureRegKeysExist(true);
                
				// key value:
				// 0 -> unknown
				// 1 -> Remind Me Later
				// 2 -> User has choosen to Register
				// >3 -> >day.month.year

				bool bNeedsRegistration = false;

				// Returns 0, which counts as needing registration, when the key is missing. It
				// also returns 0 when the value is missing or is not a DWORD, because the cast
				// throws and the exception is swallowed.
				int iKeyValue = GetUintKeyValue(m_LdRegKey, m_RegistrationStatus);
				
				// Values 0 to 2 are status codes and any other value is a packed reminder date. A
				// value of 3 is not a valid packed date.
				switch (iKeyValue)
				{
					case 0:
						bNeedsRegistration = true;
						break;
					case 1:
                        // 'Remind Me Later'
                        bNeedsRegistration = false;
						break;
					case 2:
						// user has chosen to register
						bNeedsRegistration = false;
						break;
					default:
                        DateTime Today = DateTime.Today;
                        // Packed as day*1000000 + month*10000 + year, so 15 March 2024 is
                        // 15*1000000 + 3*10000 + 2024 = 15032024; dividing by 1000000 gives 15,
                        // and the remainder 32024 splits by 10000 into month 3 and year 2024.
                        int iDay = iKeyValue / s_iDayMultiplier;
                        int iMonthYear = iKeyValue % s_iDayMultiplier;
                        int iMonth = iMonthYear / s_iMonthMultiplier;
                        int iYear = iMonthYear % s_iMonthMultiplier;

                        // The time of day is copied from Today, so only the date decides the
                        // comparison. A stored value that does not unpack to a valid date makes
                        // this constructor throw, and nothing in this getter catches it.
                        DateTime dateTimeRead = new DateTime(iYear, iMonth, iDay, Today.Hour, Today.Minute, Today.Second, Today.Millisecond); 

						int iCompareresult = DateTime.Compare(Today, dateTimeRead);

						// current date time has past pervious saved date time
						bNeedsRegistration = (iCompareresult >= 0);
						break;
				}
				
				return bNeedsRegistration;
			}
			set
			{
				EnsureRegKeysExist(true);

				if (value == true)
				{
					DateTime Today = DateTime.Today;
					DateTime reminderDate = Today.AddDays(s_dRememberDays);
                    
					// Stores the date 30 days ahead in the packed day, month, year form that the
					// getter unpacks. A year up to 9999 stays below 10000, so it never spills into
					// the month digits. Day 31 gives about 31 million, which still fits in an int.
					int iKeyValue = reminderDate.Day * s_iDayMultiplier + reminderDate.Month * s_iMonthMultiplier + reminderDate.Year;
					SetUintKeyValue(m_LdRegKey, m_RegistrationStatus, iKeyValue);
				}
				else
				{
					// Setting false stores 1, the 'Remind Me Later' code, which the getter reads
					// as not needing registration.
					SetUintKeyValue(m_LdRegKey, m_RegistrationStatus, 1);
				}
			}
		}

		/// <summary>
		/// Set/Get the value for the key that determines whether the initial tasks have been created
		/// </summary>
		public static bool InitialTasksCreated
		{
			get
			{
				EnsureRegKeysExist(true);
				string strValue = GetKeyValue(m_LdRegKey, m_initialTasksCreated);
				// Any value other than "0", including an empty one, counts as created.
				return (strValue != m_tasksNotCreatedValue);
			}
			set
			{
				EnsureRegKeysExist(true);
				SetKeyValue(m_LdRegKey, m_initialTasksCreated, value ? m_tasksAlreadyCreatedValue : m_tasksNotCreatedValue);
			}
		}

		/// <summary>
		/// Set/Get the value for the key that determines whether the initial tasks (with parameters) have 
		/// been created using an earlier plugin version
		/// </summary>
		public static bool InitialTasksCreatedOld
		{
			get
			{
				EnsureRegKeysExist(true);
				string strValue = GetKeyValue(m_LdRegKey, m_initialTasksCreatedOld);
				// The old value is never created by EnsureRegKeysExist. When it is missing this
				// returns an empty string, which reads as created.
				return (strValue != m_tasksNotCreatedValue);
			}
			set
			{
				EnsureRegKeysExist(true);
				SetKeyValue(m_LdRegKey, m_initialTasksCreatedOld, value ? m_tasksAlreadyCreatedValue : m_tasksNotCreatedValue);
			}
		}

		/// <summary>
		/// Set/Get the name of the windows installer file
		/// </summary>
		public static string LastWinInstallFile
		{
			get
			{
				EnsureRegKeysExist(true);
				return GetKeyValue(m_LdRegKey, m_lastWinInstallFileName);
			}
			set
			{
				EnsureRegKeysExist(true);
				SetKeyValue(m_LdRegKey, m_lastWinInstallFileName, value);
			}
		}

		/// <summary>
		/// Set/Get the full path and filename of the windows config file
		/// </summary>
		public static string LastWinConfigFile
		{
			get
			{
				EnsureRegKeysExist(true);
				return GetKeyValue(m_LdRegKey, m_lastWinConfigUpdateFile);
			}
			set
			{
				EnsureRegKeysExist(true);
				SetKeyValue(m_LdRegKey, m_lastWinConfigUpdateFile, value);
			}
		}

		/// <summary>
		/// Set/Get the name of the Mac installer file
		/// </summary>
		public static string LastMacInstallFile
		{
			get
			{
				EnsureRegKeysExist(true);
				return GetKeyValue(m_LdRegKey, m_lastMacInstallFileName);
			}
			set
			{
				EnsureRegKeysExist(true);
				SetKeyValue(m_LdRegKey, m_lastMacInstallFileName, value);
			}
		}

		/// <summary>
		/// Get the install directory of the Deep Freeze client
		/// </summary>
		public static string DfInstallDir
		{
			get
			{
				EnsureRegKeysExist(true);
				// Reads the parent Deep Freeze key, which EnsureRegKeysExist creates but fills
				// with no values. A missing value gives an empty string.
				return GetKeyValue(m_DfRegKey, m_DfInstallDir);
            }
        }

        /// <summary>
        /// Determines whether a registry key exists
        /// </summary>
        /// <param name="keyPath">Path of the registry key</param>
        /// <returns>True if the key exists</returns>
        public static bool RegKeyExists(string keyPath)
        { 
            return RegKeyExists(string.Empty, keyPath);
        }

        /// <summary>
        /// Determines whether a registry key exists on the node computer
        /// </summary>
        /// <param name="computer">Computer, (null or empty indicates local machine)</param>
        /// <param name="keyPath">Path of the registry key</param>
        /// <returns>True if the key exists</returns>
        public static bool RegKeyExists(string computer, string keyPath)
        { 
            bool foundRegKey = false;
            try
            {
                // OpenRemoteBaseKey can throw for an unreachable computer. That is
                // treated the same as a missing key.
                RegistryKey baseKey = OpenBaseKey(computer);
                RegistryKey rKey = baseKey.OpenSubKey(keyPath);
                if (rKey != null)
                {
                    foundRegKey = true;
                    rKey.Close();
                } 
                baseKey.Close();
            }
            catch
            {
                // Nothing to do...
                foundRegKey = false;
            }
            return foundRegKey;
        }

		/// <summary>
		/// DFC password property
		/// </summary>
		public static string DfcPassword
		{
			get
			{
                string computer = string.Empty;

                // On an additional console the values are read from the core server's registry, so
                // every console sees the same values.
                if (Utilities.AmAdditionalConsole())
                {
                    // Read from the core server's registry
                    computer = Utilities.GetCoreServername();
                }

				return GetKeyValue(computer, m_LandeskCustomDataRegkey, m_DfcPasswordRegKeyName);
			}

			set
			{
                string computer = string.Empty; 

                if (Utilities.AmAdditionalConsole())
                {
                    // Write to the core server's registry
                    computer = Utilities.GetCoreServername();
                }

				// The Stamping\Data key is not created here. If it is missing on the target
				// machine, the write is silently dropped.
				SetKeyValue(computer, m_LandeskCustomDataRegkey, m_DfcPasswordRegKeyName, value);
			}
		}

        /// <summary>
        /// Mac DF username property
        /// </summary>
        public static string DfMacUsername
        {
            get
            {
                string computer = string.Empty;

                if (Utilities.AmAdditionalConsole())
                {
                    // Read from the core server's registry
                    computer = Utilities.GetCoreServername();
                }

                return GetKeyValue(computer, m_LandeskCustomDataRegkey, m_MacDfUsernameRegKeyName);
            }

            set
            {
                string computer = string.Empty;
                
                if (Utilities.AmAdditionalConsole())
                {
                    // Write to the core server's registry
                    computer = Utilities.GetCoreServername();
                }

                SetKeyValue(computer, m_LandeskCustomDataRegkey, m_MacDfUsernameRegKeyName, value);
            }
        }

        /// <summary>
        /// Mac DF password property
        /// </summary>
        public static string DfMacPassword
        {
            get
            {
                string computer = string.Empty;
                
                if (Utilities.AmAdditionalConsole())
                {
                    // Read from the core server's registry
                    computer = Utilities.GetCoreServername();
                }

                return GetKeyValue(computer, m_LandeskCustomDataRegkey, m_MacDfPasswordRegKeyName);
            }

            set
            {
                string computer = string.Empty;
                
                if (Utilities.AmAdditionalConsole())
                {
                    // Write to the core server's registry
                    computer = Utilities.GetCoreServername();
                }

                SetKeyValue(computer, m_LandeskCustomDataRegkey, m_MacDfPasswordRegKeyName, value);
            }
        }
        
        /// <summary>
        /// Reg key name for the DFC password
        /// </summary>
		public static string DfcPasswordRegKeyName
		{
			get {return m_DfcPasswordRegKeyName;}			
		}

        /// <summary>
        /// Registry key name for the Mac Deep Freeze username
        /// </summary>
        public static string MacDfUsernameRegKeyName
        {
            get {return m_MacDfUsernameRegKeyName;}			
        }

        /// <summary>
        /// Registry key name for the Mac Deep Freeze password
        /// </summary>
        public static string MacDfPasswordRegKeyName
        {
            get {return m_MacDfPasswordRegKeyName;}           
        }

        /// <summary>
        /// Whether the 'UpdateDfcPassword.cs' custom action indicated they want to update the client DFC password 
        /// </summary>
		public static bool UpdateDfcPasswordChecked
		{
			get
			{
                string computer = string.Empty;

                if (Utilities.AmAdditionalConsole())
                {
                    // Read from the core server's registry
                    computer = Utilities.GetCoreServername();
                }

                string lastUpdateDfcPwChecked = GetKeyValue(computer, m_LdRegKey, m_UpdateDfcPwChecked);
				
                // Accepts "1" as well as "True" in any letter case. Every other value, including
                // an empty one, is false.
                if ((lastUpdateDfcPwChecked == "1") || 
                    (lastUpdateDfcPwChecked.ToLower() == true.ToString().ToLower()))
				{
					return true;
				}
			
				//Default to false.
				return false;
			}

			set
			{
                string computer = string.Empty;

                if (Utilities.AmAdditionalConsole())
                {
                    // Write to the core server's registry
                    computer = Utilities.GetCoreServername();
                }

                // The keys are ensured on the same machine the value is written to, which may be
                // the core server.
                EnsureRegKeysExist(computer, true);
                SetKeyValue(computer, m_LdRegKey, m_UpdateDfcPwChecked, value ? true.ToString() : false.ToString());
			}
		}

        /// <summary>
        /// Whether the 'UpdateDfMacUserPassword.cs' custom action indicated they want to update the client Mac Deep Freeze password 
        /// </summary>
        public static bool UpdateDfMacUserPasswordChecked
		{
			get
			{
                string computer = string.Empty;

                if (Utilities.AmAdditionalConsole())
                {
                    // Read from the core server's registry
                    computer = Utilities.GetCoreServername();
                }

                string lastUpdateDfMacUserPwChecked = GetKeyValue(computer, m_LdRegKey, m_UpdateDfMacUserPwChecked);

                if ((lastUpdateDfMacUserPwChecked == "1") || 
                    (lastUpdateDfMacUserPwChecked.ToLower() == true.ToString().ToLower()))
				{
					return true;
				}
			
				//Default to false.
				return false;
			}

			set
			{
                string computer = string.Empty;

                if (Utilities.AmAdditionalConsole())
                {
                    // Write to the core server's registry
                    computer = Utilities.GetCoreServername();
                }

                EnsureRegKeysExist(computer, true);
                SetKeyValue(computer, m_LdRegKey, m_UpdateDfMacUserPwChecked, value ? true.ToString() : false.ToString());
			}
		}

        /// <summary>
        /// Whether the 'Windows DF install/update' custom action indicated they want to upload the Windows installer file
        /// </summary>
        public static bool UploadWinFileChecked
        {
            get
            {
                // Always read from the local machine, also for an additional console

                string lastUploadWinFileChecked = GetKeyValue(m_LdRegKey, m_UploadWinFileChecked);

                if ((lastUploadWinFileChecked == "1") || 
                    (lastUploadWinFileChecked.ToLower() == true.ToString().ToLower()))
                {
                    return true;
                }
			
                //Default to false.
                return false;
            }
            set
            {
                // Always written to the local machine, also for an additional console

                EnsureRegKeysExist(true);
                SetKeyValue(m_LdRegKey, m_UploadWinFileChecked, value ? true.ToString() : false.ToString());
            }
        }

        /// <summary>
        /// Whether the 'Mac DF install/update' custom action indicated they want to upload the Mac installer file
        /// </summary>
        public static bool UploadMacFileChecked
        {
            get
            {
                // Always read from the local machine, also for an additional console

                string lastUploadMacFileChecked = GetKeyValue(m_LdRegKey, m_UploadMacFileChecked);

                if ((lastUploadMacFileChecked == "1") || 
                    (lastUploadMacFileChecked.ToLower() == true.ToString().ToLower()))
                {
                    return true;
                }
			
                //Default to false.
                return false;
            }
            set
            {
                // Always written to the local machine, also for an additional console

                EnsureRegKeysExist(true);
                SetKeyValue(m_LdRegKey, m_UploadMacFileChecked, value ? true.ToString() : false.ToString());
            }
        }

        /// <summary>
        /// Cleanup key value pairs under the Stamping\Data key - Any old client package stamping 
        /// (usernames,passwords, etc.) kept as stored on the node on install of the plugin.
        /// </summary>
        public static void RemoveMiscSubkeys()
        {
            // Only these three values are removed, and always from the local machine. The
            // Stamping\Data key itself is kept.
            DeleteKeyValue(m_LandeskCustomDataRegkey, m_DfcPasswordRegKeyName);
            DeleteKeyValue(m_LandeskCustomDataRegkey, m_MacDfUsernameRegKeyName);
            DeleteKeyValue(m_LandeskCustomDataRegkey, m_MacDfPasswordRegKeyName);		
        }

        private static void DeleteKeyValue(string keyPath, string name)
		{
            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath, true);
                if(key != null)
                {
                    // Passing false means a value that is already gone does not throw.
                    key.DeleteValue(name, false);		
                }
            }
            catch (Exception)
            {
                //No big deal...
            }
        }

        /// <summary>
        /// Determines whether the DFC registry has the key necessary to accept a server name from the user.
        /// </summary>
        public static bool TestServerNameEnabled()
        {
            // Get the servername saved in registry - If set up, we know the registry key is enabled.
            string srvName = GetKeyValue(m_LdRegKey, m_TestServerName);
            // A missing key or value also gives an empty string, so both read as disabled.
            if (srvName != string.Empty)
            {
                return true;
            }
            return false;
        }

		private static string m_LandeskCustomDataRegkey = @"SOFTWARE\LANDesk\ManagementSuite\Stamping\Data";
		private static string m_DfcPasswordRegKeyName = "E9A9B782DF4E";
		private static string m_MacDfUsernameRegKeyName = "17E6C704CE31";
		private static string m_MacDfPasswordRegKeyName = "BC1279503BEC"; 
		
        private static string m_DfRegKey = @"SOFTWARE\Obvilix\Deep Freeze Enterprise";
		/// <summary>
		/// The plugin's settings live in a child key of the Deep Freeze key. EnsureRegKeysExist
		/// creates both.
		/// </summary>
		private static string m_LdRegKey = m_DfRegKey + @"\LANDesk";

		private static string m_lastWinInstallFileName = "LastWinInstallFile";
        private static string m_lastWinConfigUpdateFile = "LastWinConfigFile";
		private static string m_lastMacInstallFileName = "LastMacInstallFile";
        private static string m_UpdateDfcPwChecked = "UpdateDfcPwCheckLastval";
        private static string m_UpdateDfMacUserPwChecked = "UpdateDfMacUserPwCheckLastval";
        private static string m_UploadWinFileChecked = "UploadWinFileCheckedLastval";
        private static string m_UploadMacFileChecked = "UploadMacFileCheckedLastval";
        private static string m_TestServerName = "TestServerName"; //Put in place for testing only. 

        
		// NOTE: For some reason tasks created with the original plugin failed due to invalid 
		// parameters.  Solution was to add a new value - thus tasks created in pre-2.1 plugins
		// need to be re-created.
		private static string m_initialTasksCreated = "InitialTasksCreated_11";
		private static string m_initialTasksCreatedOld = "InitialTasksCreated";
		private static string m_RegistrationStatus = "RegistrationStatus";
		private static string m_DfInstallDir = @"Install directory";

		private static string m_tasksNotCreatedValue = "0";
		/// <summary>
		/// Stored as strings, and only the exact "0" means not created.
		/// </summary>
		private static string m_tasksAlreadyCreatedValue = "1";
		private static double s_dRememberDays = 30;
		/// <summary>
		/// Day is multiplied by 1000000 and month by 10000, leaving four decimal digits for the
		/// year and two for the month.
		/// </summary>
		private static int s_iDayMultiplier = 1000000;
		private static int s_iMonthMultiplier = 10000;
#endregion
	}
}
