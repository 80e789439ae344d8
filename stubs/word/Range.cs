// Stands in for Word: the document's text with per-character formatting, its layout, Range and Selection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

namespace Microsoft.Office.Interop.Word
{
    public enum WdUnits { wdCharacter = 1, wdWord = 2, wdSentence = 3, wdParagraph = 4, wdLine = 5, wdStory = 6 }
    public enum WdCollapseDirection { wdCollapseEnd = 0, wdCollapseStart = 1 }
    public enum WdUnderline { wdUnderlineNone = 0, wdUnderlineSingle = 1, wdUnderlineWords = 2, wdUnderlineDouble = 3, wdUnderlineDotted = 4, wdUnderlineThick = 6, wdUnderlineWavy = 11 }
    public enum WdLineSpacing { wdLineSpaceSingle = 0, wdLineSpace1pt5 = 1, wdLineSpaceDouble = 2 }
    public enum WdSelectionType { wdNoSelection = 0, wdSelectionIP = 1, wdSelectionNormal = 2 }
    public enum WdConstants { wdUndefined = 9999999, wdToggle = 9999998 }

    // One character's formatting; List (0 none, 1 bullet, 2 number) and Spacing are the paragraph's, on each of its characters.
    internal struct Fmt { public bool B, I; public WdUnderline U; public float Size; public string Name; public int List; public WdLineSpacing Spacing; }

    public partial class Document
    {
        // The grid the panes draw: cell width, line height and margins in pixels, and the page width in columns.
        internal const int CW = 8, LH = 16, MX = 20, MY = 10, COLS = 80;
        internal class Line { public int Start, End, Y, H, Indent; public string Prefix; }

        internal StringBuilder text = new StringBuilder();
        internal List<Fmt> fmt = new List<Fmt>();
        List<WeakReference> ranges = new List<WeakReference>();
        int pruneAt = 64;
        List<Line> lines;

        internal int Length => text.Length;

        internal void Track(Range r)
        {
            if (ranges.Count >= pruneAt) { ranges.RemoveAll(w => !w.IsAlive); pruneAt = ranges.Count * 2 + 64; }
            ranges.Add(new WeakReference(r));
        }

        // Replaces [s, e) with t (the final paragraph mark always stays); ranges move as Word's do. Returns t's length, at its start.
        internal int Replace(int s, int e, string t, out int at)
        {
            t = (t ?? "").Replace("\r\n", "\r").Replace('\n', '\r');
            e = Math.Max(0, Math.Min(e, text.Length - 1)); s = at = Math.Max(0, Math.Min(s, e));
            Keep();
            Fmt f = fmt[s > 0 && text[s - 1] != '\r' ? s - 1 : s], p = fmt[s];
            f.List = p.List; f.Spacing = p.Spacing;
            text.Remove(s, e - s).Insert(s, t);
            fmt.RemoveRange(s, e - s);
            for (int i = 0; i < t.Length; i++) fmt.Insert(s, f);
            int d = t.Length - (e - s);
            foreach (WeakReference w in ranges)
            {
                Range r = w.Target as Range;
                if (r == null) continue;
                int a = r.start < s ? r.start : r.start >= e ? r.start + d : s;
                int b = r.end <= s ? r.end : r.end >= e ? r.end + d : s + t.Length;
                r.start = a; r.end = Math.Max(a, b);
            }
            Touch();
            return t.Length;
        }

        // Undo and Redo: each change keeps the text and formatting it changed from.
        List<KeyValuePair<string, Fmt[]>> undo = new List<KeyValuePair<string, Fmt[]>>(), redo = new List<KeyValuePair<string, Fmt[]>>();

        internal void Keep() { undo.Add(new KeyValuePair<string, Fmt[]>(text.ToString(), fmt.ToArray())); redo.Clear(); }

        public bool Undo(ref object Times) => Back(undo, redo, Microsoft.Office.Interop.Word.Range.Arg(Times, 1));
        public bool Redo(ref object Times) => Back(redo, undo, Microsoft.Office.Interop.Word.Range.Arg(Times, 1));

        bool Back(List<KeyValuePair<string, Fmt[]>> from, List<KeyValuePair<string, Fmt[]>> to, int times)
        {
            int n = 0;
            for (; n < times && from.Count > 0; n++)
            {
                to.Add(new KeyValuePair<string, Fmt[]>(text.ToString(), fmt.ToArray()));
                KeyValuePair<string, Fmt[]> k = from[from.Count - 1];
                from.RemoveAt(from.Count - 1);
                text.Clear().Append(k.Key); fmt.Clear(); fmt.AddRange(k.Value);
            }
            foreach (WeakReference w in ranges) { Range r = w.Target as Range; if (r != null) { r.start = Math.Min(r.start, Length); r.end = Math.Min(Math.Max(r.start, r.end), Length); } }
            if (n > 0) Touch();
            return n > 0;
        }

        internal void Touch()
        {
            lines = null; Saved = false;
            if (window != null) window.form.Repaint();
        }

        // The common value of a property over [s, e) (the character at s for an empty range), or null when mixed.
        internal object Get(int s, int e, Func<Fmt, object> get)
        {
            s = Math.Min(s, text.Length - 1); e = Math.Min(Math.Max(e, s + 1), text.Length);
            object v = get(fmt[s]);
            for (int i = s + 1; i < e; i++) if (!Equals(get(fmt[i]), v)) return null;
            return v;
        }

        internal void Set(int s, int e, Func<Fmt, Fmt> set)
        {
            Keep();
            for (int i = s; i < Math.Min(e, text.Length); i++) fmt[i] = set(fmt[i]);
            Touch();
        }

        // Unit boundaries, 0 first and Length last. A word is letters/digits (or one other mark) with its trailing spaces.
        internal List<int> Bounds(WdUnits u)
        {
            string t = text.ToString();
            int n = t.Length;
            List<int> b = new List<int>();
            if (u == WdUnits.wdStory) b.Add(0);
            else for (int i = 0; i < n; )
            {
                b.Add(i);
                int j = i + 1;
                if (u == WdUnits.wdParagraph) j = t.IndexOf('\r', i) + 1;
                else if (u == WdUnits.wdSentence)
                {
                    while (j < n && t[j - 1] != '\r' && !(".!?".IndexOf(t[j - 1]) >= 0 && t[j] == ' ')) j++;
                    if (t[j - 1] != '\r') while (j < n && t[j] == ' ') j++;
                }
                else if (u == WdUnits.wdWord && t[i] != '\r')
                {
                    if (IsWordChar(t[i])) while (j < n && IsWordChar(t[j])) j++;
                    while (j < n && t[j] == ' ') j++;
                }
                i = j;
            }
            b.Add(n);
            return b;
        }

        static bool IsWordChar(char c) => char.IsLetterOrDigit(c) || c == '\'' || c == '_';

        internal int UnitStart(WdUnits u, int p) { List<int> b = Bounds(u); return b[Math.Max(0, b.FindLastIndex(x => x <= p))]; }

        internal int UnitEnd(WdUnits u, int p) { List<int> b = Bounds(u); int k = b.FindIndex(x => x > p); return k < 0 ? Length : b[k]; }

        // Moves p by count units (negative: back); moved tells how many were made.
        internal int Step(WdUnits u, int p, int count, out int moved)
        {
            List<int> b = Bounds(u);
            moved = 0;
            for (; count > 0; count--, moved++) { int k = b.FindIndex(x => x > p); if (k < 0) break; p = b[k]; }
            for (; count < 0; count++, moved--) { int k = b.FindLastIndex(x => x < p); if (k < 0) break; p = b[k]; }
            return p;
        }

        // Lines of the fixed-pitch grid: paragraphs wrapped at COLS columns, lists indented, spacing making taller lines.
        internal List<Line> Lines
        {
            get
            {
                if (lines != null) return lines;
                lines = new List<Line>();
                string t = text.ToString();
                int y = MY, num = 0;
                for (int p = 0; p < t.Length; )
                {
                    int pe = t.IndexOf('\r', p);
                    Fmt f = fmt[pe];
                    int ind = f.List != 0 ? 4 : 0, avail = COLS - ind, s = p;
                    num = f.List == 2 ? num + 1 : 0;
                    int h = f.Spacing == WdLineSpacing.wdLineSpaceDouble ? 2 * LH : f.Spacing == WdLineSpacing.wdLineSpace1pt5 ? 3 * LH / 2 : LH;
                    do
                    {
                        int e = pe + 1;
                        if (pe - s > avail) { int b = t.LastIndexOf(' ', s + avail - 1, avail); e = b >= s ? b + 1 : s + avail; }
                        string prefix = s == p && f.List != 0 ? (f.List == 1 ? "\u2022" : num + ".") : null;
                        lines.Add(new Line { Start = s, End = e, Y = y, H = h, Indent = ind, Prefix = prefix });
                        y += h; s = e;
                    } while (s <= pe);
                    p = pe + 1;
                }
                return lines;
            }
        }

        internal int DocHeight { get { Line L = Lines[Lines.Count - 1]; return L.Y + L.H + MY; } }
        internal int DocWidth => 2 * MX + COLS * CW;

        Line LineOf(int i) { foreach (Line L in Lines) if (i < L.End) return L; return Lines[Lines.Count - 1]; }

        // Where [s, e) is drawn, in document pixels (an empty range: its caret, width 0).
        internal Rectangle Rect(int s, int e)
        {
            if (e <= s) { Line L = LineOf(s); return new Rectangle(MX + (L.Indent + s - L.Start) * CW, L.Y, 0, LH); }
            Rectangle r = Rectangle.Empty;
            foreach (Line L in Lines)
                if (L.End > s && L.Start < e)
                {
                    int a = Math.Max(s, L.Start), b = Math.Min(e, L.End);
                    Rectangle c = new Rectangle(MX + (L.Indent + a - L.Start) * CW, L.Y, (b - a) * CW, LH);
                    r = r.IsEmpty ? c : Rectangle.Union(r, c);
                }
            return r;
        }

        // The character under a document pixel (caret: the nearest gap instead), clamped to its line.
        internal int CharAt(int x, int y, bool caret)
        {
            Line L = Lines.Find(l => y < l.Y + l.H) ?? Lines[Lines.Count - 1];
            double c = (x - MX) / (double)CW - L.Indent;
            int col = (int)Math.Floor(caret ? c + 0.5 : c);
            return L.Start + Math.Max(0, Math.Min(col, L.End - L.Start - 1));
        }
    }

    public class Range
    {
        internal Document doc;
        internal int start, end;

        internal Range(Document doc, int s, int e)
        {
            this.doc = doc;
            start = Math.Max(0, Math.Min(s, doc.Length)); end = Math.Max(start, Math.Min(e, doc.Length));
            doc.Track(this);
        }

        internal static int Arg(object o, int def) => o == null || o is Missing ? def : Convert.ToInt32(o);
        static WdUnits Unit(object o, WdUnits def) => (WdUnits)Arg(o, (int)def);

        internal virtual void Moved() { }

        internal void Put(int s, int e)
        {
            start = Math.Max(0, Math.Min(s, doc.Length)); end = Math.Max(start, Math.Min(e, doc.Length));
            Moved();
        }

        public Document Document => doc;
        public int Start { get { return start; } set { Put(value, Math.Max(value, end)); } }
        public int End { get { return end; } set { Put(Math.Min(start, value), value); } }

        public string Text
        {
            get { return doc.text.ToString(start, end - start); }
            set { int at, n = doc.Replace(start, end, value, out at); Put(at, at + n); }
        }

        // -1 all true, 0 all false, 9999999 mixed; setting 9999998 toggles.
        public int Bold { get { return GetFlag(f => f.B); } set { SetFlag(value, f => f.B, (f, b) => { f.B = b; return f; }); } }
        public int Italic { get { return GetFlag(f => f.I); } set { SetFlag(value, f => f.I, (f, b) => { f.I = b; return f; }); } }

        int GetFlag(Func<Fmt, bool> g) { object v = doc.Get(start, end, f => g(f)); return v == null ? 9999999 : (bool)v ? -1 : 0; }

        void SetFlag(int v, Func<Fmt, bool> g, Func<Fmt, bool, Fmt> s)
        {
            bool on = v == 9999998 ? GetFlag(g) != -1 : v != 0;
            doc.Set(start, end, f => s(f, on));
        }

        public WdUnderline Underline
        {
            get { object v = doc.Get(start, end, f => f.U); return v == null ? (WdUnderline)9999999 : (WdUnderline)v; }
            set { doc.Set(start, end, f => { f.U = value; return f; }); }
        }

        public Font Font => new Font(this);
        public Words Words => new Words(Units(WdUnits.wdWord));
        public Characters Characters => new Characters(Units(WdUnits.wdCharacter));
        public ListFormat ListFormat => new ListFormat(this);
        public ParagraphFormat ParagraphFormat => new ParagraphFormat(this);

        // Whole units touching the range (the one at Start for an empty range).
        internal List<Range> Units(WdUnits u)
        {
            List<Range> l = new List<Range>();
            List<int> b = doc.Bounds(u);
            for (int k = 0; k + 1 < b.Count; k++)
                if (b[k + 1] > start && b[k] < Math.Max(end, start + 1)) l.Add(new Range(doc, b[k], b[k + 1]));
            return l;
        }

        // The paragraphs the range touches.
        internal int ParaStart => doc.UnitStart(WdUnits.wdParagraph, start);
        internal int ParaEnd => doc.UnitEnd(WdUnits.wdParagraph, Math.Max(start, end - 1));

        public void SetRange(int Start, int End) { Put(Start, End); }
        public void Select() { if (doc.window != null) doc.window.Selection.SetRange(start, end); }
        public void Collapse(ref object Direction) { if (Arg(Direction, 1) == 0) Put(end, end); else Put(start, start); }

        public int Expand(ref object Unit)
        {
            WdUnits u = Range.Unit(Unit, WdUnits.wdWord);
            int old = end - start;
            Put(doc.UnitStart(u, start), doc.UnitEnd(u, end > start ? end - 1 : start));
            return end - start - old;
        }

        public int Move(ref object Unit, ref object Count)
        {
            int m, c = Arg(Count, 1), p = doc.Step(Range.Unit(Unit, WdUnits.wdCharacter), c > 0 ? end : start, c, out m);
            Put(p, p);
            return m;
        }

        public int MoveStart(ref object Unit, ref object Count)
        {
            int m, p = doc.Step(Range.Unit(Unit, WdUnits.wdCharacter), start, Arg(Count, 1), out m);
            Put(p, Math.Max(p, end));
            return m;
        }

        public int MoveEnd(ref object Unit, ref object Count)
        {
            int m, p = doc.Step(Range.Unit(Unit, WdUnits.wdCharacter), end, Arg(Count, 1), out m);
            Put(Math.Min(start, p), p);
            return m;
        }

        // A range: deletes it (1). Empty: deletes Count units after it (before it when negative).
        public int Delete(ref object Unit, ref object Count)
        {
            int at, m = 1;
            if (start == end)
            {
                int p = doc.Step(Range.Unit(Unit, WdUnits.wdCharacter), start, Arg(Count, 1), out m);
                if (m == 0) return 0;
                doc.Replace(Math.Min(p, start), Math.Max(p, start), "", out at);
            }
            else doc.Replace(start, end, "", out at);
            Put(at, at);
            return Math.Abs(m);
        }

        public void InsertBefore(string Text) { int at, e = end, n = doc.Replace(start, start, Text, out at); Put(at, e + n); }
        public void InsertAfter(string Text) { int at, s = start, n = doc.Replace(end, end, Text, out at); Put(s, at + n); }

        public void Copy() { string t = Text; if (t.Length > 0) Clipboard.SetText(t.Replace("\r", Environment.NewLine)); }
        public void Cut() { object m = Missing.Value; Copy(); if (start < end) Delete(ref m, ref m); }

        internal void ToggleList(int kind)
        {
            int s = ParaStart, e = ParaEnd;
            bool all = Equals(doc.Get(s, e, f => f.List), kind);
            doc.Set(s, e, f => { f.List = all ? 0 : kind; return f; });
        }
    }

    public class Selection : Range
    {
        Window win;

        internal Selection(Window win) : base(win.Document, 0, 0) { this.win = win; }

        internal override void Moved() { if (win.form != null) win.form.Repaint(); }

        public Range Range => new Range(doc, start, end);
        public WdSelectionType Type => start == end ? WdSelectionType.wdSelectionIP : WdSelectionType.wdSelectionNormal;
        public void TypeText(string Text) { int at, n = doc.Replace(start, end, Text, out at); Put(at + n, at + n); }
        public void Paste() { if (Clipboard.ContainsText()) TypeText(Clipboard.GetText()); }
    }

    public class Font
    {
        Range r;
        internal Font(Range r) { this.r = r; }
        public int Bold { get { return r.Bold; } set { r.Bold = value; } }
        public int Italic { get { return r.Italic; } set { r.Italic = value; } }
        public WdUnderline Underline { get { return r.Underline; } set { r.Underline = value; } }

        public float Size
        {
            get { object v = r.doc.Get(r.start, r.end, f => f.Size); return v == null ? 9999999f : (float)v; }
            set { r.doc.Set(r.start, r.end, f => { f.Size = value; return f; }); }
        }

        public string Name
        {
            get { return (string)r.doc.Get(r.start, r.end, f => f.Name) ?? ""; }
            set { r.doc.Set(r.start, r.end, f => { f.Name = value; return f; }); }
        }
    }

    public class Words : IEnumerable
    {
        List<Range> items;
        internal Words(List<Range> items) { this.items = items; }
        public int Count => items.Count;
        public Range First => items[0];
        public Range Last => items[items.Count - 1];
        public Range Item(int Index) => items[Index - 1];
        [IndexerName("_Item")] public Range this[int Index] => items[Index - 1];
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class Characters : Words
    {
        internal Characters(List<Range> items) : base(items) { }
    }

    public class ListFormat
    {
        Range r;
        internal ListFormat(Range r) { this.r = r; }
        // Bullets (numbers) on the range's paragraphs; off again when they all have them already.
        public void ApplyBulletDefault(ref object DefaultListBehavior) { r.ToggleList(1); }
        public void ApplyNumberDefault(ref object DefaultListBehavior) { r.ToggleList(2); }
    }

    public class ParagraphFormat
    {
        Range r;
        internal ParagraphFormat(Range r) { this.r = r; }

        public WdLineSpacing LineSpacingRule
        {
            get { object v = r.doc.Get(r.ParaStart, r.ParaEnd, f => f.Spacing); return v == null ? (WdLineSpacing)9999999 : (WdLineSpacing)v; }
            set { r.doc.Set(r.ParaStart, r.ParaEnd, f => { f.Spacing = value; return f; }); }
        }
    }
}
