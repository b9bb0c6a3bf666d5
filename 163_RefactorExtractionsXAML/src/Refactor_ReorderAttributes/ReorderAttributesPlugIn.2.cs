namespace Refactor_ReorderAttributes {
   using System;
   using System.ComponentModel;
   using System.Drawing;
   using DevExpress.CodeRush.Core;
   using DevExpress.CodeRush.PlugInCore;
   using DevExpress.CodeRush.Structure;
   using DevExpress.CodeRush.StructuralParser;
   using DevExpress.Refactor.Core;
   using DevExpress.Refactor.Core.ASP.ASPHelpers;
   using DevExpress.CodeRush.Menus;
   using DevExpress.Refactor.Core.ASP;
   using DevExpress.Refactor.Core.UI;

   /// <summary>
   /// The values are -1 and +1 so the direction can act as a sign, multiplying a step for upward or
   /// downward movement.
   /// </summary>
   public enum AnimationDirection
   {
      Top = -1,
      Bottom = 1
   }

   public delegate void AnimationEventHandler(object sender, AnimationEventArgs ea);

   /// <summary>
   /// Shape of the animation path.
   /// </summary>
   public enum AnimationPathType
   {
      Line = 0,
      Rectangle = 1
   }

   /// <summary>
   /// Ordered from 1 to 3, so the values can be compared by their numbers.
   /// </summary>
   public enum PathPriority
   {
      Low = 1,
      Medium = 2,
      High = 3
   }

   public partial class ReorderAttributesPlugIn : StandardPlugIn
   {
      private IContainer components = null;

      /// <summary>
      /// Collection of Class/Id Attributes sort orders
      /// </summary>
      /// <remarks>
      /// Class/Id Attributes sort orders is collected regardless of if there is existing Order attribute in tag or not
      /// in order to gain time for inserting it once.
      /// </remarks>
      private OrderIdDictionary indexToIdentifiersDictionary = new OrderIdDictionary();

      /// <summary>
      /// Collection of Class/Id Attributes not found in the CSS await by extracted class order from original order attribute.
      /// </summary>
      private HtmlAttributeCollection idleIdentifiers = new HtmlAttributeCollection(null);

      #region MoveAnimation
		/// <summary>
		/// Duration for each operation in ReorderAttributes animation 
		/// </summary>
      private int ANIMATION_DURATION = 50;
      #endregion

      #region Statics
      /// <summary>
      /// Values in the order attribute are split only on single spaces.
      /// </summary>
      readonly static char[] orderSeparator = new char[] { ' ' };
      #endregion

      public ReorderAttributesPlugIn()
      {
         // This call is required by the DXperience plugin Designer.
         InitializeComponent();

         // Runs after InitializeComponent so the providers exist.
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
