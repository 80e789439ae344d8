/*
 * Records one moment of a Word window: its size, the selection as start and end positions, the
 * scroll percentages, a block of ink bytes and an action string. The constructor that takes a
 * Window reads those values from the window and passes them to the full constructor. The
 * parameterless constructor and read/write properties let code build the object empty and fill it
 * in field by field.
 */
using System;
using Microsoft.Ink;
using Microsoft.Office.Interop.Word;

namespace DradaZo.GestureLogger
{
    [Serializable()]
    public class DefaultLogData
    {

        protected int width;
        protected int height;
        protected int selStart;
        protected int selEnd;
        protected int hPctScrolled;
        protected int vPctScrolled;
        /// <summary>
        /// Kept by reference: the caller's array is stored, not copied.
        /// </summary>
        protected byte[] inkData;
        protected string action;

        /// <summary>
        /// Leaves every number at zero and both references null.
        /// </summary>
        public DefaultLogData() { }

        /// <summary>
        /// The selection must not be null. Only its range start and end positions are kept, not the
        /// live Selection object.
        /// </summary>
        public DefaultLogData(int width, int height, Selection selection, int hPctScrolled, int vPctScrolled, byte[] inkData, string action)
        {
            this.width = width;
            this.height = height;
            this.hPctScrolled = hPctScrolled;
            this.vPctScrolled = vPctScrolled;
            this.inkData = inkData;
            this.selStart = selection.Range.Start;
            this.selEnd = selection.Range.End;
            this.action = action;
        }

        /// <summary>
        /// Reads the window's size, selection and scroll percentages once, at construction time.
        /// </summary>
        public DefaultLogData(Window window, byte[] inkData, string action)
            : this(window.Width, window.Height, window.Selection, window.HorizontalPercentScrolled, window.VerticalPercentScrolled, inkData, action) { }
    

        public int Width
        {
            get { return width; }
            set { width = value; }
        }

        public int Height
        {
            get { return height; }
            set { height = value; }
        }

        public int SelectionStart
        {
            get { return selStart; }
            set { selStart = value; }
        }

        public int SelectionEnd
        {
            get { return selEnd; }
            set { selEnd = value; }
        }

        public int HorizPctScrolled
        {
            get { return hPctScrolled; }
            set { hPctScrolled = value; }
        }

        public int VertPctScrolled
        {
            get { return vPctScrolled; }
            set { vPctScrolled = value; }
        }

        public byte[] InkData
        {
            get { return inkData; }
            set { inkData = value; }
        }

        public string Action
        {
            get { return action; }
            set { action = value; }
        }

    }
}
