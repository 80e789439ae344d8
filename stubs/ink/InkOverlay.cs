// Stands in for the Tablet PC pen and ink overlay (Microsoft.Ink.InkOverlay, Renderer, Cursor and the collector events):
// the mouse on the attached window is the pen.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Win32Stub;

namespace Microsoft.Ink {
	public enum CollectionMode { InkOnly, GestureOnly, InkAndGesture }

	public enum InkOverlayEraserMode { StrokeErase, PointErase }

	// The mouse, the one pen there is.
	public class Cursor { }

	public class CancelMouseEventArgs : MouseEventArgs {
		public bool Cancel;
		public CancelMouseEventArgs(MouseButtons button, int clicks, int x, int y, int delta, bool cancel)
			: base(button, clicks, x, y, delta) { Cancel = cancel; }
	}

	public class InkCollectorStrokeEventArgs : CancelEventArgs {
		public readonly Cursor Cursor;
		public readonly Stroke Stroke;
		public InkCollectorStrokeEventArgs(Cursor cursor, Stroke stroke, bool cancel) : base(cancel) { Cursor = cursor; Stroke = stroke; }
	}

	public class InkCollectorGestureEventArgs : CancelEventArgs {
		public readonly Cursor Cursor;
		public readonly Strokes Strokes;
		public readonly Gesture[] Gestures;
		public InkCollectorGestureEventArgs(Cursor cursor, Strokes strokes, Gesture[] gestures, bool cancel) : base(cancel) {
			Cursor = cursor; Strokes = strokes; Gestures = gestures;
		}
	}

	public class InkCollectorCursorDownEventArgs : EventArgs {
		public readonly Cursor Cursor;
		public readonly Stroke Stroke;
		public InkCollectorCursorDownEventArgs(Cursor cursor, Stroke stroke) { Cursor = cursor; Stroke = stroke; }
	}

	public class InkCollectorCursorOutOfRangeEventArgs : EventArgs {
		public readonly Cursor Cursor;
		public InkCollectorCursorOutOfRangeEventArgs(Cursor cursor) { Cursor = cursor; }
	}

	public class InkCollectorCursorButtonUpEventArgs : EventArgs {
		public readonly Cursor Cursor;
		public InkCollectorCursorButtonUpEventArgs(Cursor cursor) { Cursor = cursor; }
	}

	public delegate void InkCollectorStrokeEventHandler(object sender, InkCollectorStrokeEventArgs e);
	public delegate void InkCollectorGestureEventHandler(object sender, InkCollectorGestureEventArgs e);
	public delegate void InkCollectorCursorDownEventHandler(object sender, InkCollectorCursorDownEventArgs e);
	public delegate void InkCollectorCursorOutOfRangeEventHandler(object sender, InkCollectorCursorOutOfRangeEventArgs e);
	public delegate void InkCollectorCursorButtonUpEventHandler(object sender, InkCollectorCursorButtonUpEventArgs e);
	public delegate void InkCollectorMouseMoveEventHandler(object sender, CancelMouseEventArgs e);
	public delegate void InkCollectorMouseUpEventHandler(object sender, CancelMouseEventArgs e);
	public delegate void InkCollectorDoubleClickEventHandler(object sender, CancelEventArgs e);

	// Ink space is HIMETRIC: 2540/96 units a pixel, origin at the window's client (0,0); the device context plays no part.
	public class Renderer {
		public void InkSpaceToPixel(IntPtr hdc, ref Point pt) {
			pt = new Point((int)Math.Round(pt.X * 96.0 / 2540), (int)Math.Round(pt.Y * 96.0 / 2540));
		}

		public void PixelToInkSpace(IntPtr hdc, ref Point pt) {
			pt = new Point((int)Math.Round(pt.X * 2540.0 / 96), (int)Math.Round(pt.Y * 2540.0 / 96));
		}
	}

	public class InkOverlay : IDisposable {
		Ink ink = new Ink();
		Renderer renderer = new Renderer();
		Cursor cursor = new Cursor();
		IntPtr handle;
		Control control;
		bool enabled;
		Rectangle inputRect;
		List<Point> pixels;	// the packets of the stroke being written, in client pixels
		Point pen;	// where the pen is
		double nextPacket;	// when the digitizer reports the pen's place next (ms)
		System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		HashSet<ApplicationGesture> gestures = new HashSet<ApplicationGesture>();

		public CollectionMode CollectionMode = CollectionMode.InkOnly;
		public InkOverlayEraserMode EraserMode = InkOverlayEraserMode.StrokeErase;
		public int EraserWidth = 53;
		public bool SupportHighContrastInk = true;
		public DrawingAttributes DefaultDrawingAttributes = new DrawingAttributes();

		public event InkCollectorStrokeEventHandler Stroke;
		public event InkCollectorGestureEventHandler Gesture;
		public event InkCollectorCursorDownEventHandler CursorDown;
		public event InkCollectorCursorOutOfRangeEventHandler CursorOutOfRange;
		public event InkCollectorMouseMoveEventHandler MouseMove;
		public event InkCollectorMouseUpEventHandler MouseUp;
		public event InkCollectorDoubleClickEventHandler DoubleClick;
		public event InkCollectorCursorButtonUpEventHandler CursorButtonUp;

		public Ink Ink { get { return ink; } }
		public Renderer Renderer { get { return renderer; } }
		public bool CollectingInk { get { return pixels != null; } }

		// The window the pen writes on: its control's mouse and painting are hooked; 0 detaches.
		public IntPtr Handle {
			get { return handle; }
			set {
				if (control != null) {
					WindowSystem.SetInkCapture(handle, false);
					control.MouseDown -= mouseDown;
					control.MouseMove -= mouseMove;
					control.MouseUp -= mouseUp;
					control.MouseLeave -= mouseLeave;
					control.MouseDoubleClick -= doubleClick;
					control.Paint -= paint;
					control.Invalidate();
				}
				pixels = null;
				handle = value;
				control = value == IntPtr.Zero ? null : Control.FromHandle(value);
				if (control != null) {
					control.MouseDown += mouseDown;
					control.MouseMove += mouseMove;
					control.MouseUp += mouseUp;
					control.MouseLeave += mouseLeave;
					control.MouseDoubleClick += doubleClick;
					control.Paint += paint;
					control.Invalidate();
				}
				capture();
			}
		}

		public bool Enabled {
			get { return enabled; }
			set {
				enabled = value;
				if (!value)
					pixels = null;
				capture();
			}
		}

		void capture() {
			if (handle != IntPtr.Zero)
				WindowSystem.SetInkCapture(handle, control != null && enabled);
		}

		public void SetGestureStatus(ApplicationGesture gesture, bool listen) {
			if (listen)
				gestures.Add(gesture);
			else
				gestures.Remove(gesture);
		}

		// Ink starts only inside this rectangle of the window's client area (an empty one means all of it).
		public void SetWindowInputRectangle(Rectangle r) {
			inputRect = r;
		}

		public void Dispose() {
			Enabled = false;
			Handle = IntPtr.Zero;
		}

		// Writes a stroke from client pixel points as the pen would, each point one packet: down at the first, moves,
		// up at the last.
		public void SimulateStroke(Point[] pixelPoints) {
			penDown(pixelPoints[0]);
			nextPacket = double.PositiveInfinity;
			for (int i = 1; i < pixelPoints.Length; i++) {
				penMove(MouseButtons.Left, pixelPoints[i]);
				if (pixels != null)
					pixels.Add(pixelPoints[i]);
			}
			penUp(pixelPoints[pixelPoints.Length - 1], false);
		}

		void mouseDown(object sender, MouseEventArgs e) {
			if (e.Button == MouseButtons.Left)
				penDown(e.Location);
		}

		void mouseMove(object sender, MouseEventArgs e) {
			penMove(e.Button, e.Location);
		}

		void mouseUp(object sender, MouseEventArgs e) {
			if (e.Button == MouseButtons.Left)
				penUp(e.Location, true);
		}

		// The pen leaves the window's range (a pen writing on is still in range).
		void mouseLeave(object sender, EventArgs e) {
			if (enabled && pixels == null && CursorOutOfRange != null)
				CursorOutOfRange(this, new InkCollectorCursorOutOfRangeEventArgs(cursor));
		}

		void doubleClick(object sender, MouseEventArgs e) {
			if (enabled && DoubleClick != null)
				DoubleClick(this, new CancelEventArgs());
		}

		void penDown(Point p) {
			if (!enabled || (!inputRect.IsEmpty && !inputRect.Contains(p)))
				return;
			pixels = new List<Point>();
			pixels.Add(p);
			pen = p;
			nextPacket = clock.Elapsed.TotalMilliseconds + PacketInterval;
			if (CursorDown != null)
				CursorDown(this, new InkCollectorCursorDownEventArgs(cursor, new Stroke(ink, 0, toInk(pixels), DefaultDrawingAttributes)));
		}

		void penMove(MouseButtons button, Point p) {
			if (!enabled)
				return;
			if (pixels != null) {
				packets();
				if (control != null)
					using (Graphics g = control.CreateGraphics())
					using (Pen pn = inkPen(DefaultDrawingAttributes))
						g.DrawLine(pn, pen, p);
				pen = p;
			}
			if (MouseMove != null)
				MouseMove(this, new CancelMouseEventArgs(button, 0, p.X, p.Y, 0, false));
		}

		// The pen lifts: a meant application gesture this overlay listens for is raised as Gesture before the stroke
		// joins the ink; accepted (Cancel left false) its ink is gone, cancelled it is kept as ink and Stroke is raised.
		// Otherwise the stroke joins the ink and Stroke is raised; a Stroke handler's Cancel deletes the stroke.
		void penUp(Point p, bool lastPacket) {
			if (pixels == null)
				return;
			packets();
			if (lastPacket)
				pixels.Add(p);
			Stroke stroke = ink.New(toInk(pixels), DefaultDrawingAttributes.Copy());
			pixels = null;
			if (CursorButtonUp != null)
				CursorButtonUp(this, new InkCollectorCursorButtonUpEventArgs(cursor));
			bool keep = CollectionMode != CollectionMode.GestureOnly;
			ApplicationGesture meant = CollectionMode == CollectionMode.InkOnly ? ApplicationGesture.NoGesture : Meant.ReadGesture();
			if (meant != ApplicationGesture.NoGesture && (gestures.Contains(meant) || gestures.Contains(ApplicationGesture.AllGestures))) {
				Strokes strokes = ink.CreateStrokes();
				strokes.Add(stroke);
				InkCollectorGestureEventArgs g = new InkCollectorGestureEventArgs(cursor, strokes, new Gesture[] { new Gesture(meant) }, false);
				if (Gesture != null)
					Gesture(this, g);
				keep = keep && g.Cancel;
			}
			if (keep) {
				ink.Keep(stroke);
				if (Stroke != null) {
					InkCollectorStrokeEventArgs s = new InkCollectorStrokeEventArgs(cursor, stroke, false);
					Stroke(this, s);
					keep = !s.Cancel;
				}
			}
			if (!keep) {
				ink.DeleteStroke(stroke);
				stroke.deleted = true;
				if (control != null)
					control.Invalidate();
			}
			if (MouseUp != null)
				MouseUp(this, new CancelMouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0, false));
		}

		// Like a digitizer, the stroke gets the pen's place at a fixed rate (133 a second), whether it moved or not.
		const double PacketInterval = 7.5;

		void packets() {
			for (double now = clock.Elapsed.TotalMilliseconds; nextPacket <= now; nextPacket += PacketInterval)
				pixels.Add(pen);
		}

		Point[] toInk(List<Point> pts) {
			Point[] r = pts.ToArray();
			for (int i = 0; i < r.Length; i++)
				renderer.PixelToInkSpace(IntPtr.Zero, ref r[i]);
			return r;
		}

		static Pen inkPen(DrawingAttributes a) {
			Pen p = new Pen(a.Color, Math.Max(1f, a.Width * 96 / 2540));
			p.StartCap = p.EndCap = System.Drawing.Drawing2D.LineCap.Round;
			return p;
		}

		// Draws the ink over what the window drew, and the stroke being written.
		void paint(object sender, PaintEventArgs e) {
			foreach (Stroke s in ink.Strokes) {
				Point[] pts = s.GetPoints();
				for (int i = 0; i < pts.Length; i++)
					renderer.InkSpaceToPixel(IntPtr.Zero, ref pts[i]);
				draw(e.Graphics, inkPen(s.DrawingAttributes), pts);
			}
			if (pixels != null)
				draw(e.Graphics, inkPen(DefaultDrawingAttributes), pixels.ToArray());
		}

		static void draw(Graphics g, Pen pen, Point[] pts) {
			if (pts.Length == 1)
				g.FillEllipse(new SolidBrush(pen.Color), pts[0].X - pen.Width / 2, pts[0].Y - pen.Width / 2, pen.Width, pen.Width);
			else if (pts.Length > 1)
				g.DrawLines(pen, pts);
			pen.Dispose();
		}
	}
}
