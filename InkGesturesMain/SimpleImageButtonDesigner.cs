/*
 * Design-time support for SimpleImageButton that hides inherited properties such as colours, image
 * lists and tab order from the property grid.
 */
using System.Collections;
using System.Windows.Forms.Design;

namespace DradaZo.InkGestures
{
	public class SimpleImageButtonDesigner : ControlDesigner
	{
		public SimpleImageButtonDesigner()
		{
		}

		/// <summary>
		/// Runs after the base designer builds the property list; removing a name that is not
		/// present has no effect, because IDictionary.Remove ignores missing keys.
		/// </summary>
		protected override void PostFilterProperties(System.Collections.IDictionary Properties) {
			Properties.Remove("AllowDrop");
			Properties.Remove("BackColor");
			Properties.Remove("BackgroundImage");
			Properties.Remove("CausesValidation");
			Properties.Remove("ContextMenu");
			Properties.Remove("FlatStyle");
			Properties.Remove("ForeColor");
			Properties.Remove("Image");
			Properties.Remove("ImageAlign");
			Properties.Remove("ImageIndex");
			Properties.Remove("ImageList");
			Properties.Remove("RightToLeft");
			Properties.Remove("TabIndex");
			Properties.Remove("TabStop");
		}

	}
}
