using System;
using System.Collections;
using System.Drawing;
using Microsoft.Ink;

namespace DradaZo.InkGestures
{
	internal partial class GestureRecognizer
	{
		/// <summary>
		/// Estimates the six points of a transpose mark (start, four corners, end) when fewer
		/// cusps were found: the segment point lying farthest from its segment's chord becomes the
		/// next corner, until there are six. False when no segment has a point left to split at,
		/// when the strokes into, between and out of the words do not run up or down, or when the
		/// ends do not lie on either side of the middle stroke, as the two words do.
		/// </summary>
		private bool guessAtTransposeCusps(Stroke stroke, ArrayList cusps, int numCusps,
			out Point pt1, out Point pt2, out Point pt3, out Point pt4, out Point pt5, out Point pt6)
		{
			Point[] pts = stroke.GetPoints();
			ArrayList c = new ArrayList(cusps);
			c[c.Count - 1] = pts.Length - 1;
			pt1 = pt2 = pt3 = pt4 = pt5 = pt6 = new Point(0, 0);
			while (c.Count < 6)
			{
				int seg = -1, at = -1;
				double far = 0;
				for (int k = 0; k + 1 < c.Count; k++)
				{
					Point a = pts[(int)c[k]], b = pts[(int)c[k + 1]];
					double len = Math.Max(1.0, Math.Sqrt((double)(b.X - a.X) * (b.X - a.X) + (double)(b.Y - a.Y) * (b.Y - a.Y)));
					for (int i = (int)c[k] + 1; i < (int)c[k + 1]; i++)
					{
						double d = Math.Abs((double)(b.X - a.X) * (a.Y - pts[i].Y) - (double)(a.X - pts[i].X) * (b.Y - a.Y)) / len;
						if (d > far)
						{
							far = d;
							seg = k;
							at = i;
						}
					}
				}
				if (seg < 0)
					return false;
				c.Insert(seg + 1, at);
			}
			pt1 = pts[(int)c[0]];
			pt2 = pts[(int)c[1]];
			pt3 = pts[(int)c[2]];
			pt4 = pts[(int)c[3]];
			pt5 = pts[(int)c[4]];
			pt6 = pts[(int)c[5]];
			int middle = (pt3.X + pt4.X) / 2;
			return IsSegmentVertical(pt1, pt2, 0) && IsSegmentVertical(pt3, pt4, 0) && IsSegmentVertical(pt5, pt6, 0) &&
				(pt1.X < middle) != (pt6.X < middle);
		}
	}
}
