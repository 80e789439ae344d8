using System;
using Microsoft.Win32;

namespace DradaZo.InkGestures
{
	/// <summary>
	/// Turns the Tablet Input Panel's icon next to the insertion point off and on through the
	/// per-user setting the Input Panel reads (TabletTip\1.7, ShowIPTIP: 0 off, 1 on).
	/// </summary>
	public class InsertPointTIPControl
	{
		private const string TipKeyPath = @"Software\Microsoft\TabletTip\1.7";
		private const string ShowIPTipValue = "ShowIPTIP";

		public void DisableIPTip()
		{
			setShowIPTip(0);
		}

		public void EnableIPTip()
		{
			setShowIPTip(1);
		}

		private void setShowIPTip(int show)
		{
			using(RegistryKey key = Registry.CurrentUser.CreateSubKey(TipKeyPath))
			{
				key.SetValue(ShowIPTipValue, show);
			}
		}
	}
}
