// Stand-in for the host console's tool window base class. The console is a Windows program that
// can't be had here; a tool is a plain Form that the host shows.
using System.Windows.Forms;

namespace LANDesk.ManagementSuite.WinConsole.Tools
{
	public class ToolForm : Form
	{
	}
}
