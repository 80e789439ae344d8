// Stands in for the Windows window manager behind user32's window functions: libwin32stub.so asks it about Mono's real controls.
using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Win32Stub {
	public static class WindowSystem {
		// The operation numbers of win32.c.
		const int GetClientRect = 1, ClientToScreen = 2, ScreenToClient = 3, FindWindowEx = 4, GetDC = 5, ReleaseDC = 6,
			InvalidateRect = 7, UpdateWindow = 8, PostMessageOp = 9, GetFocus = 10, SetFocus = 11, IsWindowVisible = 12,
			GetCursorPos = 13;

		delegate IntPtr Callback(int op, IntPtr hwnd, IntPtr a, IntPtr b, IntPtr c);
		[DllImport("libwin32stub.so")] static extern void Win32StubSetCallback(Callback callback);

		// Kept here so the collector never frees what native code calls.
		static Callback callback;
		static ConditionalWeakTable<Control, string> classNames = new ConditionalWeakTable<Control, string>();
		static Hashtable inkCapture = new Hashtable();

		static readonly Type xplatUI = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI");
		static readonly Type msgType = typeof(Control).Assembly.GetType("System.Windows.Forms.Msg");
		const BindingFlags Static = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
		static readonly Type[] messageArgs = { typeof(IntPtr), msgType, typeof(IntPtr), typeof(IntPtr) };

		public static void Install() {
			if (callback != null)
				return;
			callback = new Callback(Call);
			Win32StubSetCallback(callback);
		}

		public static void SetClassName(Control control, string className) {
			classNames.Remove(control);
			classNames.Add(control, className);
		}

		public static IntPtr SendMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam) {
			return (IntPtr)xplatUI.GetMethod("SendMessage", Static, null, messageArgs, null)
				.Invoke(null, new object[] { hwnd, Enum.ToObject(msgType, msg), wParam, lParam });
		}

		public static bool PostMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam) {
			return (bool)xplatUI.GetMethod("PostMessage", Static, null, messageArgs, null)
				.Invoke(null, new object[] { hwnd, Enum.ToObject(msgType, msg), wParam, lParam });
		}

		public static void SetInkCapture(IntPtr hwnd, bool captured) {
			if (captured)
				inkCapture[hwnd] = true;
			else
				inkCapture.Remove(hwnd);
		}

		public static bool IsInkCapture(IntPtr hwnd) {
			return inkCapture.ContainsKey(hwnd);
		}

		// Answers win32.c; 0 is Windows' failure answer, also for a handle that is no control.
		static IntPtr Call(int op, IntPtr hwnd, IntPtr a, IntPtr b, IntPtr c) {
			try {
				Control control = hwnd == IntPtr.Zero ? null : Control.FromHandle(hwnd);
				if (control != null && control.InvokeRequired)
					return (IntPtr)control.Invoke(callback, op, hwnd, a, b, c);
				if (op == GetFocus)
					return (IntPtr)xplatUI.GetMethod("GetFocus", Static).Invoke(null, null);
				if (op == GetCursorPos) {
					WritePoint(a, Cursor.Position);
					return (IntPtr)1;
				}
				if (op == FindWindowEx)
					return Find(hwnd, control, b, c, a);
				if (control == null)
					return IntPtr.Zero;
				switch (op) {
				case GetClientRect:
					Marshal.Copy(new int[] { 0, 0, control.ClientSize.Width, control.ClientSize.Height }, 0, a, 4);
					return (IntPtr)1;
				case ClientToScreen:
					WritePoint(a, control.PointToScreen(ReadPoint(a)));
					return (IntPtr)1;
				case ScreenToClient:
					WritePoint(a, control.PointToClient(ReadPoint(a)));
					return (IntPtr)1;
				case GetDC:
					return hwnd;
				case ReleaseDC:
					return (IntPtr)(a == hwnd ? 1 : 0);
				case InvalidateRect:
					if (a == IntPtr.Zero)
						control.Invalidate();
					else {
						int[] r = new int[4];
						Marshal.Copy(a, r, 0, 4);
						control.Invalidate(Rectangle.FromLTRB(r[0], r[1], r[2], r[3]));
					}
					return (IntPtr)1;
				case UpdateWindow:
					control.Update();
					return (IntPtr)1;
				case PostMessageOp:
					return (IntPtr)(PostMessage(hwnd, (int)a, b, c) ? 1 : 0);
				case SetFocus:
					IntPtr previous = (IntPtr)xplatUI.GetMethod("GetFocus", Static).Invoke(null, null);
					if (control is Form)
						((Form)control).Activate();
					else
						control.Focus();
					return previous;
				case IsWindowVisible:
					// Visible is false when a parent is hidden.
					return (IntPtr)(control.Visible ? 1 : 0);
				}
			} catch (Exception) {
			}
			return IntPtr.Zero;
		}

		// FindWindowEx: the top-level forms for parent 0, else the parent's direct children, after childAfter;
		// a null class or title matches any.
		static IntPtr Find(IntPtr parent, Control control, IntPtr classPtr, IntPtr titlePtr, IntPtr childAfter) {
			IEnumerable windows = parent == IntPtr.Zero ? (IEnumerable)Application.OpenForms : control != null ? control.Controls : null;
			string className = Marshal.PtrToStringAnsi(classPtr), title = Marshal.PtrToStringAnsi(titlePtr);
			bool after = childAfter == IntPtr.Zero;
			if (windows == null)
				return IntPtr.Zero;
			foreach (Control window in windows) {
				if (!window.IsHandleCreated)
					continue;
				if (!after) {
					after = window.Handle == childAfter;
					continue;
				}
				string windowClass;
				if ((className == null || classNames.TryGetValue(window, out windowClass) && string.Equals(windowClass, className, StringComparison.OrdinalIgnoreCase))
					&& (title == null || string.Equals(window.Text, title, StringComparison.OrdinalIgnoreCase)))
					return window.Handle;
			}
			return IntPtr.Zero;
		}

		static Point ReadPoint(IntPtr p) {
			return new Point(Marshal.ReadInt32(p), Marshal.ReadInt32(p, 4));
		}

		static void WritePoint(IntPtr p, Point point) {
			Marshal.WriteInt32(p, point.X);
			Marshal.WriteInt32(p, 4, point.Y);
		}
	}
}
