// Stands in for the Tablet PC ink container (Microsoft.Ink.Ink) with its own simple saved format.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace Microsoft.Ink {
	public enum PersistenceFormat { InkSerializedFormat }

	public class Ink : IDisposable {
		List<Stroke> strokes = new List<Stroke>();
		int nextId = 1;

		// A new collection of the strokes the ink holds now.
		public Strokes Strokes { get { return new Strokes(this, strokes); } }

		// A stroke from points in ink space, drawn with default attributes.
		public Stroke CreateStroke(Point[] points) {
			return Add(points, new DrawingAttributes());
		}

		internal Stroke Add(Point[] points, DrawingAttributes attributes) {
			Stroke s = New(points, attributes);
			strokes.Add(s);
			return s;
		}

		// A stroke of this ink that the ink does not hold yet (the pen's stroke while it may be a gesture).
		internal Stroke New(Point[] points, DrawingAttributes attributes) {
			return new Stroke(this, nextId++, (Point[])points.Clone(), attributes);
		}

		internal void Keep(Stroke stroke) {
			strokes.Add(stroke);
		}

		public Strokes CreateStrokes() {
			return new Strokes(this, new Stroke[0]);
		}

		public Strokes CreateStrokes(int[] ids) {
			Strokes result = CreateStrokes();
			foreach (int id in ids) {
				Stroke s = strokes.Find(x => x.Id == id);
				if (s == null)
					throw new ArgumentException("No stroke with id " + id);
				result.Add(s);
			}
			return result;
		}

		public void DeleteStroke(Stroke stroke) {
			if (strokes.Remove(stroke))
				stroke.deleted = true;
		}

		public void DeleteStrokes(Strokes strokes) {
			foreach (Stroke s in strokes.list.ToArray())
				DeleteStroke(s);
		}

		public void DeleteStrokes() {
			DeleteStrokes(Strokes);
		}

		public Rectangle GetBoundingBox() {
			return Strokes.GetBoundingBox();
		}

		public Rectangle GetBoundingBox(BoundingBoxMode mode) {
			return Strokes.GetBoundingBox(mode);
		}

		// Copies the strokes (of any ink) into this one, scaled and moved so that their bounding box fills the rectangle.
		public void AddStrokesAtRectangle(Strokes source, Rectangle rect) {
			Rectangle from = source.GetBoundingBox();
			double sx = from.Width == 0 ? 1 : (double)rect.Width / from.Width;
			double sy = from.Height == 0 ? 1 : (double)rect.Height / from.Height;
			foreach (Stroke s in source) {
				Point[] pts = s.GetPoints();
				for (int i = 0; i < pts.Length; i++)
					pts[i] = new Point(rect.X + (int)Math.Round((pts[i].X - from.X) * sx), rect.Y + (int)Math.Round((pts[i].Y - from.Y) * sy));
				Add(pts, s.DrawingAttributes.Copy());
			}
		}

		// The stand-in's format: "INKS", stroke count, then per stroke its colour (ARGB), pen width, point count and points.
		public byte[] Save(PersistenceFormat format) {
			MemoryStream m = new MemoryStream();
			BinaryWriter w = new BinaryWriter(m);
			w.Write(new char[] { 'I', 'N', 'K', 'S' });
			w.Write(strokes.Count);
			foreach (Stroke s in strokes) {
				w.Write(s.DrawingAttributes.Color.ToArgb());
				w.Write(s.DrawingAttributes.Width);
				w.Write(s.points.Length);
				foreach (Point p in s.points) {
					w.Write(p.X);
					w.Write(p.Y);
				}
			}
			w.Flush();
			return m.ToArray();
		}

		// The stand-in holds no unmanaged ink; disposing drops its strokes.
		public void Dispose() {
			strokes.Clear();
		}

		// Adds the strokes saved by Save.
		public void Load(byte[] data) {
			BinaryReader r = new BinaryReader(new MemoryStream(data));
			if (new string(r.ReadChars(4)) != "INKS")
				throw new ArgumentException("Not saved ink");
			for (int n = r.ReadInt32(); n > 0; n--) {
				DrawingAttributes a = new DrawingAttributes();
				a.Color = Color.FromArgb(r.ReadInt32());
				a.Width = r.ReadSingle();
				Point[] pts = new Point[r.ReadInt32()];
				for (int i = 0; i < pts.Length; i++)
					pts[i] = new Point(r.ReadInt32(), r.ReadInt32());
				Add(pts, a);
			}
		}
	}
}
