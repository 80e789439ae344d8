/*
 * Wraps the window of the ink annotations Office command bar so that presses on its pen and eraser
 * controls are detected and raised as static events. Instances come only from
 * GetFloatingCmdBarWindow or GetDockedCmdBarWindow. These find the bar's window by class name and
 * caption, cache one wrapper per window handle in a static Hashtable, and replace wrappers whose
 * Handle has become zero. processBtnDown hit-tests the press position against the pen popup, then
 * the eraser button, and records which was hit. processBtnUp hit-tests the release against that
 * same control and raises InkBtnClick or EraserBtnClick only if the pointer is still over it.
 */
using System;
using System.Collections;
using Microsoft.Office.Core;

namespace DradaZo.InkGestures {

/// <summary>
/// Parameterless handler type shared by InkBtnClick and EraserBtnClick; a click carries no
/// arguments beyond the fact that it happened.
/// </summary>
public delegate void BtnClickDelegate();

public partial class InkCmdBarWindow: CmdBarWindow {
   private static ArrayList penBtns = new ArrayList();

   private const string disableGesturesTag = "DradaZo.DisableGestures";
   private const string gesturesTag = "DradaZo.ToggleGestures";

   /// <summary>
   /// Static, so the first wrapper that has a command bar looks it up and every later wrapper
   /// reuses it.
   /// </summary>
   protected static CommandBarButton statusBtn;

   /// <summary>
   /// Static events let subscribers hear clicks from any cached wrapper, floating or docked.
   /// </summary>
   public static event BtnClickDelegate InkBtnClick;

   public static event BtnClickDelegate EraserBtnClick;
	
   /// <summary>
   /// Private: wrappers are built only by the two factory methods, which also cache them.
   /// </summary>
   private InkCmdBarWindow(IntPtr handle, CommandBar cmdBar, bool docked): 
      base(handle, cmdBar, docked) 
   {
      initStatusBtn();
      initPenBtns(OfficeControls.PenBtn);
   }

   private void initInkBtn() {
      CommandBarPopup inkBtn = OfficeControls.PenBtn;
      if(inkBtn != null) {
         return;
      }
      // Without a bar, it is fetched from Connect.Word.CommandBars by the ink annotations bar
      // caption.
      if(cmdBar == null) {
         cmdBar = Connect.Word.CommandBars[InkGesturesStrings.InkAnnotationsCommandBarString];
      }
      inkBtn = cmdBar.FindControl(InkCmdBarConstants.NULL, InkCmdBarConstants.penBtnId, InkCmdBarConstants.NULL, InkCmdBarConstants.NULL, InkCmdBarConstants.NULL) as CommandBarPopup;
      
   }

   private void initStatusBtn() {
      if (statusBtn != null) {
         return;
      }
      if (cmdBar == null) {
         return;
      }
      // The final argument false limits FindControl to the bar's own controls, not those inside
      // popups.
      statusBtn = cmdBar.FindControl(MsoControlType.msoControlButton, InkCmdBarConstants.changeStatusBtnId, InkCmdBarConstants.NULL, InkCmdBarConstants.NULL, false) as CommandBarButton;
   }

   /// <summary>
   /// The last Controls.Add argument true makes the button temporary, so Office drops it when the
   /// application closes. imgId only picks the style, with 0 giving a caption-only button.
   /// </summary>
   private CommandBarButton makeCmdBarBtn(CommandBar cmdBar, string caption, string tag, int imgId) {
      CommandBarButton btn = (CommandBarButton)cmdBar.Controls.Add(MsoControlType.msoControlButton, InkCmdBarConstants.NULL, InkCmdBarConstants.NULL, InkCmdBarConstants.NULL, true);
      btn.Caption = caption;
      btn.Tag     = tag;
      btn.Style   = imgId==0? MsoButtonStyle.msoButtonCaption: MsoButtonStyle.msoButtonIconAndCaption;
      return btn;
   }

   protected void OnInkBtnClick() {
      if(InkBtnClick != null) {
         InkBtnClick();
      }
   }

   protected void OnEraserBtnClick() {
      if(EraserBtnClick != null) {
         EraserBtnClick();
      }
   }

   ///<Purpose>Erkennung der CommandBarBtns, die im Zusammenhang mit der Stiftnutzung
   ///         von Bedeutung sind.</Purpose>
   ///<Interface>lParam(input): Position des Mausklick als LASTkodierter Doublewort.</Interface>
   protected override void processBtnDown(IntPtr lParam) {
      // Both flags are cleared first, so a press that misses both controls leaves no stale state
      // for processBtnUp.
      inkBtnDown    = false;
      eraserBtnDown = false;

      CommandBarPopup inkBtn = OfficeControls.PenBtn;
      Win32.POINT point;
      object btn;
      if (inkBtn != null) {
         try{
            if (inkBtn.Visible) {
               // The lParam of a mouse message packs x in the low word and y in the high word, in
               // client coordinates. accHitTest expects screen coordinates, hence ClientToScreen.
               point.x = Win32.Lowword(lParam);
               point.y = Win32.Highword(lParam);
               Win32.ClientToScreen(Handle, ref point);
               btn = inkBtn.accHitTest(point.x, point.y);
               // A non-null hit means the point is over the pen popup. Returning skips the eraser
               // check, so at most one flag is set.
               if(btn != null) {
                  inkBtnDown = true;
                  return;
               }
            }            
         } catch(System.Runtime.InteropServices.COMException) {
				// A COM failure on the pen popup returns without checking the eraser.
				return;
         }
      }

      CommandBarButton eraserBtn = OfficeControls.EraserBtn;
      if (eraserBtn!=null) {
         try{
            if (eraserBtn.Visible) {
               Win32.POINT pos;
               pos.x = Win32.Lowword(lParam);
               pos.y = Win32.Highword(lParam);
               Win32.ClientToScreen(Handle, ref pos);
               object hitBtn = eraserBtn.accHitTest(pos.x, pos.y);
               if (hitBtn != null) {
                  eraserBtnDown = true;
                  return;
               } 
            } 
         } catch (System.Runtime.InteropServices.COMException) {
         }
      }
   }

   ///<Purpose>Erkennung der CommandBarBtns, die im Zusammenhang mit der Stiftnutzung
   ///         von Bedeutung sind.</Purpose>
   ///<Interface>lParam(input): Position des Mausklick als LASTkodierter Doublewort.</Interface>
   protected override void processBtnUp(IntPtr lParam) {
      // The click event fires only if the release is over the same control that was pressed, and
      // the flag is cleared either way. E.g. press on the pen, drag off and release elsewhere:
      // accHitTest gives null and nothing fires.
      if(inkBtnDown) {
         CommandBarPopup inkBtn = OfficeControls.PenBtn;
         if(inkBtn == null) {
            inkBtnDown = false;
            return;
         }
         Win32.POINT point;
         point.x = Win32.Lowword(lParam);
         point.y = Win32.Highword(lParam);
         Win32.ClientToScreen(Handle, ref point);
         object btn = null;
         try {
            // A COM failure leaves btn null and counts as a miss.
            btn = inkBtn.accHitTest(point.x, point.y);
         } catch(System.Runtime.InteropServices.COMException) {
         }
         if(btn != null) {
            OnInkBtnClick();
         }
         inkBtnDown = false;
      } else if(eraserBtnDown) {
         CommandBarButton eraserBtn = OfficeControls.EraserBtn;
         if (eraserBtn == null) {
            eraserBtnDown = false;
            return;
         }
         Win32.POINT pos;
         pos.x = Win32.Lowword(lParam);
         pos.y = Win32.Highword(lParam);
         Win32.ClientToScreen(Handle, ref pos);
         object btn = null;
         try {
            btn = eraserBtn.accHitTest(pos.x, pos.y);
         } catch(System.Runtime.InteropServices.COMException) {
         }
         if (btn != null) {
            OnEraserBtnClick();
         }
         eraserBtnDown = false;
      }
   }

   /// <summary>
   /// Maps a command bar window handle to its wrapper, so repeated lookups return the same object.
   /// </summary>
   private static Hashtable inkCmdBarWindows = new Hashtable();

   public static InkCmdBarWindow GetFloatingCmdBarWindow(CommandBar cmdBar) {
      // A parent of 0 makes FindWindowEx search top-level windows, which is where a floating bar
      // lives.
      IntPtr handle = (IntPtr) Win32.FindWindowEx(0, 0, "msoCommandBar", InkGesturesStrings.InkAnnotationsCommandBarString);
      InkCmdBarWindow icbar = inkCmdBarWindows[handle] as InkCmdBarWindow;
      if (icbar != null) {
         // A cached wrapper whose Handle is zero is removed, so a new one can be added under the
         // same key without Hashtable.Add throwing on a duplicate.
         if (icbar.Handle == (IntPtr)0) {
            inkCmdBarWindows.Remove(handle);
            icbar = null;
         } else {
            return icbar;
         }
      }
      // When no floating bar window exists, nothing is cached and null is returned.
      if (handle != IntPtr.Zero) {
         icbar = new InkCmdBarWindow(handle, cmdBar, false);
         inkCmdBarWindows.Add(handle, icbar);
         return icbar;
      }
      return null;
   }

   public static InkCmdBarWindow GetDockedCmdBarWindow(IntPtr handle, CommandBar cmdBar) {
      // Docks are searched left, right, top, then bottom, and the first one holding the bar wins.
      // If the left dock window itself is missing, the method returns null without trying the
      // others.
      IntPtr dock = (IntPtr) Win32.FindWindowEx((int)handle, 0, "MsoCommandBarDock", "MsoDockLeft");
      if (dock == IntPtr.Zero) {
         return null;
      }
      IntPtr bar = (IntPtr) Win32.FindWindowEx((int)dock, 0, "MsoCommandBar", InkGesturesStrings.InkAnnotationsCommandBarString);

      if (bar == IntPtr.Zero) {
         dock = (IntPtr) Win32.FindWindowEx((int)handle, 0, "MsoCommandBarDock", "MsoDockRight");
         bar = (IntPtr) Win32.FindWindowEx((int)dock, 0, "MsoCommandBar", InkGesturesStrings.InkAnnotationsCommandBarString);
      }
      if (bar == IntPtr.Zero) {
         dock = (IntPtr) Win32.FindWindowEx((int)handle, 0, "MsoCommandBarDock", "MsoDockTop");
         bar = (IntPtr) Win32.FindWindowEx((int)dock, 0, "MsoCommandBar", InkGesturesStrings.InkAnnotationsCommandBarString);
      }
      if (bar == IntPtr.Zero) {
         dock = (IntPtr) Win32.FindWindowEx((int)handle, 0, "MsoCommandBarDock", "MsoDockBottom");
         bar = (IntPtr) Win32.FindWindowEx((int)dock, 0, "MsoCommandBar", InkGesturesStrings.InkAnnotationsCommandBarString);
      }
      if (bar != IntPtr.Zero) {
         InkCmdBarWindow icbar = inkCmdBarWindows[bar] as InkCmdBarWindow;
         if (icbar != null) {
            if (icbar.Handle == (IntPtr)0) {
               inkCmdBarWindows.Remove(bar);
               icbar = null;
            } 
            else {
               return icbar;
            }
         }
         icbar = new InkCmdBarWindow(bar, cmdBar, true);
         inkCmdBarWindows.Add(bar, icbar);
         return icbar;
      }
      return null;
   }
	
   /// <summary>
   /// Forwards a command bar button click to the same InkBtnClick event used by the hit-test path.
   /// </summary>
   private void InkCmdBarWindow_Click(CommandBarButton Ctrl, ref bool CancelDefault)
   {
      OnInkBtnClick();
   }
   }
}
