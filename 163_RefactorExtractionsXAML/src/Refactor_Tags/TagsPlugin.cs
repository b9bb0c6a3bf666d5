namespace Refactor_Tags {
   using System.ComponentModel;
   using DevExpress.CodeRush.PlugInCore;
   using DevExpress.CodeRush.StructuralParser;
   using DevExpress.Refactor.Core;
   using DevExpress.Refactor.Core.ASP.ASPHelpers;
    using DevExpress.CodeRush.Core;

   /// <summary>
   /// Marks whether an operation works on a start tag or an end tag.
   /// </summary>
   public enum TagType { Start, End };

   public partial class RefactoringToolsPlugIn : StandardPlugIn
   {
      // ZenmeRix plugin desinger variables
      /// <summary>
      /// Required designer variable.
      /// </summary>
      private IContainer components = null;

      /// <summary>
      /// This plugin does not load localized UI texts, so the designer strings stay in place.
      /// </summary>
      public RefactoringToolsPlugIn()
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
