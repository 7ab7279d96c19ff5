/*
 * Declares the task kinds, the toolbar image index shown for each task, and a registration result
 * that XML serialization places in its own namespace.
 */
using System.Net.Sockets;
using Microsoft.Win32;
using System.Xml.Serialization;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Windows.Forms; 
using System.Data.SqlClient;
using LANDesk.ManagementSuite.Database;
using System.Security;
namespace LANDesk.ManagementSuite.Obvilix
{
	/// <summary>
	/// Zero is invalid, so a default-initialized value never names a real task.
	/// </summary>
	public enum EDeepFreezeTaskType
	{
		invalid = 0,
		freeze = 1,		
		thaw = 2,		
		maint = 3,		
		install = 4,		
		uninstall = 5,		
		uninstall_leave_seed = 6,		
		upgrade = 7,		
		update = 8,		
		miniscanInstall = 9,		
		miniscanUninstall = 10,
		auto_update = 11
	}

	/// <summary>
	/// Image of a task in the task list: the toolbar's ImageIndex of the button that makes it.
	/// </summary>
	public enum TaskImageIndex
	{
		FreezeCmd = 0,
		ThawCmd = 1,
		MaintCmd = 2,
		DFInstallCmd = 3,
		DFUninstallCmd = 4,
		DFUninstallLeaveSeedCmd = 5,
		DFUpgradeCmd = 6,
		DFUpdateCmd = 7,
		/// <summary>
		/// Indices 8 and 9 are skipped, so from here on each value is its task type plus one, not
		/// minus one as above.
		/// </summary>
		MiniscanInstall = 10,
		MiniscanUninstall = 11,
		AutoUpdate = 12
	}

	[XmlType(Namespace="http://www.obvilix.com")]
	public enum REGRESULT
	{
		INSERTED,
		NOT_INSERTED,
		ERROR		
	}
}
