namespace DradaZo.InkGestures
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Small borderless window that shows the recognized action next to the ink and fades away.
	/// </summary>
	public class GestureFeedbackWindow : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelAction;
		private System.Windows.Forms.Timer fadeTimer;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Opacity taken off at each timer tick; the window stays fully visible for the first
		/// ticks because the fade starts above 1.
		/// </summary>
		private const double FadeStep = 0.1;
		private double fade = 0;

		public GestureFeedbackWindow()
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
			this.components = new System.ComponentModel.Container();
			this.labelAction = new System.Windows.Forms.Label();
			this.fadeTimer = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// labelAction
			// 
			this.labelAction.Dock = System.Windows.Forms.DockStyle.Fill;
			this.labelAction.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelAction.Name = "labelAction";
			this.labelAction.TabIndex = 0;
			this.labelAction.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// fadeTimer
			// 
			this.fadeTimer.Interval = 100;
			this.fadeTimer.Tick += new System.EventHandler(this.fadeTimer_Tick);
			// 
			// GestureFeedbackWindow
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.LightYellow;
			this.ClientSize = new System.Drawing.Size(160, 24);
			this.Controls.Add(this.labelAction);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "GestureFeedbackWindow";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.TopMost = true;
			this.ResumeLayout(false);

		}
		#endregion

		protected override bool ShowWithoutActivation
		{
			get { return true; }
		}

		/// <summary>
		/// Places the window just above and to the right of a screen point.
		/// </summary>
		public void MoveTo(Point screenPt)
		{
			this.Location = new Point(screenPt.X + 8, screenPt.Y - this.Height - 8);
		}

		/// <summary>
		/// Shows the window without taking the focus from the document.
		/// </summary>
		public void ShowNoActivate()
		{
			this.Opacity = 1.0;
			this.Show();
		}

		/// <summary>
		/// Shows the action's text and starts fading the window out; it hides once transparent.
		/// </summary>
		public void FadeOut(GestureMgr.WordAction wa, Point pt)
		{
			this.labelAction.Text = GestureMgr.gestureStrings.Contains(wa) ? (string)GestureMgr.gestureStrings[wa] : wa.ToString();
			this.Opacity = 1.0;
			fade = 1.0 + 10 * FadeStep;
			fadeTimer.Start();
		}

		private void fadeTimer_Tick(object sender, System.EventArgs e)
		{
			fade -= FadeStep;
			if(fade <= 0)
			{
				fadeTimer.Stop();
				this.Hide();
				this.Opacity = 1.0;
			}
			else if(fade < 1.0)
			{
				this.Opacity = fade;
			}
		}
	}
}
