/*
 * Declares a combinable selector filter flag enum.
 */
namespace Refactor_SplitMergeStyles2 {
   using System;
   using System.ComponentModel;
   using DevExpress.CodeRush.Core;
   using DevExpress.CodeRush.PlugInCore;
   using DevExpress.CodeRush.StructuralParser;
   using DevExpress.Refactor.Core;
   using DevExpress.Refactor.Core.ASP.ASPHelpers;
   using static DevExpress.Refactor.Core.UI;

   /// <summary>
   /// Members combine bitwise: HasAncestor | HasChild is 6, and Dfault, being zero, is the empty
   /// combination.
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
}
