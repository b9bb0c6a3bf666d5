namespace Refactor_MoveStyleAttributesToTheme {
   using System;
   using System.ComponentModel;
   using DevExpress.CodeRush.PlugInCore;
   using DevExpress.CodeRush.Core;
   using DevExpress.CodeRush.StructuralParser;
   using DevExpress.Refactor.Core;
   using DevExpress.Refactor.Core.ASP.ASPHelpers;
   using DevExpress.Refactor.Core.ASP;

   /// <summary>
   /// The same flag layout as in the other plugins. Each declaration is a separate type in its own
   /// namespace, so a change to one does not carry over to the others.
   /// </summary>
   [Flags]
   public enum CssSelectorFilterFlags
   {
      Dfault = 0,
      HasAncestor = 2,
      HasChild = 4,
      HasNotAncestor = 8,
      HasNotChild = 16
   }

   public partial class MoveStyleAttributesToThemePlugIn : StandardPlugIn
   {
      // ZenmeRix's plugin designer variables

      /// <summary>
      /// Required designer variable.
      /// </summary>
      private IContainer components = null;

      /// <summary>
      /// Unlike the other plugins, this constructor does not load localized UI texts.
      /// </summary>
      public MoveStyleAttributesToThemePlugIn()
      {
         // This call is required by the DXperience plugin Designer.
         InitializeComponent();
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
      public override void InitializePlugIn()
      {
         base.InitializePlugIn();
      }

      /// <summary>
      /// FinalizePlugIn override performs any ZenmeRix plugin cleanup code.
      /// </summary>
      public override void FinalizePlugIn()
      {
         base.FinalizePlugIn();
      }
      #endregion
   }
}
