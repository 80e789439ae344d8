// Stands in for Word: the application, its documents, windows, panes, dialogs and events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Word
{
    public enum WdSaveOptions { wdDoNotSaveChanges = 0, wdSaveChanges = -1, wdPromptToSaveChanges = -2 }
    public enum WdWordDialog { wdDialogFormatFont = 174, wdDialogFormatParagraph = 175, wdDialogFormatStyle = 180 }

    public delegate void ApplicationEvents4_WindowActivateEventHandler(Document Doc, Window Wn);
    public delegate void ApplicationEvents4_WindowDeactivateEventHandler(Document Doc, Window Wn);
    public delegate void ApplicationEvents4_DocumentBeforeCloseEventHandler(Document Doc, ref bool Cancel);

    public interface _Application
    {
        string Version { get; }
        string Build { get; }
        CommandBars CommandBars { get; }
        void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    // `new Application()` makes an ApplicationClass, as with Word's own interop assembly.
    [ComImport, Guid("5A0C7E52-3B1F-4D2A-8C6E-9F0B1D2E3A47"), CoClass(typeof(ApplicationClass))]
    public interface Application : _Application { }

    public class ApplicationClass : Application
    {
        internal List<Document> docs = new List<Document>();
        internal List<Window> wins = new List<Window>();
        internal Window active;
        int count;
        bool visible;
        CommandBars bars = new CommandBars();
        Template normal = new Template();

        public event ApplicationEvents4_WindowActivateEventHandler WindowActivate;
        public event ApplicationEvents4_WindowDeactivateEventHandler WindowDeactivate;
        public event ApplicationEvents4_DocumentBeforeCloseEventHandler DocumentBeforeClose;

        public ApplicationClass()
        {
            // WORD_INSTALLED=0: a machine without Word, where COM refuses the class (not registered).
            if (Environment.GetEnvironmentVariable("WORD_INSTALLED") == "0")
                throw new COMException("Class not registered", unchecked((int)0x80040154));
            Win32Stub.WindowSystem.Install();
            bars.Dirty = () => normal.Saved = false;
            normal.save = bars.Save;
        }

        public string Version => "11.0";
        public string Build => "11.0.8169";

        // Shows or hides the documents' main windows.
        public bool Visible
        {
            get { return visible; }
            set { visible = value; foreach (Window w in wins) w.form.Visible = value; }
        }

        public Documents Documents => new Documents(this);
        public Document ActiveDocument => active == null ? null : active.Document;
        public Window ActiveWindow => active;
        public Windows Windows => new Windows(wins);
        public Selection Selection => active == null ? null : active.Selection;
        public CommandBars CommandBars => bars;
        public Template NormalTemplate => normal;
        public Dialogs Dialogs => new Dialogs(this);

        // Closes the documents (a DocumentBeforeClose handler may cancel), drops temporary controls and
        // saves the Normal template's command bars: always with wdSaveChanges, never with wdDoNotSaveChanges,
        // otherwise when changed.
        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            foreach (Document d in docs.ToArray()) if (!d.TryClose(false)) return;
            bars.RemoveTemporary();
            int save = Range.Arg(SaveChanges, (int)WdSaveOptions.wdPromptToSaveChanges);
            if (save == (int)WdSaveOptions.wdSaveChanges || (save != 0 && !normal.Saved)) normal.Save();
        }

        internal Document NewDocument(string name, string fullName, string content)
        {
            if (name == null) name = fullName = "Document" + ++count;
            Document d = new Document(this, name, fullName, content);
            Window w = d.window = new Window(this, d);
            docs.Add(d); wins.Add(w);
            if (visible) w.form.Show();
            SetActive(w);
            bars.Change(false);
            return d;
        }

        internal void SetActive(Window w)
        {
            if (w == active) return;
            Window old = active;
            active = w;
            if (old != null && wins.Contains(old) && WindowDeactivate != null) WindowDeactivate(old.Document, old);
            if (w != null && WindowActivate != null) WindowActivate(w.Document, w);
        }

        internal bool BeforeClose(Document d)
        {
            bool cancel = false;
            if (DocumentBeforeClose != null) DocumentBeforeClose(d, ref cancel);
            return !cancel;
        }
    }

    public class Documents : IEnumerable
    {
        ApplicationClass app;
        internal Documents(ApplicationClass app) { this.app = app; }
        public int Count => app.docs.Count;
        public Document this[int Index] => app.docs[Index - 1];
        public IEnumerator GetEnumerator() => app.docs.ToArray().GetEnumerator();

        public Document Add(ref object Template, ref object NewTemplate, ref object DocumentType, ref object Visible)
        {
            return app.NewDocument(null, null, "");
        }

        // Opens a text file; the document is named after the file.
        public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles,
            ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument,
            ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible, ref object OpenAndRepair,
            ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform)
        {
            string f = Path.GetFullPath((string)FileName);
            return app.NewDocument(Path.GetFileName(f), f, File.ReadAllText(f));
        }
    }

    public partial class Document
    {
        internal ApplicationClass app;
        internal Window window;

        internal Document(ApplicationClass app, string name, string fullName, string content)
        {
            this.app = app; Name = name; FullName = fullName;
            content = content.Replace("\r\n", "\r").Replace('\n', '\r');
            text.Append(content.EndsWith("\r") ? content : content + "\r");
            for (int i = 0; i < text.Length; i++) fmt.Add(new Fmt { Size = 10, Name = "Courier New" });
            Saved = true;
        }

        public string Name { get; internal set; }
        public string FullName { get; internal set; }
        public bool Saved { get; set; }
        public object AttachedTemplate => app.NormalTemplate;
        public Window ActiveWindow => window;
        public Windows Windows { get { return new Windows(new List<Window> { window }); } }
        public Range Content => new Range(this, 0, Length);
        public Range Range(ref object Start, ref object End) => new Range(this, Microsoft.Office.Interop.Word.Range.Arg(Start, 0), Microsoft.Office.Interop.Word.Range.Arg(End, Length));
        public void Activate() { window.Activate(); }

        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument) { TryClose(false); }

        // Raises DocumentBeforeClose; unless cancelled the document and its window go (fromForm: the form is closing itself).
        internal bool TryClose(bool fromForm)
        {
            if (!app.docs.Contains(this)) return true;
            if (!app.BeforeClose(this)) return false;
            app.docs.Remove(this); app.wins.Remove(window);
            window.form.closed = true;
            if (!fromForm) window.form.Dispose();
            if (app.active == window)
            {
                app.active = null;
                if (app.wins.Count > 0) app.SetActive(app.wins[app.wins.Count - 1]);
            }
            app.CommandBars.Change(false);
            return true;
        }
    }

    public class Template
    {
        internal Action save;
        public bool Saved { get; set; } = true;
        public void Save() { if (save != null) save(); Saved = true; }
    }

    public class Windows : IEnumerable
    {
        List<Window> list;
        internal Windows(List<Window> list) { this.list = list; }
        public int Count => list.Count;
        public Window this[int Index] => list[Index - 1];
        public IEnumerator GetEnumerator() => list.ToArray().GetEnumerator();
    }

    // A document window: one main form, one or two panes (Split), one Selection.
    public class Window
    {
        internal ApplicationClass app;
        internal WordForm form;
        internal List<Pane> panes = new List<Pane>();
        internal Pane active;
        Selection sel;

        internal Window(ApplicationClass app, Document doc)
        {
            this.app = app; Document = doc;
            sel = new Selection(this);
            form = new WordForm(this);
            active = form.AddPane();
        }

        public Document Document { get; private set; }
        public string Caption => Document.Name;
        public Selection Selection => sel;
        public Pane ActivePane => active;
        public Panes Panes => new Panes(panes);
        public bool Split { get { return panes.Count > 1; } set { form.SetSplit(value); } }

        // The main window's size, in points as Word gives it.
        public int Width => form.Width * 3 / 4;
        public int Height => form.Height * 3 / 4;

        public int VerticalPercentScrolled { get { return active.view.Percent(true); } set { active.view.SetPercent(true, value); } }
        public int HorizontalPercentScrolled { get { return active.view.Percent(false); } set { active.view.SetPercent(false, value); } }

        // Screen pixels: an empty range at the character drawn there, or null outside the panes.
        public object RangeFromPoint(int x, int y)
        {
            foreach (Pane p in panes)
            {
                int i = p.view.CharAtScreen(x, y);
                if (i >= 0) return new Range(Document, i, i);
            }
            return null;
        }

        // Screen pixels of the Range where the active pane draws it.
        public void GetPoint(out int ScreenPixelsLeft, out int ScreenPixelsTop, out int ScreenPixelsWidth, out int ScreenPixelsHeight, object obj)
        {
            Range r = (Range)obj;
            Rectangle b = active.view.ScreenRect(r.Start, r.End);
            ScreenPixelsLeft = b.X; ScreenPixelsTop = b.Y; ScreenPixelsWidth = b.Width; ScreenPixelsHeight = b.Height;
        }

        public void Activate() { form.BringToFront(); form.Activate(); app.SetActive(this); }
    }

    public class Pane
    {
        internal PaneView view;
        internal Pane(Window w) { Window = w; }
        public Window Window { get; private set; }
        public Document Document => Window.Document;
        public Selection Selection => Window.Selection;
    }

    public class Panes : IEnumerable
    {
        List<Pane> list;
        internal Panes(List<Pane> list) { this.list = list; }
        public int Count => list.Count;
        public Pane this[int Index] => list[Index - 1];
        public IEnumerator GetEnumerator() => list.ToArray().GetEnumerator();
    }

    public class Dialogs
    {
        ApplicationClass app;
        internal Dialogs(ApplicationClass app) { this.app = app; }
        public Dialog this[WdWordDialog Index] => new Dialog(app, Index);
    }

    public class Dialog
    {
        ApplicationClass app;
        WdWordDialog kind;
        internal Dialog(ApplicationClass app, WdWordDialog kind) { this.app = app; this.kind = kind; }

        // Opens a plain non-modal dialog titled Font, Paragraph or Style, and returns -1 (OK) at once.
        public int Show(ref object TimeOut)
        {
            Form f = new Form { Text = kind.ToString().Substring(14), ClientSize = new Size(240, 60), StartPosition = FormStartPosition.CenterScreen };
            Button ok = new Button { Text = "OK", Location = new Point(150, 25) };
            ok.Click += (o, e) => f.Close();
            f.Controls.Add(ok);
            f.Show();
            return -1;
        }
    }
}
