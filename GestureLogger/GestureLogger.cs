/*
 * Passes each captured ink gesture to every registered recorder, in the order they were added. If
 * one recorder throws, the error goes to debug output and the remaining recorders still run.
 * UserRecorder copies the strokes into a new Ink object and saves them in ink serialized format,
 * together with the document's active window and the action. It then rewrites its whole log file
 * with every entry collected so far. SetLogFile must be called before Record, because persist
 * opens filePath.
 */
using System;
using System.Collections;
using System.IO;
using Microsoft.Office.Interop.Word;
using Microsoft.Ink;

namespace DradaZo.GestureLogger
{
    public class GestureLogger
    {
        private ArrayList recorders = new ArrayList();

        public GestureLogger() { }
        public GestureLogger(IRecorder recorder)
        {
            this.recorders.Add(recorder);
        }

        public void AddRecorder(IRecorder recorder)
        {
            this.recorders.Add(recorder);
        }
        public void AddRecorders(IList recorders)
        {
            this.recorders.AddRange(recorders);
        }

        public void AddStrokes(Document doc, Strokes strokes, string action)
        {
            foreach (IRecorder recorder in recorders)
            {
                // Each recorder gets its own try block, so an exception neither skips later
                // recorders nor reaches the caller.
                try
                {
                    recorder.Record(doc, strokes, action);
                }
                catch (Exception e)
                {
                    System.Diagnostics.Debug.WriteLine("Exception caught in AddStrokes: " + e.Message);
                    System.Diagnostics.Debug.WriteLine("Stack Trace: \n" + e.StackTrace);
                }
            }
        }
    }

    public enum RecordDestination { console, file, directory }

    public interface IRecorder
    {
        RecordDestination Destination { get; }
        void SetLogDirectory(string dir);
        void SetLogFile(string file);
        void Record(Document doc, Strokes strokes, string action);
    }

    public class UserRecorder : IRecorder
    {
        private string filePath;
        private bool disposed = false;
        private ArrayList logList = new ArrayList();
        private System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf;

        public UserRecorder() { bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter(); }
        public RecordDestination Destination { get { return RecordDestination.file; } }
        public void SetLogDirectory(string dir) { throw new NotSupportedException("The UserRecorder records to a file"); }
        public void SetLogFile(string file)
        {
            // An existing file at this path is deleted at once, so an earlier log is lost even if
            // nothing is recorded afterwards.
            if (File.Exists(file)) File.Delete(file);
            this.filePath = file;
        }

        public void Record(Document doc, Strokes strokes, string action)
        {
            Window win = doc.ActiveWindow;
            Ink ink = new Ink();
            // Adding the strokes at their own bounding box keeps their position, and the separate
            // Ink holds only these strokes for saving.
            ink.AddStrokesAtRectangle(strokes, strokes.GetBoundingBox());

            DefaultLogData data = new DefaultLogData(win, ink.Save(PersistenceFormat.InkSerializedFormat), action);
            ink.Dispose();
            logList.Add(data);
            // logList only grows, and each call serializes the entire list again.
            persist();
        }
        private void persist()
        {
            // FileMode.Create truncates the file, so each write replaces the whole log rather than
            // appending to it.
            FileStream fws = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None, 1024);
            try { bf.Serialize(fws, logList); fws.Flush(); }
            finally { fws.Close(); }
        }
    }

}
