/*
 * Runs the options dialog for the ink gesture add-in, holding its settings in private fields. The
 * settings are pen colour, log path, logging and debug-logging flags, and the launch and feedback
 * flags. The host sets them through the public properties before showing the dialog and reads them
 * back afterwards. Checkbox handlers write those fields as soon as the user clicks, whichever
 * button later closes the form. On Load the gesture list is filled from appOptions, and only OK
 * copies the checked names back into it. The Register tab asks LicensedApp for registration and
 * trial state. The constructor runs updateControls first and then uses AddinExpired to decide
 * whether to open on that tab.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Ink;
using System.IO;
using DradaZo.GestureLogger;

namespace DradaZo.InkGestures
{
	/// <summary>
	/// Summary description for OptionsDlg.
	/// </summary>
	public class OptionsDlg : System.Windows.Forms.Form
	{
		/// <summary>
		/// Ticking this box goes through OnLoggingEnabled, which may open the file picker before
		/// logging is accepted.
		/// </summary>
		private System.Windows.Forms.CheckBox LogGestureCheckBox;
		private System.Windows.Forms.Button browseButton;
		private System.Windows.Forms.GroupBox loggingGroup;
		private System.Windows.Forms.GroupBox inkColorGroup;
		private System.Windows.Forms.ColorDialog colorDialog1;
		private System.Windows.Forms.Button colorBtn;
		private System.Windows.Forms.Panel colorPanel;
		private System.Windows.Forms.Button clearLogBtn;
		private System.Windows.Forms.Button okBtn;
		private System.Windows.Forms.FolderBrowserDialog logDirBrowserDlg;
		private System.Windows.Forms.OpenFileDialog logFileDlg;
		private System.Windows.Forms.Label logPathText;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonRestoreDefaults;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox checkBoxEnableGesturesOnLaunch;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabGeneral;
		private System.Windows.Forms.TabPage tabLogging;
		private System.Windows.Forms.TabPage tabGestures;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckBox checkBoxSelectAll;
		private System.Windows.Forms.CheckBox checkBoxDeselectAll;
		private System.Windows.Forms.CheckedListBox checkedListBoxGestures;
		private System.Windows.Forms.PictureBox pictureBoxGesture;
		private System.Windows.Forms.Label labelGestureDescription;
		private System.Windows.Forms.CheckBox checkBoxShowFeedback;
		private System.Windows.Forms.TabPage tabRegister;
		private System.Windows.Forms.Button buttonBuyNow;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button buttonRegister;
		private System.Windows.Forms.TextBox textBoxEmailAddress;
		private System.Windows.Forms.Label labelRegistration;
		private System.Windows.Forms.TextBox textBoxRegistrationKeyPart1;
		private System.Windows.Forms.TextBox textBoxRegistrationKeyPart2;
		private System.Windows.Forms.TextBox textBoxRegistrationKeyPart3;
		private System.Windows.Forms.TextBox textBoxRegistrationKeyPart4;
		private System.Windows.Forms.TextBox textBoxRegistrationKeyPart5;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.CheckBox logDebugCheckBox;
		/// <summary>
		/// InitializeComponent never assigns this container, so it stays null and Dispose skips it.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Red matches the designer colour of colorPanel and the value restoreDefaults writes.
		/// </summary>
		private Color m_PenColor = Color.Red;
		/// <summary>
		/// An empty or whitespace-only value counts as no path; see logPathValid.
		/// </summary>
		private string m_LogPath = "";
		/// <summary>
		/// OnLoggingEnabled sets this to true only once a valid path is held.
		/// </summary>
		private bool m_LoggingEnabled = false;
		private bool m_DebugLoggingEnabled = false;
		/// <summary>
		/// Kept in step by the checkbox's Click handler, not by CheckedChanged.
		/// </summary>
		private bool m_EnableGesturesOnLaunch = false;
		private bool m_ShowFeedback = false;
		/// <summary>
		/// True except while setAll is running; it decides whether updateCheckedItems resets the
		/// Select All and Deselect All boxes.
		/// </summary>
		private bool userChanging = true;

		/// <summary>
		/// Must be assigned before the dialog loads, because OptionsDlg_Load and
		/// populateGestureList dereference it straight away.
		/// </summary>
		public AppOptions appOptions;

		private const String regPath = @"HKEY_CURRENT_USER\Software\DradaZo\InkGestures";

		/// <summary>
		/// Can be null, in which case the constructor skips updateControls.
		/// </summary>
		public LicensedApp LicensedApp = null;

		/// <summary>
		/// Starts false and is changed only by updateControls. The constructor reads it to choose
		/// the opening tab.
		/// </summary>
		public bool AddinExpired = false;

		/// <summary>
		/// InitializeComponent must run first, because every later step touches controls it
		/// creates.
		/// </summary>
		public OptionsDlg(LicensedApp licensedApp)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// A null result keeps the dialog's built-in custom colours.
			int[] customColors = Options.ReadCustomColors();
			if (customColors != null)
			{
				this.colorDialog1.CustomColors = customColors;
			}

			// Only the field is loaded here; checkBoxShowFeedback shows it only once the
			// ShowFeedback setter runs.
			m_ShowFeedback = Options.GetShowFeedback();

			// As with feedback, logDebugCheckBox is not ticked here; the DebugLoggingEnabled
			// setter does that.
			m_DebugLoggingEnabled = Options.ReadWriteDebug();

			// m_PenColor is still Red at this point. Seeding the dialog with the panel colour
			// makes the picker open on the colour currently shown.
			this.colorPanel.BackColor = m_PenColor;
			this.colorDialog1.Color = this.colorPanel.BackColor;
			// m_LogPath is still "" here, so the label is cleared until the LogPath setter fills
			// it.
			if (logPathValid())
			{
				this.logPathText.Text = m_LogPath;
			}
			else
			{
				this.logPathText.Text = "";
			}

				// if on a system that supports XP themes then we have
				// to set the BackColor for the TabPages to White.  We
				// can't just do White to all of them, because some have
				// a gray background (image) which we don't want to overwrite.
			if (Win32.XPThemesEnabled())
			{
				tabGeneral.BackColor = Color.White;
				tabGestures.BackColor = Color.White;
				tabLogging.BackColor = Color.White;
				tabRegister.BackColor = Color.White;
			}

			this.LicensedApp = licensedApp;
			// With a null licence, AddinExpired keeps its initial false, so the dialog opens on
			// the General tab.
			if (this.LicensedApp != null)
			{
				updateControls();
			}

			// if opened because the trial period expired,
			// then show the register tab
			if (AddinExpired)
			{
				// AddinExpired is only set by updateControls above, so this test must follow it.
				// Index 3 is tabRegister, the fourth page added to tabControl1, so reordering the
				// pages changes what opens here.
				tabControl1.SelectedIndex = 3;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only managed disposal reaches the container; the base class still runs in both
			// cases.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

  
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DradaZo.InkGestures.OptionsDlg));
			this.LogGestureCheckBox = new System.Windows.Forms.CheckBox();
			this.browseButton = new System.Windows.Forms.Button();
			this.loggingGroup = new System.Windows.Forms.GroupBox();
			this.clearLogBtn = new System.Windows.Forms.Button();
			this.logPathText = new System.Windows.Forms.Label();
			this.inkColorGroup = new System.Windows.Forms.GroupBox();
			this.colorBtn = new System.Windows.Forms.Button();
			this.colorPanel = new System.Windows.Forms.Panel();
			this.colorDialog1 = new System.Windows.Forms.ColorDialog();
			this.okBtn = new System.Windows.Forms.Button();
			this.logDirBrowserDlg = new System.Windows.Forms.FolderBrowserDialog();
			this.logFileDlg = new System.Windows.Forms.OpenFileDialog();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonRestoreDefaults = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.checkBoxShowFeedback = new System.Windows.Forms.CheckBox();
			this.checkBoxEnableGesturesOnLaunch = new System.Windows.Forms.CheckBox();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabGeneral = new System.Windows.Forms.TabPage();
			this.tabGestures = new System.Windows.Forms.TabPage();
			this.labelGestureDescription = new System.Windows.Forms.Label();
			this.pictureBoxGesture = new System.Windows.Forms.PictureBox();
			this.checkBoxDeselectAll = new System.Windows.Forms.CheckBox();
			this.checkBoxSelectAll = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.checkedListBoxGestures = new System.Windows.Forms.CheckedListBox();
			this.tabLogging = new System.Windows.Forms.TabPage();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.logDebugCheckBox = new System.Windows.Forms.CheckBox();
			this.tabRegister = new System.Windows.Forms.TabPage();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.textBoxRegistrationKeyPart5 = new System.Windows.Forms.TextBox();
			this.textBoxRegistrationKeyPart4 = new System.Windows.Forms.TextBox();
			this.textBoxRegistrationKeyPart3 = new System.Windows.Forms.TextBox();
			this.textBoxRegistrationKeyPart2 = new System.Windows.Forms.TextBox();
			this.buttonRegister = new System.Windows.Forms.Button();
			this.textBoxRegistrationKeyPart1 = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.textBoxEmailAddress = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.buttonBuyNow = new System.Windows.Forms.Button();
			this.labelRegistration = new System.Windows.Forms.Label();
			this.loggingGroup.SuspendLayout();
			this.inkColorGroup.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.tabGeneral.SuspendLayout();
			this.tabGestures.SuspendLayout();
			this.tabLogging.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.tabRegister.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// LogGestureCheckBox
			// 
			this.LogGestureCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.LogGestureCheckBox.Location = new System.Drawing.Point(16, 24);
			this.LogGestureCheckBox.Name = "LogGestureCheckBox";
			this.LogGestureCheckBox.Size = new System.Drawing.Size(248, 16);
			this.LogGestureCheckBox.TabIndex = 0;
			this.LogGestureCheckBox.Text = "Save a list of recognized gestures to a log file";
			this.LogGestureCheckBox.CheckedChanged += new System.EventHandler(this.LogGestureCheckBox_CheckedChanged);
			// 
			// browseButton
			// 
			this.browseButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.browseButton.Location = new System.Drawing.Point(280, 43);
			this.browseButton.Name = "browseButton";
			this.browseButton.TabIndex = 2;
			this.browseButton.Text = "Browse...";
			this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
			// 
			// loggingGroup
			// 
			this.loggingGroup.Controls.Add(this.clearLogBtn);
			this.loggingGroup.Controls.Add(this.LogGestureCheckBox);
			this.loggingGroup.Controls.Add(this.browseButton);
			this.loggingGroup.Controls.Add(this.logPathText);
			this.loggingGroup.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.loggingGroup.Location = new System.Drawing.Point(8, 8);
			this.loggingGroup.Name = "loggingGroup";
			this.loggingGroup.Size = new System.Drawing.Size(368, 112);
			this.loggingGroup.TabIndex = 0;
			this.loggingGroup.TabStop = false;
			this.loggingGroup.Text = "Gestures";
			// 
			// clearLogBtn
			// 
			this.clearLogBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.clearLogBtn.Location = new System.Drawing.Point(280, 77);
			this.clearLogBtn.Name = "clearLogBtn";
			this.clearLogBtn.TabIndex = 3;
			this.clearLogBtn.Text = "Clear log";
			this.clearLogBtn.Click += new System.EventHandler(this.clearLogBtn_Click);
			// 
			// logPathText
			// 
			this.logPathText.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.logPathText.Location = new System.Drawing.Point(16, 48);
			this.logPathText.Name = "logPathText";
			this.logPathText.Size = new System.Drawing.Size(256, 56);
			this.logPathText.TabIndex = 1;
			this.logPathText.Click += new System.EventHandler(this.label1_Click);
			// 
			// inkColorGroup
			// 
			this.inkColorGroup.Controls.Add(this.colorBtn);
			this.inkColorGroup.Controls.Add(this.colorPanel);
			this.inkColorGroup.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.inkColorGroup.Location = new System.Drawing.Point(8, 8);
			this.inkColorGroup.Name = "inkColorGroup";
			this.inkColorGroup.Size = new System.Drawing.Size(368, 56);
			this.inkColorGroup.TabIndex = 0;
			this.inkColorGroup.TabStop = false;
			this.inkColorGroup.Text = "Ink color";
			this.inkColorGroup.Enter += new System.EventHandler(this.inkColorGroup_Enter);
			// 
			// colorBtn
			// 
			this.colorBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.colorBtn.Location = new System.Drawing.Point(248, 19);
			this.colorBtn.Name = "colorBtn";
			this.colorBtn.TabIndex = 1;
			this.colorBtn.Text = "Color...";
			this.colorBtn.Click += new System.EventHandler(this.colorBtn_Click);
			// 
			// colorPanel
			// 
			this.colorPanel.BackColor = System.Drawing.Color.Red;
			this.colorPanel.ForeColor = System.Drawing.Color.Transparent;
			this.colorPanel.Location = new System.Drawing.Point(15, 21);
			this.colorPanel.Name = "colorPanel";
			this.colorPanel.Size = new System.Drawing.Size(24, 24);
			this.colorPanel.TabIndex = 0;
			this.colorPanel.DoubleClick += new System.EventHandler(this.colorPanel_DoubleClick);
			// 
			// colorDialog1
			// 
			this.colorDialog1.AnyColor = true;
			// 
			// okBtn
			// 
			this.okBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.okBtn.Location = new System.Drawing.Point(240, 264);
			this.okBtn.Name = "okBtn";
			this.okBtn.TabIndex = 0;
			this.okBtn.Text = "OK";
			this.okBtn.Click += new System.EventHandler(this.okBtn_Click);
			// 
			// logFileDlg
			// 
			this.logFileDlg.CheckFileExists = false;
			this.logFileDlg.DefaultExt = "gtr";
			this.logFileDlg.Filter = "Gesture files (*.gtr)|*.gtr|All files (*.*)|*.*";
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonCancel.Location = new System.Drawing.Point(320, 264);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 1;
			this.buttonCancel.Text = "Cancel";
			// 
			// buttonRestoreDefaults
			// 
			this.buttonRestoreDefaults.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonRestoreDefaults.Location = new System.Drawing.Point(8, 264);
			this.buttonRestoreDefaults.Name = "buttonRestoreDefaults";
			this.buttonRestoreDefaults.Size = new System.Drawing.Size(112, 23);
			this.buttonRestoreDefaults.TabIndex = 10;
			this.buttonRestoreDefaults.Text = "Restore Defaults";
			this.buttonRestoreDefaults.Click += new System.EventHandler(this.buttonRestoreDefaults_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.checkBoxShowFeedback);
			this.groupBox1.Controls.Add(this.checkBoxEnableGesturesOnLaunch);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.groupBox1.Location = new System.Drawing.Point(8, 72);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(368, 88);
			this.groupBox1.TabIndex = 1;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Settings";
			// 
			// checkBoxShowFeedback
			// 
			this.checkBoxShowFeedback.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.checkBoxShowFeedback.Location = new System.Drawing.Point(16, 56);
			this.checkBoxShowFeedback.Name = "checkBoxShowFeedback";
			this.checkBoxShowFeedback.Size = new System.Drawing.Size(256, 16);
			this.checkBoxShowFeedback.TabIndex = 1;
			this.checkBoxShowFeedback.Text = "Show feedback when gestures are recognized";
			this.checkBoxShowFeedback.CheckedChanged += new System.EventHandler(this.checkBoxShowFeedback_CheckedChanged);
			// 
			// checkBoxEnableGesturesOnLaunch
			// 
			this.checkBoxEnableGesturesOnLaunch.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.checkBoxEnableGesturesOnLaunch.Location = new System.Drawing.Point(16, 24);
			this.checkBoxEnableGesturesOnLaunch.Name = "checkBoxEnableGesturesOnLaunch";
			this.checkBoxEnableGesturesOnLaunch.Size = new System.Drawing.Size(288, 16);
			this.checkBoxEnableGesturesOnLaunch.TabIndex = 0;
			this.checkBoxEnableGesturesOnLaunch.Text = "Enable gestures when application starts";
			this.checkBoxEnableGesturesOnLaunch.Click += new System.EventHandler(this.checkBoxEnableGesturesOnLaunch_Click);
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabGeneral);
			this.tabControl1.Controls.Add(this.tabGestures);
			this.tabControl1.Controls.Add(this.tabLogging);
			this.tabControl1.Controls.Add(this.tabRegister);
			this.tabControl1.Location = new System.Drawing.Point(8, 8);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(392, 248);
			this.tabControl1.TabIndex = 2;
			this.tabControl1.TabIndexChanged += new System.EventHandler(this.tabControl1_TabIndexChanged);
			this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
			// 
			// tabGeneral
			// 
			this.tabGeneral.BackColor = System.Drawing.SystemColors.Control;
			this.tabGeneral.Controls.Add(this.inkColorGroup);
			this.tabGeneral.Controls.Add(this.groupBox1);
			this.tabGeneral.Location = new System.Drawing.Point(4, 22);
			this.tabGeneral.Name = "tabGeneral";
			this.tabGeneral.Size = new System.Drawing.Size(384, 222);
			this.tabGeneral.TabIndex = 0;
			this.tabGeneral.Text = "General";
			// 
			// tabGestures
			// 
			this.tabGestures.BackColor = System.Drawing.SystemColors.Control;
			this.tabGestures.Controls.Add(this.labelGestureDescription);
			this.tabGestures.Controls.Add(this.pictureBoxGesture);
			this.tabGestures.Controls.Add(this.checkBoxDeselectAll);
			this.tabGestures.Controls.Add(this.checkBoxSelectAll);
			this.tabGestures.Controls.Add(this.label1);
			this.tabGestures.Controls.Add(this.checkedListBoxGestures);
			this.tabGestures.Location = new System.Drawing.Point(4, 22);
			this.tabGestures.Name = "tabGestures";
			this.tabGestures.Size = new System.Drawing.Size(384, 222);
			this.tabGestures.TabIndex = 2;
			this.tabGestures.Text = "Gestures";
			// 
			// labelGestureDescription
			// 
			this.labelGestureDescription.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.labelGestureDescription.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelGestureDescription.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.labelGestureDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelGestureDescription.Location = new System.Drawing.Point(248, 96);
			this.labelGestureDescription.Name = "labelGestureDescription";
			this.labelGestureDescription.Size = new System.Drawing.Size(128, 96);
			this.labelGestureDescription.TabIndex = 2;
			this.labelGestureDescription.Text = "This is a description of the gesture.";
			// 
			// pictureBoxGesture
			// 
			this.pictureBoxGesture.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pictureBoxGesture.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxGesture.Image")));
			this.pictureBoxGesture.Location = new System.Drawing.Point(288, 40);
			this.pictureBoxGesture.Name = "pictureBoxGesture";
			this.pictureBoxGesture.Size = new System.Drawing.Size(40, 40);
			this.pictureBoxGesture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBoxGesture.TabIndex = 4;
			this.pictureBoxGesture.TabStop = false;
			// 
			// checkBoxDeselectAll
			// 
			this.checkBoxDeselectAll.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.checkBoxDeselectAll.Location = new System.Drawing.Point(112, 200);
			this.checkBoxDeselectAll.Name = "checkBoxDeselectAll";
			this.checkBoxDeselectAll.Size = new System.Drawing.Size(120, 16);
			this.checkBoxDeselectAll.TabIndex = 4;
			this.checkBoxDeselectAll.Text = "Deselect All";
			this.checkBoxDeselectAll.CheckedChanged += new System.EventHandler(this.checkBoxDeselectAll_CheckedChanged);
			// 
			// checkBoxSelectAll
			// 
			this.checkBoxSelectAll.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.checkBoxSelectAll.Location = new System.Drawing.Point(8, 200);
			this.checkBoxSelectAll.Name = "checkBoxSelectAll";
			this.checkBoxSelectAll.Size = new System.Drawing.Size(80, 16);
			this.checkBoxSelectAll.TabIndex = 3;
			this.checkBoxSelectAll.Text = "Select All";
			this.checkBoxSelectAll.CheckedChanged += new System.EventHandler(this.checkBoxSelectAll_CheckedChanged);
			// 
			// label1
			// 
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.label1.Location = new System.Drawing.Point(8, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(360, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Select which gestures can be recognized:";
			// 
			// checkedListBoxGestures
			// 
			this.checkedListBoxGestures.CheckOnClick = true;
			this.checkedListBoxGestures.Location = new System.Drawing.Point(8, 40);
			this.checkedListBoxGestures.Name = "checkedListBoxGestures";
			this.checkedListBoxGestures.Size = new System.Drawing.Size(232, 154);
			this.checkedListBoxGestures.Sorted = true;
			this.checkedListBoxGestures.TabIndex = 1;
			this.checkedListBoxGestures.SelectedIndexChanged += new System.EventHandler(this.checkedListBoxGestures_SelectedIndexChanged);
			this.checkedListBoxGestures.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.checkedListBoxGestures_ItemCheck);
			// 
			// tabLogging
			// 
			this.tabLogging.BackColor = System.Drawing.SystemColors.Control;
			this.tabLogging.Controls.Add(this.groupBox3);
			this.tabLogging.Controls.Add(this.loggingGroup);
			this.tabLogging.Location = new System.Drawing.Point(4, 22);
			this.tabLogging.Name = "tabLogging";
			this.tabLogging.Size = new System.Drawing.Size(384, 222);
			this.tabLogging.TabIndex = 1;
			this.tabLogging.Text = "Logging";
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.logDebugCheckBox);
			this.groupBox3.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.groupBox3.Location = new System.Drawing.Point(8, 128);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(368, 56);
			this.groupBox3.TabIndex = 1;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Troubleshooting";
			// 
			// logDebugCheckBox
			// 
			this.logDebugCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.logDebugCheckBox.Location = new System.Drawing.Point(16, 24);
			this.logDebugCheckBox.Name = "logDebugCheckBox";
			this.logDebugCheckBox.Size = new System.Drawing.Size(248, 16);
			this.logDebugCheckBox.TabIndex = 0;
			this.logDebugCheckBox.Text = "Save debugging information to a log file";
			this.logDebugCheckBox.CheckedChanged += new System.EventHandler(this.logDebugCheckBox_CheckedChanged);
			// 
			// tabRegister
			// 
			this.tabRegister.Controls.Add(this.groupBox2);
			this.tabRegister.Controls.Add(this.buttonBuyNow);
			this.tabRegister.Controls.Add(this.labelRegistration);
			this.tabRegister.Location = new System.Drawing.Point(4, 22);
			this.tabRegister.Name = "tabRegister";
			this.tabRegister.Size = new System.Drawing.Size(384, 222);
			this.tabRegister.TabIndex = 3;
			this.tabRegister.Text = "Register";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.textBoxRegistrationKeyPart5);
			this.groupBox2.Controls.Add(this.textBoxRegistrationKeyPart4);
			this.groupBox2.Controls.Add(this.textBoxRegistrationKeyPart3);
			this.groupBox2.Controls.Add(this.textBoxRegistrationKeyPart2);
			this.groupBox2.Controls.Add(this.buttonRegister);
			this.groupBox2.Controls.Add(this.textBoxRegistrationKeyPart1);
			this.groupBox2.Controls.Add(this.label4);
			this.groupBox2.Controls.Add(this.textBoxEmailAddress);
			this.groupBox2.Controls.Add(this.label3);
			this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.groupBox2.Location = new System.Drawing.Point(8, 88);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(368, 128);
			this.groupBox2.TabIndex = 2;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Register";
			// 
			// textBoxRegistrationKeyPart5
			// 
			this.textBoxRegistrationKeyPart5.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
			this.textBoxRegistrationKeyPart5.Location = new System.Drawing.Point(232, 88);
			this.textBoxRegistrationKeyPart5.MaxLength = 5;
			this.textBoxRegistrationKeyPart5.Name = "textBoxRegistrationKeyPart5";
			this.textBoxRegistrationKeyPart5.Size = new System.Drawing.Size(52, 20);
			this.textBoxRegistrationKeyPart5.TabIndex = 7;
			this.textBoxRegistrationKeyPart5.Text = "";
			this.textBoxRegistrationKeyPart5.WordWrap = false;
			// 
			// textBoxRegistrationKeyPart4
			// 
			this.textBoxRegistrationKeyPart4.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
			this.textBoxRegistrationKeyPart4.Location = new System.Drawing.Point(176, 88);
			this.textBoxRegistrationKeyPart4.MaxLength = 5;
			this.textBoxRegistrationKeyPart4.Name = "textBoxRegistrationKeyPart4";
			this.textBoxRegistrationKeyPart4.Size = new System.Drawing.Size(52, 20);
			this.textBoxRegistrationKeyPart4.TabIndex = 6;
			this.textBoxRegistrationKeyPart4.Text = "";
			this.textBoxRegistrationKeyPart4.WordWrap = false;
			// 
			// textBoxRegistrationKeyPart3
			// 
			this.textBoxRegistrationKeyPart3.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
			this.textBoxRegistrationKeyPart3.Location = new System.Drawing.Point(120, 88);
			this.textBoxRegistrationKeyPart3.MaxLength = 5;
			this.textBoxRegistrationKeyPart3.Name = "textBoxRegistrationKeyPart3";
			this.textBoxRegistrationKeyPart3.Size = new System.Drawing.Size(52, 20);
			this.textBoxRegistrationKeyPart3.TabIndex = 5;
			this.textBoxRegistrationKeyPart3.Text = "";
			this.textBoxRegistrationKeyPart3.WordWrap = false;
			// 
			// textBoxRegistrationKeyPart2
			// 
			this.textBoxRegistrationKeyPart2.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
			this.textBoxRegistrationKeyPart2.Location = new System.Drawing.Point(64, 88);
			this.textBoxRegistrationKeyPart2.MaxLength = 5;
			this.textBoxRegistrationKeyPart2.Name = "textBoxRegistrationKeyPart2";
			this.textBoxRegistrationKeyPart2.Size = new System.Drawing.Size(52, 20);
			this.textBoxRegistrationKeyPart2.TabIndex = 4;
			this.textBoxRegistrationKeyPart2.Text = "";
			this.textBoxRegistrationKeyPart2.WordWrap = false;
			// 
			// buttonRegister
			// 
			this.buttonRegister.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonRegister.Location = new System.Drawing.Point(292, 87);
			this.buttonRegister.Name = "buttonRegister";
			this.buttonRegister.Size = new System.Drawing.Size(67, 23);
			this.buttonRegister.TabIndex = 8;
			this.buttonRegister.Text = "Register";
			this.buttonRegister.Click += new System.EventHandler(this.buttonRegister_Click);
			// 
			// textBoxRegistrationKeyPart1
			// 
			this.textBoxRegistrationKeyPart1.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
			this.textBoxRegistrationKeyPart1.Location = new System.Drawing.Point(8, 88);
			this.textBoxRegistrationKeyPart1.MaxLength = 5;
			this.textBoxRegistrationKeyPart1.Name = "textBoxRegistrationKeyPart1";
			this.textBoxRegistrationKeyPart1.Size = new System.Drawing.Size(52, 20);
			this.textBoxRegistrationKeyPart1.TabIndex = 3;
			this.textBoxRegistrationKeyPart1.Text = "";
			this.textBoxRegistrationKeyPart1.WordWrap = false;
			// 
			// label4
			// 
			this.label4.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.label4.Location = new System.Drawing.Point(8, 72);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(160, 16);
			this.label4.TabIndex = 2;
			this.label4.Text = "Registration Key:";
			// 
			// textBoxEmailAddress
			// 
			this.textBoxEmailAddress.Location = new System.Drawing.Point(8, 41);
			this.textBoxEmailAddress.Name = "textBoxEmailAddress";
			this.textBoxEmailAddress.Size = new System.Drawing.Size(276, 20);
			this.textBoxEmailAddress.TabIndex = 2;
			this.textBoxEmailAddress.Text = "";
			// 
			// label3
			// 
			this.label3.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.label3.Location = new System.Drawing.Point(8, 24);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(160, 16);
			this.label3.TabIndex = 0;
			this.label3.Text = "Email Address:";
			// 
			// buttonBuyNow
			// 
			this.buttonBuyNow.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonBuyNow.Location = new System.Drawing.Point(300, 16);
			this.buttonBuyNow.Name = "buttonBuyNow";
			this.buttonBuyNow.Size = new System.Drawing.Size(67, 23);
			this.buttonBuyNow.TabIndex = 1;
			this.buttonBuyNow.Text = "Buy Now";
			this.buttonBuyNow.Click += new System.EventHandler(this.buttonBuyNow_Click);
			// 
			// labelRegistration
			// 
			this.labelRegistration.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.labelRegistration.Location = new System.Drawing.Point(16, 16);
			this.labelRegistration.Name = "labelRegistration";
			this.labelRegistration.Size = new System.Drawing.Size(272, 72);
			this.labelRegistration.TabIndex = 0;
			this.labelRegistration.Text = "You have 30 days remaining in the trial period.";
			// 
			// OptionsDlg
			// 
			this.AcceptButton = this.okBtn;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(410, 295);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.buttonRestoreDefaults);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.okBtn);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OptionsDlg";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Ink Gestures Options";
			this.Load += new System.EventHandler(this.OptionsDlg_Load);
			this.VisibleChanged += new System.EventHandler(this.OptionsDlg_VisibleChanged);
			this.loggingGroup.ResumeLayout(false);
			this.inkColorGroup.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.tabControl1.ResumeLayout(false);
			this.tabGeneral.ResumeLayout(false);
			this.tabGestures.ResumeLayout(false);
			this.tabLogging.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.tabRegister.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void colorBtn_Click(object sender, System.EventArgs e)
		{
			pickColor();
		}

		/// <summary>
		/// Panel, field and dialog colour change only when the user presses OK. On Cancel all three
		/// keep their values. The colour itself is not saved here; callers read it through
		/// PenColor.
		/// </summary>
		private void pickColor()
		{
			this.colorDialog1.Color = this.colorPanel.BackColor;
			DialogResult res = this.colorDialog1.ShowDialog(this);
			if (res == DialogResult.OK)
			{
				m_PenColor = this.colorDialog1.Color;
				this.colorPanel.BackColor = m_PenColor;
				this.colorDialog1.Color = m_PenColor;

				// Save the custom colors
				Options.SaveCustomColors(this.colorDialog1.CustomColors);
			}
		}


		#region GET/SET PROPERTIES
		/// <summary>
		/// The setter mirrors the path into the label and blanks the label for a blank path. It
		/// does not touch the logging checkbox or m_LoggingEnabled.
		/// </summary>
		public String LogPath
		{
			get	{return m_LogPath;}
			set	
			{
				m_LogPath = value;
				if (logPathValid())
				{
					this.logPathText.Text = m_LogPath;
				}
				else
				{
					this.logPathText.Text = "";
				}
			}
		}

		public Color PenColor
		{
			get	{return m_PenColor;}
			set	
			{
				m_PenColor = value;
				this.colorPanel.BackColor = m_PenColor;
				this.colorDialog1.Color = m_PenColor;
			}
		}

		/// <summary>
		/// Changing the checkbox raises CheckedChanged and so OnLoggingEnabled. Setting true while
		/// no valid path is held therefore opens the file picker, so the host should set LogPath
		/// before LoggingEnabled.
		/// </summary>
		public bool LoggingEnabled
		{
			get	{return m_LoggingEnabled;}
			set	
			{
				m_LoggingEnabled = value;
				updateLoggingCheckBox();
			}
		}

		/// <summary>
		/// A change to the checkbox raises logDebugCheckBox_CheckedChanged, which writes the same
		/// value back into the field.
		/// </summary>
		public bool DebugLoggingEnabled
		{
			get	{return m_DebugLoggingEnabled;}
			set	
			{
				m_DebugLoggingEnabled = value;
				updateDebugLoggingCheckBox();
			}
		}

		/// <summary>
		/// A programmatic Checked change does not raise Click, so the field is set here directly.
		/// </summary>
		public bool EnableGesturesOnLaunch
		{
			get	{return m_EnableGesturesOnLaunch;}
			set	
			{
				m_EnableGesturesOnLaunch = value; 
				this.checkBoxEnableGesturesOnLaunch.Checked = value;
			}
		}

		/// <summary>
		/// The checkbox change feeds back through checkBoxShowFeedback_CheckedChanged with the same
		/// value.
		/// </summary>
		public bool ShowFeedback
		{
			get	{return m_ShowFeedback;}
			set	
			{
				m_ShowFeedback = value; 
				updateShowFeedbackCheckBox();
			}
		}

		#endregion

		#region GUI UPDATING METHODS

		private void updateLoggingCheckBox()
		{
			this.LogGestureCheckBox.Checked = m_LoggingEnabled;
		}

		private void updateDebugLoggingCheckBox()
		{
			this.logDebugCheckBox.Checked = m_DebugLoggingEnabled;
		}

		private void updateShowFeedbackCheckBox()
		{
			this.checkBoxShowFeedback.Checked = m_ShowFeedback;
		}

		#endregion

		private void saveOptions()
		{
		}

		private void getEnabledGestures()
		{
			// The enabled set is rebuilt from scratch. This runs only from OK, so Cancel leaves
			// appOptions as it was.
			appOptions.ClearEnabledGestures();
			// clear the current settings of a list of enabled gestures

			// Iterate through the list and enable the
			// gestures the user has checked
			//
			for (int i =0; i < this.checkedListBoxGestures.Items.Count; i++)
			{
				// Only Checked counts; an item in any other state is left disabled.
				CheckState isChecked = this.checkedListBoxGestures.GetItemCheckState(i);
				if (isChecked == CheckState.Checked)
				{
					// Items are matched back by display name, not by index, because sorting breaks
					// the index link to GestureIDs.
					appOptions.EnableGesture((String)this.checkedListBoxGestures.Items[i]);
				}
			}
		}

		/// <summary>
		/// okBtn has DialogResult OK, so a caller using ShowDialog gets OK once Close runs.
		/// </summary>
		private void okBtn_Click(object sender, System.EventArgs e)
		{
			getEnabledGestures();
			Close();
		}

		/// <summary>
		/// Runs on every Load, so the list is rebuilt from appOptions' current enabled IDs each
		/// time the form is loaded.
		/// </summary>
		private void OptionsDlg_Load(object sender, System.EventArgs e)
		{
			this.BringToFront();
			populateGestureList();
		}

#region Event Handlers

		private void LogGestureCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			OnLoggingEnabled(LogGestureCheckBox.Checked);
		}

		/// <summary>
		/// For example, null, "" and "   " are all invalid, while "a.gtr" is valid.
		/// </summary>
		private bool logPathValid()
		{
			return (m_LogPath != null && m_LogPath.Trim().Length > 0);
		}

		/// <summary>
		/// Trace with an empty path: the user ticks the box and the picker opens. If the user
		/// cancels, the path stays "", the box is unticked and the field is false. If a file is
		/// chosen, the path is valid and the method falls through, so m_LoggingEnabled becomes
		/// true.
		/// </summary>
		protected void OnLoggingEnabled(bool enabled)
		{
			if (enabled)
			{
				// make sure log path has been specified
				if (!logPathValid())
				{
					// With no path set, the file picker opens first. Choosing a file ticks the
					// checkbox from within browseButton_Click.
					browseButton_Click(null, null);
				}

				// if path is still invalid, revert the logging enabled checkbox to false
				if (!logPathValid())
				{
					// Unticking raises CheckedChanged again with false, which only clears
					// m_LoggingEnabled.
					LogGestureCheckBox.Checked = false;
					m_LoggingEnabled = false;
					return;
				}
			}

				// if we get to this point then we're ready
				// to enable/disable logging based on what
				// the user has selected
			m_LoggingEnabled = enabled;
		}

		protected void OnDebugLoggingEnabled(bool enabled)
		{
			if (enabled)
			{
				m_DebugLoggingEnabled = enabled;
			}
		}

		/// <summary>
		/// The chosen file does not have to exist, because logFileDlg.CheckFileExists is false.
		/// </summary>
		private void browseButton_Click(object sender, System.EventArgs e)
		{
			// A null or empty path starts the picker at "Gestures", and the dialog's DefaultExt
			// "gtr" is applied to the name.
			if (m_LogPath == null || m_LogPath == "")
			{
				this.logFileDlg.FileName = "Gestures";
			}
			else
			{
				this.logFileDlg.FileName = m_LogPath;
			}

			DialogResult res = this.logFileDlg.ShowDialog(this);
			if (res == DialogResult.OK)
			{
				// The label and the field always get the same string here, unlike the LogPath
				// setter, which blanks the label for an invalid path.
				this.logPathText.Text = this.logFileDlg.FileName;
				m_LogPath = logPathText.Text;
				// Picking a non-blank path turns gesture logging on.
				LogGestureCheckBox.Checked = logPathValid();
			}
		}

		/// <summary>
		/// Only the file is deleted. m_LogPath and the logging flag stay as they were, so later
		/// logging can use the same path again.
		/// </summary>
		private void clearLogBtn_Click(object sender, System.EventArgs e)
		{
			if (logPathValid())
			{
				try
				{
					// The button is disabled only after a delete that did not throw. Failures are
					// ignored and leave it enabled.
					File.Delete(m_LogPath);
					this.clearLogBtn.Enabled = false;
				}
				catch 
				{
				}
			}
		}

		private void label1_Click(object sender, System.EventArgs e)
		{
		
		}

		private void colorPanel_DoubleClick(object sender, System.EventArgs e)
		{
			pickColor();
		}

		private void inkColorGroup_Enter(object sender, System.EventArgs e)
		{
		
		}

		private void buttonRestoreDefaults_Click(object sender, System.EventArgs e)
		{
			restoreDefaults();
		}

		/// <summary>
		/// Debug logging and custom colours are not among the values reset here.
		/// </summary>
		private void restoreDefaults()
		{
			// Restoring defaults writes through Options at once and enables all gestures in
			// appOptions, so pressing Cancel afterwards does not undo it.
			PenColor = Color.Red;
			Options.SaveColor(Color.Red);
			// Unticking raises OnLoggingEnabled(false), which only clears the field, so no file
			// picker appears during the reset.
			LoggingEnabled = false;
			LogPath = "";
			Options.SaveLogPath("");
			Options.SaveShowIntroDlg(true);
			EnableGesturesOnLaunch = false;
			Options.SaveEnableGesturesOnLaunch(false);
			ShowFeedback = false;
			Options.SaveShowFeedback(false);

			// The list is rebuilt after enabling every gesture in appOptions, so every item shows
			// as checked.
			this.appOptions.EnableAllGestures();
			populateGestureList();
		}

		private void checkBoxEnableGesturesOnLaunch_Click(object sender, System.EventArgs e)
		{
			updateEnableGesturesOnLaunch();
		}

		private void updateEnableGesturesOnLaunch()
		{
			// This is wired to Click, so setting EnableGesturesOnLaunch in code does not come
			// through here. The property sets the field itself.
			m_EnableGesturesOnLaunch = this.checkBoxEnableGesturesOnLaunch.Checked;
		}

		private void checkBoxSelectAll_CheckedChanged(object sender, System.EventArgs e)
		{
			selectAll();
		}

		private void checkBoxDeselectAll_CheckedChanged(object sender, System.EventArgs e)
		{
			deselectAll();
		}

		/// <summary>
		/// ItemCheck fires before the item's state changes. The handler passes the values along,
		/// but updateCheckedItems does not use them.
		/// </summary>
		private void checkedListBoxGestures_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			updateCheckedItems(e.Index, e.CurrentValue, e.NewValue);
		}

#endregion

#region Gestures tab

		private void populateGestureList()
		{
			// Load the list of checked gestures
			//
			checkedListBoxGestures.Items.Clear();
			// Each name's check state comes from whether its ID is in EnabledGestureIDs.
			for (int i = 0; i < appOptions.GestureNames.Length; i++)
			{
				// The list is Sorted, so items do not keep the order of GestureNames. GestureNames
				// and GestureIDs must be parallel arrays, because the ID at the same index decides
				// the check state.
				checkedListBoxGestures.Items.Add(appOptions.GestureNames[i],
					appOptions.EnabledGestureIDs.Contains(appOptions.GestureIDs[i]));
			}
    
			// At least one gesture name is required, or index 0 does not exist. Selecting it
			// raises SelectedIndexChanged, which loads the description and picture for the first
			// item.
			checkedListBoxGestures.SetSelected(0, true);
		}

		private void selectAll()
		{
			setAll(CheckState.Checked);
			this.checkBoxDeselectAll.Checked = false;
		}

		private void deselectAll()
		{
			setAll(CheckState.Unchecked);
			this.checkBoxSelectAll.Checked = false;
		}

		private void setAll(CheckState checkState)
		{
			// userChanging is false only while this loop runs, so the ItemCheck events raised by
			// SetItemCheckState pass through updateCheckedItems without touching the Select All
			// and Deselect All boxes.
			userChanging = false;
			for (int i = 0; i < checkedListBoxGestures.Items.Count; i++)
			{
				checkedListBoxGestures.SetItemCheckState(i, checkState);
			}
			userChanging = true;
		}

		/// <summary>
		/// A check made by hand means the list no longer matches "all" or "none", so both shortcut
		/// boxes are cleared.
		/// </summary>
		private void updateCheckedItems(int index, CheckState currentValue, CheckState newValue)
		{
			if (userChanging)
			{
				this.checkBoxSelectAll.Checked = false;
				this.checkBoxDeselectAll.Checked = false;
			}
		}

		private void checkedListBoxGestures_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			selectedGestureChanged();
		}

		/// <summary>
		/// A new ResourceManager is built on every selection change. With no selection, only the
		/// description is cleared and the picture keeps its last image.
		/// </summary>
		private void selectedGestureChanged()
		{
			if (this.checkedListBoxGestures.SelectedIndex != -1)
			{
							// this is the way to load resources from a dll
				System.Resources.ResourceManager rm = new System.Resources.ResourceManager("DradaZo.InkGestures.Images", 
					System.Reflection.Assembly.GetExecutingAssembly());
				int index = checkedListBoxGestures.SelectedIndex;
				String selectedGestureName = (String)checkedListBoxGestures.Items[index];
				// The description is looked up by display name, just as getEnabledGestures matches
				// names.
				this.labelGestureDescription.Text = appOptions.GetGestureDescription(selectedGestureName);
				try
				{
					// Images are looked up by the gesture's display name in the Images resources,
					// with "NoPicture" as a fallback. If neither exists, the picture is cleared.
					// An exception leaves the previous picture showing.
					Image image = (Image)rm.GetObject(selectedGestureName);
					if (image == null)
					{
						image = (Image)rm.GetObject("NoPicture");
						if (image != null)
						{
							pictureBoxGesture.Image = image;
						}
						else
						{
							pictureBoxGesture.Image = null;
						}
					}
					else
					{
						pictureBoxGesture.Image = image;
					}
				}
				catch (Exception)
				{
				}
			}
			else
			{
				this.labelGestureDescription.Text = "";
			}
		}
#endregion

		private void tabControl1_TabIndexChanged(object sender, System.EventArgs e)
		{
		}

		private void tabControl1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Only the Gestures tab moves focus; other tabs keep the default focus behaviour.
			if (this.tabControl1.SelectedTab == this.tabGestures)
			{
				// Set the keyboard focus to the gesture list.
				// This way, the user can start using the arrow keys
				// to move up and down the list of gestures, and
				// can use keyboard+space to check/uncheck the gestures.
				checkedListBoxGestures.Focus();
			}
		}

		private void checkBoxShowFeedback_CheckedChanged(object sender, System.EventArgs e)
		{
			// The sender is always checkBoxShowFeedback, the only control wired to this handler.
			m_ShowFeedback = ((CheckBox)sender).Checked;
		}

		protected void OnFeedbackEnabled()
		{
			m_ShowFeedback = true;
		}

		protected void OnFeedbackDisabled()
		{
		}

		private void buttonBuyNow_Click(object sender, System.EventArgs e)
		{
			buyNow();
		}

		private void buttonRegister_Click(object sender, System.EventArgs e)
		{
			register();
		}

		private void buyNow()
		{
			BuyNow.Click(this);
		}

		private void register()
		{
			string key;
			// Each part holds at most 5 upper-cased characters, so a full key is 25 characters.
			// Empty parts simply shorten the string.
			key = textBoxRegistrationKeyPart1.Text +
				textBoxRegistrationKeyPart2.Text +
				textBoxRegistrationKeyPart3.Text +
				textBoxRegistrationKeyPart4.Text +
				textBoxRegistrationKeyPart5.Text;
			// A zero result from CanRegister is taken as acceptance. A license is created before
			// Register if none exists yet.
			if (this.LicensedApp.CanRegister(key, this.textBoxEmailAddress.Text) == 0)
			{
				if (!this.LicensedApp.LicenseExists)
				{
					this.LicensedApp.CreateLicense();
				}
				// A nonzero result from Register is treated as failure, and the same message as
				// for a rejected key is shown.
				if (this.LicensedApp.Register(key, this.textBoxEmailAddress.Text) != 0)
				{
					MessageBox.Show(this, "Unable to register this product." +
						"\n\nPlease enter the email address you used when purchasing this product and the registration key that you received at the time.",
						"Ink Gestures");
				}
			}
			else
			{
				MessageBox.Show(this, "Unable to register this product." +
					"\n\nPlease enter the email address you used when purchasing this product and the registration key that you received at the time.",
					"Ink Gestures");
			}
			// Refreshes the labels and buttons whether registration succeeded or not.
			updateControls();
		}

		private void updateControls()
		{
			// AddinExpired starts true and is cleared only for a registered copy or a running
			// trial, so an early return on a null LicensedApp leaves it true.
			this.AddinExpired = true;
			if (this.LicensedApp == null) return;

			if (this.LicensedApp.IsRegistered())
			{
				this.buttonBuyNow.Enabled = false;
				this.buttonRegister.Enabled = false;
				this.textBoxEmailAddress.Enabled = false;
				this.labelRegistration.Text = "Successfully Registered";
				// A null key leaves the five key boxes as they are.
				string key = this.LicensedApp.GetKey();
				if (key != null)
				{
					displayKey(key);
				}
				this.AddinExpired = false;
			}
			else
			{
				if (this.LicensedApp.IsTrial())
				{
					// The cast drops any fraction of a day. Every count but 1 gets the plural, so
					// 0 shows as "0 days".
					int nDays = (int)this.LicensedApp.GetNumberOfDaysRemaining();
					String strDays = "";
					if (nDays != 1)
						strDays = "s";
					// For example, 1 gives "You have 1 day remaining in trial" and 12 gives "You
					// have 12 days remaining in trial".
					String strMsg = "You have " + nDays + " day" + strDays + " remaining in trial";
					this.labelRegistration.Text = strMsg;
					this.AddinExpired = false;
				}
				else
				{
					String strMsg = "The evaluation period for this software has expired.\nTo continue " +
						"to use this software you may select the Buy Now button or enter your email address " +
						"and the Registration Key in the field below that you received when you purchased this software.";
					this.labelRegistration.Text = strMsg;
					this.AddinExpired = true;
				}
			}
		}

		private void displayKey(string key)
		{
			if (key == null) return;
			int keyLength = key.Length;
			// Only a key of exactly 25 characters is shown, in five 5-character parts. For
			// example, characters 10 to 14 go to part 3.
			if (keyLength == 25)
			{
				this.textBoxRegistrationKeyPart1.Text = key.Substring(0, 5);
				this.textBoxRegistrationKeyPart2.Text = key.Substring(5, 5);
				this.textBoxRegistrationKeyPart3.Text = key.Substring(10, 5);
				this.textBoxRegistrationKeyPart4.Text = key.Substring(15, 5);
				this.textBoxRegistrationKeyPart5.Text = key.Substring(20, 5);
			}
		}

		private void OptionsDlg_VisibleChanged(object sender, System.EventArgs e)
		{
			// Clear log is re-enabled each time the dialog is shown or hidden.
			this.clearLogBtn.Enabled = true;
		}

		/// <summary>
		/// Unlike OnLoggingEnabled, this handler checks nothing and follows the checkbox in both
		/// directions.
		/// </summary>
		private void logDebugCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			m_DebugLoggingEnabled = logDebugCheckBox.Checked;
		}

	}
}
