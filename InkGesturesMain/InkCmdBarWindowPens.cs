using System;
using Microsoft.Office.Core;

namespace DradaZo.InkGestures {

public partial class InkCmdBarWindow {
   /// <summary>
   /// Hooks the pen popup's buttons (ballpoint, felt tip, highlighter), each once: choosing a
   /// pen raises InkBtnClick.
   /// </summary>
   private void initPenBtns(CommandBarPopup inkBtn) {
      if (inkBtn == null) {
         return;
      }
      foreach (CommandBarControl ctrl in inkBtn.Controls) {
         CommandBarButton btn = ctrl as CommandBarButton;
         if (btn == null || penBtns.Contains(btn)) {
            continue;
         }
         btn.Click += new _CommandBarButtonEvents_ClickEventHandler(InkCmdBarWindow_Click);
         penBtns.Add(btn);
      }
   }
}
}
