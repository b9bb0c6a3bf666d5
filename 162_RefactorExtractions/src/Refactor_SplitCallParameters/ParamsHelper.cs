/*
 * Static helpers that start from a parsed element near the caret and find the enclosing construct
 * whose parameters, arguments or initializer items can be split across lines. GetActiveElement
 * climbs to such a construct, and the other public methods take that construct to check the caret,
 * list its items, and find the range around them. GetRuleChanger turns the options into wrapping
 * and alignment rule overrides, and GetParametersType is the shared classifier that picks the rule
 * group.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting;

namespace Refactor_SplitCallParameters
{
  /// <summary>
  /// Sealed with a private constructor, so it is never instantiated and every member is static.
  /// </summary>
  public sealed class ParamsHelper
  {
    private ParamsHelper()
    {
    }

    /// <summary>
    /// Copies only the items that are LanguageElements and skips the rest. A null input gives an
    /// empty collection rather than null, so callers can iterate the result directly.
    /// </summary>
    private static LanguageElementCollection ConvertToLanguageElementCollection(ICollection expCollection)
    {
      LanguageElementCollection result = new LanguageElementCollection();
      if (expCollection == null)
        return result;
      foreach (object obj in expCollection)
      {
        if (obj is LanguageElement)
          result.Add(obj as LanguageElement);
      }
      return result;
    }
    private static bool IsActiveObjectCreationWithInitializer(LanguageElement active)
    {
      return active is ObjectCreationExpression && (active as ObjectCreationExpression).ObjectInitializer != null;
    }

    /// <summary>
    /// Covers the construct's head up to its closing parenthesis. An element with parens starts at
    /// itself, or at its name if it is a member, so modifiers and return type are left out. An
    /// anonymous method starts at its name or, if it has none, at its opening parenthesis. Any
    /// other element, or a missing endpoint, gives an empty range.
    /// </summary>
    private static SourceRange GetAvailableRange(LanguageElement active)
    {
      if (active == null)
        return SourceRange.Empty;
      SourcePoint start = SourcePoint.Empty;
      SourcePoint end = SourcePoint.Empty;

      IHasParens hasParens = active as IHasParens;
      if (hasParens != null)
      {
        start = active.Range.Start;
        if (active is Member)
          start = (active as Member).NameRange.Start;
        end = hasParens.ParensRange.End;
      }
      else if(active is AnonymousMethodExpression)
      {
        AnonymousMethodExpression anonymousMethod = (AnonymousMethodExpression)active;
        start = anonymousMethod.NameRange.IsEmpty ? anonymousMethod.ParamOpenRange.Start : anonymousMethod.NameRange.Start;
        end = anonymousMethod.ParamCloseRange.End;
      }
      if (start.IsEmpty || end.IsEmpty)
        return SourceRange.Empty;
      return new SourceRange(start, end);
    }

    /// <summary>
    /// Null and members count as declarations, and the three initializer kinds count as
    /// initializers. Everything else, such as calls, ternaries and case clauses, counts as
    /// invocation arguments, and this choice selects the rule group in GetRuleChanger.
    /// </summary>
    private static ParametersType GetParametersType(LanguageElement active)
    {
      if (active == null || active is Member)
        return ParametersType.FormalParameters;
      if (active is ObjectInitializerExpression || active is ObjectCollectionInitializer || active is ArrayInitializerExpression)
        return ParametersType.ObjectInitializer;
      return ParametersType.FormalArguments;
    }

    /// <summary>
    /// Walks up the parent chain until it reaches one of the listed construct kinds. If the root
    /// comes first, the result is null or the SourceFile itself, so callers must check the kind of
    /// what comes back and not only test for null.
    /// </summary>
    public static LanguageElement GetActiveElement(LanguageElement element)
    {
      if (element == null)
        return null;
      LanguageElement result = element;
      while (result.ElementType != LanguageElementType.AnonymousMethodExpression &&
             result.ElementType != LanguageElementType.CaseClause &&
             result.ElementType != LanguageElementType.ConditionalExpression &&
             result.ElementType != LanguageElementType.Event &&
             result.ElementType != LanguageElementType.IndexerProperty &&
             result.ElementType != LanguageElementType.ObjectCreationExpression &&
             result.ElementType != LanguageElementType.MethodCall &&
             result.ElementType != LanguageElementType.MethodCallExpression &&
             result.ElementType != LanguageElementType.ObjectInitializerExpression &&
             result.ElementType != LanguageElementType.ObjectCollectionInitializer &&
             result.ElementType != LanguageElementType.ArrayInitializerExpression &&
             result.ElementType != LanguageElementType.Method &&
             result.ElementType != LanguageElementType.DelegateDeclaration)
      {
        result = result.Parent;
        if (result == null || result is SourceFile)
          break;
      }
      return result;
    }

    /// <summary>
    /// When an attribute section directly precedes the first parameter, the range starts at that
    /// section, so the attribute and the parameter are treated as one unit. Otherwise the result is
    /// a clone of the parameter's own range.
    /// </summary>
    public static SourceRange GetFirstParamRange(LanguageElementCollectionBase parameters)
    {
      if (parameters == null || parameters.Count < 1)
        return SourceRange.Empty;
      LanguageElement firstParameter = parameters[0] as LanguageElement;
      if (firstParameter.PreviousCodeSibling is AttributeSection)
        return new SourceRange(firstParameter.PreviousCodeSibling.Range.Start, firstParameter.Range.End);
      else
        return firstParameter.Range.Clone();
    }

    /// <summary>
    /// The order of tests matters: an element that is both IHasParameters and IHasArguments gives
    /// its parameters. For a case clause the list holds every clause of the enclosing Case, so the
    /// labels are split together, and a ternary gives its detail nodes. Unknown kinds give an empty
    /// collection.
    /// </summary>
    public static LanguageElementCollection GetParametersCollection(LanguageElement active)
    {
      if (active == null)
        return LanguageElementCollection.Empty;
      if (active is ObjectInitializerExpression)
        return ConvertToLanguageElementCollection(((ObjectInitializerExpression)active).Initializers);
      if (active is ConditionalExpression)
        return ConvertToLanguageElementCollection(active.DetailNodes);
      if (active is IHasParameters)
        return (active as IHasParameters).Parameters;
      if (active is IHasArguments)
        return ConvertToLanguageElementCollection((active as IHasArguments).Arguments);
      if (active is CaseClause && active.Parent is Case)
        return ConvertToLanguageElementCollection((active.Parent as Case).CaseClauses.Clauses);
      if(active is ArrayInitializerExpression)
        return ConvertToLanguageElementCollection((active as ArrayInitializerExpression).Initializers);
      return LanguageElementCollection.Empty;
    }

    /// <summary>
    /// For an element with a Source, the result is the line where that source ends. Otherwise it is
    /// the element's first line, and -1 for null.
    /// </summary>
    public static int GetTargetParamsLine(LanguageElement active)
    {
      if (active == null)
        return -1;
      if (active is IWithSource)
      {
        LanguageElement source = (active as IWithSource).Source as LanguageElement;
        if (source != null)
          return source.Range.End.Line;
      }
  		return active.Range.Start.Line;
    }

    public static SourceRange GetParensRange(LanguageElement active)
    {
      if (active == null)
        return SourceRange.Empty;
      // An object creation with an initializer returns its parens range untrimmed. Ternaries and
      // case labels return the span from their first part to their last, with nothing trimmed.
      if (IsActiveObjectCreationWithInitializer(active))
        return ((ObjectCreationExpression)active).ParensRange;

      if(active is ConditionalExpression)
      {
        ConditionalExpression ternary = active as ConditionalExpression;
        return new SourceRange(ternary.Condition.Range.Start, ternary.FalseExpression.Range.End);
      }
      if(active is CaseClause)
      {
        Case caseElement = active.GetParent(LanguageElementType.Case) as Case;
        if(caseElement != null)
        {
          CaseClausesList caseClauses = caseElement.CaseClauses;
          if (caseClauses != null)
          {
            LanguageElement firstLabel = caseClauses.Clauses[0] as LanguageElement;
            LanguageElement lastLabel = caseClauses.Clauses[caseClauses.Clauses.Count-1] as LanguageElement;
            if (firstLabel != null && lastLabel != null)
              return new SourceRange(firstLabel.Range.Start, lastLabel.Range.End);
          }
        }
        return SourceRange.Empty;
      }

      SourceRange result = SourceRange.Empty;
      if (active is IHasParens)
        result = ((IHasParens)active).ParensRange;
      if (active is ObjectInitializerExpression)
        result = ((ObjectInitializerExpression)active).Range;
      AnonymousMethodExpression anonymousMethod = active as AnonymousMethodExpression;
      if (anonymousMethod != null)
        result = new SourceRange(anonymousMethod.ParamOpenRange.Start, anonymousMethod.ParamCloseRange.End);

      // These ranges include their delimiters, so one offset is removed at each end to reach the
      // inside: parens from (5,10) to (5,18) become (5,11) to (5,17). The lines are kept, so a
      // multi-line range keeps its start and end lines.
      if (!result.IsEmpty)
        return new SourceRange(result.Start.Line, result.Start.Offset + 1, result.End.Line, result.End.Offset - 1);
      else
        return SourceRange.Empty;
    }

    /// <summary>
    /// For initializers, ternaries and case clauses, the caret may be anywhere in the element. For
    /// other constructs it must lie in the head range from GetAvailableRange, and the end point
    /// itself is rejected, so a caret just after the closing parenthesis does not count.
    /// </summary>
    public static bool IsValidSelection(LanguageElement active, SourcePoint caretPos)
    {
      if (active == null)
        return false;

      if (IsActiveObjectCreationWithInitializer(active))
        return active.Range.Contains(caretPos);
      if (active is ObjectInitializerExpression)
        return active.Range.Contains(caretPos);
      if (active is ConditionalExpression)
        return active.Range.Contains(caretPos);
      if (active is CaseClause)
        return active.Range.Contains(caretPos);
      if (active is ArrayInitializerExpression)
        return active.Range.Contains(caretPos);

      SourceRange availableRange = GetAvailableRange(active);
      return availableRange.Contains(caretPos) && caretPos != availableRange.End;
    }

    /// <summary>
    /// Only member initializers can be rejected. If the caret is outside the member's name, or the
    /// member has no name, the position is valid only at the very end of the initializer. Null
    /// parameters, empty carets and all other elements are accepted.
    /// </summary>
    public static bool IsCaretPositionValid(LanguageElement parameter, SourcePoint caret)
    {
      if (parameter == null || caret.IsEmpty)
        return true;
      MemberInitializerExpression memberInitializer = parameter as MemberInitializerExpression;
      if (memberInitializer == null)
        return true;
      if (memberInitializer.NameRange.IsEmpty || !memberInitializer.NameRange.Contains(caret))
        return memberInitializer.Range.End == caret;

      return true;
    }

    /// <summary>
    /// Checks the parameters in collection order and returns the first whose range contains the
    /// caret, or null if none does.
    /// </summary>
    public static LanguageElement GetActiveParameter(LanguageElementCollection parameters, SourcePoint caret)
    {
      if (parameters == null || parameters.Count == 0)
        return null;
      foreach (LanguageElement parameter in parameters)
      {
        if (parameter.Range.Contains(caret))
          return parameter;
      }
      return null;
    }

    public static IRuleChanger GetRuleChanger(LanguageElement element)
    {
      return GetRuleChanger(element, null);
    }

    /// <summary>
    /// Starts from the formatting rule changer for the active language and adds overrides for the
    /// group that GetParametersType selects. Null options set wrapping, alignment and, for
    /// initializers, the brace and line-break rules to false. Given options, alignment follows
    /// ParameterAlignment and wrapping is turned on. ParamsCount is not used here.
    /// </summary>
    public static IRuleChanger GetRuleChanger(LanguageElement element, SplitCallParametersOptions options)
    {
      IRuleChanger ruleChanger = CodeRush.CodeStyle.Formatting.GetRuleChanger(ParserLanguage.FromString(CodeRush.Language.Active));
      ParametersType paramsType = GetParametersType(element);
      switch (paramsType)
      {
        case ParametersType.FormalParameters:
          if (options == null)
          {
            ruleChanger.AddRuleValue("Wrap first formal parameter", false);
            ruleChanger.AddRuleValue("Align with first formal parameter", false);
          }
          else
          {
            ruleChanger.AddRuleValue("Align with first formal parameter", options.ParameterAlignment == ParameterAlignment.WithParam);
          }
          ruleChanger.AddRuleValue("Wrap formal parameters", options != null);
          break;
        case ParametersType.FormalArguments:
          if (options == null)
          {
            ruleChanger.AddRuleValue("Align with first invocation argument", false);
            ruleChanger.AddRuleValue("Wrap first invocation argument", false);
          }
          else
          {
            ruleChanger.AddRuleValue("Align with first invocation argument", options.ParameterAlignment == ParameterAlignment.WithParam);
          }
          ruleChanger.AddRuleValue("Wrap invocation arguments", options != null);
          break;
        case ParametersType.ObjectInitializer:
          if (options == null)
          {
            ruleChanger.AddRuleValue("Place close brace on new line for array, object and collection initializers", false);
            ruleChanger.AddRuleValue("Place open brace on new line for array, object and collection initializers", false);
            ruleChanger.AddRuleValue("Keep existing line breaks", false);
            ruleChanger.AddRuleValue("Wrap first array, object and collection initializer", false);
            ruleChanger.AddRuleValue("Align with first array, object or collection initializer item", false);
            ruleChanger.AddRuleValue("Wrap first member in anonymous type", false);
            ruleChanger.AddRuleValue("Align with first member in anonymous type", false);
            ruleChanger.AddRuleValue("Wrap members in anonymous type", false);
          }
          else
          {
            ruleChanger.AddRuleValue("Align with first array, object or collection initializer item", options.ParameterAlignment == ParameterAlignment.WithParam);
            // IndentFirst reaches only the initializer rules; the declaration and argument groups
            // ignore it.
            ruleChanger.AddRuleValue("Indent array, object and collection initializer contents", options.IndentFirst);
          }
          ruleChanger.AddRuleValue("Wrap array, object and collection initializers", options != null);
          break;
      }
      return ruleChanger;
    }
  }
}
