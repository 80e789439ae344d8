/*
 * Finds Word command bar controls for the gestures add-in and creates some of them when they are
 * missing. Each getter reads Connect.Word.CommandBars, picks a bar by a name from
 * InkGesturesStrings, and finds a control by built-in Id, by Tag, or by walking the bar's
 * Controls. A missing Word object, bar or control gives null plus a Trace message, so every caller
 * must null-check. The toggle, options and help getters add a caption-only button through
 * makeCmdBarBtn when their tagged control is absent, so reading them can change Word's UI.
 * SetGesturesText drives the two toggle getters and puts the attached template's Saved flag back
 * afterwards.
 */
#region Using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Microsoft.Ink;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using System.Diagnostics;
using System.Windows.Forms;

#endregion

namespace DradaZo.InkGestures
{
    /// <summary>
    /// Stateless holder of static accessors; nothing is cached, so each read repeats the COM
    /// lookups against the current Word instance.
    /// </summary>
    public class OfficeControls
    {
        /// <summary>
        /// returns the ink annotations command bar.
        /// </summary>
        public static CommandBar InkCmdBar
        {
            get
            {
                if (Connect.Word == null)
                {
                    Trace.WriteLine("InkCmdBar: Connect.Word is null");
                    return null;
                }
                CommandBars cmdbars = Connect.Word.CommandBars;
                
                // The CommandBars indexer takes an object, so the bar name is boxed into one
                // before indexing.
                object cmdBarName = InkGesturesStrings.InkAnnotationsCommandBarString;
                return cmdbars[cmdBarName];
            }
        }

        public static CommandBarButton StatusBtn
        {
            get
            {
                    if (Connect.Word == null)
                    {
                        Trace.WriteLine("StatusBtn: Connect.Word is null");
                        return null;
                    }

                    CommandBars cmdbars = Connect.Word.CommandBars;
                    object cmdBarName = InkGesturesStrings.InkAnnotationsCommandBarString;

                    CommandBar inkCmdBar = cmdbars[cmdBarName];
                    if (inkCmdBar == null)
                    {
                        Trace.WriteLine("StatusBtn: command bar is null");
                        return null;
                    }

                    // FindControl's arguments are Type, Id, Tag, Visible and Recursive; false for
                    // Recursive searches only this bar's own controls, not those nested in its
                    // popups.
                    return inkCmdBar.FindControl(MsoControlType.msoControlButton, InkCmdBarConstants.changeStatusBtnId, InkCmdBarConstants.NULL, InkCmdBarConstants.NULL, false) as CommandBarButton;
            }
        }



        public static CommandBarButton DrawingStatusBtn
        {
            get{


                if (Connect.Word == null)
                {
                    Trace.WriteLine("DrawingStatusBtn: Connect.Word object is null");
                    return null;
                }
                // Reuses InkDrawingWritingBar, which catches its own lookup errors and returns
                // null rather than throwing.
                CommandBar cmdbar = InkDrawingWritingBar;

                if (cmdbar == null)
                {
                    Trace.WriteLine("DrawingStatusBtn: command bar is null");
                    return null;
                }
                return cmdbar.FindControl(MsoControlType.msoControlButton, InkCmdBarConstants.changeDrawingStatusBtnId, InkCmdBarConstants.NULL, InkCmdBarConstants.NULL, false) as CommandBarButton;
            }
        }



        public static CommandBarPopup PenBtn
        {
            get
            {
                if (Connect.Word == null)
                {
                    Trace.WriteLine("PenBtn: Connect.Word object is null");
                    return null;
                }
                CommandBars cmdbars = Connect.Word.CommandBars;
                object cmdBarName = InkGesturesStrings.InkAnnotationsCommandBarString;


                CommandBar cmdbar = cmdbars[cmdBarName];
                if (cmdbar == null)
                {
                    Trace.WriteLine("PenBtn: command bar is null");
                    return null;
                }
                // InkCmdBarConstants.NULL goes in the Type slot here, and the as-cast yields null
                // if the control with penBtnId is not a popup.
                return cmdbar.FindControl(InkCmdBarConstants.NULL, InkCmdBarConstants.penBtnId, InkCmdBarConstants.NULL, InkCmdBarConstants.NULL, false) as CommandBarPopup;
            }
        }


        public static CommandBarButton InkCommentBtn
        {
            get
            {
                if (Connect.Word == null)
                {
                    Trace.WriteLine("InkCommentBtn: Connect.Word object is null");
                    return null;
                }


                CommandBars cmdbars = Connect.Word.CommandBars;

                // The ink comment button is looked up on the bar named by InsertButtonString, not
                // on the ink annotations bar, and its Id comes from InkCommentCmdBarConstants.
                object cmdBarName = InkGesturesStrings.InsertButtonString;


                CommandBar cmdbar = cmdbars[cmdBarName];
                if (cmdbar == null)
                {
                    Trace.WriteLine("InkCommentBtn: Command bar is null");
                    return null;
                }

                return cmdbar.FindControl(MsoControlType.msoControlButton, InkCommentCmdBarConstants.InkCommentBtnId, InkCmdBarConstants.NULL, InkCmdBarConstants.NULL, false) as CommandBarButton;
            }
        }

        public static CommandBarButton EraserBtn
        {
            get
            {
                if (Connect.Word == null)
                {
                    Trace.WriteLine("EraserBtn: Connect.Word object is null");
                    return null;
                }



                CommandBars cmdbars = Connect.Word.CommandBars;

                object cmdBarName = InkGesturesStrings.InkAnnotationsCommandBarString;

                CommandBar cmdbar = cmdbars[cmdBarName];
                if (cmdbar == null)
                {
                    Trace.WriteLine("EraserBtn command bar is null");
                    return null;
                }


                // As with PenBtn, the Type slot gets InkCmdBarConstants.NULL; a control with
                // eraserBtnId that is not a CommandBarButton comes back as null from the cast.
                return cmdbar.FindControl(InkCmdBarConstants.NULL, InkCmdBarConstants.eraserBtnId, InkCmdBarConstants.NULL, InkCmdBarConstants.NULL, false) as CommandBarButton;
            }
        }


        /// <summary>
        /// Shows the gestures state on both the toolbar toggle and the Tools menu entry, keeping
        /// the attached template's Saved flag as it was before the edits.
        /// </summary>
        public static void SetGesturesText(bool enabled)
        {
            Template template = null;
            // Defaults to true so that, when no template is found, the finally block has nothing
            // to restore.
            bool saved = true;
            try
            {
                if (Connect.Word == null)
                {
                    Trace.WriteLine("OfficeControls.SetGesturesText: Connect.Word is null");
                    return;
                }
                // If reading ActiveDocument throws, control jumps to the outer catch, so neither
                // control is updated and template stays null.
                if (Connect.Word.ActiveDocument != null)
                {
                    template = Connect.Word.ActiveDocument.AttachedTemplate as Template;
                    // A null template counts as saved; otherwise the current Saved value is
                    // captured before any control is touched.
                    saved = template == null || template.Saved;
                }


                // The caption offers the opposite action: enabled=true gives DisableText with the
                // button held down, enabled=false gives EnableText with it up.
                String text = enabled ? InkGesturesStrings.DisableText : InkGesturesStrings.EnableText;


                // Adjust Gestures button in toolbar
                try
                {
                    // Reading ToggleGesturesBtn may create the button and always resets it to
                    // msoButtonUp, so State must be set after this read for the down state to
                    // stick.
                    CommandBarButton btn = ToggleGesturesBtn;

                    if (btn != null)
                    {
                        btn.Caption = text;
                        btn.State = enabled ? Microsoft.Office.Core.MsoButtonState.msoButtonDown : Microsoft.Office.Core.MsoButtonState.msoButtonUp;
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLine("SetGesturesText: Gestures button exception=" + e.Message);
                }


                // A separate try lets the menu caption still update when the toolbar step throws,
                // and the reverse.
                try
                {
                    // Adjust Gestures menu button in Tools menu
                    CommandBarButton btn1 = ToggleGesturesMenu;
                    if (btn1 != null)
                    {
                        btn1.Caption = text;
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLine("SetGesturesText: Gestures menu options= " + e.Message);
                }
            }
            catch(Exception ex)
            {
                Trace.WriteLine("SetGesturesText: Exception retrieving template = " + ex.Message);
            }

            finally
            {

                // Runs even after an exception, so the caption and state changes above leave Saved
                // at the value captured earlier.
                if (template!=null)
                {
                    template.Saved = saved;
                }
            }
        }




        /// <summary>
        /// Returns the gestures toggle on the ink annotations bar, matched by ToggleGesturesTag,
        /// and adds it when absent.
        /// </summary>
        public static CommandBarButton ToggleGesturesBtn
        {
            get
            {
                if (Connect.Word == null)
                {
                    Trace.WriteLine("ToggleGesturesBtn Connect.Word is null");
                    return null;
                }



                CommandBars cmdbars = Connect.Word.CommandBars;
                object cmdBarName = InkGesturesStrings.InkAnnotationsCommandBarString;

                CommandBar inkCmdBar = cmdbars[cmdBarName];
                if (inkCmdBar == null)
                {
                    Trace.WriteLine("ToggleGesturesBtn inkCmdBar is null");
                    return null;
                }

                // Matched by Tag rather than Id, because the button is one this class adds through
                // makeCmdBarBtn.
                CommandBarButton tb = inkCmdBar.FindControl(MsoControlType.msoControlButton, InkCmdBarConstants.NULL, OfficeControlTags.ToggleGesturesTag, InkCmdBarConstants.NULL, false) as CommandBarButton;

                // create button if needed
                if (tb == null)
                {
                    // New buttons start with the EnableText caption, FaceId 0 and no position
                    // argument (-1).
                    tb = makeCmdBarBtn(inkCmdBar, InkGesturesStrings.EnableText /* text */, OfficeControlTags.ToggleGesturesTag, 0 /* imgId */, -1 /* index */);
                }


                if (tb == null)
                {
                    Trace.WriteLine("ToggleGesturesBtn unable to toggle gestures button. Button is null");
                    return null;
                }

                // Every read puts the button in the up state, including when it already existed in
                // the down state.
                tb.State = Microsoft.Office.Core.MsoButtonState.msoButtonUp;

                return tb;
            }
        }

        /// <summary>
        /// Same find-or-create pattern as ToggleGesturesBtn, but on the bar named by
        /// ToolsMenuString and matched by ToggleGesturesMenuTag.
        /// </summary>
        public static CommandBarButton ToggleGesturesMenu
        {
            get
            {
                if (Connect.Word == null)
                {
                    Trace.WriteLine("ToggleGesturesMenu Connect.Word is null");
                    return null;
                }

                CommandBars cmdbars = Connect.Word.CommandBars;
                object cmdBarName = InkGesturesStrings.ToolsMenuString;

                CommandBar toolsCmdBar = cmdbars[cmdBarName];
                if (toolsCmdBar == null)
                {
                    Trace.WriteLine("ToggleGesturesMneu command bar is null");
                    return null;
                }

                CommandBarButton tb = toolsCmdBar.FindControl(MsoControlType.msoControlButton, InkCmdBarConstants.NULL, OfficeControlTags.ToggleGesturesMenuTag, InkCmdBarConstants.NULL, false) as CommandBarButton;

                // create button if needed
                if (tb == null)
                {
                    tb = makeCmdBarBtn(toolsCmdBar, InkGesturesStrings.EnableText, OfficeControlTags.ToggleGesturesMenuTag, 0 /* imgId */, -1 /* index */);
                }
                if (tb == null)
                {
                    Trace.WriteLine("ToggleGesturesMenu unable to toggle gestures button. Button is null");
                    return null;
                }

                tb.State = Microsoft.Office.Core.MsoButtonState.msoButtonUp;

                return tb;
            }
        }


        /// <summary>
        /// Finds or adds the options entry on the Tools bar by OptionsMenuTag; unlike the toggle
        /// getters it does not touch State.
        /// </summary>
        public static CommandBarButton OptionsMenu
        {
            get
            {
                if (Connect.Word == null)
                {
                    Trace.WriteLine("OptionsMenu Connect.Word is null");
                    return null;
                }


                CommandBars cmdbars = Connect.Word.CommandBars;
                object cmdBarName = InkGesturesStrings.ToolsMenuString;

                CommandBar cmdbar = cmdbars[cmdBarName];
                if (cmdbar == null)
                {
                    Trace.WriteLine("OptionsMenu command bar is null");
                    return null;
                }


                // Find existing options menu
                CommandBarButton btn = cmdbar.FindControl(MsoControlType.msoControlButton, InkCmdBarConstants.NULL, OfficeControlTags.OptionsMenuTag, InkCmdBarConstants.NULL, false) as CommandBarButton;

                // create button if needed
                if (btn == null)
                {
                    btn = makeCmdBarBtn(cmdbar, InkGesturesStrings.OptionsText, OfficeControlTags.OptionsMenuTag, 0 /* imgId */, -1 /* index */);
                }

                if (btn == null)
                {
                    Trace.WriteLine("OptionsMenu button is null");
                    return null;
                }

                return btn;

            }
        }


        /// <summary>
        /// Finds or adds the gestures help entry on the help bar, wrapping both COM lookups in try
        /// blocks so a failure returns null instead of throwing.
        /// </summary>
        public static CommandBarButton GesturesHelpBtn
        {
            get
            {
                if (Connect.Word == null)
                {
                    Trace.WriteLine("GesturesHelpBtn Connect.Word is null");
                    return null;
                }

                CommandBars cmdbars = Connect.Word.CommandBars;
                object cmdBarName = InkGesturesStrings.HelpMenuString;
                CommandBar helpCmdBar = null;
                try
                {
                    helpCmdBar = cmdbars[cmdBarName];
                    if (helpCmdBar == null)
                    {
                        Trace.WriteLine("GesturesHelpBtn command bar is null");
                        return null;
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLine("GesturesHelpBtn: CommandBar look up throws exception: " + e.Message);
                    return null;
                }

                CommandBarButton tb = null;
                try
                {
                    tb = helpCmdBar.FindControl(MsoControlType.msoControlButton, InkCmdBarConstants.NULL, OfficeControlTags.GesturesHelpBtnTag, InkCmdBarConstants.NULL, false) as CommandBarButton;
                }
                catch (Exception e)
                {
                    Trace.WriteLine("GesturesHelpBtn: FindControl look up throws exception: " + e.Message);
                    return null;
                }
                // create button if needed
                if (tb == null)
                {
                    // Passes 2 as the Before position, so a new help entry is placed at index 2 on
                    // the bar rather than in the default position.
                    tb = makeCmdBarBtn(helpCmdBar, InkGesturesStrings.InkGesturesHelpText, OfficeControlTags.GesturesHelpBtnTag, 0 /* imgId */, 2 /*index */);
                }
                if (tb == null)
                {
                    // Only traces; tb is still null and is returned as such below.
                    Trace.WriteLine("GesturesHelpBtn button is null");
                }

                return tb;

            }
        }

        /// <summary>
        /// Has no Connect.Word null check; a null Word object raises an exception inside the try,
        /// which is caught and gives null.
        /// </summary>
        public static CommandBar InkDrawingWritingBar
        {
            get
            {
                CommandBar cmdbar = null;
                try
                {
                    CommandBars cmdbars = Connect.Word.CommandBars;
                    object cmdBarName = InkGesturesStrings.InkDrawingAndWritingCommandBarString;

                    cmdbar = cmdbars[cmdBarName];
                }
                catch (Exception e)
                {
                    Trace.WriteLine("InkDrawingWritingBar exception: " + e.Message);
                }
                return cmdbar;
            }
        }

        /// <summary>
        /// Walks the bar's controls instead of calling FindControl and returns the first
        /// CommandBarButton whose Id is 7502, or null if none matches.
        /// </summary>
        public static CommandBarButton InkDrawingWritingEraserBtn
        {
            get
            {
                CommandBar cmdbar = InkDrawingWritingBar;

                if (cmdbar == null)
                {
                    Trace.WriteLine("InkDrawingWritingEraserBtn commandbar is null");
                    return null;
                }

                IEnumerator controlIter = cmdbar.Controls.GetEnumerator();
                if (controlIter == null)
                {
                    Trace.WriteLine("InkDrawingWritingEraserBtn: controls enumerator is null");
                    return null;
                }

                CommandBarButton result = null;
                while (controlIter.MoveNext())
                {
                    // Controls that are not CommandBarButton become null through the as-cast and
                    // are skipped.
                    result = (controlIter.Current) as CommandBarButton;
                    if (result != null && result.Id == 7502)
                        return result;
                }

                return null;
            }
        }


        /// <summary>
        /// Same walk as InkDrawingWritingEraserBtn, but matches the first CommandBarPopup whose Id
        /// is 7880.
        /// </summary>
        public static CommandBarPopup InkDrawingWritingPenBtn
        {
            get
            {
                CommandBar cmdbar = InkDrawingWritingBar;

                if (cmdbar == null)
                {
                    Trace.WriteLine("InkDrawingWritingPenBtn commandbar is null");
                    return null;
                }


                IEnumerator controlIter = cmdbar.Controls.GetEnumerator();
                if (controlIter == null)
                {
                    Trace.WriteLine("InkDrawingWritingPenBtn: controls enumerator is null");
                    return null;
                }

                while (controlIter.MoveNext())
                {
                    CommandBarPopup result = (controlIter.Current) as CommandBarPopup;
                    if (result!=null && result.Id == 7880)
                        return result;
                }

                return null;
            }
        }


        /// <summary>
        /// Searches the bar named by InsertButtonString for the button with Id 17; any COM
        /// exception is traced and gives null.
        /// </summary>
        public static CommandBarButton ChartInsertBtn
        {
            get
            {
                CommandBar inkCmdBar = null;

                try
                {
  
                    inkCmdBar = Connect.Word.CommandBars[InkGesturesStrings.InsertButtonString];
                    if (inkCmdBar == null)
                    {
                        Trace.WriteLine("ChartInsertBtn: CommandBar is null");
                        return null;
                    }

                    // Recursive is true here, so controls inside this bar's popups are searched as
                    // well.
                    return inkCmdBar.FindControl(MsoControlType.msoControlButton, 17 /* control id */, InkCmdBarConstants.NULL /* tag */, InkCmdBarConstants.NULL, true) as CommandBarButton;
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ChartInsertBtn: " + e.Message);
                }
                return null;
            }
        }



        /// <summary>
        /// Same lookup as ChartInsertBtn on the same bar, with Id 9405 and a recursive search.
        /// </summary>
        public static CommandBarButton InkDrawingBtn
        {
            get
            {
                CommandBar insertBar = null;

                try
                {
                    insertBar = Connect.Word.CommandBars[InkGesturesStrings.InsertButtonString];
                    if (insertBar == null)
                    {
                        Trace.WriteLine("InkDrawingBtn: Button is null");
                        return null;
                    }

                    return insertBar.FindControl(MsoControlType.msoControlButton, 9405 /* control id */, InkCmdBarConstants.NULL /* tag */, InkCmdBarConstants.NULL, true) as CommandBarButton;
                }
                catch (Exception e)
                {
                    Trace.WriteLine("InkDrawingBtn: " + e.Message);
                }
                return null;
            }
        }


        /// <summary>
        /// Looks up markupBtnId on the ink annotations bar without searching nested controls;
        /// exceptions are traced and give null.
        /// </summary>
        public static CommandBarButton MarkupBtn
        {
            get
            {
                CommandBar bar = null;

                try
                {
                    bar = Connect.Word.CommandBars[InkGesturesStrings.InkAnnotationsCommandBarString];
                    if (bar == null)
                    {
                        Trace.WriteLine("MarkupBtn: Button is null");
                        return null;
                    }

                    return bar.FindControl(MsoControlType.msoControlButton, InkCmdBarConstants.markupBtnId, InkCmdBarConstants.NULL /* tag */, InkCmdBarConstants.NULL, false) as CommandBarButton;
                }
                catch (Exception e)
                {
                    Trace.WriteLine("MarkupBtn: " + e.Message);
                }
                return null;
            }
        }




        /// <summary>
        /// Adds a button to cmdBar and sets its caption, tag, face and style; returns null when the
        /// bar is null or the add fails.
        /// </summary>
        private static CommandBarButton makeCmdBarBtn(CommandBar cmdBar, String caption, String tag, int imgId, int before)
        {
            if (cmdBar == null)
            {
                Trace.WriteLine("makeCmdBarBtn: cmdBar is null");
                return null;
            }
            CommandBarButton tb = null;
            try
            {
                // Controls.Add takes Type, Id, Parameter, Before and Temporary; a negative before
                // puts InkCmdBarConstants.NULL in the Before slot, and true makes the control
                // temporary, so Word does not keep it after closing and the getters re-create it
                // when needed.
                tb = cmdBar.Controls.Add(MsoControlType.msoControlButton, InkCmdBarConstants.NULL, InkCmdBarConstants.NULL,
                                                         before < 0 ? InkCmdBarConstants.NULL : before,
                                                         true) as CommandBarButton;



            }
            catch (Exception e)
            {
                Trace.WriteLine("makeCmdBarBtn: " + e.Message);
            }

            // Add may have thrown above, leaving tb null, so nothing below runs on a missing
            // button.
            if (tb == null)
            {
                Trace.WriteLine("makeCmdBarBtn: Button is null");
                return null;
            }

            tb.Caption = caption;
            // The tag set here is what the getters later pass to FindControl, so it must match the
            // OfficeControlTags value they search for.
            tb.Tag = tag;
            tb.FaceId = imgId;
            // FaceId 0 selects a caption-only style, and any other value selects icon and caption;
            // every caller in this class passes 0.
            tb.Style = (imgId == 0 ? Microsoft.Office.Core.MsoButtonStyle.msoButtonCaption : Microsoft.Office.Core.MsoButtonStyle.msoButtonIconAndCaption);


            return tb;
        }


        /// <summary>
        /// Uses the same enabled-to-caption mapping as SetGesturesText for any given button, but
        /// leaves its State and the template's Saved flag alone.
        /// </summary>
        public static void UpdateToggleBtnCaption(CommandBarButton btn, bool enabled)
        {
            setToggleButtonCaption(btn, enabled ? InkGesturesStrings.DisableText : InkGesturesStrings.EnableText);
        }




        /// <summary>
        /// Sets the caption on a non-null button; only COMException is caught and traced, so other
        /// exception types reach the caller.
        /// </summary>
        public static void setToggleButtonCaption(CommandBarButton btn, String text)
        {
            if (btn == null)
            {
                Trace.WriteLine("setToggleButtonCaption: btn is null");
                return;
            }
            try
            {
                btn.Caption = text;
            }
            catch (System.Runtime.InteropServices.COMException ce)
            {
                Trace.WriteLine(ce.Message);
                Trace.WriteLine(ce.StackTrace);
            }

        }

    }
}
