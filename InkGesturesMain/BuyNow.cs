using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace DradaZo.InkGestures
{
	/// <summary>
	/// Opens the product's web site, where it can be bought.
	/// </summary>
	public class BuyNow
	{
		private const string BuyUrl = "http://www.product-site.example";

		private BuyNow()
		{
		}

		public static void Click(IWin32Window owner)
		{
			try
			{
				Process.Start(BuyUrl);
			}
			catch (Exception)
			{
				MessageBox.Show(owner, "Unable to display the web site " + BuyUrl + ".", "Ink Gestures");
			}
		}
	}
}
