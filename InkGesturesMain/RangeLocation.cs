using System;

namespace DradaZo.InkGestures
{
	/// <summary>
	/// Where a mark sits against the text line under it: above or below the line, or in its top,
	/// middle or bottom third. Unknown when there is no text there.
	/// </summary>
	public enum RangeLocation
	{
		Unknown,
		AboveRange,
		TopOfRange,
		MiddleOfRange,
		BottomOfRange,
		BelowRange,
	};
}
