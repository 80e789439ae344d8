namespace DradaZo.InkGestures
{
	/// 
	///  A pseudo-random number generator with the following properties:
	///
	///		1) It has a period length of 2.3 E 18.
	///
	///  This code is derived from a pascal routine written by
	///  Pierre L'Ecuyer.
	///
	///  Reference: P L'Ecuyer, 1988, "Communications of the ACM", v31 ,#6 742
	///             L'Ecuyer suggest that this be 1 of 2 ran. # rtns you have
	///             lying around in your program.
	///
	///

	public class Cran32
	{
		/// <summary>
		/// Each set satisfies m = a*q + r (40014*53668 + 12211 = 2147483563). This lets Next
		/// compute a*s mod m without overflowing 32 bits.
		/// </summary>
		private const int m1    = 2147483563;
		private const int a1    =      40014;
		private const int q1    =      53668;
		private const int r1    =      12211;

		private const int m2    = 2147483399;
		private const int a2    =      40692;
		private const int q2    =      52774;
		private const int r2    =       3791;

		private int seed1, seed2, curr;

		public Cran32(int s1, int s2)
		{
			Reset(s1, s2);
		}

		/// <summary>
		/// Returns the last value without advancing the generator.
		/// </summary>
		public int Curr()
		{
			return(curr);
		}

		public int Step()
		{
			return(Next());
		}

		public int Curr(int n)
		{
			return(Curr() % n);
		}

		public int Next(int n)
		{
			// Result lies in 0..n-1, so n must be positive.
			return(Next() % n);
		}

		/// 
		/// Reset the pseudo-random number generator.
		/// 
		public void Reset(int s1, int s2)
		{
			seed1 = s1;
			// A zero seed would stay zero forever, so seeds are clamped into 1..m-1.
			if (seed1 < 1)
				seed1 = 1;
			else if (seed1 >= m1)
				seed1 = m1 - 1;

			seed2 = s2;
			if (seed2 < 1)
				seed2 = 1;
			else if (seed2 >= m2)
				seed2 = m2 - 1;

			curr = seed1 - seed2;
			if (curr < 1)
				curr += m1 - 1;
		}

		/// 
		/// Generate the next pseudo-random value,
		/// in the range 1..2147483562.
		/// 
		public int Next()
		{
			int k = seed1 / q1;
			seed1 = a1 * (seed1 - k * q1) - k * r1;
			if (seed1 < 0)
				seed1 += m1;

			k = seed2 / q2;
			seed2 = a2 * (seed2 - k * q2) - k * r2;
			if (seed2 < 0)
				seed2 += m2;

			curr = seed1 - seed2;
			if (curr < 1)
				curr += m1 - 1;

			return(curr);
		}

		public int Curr(int lo, int hi)
		{
			return(lo + Curr() % (hi - lo + 1));
		}

		public int Next(int lo, int hi)
		{
			// Both ends are inclusive: Next(3, 7) yields 3 to 7.
			return(lo + Next() % (hi - lo + 1));
		}
	}
}
