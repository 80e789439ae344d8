/*
 * Keeps the on/off state of each gesture as a list of integer IDs, where an ID is a row index into
 * gestureTexts and equals the GestureEnum value cast to int. The constructor builds the name and
 * ID arrays from that table and switches everything on. Load replaces the list from stored
 * options, and Save writes it back in list order. The name-based methods map a display name to its
 * row, and IsGestureEnabled checks a GestureEnum against the list.
 */
using System;
using System.Collections;

namespace DradaZo.InkGestures
{
	/// <summary>
	/// Which gestures are switched on, with their names and descriptions for people. The set is
	/// stored through Options as semicolon separated gesture IDs; nothing stored means all on.
	/// </summary>
	public class AppOptions
	{
		/// <summary>
		/// Each value's integer is its stored ID and its row in gestureTexts. New values go at the
		/// end, with their row at the same place in the table; reordering would change what saved
		/// IDs mean.
		/// </summary>
		public enum GestureEnum
		{
			Underline,
			Italics,
			SelectWord,
			SelectRight,
			SelectLeft,
			Insert,
			Transpose,
			BulletList,
			NumberList,
			Punctuation,
			Font,
			Style,
			Paragraph,
			SingleSpace,
			DoubleSpace,
			OneAndAHalfSpace,
			Copy,
			Delete,
			Tap,
			NewParagraph,
			Cut,
			Paste,
			MoveRight,
			MoveLeft,
			Undo,
			Redo,
			Backspace,
		};

		// Display name and description of each GestureEnum value, in the enum's order.
		private static readonly string[,] gestureTexts = {
			{"Underline", "Draw a straight line under words to underline them."},
			{"Italics", "Draw a wavy line under words to make them italic."},
			{"Select word", "Draw a circle around a word to select it."},
			{"Select right", "Draw an open bracket [ before a word to start the selection there."},
			{"Select left", "Draw a close bracket ] after a word to end the selection there."},
			{"Insert", "Draw a caret ^ under the line to place the insertion point; write above the caret to insert the text."},
			{"Transpose", "Draw the transpose mark around two words to swap them."},
			{"Bullets", "Tap a dot inside the selection to make it a bulleted list."},
			{"Numbering", "Write # over the selection to make it a numbered list."},
			{"Punctuation", "Write . , ; : ! or ? in the text to insert it, or over a selected punctuation mark to replace it."},
			{"Font", "Write F over the selection to open the Font dialog."},
			{"Style", "Write S over the selection to open the Style dialog."},
			{"Paragraph", "Write P over the selection to open the Paragraph dialog."},
			{"Single spacing", "Write 1 over the selection for single line spacing."},
			{"Double spacing", "Write 2 over the selection for double line spacing."},
			{"1.5 line spacing", "Write 1.5 over the selection for one and a half line spacing."},
			{"Copy", "Write + over the selection to copy it."},
			{"Delete", "Scratch out words to delete them."},
			{"Tap", "Tap in the text to move the insertion point there."},
			{"New paragraph", "Draw down then left where a new paragraph should start."},
			{"Cut", "Draw a curlicue starting on a word to cut it."},
			{"Paste", "Draw a chevron pointing down above the line to paste there."},
			{"Move right", "Draw an arrow pointing right to move the insertion point a word right."},
			{"Move left", "Draw an arrow pointing left to move the insertion point a word left."},
			{"Undo", "Draw a semicircle from left to right to undo."},
			{"Redo", "Draw a semicircle from right to left to redo."},
			{"Backspace", "Flick left to delete the character before the flick."},
		};

		/// <summary>
		/// GestureNames[i] and GestureIDs[i] describe the same gesture, and each ID is just its
		/// index i.
		/// </summary>
		public string[] GestureNames;
		public int[] GestureIDs;
		/// <summary>
		/// Holds boxed ints. It can hold duplicates or numbers with no gesture when they come from
		/// Load or from repeated EnableGesture calls.
		/// </summary>
		public ArrayList EnabledGestureIDs = new ArrayList();

		public AppOptions()
		{
			int count = gestureTexts.GetLength(0);
			GestureNames = new string[count];
			GestureIDs = new int[count];
			for (int i = 0; i < count; i++)
			{
				GestureNames[i] = gestureTexts[i, 0];
				GestureIDs[i] = i;
			}
			// Starts with everything on, the same state Load gives when nothing is stored.
			EnableAllGestures();
		}

		public bool IsGestureEnabled(GestureEnum gesture)
		{
			// ArrayList.Contains compares with Equals, and a boxed enum never equals a boxed int,
			// so the cast is what lets this lookup match the stored entries.
			return EnabledGestureIDs.Contains((int)gesture);
		}

		public void Load()
		{
			string ids = Options.ReadEnabledGestures();
			if (ids == null)
			{
				EnableAllGestures();
				return;
			}
			// Pieces that do not parse as integers are skipped, so a stored value with no numbers
			// in it leaves every gesture off. Numbers are added as they stand, without range or
			// duplicate checks.
			ClearEnabledGestures();
			foreach (string id in ids.Split(';'))
			{
				int n;
				if (int.TryParse(id, out n))
					EnabledGestureIDs.Add(n);
			}
		}

		public void Save()
		{
			// Joining in list order means a later Load reads back the same list.
			string[] ids = new string[EnabledGestureIDs.Count];
			for (int i = 0; i < ids.Length; i++)
				ids[i] = EnabledGestureIDs[i].ToString();
			Options.SaveEnabledGestures(String.Join(";", ids));
		}

		public string GetGestureDescription(string name)
		{
			// Looks a gesture up by its display name. An unknown name gets an empty description.
			int i = Array.IndexOf(GestureNames, name);
			return i < 0 ? "" : gestureTexts[i, 1];
		}

		public void EnableGesture(string name)
		{
			// Unknown names are ignored. A name enabled twice is added twice; IsGestureEnabled
			// still works, but Save writes the ID twice.
			int i = Array.IndexOf(GestureNames, name);
			if (i >= 0)
				EnabledGestureIDs.Add(GestureIDs[i]);
		}

		public void ClearEnabledGestures()
		{
			EnabledGestureIDs.Clear();
		}

		public void EnableAllGestures()
		{
			// Clearing first keeps the list free of duplicates.
			EnabledGestureIDs.Clear();
			EnabledGestureIDs.AddRange(GestureIDs);
		}
	}
}
