using DevExpress.CodeRush.StructuralParser;

namespace FensaRia {
  public partial class MakeReadOnlyHelper {
    /// <summary>
    /// True when a use of the field needs it writable: it is assigned outside the constructors of
    /// its own instance (static constructor for a static field), passed by ref or out, or, for a
    /// struct, used in a way that may change it.
    /// </summary>
    bool HasAssignmentsOrInsideRefOutArgument(ScopeResolveResult resolveResult, IFieldElement field) {
      IElementCollection references = GetElementReferences(resolveResult, field);
      if (references == null)
        return false;
      bool isStatic = field.IsStatic;
      ITypeElement structType = IsStructType(resolveResult, field.Type) ? ResolveType(resolveResult, field.Type) : null;
      foreach (IElement reference in references) {
        IElement parent = reference.Parent;
        if (parent == null)
          continue;
        if (IsVBByRefOrOutArgument(resolveResult, reference, parent))
          return true;
        if (!IsValidAssignment(parent, reference, isStatic))
          return true;
        // A constructor may assign the field only of the instance it builds.
        if (IsWrite(parent, reference) && !IsCurrentInstanceReference(reference))
          return true;
        if (structType != null && !IsValidReferenceIfTypeIsStruct(parent, structType, isStatic))
          return true;
      }
      return false;
    }
    /// <summary>
    /// True unless the parent writes to the reference outside a constructor (a static one for a
    /// static field, an instance one for an instance field), where a read-only field can't be set.
    /// </summary>
    bool IsValidAssignment(IElement parent, IElement reference, bool isStaticField) {
      if (!IsWrite(parent, reference))
        return true;
      IMethodElement method = reference.ParentMethod;
      return method != null && method.IsConstructor && method.IsStatic == isStaticField;
    }
    ITypeElement ResolveType(ScopeResolveResult resolveResult, ITypeReferenceExpression type) {
      if (resolveResult != null) {
        ReferenceDeclarationMapping mapping = resolveResult.GetReferenceDeclarationMapping();
        if (mapping != null)
          return mapping[type] as ITypeElement;
      }
      return ParserServices.SourceTreeResolver.ResolveExpression(type) as ITypeElement;
    }
  }
}
