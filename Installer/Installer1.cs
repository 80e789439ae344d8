using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Windows.Forms;
using System.Diagnostics;

namespace DradaZo.InkGestures
{
	// We will use this class to Create the infrastructure needed for
	// our ADD-IN. 
	public partial class Installer1 : System.Configuration.Install.Installer
	{
		public Installer1()
		{
			components = null;
			//This call is required by the Designer.
			InitializeComponent(); 
		}


		//Overrided Dispose method to clean up the component list.
		protected override void Dispose(bool disposing)
		{
			
			// Dispose only managed components when called from Dispose(), not from the finalizer.
			if(disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		//Required by the Designer
		private System.ComponentModel.IContainer components;
	    
		//NOTE: The following procedure is required by the Designer
		//It can be modified using the Designer.  
		//Do not modify it using the code editor.
		private void InitializeComponent()
		{
	        
			components = new System.ComponentModel.Container();
		}

		/// <summary>
		/// Overrided Installer method. Called during the Installation procedure
		/// This method checks that the machine is a Tablet PC and that
		/// Outlook and Word are closed before continuing.
		/// </summary>
		public override void Install(System.Collections.IDictionary stateSaver)
		{
			// The tablet check comes first so that a non-tablet machine never sees the prompts to
			// close Outlook or Word.
			if( !IsRunningOnTablet()) {
				MessageBox.Show(null, "Unable to continue with installation. InkGestures Addin requires a Tablet PC.", "InkGestures Addin", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					throw new InstallException("Cancelling installation of InkGestures. Requires a Tablet PC.");
			}

			try {
				// Ensure Outlook is not running and people don't lose unsaved data
				Process[] processes = null;
				processes = Process.GetProcessesByName("OUTLOOK");
				// Loops until no process by this name is left. Retry simply enumerates again, so
				// the user can close the program and try again as many times as needed.
				while (( ! (processes == null )) && processes.Length > 0) {
					DialogResult result = MessageBox.Show(null, "Please shut down Microsoft Outlook before continuing", "Outlook Running", MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning);
					if (result == DialogResult.Cancel) {
						throw new InstallException("Cancelling installation of InkGestures.");
					}
					processes = Process.GetProcessesByName("OUTLOOK");
				}

				// Repeat for Word
				processes = Process.GetProcessesByName("WINWORD");
				while (!(processes == null) && processes.Length > 0) {
					DialogResult result = MessageBox.Show(null, "Please shut down Microsoft Word before continuing", "Word Running", MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning);
					if (result == DialogResult.Cancel) {
						throw new InstallException("Cancelling installation of InkGestures.");
					}
					processes = Process.GetProcessesByName("WINWORD");
				}
			}
			catch (InvalidOperationException) {
				DialogResult result2 = MessageBox.Show(null, "The installer is unable to determine if Microsoft Outlook or Word is currently running. Please shut down all instances of Microsoft Outlook or Word before continuing.", "Unable to Enumerate Processes", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
				if (result2 == DialogResult.Cancel) {
					throw new InstallException("Cancelling installation of InkGestures.");
				}
			}


			// Runs only after both checks pass or the user accepts the warning; any
			// InstallException thrown above skips the base install and the installer rolls back.
			base.Install(stateSaver);
		}

		/// <summary>
		/// Overrided Installer method. Called after calling the Install.
		/// </summary>
		protected override void OnAfterInstall(System.Collections.IDictionary savedState)
		{
			base.OnAfterInstall(savedState);
		}

		protected bool IsRunningOnTablet()
		{
			// Any nonzero metric counts as a tablet; zero means the system does not report itself
			// as a Tablet PC.
			return GetSystemMetrics(SM_TABLETPC) != 0;
		}
	}
}
