/*
 * Keeps one shared Microsoft.Ink overlay that collects ink and gestures over a window's client
 * area and republishes its collector events through static events. Static members act on the
 * shared instance. Attach sets its window Handle and calls init, which runs once per instance: it
 * sizes the input rectangle to the client area, enables eleven gestures, hooks the eight collector
 * events and applies the stored pen color. Each hooked event is forwarded to a matching static Jm
 * event, so subscribers need no instance and stay subscribed when Rebuild or Dispose replaces it.
 * Failures from setting the input rectangle disable the overlay and raise InkOverlayError.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using Microsoft.Ink;

namespace DradaZo.InkGestures {

public class GesturesInkOverlay: InkOverlay {
   /// <summary>
   /// Created eagerly; Dispose sets it to null, and GetInstance or Rebuild create a replacement.
   /// Attach, Detach, IsAttached, ResizeOverlay and ClearInk read this field directly and need it
   /// set.
   /// </summary>
   private static GesturesInkOverlay instance = new GesturesInkOverlay();

   /// <summary>
   /// Static so the last color chosen survives Rebuild: init on a new instance reapplies it through
   /// SetPenColor.
   /// </summary>
   private static Color penColor = Color.Red;

   /// <summary>
   /// The Jm events are static rather than per instance, so handlers added once keep receiving
   /// events from whichever overlay is current.
   /// </summary>
   public static event InkCollectorGestureEventHandler JmGesture;

   public static event InkCollectorStrokeEventHandler JmStroke;

   public static event InkCollectorCursorOutOfRangeEventHandler JmCursorOutOfRange;

   public static event InkCollectorMouseMoveEventHandler JmMouseMove;

   public static event InkCollectorCursorDownEventHandler JmCursorDown;

   public static event InkCollectorMouseUpEventHandler JmMouseUp;

   public static event InkCollectorDoubleClickEventHandler JmDoubleClick;

   public static event InkCollectorCursorButtonUpEventHandler JmCursorButtonUp;

   /// <summary>
   /// Raised by OnInkOverlayError after the overlay has been disabled.
   /// </summary>
   public static event InkOverlayErrorHandler InkOverlayError;

   public static GesturesInkOverlay GetInstance() {
      // After Dispose (the add-in unloaded), a new load gets a new overlay.
      if (instance == null)
         instance = new GesturesInkOverlay();
      return instance;
   }

   /// <summary>
   /// Makes init's setup run once per instance; a later Attach to another window changes only
   /// Handle.
   /// </summary>
   private bool initialized = false;

   protected GesturesInkOverlay() {
      // Collection stays off until init has a window handle to attach to.
      Enabled = false;
   }

   public static void Rebuild() {
      // Detach disables the old overlay and clears its Handle before Dispose nulls instance. The
      // fresh overlay starts disabled and uninitialized, and static subscribers are kept.
      Detach();
      instance.Dispose();
      instance = new GesturesInkOverlay();
   }
   
   private void init() {
      if (initialized) return;

      // Without a window handle there is nothing to collect over, so init leaves initialized false
      // and a later Attach retries.
      if (Handle == (IntPtr)0) {
         Trace.WriteLine("Leaving Gestures ink overlay: init. Handle null.");
         return;
      }
      
      try
      {
         initialized = true;
         EraserMode = InkOverlayEraserMode.PointErase;
         EraserWidth = 200;
         // The input rectangle covers the whole client area, from (0,0) to the client width and
         // height.
         Rectangle rect = new Rectangle(0, 0, 0, 0);
         getClientRect(ref rect);
         SetWindowInputRectangle(rect);
         Enabled = true;

         SupportHighContrastInk = false;
      
         // These eleven gestures are switched on for recognition.
         SetGestureStatus(ApplicationGesture.Scratchout, true);//enabled
         SetGestureStatus(ApplicationGesture.Tap, true);//enabled
         SetGestureStatus(ApplicationGesture.DownLeft, true);//enabled
         SetGestureStatus(ApplicationGesture.Curlicue, true);//enabled
         SetGestureStatus(ApplicationGesture.ChevronDown, true);//enabled
         SetGestureStatus(ApplicationGesture.ArrowRight, true);//enabled
         SetGestureStatus(ApplicationGesture.ArrowLeft, true);//enabled
         SetGestureStatus(ApplicationGesture.Circle, true);//enabled
         SetGestureStatus(ApplicationGesture.SemiCircleLeft, true);//enabled
         SetGestureStatus(ApplicationGesture.SemiCircleRight, true);//enabled
         SetGestureStatus(ApplicationGesture.Left, true);//enabled

         // InkAndGesture collects strokes while also recognizing gestures, so both Stroke and
         // Gesture events can fire.
         CollectionMode = CollectionMode.InkAndGesture;

         // Each private handler only forwards to its On method, which raises the matching static
         // event.
         Gesture += new InkCollectorGestureEventHandler(gesture);
         Stroke += new InkCollectorStrokeEventHandler(stroke);        
         CursorOutOfRange += new InkCollectorCursorOutOfRangeEventHandler(cursorOutOfRange);
         MouseMove += new InkCollectorMouseMoveEventHandler(mouseMove);
         CursorDown += new InkCollectorCursorDownEventHandler(cursorDown);
         MouseUp += new InkCollectorMouseUpEventHandler(mouseUp);
         DoubleClick += new InkCollectorDoubleClickEventHandler(GesturesInkOverlay_DoubleClick);
         EraserMode = InkOverlayEraserMode.StrokeErase;
         CursorButtonUp += new InkCollectorCursorButtonUpEventHandler(GesturesInkOverlay_CursorButtonUp);

         SetPenColor(penColor);
      }
      catch(Exception e)
      {
         // Failures are only traced, so a caller of Attach gets no exception.
         Trace.WriteLine("init: exception="+e.Message);
      }
   }

   /// <summary>
   /// GetInstance is used so a color can be set even after Dispose, in which case it creates a new
   /// overlay. Storing the color lets init reapply it to later overlays.
   /// </summary>
   public static void SetPenColor(Color color) {
      GetInstance().DefaultDrawingAttributes.Color = color;
      penColor = color;
   }

   private static void getClientRect(ref Rectangle clientRect)
   {
      // The struct is zeroed before GetClientRect fills it from instance.Handle, not from the
      // caller's object.
      Win32.RECT win32Rect = new Win32.RECT();
      win32Rect.left = 0;
      win32Rect.top = 0;
      win32Rect.right = 0;
      win32Rect.bottom = 0;
      Win32.GetClientRect(instance.Handle, ref win32Rect);
      clientRect.X = win32Rect.left;
      clientRect.Y = win32Rect.top;
      // Client coordinates put left and top at 0, so width and height equal right and bottom; e.g.
      // right 800 and bottom 600 give Rectangle(0,0,800,600).
      clientRect.Width = win32Rect.right - win32Rect.left;
      clientRect.Height = win32Rect.bottom - win32Rect.top;
   }

   /// <summary>
   /// This method attaches the ink overlay to the given window handle i.e user can draw 
   /// on the entire client area of the window.
   /// </summary>
   /// <param name="handle">
   /// Handle of window to which the inkoverlay is to be attached.
   /// </param>
   public static void Attach(IntPtr handle) {
      // Returns early when the handle already matches; passing zero while detached also returns
      // here.
      if (handle == instance.Handle) return; // Already attached

      instance.Handle = handle;
      instance.init();
   }

   /// <summary>
   /// This methods checks if the ink overlay is attached to the passed window handle.
   /// </summary>
   /// <param name="handle">
   /// Handle of the window to which the inkoverlay is expected to be attached.
   /// </param>
   /// <returns>
   /// Returns true if the passed window handle is attached to the inkoverlay otherwise false.
   /// </returns>
   public static bool IsAttached(IntPtr handle) {
      return instance.Handle == handle;
   }

   public static void Detach() {
      // Microsoft.Ink requires the collector to be disabled before Handle changes, so Enabled is
      // cleared first.
      instance.Enabled = false;
      instance.Handle = (IntPtr)0;
   }

   private void gesture(object sender, InkCollectorGestureEventArgs e) {
     OnGesture(sender, e);
   }

   /// <summary>
   /// Method that fires the Gesture event explicitly through delegate.
   /// </summary>
   /// <param name="sender">
   /// The origin of the event.
   /// </param>
   /// <param name="e">
   /// Refer description for member variables of InkCollectorGestureEventArgs for information on this object.
   /// </param>
   protected void OnGesture(object sender, InkCollectorGestureEventArgs e) {
      //Fire Event
      if (JmGesture != null)
         JmGesture(sender, e);
   }

   /// <summary>
   /// Hides the base Dispose with new, so only calls made through a GesturesInkOverlay reference
   /// clear instance. The next GetInstance then builds a fresh overlay.
   /// </summary>
   public new void Dispose() {
      instance = null;
      base.Dispose();
   }

   /// <summary>
   /// Recomputes the client rectangle after the window size changes and routes it through the
   /// error-handling SetWindowInputRectangle.
   /// </summary>
   public static void ResizeOverlay() {
      Rectangle rect = new Rectangle(0, 0, 0, 0);
      getClientRect(ref rect);
      instance.SetWindowInputRectangle(rect);
   }

   /// <summary>
   /// Hides the base method, so calls made on a GesturesInkOverlay, including those from init and
   /// ResizeOverlay, come here. COM, disposed-object and invalid-operation failures go to
   /// OnInkOverlayError, while any other exception propagates.
   /// </summary>
   public new void SetWindowInputRectangle(Rectangle r) {
      try {
         base.SetWindowInputRectangle(r);
      } catch(System.Runtime.InteropServices.COMException e) {
         OnInkOverlayError(e);
      } catch(ObjectDisposedException e) {
         OnInkOverlayError(e);
      } catch(InvalidOperationException e) {
         OnInkOverlayError(e);
      }
   }

   protected void OnInkOverlayError(Exception e) {
      // Collection is already off by the time the error handlers run.
      Enabled = false;
      if (InkOverlayError != null) {
         InkOverlayError(e);
      }
   }

   public static void ClearInk() {
      // With no strokes there is nothing to erase or repaint.
      if(instance.Ink.Strokes.Count > 0) {
         // The union bounding box must be read before DeleteStrokes, since afterwards there is no
         // ink left to measure.
         Rectangle rect = instance.Ink.GetBoundingBox(BoundingBoxMode.Union);
         instance.Ink.DeleteStrokes();
         instance.invalidateInkSpaceRect(rect, true);
      }
   }

   private void invalidateInkSpaceRect(Rectangle rect, bool repaint)
   {
      // The device context is needed only for the ink-space to pixel conversion and is released
      // before invalidating.
      IntPtr dc = Win32.GetDC(Handle);
      Point locationPoint = new Point(rect.Location.X, rect.Location.Y);
      Point bottomRightPoint = new Point(rect.Right, rect.Bottom);
      Renderer.InkSpaceToPixel(dc, ref locationPoint);
      Renderer.InkSpaceToPixel(dc, ref bottomRightPoint);
      Win32.ReleaseDC(Handle, dc);
      
      Win32.RECT win32Rect = new Win32.RECT();
      // Widens the pixel rectangle by one pixel on each side so the edges of the erased ink are
      // repainted. Left and top are reduced only when positive, so this step never takes them
      // below zero. E.g. corners (10,20) and (110,70) give RECT 9,19,111,71, while a left of 0
      // stays 0.
      win32Rect.left   = locationPoint.X <= 0 ? locationPoint.X : locationPoint.X-1;
      win32Rect.top    = locationPoint.Y <= 0 ? locationPoint.Y : locationPoint.Y-1;
      win32Rect.right  = bottomRightPoint.X + 1;
      win32Rect.bottom = bottomRightPoint.Y + 1;
      // repaint is passed as the erase-background flag. UpdateWindow then paints the invalid area
      // at once instead of waiting for the message queue.
      Win32.InvalidateRect(Handle, ref win32Rect, repaint);
      Win32.UpdateWindow(Handle);
   }

   public static void InkSpaceToPixel(ref Rectangle rect)
   {
      IntPtr handle    = GesturesInkOverlay.GetInstance().Handle;
      IntPtr dc = Win32.GetDC(handle);

      Point location  = new Point(rect.Left, rect.Top);
      instance.Renderer.InkSpaceToPixel(dc, ref location);
      Point dimension = new Point(rect.Right, rect.Bottom);
      instance.Renderer.InkSpaceToPixel(dc, ref dimension);

      Win32.ReleaseDC(handle, dc);

      rect.X = location.X;
      rect.Y = location.Y;
      
      // Width and height count both corner pixels: corners (10,20) and (110,70) give width 101 and
      // height 51.
      rect.Width  = dimension.X - location.X + 1;
      rect.Height = dimension.Y - location.Y + 1;
   }

   public static void InkSpaceToPixel(ref Point pt) {
      IntPtr handle = GesturesInkOverlay.GetInstance().Handle;
      IntPtr dc = Win32.GetDC(handle);
      instance.Renderer.InkSpaceToPixel(dc, ref pt);
      Win32.ReleaseDC(handle, dc);
   }

   private void stroke(object sender, InkCollectorStrokeEventArgs e) {
      OnStroke(sender, e);
   }

   protected void OnStroke(object sender, InkCollectorStrokeEventArgs e) {
      if(JmStroke != null)
         JmStroke(sender, e);
   }

   private void cursorOutOfRange(object sender, InkCollectorCursorOutOfRangeEventArgs e) {
      OnCursorOutOfRange(sender, e);
   }

   protected void OnCursorOutOfRange(object sender, InkCollectorCursorOutOfRangeEventArgs e) {
      if (JmCursorOutOfRange != null)
         JmCursorOutOfRange(sender, e);
   }

   private void mouseMove(object sender, CancelMouseEventArgs e) {
      OnMouseMove(sender, e);
   }

   protected void OnMouseMove(object sender, CancelMouseEventArgs e) {
      if(JmMouseMove != null)
         JmMouseMove(sender, e);   
   }

   private void cursorDown(object sender, InkCollectorCursorDownEventArgs e) {
      OnCursorDown(sender, e);
   }

   protected void OnCursorDown(object sender, InkCollectorCursorDownEventArgs e) {
      if(JmCursorDown != null)
         JmCursorDown(sender, e);    
   }

   private void mouseUp(object sender, CancelMouseEventArgs e) {
      OnMouseUp(sender, e);
   }

   protected void OnMouseUp(object sender, CancelMouseEventArgs e) {
      if(JmMouseUp != null)
         JmMouseUp(sender, e);
   }

   private void GesturesInkOverlay_DoubleClick(object sender, System.ComponentModel.CancelEventArgs e) {
      OnDoubleClick(sender, e);
   }

   protected void OnDoubleClick(object sender, System.ComponentModel.CancelEventArgs e) {
      if (JmDoubleClick != null)
         JmDoubleClick(sender, e);
   }

   private void GesturesInkOverlay_CursorButtonUp(object sender, InkCollectorCursorButtonUpEventArgs e) {
      // Raised directly, unlike the other events, which go through an On method.
      if (JmCursorButtonUp != null)
         JmCursorButtonUp(sender, e);
   }
}
}
