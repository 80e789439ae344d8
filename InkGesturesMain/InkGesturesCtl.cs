/*
 * Coordinates ink editing gestures in Word: one shared instance maps each Word pane to a
 * WordWindow, reacts to Word window and document events and to command bar clicks, and turns a
 * shared ink overlay and gesture manager on or off for one active window at a time. Enabling goes
 * through enableGestures, which picks or creates the WordWindow for the active pane and calls
 * enable, which attaches the overlay and GestureMgr to that window's handle and rolls back on
 * failure. State is shared through the static instance, word, activeWindow and windowTable, and
 * through the per-window caches of ink command bar windows. The constructor checks the license
 * first, and an expired add-in blocks enabling. The options dialog reads stored settings and
 * writes back the ones the user accepts.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;
using Microsoft.Ink;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using DradaZo.GestureLogger;


namespace DradaZo.InkGestures
{
	public partial class InkGesturesCtl : IDisposable
	{
		/// <summary>
		/// Set once by GetInstance and read by the static ShowHelp; it stays null until the first
		/// GetInstance call.
		/// </summary>
		static InkGesturesCtl instance = null;
		static ApplicationClass word = null;
		/// <summary>
		/// The one WordWindow that gestures currently apply to; the overlay and GestureMgr are
		/// attached to at most this window.
		/// </summary>
		static WordWindow activeWindow = null;
		
		ApplicationEvents4_WindowActivateEventHandler windowActivateHandler = null;
		ApplicationEvents4_WindowDeactivateEventHandler windowDeactivateHandler = null;
		ApplicationEvents4_DocumentBeforeCloseEventHandler documentBeforeCloseHandler = null;

		_CommandBarButtonEvents_ClickEventHandler enableHandler = null;
		CommandBarButton enableBtn = null;
		CommandBarButton enableMenuBtn = null;
		_CommandBarButtonEvents_ClickEventHandler disableHandler = null;
		CommandBarButton inkCommentBtn = null;
		CommandBarButton markupBtn = null;
		CommandBarButton eraserBtn = null;
		CommandBarButton inkDrawingBtn = null;
		CommandBarButton chartBtn = null;
		CommandBarButton helpMenuBtn;
		_CommandBarButtonEvents_ClickEventHandler helpMenuHandler;
		CommandBarButton optionsMenuBtn;
		_CommandBarButtonEvents_ClickEventHandler optionsMenuHandler;

		BtnClickDelegate	jmDisableHandler = null;
		WordWindow.IdleDelegate idleHandler = null;

		bool split = false;
		bool initialized = false;

		bool enableOnFirstActivate = false;
		bool isFirstRun = false;

		/// <summary>
		/// Maps a Word Pane object to its WordWindow; a pane mapped to null is removed the next
		/// time enableGestures looks it up.
		/// </summary>
		static Hashtable windowTable = new Hashtable();
		
		/// <summary>
		/// When true, the next Idle event posts WM_SHOWINTRO to the active window instead of enable
		/// showing the intro dialog itself.
		/// </summary>
		bool showIntroWindowNow = false;
		bool postMessageToShowIntroWindow = false;
		bool alreadyShowedIntroWindow = false;

		HelpWindow helpWindow = null;
		GestureFeedbackWindow feedbackWindow = null;
		bool helpWindowLastVisible = false;

		bool logging = false;
		bool debugLogging = false;
		IRecorder recorder = null;
		GestureLogger.GestureLogger gestureLogger = null;

		bool disposed = false;
		bool disposing = false;

		/// <summary>
		/// Set by ww_Split and consumed once by TestFirstWindowAfterSplit.
		/// </summary>
		static private bool firstWindowAfterSplit = false;
		bool cmdBarHandlersInitialized = false;
		bool ExitGesturesOnKeyboardMode = false;
		private bool showFeedback = false;
		
		// Product code for license
		private const int INKGESTURES_PRODUCT_CODE = 44;
		private const string LICENSE_KEY_PATH = @"Software\DradaZo\InkGestures\License";

		// Classes implementing the license
		private LicensedApp LicensedApp = new LicensedApp();

		private ExpiredDlg expiredDlg = null;
		private bool addinExpired = false;
		private AppOptions appOptions = new AppOptions();

		/// <summary>
		/// Keyed by WordWindow; each value is a two-slot array with the docked command bar window
		/// at index 0 and the floating one at index 1.
		/// </summary>
		Hashtable inkCmdBarWindows = new Hashtable();
		Hashtable inkDrawingWindows = new Hashtable();

		// this class is a singleton container for all windows
		// a static method to create or return
		static public InkGesturesCtl GetInstance(ApplicationClass word)
		{
			// Later calls return the existing instance and ignore their word argument, so the
			// first caller's application object is kept.
			if(instance != null)
				return instance;
			
			instance = new InkGesturesCtl();
			InkGesturesCtl.word = word;
			return instance;
		}

		// Class constructor
		private InkGesturesCtl()
		{
			// Must run before the expired check, because setupLicense is what sets addinExpired;
			// the dialog is only built when the license is expired at this point.
			setupLicense();
			if (addinExpired)
				expiredDlg = new ExpiredDlg();

			appOptions.Load();
		}

		// display the expired dialog
		private void showExpiredMsg()
		{
			// Shows the dialog modally, owned by the window that has keyboard focus, or unowned
			// when no window has focus.
			using (new EnableThemingInScope(true))
			{
				IntPtr handle = getOwnerWindowHandle();
				if (handle != IntPtr.Zero)
					expiredDlg.ShowDialog(new IWin32WindowWrapper(handle));
				else
					expiredDlg.ShowDialog();
			}
		}

		// refocus word after a few seconds.  Example is plugging in a pen tablet and 
		// having word loose focus
		void refocusWord()
		{
			// Blocks the calling thread for ten seconds before giving focus back to Word's main
			// window.
			if(activeWindow != null && activeWindow.MainWindowHandle != IntPtr.Zero)
			{
				System.Threading.Thread.Sleep(10000);
				Win32.SetFocus(activeWindow.MainWindowHandle);
			}
		}

		void windowActivate(Microsoft.Office.Interop.Word.Document Doc,
			Microsoft.Office.Interop.Word.Window Wn)
		{
			initializeCmdBarHandlers();

			if(activeWindow != null)
			{
				// A different document or pane is being activated, so the old window is marked
				// inactive and the shared overlay is turned off before the new pane's own state is
				// applied.
				if((activeWindow.Document != Doc) || (activeWindow.Pane != Wn.ActivePane))
				{
					activeWindow.Active = false;// deactivate old
					GesturesInkOverlay.GetInstance().Enabled = false;
					// For a pane it already knows, the WordWindow's Reactivate flag decides
					// whether gestures come back on or the button text shows them as off.
					WordWindow wordWindow = (WordWindow)windowTable[Wn.ActivePane];
					if(wordWindow != null)	// we know this window
					{
						if(wordWindow.Reactivate)
							enableGestures(true);
						else
							OfficeControls.SetGesturesText(false);
					}
					else if(enableOnFirstActivate || isFirstRun)	// first window open, always set back to inactive
					{
						// Clearing isFirstRun makes this branch run for only one new window;
						// gestures are enabled here only if the launch option is set and the
						// license is valid.
						isFirstRun = false;
						if(enableOnFirstActivate && !addinExpired)
						{
							enableGestures(true);
						}
					}
					else
					{
						OfficeControls.SetGesturesText(false);
					}
				}
				else if(activeWindow.Reactivate)
					enableGestures(true);
			}
			else if(enableOnFirstActivate || isFirstRun)	// first window open, always set back to inactive
			{
				isFirstRun = false;
				if(enableOnFirstActivate && !addinExpired)
				{
					// With no active window yet, enableGestures() falls through to
					// enableGestures(true).
					enableGestures();
				}
			}

			// Shows the help window again only if it was visible before; CancelHide stops a
			// pending hide first.
			if(helpWindow != null)
			{
				// may have just been closed
				helpWindow.CancelHide();
				if(helpWindowLastVisible)
					helpWindow.Show();
			}
		}

		void windowDeactivate(Microsoft.Office.Interop.Word.Document Doc,
			Microsoft.Office.Interop.Word.Window Wn)
		{
			if (word.Visible == false) {
				;
			}

			if (windowTable.Contains(Wn.ActivePane) == false) {
				if (word.Windows.Count > 0) {
					;
				}	
			}

			WordWindow wordWindow = (WordWindow)windowTable[Wn.ActivePane];
			if(wordWindow != null)	// we know this window
			{
			}
		}

		/// <summary>
		/// Detaches every handler this class stored and clears the fields. The GestureMgr and
		/// overlay removals build new delegates, which still remove the earlier subscriptions
		/// because delegates compare equal by target and method.
		/// </summary>
		public void UnhookHandlers()
		{
			word.WindowActivate -= windowActivateHandler;
			windowActivateHandler = null;

			word.WindowDeactivate -= windowDeactivateHandler;
			windowDeactivateHandler = null;

			word.DocumentBeforeClose -= documentBeforeCloseHandler;
			documentBeforeCloseHandler = null;

			if (enableBtn != null)
				enableBtn.Click -= enableHandler;
			enableBtn = null;

			if (enableMenuBtn != null)
				enableMenuBtn.Click -= enableHandler;
			enableMenuBtn = null;
			enableHandler = null;

			if (inkCommentBtn != null)
				inkCommentBtn.Click -= disableHandler;
			inkCommentBtn = null;

			if (markupBtn != null)
				markupBtn.Click -= disableHandler;
			markupBtn = null;

			if (eraserBtn != null)
				eraserBtn.Click -= disableHandler;
			eraserBtn = null;

			if (inkDrawingBtn != null)
				inkDrawingBtn.Click -= disableHandler;
			inkDrawingBtn = null;

			if (chartBtn != null)
				chartBtn.Click -= disableHandler;
			chartBtn = null;
			disableHandler = null;

			InkCmdBarWindow.EraserBtnClick -= jmDisableHandler;
			InkCmdBarWindow.InkBtnClick -= jmDisableHandler;
			InkDrawingWindow.DrawingEraserBtnClick -= jmDisableHandler;
			InkDrawingWindow.DrawingInkBtnClick -= jmDisableHandler;
			jmDisableHandler = null;

			WordWindow.Idle -= idleHandler;
			idleHandler = null;

			if (helpMenuBtn != null)
				helpMenuBtn.Click -= helpMenuHandler;
			helpMenuBtn = null;
			helpMenuHandler = null;

			if (optionsMenuBtn != null)
				optionsMenuBtn.Click -= optionsMenuHandler;
			optionsMenuBtn = null;
			optionsMenuHandler = null;

			GestureMgr.LogGesture -= new LogGestureHandler(GestureMgr_LogGesture);
			GestureMgr.GestureRecognized -= new GestureMgr.GestureRecognizedHandler(GestureMgr_GestureRecognized);

			GesturesInkOverlay.InkOverlayError -= new InkOverlayErrorHandler(inkOverlayError);
		}

		/// <summary>
		/// Only unhooks the handlers; it does nothing if GetInstance never received an application
		/// object.
		/// </summary>
		public void RemoveToolbars()
		{
			if(word == null)
				return;
			UnhookHandlers();
		}

		/// <summary>
		/// Fills the cached docked and floating drawing bar windows for the active window. Empty
		/// slots are retried on every call from enable and from Idle until a window is found.
		/// </summary>
		void updateInkDrawingWindows()
		{
			if(activeWindow == null)
				return;
			InkDrawingWindow [] wa = (InkDrawingWindow [])inkDrawingWindows[activeWindow];
			if(wa == null)
			{
				wa = new InkDrawingWindow[2];
				inkDrawingWindows.Add(activeWindow, wa);
			}
			if(wa[0] == null)
			{
				InkDrawingWindow cmdBarWindow = 
					InkDrawingWindow.GetDockedCmdBarWindow(activeWindow.MainWindowHandle,
						OfficeControls.InkDrawingWritingBar);
				if(cmdBarWindow != null)
				{
					wa[0] = cmdBarWindow;
				}
			}
			if(wa[1] == null)
			{
				InkDrawingWindow cmdBarWindow = InkDrawingWindow.GetFloatingCmdBarWindow(
					OfficeControls.InkDrawingWritingBar);
				if(cmdBarWindow != null)
				{
					wa[1] = cmdBarWindow;
				}
			}
		}

		/// <summary>
		/// Same lazy two-slot cache as updateInkDrawingWindows, but for the ink command bar.
		/// </summary>
		void updateInkCmdBarWindows()
		{
			if(activeWindow == null)
				return;
			InkCmdBarWindow [] wa = (InkCmdBarWindow [])inkCmdBarWindows[activeWindow];
			if(wa == null)
			{
				wa = new InkCmdBarWindow[2];
				inkCmdBarWindows.Add(activeWindow, wa);
			}
			if(wa[0] == null)
			{
				InkCmdBarWindow cmdBarWindow = 
					InkCmdBarWindow.GetDockedCmdBarWindow(activeWindow.MainWindowHandle, 
						OfficeControls.InkCmdBar);
				if(cmdBarWindow != null)
				{
					wa[0] = cmdBarWindow;
				}
			}
			if(wa[1] == null)
			{
				InkCmdBarWindow cmdBarWindow = InkCmdBarWindow.GetFloatingCmdBarWindow(
					OfficeControls.InkCmdBar);
				if(cmdBarWindow != null)
				{
					wa[1] = cmdBarWindow;
				}
			}
		}

		/// <summary>
		/// When the license is expired the click shows the expired dialog and changes nothing.
		/// </summary>
		void enableBtn_Click(CommandBarButton Ctrl, ref bool CancelDefault)
		{
			if(addinExpired)
			{
				showExpiredMsg();
				return;
			}
			enableGestures();
		}

		/// <summary>
		/// Toggles gestures when activeWindow already matches Word's active document and pane; in
		/// every other case it turns gestures on for the active pane.
		/// </summary>
		void enableGestures()
		{
			if(activeWindow != null && (activeWindow.Document == word.ActiveDocument) && 
				(activeWindow.Pane == word.ActiveWindow.ActivePane))
			{
				enableGestures(!activeWindow.Active);
			}
			else
			{
				enableGestures(true);
			}
		}

		/// <summary>
		/// Applies the requested state to Word's active pane, switching activeWindow to that pane's
		/// WordWindow first when it is a different one.
		/// </summary>
		void enableGestures(bool b)
		{
			Document doc = word.ActiveDocument;
			if(doc == null)
			{
				Trace.WriteLine("enableGestures: doc is null");
				return;
			}

			if(word == null)
			{
				Trace.WriteLine("enableGestures: word is null");
				return;
			}

			Pane pane = word.ActiveWindow.ActivePane;

			bool enabled = false;
			// Fast path: the active pane already belongs to activeWindow, so only its state
			// changes.
			if((activeWindow != null) && (activeWindow.Document == doc) && 
				(activeWindow.Pane == word.ActiveWindow.ActivePane))
			{
				enabled = enable(b);
				OfficeControls.SetGesturesText(enabled);
				return;
			}
			
			// look up the window in the table
			WordWindow window = null;
			// Removes a table entry whose value is not a WordWindow, so a new window is built for
			// the pane.
			if(windowTable.Contains(pane))
			{
				window = windowTable[pane] as WordWindow;
				if(window == null)
					windowTable.Remove(pane);
			}

			// initNewWordWindow can return null; the Hashtable accepts null values, activeWindow
			// becomes null, and the method returns below. The lookup above removes that null entry
			// on the next call.
			if(window == null)
			{
				window = initNewWordWindow(doc);
				windowTable.Add(pane, window);
			}

			// switch to new activeWindow
			activeWindow = window;
			if(activeWindow == null)
				return;
			enabled = enable(b);
			OfficeControls.SetGesturesText(enabled);
		}

		/// <summary>
		/// Wraps the process main window and document in a WordWindow and subscribes nine of its
		/// events to the ww_ handlers. Any exception during construction or subscription yields
		/// null.
		/// </summary>
		private WordWindow initNewWordWindow(Document doc)
		{
			try
			{
				WordWindow ww = new WordWindow(Process.GetCurrentProcess().MainWindowHandle, doc);
				ww.Scroll += new WordWindow.ScrollDelegate(ww_Scroll);
				ww.ClearInk += new WordWindow.ClearInkDelegate(ww_ClearInk);
				ww.Split += new WordWindow.SplitDelegate(ww_Split);
				ww.Unsplit += new WordWindow.UnsplitDelegate(ww_Unsplit);
				ww.DisableGestures += new WordWindow.DisableGesturesDelegate(ww_DisableGestures);
				ww.KeystrokeReceived += new WordWindow.KeystrokeReceivedDelegate(ww_KeystrokeReceived);
				ww.Resize += new WordWindow.ResizeDelegate(ww_Resize);
				ww.Destroy += new WordWindow.DestroyDelegate(ww_Destroy);
				ww.HandleChange += new WordWindow.HandleChangeDelegate(ww_HandleChange);
				return ww;
			}
			catch(Exception)
			{
				;
			}
			return null;
		}

		private bool getShowIntroDlg()
		{
			return Options.ReadShowIntroDlg();
		}

		// THIS IS THE CRITICAL METHOD WHERE WE ACTIVATE THE GESTURE ENGINE
		// toggle from state to state
		// enabled true -> overlay attached
		// enabled false -> overlay deteached
		bool enable(bool enabled)
		{
			// Returns activeWindow.Active after the attempt. Asking for the state the window is
			// already in returns at once, with no side effects.
			if(activeWindow == null)
			{
				Trace.WriteLine("Leaving enable. ActiveWindow null");
				return false;
			}

			if(activeWindow.Active == enabled)	// same state
				return enabled;
			
			// A window whose handle is gone is disposed. disposeWordWindow calls enable(false)
			// again, and its disposing flag stops that call from disposing a second time.
			if(activeWindow.Handle == IntPtr.Zero)
			{
				disposeWordWindow(activeWindow);
				Trace.WriteLine("Leaving enable. ActiveWindow handle null");
				return false;
			}

			GesturesInkOverlay go = GesturesInkOverlay.GetInstance();
			// While the overlay is in the middle of collecting ink, the state is left alone and
			// the current state is returned.
			if(go.CollectingInk)
			{
				enableFailed("");
				return activeWindow.Active;
			}
			
			// hide insertion point tip
			InsertPointTIPControl ipTip = new InsertPointTIPControl();
			
			try
			{
				if(enabled)
				{
					// store a copy of the markup button state
					bool butEnabled = false;
					// This local shadows the markupBtn field; butEnabled records whether markup
					// mode was down, so the rollback below can restore it.
					CommandBarButton markupBtn = OfficeControls.MarkupBtn;
					if (markupBtn != null)
						butEnabled = markupBtn.State == MsoButtonState.msoButtonDown;
					else
						Trace.WriteLine("enable: markup button is null");

					try
					{
						// Markup mode is turned off before the gesture overlay attaches; an
						// exception here aborts with false before anything has been attached.
						try {
							// if currently ON -> TURN OFF
							if(butEnabled && (markupBtn != null) && markupBtn.Enabled)
							{
								markupBtn.Execute();
							}
						}
						catch (Exception e) {
							enableFailed("");
							Trace.WriteLine("Leaving enable. Exception on markup button: " + e.Message);
							return false;
						}

						// The drawing status button is run only when it exists, is visible and is
						// enabled.
						CommandBarButton inkDrawingBtn = OfficeControls.DrawingStatusBtn;
						if ((inkDrawingBtn != null) && inkDrawingBtn.Visible &&
							inkDrawingBtn.Enabled)
						{
							inkDrawingBtn.Execute();
						}
						else if (inkDrawingBtn == null) 
						{
							Trace.WriteLine("enable(bool): Drawing status button is null");
						}

						// Attaches in this order: overlay to the window handle, GestureMgr to the
						// window and overlay, then the flags. The rollback in the catch below
						// undoes these steps.
						GesturesInkOverlay.Attach(activeWindow.Handle);
						GestureMgr.Attach(activeWindow, GesturesInkOverlay.GetInstance(), appOptions);
						activeWindow.Active = true;
						go.Enabled = true;

						if(ipTip != null) 
							ipTip.DisableIPTip();
						ensureTipButtonRemoved();

						// Resizes the overlay to the now active window and fills the command bar
						// caches for it.
						GesturesInkOverlay.ResizeOverlay();
						updateInkDrawingWindows();
						updateInkCmdBarWindows();

						// check if we should show intro window
						bool showIntroDlgValue = getShowIntroDlg();
						// The intro dialog is shown at most once per session, only when the option
						// is on and Word's main window is visible. When
						// postMessageToShowIntroWindow is set it is deferred to the Idle handler.
						if(activeWindow != null && activeWindow.MainWindowHandle != IntPtr.Zero)
						{
							if(showIntroDlgValue
								&& Win32.IsWindowVisible(activeWindow.MainWindowHandle) != 0 && !alreadyShowedIntroWindow)
							{
								alreadyShowedIntroWindow = true;	// only show it once per word session
								if(postMessageToShowIntroWindow)
								{
									showIntroWindowNow = true;
									postMessageToShowIntroWindow = false;
								}
								else
									showIntroWindow();
							}
						}
					}
					catch(InvalidOperationException /* e */)
					{
						// return to prior state
						activeWindow.Active = false;

						// Rollback for an attach failure: restores the insertion point tip,
						// rebuilds the overlay instead of detaching it, detaches GestureMgr and
						// then tells the user.
						if(ipTip != null) 
							ipTip.EnableIPTip();
						else
							Trace.WriteLine("enable(bool) ipTIP is null");
						ensureTipButtonRemoved();

						GesturesInkOverlay.Rebuild();
						GestureMgr.Detach();

						if(markupBtn != null)
						{
							// Runs the markup button again only if its current down state differs
							// from the one recorded before enabling. For example, down before and
							// up now means it is run once to put it back down.
							if((butEnabled != (markupBtn.State == MsoButtonState.msoButtonDown)) &&
								markupBtn.Enabled)
							{
								markupBtn.Execute();
							}
						}
						else if (this.markupBtn == null) 
						{
							Trace.WriteLine("enable(bool) markupBtn is null");
						}

						// nobody seems to know why this error occurs
						MessageBox.Show("Unable to re-enable the ink gesture overlay. An ink overlay " +
							"is already enabled for this window.\n\n" +
							"If you have an ink comment open, please close it and " +
							"then try re-enabling Ink Gestures. Another workaround is to close the " +
							"current document and re-open it and then select the Ink Gestures feature.",
							"Ink Editing Gestures Addin");
					}
					catch (Exception) 
					{
						;
					}
				}
				else
				{
					// Marks the window inactive before detaching. If detaching throws
					// InvalidOperationException, the catch reattaches everything and marks the
					// window active again.
					activeWindow.Active = false;
					try
					{
						GesturesInkOverlay.Detach();
						GestureMgr.Detach();

						if(ipTip != null) 
							ipTip.EnableIPTip();
						ensureTipButtonRemoved();
					}
					catch(InvalidOperationException /* e */)
					{
						// return to prior state
						GesturesInkOverlay.Attach(activeWindow.Handle);
						GestureMgr.Attach(activeWindow, GesturesInkOverlay.GetInstance(), appOptions);
						activeWindow.Active = true;

						if(ipTip != null) 
							ipTip.DisableIPTip();
						ensureTipButtonRemoved();

						go.Enabled = true;
					}
					catch (Exception) 
					{
						;
					}
				}
			}
			catch (Exception) 
			{
				;
			}

			// Other exceptions are swallowed, so the result is whatever Active was left at when
			// the failure happened.
			return activeWindow.Active;
		}

		/// <summary>
		/// Shows the intro dialog modally, owned by the focused window if there is one, and
		/// disposes it afterwards.
		/// </summary>
		void showIntroWindow()
		{
			using (new EnableThemingInScope(true))
			{
				IntroWindow wnd = new IntroWindow();
				IntPtr handle = getOwnerWindowHandle();
				if (handle != IntPtr.Zero)
					wnd.ShowDialog(new IWin32WindowWrapper(handle));
				else
					wnd.ShowDialog();
				wnd.Dispose();
			}
		}

		void disposeWordWindow(WordWindow ww)
		{
			// Guards against reentry, because enable(false) below can call back into this method
			// through the zero-handle path.
			if(disposing)
				return;
			try
			{
				disposing = true;
				if(ww == null)
					return;
				// If the window being disposed is the active one, gestures are turned off and
				// activeWindow is cleared before its entries are removed.
				if(activeWindow == ww)
				{
					enable(false);
					OfficeControls.SetGesturesText(false);
					activeWindow = null;
				}
				// windowTable is null after Dispose, and this check skips the removal then.
				if(windowTable != null && windowTable.Contains(ww.Pane))
					windowTable.Remove(ww.Pane);
				// Disposes both cached command bar windows for this WordWindow before removing its
				// cache entry; the ink drawing cache is handled the same way below.
				if(inkCmdBarWindows.Contains(ww))
				{
					InkCmdBarWindow [] wa = (InkCmdBarWindow [])inkCmdBarWindows[ww];
					if((wa != null) && (wa.Length == 2))
					{
						if(wa[0] != null)
							wa[0].Dispose();
						if(wa[1] != null)
							wa[1].Dispose();
					}
					inkCmdBarWindows.Remove(ww);
				}
				if(inkDrawingWindows.Contains(ww))
				{
					InkDrawingWindow [] wa = (InkDrawingWindow [])inkDrawingWindows[ww];
					if((wa != null) && (wa.Length == 2))
					{
						if(wa[0] != null)
							wa[0].Dispose();
						if(wa[1] != null)
							wa[1].Dispose();
					}
					inkDrawingWindows.Remove(ww);
				}
				ww.Dispose();
			}
			finally
			{
				disposing = false;
			}
		}

		private void enableFailed(string reason)
		{
		}

		/// <summary>
		/// Reads the selection's range and Bold value, and the Bold value of the range at client
		/// point (0,0). It sets the selection to -1 when that value is 0 and to 0 otherwise, writes
		/// the original value back to the point range, then restores the selection's range and Bold
		/// value. COM errors end the method quietly.
		/// </summary>
		void ensureTipButtonRemoved()
		{
			try
			{
				if(activeWindow == null || word.ActiveWindow == null)
					return;
				Selection sel = word.ActiveWindow.Selection;
				if(sel != null)
				{
					// need to preserve the bold status of the range
					int s = sel.Range.Start;
					int e = sel.Range.End;
					int pb = sel.Range.Bold;

					Range r = getRange(0,0);
					if(r == null)	// nothing at that point (getRange may give null)
						return;
					int nb = r.Bold;
					if(nb == 0)
						sel.Range.Bold = -1;	// all bold
					else
						sel.Range.Bold = 0;		// not all bold

					r.Bold = nb;		// reset to original bold setting (string of Tips)
					//-1 = wdUndefined, writing the extra character changes all to wdUndefined, so we set it back once we are done
					//all other dwBold figures are wdToggle (for previously multiple settings)
					
					sel.Range.SetRange(s, e);
					sel.Range.Bold = pb;
				}
			}
			catch(System.Runtime.InteropServices.COMException /* e */)
			{
				return;
			}

		}

		Range getRange(int x, int y)
		{
			return getRange(word.ActiveDocument, x, y);
		}

		static public Range getRange(Document doc, int x, int y)
		{
			return getRange(doc.ActiveWindow, x, y);
		}

		/// <summary>
		/// Tries the exact point, then points 25 units away to the left, right, above and below, in
		/// that order, and returns the first Range found. For (100,50) it tries (75,50), (125,50),
		/// (100,25) and (100,75), and returns null if none of them gives a Range.
		/// </summary>
		static public Range getRange(Microsoft.Office.Interop.Word.Window window, int x, int y)
		{
			if(window == null)
				return null;

			Range r = null;

			object range = window.RangeFromPoint(x, y);
			if(range is Range)
			{
				return ((Range)range);
			}

			// office seems not to return the range if over certain icons in the status bar such
			// as balloons and the one to the left of it.  Let's adjust 25 points and see if
			// we get the range.  This allows you to scribble over two balloons and still get
			// a hit

			r = window.RangeFromPoint(x - 25, y) as Range;
			if(r != null)
				return r;
			r = window.RangeFromPoint(x + 25, y) as Range;
			if(r != null)
				return r;
			r = window.RangeFromPoint(x, y - 25) as Range;
			if(r != null)
				return r;
			r = window.RangeFromPoint(x, y + 25) as Range;
			if(r != null)
				return r;

			return null;
		}

		void ww_Scroll()
		{
			GesturesInkOverlay.ClearInk();	// force HWND refresh
		}

		void ww_ClearInk()
		{
			GesturesInkOverlay.ClearInk();
		}

		/// <summary>
		/// Read-and-clear: returns true for only the first call after a split.
		/// </summary>
		static public bool TestFirstWindowAfterSplit()
		{
			if(firstWindowAfterSplit)
			{
				firstWindowAfterSplit = false;
				return true;
			}
			return false;
		}

		/// <summary>
		/// The split flag is reset only by ww_Unsplit, so later splits are ignored until an unsplit
		/// happens.
		/// </summary>
		void ww_Split()
		{
			// we get called twice here!
			if(split)
				return;

			split = true;
			enable(false);
			OfficeControls.SetGesturesText(false);
			firstWindowAfterSplit = true;
		}

		void ww_Unsplit()
		{
			// should never happen, but could
			split = false;
			enable(false);
			OfficeControls.SetGesturesText(false);
			firstWindowAfterSplit = false;
		}

		void ww_DisableGestures()
		{
			bool set = enable(false);
			OfficeControls.SetGesturesText(set);
		}

		/// <summary>
		/// Keystrokes turn gestures off only when ExitGesturesOnKeyboardMode is set.
		/// </summary>
		void ww_KeystrokeReceived()
		{
			if(ExitGesturesOnKeyboardMode)
			{
				bool set = enable(false);
				OfficeControls.SetGesturesText(set);
			}
		}

		void ww_OnRButtonDown()
		{
		}

		/// <summary>
		/// Resizes the overlay to the window and clears ink so no strokes stay at stale positions.
		/// </summary>
		void ww_Resize()
		{
			GesturesInkOverlay.ResizeOverlay();
			GesturesInkOverlay.ClearInk();
		}

		/// <summary>
		/// Turns the insertion point tip back on when a Word window is destroyed.
		/// </summary>
		void ww_Destroy()
		{
			InsertPointTIPControl ipTip = new InsertPointTIPControl();
			ipTip.EnableIPTip();
			ensureTipButtonRemoved();
		}

		/// <summary>
		/// Runs once. The overlay is disposed first. Windows are copied into an array and the table
		/// is cleared and nulled before each is disposed, so disposeWordWindow neither changes the
		/// table during enumeration nor removes from it.
		/// </summary>
		public void Dispose()
		{
			if(!disposed)
			{
				disposed = true;

				GesturesInkOverlay.GetInstance().Dispose();
				WordWindow [] wordWindows = new WordWindow[windowTable.Count];
				int i = 0;
				foreach (WordWindow v in windowTable.Values)
				{
					wordWindows[i++] = v;
				}
				windowTable.Clear();
				windowTable = null;

				foreach (WordWindow ww in wordWindows)
				{
					if(ww != null)
						disposeWordWindow(ww);
				}
				// nuke static object
				GestureMgr.GetInstance().Dispose();
			}
		}

		/// <summary>
		/// A window whose handle changed is disposed, and the overlay is rebuilt so it no longer
		/// refers to the old handle.
		/// </summary>
		void ww_HandleChange(WordWindow ww, IntPtr newHandle)
		{
			if(ww == activeWindow)
				OfficeControls.SetGesturesText(false);
			disposeWordWindow(ww);
			GesturesInkOverlay.Rebuild();
		}

		/// <summary>
		/// Clicks on Word's own ink buttons turn gestures off, unless the add-in is expired.
		/// </summary>
		void disableBtnClick(CommandBarButton ctrl, ref bool cancel)
		{
			if(addinExpired)
				return;
			disableBtnClick();
		}

		void disableBtnClick()
		{
			enable(false);
			OfficeControls.SetGesturesText(false);
		}

		/// <summary>
		/// Runs on Word idle. It retries the command bar caches and, when the intro was deferred,
		/// posts WM_SHOWINTRO to the active window exactly once.
		/// </summary>
		void WordWindow_Idle()
		{
			updateInkCmdBarWindows();
			updateInkDrawingWindows();
            
			if(showIntroWindowNow)
			{
				showIntroWindowNow = false;
				if(activeWindow != null)
					Win32.PostMessage(activeWindow.Handle, WordWindow.WM_SHOWINTRO, 0, 0);
			}
		}

		/// <summary>
		/// Only the WordWindow of the closing document's active pane is disposed.
		/// </summary>
		void word_DocumentBeforeClose(Document Doc, ref bool Cancel)
		{
			if(windowTable.Contains(Doc.ActiveWindow.ActivePane))
			{
				WordWindow ww = windowTable[Doc.ActiveWindow.ActivePane] as WordWindow;
				if(ww != null)
					disposeWordWindow(ww);
			}
		}

		/// <summary>
		/// Does nothing until GetInstance has created the instance.
		/// </summary>
		public static void ShowHelp()
		{
			// show help window
			if(instance != null)
				instance.showHelp();
		}
		
		void helpMenuBtn_Click(CommandBarButton Ctrl, ref bool CancelDefault)
		{
			// show help window
			showHelp();
		}

		/// <summary>
		/// The help window is created once, hidden rather than closed, and reused on later calls.
		/// </summary>
		void showHelp()
		{
			// if not created, create a hidden window and show it
			if(helpWindow == null)
			{
				helpWindow = new HelpWindow();
				helpWindow.Closing += new CancelEventHandler(helpWindow_Closing);	// handle close events
			}
			helpWindow.Visible = true;
			helpWindow.BringToFront();
		}

		private void helpWindow_Closing(object sender, CancelEventArgs e)
		{
			if(helpWindow == null)
				return;
			// Cancelling the close keeps the form alive so showHelp can show it again.
			e.Cancel = true;	// cancel and just hide it
			helpWindowLastVisible = false;
			helpWindow.Hide();
		}
        
		/// <summary>
		/// The help window shows the gesture's display string only when one is mapped. The feedback
		/// window is moved to the gesture point and shown without taking focus before it fades out.
		/// </summary>
		private void GestureMgr_GestureRecognized(GestureMgr.WordAction wa, Point pt)
		{
			// log to help window
			if(helpWindow != null && helpWindow.Visible)
			{
				if(GestureMgr.gestureStrings.Contains(wa))
					helpWindow.LastGestureText = GestureMgr.gestureStrings[wa] as String;
			}

			// log to feedback window
			if(feedbackWindow != null && showFeedback)
			{
				feedbackWindow.MoveTo(pt);
				if(!feedbackWindow.Visible)
					feedbackWindow.ShowNoActivate();
				feedbackWindow.FadeOut(wa, pt);
			}

		}

		/// <summary>
		/// Returns the focused window, which can be IntPtr.Zero; callers then show their dialogs
		/// unowned.
		/// </summary>
		IntPtr getOwnerWindowHandle()
		{
			return Win32.GetFocus();
		}

		/// <summary>
		/// The dialog is filled from stored options and current fields. On OK each setting is
		/// applied and saved, appOptions is saved, and addinExpired is taken from the dialog. On
		/// any other result nothing changes.
		/// </summary>
		void optionsMenuBtn_Click(CommandBarButton Ctrl, ref bool CancelDefault)
		{
			// show options form
			using(new EnableThemingInScope(true))
			{
				OptionsDlg optionsDlg = new OptionsDlg(this.LicensedApp);
				optionsDlg.PenColor = Options.ReadColor();
				optionsDlg.LogPath = Options.GetLogPath();
				optionsDlg.LoggingEnabled = logging;
				optionsDlg.DebugLoggingEnabled = Options.ReadWriteDebug();
				optionsDlg.EnableGesturesOnLaunch = Options.ReadEnableGesturesOnLaunch();
				optionsDlg.appOptions = appOptions;
				optionsDlg.ShowFeedback = Options.GetShowFeedback();
				optionsDlg.AddinExpired = this.addinExpired;
				
				IntPtr handle = getOwnerWindowHandle();
				DialogResult result;
				if (handle != IntPtr.Zero)
					result = optionsDlg.ShowDialog(new IWin32WindowWrapper(handle));
				else
					result = optionsDlg.ShowDialog();

				if (result == DialogResult.OK)
				{
					// update local stuff
					Options_ColorChange(optionsDlg.PenColor);
					OptionsDlg_LoggingPath(optionsDlg.LogPath);
					Options_DebugLoggingEnabled(optionsDlg.DebugLoggingEnabled);
					logging = optionsDlg.LoggingEnabled;
					debugLogging = optionsDlg.DebugLoggingEnabled;
					appOptions = optionsDlg.appOptions;
					Options_EnableGesturesOnLaunchChange(optionsDlg.EnableGesturesOnLaunch);
					Options_ShowFeedbackChange(optionsDlg.ShowFeedback);

					appOptions.Save();
					this.addinExpired = optionsDlg.AddinExpired;
				}
				optionsDlg.Dispose();
			}
		}

		/// <summary>
		/// Does nothing when the value matches the stored setting; otherwise it switches logging in
		/// Connect and stores the new value.
		/// </summary>
		void Options_DebugLoggingEnabled(bool b)
		{
			if(b == Options.ReadWriteDebug())
				return;

			Connect.EnableLogging(b);
			Options.SaveWriteDebug(b);
		}


		void Options_EnableGesturesOnLaunchChange(bool enableGesturesOnLaunch)
		{
			// Takes effect on the next first window activation, through the windowActivate
			// branches that read enableOnFirstActivate.
			enableOnFirstActivate = enableGesturesOnLaunch;
			Options.SaveEnableGesturesOnLaunch(enableGesturesOnLaunch);
		}
		
		void Options_ColorChange(Color color)
		{
			GesturesInkOverlay.SetPenColor(color);
			Options.SaveColor(color);
		}

		void Options_ShowFeedbackChange(bool b)
		{
			Options.SaveShowFeedback(b);
			showFeedback = b;
		}
        
		void OptionsDlg_LoggingEnabled(bool enabled)
		{
			logging = enabled;
		}

		/// <summary>
		/// A null path is ignored. The recorder and logger are created on first use, and the path
		/// is treated as a file or a directory according to the recorder's destination.
		/// </summary>
		void OptionsDlg_LoggingPath(string newPath)
		{
			if(newPath == null)	// in case of cancel
				return;
			if(recorder == null)
			{
				recorder = new UserRecorder();
				if(gestureLogger == null)
					gestureLogger = new GestureLogger.GestureLogger(recorder);
			}
			if(recorder.Destination == RecordDestination.file)
				recorder.SetLogFile(newPath);
			else if(recorder.Destination == RecordDestination.directory)
				recorder.SetLogDirectory(newPath);

			Options.SaveLogPath(newPath);
		}

		void GestureMgr_LogGesture(Document doc, Strokes strokes, GestureMgr.WordAction action)
		{
			// Strokes are logged only when a logger exists and logging is on, labelled with the
			// mapped gesture string or, failing that, the action's enum name.
			if((gestureLogger == null) || (logging == false))
				return;
			if(GestureMgr.gestureStrings.Contains(action))
			{
				gestureLogger.AddStrokes(doc, strokes, GestureMgr.gestureStrings[action].ToString());
			}
			else
			{
				gestureLogger.AddStrokes(doc, strokes , action.ToString() );
			}
		}

		/// <summary>
		/// Any overlay error turns gestures off and updates the button text.
		/// </summary>
		void inkOverlayError(Exception e)
		{
			enable(false);
			OfficeControls.SetGesturesText(false);
		}

        // Helper method to setup license
		private void setupLicense()
		{
			// Product code and key path must be set before Startup.
			if (this.LicensedApp == null)
				return;

			bool isTrial = true;

			// Before calling Startup(), be sure to set the product code
			this.LicensedApp.SetProductCode(INKGESTURES_PRODUCT_CODE);

			// Before calling Startup(), be sure to set the path the the licenses key
			this.LicensedApp.SetLicenseKeyPath(LICENSE_KEY_PATH); 

			// addinExpired starts as true and stays true if Startup fails. If it succeeds,
			// Validate results 1 and 3 clear it, and 2 or any other value keeps it set.
			int res = this.LicensedApp.Startup(ref isTrial);

			// Default to expired if something fails -- better safe than sorry
			addinExpired = true;
			if (res == 0) 
			{
				res = this.LicensedApp.Validate();

				switch(res)
				{
					case 1:
						// Valid license
						addinExpired = false;
						break;
					case 2:
						// Expired or invalid license
						break;
					case 3:
						// Some sort of network error
						// Assume license is valid
						addinExpired = false;
						break;
				}
			}
		}
	}
}
