namespace Refactor_SplitMergeStyles2 {
   using System;
   using System.ComponentModel;
   using DevExpress.CodeRush.Core;
   using DevExpress.CodeRush.PlugInCore;
   using DevExpress.CodeRush.StructuralParser;
   using DevExpress.CodeRush.Structure;
   using DevExpress.Refactor.Core;
   using DevExpress.Refactor.Core.ASP.ASPHelpers;
   using DevExpress.Refactor.Core.UI;

   /// <summary>
   /// The same flags as in the other plugins, declared separately. Values are powers of two
   /// starting at 2 and combine with bitwise OR.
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

   public partial class SplitMergeStylesPlugIn : StandardPlugIn
   {
      private IContainer components = null;

      public SplitMergeStylesPlugIn()
      {
         // This call is required by the DXperience plugin Designer.
         InitializeComponent();

          // Must come after InitializeComponent so the providers it sets texts on have been
          // created.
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
