/*
 * Supplies the context-satisfied handlers of a CodeRush plug-in. Each handler inspects one piece
 * of editor state and sets ea.Satisfied: the caret, the active element, file or project,
 * referenced assemblies, the clipboard or the IDE version. The markup handlers first confirm the
 * active file, then climb from the active HtmlText or HtmlAttribute to its HtmlElement. They then
 * compare element and attribute names against values passed in the event parameters. Shared
 * helpers supply project facts, method-call arguments and numeric parameters, so several handlers
 * differ only in the value they compare. Many handlers return before assigning Satisfied when
 * something they need is null.
 */
using System;
using System.Collections;
using System.IO;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.VSCore;

namespace MivoVo
{
  public partial class CoreContextsPlugIn : StandardPlugIn
  {
    /// <summary>
    /// Satisfied only when the caret sits between the open and close tags of a "target" element
    /// whose parent passes ParentIsNantProject.
    /// </summary>
    private void ctxInNAntTarget_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      if (!IsNAntActiveFile()) return;

      LanguageElement activeElement = CodeRush.Source.Active;
      if (activeElement == null) return;

      HtmlElement element = null;

      // When the caret is in plain text, the text node's direct parent is the candidate element;
      // otherwise the active element itself must be an HtmlElement.
      element = activeElement is HtmlText ? activeElement.Parent as HtmlElement : CodeRush.Source.Active as HtmlElement;

      if (element == null || element.Name != "target") return;

      // Without a close tag there is no inner range that could hold the caret, so such an element
      // never matches.
      if (!element.HasCloseTag) return;

      if (!element.InnerRange.Contains(CodeRush.Caret.SourcePoint)) return;

      ea.Satisfied = ParentIsNantProject(element);
    }

    /// <summary>
    /// A missing TaskName parameter leaves the context unsatisfied, while an empty TaskName matches
    /// any element whose parent passes ParentIsNantTarget.
    /// </summary>
    private void ctxInNAntTask_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      if (!IsNAntActiveFile()) return;

      Parameter taskParam = ea.Parameters["TaskName"];
      if (taskParam == null) return;

      string taskName = taskParam.Value as string;

      LanguageElement activeElement = CodeRush.Source.Active;

      HtmlElement element = null;

      // Text and attributes may be nested, so GetParent searches upward for the nearest
      // HtmlElement rather than taking the direct parent.
      if (activeElement is HtmlText || activeElement is HtmlAttribute)
        element = activeElement.GetParent(LanguageElementType.HtmlElement) as HtmlElement;
      else
        element = activeElement as HtmlElement;

      if (element == null) return;

      if (!string.IsNullOrEmpty(taskName) && element.Name != taskName) return;

      ea.Satisfied = ParentIsNantTarget(element);
    }

    /// <summary>
    /// Both parameters must exist, but either may be empty to act as a wildcard. For example,
    /// TaskName "copy" with an empty AttributeName matches any attribute of a copy element.
    /// </summary>
    private void ctxInNAntTaskAttribute_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      if (!IsNAntActiveFile()) return;

      Parameter taskParam = ea.Parameters["TaskName"];
      Parameter attributeParam = ea.Parameters["AttributeName"];
      if (taskParam == null || attributeParam == null) return;

      string taskName = taskParam.Value as string;
      string attributeName = attributeParam.Value as string;

      // Only an attribute as the active element can satisfy this context; caret positions in
      // element text or tag names never do.
      var htmlAttr = CodeRush.Source.Active as HtmlAttribute;

      if (htmlAttr == null) return;

      HtmlElement element = htmlAttr.GetParent(LanguageElementType.HtmlElement) as HtmlElement;

      if (element == null) return;

      if (!string.IsNullOrEmpty(taskName) && element.Name != taskName) return;

      if(!string.IsNullOrEmpty(attributeName) && htmlAttr.Name != attributeName) return;

      ea.Satisfied = ParentIsNantTarget(element);
    }

    private void ctxVSVersion2010_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      ea.Satisfied = VSVersionMatches(VisualStudioVersion.VS2010);
    }

    private void ctxIsVSSmartTagActive_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      // Without an IntelliSense engine the handler returns before assigning Satisfied.
      IIntellisenseEngine engine = CodeRush.Windows.IntellisenseEngine;
      if (engine == null) return;

      ea.Satisfied = engine.SmartTagSessionActive;
    }

    private void ctxInAbstractMember_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      // ActiveMember is cast to Member, so an active element that is not a Member returns before
      // any check.
      Member memberElement = CodeRush.Source.ActiveMember as Member;
      if (memberElement == null) return;

      ea.Satisfied = memberElement.IsAbstract;
    }

    private bool IsMvcProject()
    {
      ProjectElement project = CodeRush.Source.ActiveProject;
      if (project == null) return false;

      return project.IsMvcProject;
    }

    /// <summary>
    /// Returns true only for an active ASPX file whose declared page language equals the requested
    /// one; non-ASPX files return false even if they have a language.
    /// </summary>
    private bool IsSpecifiedAspPageLanguage(DotNetLanguageType language)
    {
      SourceFile file = CodeRush.Source.ActiveSourceFile;
      if (file == null) return false;

      if (!SourceModelUtils.IsAspxFile(file)) return false;

      return file.AspPageLanguage == language;
    }

    private void ctxFileAspPageLanguageBasic_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      ea.Satisfied = IsSpecifiedAspPageLanguage(DotNetLanguageType.VisualBasic);
    }

    private void ctxFileAspPageLanguageCSharp_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      ea.Satisfied = IsSpecifiedAspPageLanguage(DotNetLanguageType.CSharp);
    }

    /// <summary>
    /// Satisfied when the active class in an MVC project has "System.Web.Mvc.Controller" anywhere
    /// among its resolved base types, not just as its direct base.
    /// </summary>
    private void ctxInMvcController_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      if (!IsMvcProject()) return;

      Class cls = CodeRush.Source.ActiveClass;
      if (cls == null) return;

      var types = ParserServices.SourceTreeResolver.ResolveAllBaseTypes(cls);
      if (types == null || types.Length == 0) return;

      foreach (var type in types)
      {
        // Unresolved entries in the base type list are skipped, so the remaining types are still
        // checked.
        if (type == null) continue;

        if (type.FullName == "System.Web.Mvc.Controller")
        {
          ea.Satisfied = true;
          return;
        }
      }
    }

    private void ctxProjectIsMVC_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      ProjectElement project = CodeRush.Source.ActiveProject;
      ea.Satisfied = project != null && project.IsMvcProject;
    }

    private void ctxProjectIsMvc2_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      ProjectElement project = CodeRush.Source.ActiveProject;
      ea.Satisfied = project != null && project.IsMvcProject;
    }

    /// <summary>
    /// Satisfied for MVC projects that are flagged as neither MVC 1 nor MVC 2.
    /// </summary>
    private void ctxProjectMvc3_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      ProjectElement project = CodeRush.Source.ActiveProject;
      ea.Satisfied = project != null && project.IsMvcProject && !project.IsMvc1Project && !project.IsMvc2Project;
    }

    /// <summary>
    /// Two reference patterns count: "mbunit.framework" alone, or "mbunit" together with "gallio".
    /// </summary>
    private void ctxMbUnitProject_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      if (CodeRush.Source.AssemblyReferenced("mbunit.framework"))
      {
        ea.Satisfied = true;
        return;
      }

      if (CodeRush.Source.AssemblyReferenced("mbunit") && CodeRush.Source.AssemblyReferenced("gallio"))
        ea.Satisfied = true;
    }

    private void ctxNUnitProject_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      ea.Satisfied = CodeRush.Source.AssemblyReferenced("nunit.framework");
    }

    private void ctxXUnitProject_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      // Either assembly name is enough.
      ea.Satisfied = CodeRush.Source.AssemblyReferenced("xunit") || CodeRush.Source.AssemblyReferenced("xunit.core");
    }

    private void ctxMSTestProject_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      ea.Satisfied = CodeRush.Source.AssemblyReferenced("Microsoft.VisualStudio.QualityTools.UnitTestFramework")
                     || CodeRush.Source.AssemblyReferenced("Microsoft.VisualStudio.TestPlatform.UnitTestFramework");
    }

    private void ctxSilverlightTestProject_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      // Both assemblies must be referenced; either one alone does not satisfy the context.
      ea.Satisfied = CodeRush.Source.AssemblyReferenced("Microsoft.Silverlight.Testing")
                     && CodeRush.Source.AssemblyReferenced("Microsoft.VisualStudio.QualityTools.UnitTesting.Silverlight");
    }

    /// <summary>
    /// Satisfied is cleared first, so a null active element reports false.
    /// </summary>
    private void ctxInMvcActionUsing_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      ea.Satisfied = false;

      LanguageElement active = CodeRush.Source.Active;
      if (active == null) return;

	  // When the active element is an embedded caret, the code element at the caret position is
	  // resolved first and checked with the extra false argument.
	  if (active.ElementType != LanguageElementType.EmbeddedCaret)
	  {
		  ea.Satisfied = SourceModelUtils.IsActionUsing(CodeRush.Source.Active);
		  return;
	  }
	  ea.Satisfied = SourceModelUtils.IsActionUsing(SourceModelUtils.GetCodeElementFromEmbeddingCaret(active, CodeRush.Caret.SourcePoint), false);
    }

    /// <summary>
    /// Looks for an enclosing MethodCall first and an enclosing MethodCallExpression second,
    /// returning the arguments of whichever is found first; returns null when neither encloses the
    /// element.
    /// </summary>
    private ExpressionCollection GetCallArguments(LanguageElement active)
    {
      if (active == null)
        return null;

      MethodCall call = GetActive<MethodCall>(active);
      if (call != null)
        return call.Arguments;

      MethodCallExpression expr = GetActive<MethodCallExpression>(active);
      if (expr != null)
        return expr.Arguments;

      return null;
    }

    /// <summary>
    /// When the caret is not inside any lambda, the first lambda argument of the enclosing call is
    /// returned. When it is inside a lambda, only that same lambda counts, so a lambda in a call
    /// nested inside the lambda's body does not satisfy a check aimed at the outer call.
    /// </summary>
    private LambdaExpression GetLambdaInsideMethodCall(LanguageElement active)
    {
      if (active == null)
        return null;

      ExpressionCollection arguments = GetCallArguments(active);
      if (arguments == null)
      {
        return null;
      }

      LambdaExpression activeLambdaExpression = GetActive<LambdaExpression>(active);

      foreach (Expression each in arguments)
      {
        LambdaExpression lambdaExpression = each as LambdaExpression;
        if (lambdaExpression != null)
        {
          // Reference equality ties the match to the exact lambda found around the caret.
          if (activeLambdaExpression == null || lambdaExpression == activeLambdaExpression)
            return lambdaExpression;
        }
      }

      return null;
    }

    private void ctxInLambdaInsideMethodCall_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      ea.Satisfied = false;

      LanguageElement active = CodeRush.Source.Active;
      if (active == null)
        return;

      LambdaExpression lambdaExpression = GetLambdaInsideMethodCall(active);
      if (lambdaExpression == null)
        return;

      ea.Satisfied = true;
    }    

    private void ctxDoStatementIsActive_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      ea.Satisfied = CodeRush.Source.Active is IDoStatement;
    }

    private void ctxProjectIsSilverlight_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      ProjectElement project = CodeRush.Source.ActiveProject;
      if (project == null) return;

      ea.Satisfied = project.IsSilverlightProject;
    }

    /// <summary>
    /// While a text expansion runs or template availability is being checked, the editor caret may
    /// not reflect the expansion point, so the last character of the template's LeftText is used
    /// instead.
    /// </summary>
    private void ctxCharLeftIsWhiteSpace_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      char leftChar;
      if (!CodeRush.TextExpansions.IsExpanding && !CodeRush.Templates.CheckingAvailability)
        leftChar = CodeRush.Caret.LeftChar;
      else
      {
        string leftText = CodeRush.Templates.LeftText;
        // An empty LeftText becomes '\0', which the final test treats like whitespace, so the
        // start of a line or template counts as a whitespace boundary.
        leftChar = string.IsNullOrEmpty(leftText) ? '\0' : leftText[leftText.Length - 1];
      }

      // Only space, tab and '\0' count here, whereas the right-side check below accepts any
      // Char.IsWhiteSpace character, including line breaks.
      ea.Satisfied = leftChar == ' ' || leftChar == '\t' || leftChar == '\0';
    }

    private void ctxtSmartTagPopupMenuActive_ContextSatisfied( ContextSatisfiedEventArgs ea )
    {
      ea.Satisfied = CodeRush.SmartTags.IsPopupMenuVisible;
    }

    /// <summary>
    /// Satisfied in a Razor file only when the code-active element resolves to an enclosing method,
    /// which marks a code block rather than markup.
    /// </summary>
    private void ctxInRazorCodeBlock_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      SourceFile file = CodeRush.Source.ActiveFileNode as SourceFile;
      if (file == null) return;

      if (!SourceModelUtils.IsRazorFile(file))
        return;

      ea.Satisfied = CodeRush.Source.GetActiveMethod(CodeRush.Source.CodeActive) != null;
    }

    private void ctxCharRightIsWhitespace_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      char rightChar;
      if (!CodeRush.TextExpansions.IsExpanding && !CodeRush.Templates.CheckingAvailability)
        rightChar = CodeRush.Caret.RightChar;
      else
      {
        string rightText = CodeRush.Templates.RightText;
        // An empty RightText becomes '\0', so the end of the text counts as whitespace.
        rightChar = string.IsNullOrEmpty(rightText) ? '\0' : rightText[0];
      }

      ea.Satisfied = Char.IsWhiteSpace(rightChar) || rightChar == '\0';
    }

    private void ctxFileHasExtension_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      // Path.GetExtension keeps the leading dot, so the parameter must include it. For example,
      // ".cs" matches "Form1.CS" because the comparison ignores case, while "cs" never matches.
      string extension = ea.Parameters["Extension"].ValueAsStr;
      if (string.IsNullOrEmpty(extension)) return;

      SourceFile sourceFile = CodeRush.Source.ActiveSourceFile;
      if (sourceFile == null) return;

      string fileName = sourceFile.Name;
      if (string.IsNullOrEmpty(fileName)) return;

      string activeFileExtension = Path.GetExtension(fileName);

      ea.Satisfied = string.Compare(extension, activeFileExtension, true) == 0;
    }

    /// <summary>
    /// Returns FrameworkVersion.Unknown when no project is active.
    /// </summary>
    private FrameworkVersion GetActiveProjectTargetFrameworkVersion()
    {
      ProjectElement project = CodeRush.Source.ActiveProject;
      if (project == null) return FrameworkVersion.Unknown;

      FrameworkVersion frameworkVersion = project.TargetFramework;

      return frameworkVersion;
    }

    private void ctxTargetFrameworkIs_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      // Only the digits of the parameter are kept. For example, "4.5" becomes "45" and "v4"
      // becomes "4", which is then padded to "40". The context holds when the name of the active
      // project's framework value ends with that digit string.
      string version = ea.Parameters["Version"].ValueAsStr;
      if (string.IsNullOrEmpty(version)) return;

      string formattedVersion = string.Empty;
      foreach (char element in version)
      {
        if (Char.IsDigit(element))
          formattedVersion += element.ToString();
      }

      FrameworkVersion frameworkVersion;

      // A single digit is padded with "0", so a major version alone is compared as major version
      // plus minor zero.
      if (formattedVersion.Length == 1)
        formattedVersion += "0";

      frameworkVersion = GetActiveProjectTargetFrameworkVersion();

      ea.Satisfied = frameworkVersion.ToString().EndsWith(formattedVersion);
    }

    /// <summary>
    /// The name is looked up among refactoring providers first and then among code providers. An
    /// unknown name leaves the context unsatisfied.
    /// </summary>
    private void ctxRefactoringIsAvailable_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      string name = ea.Parameters["Name"].ValueAsStr;
      if (string.IsNullOrEmpty(name)) return;

      RefactoringProviderBase refactoring = CodeRush.Refactoring.Get(name);

      if (refactoring == null)
        refactoring = CodeRush.CodeMod.Get(name);

      if (refactoring == null) return;

      ea.Satisfied = refactoring.IsAvailable;
    }

    /// <summary>
    /// The allowed range starts one position after the element's start and ends one position before
    /// its content starts, so the caret must be inside the opening tag rather than on its outer
    /// edges.
    /// </summary>
    private void ctxXmlInOpenTag_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      XmlElement xml = GetActiveElement();
      if (xml == null) return;

      var element = xml as HtmlElement;
      if (element == null) return;

      var textView = CodeRush.TextViews.Active;
      if (textView == null) return;

      // Range covers the whole element and InnerRange only its content, so their starts bracket
      // the opening tag.
      SourceRange openRange = element.Range;
      SourceRange contentRange = element.InnerRange;

      SourcePoint openStart = openRange.Start.OffsetPoint(0, +1);
      SourcePoint contentStart = contentRange.Start.OffsetPoint(0, -1);

      SourceRange local = new SourceRange(openStart, contentStart);
      ea.Satisfied = local.Contains(textView.Caret.SourcePoint);
    }

    private void ctxXmlInAttributeValue_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      HtmlAttribute attr = CodeRush.Source.Active as HtmlAttribute;
      if (attr == null) return;

      var textView = CodeRush.TextViews.Active;
      if (textView == null) return;

      // Only the attribute's value range counts; a caret on the attribute name or the equals sign
      // does not satisfy the context.
      SourceRange valueRange = attr.ValueRange;
      ea.Satisfied = valueRange.Contains(textView.Caret.SourcePoint);
    }

    private void ctxJavaScriptActive_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      ea.Satisfied = CodeRush.Language.IsJavaScript;
    }

    private void ctxFileIsRazor_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      ea.Satisfied = SourceModelUtils.IsRazorFile(CodeRush.Source.ActiveFileNode as ISourceFile);
    }

    private void ctxRazorSectionDeclaration_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      var section = CodeRush.Source.Active as RazorSection;
      ea.Satisfied = section != null;
    }

    private void ctxActiveClassCanNotifyPropertyChange_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      ea.Satisfied = NotifyPropertyChangedHelper.CanUseNotifyPropertyChange(CodeRush.Source.ActiveClassInterfaceOrStruct);
    }

    /// <summary>
    /// Satisfied inside the code block of a method or accessor whose declared return type resolves
    /// to the generic or non-generic IEnumerable or IEnumerator.
    /// </summary>
    private void ctxInIterator_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      if (!InCodeBlock())
        return;

      // Code inside an anonymous method or lambda is excluded, because its enclosing member's
      // return type does not describe the anonymous body.
      if (CodeRush.Source.ActiveAnonymousExpression != null)
        return;

      IHasType hasType = CodeRush.Source.ActiveMethodOrPropertyAccessor as IHasType;
      if (hasType == null)
        return;      

      ITypeElement activeType = ParserServices.SourceTreeResolver.ResolveExpression(hasType.Type) as ITypeElement;
      if (activeType == null)
        return;

      string activeTypeFullName = activeType.FullName;
      // Generic types are compared by their arity-suffixed names, such as "IEnumerable`1", so
      // IEnumerable<int> and IEnumerable<string> both match.
      ea.Satisfied = activeTypeFullName == "System.Collections.IEnumerable" || activeTypeFullName == "System.Collections.IEnumerator" ||
                     activeTypeFullName == "System.Collections.Generic.IEnumerable`1" || activeTypeFullName == "System.Collections.Generic.IEnumerator`1";
    }

    private void ctxQuickFindIsActive_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      ea.Satisfied = CodeRush.ThirdPartyExtensions.IsQuickFindActive;
    }

    private void ctxQuickFindIsFocused_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      ea.Satisfied = CodeRush.ThirdPartyExtensions.IsQuickFindFocused;
    }

    private void ctxClipboardIsCopy_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      ea.Satisfied = CodeRush.Clipboard.LastOperation == ClipboardOperation.Copy;
    }

    private void ctxClipboardIsCut_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      ea.Satisfied = CodeRush.Clipboard.LastOperation == ClipboardOperation.CutOrDelete;
    }

    private void ctxVSVersion2012_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      ea.Satisfied = VSVersionMatches(VisualStudioVersion.VS2012);
    }

	private void ctxVSVersion2013_ContextSatisfied(ContextSatisfiedEventArgs ea)
	{
	  ea.Satisfied = VSVersionMatches(VisualStudioVersion.VS2013);
	}

    private void ctxProjectIsWinRT_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      var project = CodeRush.Source.ActiveProject;
      if (project == null) return;
      // Matches only projects whose type GUID list contains this exact GUID.
      ea.Satisfied = project.ContainsProjectTypeGuid("{BC8A1FFA-BEE3-4634-8014-F334798102B3}");
    }

    /// <summary>
    /// When the parameter's original value is a string that does not parse as a float, the string
    /// is passed through CodeRush.Strings.Get and the translated text is parsed. If the original
    /// already parses, the parameter is absent, or the translation fails, the result comes from
    /// parameters.GetFloat.
    /// </summary>
    private static float GetFloat(ParameterCollection parameters, string parameterName)
    {
      int parameterIndex = parameters.IndexOf(parameterName);
      if (parameterIndex >= 0)
      {
        Parameter localizedParameter = parameters[parameterName];
        object originalValue = localizedParameter.OriginalValue;
        if (originalValue != null && originalValue.GetType() == typeof(string))
        {
          string value = (string)originalValue;

          float result;
          if (!float.TryParse(value, out result))
          {
            string translatedValue = CodeRush.Strings.Get("Get", value);
            if (float.TryParse(translatedValue, out result))
              return result;
          }
        }
      }

      return parameters.GetFloat(parameterName);
    }

    private static float GetFirst(ContextSatisfiedEventArgs ea)
    {
      return GetFloat(ea.Parameters, "first");
    }

    private static float GetSecond(ContextSatisfiedEventArgs ea)
    {
      return GetFloat(ea.Parameters, "second");
    }

    /// <summary>
    /// These four comparison handlers read the "first" and "second" parameters through GetFloat, so
    /// each accepts either numeric text or text that translates to a number.
    /// </summary>
    private void ctxIsGreaterThan_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      float first = GetFirst(ea);
      float second = GetSecond(ea);

      ea.Satisfied = first > second;
    }

    private void ctxIsLessThan_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      float first = GetFirst(ea);
      float second = GetSecond(ea);

      ea.Satisfied = first < second;
    }

    private void ctxIsGreaterThanOrEqualTo_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      float first = GetFirst(ea);
      float second = GetSecond(ea);

      ea.Satisfied = first >= second;
    }

    private void ctxIsLessThanOrEqualTo_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      float first = GetFirst(ea);
      float second = GetSecond(ea);

      ea.Satisfied = first <= second;
    }

    private void ctxProjectSupportsAsync_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      var frameworkVersion = GetActiveProjectTargetFrameworkVersion();
      // The check relies on the enum's ordering. Unknown, returned when no project is active,
      // satisfies it only if it orders at or above Framework_4_5.
      ea.Satisfied = frameworkVersion >= FrameworkVersion.Framework_4_5;
    }

    /// <summary>
    /// Treats both plain "from" clauses and "from or join" clauses as query starts; null returns
    /// false.
    /// </summary>
    private bool IsQueryOrFromExpression(LanguageElement element)
    {
      if (element == null)
        return false;

      return (element.ElementType == LanguageElementType.FromOrJoinLinqExpression)
             || (element.ElementType == LanguageElementType.FromLinqExpression);
    }

    private LanguageElement GetLastElementByCaretPosition(LanguageElement parent, SourcePoint caretPosition)
    {
      if (parent == null || parent.NodeCount == 0)
      {
        return parent;
      }

      LanguageElement currentElement = parent;
      for (int i = 0; i < parent.NodeCount; i++)
      {
        // Child nodes that are not LanguageElements are skipped rather than ending the scan.
        LanguageElement eachNode = parent.Nodes[i] as LanguageElement;
        if (eachNode != null)
        {
          if (eachNode.Range.EndsBefore(caretPosition.Line, caretPosition.Offset))
            currentElement = eachNode;
        }
      }

      return currentElement;
    }
  }
}
