using System;
using Microsoft.Office.Core;

namespace DradaZo.InkGestures
{
	public partial class InkDrawingWindow
	{
		/// <summary>
		/// The pen popup's buttons and the bar's eraser are shared by all windows, so each button
		/// is hooked once: only a button not seen before (Word started anew) is hooked.
		/// </summary>
		private InkDrawingWindow(IntPtr handle, CommandBar cmdBar, bool docked) : base(handle, cmdBar, docked)
		{
			CommandBarPopup popup = OfficeControls.InkDrawingWritingPenBtn;
			if(popup != null && popup != inkBtn)
			{
				inkBtn = popup;
				foreach(CommandBarControl ctrl in inkBtn.Controls)
				{
					CommandBarButton btn = ctrl as CommandBarButton;
					if(btn == null || penBtns.Contains(btn))
						continue;
					btn.Click += new _CommandBarButtonEvents_ClickEventHandler(InkDrawingWindow_Click);
					penBtns.Add(btn);
				}
			}
			CommandBarButton eraser = OfficeControls.InkDrawingWritingEraserBtn;
			if(eraser != null && eraser != eraserBtn)
			{
				eraserBtn = eraser;
				eraserBtn.Click += new _CommandBarButtonEvents_ClickEventHandler(eraserBtn_Click);
			}
		}
	}
}
