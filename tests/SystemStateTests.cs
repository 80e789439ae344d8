/*
 * Checks the SystemState report window and the setup custom actions. Form1's private fields and
 * methods are reached by reflection. Modal boxes opened by a report run or an install are answered
 * from WinForms timers, whose ticks still run on the UI thread while a modal box pumps messages.
 * TABLET_PC and WORD_INSTALLED are set as environment variables and reset in finally. SetupTests
 * also runs a copied sleep program named WINWORD and drives Word itself to place command bar
 * buttons before uninstalling.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using DradaZo.InkGestures;
using DradaZo.SystemState;
using Office = Microsoft.Office.Core;
using Word = Microsoft.Office.Interop.Word;
using Microsoft.Win32;
using Xunit;

namespace DradaZo.Tests
{
	/// <summary>SystemState: Run Report, its rules, and the Results window.</summary>
	[Collection("UI")]
	public class SystemStateTests
	{
		/// <summary>
		/// Non-public instance members, used for every reflective read, write and call into Form1.
		/// </summary>
		const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

		// Clicks button on an open window titled caption, on that window's thread.
		internal static bool Answer(string caption, string button)
		{
			// OpenForms is copied before the loop; only a visible form with that title and a
			// button of that exact text counts, and the first such form gets the click.
			foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
			{
				Button b = f.Controls.OfType<Button>().FirstOrDefault(x => x.Text == button);
				if (f.Text == caption && b != null && f.Visible)
				{
					// BeginInvoke queues the click on the form's message loop, so Answer returns
					// at once and the click runs after the calling tick ends.
					f.BeginInvoke((MethodInvoker)b.PerformClick);
					return true;
				}
			}
			return false;
		}

		// Clicks Run Report, answering the prompt, the Results window and any other box with OK;
		// gives the report's lines and what the Results window showed.
		static string[] RunReport(Form1 form, out string[] shown)
		{
			// seen stays null unless a Results window was visible on some tick, and only its first
			// listing is kept.
			string[] seen = null;
			Timer t = new Timer();
			t.Interval = 200;
			// Every 200 ms, each visible form other than the report window is answered with OK,
			// and a Results window only after its items are copied.
			t.Tick += delegate
			{
				foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != form && f.Visible).ToArray())
				{
					if (f is Results && seen == null)
						seen = f.Controls.OfType<ListBox>().Single().Items.Cast<string>().ToArray();
					Answer(f.Text, "OK");
				}
			};
			t.Start();
			// PerformClick returns once the report has finished and its boxes are closed; only
			// then is the timer disposed.
			form.Controls.OfType<Button>().Single(b => b.Text == "Run Report").PerformClick();
			t.Dispose();
			shown = seen;
			return form.Controls.OfType<ListBox>().Single().Items.Cast<string>().ToArray();
		}

		[Fact]
		public void RunReportListsTheReportAndShowsResults()
		{
			Environment.SetEnvironmentVariable("TABLET_PC", "1");
			try
			{
				using (Form1 form = new Form1())
				{
					form.Show();
					Button run = form.Controls.OfType<Button>().Single(b => b.Text == "Run Report");
					string[] shown;
					string[] lines = RunReport(form, out shown);
					Assert.True(run.Enabled);

					// The second line of the report holds the Word version.
					Assert.StartsWith("Word version: 11.0 build ", lines[1]);
					// The GAC as the runtime's GAC reader lists it, by full name.
					Assert.Contains(typeof(Form).Assembly.FullName, lines);
					Assert.Contains("Installer (version: " + typeof(Installer1).Assembly.GetName().Version + " culture: iv)", lines);
					// The state messages are searched for only from the SYSTEM STATE heading on.
					string[] state = lines.SkipWhile(s => s != "*****   SYSTEM STATE    *****").ToArray();
					Assert.Contains("Microsoft.Office.Interop.Word.dll is not available on your system. A local version will be used.", state);
					// Only the first missing file of the list is reported.
					Assert.Contains("InkGestures.dll is missing", state);
					Assert.DoesNotContain("GestureLogger.dll is missing", state);
					Assert.Contains("System is a Tablet PC", state);
					Assert.Contains("InkGestures.dll is missing", shown);

					// Without Word (COM refuses its class) the report still runs, says so, and can run again.
					Environment.SetEnvironmentVariable("WORD_INSTALLED", "0");
					lines = RunReport(form, out shown);
					Assert.True(run.Enabled);
					Assert.Equal("Unable to create Word.Application object", lines[1]);
					// The report keeps the two-line no-Word message as one entry, while the
					// Results window lists its second line alone.
					Assert.Contains("You do not appear to have Microsoft Word installed on your system.\nInkGestures requires Microsoft Word to run.", lines);
					Assert.Contains("InkGestures requires Microsoft Word to run.", shown);
				}
			}
			finally
			{
				Environment.SetEnvironmentVariable("TABLET_PC", null);
				Environment.SetEnvironmentVariable("WORD_INSTALLED", null);
			}
		}

		[Fact]
		public void SaveReportWritesTheListedLines()
		{
			// A new name in the temp folder, so no earlier file can pass the check.
			string file = Path.Combine(Path.GetTempPath(), "sysrpt" + Guid.NewGuid().ToString("N") + ".txt");
			using (Form1 form = new Form1())
			{
				form.Show();
				ListBox list = form.Controls.OfType<ListBox>().Single();
				// Three lines, one of them empty, go straight into the list box so blank lines are
				// checked as well.
				list.Items.AddRange(new object[] { "Report Time: x", "", "*****        GAC        *****" });
				// A report has been collected: the fields Save Report checks.
				((ArrayList)typeof(Form1).GetField("assems", Private).GetValue(form)).Add(null);
				Timer t = new Timer();
				t.Interval = 200;
				t.Tick += delegate
				{
					Form dlg = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form && f.Visible);
					if (dlg == null)
						return;
					// The timer stops at the first visible dialog, so the name is typed and Save
					// is clicked only once.
					t.Stop();
					Control[] all = Descendants(dlg).ToArray();
					// The file name box holds the default name.
					all.OfType<ComboBox>().First(c => c.Text.StartsWith("InkGesturesRpt[")).Text = file;
					all.OfType<Button>().First(b => b.Text == "Save").PerformClick();
				};
				t.Start();
				form.Controls.OfType<Button>().Single(b => b.Text == "Save Report").PerformClick();
				t.Dispose();
			}
			// The file must hold exactly the list box lines, in order.
			Assert.Equal(new[] { "Report Time: x", "", "*****        GAC        *****" }, File.ReadAllLines(file));
			File.Delete(file);
		}

		static System.Collections.Generic.IEnumerable<Control> Descendants(Control c)
		{
			foreach (Control child in c.Controls)
			{
				yield return child;
				foreach (Control d in Descendants(child))
					yield return d;
			}
		}

		[Fact]
		public void VersionComparisons()
		{
			using (Form1 form = new Form1())
			{
				// The overload is chosen from the arguments' runtime types: two ints and a string
				// pick the two-part form, and four ints and a string the four-part form.
				Func<object[], bool> ge = args => (bool)typeof(Form1).GetMethod("versionGE", Private, null,
					args.Select(a => a.GetType()).ToArray(), null).Invoke(form, args);
				Assert.True(ge(new object[] { 11, 0, "11.0" }));
				Assert.False(ge(new object[] { 11, 0, "10.5" }));
				Assert.False(ge(new object[] { 11, 0, "x.0" }));
				Assert.True(ge(new object[] { 11, 0, 0, 0, "11.1.0.0" }));
				Assert.False(ge(new object[] { 11, 0, 0, 0, "10.9.9.9" }));
				Assert.False(ge(new object[] { 11, 1, 0, 0, "11.0.5.0" }));
				Assert.False(ge(new object[] { 11, 0, 2, 5, "11.0.2.4" }));
			}
		}

		// Runs enumerateErrors on the given collected data and returns the error lines.
		static string[] Errors(string[][] gac, string[] files, string wordVersion, string culture)
		{
			using (Form1 form = new Form1())
			{
				// AssemInfo objects are made without running a constructor, and only their Name
				// and Version fields are set.
				Type infoType = typeof(Form1).Assembly.GetType("DradaZo.SystemState.AssemInfo");
				ArrayList assems = (ArrayList)typeof(Form1).GetField("assems", Private).GetValue(form);
				foreach (string[] a in gac)
				{
					object info = FormatterServices.GetUninitializedObject(infoType);
					infoType.GetField("Name").SetValue(info, a[0]);
					infoType.GetField("Version").SetValue(info, a[1]);
					assems.Add(info);
				}
				ArrayList localFiles = (ArrayList)typeof(Form1).GetField("localFiles", Private).GetValue(form);
				foreach (string f in files)
					localFiles.Add(new FileInfo(f));
				// wordVersion and cultureStr are set as a report would have left them; null
				// wordVersion is the no-Word case.
				typeof(Form1).GetField("wordVersion", Private).SetValue(form, wordVersion);
				typeof(Form1).GetField("cultureStr", Private).SetValue(form, culture);
				// enumerateErrors runs directly on the filled fields, and its output is read back
				// from errorStrings.
				typeof(Form1).GetMethod("enumerateErrors", Private).Invoke(form, null);
				return ((ArrayList)typeof(Form1).GetField("errorStrings", Private).GetValue(form)).Cast<string>().ToArray();
			}
		}

		[Fact]
		public void ReportErrors()
		{
			string[] all = { "InkGestures.dll", "InkGesturesMain.dll", "GestureLogger.dll", "Installer.dll", "Uninstaller.dll" };
			string[][] good = { new[] { "Microsoft.Office.Interop.Word", "11.0.0.0" }, new[] { "Microsoft.Vbe.Interop", "11.0.0.0" }, new[] { "office", "11.0.0.0" } };
			// Matching interop assemblies, all five files, Word 11.0 and an English culture give
			// no errors; a null Word version gives only the no-Word line.
			Assert.Empty(Errors(good, all, "11.0", "English (United States)"));
			Assert.Equal(new[] { "You do not appear to have Microsoft Word installed on your system.\nInkGestures requires Microsoft Word to run." },
				Errors(good, all, null, "English (United States)"));

			// Two old Office.dll give the plural line; an old Vbe followed by a new one clears its line.
			string[][] gac = { new[] { "OFFICE", "10.0.0.0" }, new[] { "office", "9.0.0.0" }, new[] { "Microsoft.Vbe.Interop", "10.0.0.0" },
				new[] { "Microsoft.Vbe.Interop", "11.0.0.0" }, new[] { "microsoft.office.interop.word", "12.0.0.0" } };
			// Names match regardless of case, as with OFFICE and INKGESTURES.DLL; Installer.dll
			// and GestureLogger.dll are both absent, but only GestureLogger.dll, the earlier in
			// the list, is named.
			Assert.Equal(new[] {
				"Office.dll is not available on your system. A local version will be used.",
				"The versions of Office.dll on your system are too old to work with InkGestures. A local version will be used.",
				"InkGestures requires Microsoft Office 2003 to run properly.\nYour version of Word is not compatible with InkGestures.",
				"GestureLogger.dll is missing",
				"InkGestures currently only supports English" },
				Errors(gac, new[] { "INKGESTURES.DLL", "InkGesturesMain.dll", "Uninstaller.dll" }, "10.0", "German (Germany)"));
		}

		[Fact]
		public void ResultsShowTheErrorsAndTheHotfixNotice()
		{
			// Shows a Results window, copies its visible labels and then its list items once
			// shown, and closes it; ShowResults returns after that close.
			Func<bool, ArrayList, string[]> show = (hotfix, errors) =>
			{
				using (Results r = new Results())
				{
					string[] seen = null;
					r.Shown += delegate
					{
						seen = r.Controls.OfType<Label>().Where(l => l.Visible).Select(l => l.Text)
							.Concat(r.Controls.OfType<ListBox>().Single().Items.Cast<string>()).ToArray();
						r.Close();
					};
					r.ShowResults(null, hotfix, errors);
					return seen;
				}
			};
			// With hotfix true, some visible text mentions KB900722, and the two-line error shows
			// its second line as an entry of its own.
			string[] shown = show(true, new ArrayList { "Hotfix missing.", "No Word.\nInkGestures requires Word." });
			Assert.Contains("Hotfix missing.", shown);
			Assert.Contains("InkGestures requires Word.", shown);
			Assert.Contains(shown, s => s.Contains("KB900722"));
			// No errors and no hotfix give the ready line and no KB900722 text.
			shown = show(false, new ArrayList());
			Assert.Contains("System is ready to run InkGestures.", shown);
			Assert.DoesNotContain(shown, s => s.Contains("KB900722"));
		}
	}

	/// <summary>Setup custom actions, as an installer host runs them.</summary>
	[Collection("UI")]
	public class SetupTests
	{
		// Answers boxes titled caption with the next of buttons while install runs; gives how many.
		static int Run(Action install, out bool cancelled, string caption, params string[] buttons)
		{
			// answered indexes buttons, so boxes are answered with the buttons in order, advancing
			// only on a successful click.
			int answered = 0;
			cancelled = false;
			Timer t = new Timer();
			t.Interval = 100;
			t.Tick += delegate
			{
				if (answered < buttons.Length && SystemStateTests.Answer(caption, buttons[answered]))
					answered++;
			};
			t.Start();
			// An InstallException counts as cancelling, and any other exception fails the test.
			try { install(); }
			catch (InstallException) { cancelled = true; }
			finally { t.Dispose(); }
			return answered;
		}

		[Fact]
		public void InstallNeedsATabletPCAndWordClosed()
		{
			Assert.True(typeof(Installer1).IsDefined(typeof(System.ComponentModel.RunInstallerAttribute), false));
			Environment.SetEnvironmentVariable("TABLET_PC", null);
			bool cancelled;
			// Without TABLET_PC, one box is answered with OK and the install is cancelled.
			Assert.Equal(1, Run(() => new Installer1().Install(new Hashtable()), out cancelled, "InkGestures Addin", "OK"));
			Assert.True(cancelled);
			Environment.SetEnvironmentVariable("TABLET_PC", "1");
			try
			{
				// With it set and no WINWORD process, the install completes without a box.
				new Installer1().Install(new Hashtable());

				// A process named WINWORD: Retry asks again while it runs, Cancel cancels.
				string word = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "WINWORD");
				Directory.CreateDirectory(Path.GetDirectoryName(word));
				File.Copy("/bin/sleep", word);
				using (Process p = Process.Start(word, "30"))
				{
					try
					{
						Assert.Equal(2, Run(() => new Installer1().Install(new Hashtable()), out cancelled, "Word Running", "Retry", "Cancel"));
						Assert.True(cancelled);
					}
					finally { p.Kill(); p.WaitForExit(); }
				}
			}
			finally
			{
				Environment.SetEnvironmentVariable("TABLET_PC", null);
			}
		}

		[Fact]
		public void UninstallDeletesTheLogTurnsOffDebugLogAndRemovesTheControls()
		{
			// The log sits beside the uninstaller's assembly.
			string log = Path.Combine(Path.GetDirectoryName(typeof(Uninstaller1).Assembly.Location), "InkGestures.log");
			File.WriteAllText(log, "trace");
			object m = Type.Missing, save = Word.WdSaveOptions.wdSaveChanges;
			string[][] held = { new[] { "Ink Annotations", OfficeControlTags.ToggleGesturesTag }, new[] { "Tools", OfficeControlTags.ToggleGesturesMenuTag },
				new[] { "Tools", OfficeControlTags.OptionsMenuTag }, new[] { "Help", OfficeControlTags.GesturesHelpBtnTag } };
			// A real Word session puts one button with each tag on its bar, so the uninstaller has
			// controls to remove.
			Word.ApplicationClass word = new Word.ApplicationClass();
			Office.CommandBarControl c;
			foreach (string[] h in held)
			{
				// Exactly one of each (earlier runs may have left some).
				while ((c = word.CommandBars[h[0]].FindControl(Office.MsoControlType.msoControlButton, m, h[1], m, false)) != null)
					c.Delete(m);
				word.CommandBars[h[0]].Controls.Add(Office.MsoControlType.msoControlButton, m, m, m, false).Tag = h[1];
			}
			// Quitting with wdSaveChanges keeps the added buttons for a later Word session.
			word.Quit(ref save, ref m, ref m);

			new Uninstaller1().Uninstall(new Hashtable());

			Assert.False(File.Exists(log));
			// The uninstaller leaves the string False in WriteDebugLog.
			Assert.Equal("False", Registry.CurrentUser.OpenSubKey(@"Software\DradaZo\InkGestures").GetValue("WriteDebugLog"));
			// A new Word session must find none of the four tagged buttons.
			word = new Word.ApplicationClass();
			foreach (string[] h in held)
				Assert.Null(word.CommandBars[h[0]].FindControl(Office.MsoControlType.msoControlButton, m, h[1], m, false));
			word.Quit(ref save, ref m, ref m);
		}
	}
}
