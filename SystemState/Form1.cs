/*
 * Collects diagnostic facts for InkGestures and shows them as lines in a list box, which Save
 * Report can write out as a text file. runReport calls the collectors on the window's thread in a
 * fixed order: Word version over COM, GAC entries by reflection into mscorcfg.dll, DLLs beside the
 * executable, .NET policy registry keys, Word add-in registry keys, then culture, error checks and
 * a hotfix check. The collectors pass results through instance fields rather than return values,
 * so the order matters. enumerateErrors reads assems, wordVersion, localFiles and cultureStr from
 * earlier steps and clears errorStrings. checkForHotFix then reads dotNet2pt0 from
 * enumerateRuntimes and adds to the same errorStrings. The done flag, set by the Done button, is
 * checked between steps so that an exiting form stops reporting.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using Word = Microsoft.Office.Interop.Word;
using Microsoft.Win32;
using System.Globalization;
using System.Reflection;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Security;
using System.Security.Permissions;
using DradaZo.InkGestures;

namespace DradaZo.SystemState
{
	/// <summary>
	/// Main window. Run Report collects system data and lists it, and Save
	/// Report writes those same list lines to a text file.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		//Flag whether this is running on a TabletPC or not//
		[DllImport("user32.dll", EntryPoint="GetSystemMetrics")]
		private static extern int GetSystemMetrics(int nIndex);
		/// <summary>
		/// Index passed to GetSystemMetrics by IsRunningOnTablet, where any nonzero result counts
		/// as a Tablet PC.
		/// </summary>
		const int SM_TABLETPC = 0x0056;


		private Button runReportBtn;
		private ListBox listBox1;
		private Button saveReportBtn;
		private SaveFileDialog saveFileDialog1;
		/// <summary>
		/// AssemInfo objects built by enumerateGac, used by enumerateErrors for the Office version
		/// checks and printed in the GAC section. Save Report also uses its count to decide whether
		/// a report has run.
		/// </summary>
		private ArrayList assems = new ArrayList();
		/// <summary>
		/// Display lines for each DLL next to the executable, one per file, including files that
		/// failed to load.
		/// </summary>
		private ArrayList locals = new ArrayList();
		/// <summary>
		/// FileInfo objects for the DLLs whose load succeeded or failed with anything but a
		/// SecurityException; enumerateErrors looks up the required InkGestures files here by name.
		/// </summary>
		private ArrayList localFiles = new ArrayList();
		private ArrayList runtimes = new ArrayList();
		private ArrayList wordAddins = new ArrayList();
		private ArrayList errorStrings = new ArrayList();
		/// <summary>
		/// Raw Word Version string, or null when Word could not be started; enumerateErrors treats
		/// null or empty as "Word not installed".
		/// </summary>
		private string wordVersion;
		/// <summary>
		/// Display line for the report, which keeps its failure text unless Word starts and reports
		/// its version.
		/// </summary>
		private string wordVersionStr;
		private string cultureStr;
		private Button doneButton;
		/// <summary>
		/// Set by enumerateRuntimes when a policy key named like "v2.0..." exists; checkForHotFix
		/// only searches for the hotfix when this is true.
		/// </summary>
		private bool dotNet2pt0;
		private bool hasHotFix;
		private System.Windows.Forms.Cursor restoreCursor;
		/// <summary>
		/// Set only by the Done button; runReport checks it after each step and skips re-enabling
		/// the buttons once it is set.
		/// </summary>
		private bool done = false;

		private System.ComponentModel.Container components = null;

		public Form1()
		{
			InitializeComponent();
		}
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if ( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.runReportBtn = new System.Windows.Forms.Button();
			this.listBox1 = new System.Windows.Forms.ListBox();
			this.saveReportBtn = new System.Windows.Forms.Button();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.doneButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// runReportBtn
			// 
			this.runReportBtn.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.runReportBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.runReportBtn.Location = new System.Drawing.Point(472, 360);
			this.runReportBtn.Name = "runReportBtn";
			this.runReportBtn.TabIndex = 0;
			this.runReportBtn.Text = "Run Report";
			this.runReportBtn.Click += new System.EventHandler(this.runReportBtn_Click);
			// 
			// listBox1
			// 
			this.listBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.listBox1.Font = new System.Drawing.Font("Lucida Console", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.listBox1.HorizontalScrollbar = true;
			this.listBox1.ItemHeight = 11;
			this.listBox1.Location = new System.Drawing.Point(0, 0);
			this.listBox1.Name = "listBox1";
			this.listBox1.Size = new System.Drawing.Size(744, 345);
			this.listBox1.TabIndex = 1;
			this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
			// 
			// saveReportBtn
			// 
			this.saveReportBtn.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.saveReportBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.saveReportBtn.Location = new System.Drawing.Point(560, 360);
			this.saveReportBtn.Name = "saveReportBtn";
			this.saveReportBtn.TabIndex = 2;
			this.saveReportBtn.Text = "Save Report";
			this.saveReportBtn.Click += new System.EventHandler(this.saveReportBtn_Click);
			// 
			// saveFileDialog1
			// 
			this.saveFileDialog1.DefaultExt = "txt";
			// 
			// doneButton
			// 
			this.doneButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.doneButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.doneButton.Location = new System.Drawing.Point(648, 360);
			this.doneButton.Name = "doneButton";
			this.doneButton.TabIndex = 3;
			this.doneButton.Text = "Done";
			this.doneButton.Click += new System.EventHandler(this.doneButton_Click);
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(744, 398);
			this.Controls.Add(this.doneButton);
			this.Controls.Add(this.saveReportBtn);
			this.Controls.Add(this.listBox1);
			this.Controls.Add(this.runReportBtn);
			this.Name = "Form1";
			this.Text = "SystemState: InkGestures Diagnostic Utility";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Single-threaded apartment is needed for the Word COM object and for the modal dialogs
		/// this form shows.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// The using block disposes this object only after Application.Run returns, that is,
			// after the main form has closed.
			using(new EnableThemingInScope(true)){ 
				Application.Run(new Form1());
			}
		}

		private void runReportBtn_Click(object sender, System.EventArgs e) 
		{
			restoreCursor = this.Cursor;
			// The report runs on the window's own thread, as from Save Report: it fills the list and
			// shows the prompt and the Results window, which no other thread may touch.
			runReport();
		}

		/// <summary>
		/// Fills assems from the GAC by loading mscorcfg.dll from the running runtime's directory
		/// and calling its non-public static Fusion.ReadCache through reflection. Each load or
		/// permission failure shows a message box and returns with assems left empty, which the
		/// report then shows as an empty GAC section.
		/// </summary>
		private void enumerateGac()
		{
			assems.Clear();

			// We use mscorcfg.dll (the one with the tool in it for enumerating GAC)
			string runTimePath = System.Runtime.InteropServices.RuntimeEnvironment.GetRuntimeDirectory();
			// Under Mono GetRuntimeDirectory has no trailing path separator, so the file name is
			// joined with Path.Combine.
			string mscorcfgPath = Path.Combine(runTimePath, "mscorcfg.dll");
			
			Assembly a = null;
			// Load by file name
			try {
				a = Assembly.LoadFile(mscorcfgPath);
			}
			catch (ArgumentNullException) {
				return;
			}
			catch (FileNotFoundException) {
				MessageBox.Show(this,"mscorcfg.dll is missing from the runtime directory",
					"Missing File");
				return;
			}
			catch (SecurityException) {
				MessageBox.Show(this, "You do not have the required permissions to view the GAC", 
					"Permission Problem");
				return;
			}

			Type t = null;
			//Try to find the type Microsoft.CLRAdmin.Fusion in the mcscorcfg assembly
			try {
				t = a.GetType("Microsoft.CLRAdmin.Fusion");
			}
			catch (SecurityException) {
				MessageBox.Show(this, "You do not have the required permissions to load " +
					"the Fusion assembly", "Permission Problem");
				return;
			}

			MethodInfo mi = null;
			// Find the ReadCache function in the Fusion type
			mi = t.GetMethod("ReadCache", BindingFlags.NonPublic | BindingFlags.Static);

			ArrayList alValues = new ArrayList();
			assems.Clear();
			try {
				// ReadCache fills alValues in place; the 2u argument is passed through unchanged.
				// An exception thrown inside the invoked method reaches this code wrapped in
				// TargetInvocationException.
				mi.Invoke(null, new object[] {alValues, 2u});
			}
			catch (TargetInvocationException) {
				MessageBox.Show(this, "There was a problem loading the GAC", "GAC Error");
				return;
			}
			catch (MethodAccessException) {
				MessageBox.Show
					(this, "You do not have the required permissions to read the cache", 
					"Permission Problem");
				return;
			}
			// Removes the status prompt; runReport rebuilds the whole list after every step has
			// finished.
			listBox1.Items.Clear();

			//ReadCache fills an array list with objects of a type we can't
			//cast to AssemInfo, so we use the AssemInfo ctor that takes the objects that
			//ReadCache provides
			foreach(object o in alValues) 
			{
				AssemInfo info = new AssemInfo(o);
				assems.Add(info);
			}
		}

		/// <summary>
		/// Tries each *.dll in the executable's folder as an assembly and records one line per file
		/// in locals.
		/// </summary>
		private void enumerateLocals() 
		{
			locals.Clear();
			// Get the the application location

			string executingAssemblyPath = Assembly.GetExecutingAssembly().Location;
			// The executable's folder, e.g. "C:\A\SystemState.exe" gives "C:\A".
			string path = Path.GetDirectoryName(executingAssemblyPath);

			// Enumerate through local files
			DirectoryInfo localInfo = new DirectoryInfo(path);			
			if (localInfo == null) 
			{
				MessageBox.Show(this, "There was a problem getting the list of files in the add-in directory",
					"Directory Problem");
			}
			FileInfo[] localFileInfos = localInfo.GetFiles("*.dll");
			locals.Clear();
			foreach (FileInfo localFile in localFileInfos) 
			{
				// Strips the extension to get a name that Assembly.Load can resolve, e.g.
				// "InkGestures.dll" gives "InkGestures"; the load then goes through normal
				// assembly probing rather than loading this exact file.
				string assemName = localFile.Name.Replace(localFile.Extension, "");
				if (assemName == null || assemName.Length < 1)
					continue;

				Assembly a = null;
				try 
				{
					a = Assembly.Load(assemName);
				} 
				catch (SecurityException) 
				{
					// A file refused for security reasons gets only this line and no localFiles
					// entry, so enumerateErrors will report it as missing if it is a required DLL.
					locals.Add("Problem loading " + assemName);	
					continue;
				}
				catch (Exception)
				{
					// If we can't load it as a CLR assembly, just add the name
					locals.Add(localFile.Name);
					localFiles.Add(localFile);
					continue;
				}

				AssemblyName aName = a.GetName();
				string culture;
				culture = (aName.CultureInfo.IsNeutralCulture ? "neutral" :
					aName.CultureInfo.TwoLetterISOLanguageName);
				string message = aName.Name + " (version: " + aName.Version + " culture: " + culture+ ")";
				locals.Add(message);
				localFiles.Add(localFile);
			}
		}

		/// <summary>
		/// Lists each subkey of the machine-wide Word Addins key as its full key path followed by
		/// every value, e.g. "...\Addins\X values: A=1 B=y ". A missing Addins key leaves the list
		/// empty, and a subkey that cannot be opened shows a message and is skipped.
		/// </summary>
		private void enumerateWordAddins() 
		{
			wordAddins.Clear();
			RegistryKey keyWordAddins = null;
			try {
				keyWordAddins = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Office\Word\Addins");
			}
			catch (SecurityException) 
			{
				MessageBox.Show(this, "You do not have the required permissions to read the registry", "Permission Problem");
				return;
			}
			if (keyWordAddins == null) 
				return;

			string[] addins = keyWordAddins.GetSubKeyNames();
			foreach (string s in addins) 
			{
				RegistryKey keyAddin = null;
				try 
				{
					keyAddin = keyWordAddins.OpenSubKey(s);
				}
				catch (ObjectDisposedException) 
				{
					MessageBox.Show(this, "There was a problem reading the Word addins registry settings.", 
						"Unable to Read Registry");
				} 
				catch (Exception ex)
				{
					MessageBox.Show(this, "There was a problem reading the Word addins registry settings: " + ex.Message, 
						"Unable to Read Registry");
				}
				if (keyAddin != null) 
				{
					string values= " values: ";
					string[] valueNames = keyAddin.GetValueNames();
					foreach (string v in valueNames) 
						values = values + v + "=" + keyAddin.GetValue(v) + " ";
					wordAddins.Add(keyAddin.Name + values);
					keyAddin.Close();

				}
			}
			keyWordAddins.Close();


		}
		/// <summary>
		/// Lists .NET policy subkeys named "v" plus a digit, each with its values, and records
		/// whether a 2.0 runtime is present.
		/// </summary>
		private void enumerateRuntimes()
		{
			runtimes.Clear();
			RegistryKey keyPolicy = null;
			try {
				keyPolicy = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\.NETFramework\policy");
			}
			catch (SecurityException) 
			{
				MessageBox.Show(this, "You do not have the required permissions to read the registry", "Permission Problem");
				return;
			}
			if (keyPolicy == null) 
			{
				return;
			}

			string[] frameworks = keyPolicy.GetSubKeyNames();
			foreach (string s in frameworks) 
			{
				if (s.StartsWith("v")) 
				{
					if (Char.IsDigit(s[1])) 
					{
						// Remember if .NET 2.0 is installed
						if (s.Substring(1, 3).Equals("2.0")) 
							dotNet2pt0 = true;

						RegistryKey keyVersion = null;
						try 
						{
							keyVersion = keyPolicy.OpenSubKey(s);
						}
						catch (ObjectDisposedException) 
						{
							MessageBox.Show(this, "There was a problem reading the registry.", 
								"Unable to Read Registry");		
						}
						catch (Exception ex) 
						{
							MessageBox.Show(this, "There was a problem reading the registry settings: " + ex.Message, 
								"Unable to Read Registry");
						}
						if (keyVersion != null) 
						{
							string values= " values: ";
							string[] valueNames = keyVersion.GetValueNames();
							foreach (string v in valueNames) 
								values = values + v + "=" + keyVersion.GetValue(v);
							runtimes.Add(keyVersion.Name + values);
							keyVersion.Close();
						}
					}
				}

			}
			keyPolicy.Close();
		}

		private void findCultureInfo()
		{
			// The English name, e.g. "English (United States)", is what enumerateErrors tests with
			// StartsWith("English").
			cultureStr = CultureInfo.CurrentCulture.EnglishName;
		}

		private void findWordVersion() 
		{
			wordVersion = null;
			// Preset so that the report shows this failure text whenever Word cannot be created or
			// its version cannot be read.
			wordVersionStr = "Unable to create Word.Application object";
			try
			{
				Word.Application wordApp = null;
				// Start Word
				try 
				{
					// Starts Word through COM. A COM failure (Word not installed) leaves wordVersion
					// null; other exceptions besides FileNotFoundException pass to runReport, which
					// abandons the report.
					wordApp = new Word.ApplicationClass();
					//create a Word application object	
					if (wordApp != null) 
					{
						wordVersionStr = "Word version: " + 
							wordApp.Version + " build " +
							wordApp.Build;
						wordVersion = wordApp.Version;
					}
				}
				finally
				{
					// Clean up
					if (wordApp != null)
					{
						// The finally block quits the Word instance started above even when
						// reading Version or Build throws.
						object saveChanges = Microsoft.Office.Interop.Word.WdSaveOptions.wdSaveChanges;
						object oOriginalFormat = Type.Missing;
						object oRouteDocument = Type.Missing;
						wordApp.Quit(ref saveChanges, ref oOriginalFormat, ref oRouteDocument);
						wordApp = null;
					}
				}
			}
			catch (FileNotFoundException) 
			{
				// FileNotFoundException here means the Word interop assembly could not be loaded;
				// it is recorded as report text instead of abandoning the report.
				errorStrings.Add("Office PIAs appear to be missing");
				errorStrings.Add("Unable to create a Word.Application object");
			}
			catch (COMException)
			{
			}

		} //findWordVersion

		//check whether the .NET 2.0 Hotfix is needed and installed
		private void checkForHotFix()
		{
			// Check whether the .NET 2.0 Hotfix is installed
			if (dotNet2pt0) 
			{
				// A missing ARPCache key makes OpenSubKey return null and GetSubKeyNames throw;
				// the catch below then counts the hotfix as not installed.
				RegistryKey keyArp;
				try
				{
					keyArp = Registry.LocalMachine.OpenSubKey(
						@"Software\Microsoft\Windows\CurrentVersion\App Management\ARPCache");

					string[] arpKeyNames = keyArp.GetSubKeyNames();
					foreach (string arpKeyName in arpKeyNames)
					{
						if (arpKeyName.Equals("KB900722"))  // .NET 2.0 Hotfix
						{
							hasHotFix = true;
						}
					}
					keyArp.Close();

				}
				catch (Exception)
				{
					hasHotFix = false;
				}
			}
			else  //the machine does not have .NET 2.0 installed
				hasHotFix = true;

			// Must run after enumerateErrors, which clears errorStrings; added any earlier, this
			// line would be lost.
			if (!hasHotFix)
				errorStrings.Add("A required .NET 2.0 Hotfix has not been installed on your system.");
		}


		/// <summary>
		/// Replaces the whole list with a single status line while the next collection step runs.
		/// </summary>
		private void prompt(string msg) 
		{
			listBox1.Items.Clear();
			listBox1.Items.Add(msg);
		}

		//This is the function that does all enumeration and display of data
		private void runReport() 
		{
			// Both buttons stay disabled until the finally block or the collection catch below
			// turns them back on.
			runReportBtn.Enabled = false;
			saveReportBtn.Enabled = false;
			MessageBox.Show(this, "Please close all instances of Microsoft Word and Outlook before continuing if there are any.", 
				"SystemState: InkGestures Diagnostic Utility");

			try 
			{
				prompt("Determining version of Word...");
				findWordVersion();
				if (done)
					return;

				prompt("Enumerating files in Global Assembly Cache (GAC)...");
				enumerateGac();
				if (done)
					return;

				prompt("Enumerating local files...");
				enumerateLocals();
				if (done) 
					return;

				prompt("Enumerating .NET runtimes...");
				enumerateRuntimes();
				if (done) 
					return;

				prompt("Enumerating Word addins...");
				enumerateWordAddins();
				if (done)
					return;

				prompt("Determining culture information...");
				findCultureInfo();
				if (done)
					return;

				prompt("Enumerating error conditions...");
				enumerateErrors();
				if (done)
					return;

				prompt("Checking for installed updates...");
				checkForHotFix();
				if (done)
					return;
			}
			catch (Exception ex) 
			{
				// Any exception from a collection step abandons the report, leaving the last
				// status prompt in the list, and restores the buttons.
				MessageBox.Show("Unable to generate report. " +
					"Exception encountered while collecting dataa: " + ex.Message);
				runReportBtn.Enabled = true;
				saveReportBtn.Enabled = true;
				return;
			}

			try 
			{
				// Rebuilds the list in this section order: header, Word version, GAC, local files,
				// Word add-ins, runtimes, system state. Save Report writes exactly these lines.
				listBox1.Items.Clear();

				DateTime dt = System.DateTime.Now;
				listBox1.Items.Add("Report Time: " + dt.ToShortTimeString() + " " + dt.ToShortDateString());

				listBox1.Items.Add(wordVersionStr);
				listBox1.Items.Add("");
				listBox1.Items.Add("*****        GAC        *****");
				foreach (AssemInfo info in assems) 
					listBox1.Items.Add(info.ToString());
				listBox1.Items.Add("*****      END GAC      *****");
				listBox1.Items.Add("");
				listBox1.Items.Add("*****    LOCAL FILES    *****");
				foreach (string s in locals) 
					listBox1.Items.Add(s);
				listBox1.Items.Add("*****  END LOCAL FILES  *****");
				listBox1.Items.Add("");
				listBox1.Items.Add("*****   WORD ADDINS   ******");
				foreach (string s in wordAddins) 
					listBox1.Items.Add(s);
				listBox1.Items.Add("***** END WORD ADDINS  *****");
				listBox1.Items.Add("");
				listBox1.Items.Add("*****   RUNTIME INFO   ******");
				foreach (string s in runtimes) 
					listBox1.Items.Add(s);
				listBox1.Items.Add("***** END RUNTIME INFO  *****");
				listBox1.Items.Add("");

				listBox1.Items.Add("*****   SYSTEM STATE    *****");
				// The "ready" line appears only when no check, including the hotfix check, added
				// an error.
				if (errorStrings.Count < 1)
					listBox1.Items.Add("System is ready to run InkGestures");
				else {
					foreach (string s in errorStrings)
						listBox1.Items.Add(s);
				}
				if (IsRunningOnTablet()) 
				{
					listBox1.Items.Add("System is a Tablet PC");
				}
				else 
				{
					listBox1.Items.Add("System is not a Tablet PC");
				}
				listBox1.Items.Add(cultureStr);
				listBox1.Items.Add("***** END SYSTEM STATE  *****");

				// After Done the Results window is skipped, and the finally block leaves the
				// buttons disabled while the application exits.
				if (done)
					return;
				Results r;
				try 
				{
					 r = new Results();
					// The Results window receives the inverted hotfix flag and the shared
					// errorStrings list built by enumerateErrors and checkForHotFix.
					r.ShowResults(this, !hasHotFix, errorStrings);
				}
				catch (Exception ex) 
				{
					// This return still runs the finally block, so the buttons are enabled again.
					MessageBox.Show("Unable to display report. Exception while displaying report: " + ex.Message);
					return;
				}
			}
			finally 
			{
				if (!done) 
				{
					runReportBtn.Enabled = true;
					saveReportBtn.Enabled = true;
					}
			}
		}

		/// <summary>
		/// Turns the collected data into errorStrings: Office assembly versions in the GAC, Word
		/// presence and version, required local DLLs, and culture. It needs assems, wordVersion,
		/// localFiles and cultureStr to be filled first.
		/// </summary>
		private void enumerateErrors() 
		{
			Hashtable versionErrors = new Hashtable();
			bool hasInterop = false;
			bool hasVbeInterop = false;
			bool hasOffice = false;
			errorStrings.Clear();

			// Check for the required Office versions first

			if (assems != null) 
			{
				foreach (AssemInfo assem in assems) 
				{
					if (assem.Name.ToLower().Equals("microsoft.office.interop.word") && !hasInterop) 
					{	
						if (!versionGE(11,0,0,0, assem.Version)) 
						{
							if (versionErrors.Contains("moiw"))
							{
								versionErrors.Remove("moiw");
								// A second too-old entry replaces the single-version message with
								// this plural one, which names no version.
								versionErrors.Add("moiw", 
									"The versions of Microsoft.Office.Interop.Word.dll on your system are too old to use with InkGestures. A local version will be used.");					
							}
							else
							{
								versionErrors.Add("moiw", "The version of Microsoft.Office.Interop.Word.dll (" + assem.Version + 
									") on your system is too old to use with InkGestures. A local version will be used.");
							}

						}
						else 
						{
							hasInterop = true;
							if (versionErrors.Contains("moiw"))
								versionErrors.Remove("moiw");
						}
					}
					else if (assem.Name.ToLower().Equals("microsoft.vbe.interop") && !hasVbeInterop) 
					{ 
						if (!versionGE(11, 0, 0, 0, assem.Version)) 
						{
							if (versionErrors.Contains("mvi"))
							{
								versionErrors.Remove("mvi");
								versionErrors.Add("mvi", 
									"The versions of Microsoft.Vbe.Interop.dll on your system are too old to use with InkGestures. A local version will be used.");	
							}
							else
							{
								versionErrors.Add("mvi", "The version of Microsoft.Vbe.Interop.dll (" + assem.Version + 
									") on your system is too old to use with InkGestures. A local version will be used.");
							}
						}
						else 
						{
							hasVbeInterop = true;
							if (versionErrors.Contains("mvi"))
								versionErrors.Remove("mvi");
						}
					}
					else if (assem.Name.ToLower().Equals("office") && !hasOffice)
					{ 
						if (!versionGE(11, 0, 0, 0, assem.Version)) 
						{
							if (versionErrors.Contains("office"))
							{
								versionErrors.Remove("office");
								versionErrors.Add("office", 
									"The versions of Office.dll on your system are too old to work with InkGestures. A local version will be used.");
							}
							else
							{
								versionErrors.Add("office", "The version of Office.dll (" + assem.Version + 
									") on your system is too old to work with InkGestures. A local version will be used.");
							}
						}
						else 
						{
							hasOffice = true;
							if (versionErrors.Contains("office"))
								versionErrors.Remove("office");
						}
					}
				}
			}

			// This runs even when a too-old message exists, so a GAC with only old copies produces
			// both the "not available" line and the too-old line.
			if (!hasInterop)
				errorStrings.Add("Microsoft.Office.Interop.Word.dll is not available on your system. A local version will be used.");
			if (!hasVbeInterop)
				errorStrings.Add("Microsoft.Vbe.Interop.dll is not available on your system. A local version will be used.");
			if (!hasOffice)
				errorStrings.Add("Office.dll is not available on your system. A local version will be used.");

			// Hashtable.Values has no fixed order, so the too-old lines can appear in any order.
			errorStrings.AddRange(versionErrors.Values);
			versionErrors.Clear();



			// versionGE(11, 0, "11.0") is true and "10.0" is false, so only Word 11 or later
			// passes.
			if (wordVersion == null || wordVersion.Length < 1)
				errorStrings.Add("You do not appear to have Microsoft Word installed on your system.\nInkGestures requires Microsoft Word to run.");
			else if (!versionGE(11, 0, wordVersion)) 
				errorStrings.Add("InkGestures requires Microsoft Office 2003 to run properly.\nYour version of Word is not compatible with InkGestures.");

			//Check files
			bool hasInkGesturesDll = false;
			bool hasInkGesturesMainDll = false;
			bool hasGestureLoggerDll = false;
			bool hasInstallerDll = false;
			bool hasUninstallerDll = false;
			foreach (FileInfo file in localFiles) 
			{
				if (file.Name.ToLower().Equals("inkgestures.dll"))
					hasInkGesturesDll = true;
				else if (file.Name.ToLower().Equals("inkgesturesmain.dll"))
					hasInkGesturesMainDll = true;
				else if (file.Name.ToLower().Equals("gesturelogger.dll"))
					hasGestureLoggerDll = true;
				else if (file.Name.ToLower().Equals("installer.dll"))
					hasInstallerDll = true;
				else if (file.Name.ToLower().Equals("uninstaller.dll"))
					hasUninstallerDll = true;
			}
			// The else-if chain reports only the first missing file in this order; if
			// InkGesturesMain.dll and Installer.dll are both absent, only InkGesturesMain.dll is
			// listed.
			if (!hasInkGesturesDll)
				errorStrings.Add("InkGestures.dll is missing");
			else if (!hasInkGesturesMainDll)
				errorStrings.Add("InkGesturesMain.dll is missing");
			else if (!hasGestureLoggerDll)
				errorStrings.Add("GestureLogger.dll is missing");
			else if (!hasInstallerDll)
				errorStrings.Add("Installer.dll is missing");
			else if (!hasUninstallerDll)
				errorStrings.Add("Uninstaller.dll is missing");

			// Depends on findCultureInfo having run first, as it does in runReport.
			if (!cultureStr.StartsWith("English"))
				errorStrings.Add("InkGestures currently only supports English");
		} //enumerateErrors

		/// <summary>
		/// Compares only the first two dot-separated parts against major.minor and treats equal as
		/// true: "11.0" and "12.3" pass, "10.9" fails. Extra parts are ignored, and a non-numeric
		/// part returns false.
		/// </summary>
		private bool versionGE(int major, int minor, string versionString) 
		{
			string[] parsedVersion;
			int current;
			try 
			{
				parsedVersion = versionString.Split('.');
				current = Int32.Parse(parsedVersion[0]);
				if (current == major) 
				{
					current = Int32.Parse(parsedVersion[1]);
					if (current < minor)
						return false;
				}
				else if (current > major) 
				{
					return true;
					}
				else 
				{
					return false;
				}
			}
			catch (FormatException) 
			{
				return false;
			}
			return true;
		}


		private bool versionGE(int major, int minor, int build, int build2, string versionString) 
		{
			string[] parsedVersion;
			int current;
			try 
			{
				parsedVersion = versionString.Split('.');
				current = Int32.Parse(parsedVersion[0]);
				if (current == major) 
				{
					current = Int32.Parse(parsedVersion[1]);
					if (current == minor) 
					{
						current = Int32.Parse(parsedVersion[2]);
						if (current == build) 
						{
							current = Int32.Parse(parsedVersion[3]);
							if (current < build2)
								return false;
						}
						else if (current > build) 
						{
							return true;
						}
						else 
						{
							return false;
						}
					}
					else if (current > minor) 
						return true;
					else 
						return false;
				}
				else if (current > major) 
				{
					return true;
					}
				else 
				{
					return false;
				}
			}
			catch (FormatException) 
			{
				return false;
			}
			return true;
		}

		private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
		{
		
		}

		private void saveReportBtn_Click(object sender, System.EventArgs e)
		{
		
			// With no GAC entries, including after a run where reading the GAC failed, Save first
			// runs the full report, prompts and Results window included.
			if (assems == null || assems.Count < 1) 
				runReport();

			System.DateTime dt = System.DateTime.Now;
			// The default name embeds the current local time as fourteen digits, year through
			// seconds, inside brackets.
			string fileName = "InkGesturesRpt[" + dt.ToString("yyyyMMddHHmmss") + "].txt";

			// Configure save file dialog box
			saveFileDialog1.FileName = fileName;
			
			if (saveFileDialog1.ShowDialog(this) != DialogResult.OK)
				return;
			
			// Get filename
			string fullname = saveFileDialog1.FileName;
			
			// Overwrites any existing file; under Encoding.ASCII, characters outside ASCII are
			// written as '?'.
			using (StreamWriter out1 = new StreamWriter(fullname, false, Encoding.ASCII))
			{
				// The cast to string holds because runReport and prompt add only strings to the
				// list.
				foreach (string s in this.listBox1.Items)
					out1.WriteLine(s);
				out1.Flush();
			}
		}

		private void doneButton_Click(object sender, System.EventArgs e)
		{
			// The flag is set before exiting so that a report in progress returns at its next
			// check.
			done = true;
			Application.Exit();
		}

		protected bool IsRunningOnTablet()
		{
			return (GetSystemMetrics(SM_TABLETPC)!=0);
		}
	}
}
