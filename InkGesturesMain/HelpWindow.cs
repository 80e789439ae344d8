namespace DradaZo.InkGestures
{
	/// <summary>
	/// Lists the gestures and what each does, and shows the last recognized gesture. Closing it
	/// only hides it (the owner cancels the close).
	/// </summary>
	public class HelpWindow : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListView listViewGestures;
		private System.Windows.Forms.ColumnHeader columnGesture;
		private System.Windows.Forms.ColumnHeader columnAction;
		private System.Windows.Forms.Label labelLast;
		private System.Windows.Forms.Label labelLastGesture;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public HelpWindow()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			AppOptions appOptions = new AppOptions();
			foreach(string name in appOptions.GestureNames)
			{
				this.listViewGestures.Items.Add(new System.Windows.Forms.ListViewItem(
					new string[] {name, appOptions.GetGestureDescription(name)}));
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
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
			this.listViewGestures = new System.Windows.Forms.ListView();
			this.columnGesture = new System.Windows.Forms.ColumnHeader();
			this.columnAction = new System.Windows.Forms.ColumnHeader();
			this.labelLast = new System.Windows.Forms.Label();
			this.labelLastGesture = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// listViewGestures
			// 
			this.listViewGestures.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.columnGesture,
				this.columnAction});
			this.listViewGestures.FullRowSelect = true;
			this.listViewGestures.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listViewGestures.Location = new System.Drawing.Point(8, 8);
			this.listViewGestures.Name = "listViewGestures";
			this.listViewGestures.Size = new System.Drawing.Size(536, 304);
			this.listViewGestures.TabIndex = 0;
			this.listViewGestures.View = System.Windows.Forms.View.Details;
			// 
			// columnGesture
			// 
			this.columnGesture.Text = "Gesture";
			this.columnGesture.Width = 110;
			// 
			// columnAction
			// 
			this.columnAction.Text = "What it does";
			this.columnAction.Width = 400;
			// 
			// labelLast
			// 
			this.labelLast.Location = new System.Drawing.Point(8, 324);
			this.labelLast.Name = "labelLast";
			this.labelLast.Size = new System.Drawing.Size(80, 16);
			this.labelLast.TabIndex = 1;
			this.labelLast.Text = "Last gesture:";
			// 
			// labelLastGesture
			// 
			this.labelLastGesture.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelLastGesture.Location = new System.Drawing.Point(88, 324);
			this.labelLastGesture.Name = "labelLastGesture";
			this.labelLastGesture.Size = new System.Drawing.Size(456, 16);
			this.labelLastGesture.TabIndex = 2;
			// 
			// HelpWindow
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(552, 348);
			this.Controls.Add(this.labelLastGesture);
			this.Controls.Add(this.labelLast);
			this.Controls.Add(this.listViewGestures);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "HelpWindow";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Ink Gestures Help";
			this.TopMost = true;
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The name of the last recognized gesture.
		/// </summary>
		public string LastGestureText
		{
			get { return this.labelLastGesture.Text; }
			set { this.labelLastGesture.Text = value; }
		}

		/// <summary>
		/// Called when a Word window is activated. The window never starts a hide of its own (a
		/// close is turned into Hide by the owner), so there is no pending hide to stop.
		/// </summary>
		public void CancelHide()
		{
		}
	}
}
