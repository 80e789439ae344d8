/*
 * Attaches to an existing scroll bar window by its handle and listens for SBM_SETSCROLLINFO
 * messages. For each one it raises Scroll with the message's position and the orientation given at
 * construction, before the window's own procedure runs. Dispose detaches from the handle.
 */
using System;
using System.Windows.Forms;

namespace DradaZo.InkGestures {
	public class ScrollbarWindow : NativeWindow , IDisposable {
		public delegate void ScrollDelegate(int nPos, bool vertical);
		public event ScrollDelegate Scroll;
		private WordWindow ww ;
		private bool vertical;

		private int handle = 0;
		public ScrollbarWindow(int handle, WordWindow ww, bool vertical) {
			this.handle = handle;
			this.ww = ww;
			// Subclassing starts here, so WndProc sees every message sent to that handle until
			// ReleaseHandle is called.
			AssignHandle((IntPtr)handle);
			this.vertical = vertical;
		}

		protected override void WndProc(ref Message m) {
			if ( m.Msg == Win32.SBM_SETSCROLLINFO && ww!=null)
			{
				//This message is sent whenever a window's scroll bars are changed.
				//This way we know that the scroll range/pagesize is changed

				Win32.SCROLLINFO si = (Win32.SCROLLINFO)m.GetLParam(typeof(Win32.SCROLLINFO));
				OnScroll(si.nPos, vertical);
			}
			// Forwarding after raising the event is required; otherwise the scroll bar would never
			// apply the new scroll info.
			base.WndProc(ref m);
		}

		protected void OnScroll(int nPos, bool vertical) {
			if(Scroll!=null)
				Scroll(nPos, vertical);
		}

		private string scrollinfoToString(Win32.SCROLLINFO si) {
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			
			sb.Append("cbSize: " + si.cbSize + "\n");
			sb.Append("fMask: " + si.fMask + "\n");
			sb.Append("nMax: " + si.nMax + "\n");
			sb.Append("nMin: " + si.nMin + "\n");
			sb.Append("nPage: " + si.nPage + "\n");
			sb.Append("nPos: " + si.nPos + "\n");
			sb.Append("nTrackPos: " + si.nTrackPos);

			return sb.ToString();
		}

		//Implement IDisposable.
		public void Dispose() 
		{
			if(this.Handle == IntPtr.Zero)
				return;

			//Clean from the subclassing 
			this.ReleaseHandle();
		}
	}
}
