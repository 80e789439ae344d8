/*
 * A borderless tutorial form that steps through six slides by swapping its background image. Back,
 * Next and the arrow image button call back() or forward(). Those methods move SlideNdx, then
 * gotoSlide loads the matching PNG from the assembly's folder, and updateControls enables or hides
 * the navigation buttons and relabels the OK button. Slide 0 first shows the designer's resource
 * background, because no file is loaded until the user navigates. The "Do not show again" box
 * persists its choice through Options.SaveShowIntroDlg.
 */
namespace DradaZo.InkGestures
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Reflection;
	using System.Resources;

	/// <summary>
	/// Summary description for Intro.
	/// </summary>
	public class IntroWindow : System.Windows.Forms.Form
	{
		private System.Windows.Forms.CheckBox checkBoxDoNotShowAgain;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonPrev;
		private System.Windows.Forms.Button buttonNext;
		private SimpleImageButton buttonClose;
		private SimpleImageButton buttonArrowNext;
		
		/// <summary>
		/// Becomes false on the first move and is never reset, so the OK button keeps "Start
		/// Gesturing" even after returning to slide 0.
		/// </summary>
		private bool onlyFirstSlideShown = true;

        int SlideNdx = 0;
        /// <summary>
        /// Must equal the number of names in gotoSlide's slideFilenames array, because indexes are
        /// checked only against this count.
        /// </summary>
        int NumSlides = 6;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public IntroWindow()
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(IntroWindow));
			this.checkBoxDoNotShowAgain = new System.Windows.Forms.CheckBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonPrev = new System.Windows.Forms.Button();
			this.buttonNext = new System.Windows.Forms.Button();
			this.buttonClose = new DradaZo.InkGestures.SimpleImageButton();
			this.buttonArrowNext = new DradaZo.InkGestures.SimpleImageButton();
			this.SuspendLayout();
			// 
			// checkBoxDoNotShowAgain
			// 
			this.checkBoxDoNotShowAgain.AutoCheck = false;
			this.checkBoxDoNotShowAgain.BackColor = System.Drawing.Color.Transparent;
			this.checkBoxDoNotShowAgain.ForeColor = System.Drawing.Color.White;
			this.checkBoxDoNotShowAgain.Location = new System.Drawing.Point(24, 264);
			this.checkBoxDoNotShowAgain.Name = "checkBoxDoNotShowAgain";
			this.checkBoxDoNotShowAgain.Size = new System.Drawing.Size(128, 24);
			this.checkBoxDoNotShowAgain.TabIndex = 0;
			this.checkBoxDoNotShowAgain.Text = "Do not show again";
			this.checkBoxDoNotShowAgain.Click += new System.EventHandler(this.checkBoxDoNotShowAgain_Click);
			// 
			// buttonOK
			// 
			this.buttonOK.BackColor = System.Drawing.SystemColors.Control;
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonOK.Location = new System.Drawing.Point(288, 264);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(96, 23);
			this.buttonOK.TabIndex = 1;
			this.buttonOK.Text = "Skip Tutorial";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonPrev
			// 
			this.buttonPrev.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonPrev.Location = new System.Drawing.Point(160, 264);
			this.buttonPrev.Name = "buttonPrev";
			this.buttonPrev.Size = new System.Drawing.Size(56, 23);
			this.buttonPrev.TabIndex = 2;
			this.buttonPrev.Text = "Back";
			this.buttonPrev.Click += new System.EventHandler(this.buttonPrev_Click);
			// 
			// buttonNext
			// 
			this.buttonNext.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonNext.Location = new System.Drawing.Point(224, 264);
			this.buttonNext.Name = "buttonNext";
			this.buttonNext.Size = new System.Drawing.Size(56, 23);
			this.buttonNext.TabIndex = 3;
			this.buttonNext.Text = "Next";
			this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
			// 
			// buttonClose
			// 
			this.buttonClose.Location = new System.Drawing.Point(376, 4);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.NormalHotImage = ((System.Drawing.Image)(resources.GetObject("buttonClose.NormalHotImage")));
			this.buttonClose.NormalImage = ((System.Drawing.Image)(resources.GetObject("buttonClose.NormalImage")));
			this.buttonClose.PressedImage = ((System.Drawing.Image)(resources.GetObject("buttonClose.PressedImage")));
			this.buttonClose.Size = new System.Drawing.Size(19, 19);
			this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
			// 
			// buttonArrowNext
			// 
			this.buttonArrowNext.Location = new System.Drawing.Point(335, 196);
			this.buttonArrowNext.Name = "buttonArrowNext";
			this.buttonArrowNext.NormalHotImage = ((System.Drawing.Image)(resources.GetObject("buttonArrowNext.NormalHotImage")));
			this.buttonArrowNext.NormalImage = ((System.Drawing.Image)(resources.GetObject("buttonArrowNext.NormalImage")));
			this.buttonArrowNext.PressedImage = ((System.Drawing.Image)(resources.GetObject("buttonArrowNext.PressedImage")));
			this.buttonArrowNext.Size = new System.Drawing.Size(38, 38);
			this.buttonArrowNext.Click += new System.EventHandler(this.buttonArrowNext_Click);
			// 
			// IntroWindow
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.FloralWhite;
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.ClientSize = new System.Drawing.Size(400, 300);
			this.Controls.Add(this.buttonArrowNext);
			this.Controls.Add(this.buttonClose);
			this.Controls.Add(this.buttonNext);
			this.Controls.Add(this.buttonPrev);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.checkBoxDoNotShowAgain);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "IntroWindow";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Getting Started with InkGestures";
			this.Click += new System.EventHandler(this.IntroWindow_Click);
			this.Load += new System.EventHandler(this.IntroWindow_Load);
			this.ResumeLayout(false);

		}
		#endregion

		#region IntroWindow members

		private void IntroWindow_Load(object sender, System.EventArgs e)
		{
			this.BringToFront();
			updateControls();
		}
        
		/// <summary>
		/// AutoCheck is false, so the box does not flip itself and this handler toggles it. A
		/// checked box saves false, meaning do not show the intro.
		/// </summary>
		private void checkBoxDoNotShowAgain_Click(object sender, System.EventArgs e)
		{
			if(this.checkBoxDoNotShowAgain.Checked)
			{
				this.checkBoxDoNotShowAgain.Checked = false;
			}
			else
			{
				this.checkBoxDoNotShowAgain.Checked = true;
			}

			Options.SaveShowIntroDlg(!this.checkBoxDoNotShowAgain.Checked);
		}

		private void IntroWindow_Click (object sender, System.EventArgs e)
		{
		}

        bool nextSlide()
        {

            if (SlideNdx < (NumSlides - 1))
            {
                SlideNdx += 1;
                return true;
            }
            return false;
        }


        void gotoSlide()
        {

			string[] slideFilenames= {
                                     "Intro8_Page1.png",
                                     "Intro8_Page2.png",
                                     "Intro8_Page3.png",
                                     "Intro8_Page4.png",
                                     "Intro8_Page5.png",
                                     "Intro8_Page6.png"
                                 };
			
            if (isValidSlideNdx(SlideNdx)){		
		
			try {

					string asmFullPath = Assembly.GetExecutingAssembly().Location;
					// The folder is everything before the last backslash of the assembly path, so
					// a path ending in \Ink.exe yields its containing directory.
					string asmDir = asmFullPath.Substring(0, asmFullPath.LastIndexOf("\\"));
	
					string loadPath = asmDir + "\\" + slideFilenames[SlideNdx];

						//This is where we get an Image.
	                    Image backImg = new Bitmap(loadPath);
                        // The new image is assigned before the old one is disposed, so the form
                        // never holds a disposed image. If the Bitmap load throws, the current
                        // background stays in place.
                        Image oldImg = this.BackgroundImage;
                        this.BackgroundImage = backImg;                    
                        if (oldImg != null)
                            oldImg.Dispose();
				}

				catch (Exception)
				{
				}
                }
				
        }

        // T if ndx is within range of available slides
        bool isValidSlideNdx(int ndx)
        {
            return ndx >= 0 && ndx < NumSlides;
        }


		private void buttonPrev_Click(object sender, System.EventArgs e)
		{
			back();
		}

		private void buttonNext_Click(object sender, System.EventArgs e)
		{
			forward();
			
		}

		private void back()
		{
			// Guarding here keeps SlideNdx at 0 or above, so gotoSlide and updateControls run only
			// on a real move.
			if(SlideNdx > 0)
			{
				SlideNdx--;
				onlyFirstSlideShown = false;
				gotoSlide();
				updateControls();
			}
		}

		private void forward()
		{
			// The upper bound stops at NumSlides - 1, which is index 5 with six slides.
			if(SlideNdx < NumSlides - 1)
			{
				SlideNdx++;
				onlyFirstSlideShown = false;
				gotoSlide();
				updateControls();
			}
		}

		private bool isLastPage()
		{
			return (SlideNdx == NumSlides -1);
		}

		void updateControls()
		{
			// Back is disabled on the first slide and Next on the last, matching the guards in
			// back() and forward().
			this.buttonPrev.Enabled = SlideNdx > 0;
			this.buttonNext.Enabled = SlideNdx < NumSlides -1;
			// With 6 slides, the arrow is hidden only on index 5.
			this.buttonArrowNext.Visible = SlideNdx < NumSlides - 1;
			if (onlyFirstSlideShown)
				this.buttonOK.Text = "Skip Tutorial";
			else
				this.buttonOK.Text  = "Start Gesturing";

		}

		private void buttonClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void buttonArrowNext_Click(object sender, System.EventArgs e)
		{
			forward();
		}

		/// <summary>
		/// Empty because buttonOK has DialogResult.OK. Under ShowDialog, that setting alone closes
		/// the form and returns OK.
		/// </summary>
		private void buttonOK_Click(object sender, System.EventArgs e)
		{		
		}

		#endregion
	}

}
