/*
 * Decides whether a field can be made read-only. IsAvailable accepts only a private, non-local
 * field that is not already readonly, const, volatile, a bit field, a typedef or WithEvents. It
 * rejects every field in C++ code, and then rejects fields for which
 * HasAssignmentsOrInsideRefOutArgument or HasAttributes returns true. The other private methods
 * look at references to a struct-typed field: whether the type is a value type, whether a
 * reference is on the current instance, and how the statement holding a reference, especially a
 * With block, uses it.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;

namespace FensaRia {
  public partial class MakeReadOnlyHelper : ContentAvailabilityHelperBase {
    public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element) {
      IFieldElement fieldElement = element as IFieldElement;
      if (fieldElement == null)
        return false;
      if (fieldElement.IsLocal)
        return false;
      if (fieldElement.IsReadOnly)
        return false;
      if (fieldElement.IsTypeDef)
        return false;
      if (fieldElement.IsBitField)
        return false;
      if (fieldElement.IsConst)
        return false;
      if (fieldElement.IsVolatile)
        return false;
      if (fieldElement.IsWithEvents)
        return false;
      if (fieldElement.Visibility != MemberVisibility.Private)
        return false;
      if (ParserServices.LanguageService.IsCPlusPlus)
        //Too restrictive (contains const) in C++ to make this a valuable feature since C++ generally doesn't use private 
        return false; 
      if (HasAssignmentsOrInsideRefOutArgument(resolveResult, fieldElement))
        return false;
      if (HasAttributes(fieldElement))
        return false;
      return true;
    }
    /// <summary>
    /// Resolves the type reference through the resolve result's reference mapping when one is
    /// given, otherwise through the source tree resolver. A missing mapping or an unresolved type
    /// returns false.
    /// </summary>
    private bool IsStructType(ScopeResolveResult resolveResult, ITypeReferenceExpression varType) {
      if(varType == null)
        return false;
      ITypeElement varTypeElement = null;
      if (resolveResult != null) {
        //Call ScopeResolveResult overload for best perforamnce.  This is because IElement overload internally calls this
        //overload passing in ParserServices.ScopeResolver as the argument
        ReferenceDeclarationMapping referenceDeclarationMapping = resolveResult.GetReferenceDeclarationMapping();
        if (referenceDeclarationMapping != null)
        varTypeElement = referenceDeclarationMapping[varType] as ITypeElement;
      }
      else {
        varTypeElement = ParserServices.SourceTreeResolver.ResolveExpression(varType) as ITypeElement;
      }

      if (varTypeElement == null)
        return false;
      return DefaultValueGenerator.IsValueType(varTypeElement);
    }
    /// <summary>
    /// An unqualified reference, or one made through this, counts as the current instance;
    /// other.field returns false.
    /// </summary>
    private bool IsCurrentInstanceReference(IElement reference) {
      IWithSource withSource = reference as IWithSource;
      if (withSource == null)
        return true;
      IExpression source = withSource.Source;
      if (source == null)
        return true;
      if (source is IThisReferenceExpression)
        return true;
      return false;
    }
    /// <summary>
    /// Climbs from the reference's parent through the enclosing expressions to the first
    /// non-expression element, and returns true if the climb reaches null. That element must pass
    /// IsValidAssignment. A With block then fails if any member access inside it binds to that
    /// block. For an instance field it also fails if any field of the struct is used there in a way
    /// InstanceHasFieldAssignments rejects.
    /// </summary>
    private bool IsValidReferenceIfTypeIsStruct(IElement referenceParent, ITypeElement variableType, bool isStaticField) {
      if (referenceParent is IMethodReferenceExpression) //we can't be sure whether or not this would be an invocation of a method (that doesn't mutate state)
        return false;                                    //or a delegate invocation (will always fail)
      IElement declaredContextParent = referenceParent;
      while (declaredContextParent != null && declaredContextParent is IExpression) {
        declaredContextParent = declaredContextParent.Parent;
      }
      if (declaredContextParent == null)
        return true;
      if (!IsValidAssignment(declaredContextParent, referenceParent, isStaticField))
        return false;
      IWithStatement with = declaredContextParent as IWithStatement;
      if (with == null)
        return true;
      foreach (IElement element in declaredContextParent.AllChildren) {
        IMemberAccessExpression access = element as IMemberAccessExpression;
        if (access != null && access.ParentWith == declaredContextParent)
          return false;
      }
      if (!isStaticField && InstanceHasFieldAssignments(with, variableType))
        return false;
      return true;
    }

    /// <summary>
    /// Returns true at the first reference inside the With block to any field of the struct type
    /// when that reference sits under a method or event reference, or when IsValidAssignment
    /// rejects it.
    /// </summary>
    private bool InstanceHasFieldAssignments(IWithStatement with, ITypeElement variableType) {
      if (with == null || variableType == null)
        return false;
      foreach (IMemberElement memberElement in variableType.Members) {
        IFieldElement fieldElement = memberElement as IFieldElement;
        if (fieldElement != null) {
          //Field on this type.  If it is a field that is assigned anywhere, it is unsafe to modify the one readonly field 
          foreach (IElement reference in fieldElement.FindAllReferences(with)) {
            IElement referenceParent = reference.Parent;
            if (reference.GetParent(LanguageElementType.MethodReferenceExpression) != null){
              return true;
            }
            if (reference.GetParent(LanguageElementType.EventReferenceExpression) != null) {
              return true;
            }
            if (!IsValidAssignment(referenceParent, reference, false))
              return true;
          }
        }
      }
      return false;
    }
  }
}
