using System;
using System.Collections;
using System.Drawing;
using Microsoft.Ink;

namespace DradaZo.InkGestures {
	/// <summary>
	/// Finds the corner points of an ink stroke from how the direction of its movement changes.
	/// </summary>
	public class RecoUtils {
		public RecoUtils() {}
		/// <summary>
		/// Returns point indices in ascending order. A null stroke or one with fewer than 3 points
		/// gives an empty list. Otherwise the list starts with 0 and ends with the last index,
		/// unless the final merge removes them.
		/// </summary>
		public ArrayList FindCusps(Stroke stroke) {
			ArrayList resArray = new ArrayList();
			if(stroke==null) return resArray;
			Point[] pts = stroke.GetPoints();
			int nrOfPts = pts.Length;

			int distance = 3;

			if(nrOfPts<distance)
				return resArray;
			
			resArray.Add(0);

			double deltaX;
			double deltaY;
			double ang;
			double stepAng = 0;

			CalcSlope(pts[0], pts[distance-1], out deltaX, out deltaY, out ang);

			double newDeltaX, newDeltaY;
			int sumup, tryIdx;
			double avgdx = 0, avgdy = 0;
			
			// Find slope of the first segment:
			// the segment slopes between points distance apart are summed up until
			// the accumulated movement is large enough; their average gives the slope.
			tryIdx = 0;
			sumup = 0;
			double recalcAng = 0;
			
			while(tryIdx<nrOfPts-distance) {
				CalcSlope(pts[tryIdx], pts[tryIdx+distance], out newDeltaX, out newDeltaY, out stepAng);
				tryIdx += distance;
				if(newDeltaX!=0 || newDeltaY!=0) {
					sumup++;
					avgdx += newDeltaX; avgdy += newDeltaY;
					// Movement counts as enough once the squared length of the summed steps
					// reaches 10. For example, sums dx=3 and dy=1 give 9+1=10.
					if(Math.Abs(avgdx*avgdx)+Math.Abs(avgdy*avgdy) >= 10) {
						CalcSlope(avgdx/sumup, avgdy/sumup, out recalcAng); 
						break;
					}
				}
			}			

			// second pass
			int hit = 0;
			avgdx = 0; avgdy = 0;
			while(tryIdx<nrOfPts-distance) {
				double consAng = 0;
				int fromIdx, onIdx = tryIdx;
				avgdx = 0; avgdy = 0;
				fromIdx = onIdx;
				// A window of steps grows until its summed movement reaches a squared length of
				// 18. Steps with no movement are skipped, so pen pauses don't dilute the average.
				while(onIdx<nrOfPts-distance) {
					CalcSlope(pts[onIdx], pts[onIdx+distance], out newDeltaX, out newDeltaY, out stepAng);
					onIdx += distance;
					if(newDeltaX!=0 || newDeltaY!=0) {
						hit++;
						avgdx += newDeltaX; avgdy += newDeltaY;
						if(Math.Abs(avgdx*avgdx)+Math.Abs(avgdy*avgdy) >= 18) {
							CalcSlope(avgdx/hit, avgdy/hit, out consAng); 
							break;
						}
					}
				}
				tryIdx = onIdx;
				// A window that runs into the end of the stroke is never compared, so the tail
				// adds no cusp beyond the final index appended below.
				if(onIdx >= nrOfPts-distance) break;

				if(!IsSimilarSlope(recalcAng, consAng)) {

					// The cusp goes at the point in the window farthest from the chord joining the
					// window's ends.
					int bestTryIdx = DetermineFarthestPtFromConnectLine(pts, fromIdx, onIdx);

					if(bestTryIdx>=0) {
						resArray.Add(bestTryIdx);
					 
						// Determine the next segment
						sumup = 0;
						avgdx = 0; avgdy = 0;
						// After a cusp, the reference slope is rebuilt from the points that follow
						// it, before the next window is compared.
						while(tryIdx<nrOfPts-distance) {
							CalcSlope(pts[tryIdx], pts[tryIdx+distance], out newDeltaX, out newDeltaY, out stepAng);
							tryIdx += distance;
							if(newDeltaX!=0 || newDeltaY!=0) {
								sumup++;
								avgdx += newDeltaX; avgdy += newDeltaY;
								if(Math.Abs(avgdx*avgdx)+Math.Abs(avgdy*avgdy) >= 18) {
									CalcSlope(avgdx/sumup, avgdy/sumup, out recalcAng); 
									break;
								}
							}
						}
						hit = 0;
					}
				} else {
					// On a similar slope, the window's slope becomes the new reference. A gradual
					// curve therefore drifts along without producing cusps.
					sumup = hit;
					hit = 0;
					recalcAng = consAng;
				}					
			}
			
			resArray.Add(nrOfPts-1);

			// Merge the points that are too close to each other
			mergeCloseCusps(ref resArray);

			return resArray;
		}


		// Cusps that lie too close to the previous one are removed

		private void mergeCloseCusps(ref ArrayList cusps) {
			// Walking backwards keeps RemoveAt from shifting entries not yet visited. Chains
			// collapse: [0,5,10] becomes [0]. The end index itself can be dropped.
			int cuspsLength = cusps.Count;
			if(cuspsLength <= 2) return;

			for(int i=cuspsLength - 1; i>0; i--) {
				int dist = (int)cusps[i] - (int)cusps[i-1];
				if(dist<12) {
					cusps.RemoveAt(i);
				}
			}
		}

		// Given the deltax and deltay, find the slope the line makes with
		// the X axis
		private void CalcSlope(double deltax, double deltay, out double angle) {
		
			// Find the hypotenuse - distance between the start and the end
			double hypot = Math.Sqrt(deltax*deltax + deltay*deltay);

			if(hypot == 0) {
				angle = 0;
				return;
			}

			// Find the slope
			angle = Math.Acos(deltax/hypot);

			// Dependng on if it was going up or down, slope is either positive or negative
			if(deltay < 0)
				angle = -angle;
		}

		// Given two points, find the slope of the line
		private void CalcSlope(Point pt1, Point pt2, out double deltax, out double deltay, out double angle) {
			
			// Difference in x's and y's 
			deltax = pt2.X - pt1.X;
			deltay = pt2.Y - pt1.Y;

			CalcSlope(deltax, deltay, out angle);
		}
		
		private bool IsSimilarSlope(double angle1, double angle2) {

			// Differences over half a turn are taken the short way round. For example, 3.0 and
			// -3.0 differ by 6.0, which wraps to about 0.283 and counts as similar (limit 0.3927
			// rad).
			double angleDiff = angle1-angle2;
			double angleAbsDiff = Math.Abs(angleDiff);

			if(angleAbsDiff > 3.141596)
				angleAbsDiff = 6.283192 - angleAbsDiff;

			return angleAbsDiff <= 0.39269999999999994;
		}

		private int DetermineFarthestPtFromConnectLine(Point[] pts, int fromNdx, int toNdx) {
			int ptsLength = pts.Length;
			// Returns -1 for indices outside the array. On ties the earlier point wins.
			if(fromNdx<0 || fromNdx>=ptsLength) return -1;
			if(toNdx<0 || toNdx>=ptsLength) return -1;

			// A*x + B*y + C is zero on the line through both points. Its magnitude is the distance
			// scaled by the chord length, which is enough for comparing points against one line.
			double A = pts[fromNdx].Y - pts[toNdx].Y;
			double B = pts[toNdx].X - pts[fromNdx].X;
			double C = pts[fromNdx].X * pts[toNdx].Y - pts[toNdx].X * pts[fromNdx].Y;
			
			int farthestPtNdx = fromNdx;
			double farthestPtDistance = A * pts[fromNdx].X + B * pts[fromNdx].Y + C;
			if(farthestPtDistance<0) farthestPtDistance = -farthestPtDistance;
				
			for(int i=fromNdx+1; i<=toNdx; i++) {
				double newDist = A * pts[i].X + B * pts[i].Y + C;
				if(newDist<0) newDist = -newDist;
				if(newDist>farthestPtDistance) {
					farthestPtNdx = i;
					farthestPtDistance = newDist;
				}
			}

			// fromNdx and toNdx were too close to each other, no cusp info
			if(farthestPtNdx == fromNdx) farthestPtNdx = toNdx;
			return farthestPtNdx;
		}


	}


}
