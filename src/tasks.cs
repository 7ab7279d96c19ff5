using System.Net.Sockets;
using Microsoft.Win32;
using System.Xml.Serialization;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Windows.Forms; 
using LANDesk.ManagementSuite.FormsFramework;
using LANDesk.ManagementSuite.Security;
using System.Data.SqlClient;
using LANDesk.ManagementSuite.Database;
using LANDesk.ManagementSuite.CrossPlatform;
using System.Security;
namespace LANDesk.ManagementSuite.Obvilix
{
	public enum EDeepFreezeTaskType
	{
		/// <summary>
		/// Zero is the default for an unset value, so it marks a task type that was never assigned.
		/// </summary>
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
	/// The XML namespace is part of the serialized form, so changing it breaks exchange with the
	/// web service that returns these values.
	/// </summary>
	[XmlType(Namespace="http://www.obvilix.com")]
	public enum REGRESULT
	{
		INSERTED,
		NOT_INSERTED,
		ERROR		
	}
}
