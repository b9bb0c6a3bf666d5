namespace Refactor_MoveToCodeBehind {
   using System.ComponentModel;
   using DevExpress.CodeRush.PlugInCore;
   using DevExpress.CodeRush.StructuralParser;
   using DevExpress.CodeRush.Core;
   using DevExpress.CodeRush.Menus;
   using DevExpress.Refactor.Core;
   using static DevExpress.Refactor.Core.UI;
   using DevExpress.Refactor.Core.ASP.ASPHelpers;

   public partial class MoveToCodeBehindPlugIn : StandardPlugIn {

      // ZenmeRix's plugin designer variables

      /// <summary>
      /// Required designer variable.
      /// </summary>
      private IContainer components = null;

      public MoveToCodeBehindPlugIn()
      {
         // This call is required by the DXperience plugin Designer.
         InitializeComponent();
         // Must follow InitializeComponent, since it sets texts on the providers the designer
         // creates.
         LoadUserInterfaceText();
      }
      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose( bool disposing )
      {
         if ( disposing && components != null )
         {
            components.Dispose();
         }
         base.Dispose( disposing );
      }

      #region InitializePlugIn/FinalizePlugIn

      /// <summary>
      /// InitizalizePlugIn override performs any ZenmeRix plugin initialization code.
      /// </summary>
      public override void InitializePlugIn(){
         base.InitializePlugIn();
      }

      /// <summary>
      /// FinalizePlugIn override performs any ZenmeRix plugin cleanup code.
      /// </summary>
      public override void FinalizePlugIn(){
         base.FinalizePlugIn();
      }
      #endregion

      #region Plugin
      public void LoadUserInterfaceText() {
          // The description and name go to pRawAspxTextPartToCodeBehind, and the hint text goes to
          // rpMoveHtmlToCodeBehind.
          pRawAspxTextPartToCodeBehind.Description = DevExpress.Refactor.Core.UI.MoveToCodeBehind.Description;
          pRawAspxTextPartToCodeBehind.DisplayName = DevExpress.Refactor.Core.UI.MoveToCodeBehind.Name;
         rpMoveHtmlToCodeBehind.ActionHintText = DevExpress.Refactor.Core.UI.MoveToCodeBehind.ActionHintText;
      }
      #endregion
   }
}
