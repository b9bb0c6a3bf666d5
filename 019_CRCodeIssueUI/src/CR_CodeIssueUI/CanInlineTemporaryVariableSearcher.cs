/*
 * Finds local variable declarations whose value could be written directly where the variable is
 * used, and adds a "Can inline temporary variable" hint on each one's name. CheckCodeIssues
 * resolves the scope once and passes that result down. GetIssueElements visits every variable
 * declaration statement in the scope and keeps those that pass CanInlineVariable.
 * CanInlineVariable runs a chain of filters in order: kind of declaration, its parent, reference
 * count, the value expression, expression validity, then AreValidReferences. Any failing step
 * rejects the variable.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;


namespace CR_CodeIssueUI { 
  public partial class CanInlineTemporaryVariableSearcher : BaseCodeIssueSearcher { 
    /// <summary>
    /// Walks Children depth-first and appends each element reference expression it meets. It does
    /// not descend into a reference it has already collected, so a reference nested inside another
    /// is not added; a null list or element adds nothing.
    /// </summary>
    private void CollectReferenceExpressions(List<IExpression> list, IElement element) { 
      if ((list == null || element == null)) { 
        return ; 
      } 
      if ((element is IElementReferenceExpression)) { 
        list.Add((IExpression)(((IElementReferenceExpression)(element)))); 
        return ; 
      } 
      for (int i = 0; (i < element.Children.Count); i = (i + 1)) { 
        IElement child = element.Children[i]; 
        CollectReferenceExpressions(list, child); 
      } 
    } 
     
    /// <summary>
    /// Returns true when a name read by exp is assigned again, inside the enclosing method or
    /// accessor, between the start of exp and the start of the variable's last reference. It also
    /// returns true when AreValidExpressionReferences fails; it returns false when exp reads no
    /// names or has no parent method.
    /// </summary>
    private bool ExpressionReferencesAreReassigned(IExpression exp, IElementCollection references) { 
      if ((exp == null || references == null)) { 
        return false; 
      } 
      List<IExpression> expReferences = new List<IExpression>(); 
      CollectReferenceExpressions(expReferences, exp); 
      if ((expReferences.Count == 0)) { 
        return false; 
      } 
      if ((AreValidExpressionReferences(expReferences, references) == false)) { 
        return true; 
      } 
      IElement parentMethodOrAccessor = exp.ParentMethodOrAccessor; 
      if ((parentMethodOrAccessor == null)) { 
        return false; 
      } 
      int l = (references.Count - 1); 
      TextRange range = new TextRange(exp.FirstNameRange.Start, references[l].FirstNameRange.Start); 
      return AssignmentExist(parentMethodOrAccessor.AllChildren, expReferences, range); 
    } 
    /// <summary>
    /// Only names declared directly in a using statement are checked: every reference to the
    /// variable must lie within that using statement's range, and one ending before its start or
    /// starting after its end gives false. Names that do not resolve, or are declared elsewhere,
    /// are ignored.
    /// </summary>
    private bool AreValidExpressionReferences(List<IExpression> expReferences, IElementCollection declReferences) { 
      if ((expReferences == null || declReferences == null)) { 
        return false; 
      } 
      foreach (IExpression exp in expReferences) { 
        IElement decl = exp.GetDeclaration(false); 
        if ((decl != null)) { 
          IUsingStatement usings = (decl.Parent as IUsingStatement); 
          if ((usings != null)) { 
            TextPoint usingStart = usings.FirstRange.Start; 
            TextPoint usingEnd = usings.FirstRange.End; 
            foreach (IElement declReference in declReferences) { 
              SourceRange declReferenceRange = declReference.FirstNameRange.ToSourceRange(); 
              if ((declReferenceRange.End < usingStart || declReferenceRange.Start > usingEnd)) { 
                return false; 
              } 
            } 
          } 
        } 
      } 
      return true; 
    }   
   
    /// <summary>
    /// Recurses through AllChildren but only enters elements whose name starts inside range, so
    /// code outside the span is never searched. A match compares the assignment's left side with
    /// the collected references by name only. An empty range returns false.
    /// </summary>
    private bool AssignmentExist(IEnumerable<IElement> children, List<IExpression> expReferences, TextRange range) { 
      if ((children == null || expReferences == null || range.IsEmpty)) { 
        return false; 
      } 
      foreach(IElement child in children) { 
        if((range.Contains(child.FirstNameRange.Start))) { 
          if ((child.ElementType == LanguageElementType.AssignmentStatement)) { 
            IExpression left = (((IAssignmentStatement)(child))).LeftSide; 
            foreach (IExpression exp in expReferences) { 
              if (left.Name == exp.Name) { 
                return true; 
              } 
            }      
          }
          if ((AssignmentExist(child.AllChildren, expReferences, range))) { 
            return true;
          }
        }
      }
      return false;
    }    
   
    /// <summary>
    /// With an initializer the single reference is the one use. Without one, the first reference is
    /// the assignment that gives the value and the second is the use. For example, "int x = 5;
    /// F(x);" gives Count 1, while "int x; x = 5; F(x);" gives Count 2.
    /// </summary>
    private bool DeclarationUsedOnce(IVariableDeclarationStatement variable, IElementCollection references) { 
      if ((variable == null || references == null)) { 
        return false; 
      } 
      if ((references.Count == 1) 
          && variable.Expression != null) { 
        return true; 
      } 
      if ((references.Count == 2) 
          && variable.Expression == null) { 
        return true; 
      } 
      return false; 
    }    
   
    /// <summary>
    /// Uses the declaration-to-references map from the resolve result when there is one, and
    /// searches the parent member otherwise. A resolve result without a map, or a missing entry,
    /// yields the empty collection, so callers never get null.
    /// </summary>
    private IElementCollection GetReferences(ScopeResolveResult resolveResult, IVariableDeclarationStatement variable) { 
      IMemberElement method = variable.ParentMember; 
      if ((method == null)) { 
        return IElementCollection.Empty; 
      } 
      IElementCollection descendant = null;  
      if ((resolveResult != null)) { 
        DeclarationReferencesMapping declarationReferencesMap = resolveResult.GetDeclarationReferencesMapping(); 
        if ((declarationReferencesMap != null)) { 
          descendant = declarationReferencesMap[variable]; 
        } 
      } 
      else { 
        descendant = variable.FindAllReferences(method); 
      } 
      return (descendant != null ? descendant : IElementCollection.Empty); 
    }    
   
    /// <summary>
    /// Prefers the initializer. Otherwise it takes the assignment around the first reference, but
    /// only a plain "=" assignment that is not the direct body of an if statement. A compound or
    /// conditional assignment returns null, which CanInlineVariable treats as not inlinable.
    /// </summary>
    private IExpression GetVariableExpression(IVariableDeclarationStatement variable, IElementCollection references) { 
      if ((variable == null || references == null)) { 
        return null; 
      } 
      if ((variable.Expression != null)) { 
        return variable.Expression; 
      } 
      if ((references.Count > 0)) { 
        IAssignmentStatement assign = (references[0].GetParent(LanguageElementType.AssignmentStatement) as IAssignmentStatement); 
        if ((assign != null)) { 
          AssignmentOperatorType assignmentOperator = assign.AssignmentOperator; 
          if ((assignmentOperator != AssignmentOperatorType.Assign)) { 
            return null; 
          } 
          if ((assign.Parent is IIfStatement)) { 
            return null; 
          } 
          return assign.Expression; 
        } 
      } 
      return null; 
    } 
     
    private bool HasSimpleExpression(IExpression expression) { 
      return (expression is IPrimitiveExpression); 
    }   
   
    /// <summary>
    /// An element is a detail node when it is among its parent's Children but not among its
    /// CodeChildren; elements are compared by reference. A null element or a missing parent gives
    /// false.
    /// </summary>
    private bool IsDetailNode(IElement element) { 
      if ((element == null)) { 
        return false; 
      } 
      IElement parentElement = element.Parent; 
      if ((parentElement == null)) { 
        return false; 
      } 
      IElementCollection detailNodes = new IElementCollection(); 
      foreach (IElement childElement in parentElement.Children) { 
        bool isCodeElement = false; 
        foreach (IElement codeElement in parentElement.CodeChildren) { 
          if ((childElement == codeElement)) { 
            isCodeElement = true; 
            break; 
          } 
        } 
        if ((isCodeElement == false)) { 
          detailNodes.Add(childElement); 
        } 
      } 
      return detailNodes.Contains(element); 
    }   
   
    /// <summary>
    /// Rejects variables declared as a catch variable, in a using declaration, or held as a detail
    /// node of their parent.
    /// </summary>
    private bool IsValidDeclarationParent(IVariableDeclarationStatement variable) { 
      if ((variable == null)) { 
        return false; 
      } 
      IElement parent = variable.Parent; 
      if ((parent == null)) { 
        return false; 
      } 
      if ((parent is ICatchStatement)) { 
        return false; 
      } 
      if ((parent is IUsingDeclarationStatement)) { 
        return false; 
      } 
      if ((IsDetailNode(variable))) { 
        return false; 
      } 
      return true; 
    }    
   
    /// <summary>
    /// Accepts only plain locals: members, parameters, constants, let variables and query
    /// identifiers are all rejected.
    /// </summary>
    private bool IsValidDeclarationType(IVariableDeclarationStatement variable) { 
      if ((variable == null)) { 
        return false; 
      } 
      if ((variable.IsLocal == false)) { 
        return false; 
      } 
      if ((variable.IsParameter)) { 
        return false; 
      } 
      if ((variable.IsConst)) { 
        return false; 
      } 
      if ((variable is ILetExpression)) { 
        return false; 
      } 
      if ((variable is IQueryIdent)) { 
        return false; 
      } 
      return true; 
    }    
   
    /// <summary>
    /// Rejects an assignment expression. It rejects an anonymous method when any reference is a
    /// method reference, and a value whose source is named "Now" when a use is a detail node. In
    /// C++ it also rejects array initializers and object creations used inside a for or while loop
    /// or outside any block.
    /// </summary>
    private bool IsValidExpression(IExpression exp, IElementCollection references) { 
      if ((exp == null || references == null)) { 
        return false; 
      } 
      if ((exp is IAssignmentExpression)) { 
        return false; 
      } 
      if ((exp is IAnonymousMethodExpression)) { 
        for (int i = 0; (i < references.Count); i = (i + 1)) { 
          if ((references[i] is IMethodReferenceExpression)) { 
            return false; 
          } 
        } 
      } 
      if ((exp is IWithSource)) { 
        IExpression source = ((IWithSource)(exp)).Source; 
        if ((source is IMethodReferenceExpression)) { 
          source = ((IMethodReferenceExpression)(source)).Source; 
        } 
        if ((source != null && source.Name == "Now")) { 
          // With two references the first is the assigning one, so the check starts at index 1 and
          // looks only at the read; with one reference it starts at 0.
          for (int i = ((references.Count == 2) ? 1 : 0); (i < references.Count); i = (i + 1)) { 
            if ((IsDetailNode(references[i]))) { 
              return false; 
            } 
          } 
        } 
      } 
      if ((ParserServices.LanguageService.IsCPlusPlus)) { 
        if ((exp is IArrayInitializerExpression)) { 
          return false; 
        } 
        if ((exp is IObjectCreationExpression)) { 
          for (int i = 0; (i < references.Count); i = (i + 1)) { 
            IElement reference = references[i]; 
            if ((reference.GetParent(LanguageElementType.ForStatement) != null 
                        || reference.GetParent(LanguageElementType.WhileStatement) != null)) { 
              return false; 
            } 
            if ((reference.GetParent(LanguageElementType.BlockStatement) == null)) { 
              return false; 
            } 
          } 
        } 
      } 
      return true; 
    }   
   
    /// <summary>
    /// Cheap checks on the declaration run before the reference lookup. The value expression must
    /// exist before it is validated, and literal values skip IsValidExpression but still go through
    /// AreValidReferences.
    /// </summary>
    private bool CanInlineVariable(ScopeResolveResult resolveResult, IVariableDeclarationStatement variable) { 
      if ((variable == null)) { 
        return false; 
      } 
      if ((IsValidDeclarationType(variable) == false)) { 
        return false; 
      } 
      if ((IsValidDeclarationParent(variable) == false)) { 
        return false; 
      } 
      IElementCollection references = GetReferences(resolveResult, variable); 
      if ((DeclarationUsedOnce(variable, references) == false)) { 
        return false; 
      } 
      IExpression exp = GetVariableExpression(variable, references); 
      if ((exp == null)) { 
        return false; 
      } 
      // Primitive (literal) initializers need no expression checks.
      if ((HasSimpleExpression(exp) == false 
          && IsValidExpression(exp, references) == false)) { 
        return false; 
      } 
      if ((AreValidReferences(variable, exp, references) == false)) { 
        return false; 
      } 
      return true; 
    }    
   
    /// <summary>
    /// A null scope gives an empty collection; otherwise every variable declaration statement under
    /// the scope is tested.
    /// </summary>
    private IElementCollection GetIssueElements(ScopeResolveResult resolveResult, IElement scope) { 
      IElementCollection elements = new IElementCollection(); 
      if ((scope == null)) { 
        return elements; 
      } 
      foreach (IElement child in SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(typeof(IVariableDeclarationStatement)))) { 
        IVariableDeclarationStatement variable = (child as IVariableDeclarationStatement); 
        if ((variable != null && CanInlineVariable(resolveResult, variable))) { 
          elements.Add(variable); 
        } 
      } 
      return elements; 
    }    
   
    /// <summary>
    /// The scope is resolved once so that every reference lookup shares the same mapping;
    /// suppressed declarations get no hint.
    /// </summary>
    public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) { 
      ScopeResolveResult resolveResult = ea.ResolveScope(); 
      foreach (IVariableDeclarationStatement element in GetIssueElements(resolveResult, ea.Scope)) { 
        if ((ea.IsSuppressed((IElement)(element)) == false)) { 
          ea.AddHint(element.FirstNameRange, "Can inline temporary variable"); 
        } 
      } 
    }
  } 
} 
