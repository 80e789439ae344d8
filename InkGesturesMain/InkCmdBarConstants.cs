/*
 * Groups Office command-bar control IDs and an argument placeholder used by InkCmdBarWindow; being
 * abstract, the class is never instantiated itself.
 */
namespace DradaZo.InkGestures {
	public abstract class InkCmdBarConstants {
      /// <summary>
      /// Used as the Id in FindControl to locate the pen popup.
      /// </summary>
      public const int penBtnId   = 9122;
      public const int eraserBtnId = 9523;
      public const int selectBtnId  = 182;
      public const int colorBtnId   = 1692;
      public const int lineBtnId    = 692;
      public const int markupBtnId  = 6547;
      public const int changeStatusBtnId = 9524;
      public const int changeDrawingStatusBtnId = 9438;
      public const int blackBpBtnId = 9072;
      public const int blueBpBtnId = 9073;
      public const int redBpBtnId = 9074;
      public const int blackFtBtnId = 9075;
      public const int blueFtBtnId = 9076;
      public const int redFtBtnId = 9077;
      public const int yellowHlBtnId = 9078;
      public const int turquoiseHlBtnId = 9079;
      public const int pinkHlBtnId = 9080;
      public const int undoId = 128;
      public const int repeatId = 335;

      /// <summary>
      /// Missing.Value, passed for optional COM parameters that FindControl and Controls.Add should
      /// treat as omitted.
      /// </summary>
      public static object NULL = System.Reflection.Missing.Value;

      protected InkCmdBarConstants() {}
   }
}
