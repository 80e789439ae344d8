/*
 * Runs as one shared instance that Attach binds to a window's overlay, AppBridge and
 * GestureRecognizer by subscribing to the overlay's static ink events. A stroke restarts the pause
 * timer and a pen-down stops it. The timer's tick, or the pen leaving range, calls recognize.
 * recognize reads the selection and the ink's size and position through AppBridge, passes them to
 * the recognizer call that fits the stroke count, and hands any recognized gesture to doGesture.
 * doGesture looks up the action, runs doAction against Word, and then raises the static LogGesture
 * and GestureRecognized events.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Ink;
using Microsoft.Office.Interop.Word;

namespace DradaZo.InkGestures
{
	/// <summary>
	/// Raised after each action that changed or acted on the document, with the gesture's strokes
	/// and the action taken.
	/// </summary>
	public delegate void LogGestureHandler(Document doc, Strokes strokes, GestureMgr.WordAction action);

	/// <summary>
	/// Turns the overlay's ink into Word edits while attached to a document window. The strokes
	/// of one gesture are gathered until the pen pauses or leaves, then GestureRecognizer names
	/// the gesture; application gestures come named from the overlay. Each gesture maps to one
	/// WordAction, done only when its gesture is switched on in AppOptions.
	/// </summary>
	public class GestureMgr : IDisposable
	{
		/// <summary>
		/// pt is a screen point at the lower right corner of the gesture's bounding box.
		/// </summary>
		public delegate void GestureRecognizedHandler(WordAction action, Point pt);

		/// <summary>
		/// Period through QuestionMark must stay in this order, because doAction picks each mark
		/// from ".,:;!?" by its offset from Period.
		/// </summary>
		public enum WordAction
		{
			None,
			Underline,
			Italic,
			SelectWord,
			SelectRight,
			SelectLeft,
			InsertionPoint,
			InsertText,
			Transpose,
			Bullets,
			Numbering,
			FontDialog,
			StyleDialog,
			ParagraphDialog,
			SingleSpace,
			DoubleSpace,
			OneAndAHalfSpace,
			Copy,
			Period,
			Comma,
			Colon,
			Semicolon,
			ExclamationMark,
			QuestionMark,
			ReplacePunctuation,
			Delete,
			MoveInsertionPoint,
			NewParagraph,
			Cut,
			Paste,
			MoveRight,
			MoveLeft,
			Undo,
			Redo,
			Backspace,
		};

		/// <summary>
		/// Display text per action, read by GestureFeedbackWindow. None has no entry there, so that
		/// window shows the enum name instead.
		/// </summary>
		public static Hashtable gestureStrings = new Hashtable();
		/// <summary>
		/// These events are static, so their subscribers stay attached across Attach, Detach and
		/// Dispose.
		/// </summary>
		public static event LogGestureHandler LogGesture;
		public static event GestureRecognizedHandler GestureRecognized;

		// WordGesture -> WordAction, WordAction -> the option that switches it on, and the
		// overlay's application gestures -> WordGesture.
		private static Hashtable actions = new Hashtable();
		/// <summary>
		/// Several actions share one option: InsertionPoint and InsertText share Insert, and all
		/// seven punctuation actions share Punctuation.
		/// </summary>
		private static Hashtable actionOptions = new Hashtable();
		/// <summary>
		/// Only the overlay gestures listed here can act; jmGesture turns every other one back into
		/// ink.
		/// </summary>
		private static Hashtable appGestures = new Hashtable();

		// How long the pen may rest before the gathered strokes are taken as one gesture.
		private const int PauseMs = 800;

		private static GestureMgr instance = null;

		private GesturesInkOverlay inkOverlay = null;
		private AppOptions appOptions = null;
		private AppBridge appBridge = null;
		private GestureRecognizer recognizer = null;
		/// <summary>
		/// A Windows Forms timer, so Tick runs on the UI thread. It is created once and reused by
		/// later Attach calls.
		/// </summary>
		private Timer pauseTimer = null;
		/// <summary>
		/// Guards detach against running twice, and stops recognize from running while no window is
		/// bound.
		/// </summary>
		private bool attached = false;

		/// <summary>
		/// Every WordGesture the recognizer can return needs an entry here. Otherwise isEnabled
		/// finds no action for it, and recognize drops the ink through its catch.
		/// </summary>
		static GestureMgr()
		{
			add(GestureRecognizer.WordGesture.wgSingleUnderlineLong, WordAction.Underline, AppOptions.GestureEnum.Underline, "Underline");
			add(GestureRecognizer.WordGesture.wgSquiggle, WordAction.Italic, AppOptions.GestureEnum.Italics, "Italics");
			add(GestureRecognizer.WordGesture.wgCircle, WordAction.SelectWord, AppOptions.GestureEnum.SelectWord, "Select word");
			add(GestureRecognizer.WordGesture.wgOpenBracket, WordAction.SelectRight, AppOptions.GestureEnum.SelectRight, "Extend selection right");
			add(GestureRecognizer.WordGesture.wgCloseBracket, WordAction.SelectLeft, AppOptions.GestureEnum.SelectLeft, "Extend selection left");
			add(GestureRecognizer.WordGesture.wgChevronUp, WordAction.InsertionPoint, AppOptions.GestureEnum.Insert, "Insertion point");
			add(GestureRecognizer.WordGesture.wgChevronUpWithString, WordAction.InsertText, AppOptions.GestureEnum.Insert, "Insert text");
			add(GestureRecognizer.WordGesture.wgTranspose, WordAction.Transpose, AppOptions.GestureEnum.Transpose, "Transpose");
			add(GestureRecognizer.WordGesture.wgBulletSymbol, WordAction.Bullets, AppOptions.GestureEnum.BulletList, "Bullets");
			add(GestureRecognizer.WordGesture.wgPoundSymbol, WordAction.Numbering, AppOptions.GestureEnum.NumberList, "Numbering");
			add(GestureRecognizer.WordGesture.wgF, WordAction.FontDialog, AppOptions.GestureEnum.Font, "Font");
			add(GestureRecognizer.WordGesture.wgS, WordAction.StyleDialog, AppOptions.GestureEnum.Style, "Style");
			add(GestureRecognizer.WordGesture.wgP, WordAction.ParagraphDialog, AppOptions.GestureEnum.Paragraph, "Paragraph");
			add(GestureRecognizer.WordGesture.wg1, WordAction.SingleSpace, AppOptions.GestureEnum.SingleSpace, "Single spacing");
			add(GestureRecognizer.WordGesture.wg2, WordAction.DoubleSpace, AppOptions.GestureEnum.DoubleSpace, "Double spacing");
			add(GestureRecognizer.WordGesture.wg1_5, WordAction.OneAndAHalfSpace, AppOptions.GestureEnum.OneAndAHalfSpace, "1.5 line spacing");
			add(GestureRecognizer.WordGesture.wgPlusSymbol, WordAction.Copy, AppOptions.GestureEnum.Copy, "Copy");
			add(GestureRecognizer.WordGesture.wgPeriod, WordAction.Period, AppOptions.GestureEnum.Punctuation, "Period");
			add(GestureRecognizer.WordGesture.wgComma, WordAction.Comma, AppOptions.GestureEnum.Punctuation, "Comma");
			add(GestureRecognizer.WordGesture.wgColon, WordAction.Colon, AppOptions.GestureEnum.Punctuation, "Colon");
			add(GestureRecognizer.WordGesture.wgSemicolon, WordAction.Semicolon, AppOptions.GestureEnum.Punctuation, "Semicolon");
			add(GestureRecognizer.WordGesture.wgExclamationMark, WordAction.ExclamationMark, AppOptions.GestureEnum.Punctuation, "Exclamation mark");
			add(GestureRecognizer.WordGesture.wgQuestionMark, WordAction.QuestionMark, AppOptions.GestureEnum.Punctuation, "Question mark");
			add(GestureRecognizer.WordGesture.wgReplacePunctuation, WordAction.ReplacePunctuation, AppOptions.GestureEnum.Punctuation, "Replace punctuation");
			add(GestureRecognizer.WordGesture.wgScratchout, WordAction.Delete, AppOptions.GestureEnum.Delete, "Delete");
			add(GestureRecognizer.WordGesture.wgTap, WordAction.MoveInsertionPoint, AppOptions.GestureEnum.Tap, "Move insertion point");
			add(GestureRecognizer.WordGesture.wgDownLeft, WordAction.NewParagraph, AppOptions.GestureEnum.NewParagraph, "New paragraph");
			add(GestureRecognizer.WordGesture.wgCurlicue, WordAction.Cut, AppOptions.GestureEnum.Cut, "Cut");
			add(GestureRecognizer.WordGesture.wgChevronDown, WordAction.Paste, AppOptions.GestureEnum.Paste, "Paste");
			add(GestureRecognizer.WordGesture.wgArrowRight, WordAction.MoveRight, AppOptions.GestureEnum.MoveRight, "Move right");
			add(GestureRecognizer.WordGesture.wgArrowLeft, WordAction.MoveLeft, AppOptions.GestureEnum.MoveLeft, "Move left");
			add(GestureRecognizer.WordGesture.wgSemiCircleLeft, WordAction.Undo, AppOptions.GestureEnum.Undo, "Undo");
			add(GestureRecognizer.WordGesture.wgSemiCircleRight, WordAction.Redo, AppOptions.GestureEnum.Redo, "Redo");
			add(GestureRecognizer.WordGesture.wgLeft, WordAction.Backspace, AppOptions.GestureEnum.Backspace, "Backspace");

			appGestures[ApplicationGesture.Scratchout] = GestureRecognizer.WordGesture.wgScratchout;
			appGestures[ApplicationGesture.Tap] = GestureRecognizer.WordGesture.wgTap;
			appGestures[ApplicationGesture.DownLeft] = GestureRecognizer.WordGesture.wgDownLeft;
			appGestures[ApplicationGesture.Curlicue] = GestureRecognizer.WordGesture.wgCurlicue;
			appGestures[ApplicationGesture.ChevronDown] = GestureRecognizer.WordGesture.wgChevronDown;
			appGestures[ApplicationGesture.ArrowRight] = GestureRecognizer.WordGesture.wgArrowRight;
			appGestures[ApplicationGesture.ArrowLeft] = GestureRecognizer.WordGesture.wgArrowLeft;
			appGestures[ApplicationGesture.Circle] = GestureRecognizer.WordGesture.wgCircle;
			appGestures[ApplicationGesture.SemiCircleLeft] = GestureRecognizer.WordGesture.wgSemiCircleLeft;
			appGestures[ApplicationGesture.SemiCircleRight] = GestureRecognizer.WordGesture.wgSemiCircleRight;
			appGestures[ApplicationGesture.Left] = GestureRecognizer.WordGesture.wgLeft;
		}

		/// <summary>
		/// Fills all three tables for one gesture. A second call with the same action would
		/// overwrite its option and text.
		/// </summary>
		private static void add(GestureRecognizer.WordGesture gesture, WordAction action, AppOptions.GestureEnum option, string text)
		{
			actions[gesture] = action;
			actionOptions[action] = option;
			gestureStrings[action] = text;
		}

		private GestureMgr()
		{
		}

		/// <summary>
		/// Created on first use. Dispose clears the instance, so the next call builds a fresh one.
		/// </summary>
		public static GestureMgr GetInstance()
		{
			if (instance == null)
				instance = new GestureMgr();
			return instance;
		}

		/// <summary>
		/// Detaching first drops the previous window's handlers, so they are never subscribed
		/// twice. Each window gets its own AppBridge and recognizer, while the timer is kept.
		/// </summary>
		public static void Attach(WordWindow wordWindow, GesturesInkOverlay inkOverlay, AppOptions appOptions)
		{
			GestureMgr gm = GetInstance();
			gm.detach();
			gm.inkOverlay = inkOverlay;
			gm.appOptions = appOptions;
			gm.appBridge = new AppBridge(wordWindow, inkOverlay);
			gm.recognizer = new GestureRecognizer(gm.appBridge, appOptions);
			if (gm.pauseTimer == null)
			{
				gm.pauseTimer = new Timer();
				gm.pauseTimer.Interval = PauseMs;
				gm.pauseTimer.Tick += new EventHandler(gm.pauseTimer_Tick);
			}
			// The overlay's events are static, so this manager hears them from whichever overlay
			// raises them.
			GesturesInkOverlay.JmStroke += new InkCollectorStrokeEventHandler(gm.jmStroke);
			GesturesInkOverlay.JmGesture += new InkCollectorGestureEventHandler(gm.jmGesture);
			GesturesInkOverlay.JmCursorDown += new InkCollectorCursorDownEventHandler(gm.jmCursorDown);
			GesturesInkOverlay.JmCursorOutOfRange += new InkCollectorCursorOutOfRangeEventHandler(gm.jmCursorOutOfRange);
			gm.attached = true;
		}

		public static void Detach()
		{
			if (instance != null)
				instance.detach();
		}

		/// <summary>
		/// Removing with new delegate objects works because delegates compare equal when their
		/// target and method match.
		/// </summary>
		private void detach()
		{
			if (!attached)
				return;
			attached = false;
			// Stops a pending tick so no recognition runs against the old window.
			pauseTimer.Stop();
			GesturesInkOverlay.JmStroke -= new InkCollectorStrokeEventHandler(jmStroke);
			GesturesInkOverlay.JmGesture -= new InkCollectorGestureEventHandler(jmGesture);
			GesturesInkOverlay.JmCursorDown -= new InkCollectorCursorDownEventHandler(jmCursorDown);
			GesturesInkOverlay.JmCursorOutOfRange -= new InkCollectorCursorOutOfRangeEventHandler(jmCursorOutOfRange);
		}

		public void Dispose()
		{
			detach();
			if (pauseTimer != null)
				pauseTimer.Dispose();
			pauseTimer = null;
			if (instance == this)
				instance = null;
		}

		/// <summary>
		/// Stop followed by Start restarts the full interval. For example, strokes ending at 0 ms
		/// and 500 ms are recognized at 1300 ms, unless the pen comes down again first.
		/// </summary>
		void jmStroke(object sender, InkCollectorStrokeEventArgs e)
		{
			// each stroke restarts the wait for the pen to rest
			pauseTimer.Stop();
			pauseTimer.Start();
		}

		void jmCursorDown(object sender, InkCollectorCursorDownEventArgs e)
		{
			// the pen is writing on: the gesture is not finished
			pauseTimer.Stop();
		}

		/// <summary>
		/// Leaving range ends the gesture at once, without waiting for the pause.
		/// </summary>
		void jmCursorOutOfRange(object sender, InkCollectorCursorOutOfRangeEventArgs e)
		{
			recognize();
		}

		void pauseTimer_Tick(object sender, EventArgs e)
		{
			recognize();
		}

		/// <summary>
		/// An application gesture acts only as the first stroke of a gesture, and only when it is
		/// switched on; otherwise its stroke is kept as ink for the recognizer.
		/// </summary>
		void jmGesture(object sender, InkCollectorGestureEventArgs e)
		{
			// Cancel keeps the stroke as ink. A non-empty Strokes collection means earlier strokes
			// are already gathered, so this stroke belongs to a larger gesture.
			e.Cancel = true;
			if (inkOverlay.Ink.Strokes.Count > 0)
				return;
			// Only the first alternative is considered. A gesture with no entry in appGestures
			// looks up as null.
			object gesture = appGestures[e.Gestures[0].Id];
			if (gesture == null || !isEnabled((GestureRecognizer.WordGesture)gesture))
				return;
			// Leaving Cancel false lets the overlay treat the stroke as a gesture rather than as
			// ink, and stopping the timer prevents a later recognize.
			e.Cancel = false;
			pauseTimer.Stop();
			try
			{
				// The hot point and args are left empty because no action mapped from appGestures
				// reads them; those actions use the bounds or the first point instead.
				doGesture((GestureRecognizer.WordGesture)gesture, e.Strokes, new Point(0, 0), "");
			}
			catch (Exception ex)
			{
				Trace.WriteLine("GestureMgr: application gesture failed: " + ex.Message);
			}
		}

		/// <summary>
		/// Follows gesture to action, action to option, and option to the user's setting.
		/// </summary>
		private bool isEnabled(GestureRecognizer.WordGesture gesture)
		{
			return appOptions.IsGestureEnabled((AppOptions.GestureEnum)actionOptions[actions[gesture]]);
		}

		/// <summary>
		/// The strokes gathered so far are one gesture: the overlay's ink holds them, first stroke
		/// first. Recognised or not, the ink is cleared for the next gesture.
		/// </summary>
		private void recognize()
		{
			// Stopping first, and clearing the ink at the end, means a tick and an out-of-range
			// event arriving together act only once: the second call finds no strokes.
			pauseTimer.Stop();
			if (!attached)
				return;
			Strokes strokes = inkOverlay.Ink.Strokes;
			if (strokes.Count == 0)
				return;
			try
			{
				GestureRecognizer.WordGesture gesture = GestureRecognizer.WordGesture.wgUnknown;
				Point hotPoint = new Point(0, 0);
				string args = "";
				Rectangle bounds = strokes.GetBoundingBox();
				// This context is computed once and passed to every recognizer call. The selection
				// test uses no widening.
				bool inSel = appBridge.StrokesInSelection(strokes, 0, 0);
				char punctuation = appBridge.SingleCharPunctuationInSelection();
				bool punctuationInSel = punctuation != '\0';
				bool isSmall = appBridge.IsSmall(bounds);
				RangeLocation rangeLoc = appBridge.GetRangeLocation(bounds);
				bool found;
				// A single stroke has its own recognizer. Several strokes touching the selection
				// are read as a selection command. Other multi-stroke ink tries the two-stroke
				// shapes first, then the general multi-stroke recognizer.
				if (strokes.Count == 1)
					found = recognizer.SingleStrokeGesture(strokes, strokes[0], ref gesture, inSel, punctuationInSel, punctuation, isSmall, rangeLoc, ref hotPoint, ref args);
				else if (inSel)
					found = recognizer.IsSelectionGesture(strokes, ref gesture, inSel, punctuationInSel, punctuation, isSmall, rangeLoc);
				else
				{
					// two strokes are punctuation, or a chevron with one stroke of writing
					found = strokes.Count == 2 &&
						recognizer.TwoStrokeGesture(strokes, strokes[0], ref gesture, inSel, punctuationInSel, punctuation, isSmall, rangeLoc, ref hotPoint, ref args);
					if (!found)
						found = recognizer.MultipleStrokeGesture(strokes, strokes[0], ref gesture, inSel, punctuationInSel, punctuation, isSmall, rangeLoc, ref hotPoint, ref args);
				}
				// A recognized gesture that is switched off leaves the document alone, and its ink
				// is still cleared below.
				if (found && isEnabled(gesture))
					doGesture(gesture, strokes, hotPoint, args);
			}
			catch (Exception e)
			{
				// Errors, such as failing Word calls, are only traced, so the ink is cleared in
				// every case.
				Trace.WriteLine("GestureMgr: recognition failed: " + e.Message);
			}
			GesturesInkOverlay.ClearInk();
		}

		private void doGesture(GestureRecognizer.WordGesture gesture, Strokes strokes, Point hotPoint, string args)
		{
			WordAction action = (WordAction)actions[gesture];
			Document doc = appBridge.Document;
			Rectangle bounds = strokes.GetBoundingBox();
			// When doAction finds no text under the ink, nothing is logged and no feedback is
			// raised.
			if (!doAction(action, doc, strokes, bounds, hotPoint, args))
				return;
			if (LogGesture != null)
				LogGesture(doc, strokes, action);
			// Clears the ink here as well, because the jmGesture path does not go through
			// recognize.
			GesturesInkOverlay.ClearInk();
			// Feedback is placed at the ink's lower right corner, converted to screen coordinates.
			if (GestureRecognized != null)
				GestureRecognized(action, appBridge.InkToScreen(new Point(bounds.Right, bounds.Bottom)));
		}

		/// <summary>
		/// Document.Range takes ref object arguments, so the positions are boxed first.
		/// </summary>
		private Range range(Document doc, int start, int end)
		{
			object s = start;
			object e = end;
			return doc.Range(ref s, ref e);
		}

		/// <summary>
		/// Does the action on the text the ink marks. False when the ink marks no text.
		/// </summary>
		private bool doAction(WordAction action, Document doc, Strokes strokes, Rectangle b, Point hot, string args)
		{
			Selection sel = doc.ActiveWindow.Selection;
			// Positions from PositionAt index straight into this copy of the document text.
			string text = doc.Content.Text;
			object missing = Type.Missing;
			int cx = b.Left + b.Width / 2;
			int cy = b.Top + b.Height / 2;
			// marks drawn under the text point at the line half a font height above them
			int above = (int)appBridge.FontHeight(cx, cy) / 2;
			// Where the pen first touched; NewParagraph, Cut and Backspace act from this point.
			Point first = strokes[0].GetPoint(0);
			int p, q;
			switch (action)
			{
				case WordAction.Underline:
				case WordAction.Italic:
				case WordAction.SelectWord:
				case WordAction.Delete:
				{
					// An underline or wavy line sits below the words, so it probes half a font
					// height above its top. Scratch-outs and circles lie over the text, so they
					// probe their middle.
					int y = (action == WordAction.Underline || action == WordAction.Italic) ? b.Top - above : cy;
					// For a circle 800 units wide, the probes move in 200 units from each side, so
					// the circle's curve does not reach the neighbouring words.
					int inset = action == WordAction.SelectWord ? b.Width / 4 : 0;
					p = appBridge.PositionAt(b.Left + inset, y);
					q = appBridge.PositionAt(b.Right - inset, y);
					if (p < 0 || q < 0)
						return false;
					// Trims white space inside the span, then widens each end to a whole word, so
					// a mark covering part of a word takes all of it.
					while (p < q && Char.IsWhiteSpace(text[p]))
						p++;
					while (q > p && Char.IsWhiteSpace(text[q - 1]))
						q--;
					p = AppBridge.WordStart(text, p);
					q = AppBridge.WordEnd(text, q);
					// An empty span, such as ink over white space only, marks nothing.
					if (p >= q)
						return false;
					Range r = range(doc, p, q);
					if (action == WordAction.Underline)
						r.Font.Underline = WdUnderline.wdUnderlineSingle;
					else if (action == WordAction.Italic)
						r.Font.Italic = -1;
					else if (action == WordAction.SelectWord)
						r.Select();
					else
					{
						// the word goes with the spaces after it, or before it at the end of a line
						int e = q;
						// For "the cat\r" with "cat" at 4–7, no spaces follow, so p steps back to
						// 3 and " cat" is deleted.
						while (e < text.Length && text[e] == ' ')
							e++;
						if (e == q)
							while (p > 0 && text[p - 1] == ' ')
								p--;
						range(doc, p, e).Text = "";
					}
					return true;
				}
				case WordAction.SelectRight:
				case WordAction.SelectLeft:
					p = appBridge.PositionAt(cx, cy);
					if (p < 0)
						return false;
					// The new end is kept unless it lies before p, in which case the selection
					// collapses to p. The SelectLeft branch mirrors this with the start.
					if (action == WordAction.SelectRight)
					{
						// Skips spaces forward, so the selection starts at the next word.
						while (p < text.Length && text[p] == ' ')
							p++;
						sel.SetRange(p, Math.Max(p, sel.End));
					}
					else
					{
						// Skips spaces back, so the selection ends right after the previous word.
						while (p > 0 && text[p - 1] == ' ')
							p--;
						sel.SetRange(Math.Min(p, sel.Start), p);
					}
					return true;
				case WordAction.InsertionPoint:
				case WordAction.InsertText:
				case WordAction.Paste:
				case WordAction.MoveInsertionPoint:
					// the chevron's tip points at the line above it, a downward chevron's at the
					// line below; a tap is on the line
					if (action == WordAction.Paste)
						p = appBridge.PositionAt(cx, b.Bottom + above);
					else if (action == WordAction.MoveInsertionPoint)
						p = appBridge.PositionAt(cx, cy);
					else
						p = appBridge.PositionAt(hot.X, hot.Y - above);
					if (p < 0)
						return false;
					if (action == WordAction.InsertText)
					{
						// a word put between words keeps a space on each side
						bool wordBefore = p > 0 && AppBridge.IsWordChar(text[p - 1]);
						// In "the cat sat", inserting "big" at 7 (after "cat", before a space)
						// becomes " big". Inside a word, or between two spaces, no space is added.
						bool wordAfter = p < text.Length && AppBridge.IsWordChar(text[p]);
						if (wordBefore && !wordAfter)
							args = " " + args;
						else if (wordAfter && !wordBefore)
							args = args + " ";
						range(doc, p, p).Text = args;
						// Puts the insertion point after the inserted text.
						p += args.Length;
					}
					// Collapses the selection, so Paste inserts at p without replacing anything.
					sel.SetRange(p, p);
					if (action == WordAction.Paste)
						sel.Paste();
					return true;
				case WordAction.Transpose:
				{
					p = appBridge.PositionAt(hot.X, hot.Y);
					if (p < 0)
						return false;
					// the mark's middle stands between the words; inside a word take its nearer end
					if (p > 0 && p < text.Length && AppBridge.IsWordChar(text[p - 1]) && AppBridge.IsWordChar(text[p]))
						p = p - AppBridge.WordStart(text, p) < AppBridge.WordEnd(text, p) - p ? AppBridge.WordStart(text, p) : AppBridge.WordEnd(text, p);
					// In "red blue" with p at 4: e1 steps back over the space to 3, s1 is 0, s2 is
					// 4 and e2 is 8. The range 0–8 becomes "blue red", keeping the text between
					// the words.
					int e1 = p;
					while (e1 > 0 && !AppBridge.IsWordChar(text[e1 - 1]))
						e1--;
					int s1 = AppBridge.WordStart(text, e1);
					int s2 = p;
					while (s2 < text.Length && !AppBridge.IsWordChar(text[s2]))
						s2++;
					int e2 = AppBridge.WordEnd(text, s2);
					// Fails when either side has no word, or when a paragraph mark lies between
					// the words.
					if (s1 >= e1 || s2 >= e2 || text.IndexOf('\r', e1, s2 - e1) >= 0)
						return false;
					range(doc, s1, e2).Text = text.Substring(s2, e2 - s2) + text.Substring(e1, s2 - e1) + text.Substring(s1, e1 - s1);
					return true;
				}
				case WordAction.Bullets:
					// The selection-only actions below act on the current selection; the ink's
					// position does not matter.
					sel.Range.ListFormat.ApplyBulletDefault(ref missing);
					return true;
				case WordAction.Numbering:
					sel.Range.ListFormat.ApplyNumberDefault(ref missing);
					return true;
				case WordAction.FontDialog:
					// Uses the Word application that Connect keeps while the add-in is loaded.
					Connect.Word.Dialogs[WdWordDialog.wdDialogFormatFont].Show(ref missing);
					return true;
				case WordAction.StyleDialog:
					Connect.Word.Dialogs[WdWordDialog.wdDialogFormatStyle].Show(ref missing);
					return true;
				case WordAction.ParagraphDialog:
					Connect.Word.Dialogs[WdWordDialog.wdDialogFormatParagraph].Show(ref missing);
					return true;
				case WordAction.SingleSpace:
					sel.ParagraphFormat.LineSpacingRule = WdLineSpacing.wdLineSpaceSingle;
					return true;
				case WordAction.DoubleSpace:
					sel.ParagraphFormat.LineSpacingRule = WdLineSpacing.wdLineSpaceDouble;
					return true;
				case WordAction.OneAndAHalfSpace:
					sel.ParagraphFormat.LineSpacingRule = WdLineSpacing.wdLineSpace1pt5;
					return true;
				case WordAction.Copy:
					sel.Copy();
					return true;
				case WordAction.Period:
				case WordAction.Comma:
				case WordAction.Colon:
				case WordAction.Semicolon:
				case WordAction.ExclamationMark:
				case WordAction.QuestionMark:
					// the mark goes right after the word it follows
					p = appBridge.PositionAt(cx, cy);
					if (p < 0)
						return false;
					// Steps back over spaces, so the mark lands right after the word even when the
					// ink sits after the space.
					while (p > 0 && text[p - 1] == ' ')
						p--;
					// For QuestionMark, the offset is 5, giving "?".
					range(doc, p, p).Text = ".,:;!?".Substring(action - WordAction.Period, 1);
					return true;
				case WordAction.ReplacePunctuation:
					// Reads the strokes as text and puts whatever comes back in place of the
					// selection.
					if (!recognizer.RecognizeStrokesAsString(strokes, ref args))
						return false;
					sel.Range.Text = args;
					return true;
				case WordAction.NewParagraph:
					// the paragraph breaks where the stroke starts, in place of the spaces there
					p = appBridge.PositionAt(first.X, first.Y);
					if (p < 0)
						return false;
					q = p;
					// The spaces on both sides are replaced by a single paragraph mark.
					while (p > 0 && text[p - 1] == ' ')
						p--;
					while (q < text.Length && text[q] == ' ')
						q++;
					range(doc, p, q).Text = "\r";
					return true;
				case WordAction.Cut:
					// the curlicue starts on the word to cut (with its spaces, as Word's word), or in
					// the selection
					p = appBridge.PositionAt(first.X, first.Y);
					if (p < 0)
						return false;
					// A start inside a real selection cuts that selection as it is. Otherwise the
					// word under the start point is selected first.
					if (sel.Start == sel.End || p < sel.Start || p > sel.End)
					{
						// A start just after a word, on a space or punctuation, steps back one
						// character onto the word.
						if (p < text.Length && !AppBridge.IsWordChar(text[p]) && p > 0)
							p--;
						if (p >= text.Length || !AppBridge.IsWordChar(text[p]))
							return false;
						q = AppBridge.WordEnd(text, p);
						// Trailing spaces go with the word, as in Word's own word unit.
						while (q < text.Length && text[q] == ' ')
							q++;
						range(doc, AppBridge.WordStart(text, p), q).Select();
					}
					sel.Cut();
					return true;
				case WordAction.MoveRight:
				case WordAction.MoveLeft:
				{
					// the insertion point moves a word the way the arrow points
					object unit = WdUnits.wdWord;
					// Moves by Word's word unit: one forward, or one back.
					object count = action == WordAction.MoveRight ? 1 : -1;
					sel.Move(ref unit, ref count);
					return true;
				}
				case WordAction.Undo:
					doc.Undo(ref missing);
					return true;
				case WordAction.Redo:
					doc.Redo(ref missing);
					return true;
				case WordAction.Backspace:
					// deletes the character before where the flick starts
					p = appBridge.PositionAt(first.X, first.Y);
					// Position 0 has no character before it, and -1 means no text.
					if (p <= 0)
						return false;
					range(doc, p - 1, p).Text = "";
					// Leaves the insertion point where the deleted character was.
					sel.SetRange(p - 1, p - 1);
					return true;
			}
			// None, and any action without a case, does nothing.
			return false;
		}
	}
}
