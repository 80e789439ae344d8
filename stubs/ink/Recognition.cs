// Stands in for the Tablet PC handwriting and gesture recognizers: they answer what the writer meant, read from the
// file named by INK_MEANT_FILE at each recognition (first line: text, or "gesture Name"; nothing means nothing recognised).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Ink {
	public enum ApplicationGesture {
		AllGestures, NoGesture, Scratchout, Triangle, Square, Star, Check, Curlicue, DoubleCurlicue, Circle, DoubleCircle,
		SemiCircleLeft, SemiCircleRight, ChevronUp, ChevronDown, ChevronLeft, ChevronRight, ArrowUp, ArrowDown, ArrowLeft,
		ArrowRight, Up, Down, Left, Right, UpDown, DownUp, LeftRight, RightLeft, UpLeftLong, UpRightLong, DownLeftLong,
		DownRightLong, UpLeft, UpRight, DownLeft, DownRight, LeftUp, LeftDown, RightUp, RightDown, Exclamation, Tap, DoubleTap
	}

	public enum RecognitionConfidence { Strong, Intelligible, Poor }

	[Flags]
	public enum RecognitionStatus { NoError = 0, ProcessFailed = 2 }

	[Flags]
	public enum RecognitionModes { None = 0, WordMode = 1 }

	public class Gesture {
		ApplicationGesture id;
		internal Gesture(ApplicationGesture id) { this.id = id; }
		public ApplicationGesture Id { get { return id; } }
	}

	static class Meant {
		// The first line of the meaning file, trimmed; null when there is no file or the line is empty.
		internal static string Read() {
			string path = Environment.GetEnvironmentVariable("INK_MEANT_FILE");
			if (string.IsNullOrEmpty(path) || !File.Exists(path))
				return null;
			using (StreamReader r = new StreamReader(path)) {
				string line = r.ReadLine();
				line = line == null ? "" : line.Trim();
				return line.Length == 0 ? null : line;
			}
		}

		// The application gesture meant ("gesture Name"), or NoGesture.
		internal static ApplicationGesture ReadGesture() {
			string line = Read();
			if (line == null || !line.StartsWith("gesture "))
				return ApplicationGesture.NoGesture;
			try {
				return (ApplicationGesture)Enum.Parse(typeof(ApplicationGesture), line.Substring(8).Trim());
			} catch (ArgumentException) {
				return ApplicationGesture.NoGesture;
			}
		}
	}

	public class WordList {
		internal List<string> words = new List<string>();

		public void Add(string s) {
			words.Add(s);
		}
	}

	public class RecognizerContext : IDisposable {
		public Strokes Strokes;
		public WordList WordList;
		public string Factoid;
		public RecognitionModes RecognitionFlags;

		// Handwriting: the meant text, Strong when the word list holds it, Poor otherwise; with no ink, no meaning or a
		// meant gesture nothing is recognised.
		public RecognitionResult Recognize(out RecognitionStatus status) {
			string text = Meant.Read();
			if (Strokes == null || Strokes.Count == 0 || text == null || text.StartsWith("gesture ")) {
				status = RecognitionStatus.ProcessFailed;
				return null;
			}
			status = RecognitionStatus.NoError;
			bool listed = WordList != null && WordList.words.Contains(text);
			return new RecognitionResult(text, listed ? RecognitionConfidence.Strong : RecognitionConfidence.Poor);
		}

		public void Dispose() { }
	}

	public class RecognitionAlternate {
		string text;
		RecognitionConfidence confidence;

		internal RecognitionAlternate(string text, RecognitionConfidence confidence) {
			this.text = text;
			this.confidence = confidence;
		}

		public RecognitionConfidence Confidence { get { return confidence; } }

		public override string ToString() {
			return text;
		}
	}

	public class RecognitionAlternates : IEnumerable {
		internal List<RecognitionAlternate> list = new List<RecognitionAlternate>();
		public IEnumerator GetEnumerator() { return list.GetEnumerator(); }
	}

	public class RecognitionResult {
		RecognitionAlternate top;

		internal RecognitionResult(string text, RecognitionConfidence confidence) {
			top = new RecognitionAlternate(text, confidence);
		}

		public string TopString { get { return top.ToString(); } }
		public RecognitionAlternate TopAlternate { get { return top; } }

		// The one alternate there is: the meant text (the selection is the whole of it).
		public RecognitionAlternates GetAlternatesFromSelection(int selectionStart, int selectionLength) {
			RecognitionAlternates a = new RecognitionAlternates();
			a.list.Add(top);
			return a;
		}
	}
}
