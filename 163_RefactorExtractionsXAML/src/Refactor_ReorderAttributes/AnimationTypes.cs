/*
 * Declares direction, path shape and path priority enums plus an event handler delegate for
 * animation events.
 */
namespace Refactor_ReorderAttributes {
   using System;
   using System.ComponentModel;
   using System.Drawing;
   using DevExpress.CodeRush.Core;
   using DevExpress.CodeRush.PlugInCore;
   using DevExpress.CodeRush.StructuralParser;
   using DevExpress.Refactor.Core;
   using DevExpress.Refactor.Core.ASP.ASPHelpers;
   using DevExpress.CodeRush.Menus;
   using DevExpress.Refactor.Core.ASP;
   using static DevExpress.Refactor.Core.UI;

   /// <summary>
   /// Top and Bottom have opposite signs, so casting to int gives -1 or 1.
   /// </summary>
   public enum AnimationDirection
   {
      Top = -1,
      Bottom = 1
   }

   public delegate void AnimationEventHandler(object sender, AnimationEventArgs ea);

   public enum AnimationPathType
   {
      Line = 0,
      Rectangle = 1
   }

   /// <summary>
   /// Values start at 1 and rise with priority, so integer comparison orders Low &lt; Medium &lt;
   /// High; a default-initialized value is 0 and matches no member.
   /// </summary>
   public enum PathPriority
   {
      Low = 1,
      Medium = 2,
      High = 3
   }
}
