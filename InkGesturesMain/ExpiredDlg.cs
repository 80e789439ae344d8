/*
 * Shows a fixed-border dialog, centred on its parent, telling the user the InkGestures trial
 * license has expired. The Close button, which is also the accept button, closes the form; Buy Now
 * hands the dialog to BuyNow.Click; the link label opens the product web site. DontShow exposes
 * the private dontShow field, which starts false.
 */
namespace DradaZo.InkGestures
{
	/// <summary>
	/// Summary description for ExpiredDlg.
	/// </summary>
	public class ExpiredDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button okBtn;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button buttonBuyNow;
        private System.Windows.Forms.LinkLabel linkLabel1;
        private bool dontShow = false;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ExpiredDlg()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on an explicit Dispose call, not when disposing
			// is false.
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
            okBtn = new System.Windows.Forms.Button();
            label1 = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            buttonBuyNow = new System.Windows.Forms.Button();
            linkLabel1 = new System.Windows.Forms.LinkLabel();
            SuspendLayout();
            // 
            // okBtn
            // 
            okBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
            okBtn.Location = new System.Drawing.Point(272, 152);
            okBtn.Name = "okBtn";
            okBtn.Size = new System.Drawing.Size(80, 24);
            okBtn.TabIndex = 2;
            okBtn.Text = "Close";
            okBtn.Click += new System.EventHandler(okBtn_Click);
            // 
            // label1
            // 
            label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            label1.ForeColor = System.Drawing.SystemColors.ControlText;
            label1.Location = new System.Drawing.Point(16, 16);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(328, 24);
            label1.TabIndex = 3;
            label1.Text = "Your InkGestures License has expired";
            // 
            // label2
            // 
            label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            label2.Location = new System.Drawing.Point(16, 48);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(336, 64);
            label2.TabIndex = 4;
            label2.Text = "The trial license for InkGestures has expired. To continue using InkGestures, cl" +
    "ick on the Buy Now button below and enter your registration information in the" +
    " InkGestures Options window (accessible from the Tools menu) to unlock this sof" +
    "tware.";
            // 
            // buttonBuyNow
            // 
            buttonBuyNow.FlatStyle = System.Windows.Forms.FlatStyle.System;
            buttonBuyNow.Location = new System.Drawing.Point(146, 120);
            buttonBuyNow.Name = "buttonBuyNow";
            buttonBuyNow.TabIndex = 5;
            buttonBuyNow.Text = "Buy Now";
            buttonBuyNow.Click += new System.EventHandler(buttonBuyNow_Click);
            // 
            // linkLabel1
            // 
            linkLabel1.Location = new System.Drawing.Point(16, 160);
            linkLabel1.Name = "linkLabel1";
            linkLabel1.Size = new System.Drawing.Size(136, 16);
            linkLabel1.TabIndex = 6;
            linkLabel1.TabStop = true;
            linkLabel1.Text = "www.product-site.example";
            linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(linkLabel1_LinkClicked);
            // 
            // ExpiredDlg
            // 
            AcceptButton = okBtn;
            AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            ClientSize = new System.Drawing.Size(366, 188);
            ControlBox = false;
            Controls.Add(linkLabel1);
            Controls.Add(buttonBuyNow);
            Controls.Add(label2);
            Controls.Add(label1);
            Controls.Add(okBtn);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            Name = "ExpiredDlg";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "InkGestures License Expired";
            Load += new System.EventHandler(ExpiredDlg_Load);
            ResumeLayout(false);

        }
		#endregion

        private void ExpiredDlg_Load(object sender, System.EventArgs e)
		{
		}

		private void jmLink_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
		}

        private void okBtn_Click(object sender, System.EventArgs e)
        {
            // With the control box hidden, this handler (also triggered by Enter as the accept
            // button) is how the dialog is dismissed; closing a modal form ends ShowDialog without
            // disposing it (hiding it instead leaves the owner disabled under Mono).
            this.Close();
        }

        private void dontShowCheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
        }

        private void linkLabel1_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            // Process.Start on a URL opens it with the system's default handler.
            try
            {
                System.Diagnostics.Process.Start("http://www.product-site.example");
            }
            catch (System.Exception)
            {
                // Any failure to launch the site is reported in a message box owned by this dialog
                // rather than propagated.
                System.Windows.Forms.MessageBox.Show(this, "Unable to display the web site http://www.product-site.example.", "Ink Gestures");
            }        
        }

        private void buttonBuyNow_Click(object sender, System.EventArgs e)
        {
            // Passes this dialog itself, so BuyNow.Click gets the open window as its argument.
            BuyNow.Click(this);
        }

        /// <summary>
        /// Read-only; nothing outside the class can set the flag.
        /// </summary>
        public bool DontShow
        {
            get { return dontShow; }
        }
	}
}
