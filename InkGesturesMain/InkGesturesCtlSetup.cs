/*
 * Brings the add-in up and takes it down. Initialize reads the saved options into fields, starts
 * logging when a log path is set, subscribes to Word's window and document events and to the
 * gesture and overlay events, then hooks the command bar buttons. Initialize and
 * initializeCmdBarHandlers each set their own flag first, so a repeated call returns without
 * subscribing twice. Release shuts down the license and resets the static instance, Word
 * reference, active window and window table.
 */
using System;
using System.Collections;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;

namespace DradaZo.InkGestures
{
	// Start-up of the add-in: reads the options and hooks Word's events and the add-in's buttons.
	public partial class InkGesturesCtl
	{
		// called once by Connect after GetInstance
		public void Initialize()
		{
			// The flag is set before any work, so a second call returns early even if the first
			// one threw partway through.
			if(initialized)
				return;
			initialized = true;

			enableOnFirstActivate = Options.ReadEnableGesturesOnLaunch();
			isFirstRun = Options.GetFirstRun();
			showFeedback = Options.GetShowFeedback();
			feedbackWindow = new GestureFeedbackWindow();
			GesturesInkOverlay.SetPenColor(Options.ReadColor());
			debugLogging = Options.ReadWriteDebug();

			string logPath = Options.GetLogPath();
			// A path of only blanks counts as none, so "  " trims to length 0 and logging stays
			// off.
			if(logPath != null && logPath.Trim().Length > 0)
			{
				OptionsDlg_LoggingPath(logPath);
				logging = true;
			}

			windowActivateHandler = new ApplicationEvents4_WindowActivateEventHandler(windowActivate);
			word.WindowActivate += windowActivateHandler;
			windowDeactivateHandler = new ApplicationEvents4_WindowDeactivateEventHandler(windowDeactivate);
			word.WindowDeactivate += windowDeactivateHandler;
			documentBeforeCloseHandler = new ApplicationEvents4_DocumentBeforeCloseEventHandler(word_DocumentBeforeClose);
			word.DocumentBeforeClose += documentBeforeCloseHandler;

			GestureMgr.LogGesture += new LogGestureHandler(GestureMgr_LogGesture);
			GestureMgr.GestureRecognized += new GestureMgr.GestureRecognizedHandler(GestureMgr_GestureRecognized);
			GesturesInkOverlay.InkOverlayError += new InkOverlayErrorHandler(inkOverlayError);

			// the menus and buttons are there from the start, not only after a window activates
			initializeCmdBarHandlers();
		}

		void initializeCmdBarHandlers()
		{
			if(cmdBarHandlersInitialized)
				return;
			cmdBarHandlersInitialized = true;

			enableHandler = new _CommandBarButtonEvents_ClickEventHandler(enableBtn_Click);
			// OfficeControls can return null for a button, so each one is hooked only when it is
			// found. The toolbar button and the menu item share one handler.
			enableBtn = OfficeControls.ToggleGesturesBtn;
			if(enableBtn != null)
				enableBtn.Click += enableHandler;
			enableMenuBtn = OfficeControls.ToggleGesturesMenu;
			if(enableMenuBtn != null)
				enableMenuBtn.Click += enableHandler;

			optionsMenuHandler = new _CommandBarButtonEvents_ClickEventHandler(optionsMenuBtn_Click);
			optionsMenuBtn = OfficeControls.OptionsMenu;
			if(optionsMenuBtn != null)
				optionsMenuBtn.Click += optionsMenuHandler;

			helpMenuHandler = new _CommandBarButtonEvents_ClickEventHandler(helpMenuBtn_Click);
			helpMenuBtn = OfficeControls.GesturesHelpBtn;
			if(helpMenuBtn != null)
				helpMenuBtn.Click += helpMenuHandler;

			// Word's own ink tools turn gestures off
			disableHandler = new _CommandBarButtonEvents_ClickEventHandler(disableBtnClick);
			inkCommentBtn = OfficeControls.InkCommentBtn;
			if(inkCommentBtn != null)
				inkCommentBtn.Click += disableHandler;
			markupBtn = OfficeControls.MarkupBtn;
			if(markupBtn != null)
				markupBtn.Click += disableHandler;
			eraserBtn = OfficeControls.EraserBtn;
			if(eraserBtn != null)
				eraserBtn.Click += disableHandler;
			inkDrawingBtn = OfficeControls.InkDrawingBtn;
			if(inkDrawingBtn != null)
				inkDrawingBtn.Click += disableHandler;
			chartBtn = OfficeControls.ChartInsertBtn;
			if(chartBtn != null)
				chartBtn.Click += disableHandler;

			// The ink and eraser buttons of the add-in's own bar windows report through static
			// events, and these share disableBtnClick with Word's own buttons.
			jmDisableHandler = new BtnClickDelegate(disableBtnClick);
			InkCmdBarWindow.InkBtnClick += jmDisableHandler;
			InkCmdBarWindow.EraserBtnClick += jmDisableHandler;
			InkDrawingWindow.DrawingInkBtnClick += jmDisableHandler;
			InkDrawingWindow.DrawingEraserBtnClick += jmDisableHandler;

			// WordWindow raises Idle on each Windows Forms idle pass, after each live pane window
			// has been checked for splits and replacement.
			idleHandler = new WordWindow.IdleDelegate(WordWindow_Idle);
			WordWindow.Idle += idleHandler;
		}

		// After Dispose: saves the license (run time) and forgets the instance, so that Word can load
		// the add-in again.
		public static void Release()
		{
			if(instance == null)
				return;
			instance.LicensedApp.Shutdown();
			instance = null;
			word = null;
			activeWindow = null;
			// Once instance is null, later calls return at the check above, so this reset runs
			// once per instance.
			windowTable = new Hashtable();
		}
	}
}
