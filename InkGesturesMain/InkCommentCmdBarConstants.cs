/*
 * Holds the command-bar control ID for the ink comment button.
 */
namespace DradaZo.InkGestures
{
	public abstract class InkCommentCmdBarConstants
	{
		public const int InkCommentBtnId = 7699;
		protected InkCommentCmdBarConstants()
		{
		}
	}
}
