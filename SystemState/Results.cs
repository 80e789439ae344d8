/*
 * Shows a modal report of a system check: ShowResults fills the summary and error list from the
 * given strings, shows or hides the hotfix notice, then blocks in ShowDialog until OK, which is
 * also the Enter key, closes it.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace DradaZo.SystemState
{
	/// <summary>
	/// Shows the outcome of a report: ready to run InkGestures, or the errors found, and what to
	/// do when the .NET 2.0 Hotfix is needed.
	/// </summary>
	public class Results : System.Windows.Forms.Form
	{
		private Label summaryLabel;
		private ListBox errorList;
		private Label hotfixLabel;
		private Button okButton;

		private System.ComponentModel.Container components = null;

		public Results()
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
			this.summaryLabel = new System.Windows.Forms.Label();
			this.errorList = new System.Windows.Forms.ListBox();
			this.hotfixLabel = new System.Windows.Forms.Label();
			this.okButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// summaryLabel
			// 
			this.summaryLabel.Location = new System.Drawing.Point(8, 8);
			this.summaryLabel.Name = "summaryLabel";
			this.summaryLabel.Size = new System.Drawing.Size(528, 16);
			this.summaryLabel.TabIndex = 0;
			// 
			// errorList
			// 
			this.errorList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.errorList.HorizontalScrollbar = true;
			this.errorList.Location = new System.Drawing.Point(8, 32);
			this.errorList.Name = "errorList";
			this.errorList.Size = new System.Drawing.Size(528, 160);
			this.errorList.TabIndex = 1;
			// 
			// hotfixLabel
			// 
			this.hotfixLabel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.hotfixLabel.Location = new System.Drawing.Point(8, 200);
			this.hotfixLabel.Name = "hotfixLabel";
			this.hotfixLabel.Size = new System.Drawing.Size(440, 32);
			this.hotfixLabel.TabIndex = 2;
			this.hotfixLabel.Text = "Please install the .NET 2.0 Hotfix (KB900722) from Microsoft before running InkGestures.";
			// 
			// okButton
			// 
			this.okButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.okButton.Location = new System.Drawing.Point(460, 208);
			this.okButton.Name = "okButton";
			this.okButton.TabIndex = 3;
			this.okButton.Text = "OK";
			// 
			// Results
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(544, 240);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.hotfixLabel);
			this.Controls.Add(this.errorList);
			this.Controls.Add(this.summaryLabel);
			this.Name = "Results";
			this.Text = "SystemState: Results";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Fills the window from the report and shows it over owner until OK is pressed. Each
		/// error may hold several lines separated by '\n'.
		/// </summary>
		public void ShowResults(IWin32Window owner, bool needsHotfix, ArrayList errorStrings)
		{
			// Clearing first keeps rows from an earlier call out of this report.
			errorList.Items.Clear();
			if (errorStrings.Count < 1)
				summaryLabel.Text = "System is ready to run InkGestures.";
			else 
			{
				summaryLabel.Text = "The following problems were found:";
				// Each string becomes one row per line, so "a\nb" adds two rows.
				foreach (string s in errorStrings)
					errorList.Items.AddRange(s.Split('\n'));
			}
			hotfixLabel.Visible = needsHotfix;
			ShowDialog(owner);
		}
	}
}
