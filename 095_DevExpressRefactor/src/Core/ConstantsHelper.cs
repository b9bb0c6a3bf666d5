/*
 * Decides whether a parsed code element may be acted on, by looking at the editor selection, the
 * element's ancestors and the kind of literal. A caller can combine them: the selection must match
 * the element or its unary parent, the surroundings must not be a constant or optional-parameter
 * declaration, a case label or an attribute, and a string or Nothing literal inside an attribute
 * is refused.
 */
using System;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;

namespace DevExpress.Refactor.Core {
  public sealed class ConstantsHelper {
    private ConstantsHelper() {
    }

    public static bool IsValidSelection(RefactoringContext context) {
      if (context==null || context.Element == null)
        return false;
      TextViewSelection selection = context.Selection;
      if (selection == null)
        return false;
      // An absent selection (Exists false) counts as valid, but a null Selection object does not;
      // a selection passes only if it covers exactly the element's logical range.
      if (!selection.Exists || (context.Element.Range.LogicalRange == selection.LogicalRange))
        return true;

      LanguageElement parent = context.Element.Parent;
      // Lets a whole "-a" selection through when the element itself is just "a", since the
      // selected range then belongs to the parent.
      if ((parent != null) && (parent is UnaryOperatorExpression) && (selection.LogicalRange == parent.Range))
        return true; // for "-a"

      return false;
    }

    public static bool IsValidParentElement(LanguageElement element) {
      if (element == null)
        return false;
      
      LanguageElement parentElement = element.Parent;

      // for "-10" and other unary operator expressions
      if (parentElement is UnaryOperatorExpression)
        parentElement = parentElement.Parent;

      if (parentElement is Const)
        return false;
      Param param = parentElement as Param;
      if (param != null && param.IsOptional)
        return false;
      if (parentElement is InitializedVariable && ((InitializedVariable)parentElement).IsConst)
        return false;

      // for numbers like "-0.5"
      if (element is UnaryOperatorExpression && element.DetailNodeCount > 0) {
        LanguageElement detail = element.DetailNodes[0] as LanguageElement;
        if (detail != null && !(detail is PrimitiveExpression))
          return false;
      }

      // for case statements like after "case 1+" and before ": break;"
      if (element.GetParent(LanguageElementType.CaseClause) != null)
        return false;
      // for attributes
      if (element.GetParent(LanguageElementType.Attribute) != null)
        return false;

      return true;
    }

    public static bool IsValidExpression(LanguageElement element) {
      if (element == null)
        return false;

      PrimitiveExpression primitive = element as PrimitiveExpression;
      if (primitive != null && element.GetParent(LanguageElementType.Attribute) != null) {
        // String and Nothing literals of an attribute are rejected; every other primitive, and any
        // expression that is not a primitive, is accepted.
        switch (primitive.PrimitiveType) {
          // for [assembly: AssemblyFileVersion("1.0.0.0")]
          case PrimitiveType.String:
            return false;
            
          // for [DesignerGenerated]
          case PrimitiveType.Nothing:
            return false;
        }
      }

      // Outside attributes, and for every non-primitive element, nothing is rejected here.
      return true;
    }
  }
}
