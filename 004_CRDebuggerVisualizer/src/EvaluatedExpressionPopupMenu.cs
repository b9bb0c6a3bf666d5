/*
 * Builds the context menu for an evaluated-expression value adornment. CreateInstance is the only
 * way in: it uses the private constructor, keeps the adornment, and fills the menu from
 * CreateButtons. Each button is tagged with an Items value. While events are hooked, scrolling the
 * editor hides an active menu.
 */
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraBars;
using PopupMenu = DevExpress.CodeRush.Core.PopupMenu;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace CR_DebuggerVisualizer {
  internal class EvaluatedExpressionPopupMenu : PopupMenu {
    /// <summary>
    /// Values stored in each button's Tag to tell the buttons apart.
    /// </summary>
    internal enum Items {
      UseCustomExpression,
      CopyValue
    }
    IContainer components = null;
    /// <summary>
    /// Set only by CreateInstance.
    /// </summary>
    EvaluatedExpressionValueViewAdornment _Adornment;
    EvaluatedExpressionPopupMenu() {
      InitializeComponent();
    }
    void InitializeComponent() {
      ((ISupportInitialize)Images16x16).BeginInit();
      SuspendLayout();
      AutoScaleBaseSize = new Size(5, 13);
      ClientSize = new Size(320, 72);
      Name = "PopupMenu";
      ((ISupportInitialize)Images16x16).EndInit();
      ResumeLayout(false);
    }
    protected override void InitializeEvents() {
      base.InitializeEvents();
      EventNexus.EditorScrolled += new EditorScrolledEventHandler(ehEditorScrolled);
    }
    protected override void FinalizeEvents() {
      base.FinalizeEvents();
      // Removal with a fresh delegate still works, because delegates compare equal by target and
      // method.
      EventNexus.EditorScrolled -= new EditorScrolledEventHandler(ehEditorScrolled);
    }
    static IEnumerable<BarItem> CreateButtons() {
      List<BarItem> result = new List<BarItem>();
      DevExpress.CodeRush.Core.Action invokeCustomExpression = DevExpress.CodeRush.Core.CodeRush.Actions.Get("UseCustomExpression");
      // The custom-expression button is added only when that action is registered, so the menu has
      // one or two items.
      if (invokeCustomExpression != null) {
        BarButtonItem useCustomExpressionButton = new BarButtonItem();
        useCustomExpressionButton.Caption = invokeCustomExpression.ButtonText;
        useCustomExpressionButton.Tag = Items.UseCustomExpression;
        result.Add(useCustomExpressionButton);
      }
      BarButtonItem copyValueButton = new BarButtonItem();
      copyValueButton.Caption = "Copy Value";
      copyValueButton.Tag = Items.CopyValue;
      result.Add(copyValueButton);
      return result;
    }
    public static EvaluatedExpressionPopupMenu CreateInstance(EvaluatedExpressionValueViewAdornment adornment) {
      EvaluatedExpressionPopupMenu result = new EvaluatedExpressionPopupMenu();
      result._Adornment = adornment;
      result.Size = new Size(0, 0);
      IEnumerable<BarItem> buttons = CreateButtons();
      result.FillItems(buttons);
      result.Opacity = 0;
      return result;
    }
    void ehEditorScrolled(EditorScrolledEventArgs ea) {
      // Scrolls while the menu is not shown are ignored; otherwise the menu is hidden and the
      // scrolled view is redrawn.
      if (!Active) return;
      HidePopup();
      if (ea.TextView != null)
        ea.TextView.Invalidate();
    }
  }
}
