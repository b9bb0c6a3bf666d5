/*
 * Shows the color picker for a color in source, or at the caret, and turns the chosen color into
 * source text for the language being edited. ShowColorPicker presets the dialog and places it near
 * the target. On OK, ReplaceColor picks the language, builds the text through
 * GetNewColorReferenceCode and replaces the target range in one undo step when replacement
 * applies. The builder has HTML/XAML, CSS, XNA and C#/Visual Basic forms, and wraps the result in
 * a brush creation when the target resolves to a brush type. Static fields hold picker choices
 * shared by every use.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using Colors = DevExpress.ZenmeRix.Platform.Drawing.Colors;
using Rect = DevExpress.ZenmeRix.Platform.Drawing.Rect;
using IDrawingSurface = DevExpress.ZenmeRix.Platform.Drawing.IDrawingSurface;

namespace CR_ShowColor
{
   internal class ColorChooseDialog
   {
      /// <summary>
      /// These are shared by every caller for the life of the process; each starts at Hue, and
      /// LastPaletteSelected starts empty.
      /// </summary>
      public static SortOption LastDocColorSortOption = SortOption.Hue;
      public static SortOption LastFaveColorSortOption = SortOption.Hue;
      public static SortOption LastNamedColorSortOption = SortOption.Hue;
      public static ColorEditOption SelectedColorEditOption = ColorEditOption.Hue;
      public static string LastPaletteSelected = string.Empty;

      /// <summary>
      /// Any language other than HTML, XAML, CSS or XNA takes the code path below. That path picks
      /// a type, then one of three forms: a known-color member, a named or system color member, or
      /// a FromArgb/FromRgb call with hex arguments.
      /// </summary>
      private static string GetNewColorReferenceCode(LanguageElement activeElement, Language language, string elementName, System.Drawing.Color color)
      {
         if (language == Language.HTML || language == Language.XAML)
            return GetNewHtmlColorReferenceCode(activeElement, language, elementName, color);

         if (language == Language.CSS)
            return GetNewAspColorReferenceCode(language, color);

         if (language == Language.XNA)
            return GetNewXNAColorReferenceCode(elementName, color);

         // Assume C# or VB
         //
         bool resolvesToWPFSolidColorBrush = false;
         bool resolvesToWinFormsBrush = false;
         bool resolvesToWindowsStoreColor = false;
         // Only an expression target is resolved; any other element leaves all three flags false,
         // so plain color code is produced.
         Expression expressionElement = activeElement as Expression;
         if (expressionElement != null)
         {
            ITypeElement expressionType = expressionElement.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
            resolvesToWPFSolidColorBrush = expressionType != null && expressionType.Is("System.Windows.Media.SolidColorBrush");
            resolvesToWinFormsBrush = (expressionType != null) && expressionType.Is("System.Drawing.Brush");
            resolvesToWindowsStoreColor = expressionType != null && expressionType.Is("Windows.UI.Color");
         }

         bool known = color.IsKnownColor;
         bool named = color.IsNamedColor;
         bool system = color.IsSystemColor;
         byte alpha = color.A;
         string methodName = string.Empty;
         bool wpf = language == Language.WPF;
         // When System.Drawing.Color is not found, the WPF types are used, just as for a WPF
         // project.
         bool isDrawing = CodeRush.Source.FindType("System.Drawing.Color") != null;
         // Set false only for Windows.UI.Color, whose FromArgb always gets the alpha argument,
         // even for an opaque color.
         bool usingFromArgb = true;
         string resultTypeName;

         if (resolvesToWindowsStoreColor)
         {
            if (known || named)
            {
               resultTypeName = CodeRush.Source.StripNamespace("Windows.UI.Colors");
            }
            else
            {
               resultTypeName = CodeRush.Source.StripNamespace("Windows.UI.Color");
               methodName = "FromArgb";
               usingFromArgb = false;
            }
         }
         else if (wpf || !isDrawing)
         {
            if (system)
               resultTypeName = CodeRush.Source.StripNamespace("System.Windows.SystemColors");
            else if (known || named)
               resultTypeName = CodeRush.Source.StripNamespace("System.Windows.Media.Colors");
            else
            {
               resultTypeName = CodeRush.Source.StripNamespace("System.Windows.Media.Color");
               // WPF Color.FromRgb takes three bytes, so FromArgb is chosen only when the alpha
               // argument will be added.
               if (alpha != 255)
                  methodName = "FromArgb";
               else
                  methodName = "FromRgb";
            }
         }
         else
         {
            if (system)
               resultTypeName = CodeRush.Source.StripNamespace("System.Drawing.SystemColors");
            else
               resultTypeName = CodeRush.Source.StripNamespace("System.Drawing.Color");
            methodName = "FromArgb";
         }

         string typeAccessOperation = CodeRush.Language.TypeAccessOperator;

         if (known)
         {
            // WPF system colors get a "Color" suffix; for example, the known color Control becomes
            // the SystemColors member ControlColor.
            string colorReference = resultTypeName + typeAccessOperation + color.ToKnownColor().ToString() + (wpf && system ? "Color" : string.Empty);
            if (resolvesToWPFSolidColorBrush)
               return GetNewSolidBrushInstance(colorReference);
            if (resolvesToWinFormsBrush)
               return GetNewWinFormsSolidBrushInstance(colorReference);
            return colorReference;
         }

         if (named || system)
         {
            string colorReference = resultTypeName + typeAccessOperation + color.ToString();
            if (resolvesToWPFSolidColorBrush)
               return GetNewSolidBrushInstance(colorReference);
            if (resolvesToWinFormsBrush)
               return GetNewWinFormsSolidBrushInstance(colorReference);
            return colorReference;
         }

         // Otherwise a call is built. An opaque color R=255, G=128, B=0 in System.Drawing code
         // gets FromArgb with the three hex arguments R, G, B, while alpha 128 puts the alpha
         // first, giving A, R, G, B.
         string methodCallInstance = string.Format("{0}{1}{2}", resultTypeName, typeAccessOperation, methodName);
         ExpressionCollection arguments = new ExpressionCollection();
         arguments.Add(new SnippetExpression(ConvertToHex(color.R)));
         arguments.Add(new SnippetExpression(ConvertToHex(color.G)));
         arguments.Add(new SnippetExpression(ConvertToHex(color.B)));
         if (!usingFromArgb || alpha != 255)
            arguments.Insert(0, new SnippetExpression(ConvertToHex(alpha)));
         // The active language's builder and generator write the call, so the member separator and
         // the hex literal form follow C# or Visual Basic.
         MethodCallExpression methodCall = CodeRush.Language.GetActiveElementBuilder().BuildMethodCallExpression(methodCallInstance, arguments);
         string generatedResult = CodeRush.Language.GenerateExpressionCode(methodCall);

         // The WPF brush test comes first, so it wins if both brush flags are set.
         if (resolvesToWPFSolidColorBrush)
            return GetNewSolidBrushInstance(generatedResult);
         if (resolvesToWinFormsBrush)
            return GetNewWinFormsSolidBrushInstance(generatedResult);
         return generatedResult;
      }

      private static string GetNewSolidBrushInstance(string colorReference)
      {
         string solidColorBrushTypeName = CodeRush.Source.StripNamespace("System.Windows.Media.SolidColorBrush");
         return GetNewSolidBrushInstanceForTypeName(solidColorBrushTypeName, colorReference);
      }

      private static string GetNewWinFormsSolidBrushInstance(string colorReference)
      {
         string solidBrushTypeName = CodeRush.Source.StripNamespace("System.Drawing.SolidBrush");
         return GetNewSolidBrushInstanceForTypeName(solidBrushTypeName, colorReference);
      }

      /// <summary>
      /// Both brush helpers end here: the result creates an object of the given type with the color
      /// text as its only constructor argument.
      /// </summary>
      private static string GetNewSolidBrushInstanceForTypeName(string solidColorBrushTypeName, string colorReference)
      {
         ObjectCreationExpression newExpression = CodeRush.Language.GetActiveElementBuilder().BuildObjectCreationExpression(solidColorBrushTypeName,
            new string[] { colorReference });
         return CodeRush.Language.GenerateExpressionCode(newExpression);
      }

      /// <summary>
      /// When GetColorName reports a name, the result is that member of the XNA Color type. Any
      /// other color becomes FromNonPremultiplied with decimal R, G, B and A in that order, e.g.
      /// (10, 20, 30, 40). elementName is not used.
      /// </summary>
      private static string GetNewXNAColorReferenceCode(string elementName, System.Drawing.Color color)
      {
         MSXNAFrameworkColors knownColors = new MSXNAFrameworkColors();
         string elementType = CodeRush.Source.StripNamespace("Microsoft.Xna.Framework.Color");
         string colorName;
         if (knownColors.GetColorName(color, out colorName))
            return elementType + CodeRush.Language.TypeAccessOperator + colorName;

         string methodName = @"FromNonPremultiplied";
         string methodCallInstance = elementType + CodeRush.Language.TypeAccessOperator + methodName;
         ExpressionCollection arguments = new ExpressionCollection();
         arguments.Add(new SnippetExpression(color.R.ToString()));
         arguments.Add(new SnippetExpression(color.G.ToString()));
         arguments.Add(new SnippetExpression(color.B.ToString()));
         arguments.Add(new SnippetExpression(color.A.ToString()));
         MethodCallExpression methodCall = CodeRush.Language.GetActiveElementBuilder().BuildMethodCallExpression(methodCallInstance, arguments);
         return CodeRush.Language.GenerateExpressionCode(methodCall);
      }

      /// <summary>
      /// CSS always gets six hex digits, and other languages get #AARRGGBB when alpha is not 255.
      /// For example, A=128, R=255, G=0, B=16 gives #FF0010 for CSS and #80FF0010 for XAML.
      /// </summary>
      private static string GetNewAspColorReferenceCode(Language language, System.Drawing.Color color)
      {
         if (color.A != 255 && language != Language.CSS)
            return String.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", color.A, color.R, color.G, color.B);
         return String.Format("#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
      }

      /// <summary>
      /// Returns false for a null element or one with no file. The compare is
      /// string.EndsWith(string), which is case-sensitive, so a name ending in .XAML does not match
      /// .xaml.
      /// </summary>
      private static bool FileNameHasSpecifiedExtension(LanguageElement targetElement, string extension)
      {
         if (targetElement == null)
            return false;
         SourceFile file = targetElement.FileNode;
         if (file == null)
            return false;
         return (file.Name.EndsWith(extension));
      }

      /// <summary>
      /// HTML uses a known, named or system color name when one exists, otherwise hex, and XAML
      /// always uses hex. The bare value is returned when there is no attribute name, or for text
      /// in XAML; otherwise a name="value" attribute is generated.
      /// </summary>
      private static string GetNewHtmlColorReferenceCode(LanguageElement activeElement, Language language, string elementName, System.Drawing.Color color)
      {
         string colorName = null;
         if (color.IsKnownColor)
            colorName = color.ToKnownColor().ToString();
         else if (color.IsNamedColor || color.IsSystemColor)
            colorName = color.ToString();

         if (String.IsNullOrEmpty(colorName) || language == Language.XAML)
            colorName = GetNewAspColorReferenceCode(language, color);

         if (String.IsNullOrEmpty(elementName))
            return colorName;
         if (language == Language.XAML && activeElement is HtmlText)
            return colorName;

         HtmlAttribute attribute = new HtmlAttribute();
         attribute.Name = elementName;
         attribute.Value = CodeRush.StrUtil.AddQuotes(colorName);
         string attributeResult = CodeRush.Language.GenerateElement(attribute);
         // The generated attribute may carry a trailing line break and a leading space; both are
         // trimmed because the text replaces the old attribute's range exactly.
         if (CodeRush.StrUtil.EndsWithLineTerminator(attributeResult))
            attributeResult = CodeRush.StrUtil.RemoveLastLineTerminator(attributeResult);
         if (attributeResult.StartsWith(" "))
            attributeResult = attributeResult.Substring(1);
         return attributeResult;
      }

      private static string ConvertToHex(byte colorByte)
      {
         return CodeRush.Language.GetHexadecimalValuePresentation(colorByte);
      }

      /// <summary>
      /// Puts the dialog's top-left on the line below the target's end, or below the caret when
      /// there is no target, and stays on the same line at the last line of the document. It then
      /// shifts left and up to fit inside the view's screen bounds, and no further left than its
      /// screen's left edge. With no active view it returns Point.Empty.
      /// </summary>
      private static Point GetColorPickerLocation(LanguageElement targetElement, Size dialogSize)
      {
         Point location = Point.Empty;
         TextView activeView;
         SourcePoint activePoint;
         if (targetElement == null)
         {
            activeView = CodeRush.TextViews.Active;
            activePoint = CodeRush.Caret.SourcePoint;
         }
         else
         {
            activeView = targetElement.View as TextView;
            activePoint = targetElement.Range.End;
         }

         if (activeView == null)
            return location;

         int line = activePoint.Line + 1;
         if (line >= activeView.TextDocument.LineCount)
            line = activePoint.Line;
         location = activeView.GetScreenPoint(line, activePoint.Offset);

         Rectangle dialogArea = activeView.ScreenBounds;
         Rectangle dialogRect = new Rectangle(location, dialogSize);

         if (!dialogArea.Contains(dialogRect))
         {
            if (dialogRect.Right > dialogArea.Right)
            {
               // For example, with a view right edge of 1000 and a dialog at x 800 of width 300, x
               // becomes 700.
               dialogRect.X = dialogArea.Right - dialogRect.Width;
            }
            if (dialogRect.Bottom > dialogArea.Bottom)
            {
               dialogRect.Y = dialogArea.Bottom - dialogRect.Height;
            }
            location = dialogRect.Location;
         }

         Screen screen = Screen.FromRectangle(dialogRect);
         if (screen != null)
         {
            Rectangle screenRect = screen.Bounds;
            if (dialogRect.X < screenRect.X)
               dialogRect.X = screenRect.X;
            location = dialogRect.Location;
         }

         return location;
      }

      /// <summary>
      /// With no target, the range is empty at the caret, so the code is inserted there, and only
      /// when data.DoReplace is set. With a target, the element's whole range is replaced. The code
      /// is built before the replace test, so selectedColorCode is filled even when nothing is
      /// edited. Returns true only after the document is edited.
      /// </summary>
      private static bool ReplaceColor(ColorBarData data, ref System.Drawing.Color selectedColor, ref string selectedColorCode)
      {
         // Find Color references and replace with new code 
         LanguageElement targetElement = data.TargetElement;
         bool doReplace;
         string elementName;
         Language language;
         SourceRange replaceControlRange;
         TextDocument activeDocument;
         if (targetElement == null)
         {
            elementName = string.Empty;
            language = data.GetLanguageFromString();
            SourcePoint activeSourcePoint = CodeRush.Caret.SourcePoint;
            replaceControlRange = new SourceRange(activeSourcePoint, activeSourcePoint);
            doReplace = data.DoReplace;
         }
         else
         {
            elementName = targetElement.Name;
            language = data.GetLanguageFromLanguageElement();
            replaceControlRange = targetElement.Range;
            doReplace = true;
         }

         selectedColorCode = GetNewColorReferenceCode(targetElement, language, elementName, selectedColor);
         if (!doReplace)
            return false;

         activeDocument = CodeRush.Documents.ActiveTextDocument;
         if (activeDocument == null)
            return false;

         // Delete and insert share one compound action so they undo as a single step, and finally
         // closes it even if an edit throws. The inserted text is left selected.
         DevExpress.ZenmeRix.TextBuffers.ICompoundAction compoundAction = activeDocument.NewCompoundAction("Change color");
         try
         {
            activeDocument.DeleteText(replaceControlRange);
            SourceRange insertedImageText = activeDocument.InsertText(replaceControlRange.Top, selectedColorCode);
            activeDocument.SelectText(insertedImageText);
         }
         finally
         {
            compoundAction.Close();
         }
         return true;
      }

      public static bool IsXamlFile(LanguageElement targetElement)
      {
         return FileNameHasSpecifiedExtension(targetElement, ".xaml");
      }

      public static bool IsCssFile(LanguageElement targetElement)
      {
         return FileNameHasSpecifiedExtension(targetElement, ".css");
      }

      /// <summary>
      /// Unlike ShowColorPicker, a null data returns false without opening the dialog.
      /// </summary>
      public static bool ChangeColor(ColorBarData data, IGetDocColors iDocColors)
      {
         if (data == null)
            return false;

         return ShowColorPicker(data, iDocColors);
      }

      /// <summary>
      /// The overloads below all end in the four-argument version and drop the outputs they do not
      /// return.
      /// </summary>
      public static bool ShowColorPicker(ColorBarData data)
      {
         return ShowColorPicker(data, null);
      }

      public static bool ShowColorPicker(ColorBarData data, IGetDocColors iDocColors)
      {
         System.Drawing.Color selectedColor;
         return ShowColorPicker(data, iDocColors, out selectedColor);
      }

      public static bool ShowColorPicker(ColorBarData data, IGetDocColors iDocColors, out string selectedColorCode)
      {
         System.Drawing.Color selectedColor;
         return ShowColorPicker(data, iDocColors, out selectedColor, out selectedColorCode);
      }

      public static bool ShowColorPicker(ColorBarData data, IGetDocColors iDocColors, out System.Drawing.Color selectedColor)
      {
         string selectedColorCode;
         return ShowColorPicker(data, iDocColors, out selectedColor, out selectedColorCode);
      }

      /// <summary>
      /// Opens the picker modally, owned by the IDE, preset to the bar's color and page when data
      /// is given, and disposes it on exit. Returns true on OK whether or not text was replaced; on
      /// cancel it returns false with Color.Empty and an empty code.
      /// </summary>
      public static bool ShowColorPicker(ColorBarData data, IGetDocColors iDocColors, out System.Drawing.Color selectedColor, out string selectedColorCode)
      {
         selectedColor = System.Drawing.Color.Empty;
         selectedColorCode = string.Empty;
         LanguageElement targetElement = data != null ? data.TargetElement : null;

         using (FrmColorPicker dialog = new FrmColorPicker())
         {
            // iDocColors may be null, as the shorter overloads pass it.
            dialog.SetDocColorsEngine(iDocColors);
            if (data != null)
            {
               dialog.SelectedColor = data.BarColor;
               if (!string.IsNullOrEmpty(data.ActivePage))
                  dialog.SelectedPage = data.ActivePage;
            }
            dialog.Location = GetColorPickerLocation(targetElement, dialog.Size);
            if (dialog.ShowDialog(CodeRush.IDE) == System.Windows.Forms.DialogResult.OK)
            {
               selectedColor = dialog.SelectedColor;
               // ReplaceColor reads data.TargetElement, so it runs only when data is given.
               if (data != null)
                  ReplaceColor(data, ref selectedColor, ref selectedColorCode);
               return true;
            }
         }
         return false;
      }
   }

}
