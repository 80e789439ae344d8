/*
 * Drives Word through a WordRun with the gesture overlay switched on. It draws pen strokes in the
 * overlay's client pixels at the places where chosen words are drawn, then checks the document,
 * the selection or the open windows. Start puts a fixed two-line text into a new document and
 * keeps it in a static field that Now, Sel, Word and At all read, so Start must run before any of
 * them. Path builds the strokes, and Draw hands them over and waits until the ink is taken. Two
 * tests call the recognizer and the saved options without Word.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DradaZo.InkGestures;
using Microsoft.Ink;
using Microsoft.Office.Interop.Word;
using Microsoft.Win32;
using Xunit;

namespace DradaZo.Tests
{
	/// <summary>Shape gestures, recognised gestures and the rules they rest on.</summary>
	[Collection("UI")]
	public class GestureEngineTests
	{
		const string Text = "The quick brown fox jumps over the lazy dog.\nSecond line has more words in it.\n";
		static Document doc;

		static Document Start(WordRun w)
		{
			doc = w.Open();
			// Word turns each \n into a paragraph mark \r and keeps a final \r of its own, which
			// is why the unchanged-text check compares against Text with \n replaced and one \r
			// appended.
			doc.Content.Text = Text;
			w.Toggle();
			return doc;
		}

		static string Now { get { return doc.Content.Text; } }
		static Selection Sel { get { return doc.ActiveWindow.Selection; } }

		static Range Word(string word)
		{
			// Finds the first case-sensitive occurrence in the current text, so a word is found
			// again after edits have moved it; for "." this is the period after "dog", not the one
			// ending the second line.
			object s = Now.IndexOf(word), e = Now.IndexOf(word) + word.Length;
			return doc.Range(ref s, ref e);
		}

		// Where a word is drawn, in the pane's client pixels.
		static Rectangle At(string word)
		{
			int l, t, w, h;
			// GetPoint gives the word's box in screen pixels, and it is converted to the overlay's
			// client space, the same space the pen points are given in.
			doc.ActiveWindow.GetPoint(out l, out t, out w, out h, Word(word));
			return Control.FromHandle(GesturesInkOverlay.GetInstance().Handle).RectangleToClient(new Rectangle(l, t, w, h));
		}

		// A pen stroke through the corners, a point every 2 pixels.
		static Point[] Path(params Point[] corners)
		{
			List<Point> l = new List<Point>();
			for (int k = 0; k + 1 < corners.Length; k++)
			{
				Point a = corners[k], b = corners[k + 1];
				// Each segment gets one point per 2 pixels of horizontal plus vertical distance,
				// and at least one: from (0,0) to (10,4) n is 7, and x steps 0,1,2,4,5,7,8 by
				// integer division.
				int n = Math.Max(1, (Math.Abs(a.X - b.X) + Math.Abs(a.Y - b.Y)) / 2);
				// i stops short of n, so a shared corner is emitted once, as the start of the next
				// segment.
				for (int i = 0; i < n; i++) l.Add(new Point(a.X + (b.X - a.X) * i / n, a.Y + (b.Y - a.Y) * i / n));
			}
			// The last corner is added only here; a single corner gives a one-point stroke, and an
			// empty list throws.
			l.Add(corners[corners.Length - 1]);
			return l.ToArray();
		}

		// The strokes of one gesture, then the pen pauses until they are taken (the ink goes).
		static void Draw(string meaning, params Point[][] strokes)
		{
			WordRun.Mean(meaning);
			foreach (Point[] s in strokes) WordRun.Pen(s);
			// Pumps for at most 40 times 50 ms, about 2 seconds, and stops early once no ink is
			// left; Draw with no strokes only waits for ink already given.
			for (int i = 0; i < 40 && WordRun.InkCount > 0; i++) WordRun.Pump(50);
		}

		/// <summary>
		/// The stem runs from 4 pixels below the word to 4 above it and on along the top; the
		/// crossbar lies 6 pixels below the top.
		/// </summary>
		static Point[][] LetterF(Rectangle r)
		{
			return new Point[][] {
				Path(new Point(r.Left + 4, r.Bottom + 4), new Point(r.Left + 4, r.Top - 4), new Point(r.Right, r.Top - 4)),
				Path(new Point(r.Left + 4, r.Top + 6), new Point(r.Right - 6, r.Top + 6)) };
		}

		[Fact]
		public void ShapesUnderlineItaliciseSelectTransposeAndInsert()
		{
			using (WordRun w = new WordRun())
			{
				Start(w);
				Rectangle r = At("quick");
				Draw("", Path(new Point(r.Left - 1, r.Bottom + 2), new Point(r.Right + 1, r.Bottom + 2)));
				Assert.Equal(WdUnderline.wdUnderlineSingle, Word("quick").Font.Underline);
				Assert.Equal(WdUnderline.wdUnderlineNone, Word("brown").Font.Underline);

				r = At("brown");
				// Nine points 6 pixels apart, whose y alternates between 2 and 10 pixels below the
				// word, make a zigzag 48 pixels wide; Italic reads -1 when the whole range is
				// italic.
				Draw("", Path(Enumerable.Range(0, 9).Select(k => new Point(r.Left - 2 + 6 * k, r.Bottom + 2 + k % 2 * 8)).ToArray()));
				Assert.Equal(-1, Word("brown").Font.Italic);

				// a circle around "fox", its end crossing its start
				r = At("fox");
				// The angles run from -0.4 to 6.6 radians, just over a full turn. Below 0.4 the
				// radius is scaled from 0.8 up to nearly 1.2, so the opening stretch starts inside
				// the later full-radius tail and ends outside it, and the tail crosses it.
				Draw("", Enumerable.Range(-4, 71).Select(k => k / 10.0).Select(a => new Point(
					(int)(r.Left + r.Width / 2 + Math.Cos(a) * (r.Width / 2 + 8) * (a < 0.4 ? 0.8 + (a + 0.4) / 2 : 1)),
					(int)(r.Top + r.Height / 2 - Math.Sin(a) * (r.Height / 2 + 6) * (a < 0.4 ? 0.8 + (a + 0.4) / 2 : 1)))).ToArray());
				Assert.Equal("fox", Sel.Text);

				// over "lazy", down between the words, under "dog"
				Rectangle a1 = At("lazy"), a2 = At("dog");
				// gap is the x halfway between the two words and mid their vertical centre; the
				// stroke starts inside "lazy" and ends inside "dog".
				int gap = (a1.Right + a2.Left) / 2, mid = a1.Top + a1.Height / 2;
				Draw("", Path(new Point(a1.Left + 2, mid), new Point(a1.Left + 2, a1.Top - 4), new Point(gap, a1.Top - 4),
					new Point(gap, a1.Bottom + 4), new Point(a2.Right - 2, a1.Bottom + 4), new Point(a2.Right - 2, mid)));
				Assert.Contains("the dog lazy.", Now);

				// a chevron under the gap, then the word written above it: one gesture once the pen rests
				a1 = At("more");
				gap = (a1.Right + At("words").Left) / 2;
				WordRun.Mean("big");
				WordRun.Pen(Path(new Point(gap - 9, a1.Bottom + 20), new Point(gap, a1.Bottom + 1), new Point(gap + 9, a1.Bottom + 20)));
				WordRun.Pen(Path(new Point(gap - 10, a1.Top - 16), new Point(gap - 4, a1.Top - 4), new Point(gap + 2, a1.Top - 14)));
				WordRun.Pen(Path(new Point(gap + 6, a1.Top - 16), new Point(gap + 8, a1.Top - 4), new Point(gap + 14, a1.Top - 10)));
				// The caret under the gap and the two strokes above it are all still held as ink,
				// not acted on one by one.
				Assert.Equal(3, WordRun.InkCount);
				Draw("big");
				Assert.Contains("has more big words", Now);
				Assert.Equal(0, WordRun.InkCount);
			}
		}

		[Fact]
		public void LettersOverTheSelectionPunctuationAndApplicationGesturesEdit()
		{
			using (WordRun w = new WordRun())
			{
				Start(w);
				Word("lazy").Select();
				Draw("F", LetterF(At("lazy")));
				Form font = System.Windows.Forms.Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Font");
				Assert.NotNull(font);
				font.Close();

				Rectangle r = At("quick");
				// Characters 4 to 15, end exclusive, of "The quick brown fox" are "quick brown";
				// the 2 is a hook over "quick", a diagonal to its lower left and a stroke along
				// the bottom.
				Sel.SetRange(4, 15);
				Draw("2", Path(new Point(r.Left, r.Top - 6), new Point(r.Left + 10, r.Top - 12), new Point(r.Left + 22, r.Top - 4),
					new Point(r.Left, r.Bottom + 8), new Point(r.Left + 26, r.Bottom + 8)));
				Assert.Equal(WdLineSpacing.wdLineSpaceDouble, Sel.ParagraphFormat.LineSpacingRule);

				// a selected period written over with "!"
				r = At(".");
				Word(".").Select();
				// The bar of the ! runs from above the period to 6 pixels above its bottom; the
				// dot is a separate two-point stroke.
				Draw("!", Path(new Point(r.Left + 4, r.Top - 6), new Point(r.Left + 4, r.Bottom - 6)),
					new Point[] { new Point(r.Left + 4, r.Bottom - 2), new Point(r.Left + 5, r.Bottom - 2) });
				Assert.Contains("lazy dog!", Now);

				// a period a little right of a paragraph's last character ends that paragraph
				r = At("it.");
				// The dot lands a quarter of the width of "it." beyond its right edge; the new
				// period goes before the paragraph mark.
				Draw(".", new Point[] { new Point(r.Right + r.Width / 4, r.Bottom - 2), new Point(r.Right + r.Width / 4 + 1, r.Bottom - 2) });
				Assert.Contains("in it..\r", Now);

				// an application gesture acts at once
				r = At("jumps");
				WordRun.Mean("gesture Scratchout");
				// Six points alternate between the word's edges, 2 pixels lower each time; the
				// text is checked straight after Pen with no wait, and "jumps" goes with its
				// space.
				WordRun.Pen(Path(Enumerable.Range(0, 6).Select(k => new Point(k % 2 == 0 ? r.Left : r.Right, r.Top + 3 + 2 * k)).ToArray()));
				Assert.StartsWith("The quick brown fox over the", Now);
			}
		}

		[Fact]
		public void CurvedLineIsAnUnderlineAndALoopCrossingItselfNearBothEndsIsAClosedShape()
		{
			// the recognizer's line and closed-shape rules use neither the document nor the options
			GestureRecognizer recognizer = new GestureRecognizer(null, null);
			// The 151 points, 26 pixels apart, span 3900 pixels while y follows 80·sin(i/60),
			// peaking near i = 94 and falling back, and the stroke never returns to its start.
			Stroke line = new Ink().CreateStroke(Enumerable.Range(0, 151).Select(i => new Point(i * 26, (int)(80 * Math.Sin(i / 60.0)))).ToArray());
			Assert.True(recognizer.IsHorizontalLine(line));
			Assert.False(recognizer.IsClosedShape(line));

			// an ellipse drawn on past its start and across it, as a hand closes a circle
			Stroke loop = new Ink().CreateStroke(Enumerable.Range(0, 121).Select(i =>
			{
				// The angle starts at the top and turns 1.12 times; the radius factor rises from
				// 0.95 to 1.05 at i = 60 and back, so over the overlap the end arc shrinks from
				// about 0.983 to 0.95 while the start arc grows from 0.95 to 0.983, and they cross
				// midway.
				double a = -Math.PI / 2 - i * 2 * Math.PI * 1.12 / 120, r = 0.95 + 0.1 * Math.Sin(Math.PI * i / 120);
				return new Point((int)(1000 * r * Math.Cos(a)), (int)(400 * r * Math.Sin(a)));
			}).ToArray());
			Assert.True(recognizer.IsClosedShape(loop));
		}

		[Fact]
		public void NothingHappensForAGestureSwitchedOffOrInkThatMeansNothing()
		{
			Options.SaveEnabledGestures("1;10");	// Italics and Font only
			try
			{
				using (WordRun w = new WordRun())
				{
					Start(w);
					Rectangle r = At("quick");
					// Underline is not in the saved list, so the stroke that underlines "quick" in
					// the first test changes nothing here, yet the ink is still cleared.
					Draw("", Path(new Point(r.Left - 1, r.Bottom + 2), new Point(r.Right + 1, r.Bottom + 2)));
					Assert.Equal(WdUnderline.wdUnderlineNone, Word("quick").Font.Underline);
					Assert.Equal(0, WordRun.InkCount);

					Word("lazy").Select();
					// Font is enabled, but with an empty meaning the F opens no Font window and
					// leaves the text as written.
					Draw("", LetterF(At("lazy")));
					Assert.DoesNotContain(System.Windows.Forms.Application.OpenForms.Cast<Form>(), f => f.Text == "Font");
					Assert.Equal(Text.Replace("\n", "\r") + "\r", Now);
					Assert.Equal(0, WordRun.InkCount);
				}
			}
			finally
			{
				ForgetEnabledGestures();
			}
		}

		static void ForgetEnabledGestures()
		{
			// CreateSubKey opens or creates the key, and DeleteValue with false does not throw
			// when no value exists, so this runs safely before and after a test.
			using (RegistryKey k = Registry.CurrentUser.CreateSubKey(@"Software\DradaZo\InkGestures"))
				k.DeleteValue(Options.EnabledGesturesKey, false);
		}

		[Fact]
		public void EnabledGesturesAreSavedAsIdsAndNothingSavedMeansAllOn()
		{
			try
			{
				// With the value removed, Load enables every known gesture even after the list was
				// cleared.
				ForgetEnabledGestures();
				AppOptions a = new AppOptions();
				a.ClearEnabledGestures();
				a.Load();
				Assert.Equal(a.GestureIDs.Length, a.EnabledGestureIDs.Count);

				a.ClearEnabledGestures();
				a.EnableGesture("Italics");
				a.EnableGesture("Font");
				a.Save();
				Assert.Equal("1;10", Options.ReadEnabledGestures());
				AppOptions b = new AppOptions();
				b.Load();
				Assert.True(b.IsGestureEnabled(AppOptions.GestureEnum.Font));
				Assert.False(b.IsGestureEnabled(AppOptions.GestureEnum.Underline));
				Assert.Equal("Draw a wavy line under words to make them italic.", b.GetGestureDescription("Italics"));

				// switching every gesture off is saved too: an empty list is not "nothing saved"
				b.ClearEnabledGestures();
				b.Save();
				a.Load();
				Assert.Empty(a.EnabledGestureIDs);
			}
			finally
			{
				ForgetEnabledGestures();
			}
		}
	}
}
