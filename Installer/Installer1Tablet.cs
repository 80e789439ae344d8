using System.ComponentModel;
using System.Runtime.InteropServices;

namespace DradaZo.InkGestures
{
	// Lets the setup (an installer host such as installutil) run this class as a custom action,
	// and declares the Windows call the Tablet PC check uses.
	[RunInstaller(true)]
	public partial class Installer1
	{
		//Flag whether this is running on a TabletPC or not//
		[DllImport("user32.dll", EntryPoint="GetSystemMetrics")]
		private static extern int GetSystemMetrics(int nIndex);
		// Index passed to GetSystemMetrics; a nonzero result means the system is a Tablet PC.
		const int SM_TABLETPC = 0x0056;
	}
}
