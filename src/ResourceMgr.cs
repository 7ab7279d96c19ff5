using System.Resources;

namespace LANDesk.ManagementSuite.Obvilix
{
	/// <summary>
	/// The plug-in's string table, the embedded resources "DeepFreezePlugin.DFResources".
	/// </summary>
	public class ResourceMgr
	{
		private static ResourceManager s_Resources =
			new ResourceManager("DeepFreezePlugin.DFResources", typeof(ResourceMgr).Assembly);

		public static string GetString(string name)
		{
			return s_Resources.GetString(name);
		}

		/// <summary>
		/// Menu texts stand in the same table; "sep" gives "-", which a menu shows as a separator.
		/// </summary>
		public static string GetMenuString(string name)
		{
			return GetString(name);
		}
	}
}
