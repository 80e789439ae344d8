/*
 * Tests that drive Word through automation, with the ink gestures add-in connected as at startup,
 * and check how the gesture state follows Word's windows. WordRun owns one session: its
 * constructor connects the add-in, Open adds numbered temp documents, and Dispose disconnects,
 * quits Word and deletes those files. Each test makes one WordRun in a using block, turns gestures
 * on with the toolbar button, then checks the overlay's Enabled flag, its stroke count, the button
 * caption, a private window table read by reflection, or a registry value. Pump lets Word's
 * messages run between steps. The shared "UI" collection keeps xUnit from running these tests in
 * parallel.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using DradaZo.InkGestures;
using Extensibility;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Microsoft.Win32;
using Win32Stub;
using Xunit;

namespace DradaZo.Tests
{
	/// <summary>Word (the stand-in) with the add-in loaded as Word loads it, and the pen.</summary>
	class WordRun : IDisposable
	{
		/// <summary>
		/// Passed for each optional COM parameter that should keep its default.
		/// </summary>
		internal static object M = Missing.Value;
		internal ApplicationClass Word = new ApplicationClass();
		Connect connect = new Connect();
		ArrayList files = new ArrayList();
		/// <summary>
		/// The constructor empties this file and publishes its path through the INK_MEANT_FILE
		/// environment variable; Mean overwrites it.
		/// </summary>
		internal static string Meant = Path.Combine(Path.GetTempPath(), "ink-meant.txt");

		internal WordRun()
		{
			Options.SaveShowIntroDlg(false);
			Mean("");
			Environment.SetEnvironmentVariable("INK_MEANT_FILE", Meant);
			Word.Visible = true;
			Array custom = new object[0];
			// Follows Word's startup order: OnConnection with Word as host, then
			// OnStartupComplete, each with an empty custom array.
			connect.OnConnection(Word, ext_ConnectMode.ext_cm_Startup, null, ref custom);
			connect.OnStartupComplete(ref custom);
		}

		// A document of 200 numbered lines, in its own window.
		internal Document Open()
		{
			// GetTempFileName creates the file, and recording it lets Dispose delete it.
			string f = Path.GetTempFileName();
			files.Add(f);
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < 200; i++) sb.Append("Line " + i + " of some text to write on\n");
			File.WriteAllText(f, sb.ToString());
			object name = f;
			Document d = Word.Documents.Open(ref name, ref M, ref M, ref M, ref M, ref M, ref M, ref M, ref M, ref M, ref M, ref M, ref M, ref M, ref M, ref M);
			Pump(300);
			return d;
		}

		internal static void Pump(int ms)
		{
			// Runs the message loop for at least ms milliseconds, doing DoEvents then a 10 ms
			// sleep per pass, so Pump(300) is about 30 passes.
			DateTime end = DateTime.Now.AddMilliseconds(ms);
			while (DateTime.Now < end) { System.Windows.Forms.Application.DoEvents(); System.Threading.Thread.Sleep(10); }
		}

		internal static void Mean(string text) { File.WriteAllText(Meant, text); }

		internal CommandBarButton Button(string bar, int id, string tag)
		{
			// An id of 0 or a null tag becomes Missing, so FindControl ignores that criterion; the
			// first match is cast to a button.
			return (CommandBarButton)Word.CommandBars[bar].FindControl(M, id == 0 ? M : id, tag ?? M, M, M);
		}

		internal void Toggle() { Button("Ink Annotations", 0, OfficeControlTags.ToggleGesturesTag).Execute(); Pump(100); }
		/// <summary>
		/// Tests expect "Stop Gesturing" while gestures are on and "Start Gesturing" while they are
		/// off.
		/// </summary>
		internal string Caption { get { return Button("Ink Annotations", 0, OfficeControlTags.ToggleGesturesTag).Caption; } }

		// Gestures are on in d's window: the overlay collects ink on its pane.
		internal static bool On(Document d)
		{
			GesturesInkOverlay o = GesturesInkOverlay.GetInstance();
			Control pane = Control.FromHandle(o.Handle);
			// All three must hold: the overlay is enabled, its handle maps to a control in this
			// process, and that control's form title is the document name plus " - Microsoft
			// Word".
			return o.Enabled && pane != null && pane.FindForm().Text == d.Name + " - Microsoft Word";
		}

		// The pen writes on the attached pane (client pixels).
		internal static void Pen(params Point[] pts) { GesturesInkOverlay.GetInstance().SimulateStroke(pts); }

		internal static int InkCount { get { return GesturesInkOverlay.GetInstance().Ink.Strokes.Count; } }

		public void Dispose()
		{
			Array custom = new object[0];
			// Reverses startup: begin shutdown, disconnect as at host shutdown, then quit without
			// saving.
			connect.OnBeginShutdown(ref custom);
			connect.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
			object no = WdSaveOptions.wdDoNotSaveChanges;
			Word.Quit(ref no, ref M, ref M);
			Pump(100);
			foreach (string f in files) File.Delete(f);
		}
	}

	/// <summary>Window tracking and the window rules it rests on.</summary>
	[Collection("UI")]
	public class WindowTrackingTests
	{
		static Hashtable WindowTable
		{
			// The field is static, so reflection reads it with a null target.
			get { return (Hashtable)typeof(InkGesturesCtl).GetField("windowTable", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); }
		}

		[Fact]
		public void EachWindowKeepsItsStateScrollClearsInkSplitTurnsOffCloseDropsIt()
		{
			using (WordRun w = new WordRun())
			{
				Document d1 = w.Open(), d2 = w.Open();
				d1.Activate();
				w.Toggle();
				Assert.True(WordRun.On(d1));
				Assert.Equal("Stop Gesturing", w.Caption);

				WordRun.Pen(new Point(100, 100), new Point(160, 130));
				Assert.Equal(1, WordRun.InkCount);
				// Scrolling must clear the collected ink.
				d1.ActiveWindow.VerticalPercentScrolled = 50;
				Assert.Equal(0, WordRun.InkCount);

				// Activating another document leaves d1 without gestures, and activating d1 again
				// restores them.
				d2.Activate();
				Assert.False(WordRun.On(d1));
				Assert.Equal("Start Gesturing", w.Caption);
				d1.Activate();
				Assert.True(WordRun.On(d1));
				Assert.Equal("Stop Gesturing", w.Caption);

				// Splitting the window turns gestures off; Pump lets Word deliver the change
				// first.
				d1.ActiveWindow.Split = true;
				WordRun.Pump(200);
				Assert.False(GesturesInkOverlay.GetInstance().Enabled);
				Assert.Equal("Start Gesturing", w.Caption);

				// The table is keyed by pane, and closing the document must leave it empty.
				Assert.True(WindowTable.ContainsKey(d1.ActiveWindow.Panes[1]));
				object no = WdSaveOptions.wdDoNotSaveChanges;
				d1.Close(ref no, ref WordRun.M, ref WordRun.M);
				Assert.Empty(WindowTable);
			}
		}

		[Fact]
		public void ResizingTheWindowClearsTheInk()
		{
			using (WordRun w = new WordRun())
			{
				Document d = w.Open();
				w.Toggle();
				WordRun.Pen(new Point(100, 100), new Point(160, 130));
				Assert.Equal(1, WordRun.InkCount);
				// Shrinking the form that holds the overlay's pane clears the ink but leaves
				// gestures on.
				Control.FromHandle(GesturesInkOverlay.GetInstance().Handle).FindForm().Width -= 100;
				WordRun.Pump(100);
				Assert.Equal(0, WordRun.InkCount);
				Assert.True(WordRun.On(d));
			}
		}

		// Clicks reach the toolbar's window as mouse messages; the Ink Annotations pen is found by hit-testing.
		[Fact]
		public void PressingWordsPenOnTheInkAnnotationsBarTurnsGesturesOff()
		{
			using (WordRun w = new WordRun())
			{
				Document d = w.Open();
				w.Toggle();
				IntPtr main = (IntPtr)Win32.FindWindowEx(0, 0, "OpusApp", d.Name + " - Microsoft Word");
				IntPtr dock = (IntPtr)Win32.FindWindowEx((int)main, 0, "MsoCommandBarDock", "MsoDockTop");
				Control bar = Control.FromHandle((IntPtr)Win32.FindWindowEx((int)dock, 0, "MsoCommandBar", "Ink Annotations"));
				CommandBarPopup pen = OfficeControls.PenBtn;
				// x steps one pixel at a time from the bar's left edge until accHitTest finds the
				// pen popup at client row 10.
				int x = 0;
				while (pen.accHitTest(bar.PointToScreen(new Point(x, 10)).X, bar.PointToScreen(new Point(x, 10)).Y) == null) x++;
				// lParam holds y in the high word and x in the low word, so x = 25 gives (10 <<
				// 16) | 25 = 655385.
				IntPtr at = (IntPtr)((10 << 16) | x);
				WindowSystem.SendMessage(bar.Handle, Win32.WM_LBUTTONDOWN, (IntPtr)1, at);
				// Gestures stay on while the button is down; only the release turns them off.
				Assert.True(WordRun.On(d));
				WindowSystem.SendMessage(bar.Handle, Win32.WM_LBUTTONUP, IntPtr.Zero, at);
				Assert.False(GesturesInkOverlay.GetInstance().Enabled);
				Assert.Equal("Start Gesturing", w.Caption);
			}
		}

		[Fact]
		public void WordsEraserOnTheInkDrawingBarTurnsGesturesOff()
		{
			using (WordRun w = new WordRun())
			{
				w.Open();
				w.Toggle();
				w.Button("Ink Drawing and Writing", 7502, null).Execute();
				Assert.False(GesturesInkOverlay.GetInstance().Enabled);
				Assert.Equal("Start Gesturing", w.Caption);
			}
		}

		[Fact]
		public void TheInsertionPointTipIsOffWhileGesturesAreOn()
		{
			using (WordRun w = new WordRun())
			{
				w.Open();
				// Reads ShowIPTIP afresh on each call: 0 is expected while gestures are on and 1
				// after they are turned off.
				Func<object> tip = () => Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\TabletTip\1.7").GetValue("ShowIPTIP");
				w.Toggle();
				Assert.Equal(0, tip());
				w.Toggle();
				Assert.Equal(1, tip());
			}
		}
	}
}
