using System;
using System.Drawing;
using Microsoft.Ink;
using Microsoft.Office.Interop.Word;

namespace DradaZo.InkGestures
{
	/// <summary>
	/// Answers questions about the document under the ink, in ink space: the overlay's renderer
	/// and the Windows API turn ink points into screen pixels, where Word's window finds the text
	/// (RangeFromPoint) and tells where a range is drawn (GetPoint).
	/// </summary>
	public class AppBridge
	{
		// Points in a HIMETRIC unit of ink space.
		private const float InkPerPoint = 2540f / 72f;

		private WordWindow wordWindow;
		private GesturesInkOverlay inkOverlay;

		public AppBridge(WordWindow wordWindow, GesturesInkOverlay inkOverlay)
		{
			this.wordWindow = wordWindow;
			this.inkOverlay = inkOverlay;
		}

		public InkOverlay GetInkOverlay()
		{
			return inkOverlay;
		}

		public Document Document
		{
			get { return wordWindow.Document; }
		}

		public Point InkToScreen(Point pt)
		{
			GesturesInkOverlay.InkSpaceToPixel(ref pt);
			Win32.POINT p = new Win32.POINT();
			p.x = pt.X;
			p.y = pt.Y;
			Win32.ClientToScreen(inkOverlay.Handle, ref p);
			return new Point(p.x, p.y);
		}

		private Point screenToInk(int x, int y)
		{
			Win32.POINT p = new Win32.POINT();
			p.x = x;
			p.y = y;
			Win32.ScreenToClient(inkOverlay.Handle, ref p);
			Point pt = new Point(p.x, p.y);
			IntPtr dc = Win32.GetDC(inkOverlay.Handle);
			inkOverlay.Renderer.PixelToInkSpace(dc, ref pt);
			Win32.ReleaseDC(inkOverlay.Handle, dc);
			return pt;
		}

		/// <summary>
		/// The text Word finds at an ink point, or null where there is none.
		/// </summary>
		public Range RangeAt(int x, int y)
		{
			Point pt = InkToScreen(new Point(x, y));
			return Document.ActiveWindow.RangeFromPoint(pt.X, pt.Y) as Range;
		}

		/// <summary>
		/// Where a range is drawn, in ink space.
		/// </summary>
		public Rectangle InkRect(Range range)
		{
			int left, top, width, height;
			Document.ActiveWindow.GetPoint(out left, out top, out width, out height, range);
			Point p1 = screenToInk(left, top);
			Point p2 = screenToInk(left + width, top + height);
			return Rectangle.FromLTRB(p1.X, p1.Y, p2.X, p2.Y);
		}

		public Range CharRange(int pos)
		{
			object start = pos;
			object end = pos + 1;
			return Document.Range(ref start, ref end);
		}

		/// <summary>
		/// The character position nearest an ink point (before or after the character there), or
		/// -1 where there is no text.
		/// </summary>
		public int PositionAt(int x, int y)
		{
			Range r = RangeAt(x, y);
			if (r == null)
				return -1;
			int pos = r.Start;
			Rectangle c = InkRect(CharRange(pos));
			if (x > c.Left + c.Width / 2 && pos < Document.Content.End - 1 && CharRange(pos).Text != "\r")
				pos++;
			return pos;
		}

		/// <summary>
		/// The text line at an ink point, as the rectangle of the character there.
		/// </summary>
		private Rectangle lineAt(int x, int y)
		{
			Range r = RangeAt(x, y);
			if (r == null)
				return Rectangle.Empty;
			return InkRect(CharRange(r.Start));
		}

		/// <summary>
		/// The height of the font of the text at an ink point (of the selection where there is no
		/// text), in ink units.
		/// </summary>
		public float FontHeight(int x, int y)
		{
			Range r = RangeAt(x, y);
			return CharRange(r == null ? Document.ActiveWindow.Selection.Start : r.Start).Font.Size * InkPerPoint;
		}

		/// <summary>
		/// How many times the font height of the text at (x, y) the given height is.
		/// </summary>
		public float FontHeightMultiplier(int x, int y, int height)
		{
			return height / FontHeight(x, y);
		}

		/// <summary>
		/// True when the ink point (x, y) reaches above the text line at the hot point, allowing
		/// threshold units.
		/// </summary>
		public bool IsInkPtAboveText(int x, int y, int hotX, int hotY, int threshold)
		{
			Rectangle line = lineAt(hotX, hotY);
			return !line.IsEmpty && y < line.Top + threshold;
		}

		public bool IsInkPtBelowText(int x, int y, int hotX, int hotY, int threshold)
		{
			Rectangle line = lineAt(hotX, hotY);
			return !line.IsEmpty && y > line.Bottom - threshold;
		}

		/// <summary>
		/// True when the strokes, less threshold units at each side, lie within one word (with the
		/// spaces after it, as Word counts a word).
		/// </summary>
		public bool StrokesContainedInOneWord(Strokes strokes, int threshold)
		{
			Rectangle b = strokes.GetBoundingBox();
			int y = b.Top + b.Height / 2;
			int left = b.Left + threshold;
			int right = b.Right - threshold;
			if (left > right)
				left = right = b.Left + b.Width / 2;
			Range r1 = RangeAt(left, y);
			Range r2 = RangeAt(right, y);
			if (r1 == null || r2 == null)
				return false;
			string text = Document.Content.Text;
			return WordOf(text, r1.Start) == WordOf(text, r2.Start);
		}

		/// <summary>
		/// True when the strokes touch the selection widened by dx and dy ink units. An
		/// insertion point is no selection.
		/// </summary>
		public bool StrokesInSelection(Strokes strokes, int dx, int dy)
		{
			Selection sel = Document.ActiveWindow.Selection;
			if (sel.Start == sel.End)
				return false;
			Rectangle r = InkRect(sel.Range);
			r.Inflate(dx, dy);
			return r.IntersectsWith(strokes.GetBoundingBox());
		}

		/// <summary>
		/// The selected character when the selection is one punctuation mark, else '\0'.
		/// </summary>
		public char SingleCharPunctuationInSelection()
		{
			string text = Document.ActiveWindow.Selection.Text;
			if (text != null && text.Length == 1 && Char.IsPunctuation(text[0]))
				return text[0];
			return '\0';
		}

		/// <summary>
		/// A mark no bigger than about half the font height there.
		/// </summary>
		public bool IsSmall(Rectangle bounds)
		{
			return FontHeightMultiplier(bounds.Left + bounds.Width / 2, bounds.Top + bounds.Height / 2,
				Math.Max(bounds.Width, bounds.Height)) < 0.6f;
		}

		/// <summary>
		/// Where the middle of the ink sits against the text line there.
		/// </summary>
		public RangeLocation GetRangeLocation(Rectangle bounds)
		{
			int y = bounds.Top + bounds.Height / 2;
			Rectangle line = lineAt(bounds.Left + bounds.Width / 2, y);
			if (line.IsEmpty)
				return RangeLocation.Unknown;
			if (y < line.Top)
				return RangeLocation.AboveRange;
			if (y > line.Bottom)
				return RangeLocation.BelowRange;
			int third = line.Height / 3;
			if (y < line.Top + third)
				return RangeLocation.TopOfRange;
			if (y < line.Bottom - third)
				return RangeLocation.MiddleOfRange;
			return RangeLocation.BottomOfRange;
		}

		public static bool IsWordChar(char c)
		{
			return Char.IsLetterOrDigit(c) || c == '\'';
		}

		public static int WordStart(string text, int pos)
		{
			while (pos > 0 && IsWordChar(text[pos - 1]))
				pos--;
			return pos;
		}

		public static int WordEnd(string text, int pos)
		{
			while (pos < text.Length && IsWordChar(text[pos]))
				pos++;
			return pos;
		}

		/// <summary>
		/// The start of the word Word counts the character at pos in: spaces belong to the word
		/// before them.
		/// </summary>
		public static int WordOf(string text, int pos)
		{
			while (pos > 0 && pos < text.Length && Char.IsWhiteSpace(text[pos]))
				pos--;
			if (pos >= text.Length || !IsWordChar(text[pos]))
				return pos;
			return WordStart(text, pos);
		}
	}
}
