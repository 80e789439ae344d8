using System.Windows.Forms;

namespace DradaZo.InkGestures
{
	/// <summary>
	/// InkGesturesStrings contains all the string literals used throughout InkGestures
	/// </summary>
	public class InkGesturesStrings
	{
		public InkGesturesStrings()
		{

		}

        /// <summary>
        /// These captions are looked up by name in Word's CommandBars, so they must match the bar
        /// and menu names Word uses.
        /// </summary>
        public static string InkAnnotationsCommandBarString = "Ink Annotations";
        public static string ToolsMenuString = "Tools";
        public static string HelpMenuString = "Help";
        public static string EnableText = "Start Gesturing";
        public static string DisableText = "Stop Gesturing";
        public static string OptionsText = "Ink Gestures Options...";
        public static string InkGesturesHelpText = "Ink Gestures Help";
        public static string InsertButtonString = "Insert";
        public static string InkDrawingAndWritingCommandBarString = "Ink Drawing and Writing";
	}

    /// <summary>
    /// Tag values stored on the Office controls the add-in creates.
    /// </summary>
    public class OfficeControlTags
    {
        /// <summary>
        /// The uninstaller finds controls by these tags, so a changed tag leaves the old controls
        /// behind in Word.
        /// </summary>
        public const string DisableGesturesTag = "DradaZo.DisableGestures";
        public const string ToggleGesturesTag = "DradaZo.ToggleGestures";
        public const string ToggleGesturesMenuTag = "DradaZo.ToggleGesturesMenu";
        public const string GesturesHelpBtnTag = "GesturesHelpButton";
        public const string OptionsMenuTag = "DradaZo.OptionsMenu";
    }
}
