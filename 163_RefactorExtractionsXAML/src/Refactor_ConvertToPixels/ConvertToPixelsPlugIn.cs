/*
 * Declares a combinable selector filter enum and the constructor, disposal and text setup of a
 * partial plug-in class. The constructor calls InitializeComponent and then LoadUserInterfaceText,
 * which writes localized text into four provider fields, so those fields must already exist at
 * that point. A property value recognizer handler marks a value as matched when
 * IsDimensionPropertyValueToConvert accepts it.
 */
namespace Refactor_ConvertToPixels {
   using System;
   using System.ComponentModel;
   using DevExpress.CodeRush.Core;
   using DevExpress.CodeRush.PlugInCore;
   using static DevExpress.Refactor.Core.UI;
   using DevExpress.Refactor.Core.ASP.ASPHelpers;

   /// <summary>
   /// Dfault is zero and every other member is a distinct power of two, so members combine bitwise:
   /// HasAncestor | HasNotChild is 18 and tests back to both.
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

   public partial class ConvertToPixelsPlugIn : StandardPlugIn
   {
      // ZenmeRix plugin designer variables

      /// <summary>
      /// Required designer variable.
      /// </summary>
      private IContainer components = null;

      public ConvertToPixelsPlugIn()
      {
         // This call is required by the DXperience plugin Designer.
         InitializeComponent();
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

      #region Plugin

      /// <summary>
      /// Name and description go on pClassThemeProperties, while all three refactoring providers
      /// share the same action hint text.
      /// </summary>
      public void LoadUserInterfaceText()
      {
          pClassThemeProperties.Description = DevExpress.Refactor.Core.UI.ConvertToPixels.Description;
          pClassThemeProperties.DisplayName = DevExpress.Refactor.Core.UI.ConvertToPixels.Name;
          rpClassStyleAttributeRefactoring.ActionHintText = DevExpress.Refactor.Core.UI.ConvertToPixels.ActionHintText;
          rpConvertTagAttributeToPixels.ActionHintText = DevExpress.Refactor.Core.UI.ConvertToPixels.ActionHintText;
          rpConvertStyleToPixels.ActionHintText = DevExpress.Refactor.Core.UI.ConvertToPixels.ActionHintText;
      }
      #endregion

      #region pCssPropertyValueRecognizer
      
      /// <summary>
      /// Only ever sets Result to true; when the value is not accepted, Result keeps whatever it
      /// already held.
      /// </summary>
      private void pCssPropertyValueRecognizer_PropertyValue(object sender, PropertyValueEventArgs ea){
         if (IsDimensionPropertyValueToConvert(ea))
            ea.Result = true;
      }
      #endregion
   }
}
