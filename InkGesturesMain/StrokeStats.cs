using System;

using System.Collections;
using System.Drawing;
using Microsoft.Ink;


namespace DradaZo.InkGestures {

	/// <summary>
	/// Measurements of one stroke. Each Calc method fills only its own fields, so read a field only
	/// after the method that sets it.
	/// </summary>
	public class StrokeStats {
		public int DeltaX = 0;
		public int DeltaY = 0;
		public int AbsDeltaX = 0;
		public int AbsDeltaY = 0;
		public int NumPts = 0;
		public Point[] Pts;
		public int Height;
		public int Width;
		public int TotalAbsDeltaY;
		public int TotalDeltaY;
		public System.Collections.ArrayList DeltaYs = new ArrayList();
		public System.Collections.ArrayList AbsDeltaYs = new ArrayList();
		public int Length;

		// Nothing for now
		public StrokeStats() {}

		public void Calc(Stroke stroke) {
			// Find out the bounding box of the gesture
			Rectangle rBox = stroke.GetBoundingBox(BoundingBoxMode.Union);

			Height = rBox.Height;
			Width = rBox.Width;

			// Get the points that make up the gesture
			Pts = stroke.GetPoints();
			NumPts = Pts.Length;

			// Length is only reset here and is filled in by CalcLength.
			Length = 0;
			
			if(NumPts>1) {
				// Net displacement from first to last point. A single point, or none, gives zeros.
				DeltaX = Pts[NumPts-1].X - Pts[0].X;
				DeltaY = Pts[NumPts-1].Y - Pts[0].Y;
				AbsDeltaX = Math.Abs(DeltaX);
				AbsDeltaY = Math.Abs(DeltaY);
			} else {
				DeltaX = 0;
				DeltaY = 0;
				AbsDeltaX = 0;
				AbsDeltaY = 0;
			}
		}
		
		public void CalcDeviationsInY(Stroke stroke) {
			// Get the points that make up the gesture
			Point[] pts = stroke.GetPoints();
			int ptsLength = pts.Length;
			
			DeltaYs.Clear();
			AbsDeltaYs.Clear();
			TotalDeltaY = 0;
			TotalAbsDeltaY = 0;

			for(int i=1; i<ptsLength; i++) {
				// DeltaYs and AbsDeltaYs get one entry per segment, n-1 in all, and stay empty for
				// one point. TotalDeltaY equals last Y minus first Y.
				int deltaY = pts[i].Y - pts[i-1].Y;
				DeltaYs.Add(deltaY);
				int absDeltaY = Math.Abs(deltaY);
				AbsDeltaYs.Add(absDeltaY);
				TotalDeltaY += deltaY;
				TotalAbsDeltaY += absDeltaY;
			}
		}

		// Find out the sum of all the deviations in the X direction
		public static int CalcAbsTotalDeltaX(Stroke stroke) {
			// Get the points that make up the gesture
			Point[] pts = stroke.GetPoints();
			int ptsLength = pts.Length;

			int totAbsDeltaX = 0;

			for(int i=1; i<ptsLength; i++) {
				totAbsDeltaX += Math.Abs(pts[i].X - pts[i-1].X);
			}
			return totAbsDeltaX;
		}

		// The length of a gesture, averaging between the two legs - horizontal and vertical
		public int CalcLength(Stroke stroke) {
			// Get the points that make up the gesture
			Point[] pts = stroke.GetPoints();
			int ptsLength = pts.Length;
			Length = 0;

			for(int i=1; i<ptsLength; i++) {
				int absDeltaY = Math.Abs(pts[i].Y - pts[i-1].Y);
				int absDeltaX = Math.Abs(pts[i].X - pts[i-1].X);
				// Integer division truncates each segment. For example, dx=3 and dy=0 adds 1, so
				// many short steps undercount.
				Length += (absDeltaX + absDeltaY)/2;
			}
			return Length;
		}

		// Return true if the x values are going only in one direction each consecutive segment
		public bool SingleHorzDirection(Stroke stroke) {
			// Get the points that make up the gesture
			Point[] pts = stroke.GetPoints();
			int nrOfPts = pts.Length;

			if(nrOfPts>4) {
				int i = 0;
				int pt1x = pts[i].X;
				// Samples four points. For n=10 these are indices 0, 2, 7 and 9. The x values must
				// strictly rise or strictly fall, so equal x fails. Strokes with 4 or fewer points
				// always pass.
				int pt2x = pts[(nrOfPts/4)].X;
				int pt3x = pts[(3*nrOfPts/4)].X;
				int pt4x = pts[(nrOfPts-1)].X;
				return 
					(pt1x<pt2x && pt2x<pt3x && pt3x<pt4x) || 
					(pt1x>pt2x && pt2x>pt3x && pt3x>pt4x); 
			}
			return true;
		}

	}
}
