using System;

namespace DradaZo.InkGestures
{
	/// <summary>
	/// Raised by GesturesInkOverlay when the overlay fails and has been disabled.
	/// </summary>
	public delegate void InkOverlayErrorHandler(Exception e);
}
