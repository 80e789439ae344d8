using System;
using System.Collections.Generic;
using System.Drawing;
using DradaZo.InkGestures;
using Microsoft.Ink;
using Xunit;

namespace DradaZo.Tests
{
	/// <summary>
	/// The stroke geometry the shape gestures rest on (cusps and self-intersections, as
	/// GestureRecognizer reads them), and ink saved for the gesture log read back.
	/// </summary>
	public class InkStubTests
	{
		const double Pixel = 2540.0 / 96;

		// GestureRecognizer's line and closed-shape tests use neither the document nor the options.
		GestureRecognizer recognizer = new GestureRecognizer(null, null);

		/// <summary>A pen stroke through the corners, one packet a pixel, on the pixel grid.</summary>
		static Stroke Pen(params Point[] corners)
		{
			List<Point> pts = new List<Point>();
			for (int k = 0; k + 1 < corners.Length; k++)
			{
				Point a = corners[k], b = corners[k + 1];
				int steps = (int)Math.Max(1, Math.Round(Math.Sqrt(Math.Pow(b.X - a.X, 2) + Math.Pow(b.Y - a.Y, 2)) / Pixel));
				for (int i = 0; i < steps; i++)
					pts.Add(OnGrid(a.X + (b.X - a.X) * i / (double)steps, a.Y + (b.Y - a.Y) * i / (double)steps));
			}
			pts.Add(corners[corners.Length - 1]);
			return new Ink().CreateStroke(pts.ToArray());
		}

		static Point OnGrid(double x, double y)
		{
			return new Point((int)(Math.Round(x / Pixel) * Pixel), (int)(Math.Round(y / Pixel) * Pixel));
		}

		[Fact]
		public void GentlyCurvedLineHasOnlyItsEndsAsCuspsAndIsAnUnderline()
		{
			List<Point> pts = new List<Point>();
			for (int i = 0; i <= 150; i++)
				pts.Add(OnGrid(i * Pixel, 80 * Math.Sin(i / 60.0)));
			Stroke line = new Ink().CreateStroke(pts.ToArray());

			Assert.Equal(new int[] { 0, 150 }, line.PolylineCusps);
			Assert.Equal(new int[] { 0, 150 }, line.BezierCusps);
			Assert.Empty(line.SelfIntersections);
			Assert.True(recognizer.IsHorizontalLine(line));
			Assert.False(recognizer.IsClosedShape(line));
		}

		[Fact]
		public void ZigzagHasACuspAtEachCorner()
		{
			Stroke zigzag = Pen(new Point(0, 0), new Point(500, 1000), new Point(1000, 0), new Point(1500, 1000), new Point(2000, 0));
			Point[] pts = zigzag.GetPoints();

			int[] cusps = zigzag.PolylineCusps;
			Assert.Equal(5, cusps.Length);
			Assert.Equal(0, cusps[0]);
			Assert.Equal(pts.Length - 1, cusps[4]);
			Point[] corners = { new Point(500, 1000), new Point(1000, 0), new Point(1500, 1000) };
			for (int k = 0; k < 3; k++)
				Assert.InRange(Math.Abs(pts[cusps[k + 1]].X - corners[k].X) + Math.Abs(pts[cusps[k + 1]].Y - corners[k].Y), 0, 60);
			Assert.Equal(5, zigzag.BezierCusps.Length);
			Assert.Empty(zigzag.SelfIntersections);
		}

		[Fact]
		public void LoopCrossesItselfOnceAtBothItsSegmentsAndIsAClosedShape()
		{
			// An ellipse round a word, drawn on past its start and across it, as a hand closes a circle.
			List<Point> pts = new List<Point>();
			for (int i = 0; i <= 120; i++)
			{
				double a = -Math.PI / 2 - i * 2 * Math.PI * 1.12 / 120, r = 0.95 + 0.1 * Math.Sin(Math.PI * i / 120);
				pts.Add(OnGrid(1000 * r * Math.Cos(a), 400 * r * Math.Sin(a)));
			}
			Stroke loop = new Ink().CreateStroke(pts.ToArray());

			Assert.Equal(2, loop.PolylineCusps.Length);
			float[] x = loop.SelfIntersections;
			Assert.Equal(2, x.Length);
			Assert.True(x[0] < x[1]);
			Assert.InRange(x[0], 0, 30);
			Assert.InRange(x[1], 90, 120);
			Point early = loop.GetPoint((int)x[0]), late = loop.GetPoint((int)x[1]);
			Assert.InRange(Math.Abs(early.X - late.X) + Math.Abs(early.Y - late.Y), 0, 150);
			Assert.True(recognizer.IsClosedShape(loop));
		}

		[Fact]
		public void SavedInkLoadsBackWithPointsAndColour()
		{
			Ink ink = new Ink();
			Stroke a = ink.CreateStroke(new Point[] { new Point(10, 20), new Point(300, 40), new Point(600, -5) });
			a.DrawingAttributes.Color = Color.Blue;
			ink.CreateStroke(new Point[] { new Point(7, 7) });

			Ink loaded = new Ink();
			loaded.Load(ink.Save(PersistenceFormat.InkSerializedFormat));

			Assert.Equal(2, loaded.Strokes.Count);
			Assert.Equal(a.GetPoints(), loaded.Strokes[0].GetPoints());
			Assert.Equal(Color.Blue.ToArgb(), loaded.Strokes[0].DrawingAttributes.Color.ToArgb());
			Assert.Equal(new Point[] { new Point(7, 7) }, loaded.Strokes[1].GetPoints());
			Assert.Equal(ink.GetBoundingBox(), loaded.GetBoundingBox());
		}
	}
}
