/*
 * Drives the add-in through Word's COM automation the way Word does. Load connects it with the
 * startup calls, tests press its command bar buttons through Click, and Unload shuts it down and
 * quits Word without saving. Modal dialogs that a click opens are found by a form timer and
 * answered or closed, so no test waits for a person. Licence tests edit the stored licence string
 * directly through Stored and Age. Options that a test changes are put back in its finally block.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DradaZo.InkGestures;
using Extensibility;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Microsoft.Win32;
using Xunit;
using Application = System.Windows.Forms.Application;
using Timer = System.Windows.Forms.Timer;

namespace DradaZo.Tests
{
	/// <summary>
	/// Loading the add-in as Word does, starting gestures, the debug log and the licence rules under them.
	/// The licence lives in the registry keys LicensedApp uses; each test starts and ends without it.
	/// </summary>
	[Collection("UI")]
	public class AddinStartTests : IDisposable
	{
		/// <summary>
		/// Passed for every optional COM argument that Word should treat as omitted.
		/// </summary>
		static object M = Missing.Value;
		ApplicationClass word;
		Connect connect;
		/// <summary>
		/// Counts dialogs that Click found and answered or closed. It accumulates over one test, so
		/// a test compares against the running total.
		/// </summary>
		int dialogsClosed;
		/// <summary>
		/// The caption of the last dialog Click handled, kept so a test can tell which dialog
		/// opened.
		/// </summary>
		string dialogText;

		/// <summary>
		/// Runs before every test, so a licence left by an earlier run cannot turn a first run into
		/// a later one.
		/// </summary>
		public AddinStartTests() { ForgetLicence(); }

		public void Dispose()
		{
			if (connect != null)
				Unload();	// a failed test still leaves Word without the add-in
			ForgetLicence();
		}

		// The stored licence and the "has run before" flag, as LicensedApp writes them.
		static void ForgetLicence()
		{
			// Deleting only the value leaves the key, which Stored reopens with CreateSubKey
			// anyway. The second call passes false so that a missing tree is not an error.
			Stored = null;
			Registry.CurrentUser.DeleteSubKeyTree(@"Software\Tpc2CertMgr\Version", false);
		}

		// The stored licence string (each access opens its own key: under Mono closing one handle
		// on a key makes the others unusable).
		static string Stored
		{
			// CreateSubKey opens the key or makes it, so reading never fails on a missing key. A
			// missing value reads as null.
			get { using (RegistryKey k = Registry.CurrentUser.CreateSubKey(@"Software\DradaZo\InkGestures")) return (string)k.GetValue("License"); }
			set
			{
				using (RegistryKey k = Registry.CurrentUser.CreateSubKey(@"Software\DradaZo\InkGestures"))
					if (value == null) k.DeleteValue("License", false); else k.SetValue("License", value);
			}
		}

		// Moves the stored trial's first run `days` back, as the licence looks after that many days.
		static void Age(int days)
		{
			// The licence is '|'-separated and field 2 holds seconds. For example, Age(10)
			// subtracts 10 × 86400 = 864000, and the test then expects 20 of 30 days left.
			string[] f = Stored.Split('|');
			f[2] = (long.Parse(f[2]) - days * 86400L).ToString();
			Stored = string.Join("|", f);
		}

		static LicensedApp StartLicence(out int result, out bool created)
		{
			LicensedApp app = new LicensedApp();
			// Product code 44 becomes the first field of the stored string, which the tests check
			// with StartsWith("44|").
			app.SetProductCode(44);
			app.SetLicenseKeyPath(@"Software\DradaZo\InkGestures\License");
			created = false;
			// created reports whether Startup made a new trial, meaning that no licence was stored
			// before.
			result = app.Startup(ref created);
			return app;
		}

		void Load()
		{
			// A visible Word with one document that has text, so the add-in starts with a document
			// window to work in.
			word = new ApplicationClass();
			word.Visible = true;
			word.Documents.Add(ref M, ref M, ref M, ref M).Content.Text = "Some text to edit.\n";
			connect = new Connect();
			Array custom = new object[0];
			// The same order Word uses at startup: connection, add-ins update, then startup
			// complete. Pump lets queued window messages run before the test goes on.
			connect.OnConnection(word, ext_ConnectMode.ext_cm_Startup, null, ref custom);
			connect.OnAddInsUpdate(ref custom);
			connect.OnStartupComplete(ref custom);
			Pump();
		}

		void Unload()
		{
			Array custom = new object[0];
			// Shutdown is announced before disconnection, as when Word closes.
			connect.OnBeginShutdown(ref custom);
			connect.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
			// Cleared so that Dispose does not unload a second time after a test has already
			// called Unload.
			connect = null;
			// Without wdDoNotSaveChanges, Quit could stop on a save prompt for the edited
			// document.
			object no = WdSaveOptions.wdDoNotSaveChanges;
			word.Quit(ref no, ref M, ref M);
			Pump();
		}

		static void Pump()
		{
			// About 200 ms of message processing, long enough for posted work and timers to run.
			for (int i = 0; i < 20; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(10); }
		}

		CommandBarButton Find(string bar, string tag)
		{
			// The tag argument alone selects the control. If no control has that tag the result is
			// null, and the test then fails when it reads the caption.
			return (CommandBarButton)word.CommandBars[bar].FindControl(M, M, tag, M, M);
		}

		// Clicks the button; a modal dialog T that opens meanwhile is answered by answer, or closed
		// (its text kept), instead of waiting for a person.
		void Click<T>(CommandBarButton button, Action<T> answer = null) where T : Form
		{
			// A Windows Forms timer ticks on the UI thread, including inside the modal loop of a
			// dialog that Execute opens. Every 200 ms it looks at the open forms.
			Timer t = new Timer();
			t.Interval = 200;
			t.Tick += delegate {
				foreach (Form f in Application.OpenForms)
					if (f is T && f.Visible)
					{
						dialogsClosed++;
						dialogText = f.Text;
						if (answer != null) answer((T)f); else f.Close();
						// Only one dialog is handled per tick. A second dialog is left for a later
						// tick.
						break;
					}
			};
			t.Start();
			// The timer is disposed even when Execute throws, so it cannot act on dialogs in a
			// later Click.
			try { button.Execute(); Pump(); }
			finally { t.Dispose(); }
		}

		static bool GesturesOn { get { return GesturesInkOverlay.GetInstance().Enabled; } }

		[Fact]
		public void WordLoadsTheAddInWithItsMenusAndStartGesturingToggles()
		{
			// The intro setting is saved and restored, so forcing the intro on here does not
			// change the user's choice.
			bool showIntro = Options.ReadShowIntroDlg();
			Options.SaveShowIntroDlg(true);
			try
			{
				Load();
				// Loading the add-in has written a licence, since the constructor had removed it.
				Assert.NotNull(Stored);
				CommandBarButton menu = Find("Tools", OfficeControlTags.ToggleGesturesMenuTag);
				CommandBarButton button = Find("Ink Annotations", OfficeControlTags.ToggleGesturesTag);
				Assert.Equal("Start Gesturing", menu.Caption);
				Assert.Equal("Start Gesturing", button.Caption);
				Assert.Equal("Ink Gestures Options...", Find("Tools", OfficeControlTags.OptionsMenuTag).Caption);
				Assert.Equal("Ink Gestures Help", Find("Help", OfficeControlTags.GesturesHelpBtnTag).Caption);

				// The first start shows the intro window. Click closes it, and dialogsClosed
				// becomes 1.
				Click<IntroWindow>(menu);
				Assert.True(GesturesOn);
				Assert.Equal("Stop Gesturing", menu.Caption);
				Assert.Equal("Stop Gesturing", button.Caption);
				Assert.Equal(MsoButtonState.msoButtonDown, button.State);
				Assert.Equal(1, dialogsClosed);

				Click<IntroWindow>(button);
				Assert.False(GesturesOn);
				Assert.Equal("Start Gesturing", menu.Caption);
				Assert.Equal(MsoButtonState.msoButtonUp, button.State);

				Click<IntroWindow>(button);
				Assert.True(GesturesOn);
				Assert.Equal(1, dialogsClosed);	// the intro shows once a session

				Unload();					// gestures end with the add-in
				Assert.False(GesturesOn);
				Assert.Equal("Start Gesturing", button.Caption);
				// Here the click must neither open an intro nor toggle gestures.
				Click<IntroWindow>(button);		// unhooked: nothing answers the button any more
				Assert.False(GesturesOn);
				Assert.Equal("Start Gesturing", button.Caption);
			}
			finally
			{
				Options.SaveShowIntroDlg(showIntro);
			}
		}

		// A control of the dialog by its designer name.
		static T Named<T>(Form dlg, string name) where T : Control
		{
			// The search takes in nested controls. Single throws unless exactly one control has
			// the name.
			return (T)dlg.Controls.Find(name, true).Single();
		}

		static void Check(CheckedListBox list, string gesture, bool on)
		{
			// A gesture name that is not in the list gives index -1, and SetItemChecked then
			// throws.
			list.SetItemChecked(list.Items.IndexOf(gesture), on);
		}

		[Fact]
		public void OptionsDialogOkSavesAndAppliesCancelChangesNothing()
		{
			try
			{
				Load();
				CommandBarButton options = Find("Tools", OfficeControlTags.OptionsMenuTag);
				Click<OptionsDlg>(options, dlg => {
					// The colour is set directly because the colour dialog would need a person to
					// answer it.
					dlg.PenColor = Color.Blue;	// as the colour dialog's OK sets it
					Named<CheckBox>(dlg, "checkBoxShowFeedback").Checked = true;
					Check(Named<CheckedListBox>(dlg, "checkedListBoxGestures"), "Underline", false);
					Named<Button>(dlg, "okBtn").PerformClick();
				});
				Assert.Equal(1, dialogsClosed);
				Assert.Equal(Color.Blue.ToArgb(), Options.ReadColor().ToArgb());
				Assert.Equal(Color.Blue.ToArgb(), GesturesInkOverlay.GetInstance().DefaultDrawingAttributes.Color.ToArgb());
				Assert.True(Options.GetShowFeedback());
				string enabled = Options.ReadEnabledGestures();
				// The enabled gestures are stored as their enum numbers separated by ';'.
				// Underline's number is gone, and Italics stays.
				Assert.DoesNotContain(((int)AppOptions.GestureEnum.Underline).ToString(), enabled.Split(';'));
				Assert.Contains(((int)AppOptions.GestureEnum.Italics).ToString(), enabled.Split(';'));

				bool? feedbackShown = null, underlineShown = null;
				Click<OptionsDlg>(options, dlg => {
					CheckBox feedback = Named<CheckBox>(dlg, "checkBoxShowFeedback");
					CheckedListBox gestures = Named<CheckedListBox>(dlg, "checkedListBoxGestures");
					feedbackShown = feedback.Checked;
					underlineShown = gestures.GetItemChecked(gestures.Items.IndexOf("Underline"));
					dlg.PenColor = Color.Green;
					feedback.Checked = false;
					Check(gestures, "Italics", false);
					Named<Button>(dlg, "buttonCancel").PerformClick();
				});
				Assert.Equal(2, dialogsClosed);
				Assert.True(feedbackShown);		// the dialog opens with what OK applied
				Assert.False(underlineShown);
				Assert.Equal(Color.Blue.ToArgb(), Options.ReadColor().ToArgb());
				Assert.Equal(Color.Blue.ToArgb(), GesturesInkOverlay.GetInstance().DefaultDrawingAttributes.Color.ToArgb());
				Assert.True(Options.GetShowFeedback());
				// Cancel leaves the stored list exactly as the earlier OK saved it, although
				// Italics was unchecked in the dialog.
				Assert.Equal(enabled, Options.ReadEnabledGestures());
				Unload();
			}
			finally
			{
				// These three values are removed and the overlay's pen colour is reset, so blue
				// does not carry into other tests through the overlay instance.
				using (RegistryKey k = Registry.CurrentUser.CreateSubKey(@"Software\DradaZo\InkGestures"))
					foreach (string name in new[] { Options.PenColorKey, Options.ShowFeedbackKey, Options.EnabledGesturesKey })
						k.DeleteValue(name, false);
				GesturesInkOverlay.SetPenColor(Options.DefaultPenColor);
			}
		}

		[Fact]
		public void DebugLoggingFollowsTheOptionIntoInkGesturesLog()
		{
			// The log lies beside the add-in assembly. Deleting it first means the test reads only
			// this run's lines.
			string log = Path.Combine(Path.GetDirectoryName(typeof(Connect).Assembly.Location), "InkGestures.log");
			File.Delete(log);
			Options.SaveWriteDebug(true);
			try
			{
				Load();
				Trace.WriteLine("marker while loaded");
				Unload();
				Trace.WriteLine("marker after unload");
				string text = File.ReadAllText(log);
				Assert.Contains("OnConnection", text);
				Assert.Contains("marker while loaded", text);
				// A line traced after Unload must not reach the file, so logging stops with the
				// add-in.
				Assert.DoesNotContain("marker after unload", text);
			}
			finally
			{
				Options.SaveWriteDebug(false);
				File.Delete(log);
			}
		}

		[Fact]
		public void FirstRunMakesTheTrialALaterRunFindsItAndCountsDown()
		{
			int result;
			bool created;
			LicensedApp app = StartLicence(out result, out created);
			Assert.Equal(LicensedApp.LAPI_SUCCESS, result);
			Assert.True(created);
			Assert.Equal(LicensedApp.IN_TRIAL_LICENSE_PERIOD, app.Validate());
			// A new trial starts with 30 days. After Age(10) the later run reports 20.
			Assert.Equal(30, app.GetNumberOfDaysRemaining());
			app.Shutdown();

			Age(10);
			app = StartLicence(out result, out created);
			Assert.False(created);
			Assert.Equal(LicensedApp.IN_TRIAL_LICENSE_PERIOD, app.Validate());
			Assert.Equal(20, app.GetNumberOfDaysRemaining());
			app.Shutdown();

			// another product's or machine's licence, a damaged one, or none after a run: no trial
			Assert.StartsWith("44|", Stored);
			// The first two characters are the product code 44. Changing them to 45 makes it
			// another product's licence, and the next line puts them back.
			Stored = "45" + Stored.Substring(2);
			StartLicence(out result, out created);
			Assert.Equal(LicensedApp.LICENSE_STORE_INVALID, result);
			Stored = "44" + Stored.Substring(2);
			// The second field is swapped for a different value, and the store is then refused.
			Stored = Stored.Replace(Stored.Split('|')[1], "00000000-0000-0000-0000-000000000000");
			StartLicence(out result, out created);
			Assert.Equal(LicensedApp.LICENSE_STORE_INVALID, result);
			Stored = "0|garbage";
			StartLicence(out result, out created);
			Assert.Equal(LicensedApp.LICENSE_STORE_INVALID, result);
			// With no stored string, Startup is still expected to fail, because the flag that
			// ForgetLicence clears still records an earlier run.
			Stored = null;
			StartLicence(out result, out created);
			Assert.Equal(LicensedApp.LICENSE_STORE_INVALID, result);
		}

		[Fact]
		public void ExpiredTrialShowsExpiredDlgAndStaysExpired()
		{
			int result;
			bool created;
			StartLicence(out result, out created).Shutdown();
			// 31 days back is past the 30-day trial.
			Age(31);

			Options.SaveEnableGesturesOnLaunch(true);
			try
			{
				Load();
				word.Documents.Add(ref M, ref M, ref M, ref M);	// a document window activates
				Pump();
				Assert.False(GesturesOn);	// the launch option does not pass the expired trial
				CommandBarButton button = Find("Ink Annotations", OfficeControlTags.ToggleGesturesTag);
				Assert.Equal("Start Gesturing", button.Caption);
				Click<ExpiredDlg>(button);
				Assert.Equal(1, dialogsClosed);
				Assert.Equal("InkGestures License Expired", dialogText);
				Assert.False(GesturesOn);
				Assert.Equal("Start Gesturing", button.Caption);
				Unload();
			}
			finally
			{
				Options.SaveEnableGesturesOnLaunch(false);
			}

			// Moving the first run back to its real time does not bring the trial back: Validate
			// still reports TRIAL_EXPIRED with 0 days left.
			Age(-31);	// the clock put back
			LicensedApp app = StartLicence(out result, out created);
			Assert.Equal(LicensedApp.TRIAL_EXPIRED, app.Validate());
			Assert.False(app.IsTrial());
			Assert.Equal(0, app.GetNumberOfDaysRemaining());
			app.Shutdown();	// not left to the finalizer, which would store it again later
		}

		[Fact]
		public void WrongKeyOrEmailIsRefused()
		{
			int result;
			bool created;
			LicensedApp app = StartLicence(out result, out created);
			// 25 characters, the length the format check accepts. The 10-character key on the
			// second check fails that check.
			string key = "ABCDE12345FGHIJ67890KLMNO";
			Assert.Equal("A license key is required", app.GetErrorMsg(app.CanRegister("", "me@example.com")));
			Assert.Equal("Invalid key. The key is of an incorrect format.", app.GetErrorMsg(app.CanRegister("ABCDE12345", "me@example.com")));
			Assert.Equal("An email address is required", app.GetErrorMsg(app.CanRegister(key, "")));
			Assert.Equal("Incorrect key or email address", app.GetErrorMsg(app.CanRegister(key, "me.example.com")));

			Assert.Equal(0, app.CanRegister(key, "me@example.com"));	// the right form, but not a key BryKey made
			Assert.Equal(LicensedApp.INVALID_REGISTRATION_KEY, app.Register(key, "me@example.com"));
			Assert.False(app.IsRegistered());
			app.Shutdown();

			// nor does a stored licence that only says it has a key
			Stored = Stored.TrimEnd('|') + "|" + key + "|me@example.com";
			app = StartLicence(out result, out created);
			Assert.Equal(LicensedApp.LAPI_SUCCESS, result);
			Assert.False(app.IsRegistered());
			Assert.Equal(LicensedApp.IN_TRIAL_LICENSE_PERIOD, app.Validate());
			app.Shutdown();
		}
	}
}
