// Stands in for the Tablet PC ink stroke (Microsoft.Ink.Stroke, Strokes, DrawingAttributes): geometry computed from the points.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace Microsoft.Ink {
	public enum BoundingBoxMode { Default, CurveFit, NoCurveFit, PointsOnly, Union }

	public class DrawingAttributes {
		public Color Color = Color.Black;
		// Pen width in ink space (53 units, about 2 pixels).
		public float Width = 53f;

		internal DrawingAttributes Copy() {
			return (DrawingAttributes)MemberwiseClone();
		}
	}

	public class Stroke {
		internal Point[] points;
		internal Ink ink;
		internal bool deleted;
		int id;
		DrawingAttributes attributes;

		internal Stroke(Ink ink, int id, Point[] points, DrawingAttributes attributes) {
			this.ink = ink;
			this.id = id;
			this.points = points;
			this.attributes = attributes;
		}

		public int Id { get { return id; } }
		public Ink Ink { get { return ink; } }
		public bool Deleted { get { return deleted; } }
		public DrawingAttributes DrawingAttributes { get { return attributes; } }

		public Point[] GetPoints() {
			return (Point[])points.Clone();
		}

		public Point GetPoint(int index) {
			return points[index];
		}

		public Rectangle GetBoundingBox() {
			return GetBoundingBox(BoundingBoxMode.Default);
		}

		// PointsOnly is the box of the points; the other modes also cover the pen's width around them.
		public Rectangle GetBoundingBox(BoundingBoxMode mode) {
			if (points.Length == 0)
				return Rectangle.Empty;
			int minX = int.MaxValue, minY = int.MaxValue, maxX = int.MinValue, maxY = int.MinValue;
			foreach (Point p in points) {
				minX = Math.Min(minX, p.X); maxX = Math.Max(maxX, p.X);
				minY = Math.Min(minY, p.Y); maxY = Math.Max(maxY, p.Y);
			}
			Rectangle r = Rectangle.FromLTRB(minX, minY, maxX, maxY);
			if (mode != BoundingBoxMode.PointsOnly) {
				int half = (int)Math.Round(attributes.Width / 2);
				r.Inflate(half, half);
			}
			return r;
		}

		// Indices where the polyline turns sharply (over 60 degrees across 100 ink units each way), first and last included.
		public int[] PolylineCusps {
			get { return Cusps(points, 100, 60); }
		}

		// The same rule on the stroke smoothed over 150 units each way, looking 250 units each way: only real corners.
		public int[] BezierCusps {
			get { return Cusps(Smooth(points, 150), 250, 75); }
		}

		// Each point moved to the mean of the points within radius along the stroke, so the hand's tremor is gone.
		static Point[] Smooth(Point[] p, double radius) {
			double[] s = ArcLengths(p);
			Point[] smooth = new Point[p.Length];
			for (int i = 0; i < p.Length; i++) {
				double x = 0, y = 0;
				int a = i, b = i;
				while (a > 0 && s[i] - s[a - 1] <= radius) a--;
				while (b < p.Length - 1 && s[b + 1] - s[i] <= radius) b++;
				for (int j = a; j <= b; j++) { x += p[j].X; y += p[j].Y; }
				smooth[i] = new Point((int)Math.Round(x / (b - a + 1)), (int)Math.Round(y / (b - a + 1)));
			}
			return smooth;
		}

		// Where the stroke (smoothed over 80 units) crosses itself, as float indices (segment index plus the fraction
		// along it); each crossing is given at both of its segments, in ascending order. A crossing whose loop stays
		// within 100 units of it is the hand's tremor, and strands that weave across each other within 150 units
		// cross once.
		public float[] SelfIntersections {
			get {
				Point[] points = Smooth(this.points, 80);
				double[] s = ArcLengths(points);
				List<float> found = new List<float>();
				List<double[]> crossings = new List<double[]>();
				for (int i = 0; i + 1 < points.Length; i++)
					for (int j = i + 2; j + 1 < points.Length; j++) {
						double t, u;
						if (!Crossing(points[i], points[i + 1], points[j], points[j + 1], out t, out u))
							continue;
						double a = s[i] + t * (s[i + 1] - s[i]), b = s[j] + u * (s[j + 1] - s[j]);
						Point x = new Point((int)(points[i].X + t * (points[i + 1].X - points[i].X)), (int)(points[i].Y + t * (points[i + 1].Y - points[i].Y)));
						double size = 0;
						for (int k = i + 1; k <= j; k++)
							size = Math.Max(size, Dist(points[k], x));
						if (size < 100 || crossings.Exists(c => Math.Abs(a - c[0]) < 150 && Math.Abs(b - c[1]) < 150))
							continue;
						crossings.Add(new double[] { a, b });
						found.Add((float)(i + t));
						found.Add((float)(j + u));
					}
				found.Sort();
				return found.ToArray();
			}
		}

		// Segments p1-p2 and q1-q2 meet at p1 + t(p2-p1) = q1 + u(q2-q1), with t and u in [0,1) so that a crossing
		// at a shared point counts once; parallel segments never cross.
		static bool Crossing(Point p1, Point p2, Point q1, Point q2, out double t, out double u) {
			double rx = p2.X - p1.X, ry = p2.Y - p1.Y, sx = q2.X - q1.X, sy = q2.Y - q1.Y;
			double d = rx * sy - ry * sx;
			t = u = 0;
			if (d == 0)
				return false;
			double qx = q1.X - p1.X, qy = q1.Y - p1.Y;
			t = (qx * sy - qy * sx) / d;
			u = (qx * ry - qy * rx) / d;
			return t >= 0 && t < 1 && u >= 0 && u < 1;
		}

		static double[] ArcLengths(Point[] p) {
			double[] s = new double[p.Length];
			for (int i = 1; i < p.Length; i++)
				s[i] = s[i - 1] + Dist(p[i - 1], p[i]);
			return s;
		}

		static double Dist(Point a, Point b) {
			double dx = a.X - b.X, dy = a.Y - b.Y;
			return Math.Sqrt(dx * dx + dy * dy);
		}

		// A point turns by the angle between the way in (from the last point at least len away before it) and the
		// way out (to the first point at least len away after it). Each run of points turning more than minTurn
		// degrees gives one cusp, where it turns most.
		static int[] Cusps(Point[] p, double len, double minTurn) {
			int n = p.Length;
			List<int> cusps = new List<int>();
			if (n == 0)
				return cusps.ToArray();
			cusps.Add(0);
			double[] turn = new double[n];
			for (int i = 1; i < n - 1; i++) {
				int a = i - 1, b = i + 1;
				while (a > 0 && Dist(p[a], p[i]) < len) a--;
				while (b < n - 1 && Dist(p[b], p[i]) < len) b++;
				if (Dist(p[a], p[i]) < len || Dist(p[b], p[i]) < len)
					continue;
				double inAngle = Math.Atan2(p[i].Y - p[a].Y, p[i].X - p[a].X);
				double outAngle = Math.Atan2(p[b].Y - p[i].Y, p[b].X - p[i].X);
				double d = Math.Abs(outAngle - inAngle);
				if (d > Math.PI) d = 2 * Math.PI - d;
				turn[i] = d * 180 / Math.PI;
			}
			for (int i = 1; i < n - 1; i++) {
				if (turn[i] <= minTurn)
					continue;
				int best = i;
				for (; i < n - 1 && turn[i] > minTurn; i++)
					if (turn[i] > turn[best]) best = i;
				cusps.Add(best);
			}
			if (n > 1)
				cusps.Add(n - 1);
			return cusps.ToArray();
		}
	}

	// A collection of strokes of one Ink; adding or removing changes this collection only, not the Ink.
	public class Strokes : IEnumerable {
		internal List<Stroke> list = new List<Stroke>();
		Ink ink;

		internal Strokes(Ink ink, IEnumerable<Stroke> strokes) {
			this.ink = ink;
			list.AddRange(strokes);
		}

		public Ink Ink { get { return ink; } }
		public int Count { get { return list.Count; } }
		public Stroke this[int index] { get { return list[index]; } }

		public void Add(Stroke stroke) {
			if (!list.Contains(stroke))
				list.Add(stroke);
		}

		public void Remove(Stroke stroke) {
			list.Remove(stroke);
		}

		public Rectangle GetBoundingBox() {
			return GetBoundingBox(BoundingBoxMode.Default);
		}

		public Rectangle GetBoundingBox(BoundingBoxMode mode) {
			Rectangle r = Rectangle.Empty;
			foreach (Stroke s in list)
				r = r.IsEmpty ? s.GetBoundingBox(mode) : Rectangle.Union(r, s.GetBoundingBox(mode));
			return r;
		}

		public IEnumerator GetEnumerator() {
			return list.GetEnumerator();
		}
	}
}
