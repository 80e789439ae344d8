// Stands in for Word: a document window's main form (menus, command bar docks, toolbars) and its document panes.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Win32Stub;

namespace Microsoft.Office.Interop.Word
{
    // Class "OpusApp", titled "<document> - Microsoft Word"; inside: MsoCommandBarDock docks (toolbars in MsoDockTop)
    // and _WwF > _WwB > the _WwG pane(s), each with a vertical and a horizontal ScrollBar.
    internal class WordForm : Form
    {
        internal bool closed;
        Window win;
        MenuStrip menu = new MenuStrip();
        Panel dockTop, body;
        static int opened;

        internal WordForm(Window win)
        {
            this.win = win;
            Text = win.Document.Name + " - Microsoft Word";
            StartPosition = FormStartPosition.Manual;
            Location = new Point(30 * (opened % 6), 30 * (opened++ % 6));
            Size = new Size(820, 640);
            WindowSystem.SetClassName(this, "OpusApp");
            Panel frame = Box("_WwF", "", DockStyle.Fill);
            body = Box("_WwB", win.Document.Name, DockStyle.Fill);
            body.Resize += (s, e) => Arrange();
            frame.Controls.Add(body);
            Controls.Add(frame);
            Controls.Add(Box("MsoCommandBarDock", "MsoDockBottom", DockStyle.Bottom));
            Controls.Add(Box("MsoCommandBarDock", "MsoDockRight", DockStyle.Right));
            Controls.Add(Box("MsoCommandBarDock", "MsoDockLeft", DockStyle.Left));
            Controls.Add(dockTop = Box("MsoCommandBarDock", "MsoDockTop", DockStyle.Top));
            List<CommandBar> bars = win.app.CommandBars.bars;
            for (int i = bars.Count - 1; i >= 0; i--) if (bars[i].toolbar) dockTop.Controls.Add(new BarWindow(bars[i]));
            Controls.Add(menu);
            MainMenuStrip = menu;
            win.app.CommandBars.Changed += Refill;
            Refill(null, null);
            Activated += (s, e) => win.app.SetActive(win);
            FormClosing += (s, e) => { if (!closed && !win.Document.TryClose(true)) e.Cancel = true; };
        }

        protected override void Dispose(bool disposing)
        {
            win.app.CommandBars.Changed -= Refill;
            base.Dispose(disposing);
        }

        static Panel Box(string className, string title, DockStyle dock)
        {
            Panel p = new Panel { Text = title, Dock = dock, Width = 0, Height = 0 };
            WindowSystem.SetClassName(p, className);
            return p;
        }

        // Menus from the command bars Insert, Tools and Help (an entry clicks its control), with File and Window.
        void Refill(object sender, EventArgs e)
        {
            if (IsDisposed) return;
            CommandBars bars = win.app.CommandBars;
            int h = 0;
            foreach (Control c in dockTop.Controls) if (((BarWindow)c).Visible) h += c.Height;
            dockTop.Height = h;
            menu.Items.Clear();
            ToolStripMenuItem file = new ToolStripMenuItem("&File");
            file.DropDownItems.Add(Item("&New", true, false, () => { object m = Missing.Value; win.app.Documents.Add(ref m, ref m, ref m, ref m); }));
            file.DropDownItems.Add(Item("&Close", true, false, Close));
            file.DropDownItems.Add(Item("E&xit", true, false, () => { foreach (Document d in win.app.docs.ToArray()) if (!d.TryClose(false)) break; }));
            ToolStripMenuItem window = new ToolStripMenuItem("&Window");
            window.DropDownItems.Add(Item(win.Split ? "Remove &Split" : "&Split", true, false, () => win.Split = !win.Split));
            menu.Items.AddRange(new ToolStripItem[] { file, Menu(bars["Insert"]), Menu(bars["Tools"]), window, Menu(bars["Help"]) });
        }

        ToolStripMenuItem Menu(CommandBar bar)
        {
            ToolStripMenuItem m = new ToolStripMenuItem(bar.Name);
            foreach (CommandBarControl c in bar.list)
                if (c.visible) m.DropDownItems.Add(Item(c.Caption, c.enabled, c.state == MsoButtonState.msoButtonDown, c.DoClick));
            return m;
        }

        // The action runs once the menu has closed.
        ToolStripMenuItem Item(string text, bool enabled, bool check, Action act)
        {
            ToolStripMenuItem it = new ToolStripMenuItem(text) { Enabled = enabled, Checked = check };
            it.Click += (s, e) => BeginInvoke(new MethodInvoker(act));
            return it;
        }

        internal Pane AddPane()
        {
            Pane p = new Pane(win);
            p.view = new PaneView(p, body);
            win.panes.Add(p);
            Arrange();
            return p;
        }

        internal void SetSplit(bool on)
        {
            if (on == win.panes.Count > 1) return;
            if (on) AddPane();
            else
            {
                Pane p = win.panes[1];
                win.panes.Remove(p);
                if (win.active == p) win.active = win.panes[0];
                p.view.vbar.Dispose(); p.view.hbar.Dispose(); p.view.Dispose();
                Arrange();
            }
            win.app.CommandBars.Change(false);
        }

        // Panes one above the other, each with its scroll bars right and below.
        void Arrange()
        {
            const int sb = 16;
            int n = win.panes.Count, w = body.ClientSize.Width, h = body.ClientSize.Height / Math.Max(n, 1);
            for (int k = 0; k < n; k++)
            {
                PaneView v = win.panes[k].view;
                v.SetBounds(0, k * h, Math.Max(w - sb, 1), Math.Max(h - sb, 1));
                v.vbar.SetBounds(Math.Max(w - sb, 1), k * h, sb, Math.Max(h - sb, 1));
                v.hbar.SetBounds(0, k * h + h - sb, Math.Max(w - sb, 1), sb);
                v.UpdateBars();
            }
        }

        internal void Repaint()
        {
            foreach (Pane p in win.panes) { p.view.UpdateBars(); p.view.Invalidate(); }
        }
    }

    // A document pane (class "_WwG"): draws the text on the grid Document lays out, with the selection and caret;
    // mouse (unless the pen has it) and keys edit the window's Selection.
    internal class PaneView : Control
    {
        internal ScrollBar vbar = new VScrollBar(), hbar = new HScrollBar();
        Pane pane;
        int sx, sy, anchor = -1;
        static System.Drawing.Font[] fonts = new System.Drawing.Font[4];

        internal PaneView(Pane pane, Control body)
        {
            this.pane = pane;
            Text = "Microsoft Word Document";
            BackColor = Color.White;
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.Selectable, true);
            WindowSystem.SetClassName(this, "_WwG");
            WindowSystem.SetClassName(vbar, "ScrollBar");
            WindowSystem.SetClassName(hbar, "ScrollBar");
            vbar.ValueChanged += (s, e) => ScrollTo(sx, vbar.Value);
            hbar.ValueChanged += (s, e) => ScrollTo(hbar.Value, sy);
            body.Controls.Add(this); body.Controls.Add(vbar); body.Controls.Add(hbar);
        }

        Document Doc => pane.Document;
        Selection Sel => pane.Selection;

        static System.Drawing.Font Face(bool bold, bool italic)
        {
            int k = (bold ? 1 : 0) + (italic ? 2 : 0);
            return fonts[k] ?? (fonts[k] = new System.Drawing.Font("Courier New", 10f, (FontStyle)k));
        }

        internal void UpdateBars()
        {
            Bar(vbar, Doc.DocHeight, ClientSize.Height, sy);
            Bar(hbar, Doc.DocWidth, ClientSize.Width, sx);
            ScrollTo(sx, sy);
        }

        static void Bar(ScrollBar b, int total, int page, int pos)
        {
            b.Enabled = total > page;
            b.Maximum = Math.Max(total - 1, 0);
            b.LargeChange = Math.Max(page, 1);
            b.SmallChange = Document.LH;
        }

        int MaxX => Math.Max(Doc.DocWidth - ClientSize.Width, 0);
        int MaxY => Math.Max(Doc.DocHeight - ClientSize.Height, 0);

        // Scrolls to document pixels (x, y); each scroll bar that moves gets SBM_SETSCROLLINFO as on Windows.
        internal void ScrollTo(int x, int y)
        {
            x = Math.Max(0, Math.Min(x, MaxX)); y = Math.Max(0, Math.Min(y, MaxY));
            if (x == sx && y == sy) return;
            bool v = y != sy, h = x != sx;
            sx = x; sy = y;
            if (vbar.Value != sy) vbar.Value = sy;
            if (hbar.Value != sx) hbar.Value = sx;
            Invalidate();
            if (v) Notify(vbar, Doc.DocHeight, ClientSize.Height, sy);
            if (h) Notify(hbar, Doc.DocWidth, ClientSize.Width, sx);
        }

        static void Notify(ScrollBar b, int total, int page, int pos)
        {
            IntPtr si = Marshal.AllocHGlobal(28);
            Marshal.Copy(new int[] { 28, 0x17, 0, total - 1, page, pos, pos }, 0, si, 7);
            WindowSystem.SendMessage(b.Handle, 0xE9, (IntPtr)1, si);
            Marshal.FreeHGlobal(si);
        }

        internal int Percent(bool vertical)
        {
            int max = vertical ? MaxY : MaxX;
            return max == 0 ? 0 : (vertical ? sy : sx) * 100 / max;
        }

        internal void SetPercent(bool vertical, int percent)
        {
            if (vertical) ScrollTo(sx, MaxY * percent / 100); else ScrollTo(MaxX * percent / 100, sy);
        }

        internal int CharAtScreen(int x, int y)
        {
            if (!Visible) return -1;
            Point c = PointToClient(new Point(x, y));
            return ClientRectangle.Contains(c) ? Doc.CharAt(c.X + sx, c.Y + sy, false) : -1;
        }

        internal Rectangle ScreenRect(int s, int e)
        {
            Rectangle r = Doc.Rect(s, e);
            r.Offset(-sx, -sy);
            return RectangleToScreen(r);
        }

        void Reveal(int i)
        {
            Rectangle r = Doc.Rect(i, i);
            if (r.Y < sy) ScrollTo(sx, r.Y);
            else if (r.Bottom > sy + ClientSize.Height) ScrollTo(sx, r.Bottom - ClientSize.Height);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(Color.White);
            Document d = Doc;
            string t = d.text.ToString();
            int s0 = Sel.Start, s1 = Sel.End;
            StringFormat sf = StringFormat.GenericTypographic;
            foreach (Document.Line L in d.Lines)
            {
                int y = L.Y - sy;
                if (y + L.H < 0) continue;
                if (y > ClientSize.Height) break;
                if (L.Prefix != null) g.DrawString(L.Prefix, Face(false, false), Brushes.Black, Document.MX + Document.CW - sx, y, sf);
                for (int i = L.Start; i < L.End; i++)
                {
                    Rectangle r = new Rectangle(Document.MX + (L.Indent + i - L.Start) * Document.CW - sx, y, Document.CW, Document.LH);
                    bool selected = i >= s0 && i < s1;
                    Fmt f = d.fmt[i];
                    if (selected) g.FillRectangle(SystemBrushes.Highlight, r);
                    if (t[i] == '\r') continue;
                    Brush brush = selected ? SystemBrushes.HighlightText : Brushes.Black;
                    g.DrawString(t[i].ToString(), Face(f.B, f.I), brush, r.X, r.Y, sf);
                    if (f.U != WdUnderline.wdUnderlineNone) g.FillRectangle(brush, r.X, r.Bottom - 3, r.Width, 1);
                    if (f.U == WdUnderline.wdUnderlineDouble) g.FillRectangle(brush, r.X, r.Bottom - 1, r.Width, 1);
                }
            }
            if (s0 == s1 && pane.Window.active == pane)
            {
                Rectangle c = d.Rect(s0, s0);
                g.FillRectangle(Brushes.Black, c.X - sx, c.Y - sy, 1, c.Height);
            }
            base.OnPaint(e);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            UpdateBars();
            Invalidate();
        }

        bool Ink => WindowSystem.IsInkCapture(Handle);

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (pane.Window.app.active != pane.Window) pane.Window.Activate();
            if (e.Button != MouseButtons.Left || Ink) return;
            Focus();
            pane.Window.active = pane;
            anchor = Doc.CharAt(e.X + sx, e.Y + sy, true);
            Sel.SetRange(anchor, anchor);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (anchor < 0 || e.Button != MouseButtons.Left || Ink) return;
            int i = Doc.CharAt(e.X + sx, e.Y + sy, true);
            Sel.SetRange(Math.Min(anchor, i), Math.Max(anchor, i));
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            anchor = -1;
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            ScrollTo(sx, sy - e.Delta / 120 * 3 * Document.LH);
        }

        protected override bool IsInputKey(Keys keyData) => true;

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            Selection s = Sel;
            object m = Missing.Value;
            if (e.KeyCode == Keys.Delete) s.Delete(ref m, ref m);
            else if (e.KeyCode == Keys.Left) s.SetRange(s.Start - 1, s.Start - 1);
            else if (e.KeyCode == Keys.Right) s.SetRange(s.End + 1, s.End + 1);
            else return;
            Reveal(s.Start);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            Selection s = Sel;
            object m = Missing.Value, back = -1;
            if (e.KeyChar == '\b') s.Delete(ref m, ref back);
            else if (e.KeyChar == '\r' || e.KeyChar >= ' ') s.TypeText(e.KeyChar.ToString());
            else return;
            Reveal(s.Start);
        }
    }
}
