using System;
using System.Collections;
using System.Windows.Forms;
using Microsoft.Office.Interop.Word;

namespace DradaZo.InkGestures {
	/// <summary>
	/// Subclasses the document pane window ("_WwG") of a Word document window and reports what
	/// happens to it: scrolling, resizing, splitting, keys, and the window going or being replaced.
	/// </summary>
	public class WordWindow : NativeWindow, IDisposable {
		public delegate void ScrollDelegate();
		public delegate void ClearInkDelegate();
		public delegate void SplitDelegate();
		public delegate void UnsplitDelegate();
		public delegate void DisableGesturesDelegate();
		public delegate void KeystrokeReceivedDelegate();
		public delegate void ResizeDelegate();
		public delegate void DestroyDelegate();
		public delegate void HandleChangeDelegate(WordWindow ww, IntPtr newHandle);
		public delegate void IdleDelegate();

		public event ScrollDelegate Scroll;
		public event ClearInkDelegate ClearInk;
		public event SplitDelegate Split;
		public event UnsplitDelegate Unsplit;
		public event DisableGesturesDelegate DisableGestures;
		public event KeystrokeReceivedDelegate KeystrokeReceived;
		public event ResizeDelegate Resize;
		public event DestroyDelegate Destroy;
		public event HandleChangeDelegate HandleChange;
		/// <summary>
		/// Raised each time the message queue has emptied.
		/// </summary>
		public static event IdleDelegate Idle;

		/// <summary>
		/// Posted by InkGesturesCtl to show the intro window once the pane is idle.
		/// </summary>
		public const int WM_SHOWINTRO = Win32.WM_USER + 2;

		/// <summary>
		/// Live (not disposed) windows, checked for splits and replaced panes when idle.
		/// </summary>
		private static ArrayList windows = new ArrayList();

		private Document document;
		private Pane pane;
		private IntPtr mainWindowHandle;
		private int paneCount;
		private System.Drawing.Size size;
		private bool active = false;
		private bool reactivate = false;
		private ScrollbarWindow [] scrollbars = new ScrollbarWindow[0];

		static WordWindow() {
			System.Windows.Forms.Application.Idle += new EventHandler(application_Idle);
		}

		/// <summary>
		/// Finds the pane window of doc's active pane under Word's main window. With no main window
		/// handle (0), the main window is looked up by class and title as Windows lists it.
		/// </summary>
		public WordWindow(IntPtr mainWindowHandle, Document doc) {
			document = doc;
			Window window = doc.ActiveWindow;
			pane = window.ActivePane;
			if(mainWindowHandle == IntPtr.Zero)
				mainWindowHandle = (IntPtr)Win32.FindWindowEx(0, 0, "OpusApp", window.Caption + " - Microsoft Word");
			this.mainWindowHandle = mainWindowHandle;

			int index = 0;
			foreach(Pane p in window.Panes) {
				if(p == pane)
					break;
				index++;
			}
			IntPtr wwb = paneParent();
			IntPtr wwg = IntPtr.Zero;
			for(int i = 0; i <= index; i++)
				wwg = (IntPtr)Win32.FindWindowEx((int)wwb, (int)wwg, "_WwG", null);
			if(wwg == IntPtr.Zero)
				throw new InvalidOperationException("No document pane window found");
			paneCount = countPanes();
			AssignHandle(wwg);
			Win32.RECT rect = new Win32.RECT();
			Win32.GetClientRect(wwg, ref rect);
			size = new System.Drawing.Size(rect.right, rect.bottom);

			// each pane has a vertical and a horizontal scroll bar, in the panes' order
			IntPtr bar = IntPtr.Zero;
			for(int i = 0; i < 2 * index; i++)
				bar = (IntPtr)Win32.FindWindowEx((int)wwb, (int)bar, "ScrollBar", null);
			ArrayList bars = new ArrayList();
			for(int i = 0; i < 2; i++) {
				bar = (IntPtr)Win32.FindWindowEx((int)wwb, (int)bar, "ScrollBar", null);
				if(bar == IntPtr.Zero)
					break;
				Win32.GetClientRect(bar, ref rect);
				ScrollbarWindow sw = new ScrollbarWindow((int)bar, this, rect.bottom > rect.right);
				sw.Scroll += new ScrollbarWindow.ScrollDelegate(scrollbar_Scroll);
				bars.Add(sw);
			}
			scrollbars = (ScrollbarWindow [])bars.ToArray(typeof(ScrollbarWindow));
			windows.Add(this);
		}

		public Document Document {
			get { return document; }
		}

		/// <summary>
		/// Word's pane this window shows; the add-in keys its windows by it.
		/// </summary>
		public Pane Pane {
			get { return pane; }
		}

		public IntPtr MainWindowHandle {
			get { return mainWindowHandle; }
		}

		/// <summary>
		/// Whether gestures are on in this window. Turned off while another Word window is the
		/// active one (the user switched windows), Reactivate remembers to turn them on again.
		/// </summary>
		public bool Active {
			get { return active; }
			set {
				if(active && !value)
					reactivate = Connect.Word != null && Connect.Word.ActiveWindow != null &&
						Connect.Word.ActiveWindow.ActivePane != pane;
				else if(value)
					reactivate = false;
				active = value;
			}
		}

		public bool Reactivate {
			get { return reactivate; }
		}

		private IntPtr paneParent() {
			IntPtr wwf = (IntPtr)Win32.FindWindowEx((int)mainWindowHandle, 0, "_WwF", null);
			return (IntPtr)Win32.FindWindowEx((int)wwf, 0, "_WwB", null);
		}

		private int countPanes() {
			IntPtr wwb = paneParent();
			int n = 0;
			IntPtr wwg = IntPtr.Zero;
			while((wwg = (IntPtr)Win32.FindWindowEx((int)wwb, (int)wwg, "_WwG", null)) != IntPtr.Zero)
				n++;
			return n;
		}

		/// <summary>
		/// A second pane appearing is a split, a pane going an unsplit.
		/// </summary>
		private void checkSplit() {
			int n = countPanes();
			if(n == 0 || n == paneCount)
				return;
			int old = paneCount;
			paneCount = n;
			if(n > old) {
				if(Split != null)
					Split();
			} else if(Unsplit != null)
				Unsplit();
		}

		private static void application_Idle(object sender, EventArgs e) {
			foreach(WordWindow ww in windows.ToArray())
				ww.checkWindow();
			if(Idle != null)
				Idle();
		}

		/// <summary>
		/// A pane window that is no longer under Word's window has gone (under Mono no WM_DESTROY
		/// reaches a subclass); when Word's window still shows a pane, the window was replaced.
		/// </summary>
		private void checkWindow() {
			IntPtr wwb = paneParent();
			if(Handle != IntPtr.Zero) {
				IntPtr wwg = IntPtr.Zero;
				while((wwg = (IntPtr)Win32.FindWindowEx((int)wwb, (int)wwg, "_WwG", null)) != IntPtr.Zero)
					if(wwg == Handle) {
						checkSplit();
						return;
					}
				onDestroy();
				disposeScrollbars();
				ReleaseHandle();
			}
			IntPtr newHandle = (IntPtr)Win32.FindWindowEx((int)wwb, 0, "_WwG", null);
			if(newHandle == IntPtr.Zero)
				return;
			windows.Remove(this);
			if(HandleChange != null)
				HandleChange(this, newHandle);
		}

		private void onDestroy() {
			// the ink overlay cannot stay on a window that goes
			if(active && DisableGestures != null)
				DisableGestures();
			if(Destroy != null)
				Destroy();
		}

		/// <summary>
		/// Resize when the client area changed size (Mono sends only WM_WINDOWPOSCHANGED).
		/// </summary>
		private void checkSize() {
			Win32.RECT rect = new Win32.RECT();
			Win32.GetClientRect(Handle, ref rect);
			if(rect.right != size.Width || rect.bottom != size.Height) {
				size = new System.Drawing.Size(rect.right, rect.bottom);
				if(Resize != null)
					Resize();
			}
			checkSplit();
		}

		private void scrollbar_Scroll(int nPos, bool vertical) {
			if(Scroll != null)
				Scroll();
		}

		protected override void WndProc(ref Message m) {
			switch(m.Msg) {
				case WM_SHOWINTRO:
					showIntroWindow();
					return;
				case Win32.WM_SIZE:
				case Win32.WM_WINDOWPOSCHANGED:
					base.WndProc(ref m);
					checkSize();
					return;
				case Win32.WM_KEYDOWN:
					if(KeystrokeReceived != null)
						KeystrokeReceived();
					break;
				case Win32.WM_MOUSEWHEEL:
					// the text moves under the ink
					if(ClearInk != null)
						ClearInk();
					break;
				case Win32.WM_DESTROY:
					onDestroy();
					break;
				case Win32.WM_NCDESTROY:
					base.WndProc(ref m);
					disposeScrollbars();
					if(Handle != IntPtr.Zero)
						ReleaseHandle();
					return;
			}
			base.WndProc(ref m);
		}

		private void showIntroWindow() {
			using(new EnableThemingInScope(true)) {
				IntroWindow wnd = new IntroWindow();
				wnd.ShowDialog(new IWin32WindowWrapper(mainWindowHandle));
				wnd.Dispose();
			}
		}

		private void disposeScrollbars() {
			foreach(ScrollbarWindow sw in scrollbars)
				sw.Dispose();
			scrollbars = new ScrollbarWindow[0];
		}

		public void Dispose() {
			windows.Remove(this);
			disposeScrollbars();
			if(Handle != IntPtr.Zero)
				ReleaseHandle();
		}
	}
}
