// Does Word's part for the add-in: starts the Word stand-in with a document and loads InkGestures through Connect.
using System;
using System.Reflection;
using Extensibility;
using Microsoft.Office.Interop.Word;
using DradaZo.InkGestures;

namespace WordHost
{
    static class Program
    {
        // WordHost [text file]: opens the file, or a new document with a few sentences.
        [STAThread]
        static void Main(string[] args)
        {
            object missing = Missing.Value;
            ApplicationClass word = new ApplicationClass();
            word.Visible = true;

            // As in Word, the add-in is connected before the first document window opens, so it sees that window activate.
            Array custom = new object[0];
            Connect connect = new Connect();
            connect.OnConnection(word, ext_ConnectMode.ext_cm_Startup, null, ref custom);
            if (args.Length > 0)
            {
                object file = args[0];
                word.Documents.Open(ref file, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing,
                    ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);
            }
            else
                word.Documents.Add(ref missing, ref missing, ref missing, ref missing).Content.Text =
                    "Ink gestures edit this document with the pen. Underline a word to underline it, or circle it to select it.\n" +
                    "Draw a squiggle under a word to make it italic. Scratch out a word to delete it.\n" +
                    "Start Gesturing is on the Tools menu and on the Ink Annotations toolbar.";

            connect.OnAddInsUpdate(ref custom);
            connect.OnStartupComplete(ref custom);

            // Word runs until its last document window is closed.
            System.Windows.Forms.Application.Idle += (s, e) => { if (word.Windows.Count == 0) System.Windows.Forms.Application.ExitThread(); };
            System.Windows.Forms.Application.Run();

            connect.OnBeginShutdown(ref custom);
            connect.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
            ((_Application)word).Quit(ref missing, ref missing, ref missing);
        }
    }
}
