/*
 * Wraps an Office command-bar window titled with InkDrawingAndWritingText, either floating or
 * docked, and turns mouse clicks on its pen popup into DrawingInkBtnClick events. processBtnDown
 * hit-tests the press point against the popup and records a pending press in penBtnDown.
 * processBtnUp hit-tests the release point and raises the event only when both points land on the
 * popup. The static lookups find the native window with FindWindowEx and cache one wrapper per
 * handle in a shared table, replacing entries whose wrapper has lost its handle.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace DradaZo.InkGestures
{
	public partial class InkDrawingWindow : CmdBarWindow
	{
		private bool penBtnDown = false;
		private static ArrayList penBtns = new ArrayList();
		public static string InkDrawingAndWritingText = "Ink Drawing and Writing";
		private static CommandBarPopup inkBtn;
		private static CommandBarButton eraserBtn;
		private static Hashtable inkDrawingWindows = new Hashtable();

		public static event BtnClickDelegate DrawingInkBtnClick;
		public static event BtnClickDelegate DrawingEraserBtnClick;

		protected override void processBtnDown(IntPtr lParam)
		{
			// All three press flags are cleared first, so a press that misses the popup or hits a
			// COM error leaves no state from an earlier press.
			inkBtnDown = false;
			eraserBtnDown = false;
			penBtnDown = false;
			CommandBarPopup popup = OfficeControls.InkDrawingWritingPenBtn;
			if(popup != null)
			{
				// A COMException from the popup is swallowed, and penBtnDown stays false.
				try
				{
					if(popup.Visible)
					{
						Win32.POINT pt = new Win32.POINT();
						pt.x = Win32.Lowword(lParam);
						pt.y = Win32.Highword(lParam);
						// lParam carries client coordinates, x in the low word and y in the high
						// word. They are converted to screen coordinates because accHitTest takes
						// screen points.
						Win32.ClientToScreen(Handle, ref pt);
						object ink = popup.accHitTest(pt.x, pt.y);
						if(ink != null)
						{
							penBtnDown = true;
							return;
						}
					}
				}
				catch(COMException){}
			}
		}

		protected override void processBtnUp(IntPtr lParam)
		{
			// Only a release that follows a press on the popup is considered, so pressing
			// elsewhere and releasing over the popup raises nothing.
			if(penBtnDown)
			{
				CommandBarPopup popup = OfficeControls.InkDrawingWritingPenBtn;
				if(popup == null)
				{
					// If the popup is gone by release time, the pending press is dropped without
					// an event.
					penBtnDown = false;
					return;
				}

				Win32.POINT pt = new Win32.POINT();
				pt.x = Win32.Lowword(lParam);
				pt.y = Win32.Highword(lParam);
				Win32.ClientToScreen(Handle, ref pt);
				object ink = null;
				try
				{
					ink = popup.accHitTest(pt.x, pt.y);
				}
				catch(COMException){}
				if(ink != null)
				{
					OnDrawingInkBtnClick();
				}
				// Cleared after every handled release, hit or miss, so each click needs a fresh
				// press.
				penBtnDown = false;
			}
		}

		protected void OnDrawingInkBtnClick()
		{
			if(DrawingInkBtnClick != null)
			{
				DrawingInkBtnClick();
			}
		}

		/// <summary>
		/// Floating bars are searched from the desktop (parent 0) by class and caption. A zero
		/// handle is never cached, so a failed search returns null.
		/// </summary>
		public static InkDrawingWindow GetFloatingCmdBarWindow(CommandBar cmdBar)
		{
			// First check hashtable
			IntPtr floatWindow = new IntPtr(Win32.FindWindowEx(0,0,"msoCommandBar", InkDrawingAndWritingText));
			InkDrawingWindow inkWindow = inkDrawingWindows[floatWindow] as InkDrawingWindow;
			if(inkWindow != null)
			{
				// A cached wrapper whose Handle is zero no longer holds its window. Its entry is
				// removed and a new wrapper is built, so the Add below finds no duplicate key.
				if(inkWindow.Handle == IntPtr.Zero)
				{
					// refences are no longer correct, remove
					inkDrawingWindows.Remove(floatWindow);
					inkWindow = null;
				}
				else
				{
					return inkWindow;
				}
			}

			// Try and find window
			if(floatWindow != IntPtr.Zero)
			{
				inkWindow = new InkDrawingWindow(floatWindow, cmdBar, false);
				inkDrawingWindows.Add(floatWindow, inkWindow);
				return inkWindow;
			}
			return null;
		}

		/// <summary>
		/// Checks the dock bars under handle in the order left, right, top, bottom and uses the
		/// first that holds the bar. If there is no left dock bar, it returns null without checking
		/// the others.
		/// </summary>
		public static InkDrawingWindow GetDockedCmdBarWindow(IntPtr handle, CommandBar cmdBar)
		{
			// Find window docked on the left
			IntPtr dockBar = new IntPtr(Win32.FindWindowEx((int) handle,0,"MsoCommandBarDock","MsoDockLeft"));
			if(dockBar == IntPtr.Zero)
				return null;
			IntPtr dockedWindow = new IntPtr(Win32.FindWindowEx((int) dockBar,0,"MsoCommandBar", InkDrawingAndWritingText));
			// if not then find window docked on the right
			if(dockedWindow == IntPtr.Zero)
			{
				dockBar = new IntPtr(Win32.FindWindowEx((int) handle,0,"MsoCommandBarDock","MsoDockRight"));
				dockedWindow = new IntPtr(Win32.FindWindowEx((int) dockBar,0,"MsoCommandBar", InkDrawingAndWritingText));
			}
			// if not then find window docked on the top
			if(dockedWindow == IntPtr.Zero)
			{
				dockBar = new IntPtr(Win32.FindWindowEx((int) handle,0,"MsoCommandBarDock","MsoDockTop"));
				dockedWindow = new IntPtr(Win32.FindWindowEx((int) dockBar,0,"MsoCommandBar", InkDrawingAndWritingText));
			}
			// if not then find window docked on the bottom
			if(dockedWindow == IntPtr.Zero)
			{
				dockBar = new IntPtr(Win32.FindWindowEx((int) handle,0,"MsoCommandBarDock","MsoDockBottom"));
				dockedWindow = new IntPtr(Win32.FindWindowEx((int) dockBar,0,"MsoCommandBar", InkDrawingAndWritingText));
			}
			if(dockedWindow != IntPtr.Zero)
			{
				// First check hashtable
				InkDrawingWindow inkWindow = inkDrawingWindows[dockedWindow] as InkDrawingWindow;
				if(inkWindow != null)
				{
					if(inkWindow.Handle == IntPtr.Zero)
					{
						// refences are no longer correct, remove
						inkDrawingWindows.Remove(dockedWindow);
						inkWindow = null;
					}
					else
					{
						return inkWindow;
					}
				}

				inkWindow = new InkDrawingWindow(dockedWindow, cmdBar, true);
				inkDrawingWindows.Add(dockedWindow, inkWindow);
				return inkWindow;
			}
			return null;
		}

		private void eraserBtn_Click(CommandBarButton Ctrl, ref bool CancelDefault)
		{
			if(DrawingEraserBtnClick != null)
			{
				DrawingEraserBtnClick();
			}
		}

		/// <summary>
		/// A direct click on the button raises the same event as the press-and-release path.
		/// </summary>
		private void InkDrawingWindow_Click(CommandBarButton Ctrl, ref bool CancelDefault)
		{
			OnDrawingInkBtnClick();
		}
	}
}
