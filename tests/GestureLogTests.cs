/*
 * Runs Word with gestures on and sends tap strokes taken as the move-insertion-point gesture. It
 * then checks the help window, the feedback window and the saved gesture log. Options that a test
 * changes are reset in finally.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using DradaZo.GestureLogger;
using DradaZo.InkGestures;
using Microsoft.Ink;
using Xunit;

namespace DradaZo.Tests
{
	/// <summary>Help window, feedback window and the gesture log.</summary>
	[Collection("UI")]
	public class GestureLogTests
	{
		// A tap on the first line of text: the application gesture "move insertion point".
		static void Tap(int x)
		{
			WordRun.Mean("gesture Tap");
			// A two-point stroke from (x, 16) to (x + 1, 17) in the overlay's client pixels.
			WordRun.Pen(new Point(x, 16), new Point(x + 1, 17));
			WordRun.Mean("");
		}

		/// <summary>
		/// The first open form of that type, or null when none is open.
		/// </summary>
		static T Open<T>() where T : Form { return Application.OpenForms.OfType<T>().FirstOrDefault(); }

		[Fact]
		public void HelpOpensFromTheHelpMenuClosingHidesItAndItShowsTheLastGesture()
		{
			using (WordRun w = new WordRun())
			{
				w.Open();
				w.Toggle();
				OfficeControls.GesturesHelpBtn.Execute();
				HelpWindow help = Open<HelpWindow>();
				Assert.True(help.Visible);
				ListView list = help.Controls.OfType<ListView>().Single();
				Assert.Equal(new AppOptions().GestureNames.Length, list.Items.Count);

				// Closing hides the help window without disposing it, so the help button shows the
				// same instance again.
				help.Close();
				Assert.False(help.Visible);
				Assert.False(help.IsDisposed);
				OfficeControls.GesturesHelpBtn.Execute();
				Assert.True(help.Visible);

				Tap(44);
				Assert.Equal("Move insertion point", help.LastGestureText);
				help.Hide();
			}
		}

		[Fact]
		public void WithFeedbackOnTheActionShowsNearTheInkAndFadesAway()
		{
			Options.SaveShowFeedback(true);
			try
			{
				using (WordRun w = new WordRun())
				{
					w.Open();
					w.Toggle();
					Tap(60);
					GestureFeedbackWindow feedback = Open<GestureFeedbackWindow>();
					Assert.True(feedback.Visible);
					Assert.Equal("Move insertion point", feedback.Controls[0].Text);
					Control pane = Control.FromHandle(GesturesInkOverlay.GetInstance().Handle);
					// The tap ended at (61, 17); the window must start 0 to 40 pixels right of
					// that point and end 0 to 40 pixels above it.
					Point ink = pane.PointToScreen(new Point(61, 17));
					Assert.InRange(feedback.Left - ink.X, 0, 40);
					Assert.InRange(ink.Y - feedback.Bottom, 0, 40);

					// After 2.5 seconds of pumping, the window is expected to have faded and
					// hidden.
					WordRun.Pump(2500);
					Assert.False(feedback.Visible);
				}
			}
			finally
			{
				Options.SaveShowFeedback(false);
			}
		}

		[Fact]
		public void TwoGesturesGiveALogOfTwoEntriesWhoseInkLoadsBack()
		{
			string path = Path.Combine(Path.GetTempPath(), "gestures-test.gtr");
			Options.SaveLogPath(path);
			ArrayList drawn = new ArrayList();
			// Records the first stroke's points of each logged gesture, in order, for comparison
			// with the ink in the file.
			LogGestureHandler seen = (doc, strokes, action) => drawn.Add(strokes[0].GetPoints());
			GestureMgr.LogGesture += seen;
			try
			{
				using (WordRun w = new WordRun())
				{
					w.Open();
					w.Toggle();
					Tap(44);
					Tap(84);
				}
				// The file is read after the WordRun is disposed; it holds an ArrayList of
				// DefaultLogData, one per gesture.
				ArrayList log;
				using (FileStream f = File.OpenRead(path))
					log = (ArrayList)new BinaryFormatter().Deserialize(f);
				Assert.Equal(2, log.Count);
				for (int i = 0; i < 2; i++)
				{
					DefaultLogData entry = (DefaultLogData)log[i];
					Assert.Equal("Move insertion point", entry.Action);
					Assert.True(entry.Width > 0 && entry.Height > 0);
					Ink ink = new Ink();
					ink.Load(entry.InkData);
					Assert.Equal(1, ink.Strokes.Count);
					Assert.Equal((Point[])drawn[i], ink.Strokes[0].GetPoints());
				}
			}
			finally
			{
				GestureMgr.LogGesture -= seen;
				Options.SaveLogPath("");
				File.Delete(path);
			}
		}
	}
}
