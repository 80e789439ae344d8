using System;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace DradaZo.InkGestures
{
	/// <summary>
	/// Gives the windows made inside a using block the system's visual styles (themes), also when
	/// the host program (Word) never turned them on, and puts the previous state back at the end.
	/// Where the system has no themes it does nothing.
	/// </summary>
	public class EnableThemingInScope : IDisposable
	{
		private bool active = false;
		private VisualStyleState oldState;

		public EnableThemingInScope(bool enable)
		{
			if(enable && OSFeature.Feature.IsPresent(OSFeature.Themes))
			{
				oldState = Application.VisualStyleState;
				Application.VisualStyleState = VisualStyleState.ClientAndNonClientAreasEnabled;
				active = true;
			}
		}

		public void Dispose()
		{
			if(active)
			{
				Application.VisualStyleState = oldState;
				active = false;
			}
		}
	}
}
