/*
 * Maps the stand-alone LanguageID to and from the parser's ParserLanguageID, file extensions,
 * project language tags and project kind GUID strings, and builds code generators from a
 * LanguageID. CodeGenHelper.GenerateCode calls CreateCodeGen, which gets parser options with a tab
 * indent from GetOptions and then picks a generator class for the same language. Both classes hold
 * only static members, keep no state and need no call order. The mappings are not all inverses of
 * each other, so a value converted one way and back can come back different.
 */
using System;
using System.IO;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.Xml;
using DevExpress.CodeRush.StructuralParser.CSharp;
using DevExpress.CodeRush.StructuralParser.VB;
using DevExpress.CodeRush.StructuralParser.JavaScript;
namespace DevExpress.ZenmeRix.StandAlone {
   /// <summary>
   /// Holds only static helpers; the private constructor below blocks instances.
   /// </summary>
   public class CodeGenHelper {
      CodeGenHelper() {
      }
      /// <summary>
      /// Picks the parser language for the options, and several LanguageID values share one. For
      /// example, Cpp and CppMe both give C_Cpp, and a value without a case, such as Xaml, gets
      /// None.
      /// </summary>
      public static CodeGenOptions GetOptions(DevExpress.ZenmeRix.StandAlone.LanguageID languageID) {
         CodeGenOptions options = null;
         switch (languageID) {
            case DevExpress.ZenmeRix.StandAlone.LanguageID.Html:
               options = new CodeGenOptions(DevExpress.CodeRush.StructuralParser.ParserLanguageID.InternalHTML);
               break;
            case DevExpress.ZenmeRix.StandAlone.LanguageID.Cpp:
            case DevExpress.ZenmeRix.StandAlone.LanguageID.CppMe:
               options = new CodeGenOptions(ParserLanguageID.C_Cpp);
               break;
            case DevExpress.ZenmeRix.StandAlone.LanguageID.CSharp:
               options = new CodeGenOptions(ParserLanguageID.CSharp);
               break;
            case DevExpress.ZenmeRix.StandAlone.LanguageID.Basic:
            case DevExpress.ZenmeRix.StandAlone.LanguageID.Basic_90:
               options = new CodeGenOptions(ParserLanguageID.VisualBasic);
               break;
            case DevExpress.ZenmeRix.StandAlone.LanguageID.JavaScript:
               options = new CodeGenOptions(ParserLanguageID.JavaScript);
               break;
            case DevExpress.ZenmeRix.StandAlone.LanguageID.FSharp:
            case DevExpress.ZenmeRix.StandAlone.LanguageID.FSharpLight:
               options = new CodeGenOptions(ParserLanguageID.FSharp);
               break;
            default:
               options = new CodeGenOptions(ParserLanguageID.None);
               break;
         }
         // Every branch above assigns options, so the tab indent is set for all languages,
         // including the None fallback.
         options.IndentString = "\t";
         return options;
      }
      /// <summary>
      /// Builds the options first, then picks a generator only for Html, CSharp, Basic, Basic_90
      /// and JavaScript, even though GetOptions also handles Cpp and FSharp.
      /// </summary>
      public static CodeGen CreateCodeGen(DevExpress.ZenmeRix.StandAlone.LanguageID languageID) {
         CodeGenOptions options = CodeGenHelper.GetOptions(languageID);
         switch (languageID) {
            case DevExpress.ZenmeRix.StandAlone.LanguageID.Html:
               return new HtmlXmlCodeGen(options);
            case DevExpress.ZenmeRix.StandAlone.LanguageID.CSharp:
               return new CSharpCodeGen(options);
            case DevExpress.ZenmeRix.StandAlone.LanguageID.Basic:
               return new VBCodeGen(options);
            case DevExpress.ZenmeRix.StandAlone.LanguageID.Basic_90:
               return new VB90CodeGen(options);
            case DevExpress.ZenmeRix.StandAlone.LanguageID.JavaScript:
               return new JavaScriptCodegen(options);
         }
         // Reached by every language without a case above, so the result can be null.
         return null;
      }
      /// <summary>
      /// Creates a fresh generator from CreateCodeGen on each call, so no generator state carries
      /// over between calls.
      /// </summary>
      public static string GenerateCode(LanguageElement element, DevExpress.ZenmeRix.StandAlone.LanguageID languageID) {
         return CodeGenHelper.CreateCodeGen(languageID).GenerateCode(element);
      }
   }
   public class Language {
      /// <summary>
      /// Extension and project-file strings matched by FromFile, plus the tags used by
      /// GetProjectLanguageTag and FromProjectLanguageTag.
      /// </summary>
      const string STR_Cs = "cs";
      const string STR_DotCs = ".cs";
      const string STR_Vb = "vb";
      const string STR_DotVb = ".vb";
      const string STR_Html = "aspx";
      const string STR_DotHtml = ".aspx";
      const string STR_CSHARP = "CSHARP";
      const string STR_VisualBasic = "VisualBasic";
      const string STR_Csproj = "csproj";
      const string STR_Vbproj = "vbproj";
      const string STR_DotCSProj = ".csproj";
      const string STR_DotVBProj = ".vbproj";
      const string STR_Cpp = "cpp";
      const string STR_DotCpp = ".cpp";
      const string STR_VisualCpp = "VisualCpp";
      const string STR_CPPproj = "vcproj";
      const string STR_DotCppProj = ".vcproj";
      const string STR_Xaml = "xaml";
      const string STR_DotXaml = ".xaml";
      /// <summary>
      /// All members are static, so instances are blocked.
      /// </summary>
      Language() { }
      public static string ToString(LanguageID language) {
         return language.ToString();
      }
      /// <summary>
      /// Checks two parser-style names before falling back to a case-insensitive enum name match.
      /// For example, "internalhtml" gives Html, "C/C++" gives Cpp and "csharp" gives CSharp.
      /// </summary>
      public static LanguageID FromString(string language) {
         if (String.Compare(language, "InternalHTML", true) == 0) {
            return LanguageID.Html;
         } else if (language == "C/C++") {
            return LanguageID.Cpp;
         } else {
            // Enum.Parse throws for null or for a name that is not a LanguageID member.
            return (LanguageID)Enum.Parse(typeof(LanguageID), language, true);
         }
      }
      public static LanguageID FromFile(string path) {
         // Path.GetExtension keeps the leading dot, so "C:\\a\\B.VB" yields ".vb" and maps to
         // Basic.
         string lowerCasedExtension = Path.GetExtension(path).ToLower();
         switch (lowerCasedExtension) {
            case STR_Cs:       
            case STR_DotCs:     
            case STR_Csproj:    
            case STR_DotCSProj: 
               return LanguageID.CSharp;
            case STR_Vb:       
            case STR_DotVb:     
            case STR_Vbproj:    
            case STR_DotVBProj: 
               return LanguageID.Basic;
            case STR_Html:     
            case STR_DotHtml:  
               return LanguageID.Html;
            case STR_Cpp:       
            case STR_DotCpp:    
            case STR_CPPproj:   
            case STR_DotCppProj: 
               return LanguageID.Cpp;
            case STR_Xaml:      
            case STR_DotXaml:   
               return LanguageID.Xaml;
            // Any unrecognized extension, including a path with none, is treated as C#.
            default:
               return LanguageID.CSharp;
         }
      }
      /// <summary>
      /// Turns the parser's language ID back into a LanguageID. PlugInFile and any value not listed
      /// become None.
      /// </summary>
      public static LanguageID FromParser(ParserLanguageID languageID) {
         switch (languageID) {
            case ParserLanguageID.None:
               return LanguageID.None;
            case ParserLanguageID.CSharp:
               return LanguageID.CSharp;
            case ParserLanguageID.VisualBasic:
               return LanguageID.Basic;
            case ParserLanguageID.C_Cpp:
               return LanguageID.Cpp;
            case ParserLanguageID.InternalHTML:
               return LanguageID.Html;
            case ParserLanguageID.JavaScript:
               return LanguageID.JavaScript;
            case ParserLanguageID.Xaml:
               return LanguageID.Xaml;
            case ParserLanguageID.Xml:
               return LanguageID.Xml;
            case ParserLanguageID.PlugInFile:
               return LanguageID.None;
            case ParserLanguageID.FSharp:
               return LanguageID.FSharp;
            default:
               return LanguageID.None;
         }
      }
      /// <summary>
      /// This is not the inverse of FromParser. Basic_90 maps to VisualBasic and comes back as
      /// Basic, FSharpLight comes back as FSharp, and CppMe maps to None.
      /// </summary>
      public static ParserLanguageID ToParser(LanguageID languageID) {
         switch (languageID) {
            case LanguageID.None:
               return ParserLanguageID.None;
            case LanguageID.CSharp:
               return ParserLanguageID.CSharp;
            case LanguageID.Basic:
               return ParserLanguageID.VisualBasic;
            case LanguageID.Basic_90:
               return ParserLanguageID.VisualBasic;
            case LanguageID.Cpp:
               return ParserLanguageID.C_Cpp;
            case LanguageID.CppMe:
               return ParserLanguageID.None;
            case LanguageID.Html:
               return ParserLanguageID.InternalHTML;
            case LanguageID.JavaScript:
               return ParserLanguageID.JavaScript;
            case LanguageID.FSharp:
            case LanguageID.FSharpLight:
               return ParserLanguageID.FSharp;
            case LanguageID.Xaml:
               return ParserLanguageID.Xaml;
            case LanguageID.Xml:
               return ParserLanguageID.Xml;
            default:
               return ParserLanguageID.None;
         }
      }
      /// <summary>
      /// Only CSharp, Basic and Cpp have a tag. Every other language gets no tag, and
      /// FromProjectLanguageTag maps that back to None.
      /// </summary>
      public static string GetProjectLanguageTag(LanguageID language) {
         switch (language) {
            case LanguageID.CSharp:
               return STR_CSHARP;
            case LanguageID.Basic:
               return STR_VisualBasic;
            case LanguageID.Cpp:
               return STR_VisualCpp;
            default:
               return string.Empty;
         }
      }
      /// <summary>
      /// Matching is exact and case-sensitive, so "csharp" gives None.
      /// </summary>
      public static LanguageID FromProjectLanguageTag(string tag) {
         switch (tag) {
            case STR_CSHARP:
               return LanguageID.CSharp;
            case STR_VisualBasic:
               return LanguageID.Basic;
            case STR_VisualCpp:
               return LanguageID.Cpp;
            default:
               return LanguageID.None;
         }
      }
      /// <summary>
      /// Returns a fixed GUID string for CSharp and Basic only. Basic_90 and every other language
      /// reach the empty return below.
      /// </summary>
      public static string GetProjectKind(LanguageID languageID) {
         switch (languageID) {
            case LanguageID.CSharp:
               return "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}";
            case LanguageID.Basic:
               return "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}";
         }
         return "";
      }
   }
}
