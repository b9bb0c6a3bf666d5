/*
 * Holds what a color bar and the color picker need to know about one color, and works out which
 * code language a replacement color is written in. The first constructor ties the color to a
 * parsed element and a run of characters on one line. The second carries no element, but a
 * language name, a picker page and a replace flag. Fields the chosen constructor does not set keep
 * their defaults. So TargetElement is null in the second form, and the language string is null in
 * the first.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;

namespace CR_ShowColor
{
   internal class ColorBarData
   {
      private LanguageElement _TargetElement;
      private System.Drawing.Color _BarColor;
      private int _StartLine;
      private int _StartOffset;
      private int _NumCharactersUnderlined;
      private string _Language;
      private string _ActivePage;
      private bool _DoReplace;

      public ColorBarData(LanguageElement targetElement, System.Drawing.Color barColor, int startLine, int startOffset, int numCharactersUnderlined)
      {
         _TargetElement = targetElement;
         _BarColor = barColor;
         _StartLine = startLine;
         _StartOffset = startOffset;
         _NumCharactersUnderlined = numCharactersUnderlined;
      }

      public ColorBarData(System.Drawing.Color barColor, string language, string activePage, bool doReplace)
      {
         _BarColor = barColor;
         _Language = language;
         _ActivePage = activePage;
         _DoReplace = doReplace;
      }

      public LanguageElement TargetElement
      {
         get { return _TargetElement; }
      }

      public System.Drawing.Color BarColor
      {
         get { return _BarColor; }
      }

      public int StartLine
      {
         get { return _StartLine; }
      }

      public int StartOffset
      {
         get { return _StartOffset; }
      }

      public int NumCharactersUnderlined
      {
         get { return _NumCharactersUnderlined; }
      }

      public string ActivePage
      {
         get { return _ActivePage; }
      }

      public bool DoReplace
      {
         get { return _DoReplace; }
      }

      public Language GetLanguageFromLanguageElement()
      {
         return GetLanguageFromLanguageElement(_TargetElement);
      }

      /// <summary>
      /// Checks run in a fixed order and the first match wins: HTML attributes (XAML in a .xaml
      /// file), CSS reference nodes, the file extension, a WPF project, an expression that resolves
      /// to the XNA color type, and last the active CodeRush language name. So any element in a WPF
      /// project is reported as WPF, even an XNA color expression.
      /// </summary>
      public static Language GetLanguageFromLanguageElement(LanguageElement element)
      {
         if (element == null)
            return Language.Unsupported;

         if (element is HtmlAttribute)
         {
            if (ColorChooseDialog.IsXamlFile(element))
               return Language.XAML;
            return Language.HTML;
         }
         if (element is CssColorReference
            || element is CssIdentifierReference
            || element is CssFunctionReference)
            return Language.CSS;

         if (ColorChooseDialog.IsXamlFile(element))
            return Language.XAML;
         if (ColorChooseDialog.IsCssFile(element))
            return Language.CSS;

         ProjectElement project = element.Project as ProjectElement;
         if (project != null && project.IsWpfProject)
            return Language.WPF;

         Expression expressionElement = element as Expression;
         if (expressionElement != null)
         {
            ITypeElement expressionType = expressionElement.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
            if (expressionType != null && expressionType.Is("Microsoft.Xna.Framework.Color"))
               return Language.XNA;
         }

         switch (CodeRush.Language.Active)
         {
            case "CSharp":
               return Language.CSharp;
            case "Basic":
               return Language.Basic;
            default:
               return Language.Unsupported;
         }
      }

      /// <summary>
      /// Parses the stored name case-insensitively against the Language enum names, so "csharp"
      /// gives CSharp. A null, empty or unmatched name gives Unsupported rather than an exception.
      /// </summary>
      public Language GetLanguageFromString()
      {
         if (string.IsNullOrEmpty(_Language))
            return Language.Unsupported;

         try
         {
            return (Language)System.Enum.Parse(typeof(Language), _Language, true);
         }
         catch
         {
            return Language.Unsupported;
         }

      }
   }

}
