using System;
using System.Windows.Forms;
using Microsoft.Office.Core;

namespace DradaZo.InkGestures {
	/// <summary>
	/// Subclasses a command bar's window by handle and passes left button presses and releases
	/// to processBtnDown and processBtnUp.
	/// </summary>
	public class CmdBarWindow : NativeWindow, IDisposable {
		protected CommandBar cmdBar;
		protected bool inkBtnDown = false;
		protected bool eraserBtnDown = false;

		public CmdBarWindow(IntPtr handle, CommandBar cmdBar, bool docked) {
			this.cmdBar = cmdBar;
			AssignHandle(handle);
		}

		protected override void WndProc(ref Message m) {
			if(m.Msg == Win32.WM_LBUTTONDOWN)
				processBtnDown(m.LParam);
			else if(m.Msg == Win32.WM_LBUTTONUP)
				processBtnUp(m.LParam);
			base.WndProc(ref m);
		}

		protected virtual void processBtnDown(IntPtr lParam) {
		}

		protected virtual void processBtnUp(IntPtr lParam) {
		}

		public void Dispose() {
			if(this.Handle == IntPtr.Zero)
				return;
			this.ReleaseHandle();
		}
	}
}
