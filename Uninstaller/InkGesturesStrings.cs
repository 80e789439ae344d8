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
    /// Tags used to tell the add-in's own controls apart from built-in ones. Changing a value means
    /// controls created with the old tag are no longer found, and new ones are added next to them.
    /// </summary>
    public class OfficeControlTags
    {

        /// <summary>
        /// String for disable gestures button. 
        /// </summary>
        public const string DisableGesturesTag = "DradaZo.DisableGestures";

        /// <summary>
        /// String for toggle gestures button. 
        /// </summary>
        public const string ToggleGesturesTag = "DradaZo.ToggleGestures";

        /// <summary>
        /// String for toggle gestures menu. 
        /// </summary>
        public const string ToggleGesturesMenuTag = "DradaZo.ToggleGesturesMenu";


        /// <summary>
        /// String for gesture help menu. 
        /// </summary>
        public const string GesturesHelpBtnTag = "GesturesHelpButton";

        /// <summary>
        /// String for options menu. 
        /// </summary>
        public const string OptionsMenuTag = "DradaZo.OptionsMenu";

    }
}
