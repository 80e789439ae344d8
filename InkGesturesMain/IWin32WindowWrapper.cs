using System;
using System.Windows.Forms;

namespace DradaZo.InkGestures
{
	/// <summary>
	/// Lets a window that is not a Windows Forms control (a Word window) own a dialog.
	/// </summary>
	public class IWin32WindowWrapper : IWin32Window
	{
		private IntPtr handle;

		public IWin32WindowWrapper(IntPtr handle)
		{
			this.handle = handle;
		}

		public IntPtr Handle
		{
			get { return handle; }
		}
	}
}
