/*
 * Builds and checks 25-character keys derived from two strings, cid and eid. LocalGenerate draws
 * from one Cran32 stream, seeded with fixed constants, in a fixed order. First, each char of cid
 * and then of the lowercased eid becomes two safe_char letters. Next, the number of random letters
 * chosen by NumWildCardBytes is appended. Last, a permutation from the same stream shuffles the
 * string before it is cut to 25 chars and given cid's first 4 chars. Checking regenerates the key
 * and compares, so any change to this pipeline stops earlier keys from matching; Generate and
 * Authenticate add and remove the dashed 5x5 form.
 */
using System;
using System.Collections.Generic;

namespace DradaZo.InkGestures
{
	/// <summary>
	/// Summary description for BryKey.
	/// </summary>
	public class BryKey
	{
		/// <summary>
		/// Keeps the low 6 bits of the random byte, an offset of 0..63 that EncryptBytes adds to
		/// each nibble.
		/// </summary>
		private const byte TWOP6_MASK = 0x3F;
		private const int MIN_NUM_WILDCARDS = 3;
		private const int MAX_NUM_WILDCARDS = 7;
		private const int KEY_LEN = 25;
		private const int NUM_SAFE_CHARS = 36;

		public BryKey()
		{
		}
        /// <summary>
        /// Index 0..35 maps to digits then capital letters, so every key char is a digit or A..Z.
        /// </summary>
        public static char[] safe_char =
                        new char[NUM_SAFE_CHARS]
        {
        '0', '1', '2', '3', '4', '5', '6', '7', '8', '9',
       'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J',
       'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T',
       'U', 'V', 'W', 'X', 'Y', 'Z'
        };

		/// <summary>
		/// Seeds for the stream in LocalGenerate; aux_private_key also seeds NumWildCardBytes.
		/// Changing either changes every key.
		/// </summary>
		private const int private_key = 0x23124757;
		private const int aux_private_key = 0x00001BC9;

		/// <summary>
		/// Sets perms[i] = i + Next() % (n - i), so each entry lies in i..n-1; NumWildCardBytes
		/// keeps n &gt;= k, so every index is valid.
		/// </summary>
		private void MakePerms (Cran32 rg, int n, ref int[] perms, int k)
		{
			for (int i=0; i < k; i++)
			{
				perms[i] = rg.Next(i, n-1);		
			}
		}

		/// <summary>
		/// Swaps s[i] with s[perm[i]] for each i; since perm[i] &gt;= i, removing at z never shifts
		/// position i, and when z equals i the four edits leave the string unchanged.
		/// </summary>
		private void Shuffle (ref String s, int[] perm, int k)
		{
			for (int i=0; i < k; i++)
			{
				int z = perm[i];
				char tmp = s[z];
				s = s.Remove(z, 1);
				s = s.Insert(z, s[i].ToString());
				s = s.Remove(i, 1);
				s = s.Insert(i, tmp.ToString());
			}
		}


		/// <summary>
		/// Uses only the low 8 bits of each char and takes one value from crg per char, so the
		/// caller's later draws depend on how many chars were encoded.
		/// </summary>
		public static void EncryptBytes(out String text, String bytes, int n, Cran32 crg)
		{
			text = "";
			for (int i=0; i < bytes.Length; i++) 
			{
				char c = bytes[i]; // next byte
				byte byt = (byte)c; // as a byte 
				byte rndbyt = (byte)((crg.Next()) & 0x000000ff); // next psuedo-random byte
				byt = (byte)(byt^rndbyt); // bit 0 of snd nibble not yet set

				// Set the root 2 letters that this char is represented by

				byte upper_bits = (byte)(rndbyt & TWOP6_MASK) ;
				// Example: with byt 0x5C and offset 40, the high nibble gives 5 + 40 = 45, reduced
				// to 9, letter '9'; the low nibble gives 12 + 40 = 52, reduced to 16, letter 'G'.
				byte lower_bits = (byte)((byt & 0x000000f0) >> 4);
				lower_bits += upper_bits;               // (but with massage factor)
				// The sum is at most 15 + 63 = 78, so this loop runs at most twice.
				while (lower_bits >= NUM_SAFE_CHARS)
				{
					lower_bits -= NUM_SAFE_CHARS;  // if power-of-2 < NUM_SAFE_CHARS
				}
				char cFirstLetter = safe_char[lower_bits];
				text =  String.Concat(text, cFirstLetter.ToString());	
				
				lower_bits = (byte)(byt & 0x0000000f);
				lower_bits += upper_bits;  // (but with massage factor)
				while (lower_bits >= NUM_SAFE_CHARS)
				{
					lower_bits -= NUM_SAFE_CHARS;
				}
				char cSndLetter = safe_char[lower_bits];
				text = String.Concat(text, cSndLetter.ToString());	


			}
		}



		/// <summary>
		/// Only the set of chars counts, not their order, so anagrams give the same number; an
		/// empty string gives 0.
		/// </summary>
		public static uint TurnIntoNumber(String s)
		{
			uint sum = 0;
			int slen = s.Length;
			for (int i=0; i < slen; i++)
			{
				sum += s[i];                  // Introduce chars
			}
			return sum;
		}




		/// <summary>
		/// Draws 3..7 from a stream seeded by the char sums. If that would give fewer than 25
		/// chars, the count is raised to make exactly 25: cid of 4 chars and eid of 6 give 20
		/// encoded chars, so a draw of 3 becomes 5.
		/// </summary>
		public int NumWildCardBytes(String cid, String eid)
		{
			uint sum = TurnIntoNumber(cid) + TurnIntoNumber(eid);
			Cran32 c = new Cran32((int)sum,aux_private_key);
			c.Next();
			c.Next();
			c.Next();

			// Find out how many random letters go in the result (3 .. 7)
			int rnd = c.Next(MIN_NUM_WILDCARDS, MAX_NUM_WILDCARDS);
			int lenCid = cid.Length;
			int lenEid = eid.Length;
			if ((rnd + (lenCid + lenEid)*2) < KEY_LEN)
			{
				rnd = KEY_LEN - (lenCid + lenEid)*2; // Must have 25 chars -pad w/rnd
			}


			return rnd;
		}




		/// <summary>
		/// cid needs at least 4 chars, since its first four are copied by index. eid is lowercased
		/// before seeding and encoding, so its case never changes the key.
		/// </summary>
		public void LocalGenerate(out String key, String cid, String eidIn)
		{
			key = "";
			int lenCid = cid.Length;
			int lenEid = eidIn.Length;
			String eid = eidIn.ToLower();
			int rnd = NumWildCardBytes(cid, eid);
			int numBytes = rnd + (lenCid + lenEid)*2; // At most 25 chars

			String pre_key;

			// The draws run in order: cid, eid, three discarded values, wildcards, then the
			// permutation. Reordering them changes every key.
			Cran32 cryptObj = new Cran32(private_key, aux_private_key);

			int idx = 0;
			String strPortion;
			EncryptBytes(out strPortion, cid, lenCid, cryptObj);
			idx += lenCid*2;
			pre_key = strPortion;
			EncryptBytes(out strPortion, eid, lenEid, cryptObj);
			idx += lenEid*2;
			pre_key += strPortion;
			cryptObj.Next();
			cryptObj.Next();
			cryptObj.Next();		
			for (int z = 0; z < rnd; z++)
			{
				char rndchar = safe_char[cryptObj.Next(NUM_SAFE_CHARS)];
				pre_key += rndchar.ToString();
				idx++;
			}
			// Iterate through the bytes, padding with random ones as necessary.
			// Transform each to 2.

			// Put key through permutation
			int[] perms = new int[KEY_LEN];
			// n is the full length, so the shuffle can move chars from beyond position 24 into the
			// kept part before the cut.
			MakePerms(cryptObj, numBytes, ref perms, KEY_LEN);
			Shuffle(ref pre_key, perms, KEY_LEN);
			key = pre_key;


			// pre_key has at least 25 chars here; at exactly 25 nothing is removed.
			key = key.Remove(KEY_LEN, key.Length - KEY_LEN); // remove > 25 chars
			// But first 4 chars are reliably the first 4 chars of the CID. Replace this.
			String first4 = cid[0].ToString() + cid[1].ToString() + cid[2].ToString() + cid[3].ToString();
			key = key.Remove(0, 4);
			key = first4 + key;

			// Must match CID in first 4 chars and must have
			//  a total of 25 characters. Done by the above code.
		}


		public bool LocalAuthenticate(String test_key, String cid, String eid)
		{ // test_key = 25 chars

			String key;
			LocalGenerate(out key, cid, eid);

			return (test_key.CompareTo(key) == 0);
		}

		/// <summary>
		/// Needs at least 25 chars and yields 29: groups at 0..4, 5..9, 10..14, 15..19 and 20..24
		/// joined by '-'.
		/// </summary>
		public void FormatKey(out String fmtted_key, String key)
		{

			fmtted_key = "";
			fmtted_key = String.Concat(fmtted_key, key[0].ToString());
			fmtted_key = String.Concat(fmtted_key, key[1].ToString());
			fmtted_key = String.Concat(fmtted_key, key[2].ToString());
			fmtted_key = String.Concat(fmtted_key, key[3].ToString());
			fmtted_key = String.Concat(fmtted_key, key[4].ToString());
			fmtted_key += "-";

			fmtted_key = String.Concat(fmtted_key, key[5].ToString());
			fmtted_key = String.Concat(fmtted_key, key[6].ToString());
			fmtted_key = String.Concat(fmtted_key, key[7].ToString());
			fmtted_key = String.Concat(fmtted_key, key[8].ToString());
			fmtted_key = String.Concat(fmtted_key, key[9].ToString());
			fmtted_key += "-";

			fmtted_key = String.Concat(fmtted_key, key[10].ToString());
			fmtted_key = String.Concat(fmtted_key, key[11].ToString());
			fmtted_key = String.Concat(fmtted_key, key[12].ToString());
			fmtted_key = String.Concat(fmtted_key, key[13].ToString());
			fmtted_key = String.Concat(fmtted_key, key[14].ToString());
			fmtted_key += "-";

			fmtted_key = String.Concat(fmtted_key, key[15].ToString());
			fmtted_key = String.Concat(fmtted_key, key[16].ToString());
			fmtted_key = String.Concat(fmtted_key, key[17].ToString());
			fmtted_key = String.Concat(fmtted_key, key[18].ToString());
			fmtted_key = String.Concat(fmtted_key, key[19].ToString());
			fmtted_key += "-";

			fmtted_key = String.Concat(fmtted_key, key[20].ToString());
			fmtted_key = String.Concat(fmtted_key, key[21].ToString());
			fmtted_key = String.Concat(fmtted_key, key[22].ToString());
			fmtted_key = String.Concat(fmtted_key, key[23].ToString());
			fmtted_key = String.Concat(fmtted_key, key[24].ToString());
		}

		/// <summary>
		/// Skips positions 5, 11, 17 and 23 without checking that they hold '-'; input shorter than
		/// 29 chars throws IndexOutOfRangeException.
		/// </summary>
		public void StripFormatting(out String key, String fmtted_key)
		{
			key = "";
			key = String.Concat(key, fmtted_key[0].ToString());
			key = String.Concat(key, fmtted_key[1].ToString());
			key = String.Concat(key, fmtted_key[2].ToString());
			key = String.Concat(key, fmtted_key[3].ToString());
			key = String.Concat(key, fmtted_key[4].ToString());

			key = String.Concat(key, fmtted_key[6].ToString());
			key = String.Concat(key, fmtted_key[7].ToString());
			key = String.Concat(key, fmtted_key[8].ToString());
			key = String.Concat(key, fmtted_key[9].ToString());
			key = String.Concat(key, fmtted_key[10].ToString());

			key = String.Concat(key, fmtted_key[12].ToString());
			key = String.Concat(key, fmtted_key[13].ToString());
			key = String.Concat(key, fmtted_key[14].ToString());
			key = String.Concat(key, fmtted_key[15].ToString());
			key = String.Concat(key, fmtted_key[16].ToString());

			key = String.Concat(key, fmtted_key[18].ToString());
			key = String.Concat(key, fmtted_key[19].ToString());
			key = String.Concat(key, fmtted_key[20].ToString());
			key = String.Concat(key, fmtted_key[21].ToString());
			key = String.Concat(key, fmtted_key[22].ToString());

			key = String.Concat(key, fmtted_key[24].ToString());
			key = String.Concat(key, fmtted_key[25].ToString());
			key = String.Concat(key, fmtted_key[26].ToString());
			key = String.Concat(key, fmtted_key[27].ToString());
			key = String.Concat(key, fmtted_key[28].ToString());
		}


		public void Generate(out String fmtted_key, String cid, String eid)
		{
			String key;
			LocalGenerate(out key, cid, eid);
			FormatKey(out fmtted_key, key);
		}


		public bool Authenticate(String fmtted_key, String cid, String eid)
		{
			String key;
			StripFormatting(out key, fmtted_key);
			return LocalAuthenticate(key, cid, eid);
		}

	}
}
