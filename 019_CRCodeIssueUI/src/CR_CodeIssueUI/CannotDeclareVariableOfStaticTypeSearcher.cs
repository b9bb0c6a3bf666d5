/*
 * Reports local variable declarations whose declared type resolves to a static class. Declarations
 * without an explicit type are skipped by VariableIsAppropriate. The type checked and highlighted
 * is the one returned by GetElementType, not the full declared reference. Resolution prefers the
 * scope's reference-to-declaration map and falls back to a direct lookup.
 */
using System;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI { 
  public class CannotDeclareVariableOfStaticTypeSearcher : BaseVariablesCodeIssueSearcher { 
    protected override bool VariableIsAppropriate(IVariableDeclarationStatement variable) { 
      return (variable.Type != null); 
    } 
     
    protected override bool VariableHasIssue(ScopeResolveResult resolveResult, IVariableDeclarationStatement variable) { 
      ITypeElement type = GetVariableType(resolveResult, variable); 
      if ((type == null)) { 
        return false; 
      } 
      return (type != null && type.IsStatic); 
    }
    
    /// <summary>
    /// When a resolve result is present, only its map is consulted, and a missing map gives null.
    /// The "as" cast turns a declaration that is not a type into null, so VariableHasIssue reports
    /// nothing.
    /// </summary>
    private ITypeElement GetVariableType(ScopeResolveResult resolveResult, IVariableDeclarationStatement variable) { 
      if ((variable == null)) { 
        return null; 
      } 
      ITypeReferenceExpression type = GetElementType(variable); 
      if ((type == null)) { 
        return null; 
      } 
      ITypeElement declaration = null; 
      if ((resolveResult != null)) { 
        ReferenceDeclarationMapping referenceDeclarationMap = resolveResult.GetReferenceDeclarationMapping(); 
        if ((referenceDeclarationMap != null)) { 
          declaration = (referenceDeclarationMap[type] as ITypeElement); 
        } 
      } 
      else { 
        declaration = (type.GetDeclaration(false) as ITypeElement); 
      } 
      return declaration; 
    }    
   
    /// <summary>
    /// Reduces the declared type reference through GetElementType, and this same reduction is used
    /// both for resolving and for the highlighted range.
    /// </summary>
    private ITypeReferenceExpression GetElementType(IVariableDeclarationStatement variable) { 
      if ((variable == null)) { 
        return null; 
      } 
      ITypeReferenceExpression type = variable.Type; 
      if ((type == null)) { 
        return null; 
      } 
      return type.GetElementType(); 
    } 
     
    /// <summary>
    /// The issue is placed on the type's name rather than the variable's name; an element that is
    /// not a declaration, or one that has no type, gives an empty range.
    /// </summary>
    protected override TextRange GetIssueRange(IElement element) { 
      IVariableDeclarationStatement issue = (element as IVariableDeclarationStatement); 
      if ((issue == null)) { 
        return TextRange.Empty; 
      } 
      ITypeReferenceExpression type = GetElementType(issue); 
      if ((type == null)) { 
        return TextRange.Empty; 
      } 
      return type.FirstNameRange; 
    } 
     
    protected override string IssueMessage { 
      get { return "Cannot declare variable of static type"; } 
    } 
  } 
} 
