/*
 * Classifies pen strokes as document-editing gestures. It reports a WordGesture code through a ref
 * parameter and, for some gestures, a hot point or recognised text as well. Entry points choose a
 * path by stroke count: single strokes run an ordered chain of geometric detectors over points,
 * cusps and bounding boxes, while multi-stroke ink goes to handwriting recognition. Word-list
 * recognition runs setWordList, then recog, which calls recoTest, on a Microsoft.Ink
 * RecognizerContext that is disposed afterwards. Detectors combine stroke geometry with
 * text-relative measurements from the shared AppBridge, and AppOptions switches decide which
 * gestures may be reported.
 */
using System;
using System.Drawing;
using Microsoft.Ink;
using System.Collections;
using System.Globalization;
namespace DradaZo.InkGestures
{
	internal partial class GestureRecognizer
	{
        /// <summary>
        /// Locale id of US English. recoTest applies its confidence filtering only when the current
        /// culture has this id, and lets every NoError result through otherwise.
        /// </summary>
        public const int EnUsLcid = 1033;
        /// <summary>
        /// Source of the ink overlay and of text-relative measurements: font-height ratio, whether
        /// a point sits above or below text, and whether strokes lie within one word or within the
        /// selection. The detectors combine these with stroke geometry. It is set once by the
        /// constructor.
        /// </summary>
        private AppBridge appBridge = null;
        /// <summary>
        /// Holds the per-gesture switches, consulted through IsGestureEnabled before a gesture is
        /// reported. The one exception is the chevron-with-text path in MultipleStrokeGesture.
        /// </summary>
        private AppOptions appOptions = null;

        /// <summary>
        /// Gesture codes reported through the ref gesture parameters. Members up to wgOpenBracket
        /// carry explicit values; the rest take implicit values counting on from 25. Inserting or
        /// reordering a member after that point therefore renumbers every later member.
        /// </summary>
        public enum WordGesture
        {
            wgUnknown = 0,
            wgSingleUnderlineShort = 1,
            wgSingleUnderlineLong = 2,
            wgDoubleUnderlineShort=3,
            wgDoubleUnderlineLong=4,
            wgTrippleUnderlineShort=5,
            wgTrippleUnderlineLong=6,
            wgSquiggle=7,
            wgDownLeft=8,
            wgScratchout=9,
            wgTap=10,
            wgCurlicue=11,
            wgChevronUp=12,
            wgChevronDown=13,
            wgChevronUpWithString=14,
            wgArrowRight=15,
            wgArrowLeft=16,
            wgArrowUp=17,
            wgArrowDown=18,
            wgCircle=19,
            wgSemiCircleLeft=20,
            wgSemiCircleRight=21,
            wgLeftToRightDiagonalShort=22,
            wgLeft=23,
            wgOpenBracket=24,
            /// <summary>
            /// First implicitly numbered member, so it is 25; wgPoundSymbol is 26 and
            /// wgBulletSymbol is 27.
            /// </summary>
            wgCloseBracket,
            wgPoundSymbol,
            wgBulletSymbol,

            /// <summary>
            /// Codes recog reports for a recognised F, S or P letter, a 1, 2 or 1.5 spacing digit,
            /// or a plus sign written over a selection. Lower-case recognitions map to wgF, wgS and
            /// wgP there.
            /// </summary>
            wgF,
            wgf,
            wgP,
            wgp,
            wgS,
            wgs,
            wg1,
            wg2,
            wg1_5,
            wgPlusSymbol,

            /// <summary>
            /// recog chooses wgReplacePunctuation when punctuation is allowed but Strong confidence
            /// was requested. The other members here come from recog's Poor-confidence size tests,
            /// and wgPeriod also comes from SingleStrokeGesture's dot test.
            /// </summary>
            wgReplacePunctuation,
            wgPeriod,
            wgComma,
            wgExclamationMark,
            wgQuestionMark,
            wgColon,
            wgSemicolon,
            wgOpenQuote,
            wgCloseQuote,

            wgLineTo,
            wgStringAboveSelection,
            wgTranspose,
        };



        /// <summary>
        /// Both references must be non-null: the recognition methods dereference them without null
        /// checks.
        /// </summary>
        public GestureRecognizer(AppBridge appBridge, AppOptions appOptions)
        {
            this.appBridge = appBridge;
            this.appOptions = appOptions;
        }

        /// <summary>
        /// Entry point for strokes written over or near a selection. A single stroke goes through
        /// the full SingleStrokeGesture chain with a scratch hot point and text argument, which are
        /// then dropped, so the caller gets only the gesture. Two or more strokes skip the shape
        /// detectors and go straight to command word-list recognition.
        /// </summary>
        public bool IsSelectionGesture(Strokes strokes, ref WordGesture gesture, bool inSel, bool singleCharPunctuationInSelection, char singleCharPunctuation, 
            bool isSmall, RangeLocation rangeLoc)
        {
            if (strokes.Count == 1)
            {
                string str = "";
                Point hotPoint = new Point(0, 0);
                return SingleStrokeGesture(strokes, strokes[0], ref gesture, inSel, singleCharPunctuationInSelection, singleCharPunctuation, isSmall, rangeLoc, ref hotPoint, ref str);
            }
            else
                return SelectionGesture(strokes, ref gesture, inSel, singleCharPunctuationInSelection, singleCharPunctuation);
        }

        /// <summary>
        /// Tries the single-stroke detectors in a fixed order and reports the first match. A shape
        /// that satisfies two detectors gets whichever is tested earlier, so reordering these
        /// blocks changes results. Only the transpose and chevron tests write hotPoint, and args is
        /// not written here. The transpose, selection and punctuation tests use the collection
        /// form, strokes; the other shape tests examine stroke.
        /// </summary>
        public bool SingleStrokeGesture(Strokes strokes, Stroke stroke, ref WordGesture gesture, bool strokesAreContainedInSelection, bool singleCharPunctuationInSelection, char singleCharPunctuation,
            bool isSmall, RangeLocation rangeLoc,
            ref Point hotPoint, ref string args)
        {
            // Inside a selection, a dot becomes a bullet-list command. Outside one it becomes a
            // period only when the caller marks it small and it lies in the middle or bottom band
            // of the range. Any other dot falls through to the remaining tests.
            if (IsDot(stroke))
            {
                if (appOptions.IsGestureEnabled(AppOptions.GestureEnum.BulletList))
                {
                    if (strokesAreContainedInSelection)
                    {
                        gesture = WordGesture.wgBulletSymbol;
                        return true;
                    }
                }

                if (appOptions.IsGestureEnabled(AppOptions.GestureEnum.Punctuation))
                {
                    if (isSmall)
                    {
                        if (rangeLoc==RangeLocation.BottomOfRange || rangeLoc==RangeLocation.MiddleOfRange)
                        {
                            gesture = WordGesture.wgPeriod;
                            return true;
                        }
                    }

                }
            }

            if (appOptions.IsGestureEnabled(AppOptions.GestureEnum.Transpose))
            {
                // Tested before the squiggle and underline checks, so a T-shaped stroke that would
                // also pass those checks is reported as a transpose. On success, hotPoint is the
                // centre of the mark's middle vertical run.
                if (IsTransposeGesture(strokes, ref hotPoint))
                {
                    gesture = WordGesture.wgTranspose;
                    return true;
                }
            }



            if (appOptions.IsGestureEnabled(AppOptions.GestureEnum.Italics))
            {
                if (IsSquiggle(stroke))
                {
                    gesture = WordGesture.wgSquiggle;
                    return true;
                }
            }

            if (appOptions.IsGestureEnabled(AppOptions.GestureEnum.Underline))
            {
                if (IsHorizontalLine(stroke))
                { // Single Underline
                    gesture = WordGesture.wgSingleUnderlineLong;
                    return true;
                }
            }

            if (appOptions.IsGestureEnabled(AppOptions.GestureEnum.SelectWord))
            {
                // Circling is refused when the stroke lies inside the selection. Such a loop is
                // then left to the selection recognition further down.
                if (IsClosedShape(stroke))
                {
                    if (!strokesAreContainedInSelection)
                    { // can't circle a selected character
                        gesture = WordGesture.wgCircle;
                        return true;
                    }
                }
            }

            if (appOptions.IsGestureEnabled(AppOptions.GestureEnum.SelectRight))
            {
                if (IsOpenBracket(stroke))
                {
                    gesture = WordGesture.wgOpenBracket;
                    return true;
                }
            }

            if (appOptions.IsGestureEnabled(AppOptions.GestureEnum.SelectLeft))
            {
                if (IsCloseBracket(stroke))
                {
                    gesture = WordGesture.wgCloseBracket;
                    return true;
                }
            }

            // From here on, a stroke lying within the selection is handed wholly to command
            // word-list recognition, and its result is returned as is. The chevron and punctuation
            // tests below therefore only see strokes outside a selection.
            if (strokesAreContainedInSelection)
            {
                return SelectionGesture(strokes, ref gesture, strokesAreContainedInSelection, singleCharPunctuationInSelection, singleCharPunctuation);
            }

            if (appOptions.IsGestureEnabled(AppOptions.GestureEnum.Insert))
            {
                // Caret-shaped stroke for inserting text; on success hotPoint receives the caret's
                // apex.
                if (IsChevronUp(stroke, ref hotPoint))
                {
                    gesture = WordGesture.wgChevronUp;
                    return true;
                }
            }

            // Last resort: one-stroke punctuation, recognised against the word list that holds
            // only period and comma.
            if (IsPunctuation(strokes, ref gesture, singleCharPunctuationInSelection, 1) && appOptions.IsGestureEnabled(AppOptions.GestureEnum.Punctuation))
                return true;

            // if here, we have no idea what this is yet...
            return false;
        }

        /// <summary>
        /// Two-stroke ink is tested only as punctuation, using the two-stroke word list: semicolon,
        /// exclamation mark, question mark, colon and double quote.
        /// </summary>
        public bool TwoStrokeGesture(Strokes strokes, Stroke stroke, ref WordGesture gesture, 
            bool strokesAreContainedInSelection, 
            bool singleCharPunctuationInSelection, char singleCharPunctuation,
            bool isSmall, RangeLocation rangeLoc, ref Point hotPoint, ref string args)
        {
            if (IsPunctuation(strokes, ref gesture, singleCharPunctuationInSelection, 2) && appOptions.IsGestureEnabled(AppOptions.GestureEnum.Punctuation))
                return true;

            return false;
        }



        /// <summary>
        /// Recognises a caret followed by handwritten text. First, stroke must pass IsChevronUp,
        /// which sets hotPoint to the apex. Then InsertedTextAbove must find text above that point
        /// and recognise it, leaving the text in args. No option switch is consulted on this path.
        /// </summary>
        public bool MultipleStrokeGesture(Strokes strokes, Stroke stroke, ref WordGesture gesture,
            bool strokesAreContainedInSelection,
            bool singleCharPunctuationInSelection, char singleCharPunctuation,
            bool isSmall, RangeLocation rangeLoc,
            ref Point hotPoint, ref string args)
        {
            if (IsChevronUp(stroke, ref hotPoint))
            {
                if (InsertedTextAbove(strokes, hotPoint, ref args))
                {
                    gesture = WordGesture.wgChevronUpWithString;
                    return true;
                }
            }
            
            return false;
        }

        /// <summary>
        /// Decides whether the strokes after the first form text written over a caret and, if so,
        /// recognises it. Stroke 0 is taken as the caret, and strokes 1 to n-1 are merged into one
        /// box. That box's bottom must be above the caret's bottom and less than two caret heights
        /// above hotPoint. Its top must be at least 4 units above the caret's top, its centre less
        /// than one and a half caret heights below hotPoint, and its left edge less than two caret
        /// widths left of hotPoint.
        /// </summary>
        public bool InsertedTextAbove(Strokes strokes, Point hotPoint, ref string args)
        {
            int cnt = strokes.Count;
            if (strokes.Count <= 1)   // must be more than 1 stroke - 1st stroke is chevron, other strokes are the overwritten string
                return false;

            Rectangle chevronBounds = strokes[0].GetBoundingBox();   // chevron boundBox

            // Seeds the merged box with stroke 1, so the caret's own box never enters it. Example
            // with a caret 400 high and hotPoint.Y of 1000: the text centre needs Y under 1600,
            // and the text bottom needs Y over 200.
            Rectangle bounds = strokes[1].GetBoundingBox();
            for (int ii=2; ii<cnt; ii++)
            {
                Rectangle strokeBounds = strokes[ii].GetBoundingBox();
                UnionBounds(ref bounds, strokeBounds);
            }

            Point pt = MidPoint(bounds);
            if (pt.Y < (hotPoint.Y + (chevronBounds.Height * 3) / 2) &&
                (hotPoint.Y - 2*chevronBounds.Height) < bounds.Bottom && bounds.Bottom < chevronBounds.Bottom && bounds.Top < (chevronBounds.Top-4) &&
                bounds.X > (hotPoint.X - (2*chevronBounds.Width)))
            {// must overlap in X
                RecognitionStatus recognitionStatus;
                RecognizerContext rc = new RecognizerContext();
                
                // Text is read from the ink overlay's own stroke collection, skipping its first
                // stroke, rather than from the strokes parameter. The context gets no word list or
                // factoid, so free handwriting is accepted.
                InkOverlay inkOverlay = appBridge.GetInkOverlay();
                int [] strokeIds = new int[inkOverlay.Ink.Strokes.Count-1];
                int ii;
                for (ii=0; ii< strokeIds.Length; ii++)
                    strokeIds[ii] = inkOverlay.Ink.Strokes[ii+1].Id;  
                Strokes textStrokes = inkOverlay.Ink.CreateStrokes(strokeIds);            
                rc.Strokes = textStrokes;
 
                RecognitionResult rs = rc.Recognize(out recognitionStatus);
                // On NoError the top string becomes args; the context is disposed on both exits.
                if (recognitionStatus == RecognitionStatus.NoError)
                {
                    args = rs.TopString;
                    rc.Dispose();
                    return true;
                }
                rc.Dispose();
            }

            return false;
        }

        /// <summary>
        /// Free-text recognition with a default context that has no word list or factoid. args is
        /// written only when recognition reports NoError; otherwise it keeps the caller's value.
        /// </summary>
        public bool RecognizeStrokesAsString(Strokes strokes, ref string args)
        {
            RecognitionStatus recognitionStatus;
            RecognizerContext rc = new RecognizerContext();
            rc.Strokes = strokes;
            RecognitionResult rs = rc.Recognize(out recognitionStatus);
            if (recognitionStatus == RecognitionStatus.NoError)
            {
                args = rs.TopString;
                rc.Dispose();
                return true;
            }

            rc.Dispose();
            return false;
        }


        /// <summary>
        /// Widens bounds by moving its left and top edges through X and Y, then recomputing Width
        /// and Height from the current X and Y. Example: bounds (10,10, 20x20) and strokeBounds
        /// (5,25, 40x10). X becomes 5, Width becomes 45-5=40, Y stays 10 and Height becomes
        /// 35-10=25, giving (5,10, 40x25).
        /// </summary>
        public void UnionBounds(ref Rectangle bounds, Rectangle strokeBounds)
        {
            if (strokeBounds.X < bounds.X)
                bounds.X = strokeBounds.X;
            if (strokeBounds.Y < bounds.Y)
                bounds.Y = strokeBounds.Y;
            if (strokeBounds.Right > bounds.Right)
                bounds.Width = strokeBounds.Right - bounds.X;
            if (strokeBounds.Bottom > bounds.Bottom)
                bounds.Height = strokeBounds.Bottom - bounds.Y;
        }

        /// <summary>
        /// Integer centre of a rectangle. The halves truncate, so a box from 0 to 5 has its centre
        /// at 2.
        /// </summary>
        public Point MidPoint(Rectangle bounds)
        {
            return new Point((bounds.Left + bounds.Right) / 2, (bounds.Top + bounds.Bottom) / 2);
        }

        /// <summary>
        /// Recognises small handwritten punctuation outside a selection. The strokes must lie
        /// within one word (threshold 25 for one stroke, 100 for two) and must not fall inside the
        /// current selection. The recognizer is then limited to the punctuation word list for
        /// numStrokes and run at Poor confidence. Any stroke count other than 1 or 2 leaves the
        /// word list empty.
        /// </summary>
        public bool IsPunctuation(Strokes strokes, ref WordGesture gesture, bool inSel, int numStrokes)
        {
            if (strokes==null || strokes.Count==0)
                return false;

            int threshold = 25;
            if (numStrokes == 2)
                threshold = 100;
            bool strict = appBridge.StrokesContainedInOneWord(strokes, threshold);

            if (!strict)
                return false;

            if (appBridge.StrokesInSelection(strokes, 25, 25))
                return false;

            RecognizerContext rc = new RecognizerContext();

            bool commandsAllowedInSel = false;
            bool allowPunctuation = true;
            setWordList(ref rc, commandsAllowedInSel, allowPunctuation, numStrokes);

            rc.Factoid = "WORDLIST";
            rc.RecognitionFlags = RecognitionModes.WordMode;

            rc.Strokes = strokes;

            // allowPunctuation arrives in recog as singleCharPunctuationInSelection. At Poor
            // confidence recoTest accepts any NoError result, so recog's size tests do the
            // filtering.
            bool recognized = recog(rc, ref gesture, inSel, allowPunctuation, RecognitionConfidence.Poor, numStrokes, strokes);
            if (recognized)
            {
                // A period, comma, colon or semicolon wider than 500 units is rejected. recog puts
                // no size limit on semicolons, so for example a semicolon spanning 620 units is
                // accepted by recog and turned away here.
                if (gesture == WordGesture.wgPeriod ||
                    gesture == WordGesture.wgComma ||
                    gesture == WordGesture.wgColon ||
                    gesture == WordGesture.wgSemicolon)
                {// validate that this is not part of some big scribbly graph
                    Rectangle bounds = strokes.GetBoundingBox();
                    if (bounds.Width > 500)
                        recognized = false;
                }

            }
            rc.Dispose();
            return recognized;
        }

        /// <summary>
        /// Detects a single-stroke transpose mark: three runs that are mostly vertical, joined by
        /// two that are mostly horizontal, located through cusp indices from FindCusps. Exactly six
        /// cusps use a strict test in which every condition must hold; other counts build a score
        /// from the same conditions. Both paths also judge where the middle of the mark sits
        /// against text above and below it, and compare the stroke height with the font height
        /// there.
        /// </summary>
        public bool IsTransposeGesture(Strokes strokes, ref Point hotPoint)
        {
            if (strokes == null || strokes.Count!=1)
                return false;

            // Only a stroke that is taller than wide and also over 1000 units wide is turned away
            // here.
            Rectangle bounds = strokes.GetBoundingBox();
            if (bounds.Width < bounds.Height && bounds.Width > 1000)
                return false;

            Stroke stroke = strokes[0];

            ArrayList cusps = FindCusps(stroke);
            // The six-cusp segments run between consecutive cusp points, using the stroke's first
            // and last points rather than cusps 0 and 5.
            if (cusps.Count == 6)
            {
                int deadbandPercent = 40;
                int deadmidbandPercent = 20;

                Point[] pts = stroke.GetPoints();
                if (!IsSegmentVertical(pts[0], pts[(int)cusps[1]], deadbandPercent))
                    return false;
                if (!IsSegmentVertical(pts[(int)cusps[2]], pts[(int)cusps[3]], deadbandPercent))
                    return false;
                if (!IsSegmentVertical(pts[(int)cusps[4]], pts[(pts.Length - 1)], deadbandPercent))
                    return false;

                if (!IsSegmentHorizontal(pts[(int)cusps[1]], pts[(int)cusps[2]], deadmidbandPercent))
                    return false;
                if (!IsSegmentHorizontal(pts[(int)cusps[3]], pts[(int)cusps[4]], deadmidbandPercent))
                    return false;

                // Either of two X orderings rejects the stroke. The first is a start left of cusp
                // 3 with cusp 4 left of cusp 2. The second is a start and cusp 4 both right of
                // cusp 2.
                if (pts[0].X < pts[(int)cusps[3]].X && pts[(int)cusps[4]].X < pts[(int)cusps[2]].X)
                    return false;
                if (pts[0].X > pts[(int)cusps[2]].X && pts[(int)cusps[4]].X > pts[(int)cusps[2]].X)
                    return false;

                hotPoint.X = (pts[(int)cusps[2]].X + pts[(int)cusps[3]].X)/2;   // middle line of T
                hotPoint.Y = (pts[(int)cusps[2]].Y + pts[(int)cusps[3]].Y) / 2;   // middle line of T

                // The middle point must test as above text and as below text, each with tolerance
                // 30, measured from the stroke's top-left and bottom-left corners. The stroke
                // height must also be at most 3.5 font heights at that point.
                if (!appBridge.IsInkPtAboveText(bounds.Left, bounds.Top, hotPoint.X, hotPoint.Y, 30))
                    return false;
                if (!appBridge.IsInkPtBelowText(bounds.Left, bounds.Bottom, hotPoint.X, hotPoint.Y, 30))
                    return false;

                if (appBridge.FontHeightMultiplier(hotPoint.X, hotPoint.Y, bounds.Height) > 3.5)
                    return false;
            }
            else
            { // lets see if we like this...
                // Scoring path. Cusp counts 2 to 5 earn 0.05 to 0.20 and let guessAtTransposeCusps
                // fill the six key points; counts below 2 or above 6 add nothing and leave all six
                // at the origin. Each of seven shape checks adds 0.03, each text-position check
                // 0.125 and the font-height check 0.25, and 0.675 is needed to pass. Without the
                // font-height check the best possible score is 0.20+0.21+0.25=0.66, so that check
                // must pass.
                float pctMatch = 0;
                Point pt1 = new Point(0, 0);
                Point pt2 = new Point(0, 0);
                Point pt3 = new Point(0, 0);
                Point pt4 = new Point(0, 0);
                Point pt5 = new Point(0, 0);
                Point pt6 = new Point(0, 0);
                Point[] pts = stroke.GetPoints();
                switch (cusps.Count)
                {
                    case 2:
                        pctMatch += 0.05f;
                        if (!guessAtTransposeCusps(stroke, cusps, 2, out pt1, out pt2, out pt3, out pt4, out pt5, out pt6))
                            return false;
                        break;
                    case 3:
                        pctMatch += 0.1f;
                        if (!guessAtTransposeCusps(stroke, cusps, 3, out pt1, out pt2, out pt3, out pt4, out pt5, out pt6))
                            return false;
                        break;
                    case 4:
                        pctMatch += 0.15f;
                        if (!guessAtTransposeCusps(stroke, cusps, 4, out pt1, out pt2, out pt3, out pt4, out pt5, out pt6))
                            return false;
                        break;
                    case 5:
                        pctMatch += 0.20f;
                        if (!guessAtTransposeCusps(stroke, cusps, 5, out pt1, out pt2, out pt3, out pt4, out pt5, out pt6))
                            return false;
                        break;
                    case 6:
                        pctMatch += 0.25f;
                        pt1 = pts[0];
                        pt2 = pts[(int)cusps[1]];
                        pt3 = pts[(int)cusps[2]];
                        pt4 = pts[(int)cusps[3]];
                        pt5 = pts[(int)cusps[4]];
                        pt6 = pts[pts.Length - 1];
                        break;
                }

                int deadbandPercent = 40;
                int deadmidbandPercent = 20;

                if (IsSegmentVertical(pt1, pt2, deadbandPercent))
                {
                    pctMatch += 0.03f;
                }
                if (IsSegmentVertical(pt3, pt4, deadbandPercent))
                {
                    pctMatch += 0.03f;
                }
                if (IsSegmentVertical(pt5, pt6, deadbandPercent))
                {
                    pctMatch += 0.03f;
                }
                if (IsSegmentHorizontal(pt2, pt3, deadmidbandPercent))
                {
                    pctMatch += 0.03f;
                }
                if (IsSegmentHorizontal(pt4, pt5, deadmidbandPercent))
                {
                    pctMatch += 0.03f;
                }

                if (pt1.X >= pt4.X || pt5.X >= pt3.X)   // critical
                {
                    pctMatch += 0.03f;
                }

                if (pt1.X <= pt3.X || pt5.X <= pt3.X)
                {
                    pctMatch += 0.03f;
                }

                hotPoint.X = (pt3.X + pt4.X) / 2;   // middle line of T
                hotPoint.Y = (pt3.Y + pt4.Y) / 2;   // middle line of T
                if (appBridge.IsInkPtAboveText(bounds.Left, bounds.Top, hotPoint.X, hotPoint.Y, 30))
                {
                    pctMatch += 0.125f;
                }
                if (appBridge.IsInkPtBelowText(bounds.Left, bounds.Bottom, hotPoint.X, hotPoint.Y, 30))
                {
                    pctMatch += 0.125f;
                }

                if (appBridge.FontHeightMultiplier(hotPoint.X, hotPoint.Y, bounds.Height) <= 3.5)
                {
                    pctMatch += 0.25f;
                }

                // Example: four cusps (0.15) plus all five segment checks (0.15), both X checks
                // (0.06), the font check (0.25) and only the above-text check (0.125) total 0.735,
                // which passes. Without the above-text check the total is 0.61, which fails.
                if (pctMatch < 0.675)
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Delegates to a new RecoUtils instance. The result holds boxed ints, used as indices into
        /// stroke.GetPoints().
        /// </summary>
        public ArrayList FindCusps(Stroke stroke)
        {
            RecoUtils u = new RecoUtils();
            return u.FindCusps(stroke);
        }

        /// <summary>
        /// Vertical means the vertical distance strictly exceeds the horizontal one; an exact
        /// 45-degree segment is neither vertical nor horizontal. Example: (0,0) to (30,80) is
        /// vertical.
        /// </summary>
        public bool IsSegmentVertical(Point pt1, Point pt2, int deadbandPercent)
        {
            int dx = Math.Abs(pt1.X - pt2.X);
            int dy = Math.Abs(pt1.Y - pt2.Y);
            return dx < dy;
        }

        /// <summary>
        /// Mirror of IsSegmentVertical: a segment is horizontal when dx is strictly larger, so
        /// (0,0) to (80,30) is horizontal.
        /// </summary>
        public bool IsSegmentHorizontal(Point pt1, Point pt2, int deadbandPercent)
        {
            int dx = Math.Abs(pt1.X - pt2.X);
            int dy = Math.Abs(pt1.Y - pt2.Y);
            return dx > dy;
        }

        /// <summary>
        /// Recognises a command written over a selection. Here setWordList always builds the
        /// twelve-entry command list, so the word list holds no punctuation. recog runs at Strong
        /// confidence: outside US English any NoError result counts, while in US English recoTest
        /// admits Strong results plus a few listed exceptions. When
        /// singleCharPunctuationInSelection is set, punctuation is enabled and no command matched,
        /// recog reports wgReplacePunctuation.
        /// </summary>
        public bool SelectionGesture(Strokes strokes, ref WordGesture gesture, bool inSel, bool singleCharPunctuationInSelection, char singleChar)
        {
            if (strokes==null || strokes.Count == 0)
                return false;

            RecognizerContext rc = new RecognizerContext();

            bool commandsAllowedInSel = true;
            bool allowPunctuation = singleCharPunctuationInSelection;

            setWordList(ref rc, commandsAllowedInSel, allowPunctuation, strokes.Count);

            rc.Factoid = "WORDLIST";
            rc.RecognitionFlags = RecognitionModes.WordMode;

            rc.Strokes = strokes;
            // numStrokes is passed as 1 whatever the stroke count. It only affects recog's
            // two-stroke semicolon spellings, which a Strong request never reaches.
            bool recognized = recog(rc, ref gesture, inSel, allowPunctuation, RecognitionConfidence.Strong, 1, strokes);
            rc.Dispose();
            return recognized;
        }

        /// <summary>
        /// Replaces the context's word list. Command mode adds twelve strings: F, f, P, p, S, s, 1,
        /// 2, 1.5, *, # and +. Otherwise, if punctuation is allowed, one stroke adds period and
        /// comma, and two strokes add semicolon, exclamation mark, question mark, colon and double
        /// quote. Every other combination leaves the list empty.
        /// </summary>
        public void setWordList(ref RecognizerContext rc, bool commandsSupportedInSelections, bool allowPunctuation, int numStrokes)
        {
            WordList pWordList = new WordList();

            if (commandsSupportedInSelections)
            {
                pWordList.Add("F");
                pWordList.Add("f");
                pWordList.Add("P");
                pWordList.Add("p");
                pWordList.Add("S");
                pWordList.Add("s");
                pWordList.Add("1");
                pWordList.Add("2");
                pWordList.Add("1.5");
                pWordList.Add("*");
                pWordList.Add("#");
                pWordList.Add("+");
            }
            else
            {
                if (allowPunctuation)
                {
                    if (numStrokes == 1)
                    {
                        pWordList.Add(".");
                        pWordList.Add(",");
                    }

                    if (numStrokes == 2)
                    {
                        pWordList.Add(";");
                        pWordList.Add("!");
                        pWordList.Add("?");
                        pWordList.Add(":");
                        pWordList.Add("\"");
                    }

                }
            }

            rc.WordList = pWordList;
        }

        private bool recoTest(RecognitionResult rs, RecognitionConfidence conf)
        {
            if (CultureInfo.CurrentCulture.LCID != EnUsLcid)
                return true;
            if (rs.TopAlternate.Confidence == RecognitionConfidence.Strong || conf == RecognitionConfidence.Poor)
                return true;
            if (((rs.TopString == @"1" || rs.TopString == @"|") && (rs.TopAlternate.Confidence == RecognitionConfidence.Poor || rs.TopAlternate.Confidence == RecognitionConfidence.Intelligible || rs.TopAlternate.Confidence == RecognitionConfidence.Strong)))
                return true;
            if ((rs.TopString == @"I") && rs.TopAlternate.Confidence == RecognitionConfidence.Poor)
                return true;
            if ((rs.TopString == @"Z" || rs.TopString == @"z") && rs.TopAlternate.Confidence == RecognitionConfidence.Poor)
                return true;
            if ((rs.TopString == @"+" || rs.TopString == @"t") && (rs.TopAlternate.Confidence == RecognitionConfidence.Poor || rs.TopAlternate.Confidence == RecognitionConfidence.Intelligible || rs.TopAlternate.Confidence == RecognitionConfidence.Strong))
                return true;
            return false;
        }

        /// <summary>
        /// Maps the recognizer's top string to a gesture. Command checks come first, and each needs
        /// inSel plus its own option switch: F/f, S/s, P/p, + or t, #, 1 or | or I, 2, and 1.5. If
        /// none matches while singleCharPunctuationInSelection is set and punctuation is enabled, a
        /// Strong request yields wgReplacePunctuation and a Poor request runs the punctuation size
        /// tests. gesture is written only on paths that return true.
        /// </summary>
        public bool recog(RecognizerContext rc, ref WordGesture gesture, bool inSel, bool singleCharPunctuationInSelection, RecognitionConfidence conf, int numStrokes, Strokes strokes)
        {
            RecognitionStatus recognitionStatus;
            RecognitionResult rs = rc.Recognize(out recognitionStatus);
            if (recognitionStatus == RecognitionStatus.NoError && recoTest(rs, conf))
                {
                    if (appOptions.IsGestureEnabled(AppOptions.GestureEnum.Font))
                    {
                        if (rs.TopString == @"F" || rs.TopString == @"f")
                        {
                            if (inSel)
                            {
                                gesture = WordGesture.wgF;
                                return true;
                            }
                        }
                    }
                    if (appOptions.IsGestureEnabled(AppOptions.GestureEnum.Style))
                    {
                        if (rs.TopString == @"S" || rs.TopString == @"s")
                        {
                            if (inSel)
                            {
                                gesture = WordGesture.wgS;
                                return true;
                            }
                        }
                    }
                    if (appOptions.IsGestureEnabled(AppOptions.GestureEnum.Paragraph))
                    {
                        if (rs.TopString == @"P" || rs.TopString == @"p")
                        {
                            if (inSel)
                            {
                                gesture = WordGesture.wgP;
                                return true;
                            }
                        }
                    }
                    if (appOptions.IsGestureEnabled(AppOptions.GestureEnum.Copy))
                    {
                        if ((rs.TopString == @"+" || rs.TopString == @"t"))
                        {
                            if (inSel)
                            {
                                gesture = WordGesture.wgPlusSymbol;
                                return true;
                            }
                        }
                    }
                    if (appOptions.IsGestureEnabled(AppOptions.GestureEnum.NumberList))
                    {
                        if (rs.TopString == "#")
                        {
                            if (inSel)
                            {
                                gesture = WordGesture.wgPoundSymbol;
                                return true;
                            }
                        }
                    }
                    if (appOptions.IsGestureEnabled(AppOptions.GestureEnum.SingleSpace))
                    {
                        if (inSel)
                        {
                            if (rs.TopString == "1" || rs.TopString == "|" || rs.TopString == "I")
                            {
                                gesture = WordGesture.wg1;
                                return true;
                            }
                        }
                    }
                    if (appOptions.IsGestureEnabled(AppOptions.GestureEnum.DoubleSpace))
                    {
                        if (rs.TopString == "2")
                        {
                            if (inSel)
                            {
                                gesture = WordGesture.wg2;
                                return true;
                            }
                        }
                    }
                    if (appOptions.IsGestureEnabled(AppOptions.GestureEnum.OneAndAHalfSpace))
                    {
                        if (rs.TopString == "1.5")
                        {
                            if (inSel)
                            {
                                gesture = WordGesture.wg1_5;
                                return true;
                            }
                        }
                    }

                    if (appOptions.IsGestureEnabled(AppOptions.GestureEnum.Punctuation))
                    {
                        if (singleCharPunctuationInSelection)
                        {
                            if (conf == RecognitionConfidence.Poor)
                            {
                                // A recognised period under 200x200 is a period outright. Larger
                                // periods up to 500x500 go through the comma/period split below.
                                if (rs.TopString == @"." && IsSmallerThan(strokes, 200, 200))
                                {
                                    gesture = WordGesture.wgPeriod;
                                    return true;
                                }
                                // dg and ) are accepted here alongside comma and period. A box
                                // wider than 25 and taller than 90 makes a comma, and anything
                                // else under 500x500 makes a period. Example: 40x120 gives a
                                // comma, 40x60 a period.
                                if (rs.TopString == @"," || rs.TopString == @"." || rs.TopString == @"dg" || rs.TopString == @")")
                                {
                                    if (IsSmallerThan(strokes, 500, 500))
                                    {
                                        if (IsGreaterThan(strokes, 25, 90))
                                            gesture = WordGesture.wgComma;
                                        else
                                            gesture = WordGesture.wgPeriod;
                                        return true;
                                    }
                                }
                                // Exclamation marks may be tall: up to 500 wide and 2000 high.
                                // Question marks are allowed up to 2000 in both directions.
                                if (rs.TopString == @"!" && IsSmallerThan(strokes, 500, 2000))
                                {
                                    gesture = WordGesture.wgExclamationMark;
                                    return true;
                                }
                                if ((rs.TopString == @"?" || rs.TopString == @"? :"))
                                {
                                    if (IsSmallerThan(strokes, 2000, 2000))
                                    {
                                        gesture = WordGesture.wgQuestionMark;
                                        return true;
                                    }
                                }
                                // Colon spellings include two-symbol pairs. Some of these, such as
                                // ': :' and ': !', are also in the semicolon list, so such a pair
                                // under 500x500 becomes a colon, and a larger one falls through to
                                // the semicolon test.
                                if ((rs.TopString == @":" || rs.TopString == @": :" || rs.TopString == ": \"" || rs.TopString == @": !" || rs.TopString == "\" :" ||
                                        rs.TopString == ": \"" || rs.TopString == @"! :"))
                                {
                                    if (IsSmallerThan(strokes, 500, 500))
                                    {
                                        gesture = WordGesture.wgColon;
                                        return true;
                                    }
                                }
                                // The semicolon test has no size limit. By C# precedence, the tail
                                // reads as (numStrokes == 2 && (alternates or the I-comma-like
                                // spellings)) || (the bracket-and-slash spellings). So the last
                                // group is accepted whatever numStrokes is. Only alternatesContain
                                // walks the recognizer's alternates.
                                if (rs.TopString == @";" || rs.TopString == @": :" || rs.TopString == @"! ;" || rs.TopString == @": ;" ||
                                          rs.TopString == @"; !" || rs.TopString == "\" :" || rs.TopString == @"! !" || rs.TopString == @": !" || rs.TopString == @"? !" ||
                                          rs.TopString == "\" !" || rs.TopString == "\" ;" ||
                                         (
                                         numStrokes == 2 && (alternatesContain(rs, rs.TopString, @";") || rs.TopString == @"I," || rs.TopString == @"I ," || rs.TopString == @"| ," ||
                                         rs.TopString == @"|," || rs.TopString == @"1 )" || rs.TopString == @"'/" || rs.TopString == @"' /")
                                         || (
                                         rs.TopString == @"( ," || rs.TopString == @". /" || rs.TopString == @"I ," || rs.TopString == @"' I" || rs.TopString == @"( ," ||
                                         rs.TopString == @"( /" || rs.TopString == @"( I" || rs.TopString == "\\ '")
                                         )
                                         )
                                {
                                    gesture = WordGesture.wgSemicolon;
                                    return true;
                                }
                            }
                            else
                            {
                                // With a Strong request, any result that passed recoTest and
                                // matched no command becomes wgReplacePunctuation.
                                gesture = WordGesture.wgReplacePunctuation;
                                return true;
                            }
                        }
                    }
                }
            
            return false;
        }

        /// <summary>
        /// Looks for str among the alternates covering the top string's whole character range,
        /// comparing each alternate's text after trimming whitespace.
        /// </summary>
        private bool alternatesContain(RecognitionResult rs, string topString, string str)
        {
            RecognitionAlternates rat = rs.GetAlternatesFromSelection(0, topString.Length);
            foreach (RecognitionAlternate a in rat)
            {
                a.ToString();
                if (a.ToString().Trim() == str)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The Strokes overloads pass the collection's combined bounding box to the rectangle forms
        /// below.
        /// </summary>
        public bool IsSmallerThan(Strokes strokes, int wd, int ht)
        {
            Rectangle rect = strokes.GetBoundingBox();
            return IsSmallerThan(rect,  wd, ht);
        }
        public bool IsGreaterThan(Strokes strokes, int wd, int ht)
        {
            Rectangle rect = strokes.GetBoundingBox();
            return IsGreaterThan(rect, wd, ht);
        }
        /// <summary>
        /// Strict in both dimensions: a box exactly 500 wide fails IsSmallerThan(rect, 500, 500).
        /// </summary>
        public bool IsSmallerThan(Rectangle rect, int wd, int ht)
        {
            return (rect.Width < wd && rect.Height < ht);
        }
        /// <summary>
        /// Also strict in both dimensions; recog uses it with 25 and 90 to tell a comma from a
        /// period.
        /// </summary>
        public bool IsGreaterThan(Rectangle rect, int wd, int ht)
        {
            return (rect.Width > wd && rect.Height > ht);
        }

        /// <summary>
        /// Treats a stroke as closed when it reports two to four self-intersection indices, with
        /// the first in the first quarter of its points and the last in the final quarter.
        /// SelfIntersections gives fractional point indices. Example: 100 points give deadZone 25
        /// and max 75, so crossings at 10.5 and 90.2 qualify, while 30.0 and 90.2 do not.
        /// </summary>
        public bool IsClosedShape(Stroke stroke)
        {
            if (stroke == null)
                return false;
            float[] selfIntersections = stroke.SelfIntersections;
            int selfIntersections_len = selfIntersections.Length;
            if (selfIntersections_len == 0)
                return false;
            if (selfIntersections_len < 2 || selfIntersections_len > 4)
                return false;
            Point[] pts = stroke.GetPoints();
            int pts_len = pts.Length;
            float mark1 = selfIntersections[0];
            float mark2 = selfIntersections[selfIntersections_len - 1];
            int deadZone = pts_len/4;
            int max = pts_len - deadZone;
            if (mark1 < deadZone && mark2 > max)
            {
                if (selfIntersections_len == 4)
                {
                    float mark3 = selfIntersections[1];
                    float mark4 = selfIntersections[selfIntersections_len - 2];
                    if (mark3 < deadZone && mark4 > max)
                    {
                        return true;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Recognises a bracket whose middle bows left. The box must be over 100 wide, over 500
        /// high and less than twice as wide as tall. The start and end points must each lie more
        /// than 50 units right of the quarter and three-quarter points. The start and quarter
        /// points must both be above the three-quarter and end points, or both below them. The
        /// height must be under 5 font heights at the start point.
        /// </summary>
        public bool IsOpenBracket(Stroke stroke)
        {
            if (stroke == null || stroke.Deleted)
                return false;
            int[] bCusps = stroke.BezierCusps;
            Point[] pts = stroke.GetPoints();
            int cnt = pts.Length;
            Point pt0 = pts[0];
            // Sample indices: with 9 points they are 0, 2, 6 and 8. Integer division keeps them in
            // range for any stroke with at least one point.
            Point ptq = pts[cnt / 4];
            Point pt3 = pts[cnt * 3 / 4];
            Point ptL = pts[cnt - 1];
            Rectangle r = stroke.GetBoundingBox();
            if (r.Width > 100 && r.Height > 500 && r.Width < r.Height*2)
            {
                if (pt0.X> ptq.X+50 && ptL.X > pt3.X+50 && pt0.X > pt3.X + 50 && ptL.X > ptq.X + 50)
                {
                    if (pt0.Y < pt3.Y && pt0.Y < ptL.Y && ptq.Y < pt3.Y && ptq.Y < ptL.Y)
                    {
                        if (appBridge.FontHeightMultiplier(pt0.X, pt0.Y, r.Height) < 5f)
                        {
                            return true;
                        }
                    }
                    else if (pt0.Y > pt3.Y && pt0.Y > ptL.Y && ptq.Y > pt3.Y && ptq.Y > ptL.Y)
                    {
                        if (appBridge.FontHeightMultiplier(pt0.X, pt0.Y, r.Height) < 5f)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Mirror of IsOpenBracket: the start and end must lie more than 50 units left of the
        /// quarter and three-quarter points, so the middle bows right. The size, vertical-order and
        /// font-height rules are the same.
        /// </summary>
        public bool IsCloseBracket(Stroke stroke)
        {
            if (stroke == null)
                return false;
            int[] pCusps = stroke.PolylineCusps;
            Point[] pts = stroke.GetPoints();
            int cnt = pts.Length;
            Point pt0 = pts[0];
            Point ptq = pts[cnt / 4];
            Point pt3 = pts[cnt * 3 / 4];
            Point ptL = pts[cnt - 1];
            Rectangle r = stroke.GetBoundingBox();
            if (r.Width > 100 && r.Height > 500 && r.Width < r.Height * 2)
            {
                if (pt0.X + 50 < ptq.X && ptL.X + 50 < pt3.X && ptL.X + 50 < ptq.X && pt0.X + 50 < pt3.X)
                {
                    if (pt0.Y < pt3.Y && pt0.Y < ptL.Y && ptq.Y < pt3.Y && ptq.Y < ptL.Y)
                    {
                        if (appBridge.FontHeightMultiplier(pt0.X, pt0.Y, r.Height) < 5f)
                        {
                            return true;
                        }
                    }
                    else if (pt0.Y > pt3.Y && pt0.Y > ptL.Y && ptq.Y > pt3.Y && ptq.Y > ptL.Y)
                    {
                        if (appBridge.FontHeightMultiplier(pt0.X, pt0.Y, r.Height) < 5f)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        private Point getMinYPoint(Point[] pts, ref int minNdx)
        {
            return getMinYPoint(pts, 0, pts.Length - 1, ref minNdx);
        }

        /// <summary>
        /// Finds the topmost point (smallest Y) in pts[start..end], clamped to the array. minNdx is
        /// set to -1, then updated only when a point's Y is strictly smaller than the current best.
        /// If pts[start] is itself topmost, the point is returned but minNdx stays -1. An empty
        /// array returns the origin and leaves minNdx untouched.
        /// </summary>
        private Point getMinYPoint(Point[] pts, int start, int end, ref int minNdx)
        {
            int n = pts.Length;
            if (n == 0)
                return new Point(0, 0);
            minNdx = -1;
            Point minYPt = pts[start];
            for (int j = start; j <= end && j < pts.Length; j++)
            {
                if (minYPt.Y > pts[j].Y)
                {
                    minYPt = pts[j];
                    minNdx = j;
                }
            }
            return minYPt;
        }

        private Point getMaxYPoint(Point[] pts, ref int maxNdx)
        {
            return getMaxYPoint(pts, 0, pts.Length - 1, ref maxNdx);
        }
        /// <summary>
        /// Bottommost-point counterpart of getMinYPoint, with the same index rule: maxNdx stays -1
        /// when pts[start] is the lowest point in range.
        /// </summary>
        private Point getMaxYPoint(Point[] pts, int start, int end, ref int maxNdx)
        {
            int n = pts.Length;
            if (n == 0)
                return new Point(0, 0);
            maxNdx = -1;
            Point maxYPt = pts[start];
            for (int j = start; j <= end && j<pts.Length; j++)
            {
                if (maxYPt.Y < pts[j].Y)
                {
                    maxYPt = pts[j];
                    maxNdx = j;
                }
            }
            return maxYPt;
        }

        /// <summary>
        /// Detects a caret drawn in one stroke, in ink coordinates where a smaller Y is higher. The
        /// apex is the topmost point from index 2 to the second-to-last point. On each side, the
        /// lowest point must lie within 120 Dist units of that side's end and at least 200 below
        /// the apex. Neither leg may be shorter than an eighth of the other. On success hotPoint is
        /// the apex.
        /// </summary>
        public bool IsChevronUp(Stroke stroke, ref Point hotPoint)
        {
            if (stroke == null)
                return false;

            int[] bCusps = stroke.BezierCusps;
            Point[] pts = stroke.GetPoints();
            if (pts.Length >= 3)
            {
                int n = pts.Length;
                Point first = pts[0];
                int topNdx = -1;
                Point apex = getMinYPoint(pts, 2, pts.Length - 2, ref topNdx);

                // topNdx stays -1 when no later point in range is strictly higher than pts[2], so
                // such a stroke is rejected.
                if (topNdx == -1)
                    return false;

                int leftNdx = 0;
                int rightNdx = 0;
                Point leftLowest = getMaxYPoint(pts, 0, topNdx - 1, ref leftNdx);   // north-west part of chevron
                if (Dist(pts[0], leftLowest) > 120)
                    return false;
                Point rightLowest = getMaxYPoint(pts, topNdx, pts.Length - 1, ref rightNdx);
                if (Dist(rightLowest, pts[pts.Length - 1]) > 120)  // north-east part of chevron
                    return false;

                // Example: an apex at Y 1000 needs both lowest points at Y 1200 or more; either
                // one at 1150 rejects the stroke.
                if (apex.Y +200  > rightLowest.Y || apex.Y +200 > leftLowest.Y) // cusp must be up near top of chevron !
                    return false;

                int leftLeg = Dist(leftLowest, apex);         // center to nw, and center to ne must be about same !
                int rightLeg = Dist(rightLowest, apex);

                if (leftLeg <= 0)
                    return false;

                if (rightLeg <= 0)
                    return false;

                // Leg balance example: with a right leg of 800, the left leg must be at least 100.
                if(leftLeg < rightLeg/8.0)
                    return false;

                if (rightLeg < leftLeg/8.0)
                    return false;

                Point last = pts[n - 1];
                Rectangle r = stroke.GetBoundingBox();
                // The else below pairs with the inner if, so the size rule (width 200 to 3000,
                // height over 400) covers both branches. The first branch takes strokes whose apex
                // is less than 50 right of the start and whose end is less than 50 right of the
                // apex, which are drawn right to left. Otherwise the mirrored test takes
                // left-to-right strokes. Both branches then need the apex above both ends and a
                // height under 5.5 font heights.
                if (r.Width > 200 && r.Width<3000 &&r.Height > 400)
                if ( first.X + 50 > apex.X && apex.X+50 > last.X)
                {
                    if (apex.Y < first.Y && apex.Y < last.Y)
                    {
                        if (appBridge.FontHeightMultiplier(first.X, first.Y, r.Height) < 5.5f)
                        {
                            hotPoint = apex;
                            return true;
                        }
                    }
                }
                else if ( first.X - 50 < apex.X && apex.X -50 < last.X)
                {
                    if (apex.Y < first.Y && apex.Y < last.Y)
                    {
                        if (appBridge.FontHeightMultiplier(first.X, first.Y, r.Height) < 5.5f)
                        {
                            hotPoint = apex;
                            return true;
                        }
                    }
                }

            }
            return false;
        }

        /// <summary>
        /// Underline test over StrokeStats values. Strokes under 175 in both width and height are
        /// rejected. With two or three Bezier cusps, the stroke must travel further across than up
        /// or down and stay flat relative to its width. With more cusps it must span over 100
        /// horizontally, stay under 250 high, and have total horizontal travel of at most 1.1 times
        /// its width. Zero or one cusp never matches.
        /// </summary>
        public bool IsHorizontalLine(Stroke stroke)
        {
            int[] bCusps = stroke.BezierCusps;
            StrokeStats ss = new StrokeStats();
            ss.Calc(stroke);

            if (ss.Width < 175 && ss.Height < 175)
                return false;

            if (bCusps.Length == 2 || bCusps.Length == 3)
            {
                int divisor = 4;
                // Example: width 900, height 150, AbsDeltaX 880 and AbsDeltaY 60 use divisor 3.
                // Since 150 < max(300,200) and 60 < max(200,293), the stroke is a line.
                if (ss.Width < 1000)
                    divisor = 3;
                if (ss.AbsDeltaY < ss.AbsDeltaX &&
                    ss.Height < Math.Max(ss.Width / divisor, 200) &&
                    ss.AbsDeltaY < Math.Max(200, ss.AbsDeltaX / divisor))
                    return true;
            }
            else if (bCusps.Length > 3)
            {
                if (ss.AbsDeltaX > 100 && ss.Height< 250)
                {
                    // Example: a stroke 800 wide passes only if its summed horizontal travel is
                    // 880 or less, so a zigzag that retraces much of its width fails.
                    int q = StrokeStats.CalcAbsTotalDeltaX(stroke);
                    if (ss.Width * 1.1 >= q)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Italic squiggle test: a wavy stroke at most 2.4 font heights tall, at least 50 high, and
        /// not narrower than it is tall. The allowed height loosens for narrow strokes: under 750
        /// wide it may reach 3/2 of the width, under 1500 half of it, otherwise a third, and never
        /// less than 200. Four or more polyline cusps need vertical travel over 2.3 heights and a
        /// height over 175. Two or three cusps need a height over 150 and a width greater than the
        /// height.
        /// </summary>
        public bool IsSquiggle(Stroke stroke)
        {
            int[] pCusps = stroke.PolylineCusps;
            Rectangle r = stroke.GetBoundingBox();
            int ht = r.Height;
            if (appBridge.FontHeightMultiplier(r.Left, r.Top, ht) > 2.4f)
                return false;
            if (ht < 50 || (r.Width != 0 && (float)r.Width / ht < 1))
                return false;
            if (pCusps.Length >= 4)
            {
                StrokeStats ss = new StrokeStats();
                ss.Calc(stroke);
                int divisor = 3;
                int numer = 1;
                if (ss.Width < 750)
                {
                    numer = 3;
                    divisor = 2;
                }
                else if (ss.Width < 1500)
                {
                    divisor = 2;
                }
                if (ss.AbsDeltaY < ss.AbsDeltaX &&
                    ss.Height < Math.Max(ss.Width * numer / divisor, 200) &&
                    ss.AbsDeltaY < Math.Max(200, ss.AbsDeltaX / divisor))
                {
                    ss.CalcDeviationsInY(stroke);
                    // Example: a height of 200 needs total vertical travel above 460, and
                    // SingleHorzDirection then decides.
                    if (ss.TotalAbsDeltaY > ss.Height * 2.3 && ss.Height > 175)
                    {
                        return ss.SingleHorzDirection(stroke);
                    }
                }
            }
            else if (pCusps.Length >= 2)
            {
                StrokeStats ss = new StrokeStats();
                ss.Calc(stroke);
                int numer = 1;
                int divisor = 3;
                if (ss.Width < 750)
                {
                    numer = 3;
                    divisor = 2;
                }
                else if (ss.Width < 1500)
                {
                    divisor = 2;
                }
                if (ss.AbsDeltaY < ss.AbsDeltaX &&
                    ss.Height < Math.Max(ss.Width * numer / divisor, 200) &&
                    ss.Height > 150 &&
                    ss.Width > ss.Height &&
                    ss.AbsDeltaY < Math.Max(200, ss.AbsDeltaX / divisor))
                {
                    ss.CalcDeviationsInY(stroke);
                    // With two or three cusps, vertical travel over 2.2 heights still goes through
                    // SingleHorzDirection.
                    if (ss.TotalAbsDeltaY > ss.Height * 2.2)
                    {
                        return ss.SingleHorzDirection(stroke);
                    }
                    // Fallback when vertical travel is 2.2 heights or less: ends within 150
                    // vertically, a height over 250 and travel over 1.7 heights accept the stroke
                    // without the single-direction check.
                    Point p0 = stroke.GetPoint(0);
                    Point pQ = stroke.GetPoint(stroke.GetPoints().Length - 1);
                    if (VertDist(p0, pQ) < 150 && ss.Height > 250 && ss.TotalAbsDeltaY > ss.Height * 1.7)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Absolute Y difference only, ignoring X.
        /// </summary>
        public int VertDist(Point pt1, Point pt2)
        {
            return Math.Abs(pt1.Y - pt2.Y);
        }

        /// <summary>
        /// Half the Manhattan distance, not the Euclidean one: (0,0) to (100,60) gives 80. The
        /// 120-unit limits in IsChevronUp are in these units.
        /// </summary>
        public int Dist(Point pt1, Point pt2)
        {
            return (Math.Abs(pt1.Y - pt2.Y) + Math.Abs(pt1.X - pt2.X)) / 2;
        }

        /// <summary>
        /// Near-45-degree stroke with two or three Bezier cusps: the gap between vertical and
        /// horizontal travel must be under half of each. Example: AbsDeltaX 300 and AbsDeltaY 250
        /// give a gap of 50, under both 150 and 125. Only the three-cusp form can return true, and
        /// its cusp points must move the same way in X and Y, either down-right or up-left.
        /// </summary>
        public bool IsLeftToRightDiagonalShort(Stroke stroke)
        {
            int[] bCusps = stroke.BezierCusps;
            if (bCusps.Length == 2 || bCusps.Length == 3)
            {
                StrokeStats ss = new StrokeStats();
                ss.Calc(stroke);
                int diff = Math.Abs(ss.AbsDeltaY - ss.AbsDeltaX);
                if (diff < ss.AbsDeltaX / 2 && diff < ss.AbsDeltaY / 2)
                {
                    if (bCusps.Length == 3)
                    {
                        Point[] pts = stroke.GetPoints();
                        Point pt0 = pts[bCusps[0]];
                        Point ptQ = pts[bCusps[1]];
                        Point pt4 = pts[bCusps[2]];
                        if (pt0.X < ptQ.X && ptQ.X < pt4.X &&
                            pt0.Y < ptQ.Y && ptQ.Y < pt4.Y)
                        {
                            return true;
                        }
                        else if (pt0.X > ptQ.X && ptQ.X > pt4.X &&
                                 pt0.Y > ptQ.Y && ptQ.Y > pt4.Y)
                        {
                            return true;
                        }
                    }
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Dot test for a box between 20 and 500 wide and between 50 and 500 high. A stroke whose
        /// length exceeds 2.2 times the box width counts, so a width of 100 needs a length over
        /// 220. Otherwise a stroke under 100 long whose stats width and height are both under 125
        /// also counts.
        /// </summary>
        public bool IsDot(Stroke stroke)
        {
            Rectangle r = stroke.GetBoundingBox();
            if (r.Width < 500 && r.Height < 500 && r.Width>20 && r.Height> 50)
            {
                StrokeStats ss = new StrokeStats();
                ss.Calc(stroke);
                ss.CalcLength(stroke);
                if (ss.Length > Math.Round(r.Width * 2.2))
                {
                    return true;
                }
                else 
                {
                    if (ss.Length < 100 && ss.Width < 125 && ss.Height < 125)
                        return true;
                }

            }
            return false;
        }

    }
}
