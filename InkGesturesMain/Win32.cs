/*
 * Collects Win32 message constants, P/Invoke declarations for user32, gdi32, shell32, kernel32 and
 * uxtheme, the native structures they take, and helpers that split 32-bit values into words.
 * Window handles appear as int in some declarations and IntPtr in others, so callers cast between
 * them, as ScrollbarWindow does with AssignHandle. XPThemesEnabled checks the OS version and loads
 * uxtheme dynamically before it calls that library's imports.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace DradaZo.InkGestures {
	/// <summary>
	/// Win32 API constants, functions and structures.
	/// </summary>
	public class Win32 {
		public const int		WM_CREATE					= 0x0001;
		public const int		WM_ERASEBKGND				= 0x0014;
		public const int		WM_DESTROY					= 0x0002;
		public const int		WM_MOUSEMOVE				= 0x0200;
		public const int		WM_CHAR						= 0x0102;
		public const int		WM_KEYDOWN					= 0x0100;
		public const int		WM_KEYUP					= 0x0101;
		public const int		WM_NCDESTROY				= 0x0082;
		public const int		WM_LBUTTONDOWN				= 0x0201;
		public const int		WM_LBUTTONUP				= 0x0202;
		public const int		WM_RBUTTONDOWN				= 0x0204;
		public const int		WM_RBUTTONUP				= 0x0205;
		public const int		WM_LBUTTONDBLCLK			= 0x0203;
		public const int		WM_RBUTTONDBLCLK			= 0x0206;
		public const int		WM_MOUSEWHEEL				= 0x020A;
		public const int		WM_HSCROLL					= 0x0114;
		public const int		WM_VSCROLL					= 0x0115;
		public const int		WM_PAINT					= 0x000F;
		public const int		WM_SIZE						= 0x0005;
		public const int		WM_MOVE						= 0x0003;
		public const int		WM_ENTERIDLE				= 0x0121;
		public const int		WM_USER						= 0x0400;
		public const int		WM_SETFOCUS					= 0x0008;
		public const int		WM_WINDOWPOSCHANGED			= 0x0047;
		public const int		WM_ACTIVATE					= 0x0006;
		public const int		SW_SHOWNOACTIVATE			= 0x0004;
		public const int		QS_ALLINPUT					= 0x04FF;
		/// <summary>
		/// A private message in the WM_USER range, so it cannot collide with system messages below
		/// WM_USER.
		/// </summary>
		public const int		WM_JM_IDLE					= WM_USER + 10;

		/// <summary>
		/// The scroll bar message that ScrollbarWindow intercepts; its lParam points to a
		/// SCROLLINFO.
		/// </summary>
		public const int		SBM_SETSCROLLINFO			= 0x00E9;
		public const int		SW_SHOWNORMAL				= 0x0001;

		[DllImport("user32.dll")]	public static extern int FindWindow(string lpClassName,string lpWindowName);
		[DllImport("user32.dll")]	public static extern int SetForegroundWindow(int hWnd);
		/// <summary>
		/// The delegate is marshaled as a callback function pointer and must stay referenced for
		/// the whole call.
		/// </summary>
		[DllImport("user32.dll")]	public static extern bool EnumChildWindows(int hWndParent,Delegate lpEnumFunc,int lParam);
		[DllImport("user32.dll")]	public static extern int GetWindowText(int hWnd,System.Text.StringBuilder s,int nMaxCount);
		[DllImport("user32.dll")]	public static extern int GetWindowTextLength(int hwnd);
		
		[DllImport("user32.dll")]	public static extern int GetDesktopWindow();


		[DllImport("user32.dll")]	public static extern int FindWindowEx (int parentHWnd, int childAfterHWnd, string clazz, string windowName);

	
		[DllImport("user32.dll")]	public static extern IntPtr GetDC(IntPtr handle);
		[DllImport("user32.dll")]	public static extern int ReleaseDC(IntPtr handle, IntPtr hdc);
		[DllImport("user32.dll")]	public static extern int ScreenToClient(IntPtr hwnd, ref POINT lpPoint);
		[DllImport("user32.dll")]	public static extern int ClientToScreen(IntPtr hwnd, ref POINT lpPoint);

		[DllImport("user32")]		public static extern int HideCaret(IntPtr hwnd);
		[DllImport("user32")]		public static extern int ShowCaret(IntPtr hwnd);
		[DllImport("user32")]		public static extern int DestroyCaret();
		[DllImport("user32")]		public static extern int GetClientRect(IntPtr hwnd, ref RECT lpRect);

		/// <summary>
		/// Used with QS_ALLINPUT; the high word of the result, readable through Highword, tells
		/// which kinds of messages are currently waiting.
		/// </summary>
		[DllImport("user32.dll")]   public static extern uint GetQueueStatus(uint fuFlags);

		[DllImport("user32.dll")]	public static extern IntPtr PostMessage(IntPtr hWnd, int  msg,  int wParam, int lParam);

		[DllImport("user32")]		public static extern int SetFocus(IntPtr hwnd);
		[DllImport("user32")]		public static extern int SetCaretPos(int x, int y);
		[DllImport("user32")]		public static extern int GetCaretPos(ref POINT lpPoint);

		[DllImport("user32.dll")]	public static extern int GetCursorPos(ref POINT lpPoint);
		[DllImport("user32.dll")]	public static extern IntPtr SetActiveWindow(IntPtr hWnd);
		
		[DllImport("user32")]		public static extern int IsWindowVisible(IntPtr hWnd);
		[DllImport("gdi32.dll")]	public static extern int Rectangle(IntPtr hDC, int x1, int y1, int x2, int y2);
		[DllImport("gdi32.dll")]	public static extern int MoveToEx(IntPtr hDC, int  x1, int  y1, IntPtr lpPoint);
		[DllImport("gdi32.dll")]	public static extern int LineTo(IntPtr hDC, int  x1, int  y1);

		[DllImport("user32.dll")]   public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

		[DllImport("user32.dll")]	public static extern IntPtr GetFocus();

		[DllImport("user32.dll")]   public static extern bool InvalidateRect(IntPtr hWnd, ref RECT lpRect, bool bErase);
		/// <summary>
		/// Passing IntPtr.Zero as the rectangle invalidates the whole client area, which the ref
		/// RECT overload cannot express.
		/// </summary>
		[DllImport("user32.dll")]	public static extern bool InvalidateRect(IntPtr hWnd, IntPtr lpRect, bool bErase);
		[DllImport("user32.dll")]   public static extern bool UpdateWindow(IntPtr hWnd);
		[DllImport("user32.dll")]   public static extern bool RedrawWindow(IntPtr hWnd, IntPtr lprcUpdate, IntPtr hrgnUpdate, uint flags);

		[DllImport("user32.dll")]   public static extern bool GetUpdateRect(IntPtr hWnd, ref RECT lpRect, bool bErase);

		[DllImport("user32.dll")]	public static extern IntPtr BeginPaint(IntPtr hwnd, ref PAINTSTRUCT ps);
		[DllImport("user32.dll")]	public static extern bool EndPaint(IntPtr hwnd, ref PAINTSTRUCT ps);

		[DllImport("shell32.dll")]	public static extern IntPtr ShellExecute(IntPtr hwnd,[MarshalAs(UnmanagedType.LPTStr)]string lpOperation,
																				 [MarshalAs(UnmanagedType.LPTStr)]string lpFile,
                                                                                 [MarshalAs(UnmanagedType.LPTStr)]string lpParameters,
																				 [MarshalAs(UnmanagedType.LPTStr)]string lpDirectory,
                                                                                 int nShowCmd);

		[DllImport("kernel32.dll")]	public static extern IntPtr LoadLibrary(string path);
		[DllImport("kernel32.dll")]	public static extern IntPtr GetProcAddress(IntPtr library, string procName);
		[DllImport("kernel32.dll")]	public static extern bool FreeLibrary(IntPtr library);

		[DllImport("uxtheme.dll")]	public static extern bool IsThemeActive();
		[DllImport("uxtheme.dll")]	public static extern bool IsAppThemed();

		/// <summary>
		/// Field order and sizes must match the native PAINTSTRUCT for BeginPaint and EndPaint to
		/// marshal it; SizeConst fixes the reserved array at 32 bytes.
		/// </summary>
		public struct PAINTSTRUCT {
			public IntPtr hdc;
			public bool fErase;
			public RECT rcPaint;
			public bool fRestore;
			public bool fIncUpdate;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=32)]
			public byte[] rgbReserved;
		}

		public struct RECT {
			public int left;
			public int top;
			public int right;
			public int bottom;
		}

		/// <summary>
		/// Passed by ref, so ScreenToClient, ClientToScreen, GetCaretPos and GetCursorPos write
		/// their results back into it.
		/// </summary>
		public struct POINT {
			public int x;
			public int y;
		}

		/// <summary>
		/// Example: 0x00050003 gives 5 here and 3 from Lowword.
		/// </summary>
		public static ushort Highword(uint value) {
			return (ushort)((value >> 16));
		}

		public static ushort Highword(IntPtr ip) {
			// The arithmetic shift can bring in sign bits for negative values, but the ushort cast
			// keeps only the lower 16 bits of the shifted result, so 0xFFFF0001 gives 0xFFFF.
			return (ushort)(((int)ip >> 16));
		}

		public static ushort Lowword(uint value){
			return (ushort)((value)&0xFFFF);
		}

		public static ushort Lowword(IntPtr ip){
			return (ushort)((int)ip&0xFFFF);
		}

		/// <summary>
		/// Fields are laid out in the same order as the native SCROLLINFO, so Message.GetLParam can
		/// copy it out of the message's lParam.
		/// </summary>
		[Serializable]
		public struct SCROLLINFO {
			public int cbSize;
			public int fMask;
			public int nMin;
			public int nMax;
			public int nPage;
			public int nPos;
			public int nTrackPos;
		};

		public static bool XPThemesEnabled() {
			OperatingSystem os = System.Environment.OSVersion;
			// && binds tighter than ||, so this accepts major version 5 with minor version 1 or
			// above, or any major version above 5.
			if(os.Platform == PlatformID.Win32NT && (os.Version.Major == 5 && os.Version.Minor >= 1 || os.Version.Major > 5)) {
				// Loading uxtheme by hand first means the static imports below are called only
				// when the library and its IsThemeActive export exist, since DllImport resolves
				// them only at the first call.
				IntPtr lib = LoadLibrary("uxtheme.dll");
				if(!lib.Equals(IntPtr.Zero)) {
					if(!GetProcAddress(lib, "IsThemeActive").Equals(IntPtr.Zero) && IsThemeActive()) {
						// Returns true only when themes are active system-wide and also enabled
						// for this application.
						bool active = IsAppThemed();
						FreeLibrary(lib);
						return active;
					}
				}
				FreeLibrary(lib);
			}
			return false;
		}

		/// <summary>
		/// All members are static; the constructor holds no state.
		/// </summary>
		public Win32() {
		}
	}
}
