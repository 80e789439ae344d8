/*
 * An owner-drawn button that shows one of three images for the normal, hover and pressed states,
 * stretched to fill the control. Mouse handlers update buttonState and the pressed flag, then
 * invalidate the control. Painting picks the image for the current state and falls back to the
 * normal image when the hover or pressed image is not set. Click events come from the standard
 * Control click handling enabled in the constructor.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DradaZo.InkGestures
{
	[Designer(typeof(SimpleImageButtonDesigner))]
	public class SimpleImageButton : UserControl 
	{
		[FlagsAttribute()]private enum ButtonStateEnum {Normal = 0, NormalHot = 1, Pressed = 2};

		private System.Drawing.Image normalImage;
		private System.Drawing.Image normalHotImage;
		private System.Drawing.Image pressedImage;

		private ButtonStateEnum buttonState = ButtonStateEnum.Normal;
		private bool pressed = false;

		private System.ComponentModel.Container components = null;

		public SimpleImageButton()
		{
			InitializeComponent();

			// UserPaint with AllPaintingInWmPaint and DoubleBuffer routes all drawing through
			// OnPaint into an off-screen buffer, with no separate background erase, so the image
			// swaps do not flicker.
			SetStyle(ControlStyles.UserPaint | ControlStyles.StandardClick | 
				ControlStyles.UserMouse | ControlStyles.StandardDoubleClick | 
				ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer,true);
			UpdateStyles();

			this.TabStop=false;

			MouseDown+=new MouseEventHandler(SimpleImageButton_MouseDown);
			MouseMove+=new MouseEventHandler(SimpleImageButton_MouseMove);
			MouseUp+=new MouseEventHandler(SimpleImageButton_MouseUp);
			MouseEnter+=new EventHandler(SimpleImageButton_MouseEnter);
			MouseLeave+=new EventHandler(SimpleImageButton_MouseLeave);
		}

		#region Private stuff

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null ) 
					components.Dispose();
			}
			base.Dispose( disposing );
		}


		private void InitializeComponent()
		{
			// 
			// SimpleImageButton
			// 
			components = new System.ComponentModel.Container();
		}

		#endregion

		protected override void OnPaint(PaintEventArgs args) 
		{
			Graphics g = args.Graphics ;
			DrawButton(g);
		}

		#region Drawing

		/// <summary>
		/// Paints immediately, outside the paint cycle, on a Graphics object it creates and
		/// disposes itself.
		/// </summary>
		protected void DrawButton() {
			Graphics g = CreateGraphics();
			DrawButton(g);
			g.Dispose();
		}

		protected void DrawButton(Graphics g) {
			Image image = null;
			switch(buttonState) {
				case ButtonStateEnum.Normal:
					image = normalImage ;
					break ;

				case ButtonStateEnum.NormalHot:
					if(normalHotImage == null) image = normalImage ;
					else image = normalHotImage ;
				break ;

				case ButtonStateEnum.Pressed:
					if(pressedImage == null) image = normalImage ;
					else image = pressedImage ;
				break ;
			}


			// When no normal image is set and the current state has no image of its own, nothing
			// is drawn.
			if(image == null) return ;

			g.DrawImage(image, new Rectangle(0, 0 , Width, Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel);
		}
		#endregion

		#region Mouse events

		private void SimpleImageButton_MouseDown(object sender , MouseEventArgs e) {
			// Capturing the mouse keeps MouseMove and MouseUp arriving even after the pointer
			// leaves the control while the button is held.
			Capture = true ;
			pressed = true ;
			buttonState = ButtonStateEnum.Pressed ;

			Invalidate();
		}

		private void SimpleImageButton_MouseMove(object sender , MouseEventArgs e) {
			ButtonStateEnum oldState = buttonState ;

			if(PtInButton(e.X , e.Y)) {
				// The pressed flag stays true during a held drag, so moving back inside shows the
				// pressed image again.
				if(IsButtonPressed())
					buttonState = ButtonStateEnum.Pressed ;
				else
					buttonState = ButtonStateEnum.NormalHot ;
			} else {
				buttonState = ButtonStateEnum.Normal ;
			}

			// Repainting only when the state changes avoids a redraw on every mouse move.
			if(oldState != buttonState) Invalidate() ;
		}

		private void SimpleImageButton_MouseUp(object sender , MouseEventArgs e) {
			// Resets to Normal even if the pointer is still over the control; the hover image
			// returns on the next mouse move.
			buttonState = ButtonStateEnum.Normal ;
			pressed = false ;
			Invalidate();
			Capture = false ;	// Released
		}
		
		private void SimpleImageButton_MouseEnter(object sender , EventArgs e) {
			buttonState = IsButtonPressed()? ButtonStateEnum.Pressed : ButtonStateEnum.NormalHot;
			Invalidate();
		}

		private void SimpleImageButton_MouseLeave(object sender , EventArgs e) {
			buttonState = ButtonStateEnum.Normal;
			Invalidate();
		}
		#endregion

		#region properties
		[Category("Images"), Description("The image shown when the button is in its normal state")]
		public System.Drawing.Image NormalImage {
			get { return normalImage; }
			set {
				normalImage = value;
				Invalidate();
			}
		}

		[Category("Images"), Description("The image shown when the mouse is over the button")]
		public System.Drawing.Image NormalHotImage {
			get { return normalHotImage; }
			set {
				normalHotImage = value;
				Invalidate();
			}
		}

		[Category("Images"), Description("The image shown when the button is pressed")]
		public System.Drawing.Image PressedImage {
			get { return pressedImage; }
			set {
				pressedImage = value;
				Invalidate();
			}
		}

		#endregion

		#region Utility methods 
		protected bool IsButtonPressed() {
			// The pressed flag covers the time when the pointer is outside during a held drag,
			// while buttonState is Normal.
			return buttonState == ButtonStateEnum.Pressed || pressed;
		}

		protected bool PtInButton(int x, int y) {
			return x >= 0 && x < Width && y >= 0 && y < Height;
		}
		#endregion
	}
}
