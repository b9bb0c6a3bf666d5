/*
 * Decides whether a "make member static" action should be offered for a code element. IsAvailable
 * casts the element to a member and runs the chain of rejections in IsValidMember. Only when every
 * check passes does it ask SourceModelUtils.CheckCanBeStatic to analyse the member over its first
 * source range. IsValidMember rejects by modifiers, by the kind of parent, by the kind of member,
 * by special method roles and finally by attributes, including a true ComVisible on the member or
 * its parent type. The resolve result is optional: when it is null, event-handler detection falls
 * back to SourceModelUtils.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace FensaRia {
  public class MakeMemberStaticHelper : ContentAvailabilityHelperBase {
    public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element) {
      IMemberElement member = element as IMemberElement;
      if(member == null)
        return false;
      if(!IsValidMember(resolveResult, member))
        return false;
      // The cheap structural checks run first, so the analysis in CheckCanBeStatic only sees
      // members that could carry the static modifier at all.
      return SourceModelUtils.CheckCanBeStatic(resolveResult, member, member.FirstRange.ToSourceRange());
    }
    /// <summary>
    /// Returns true when the member itself, or else its direct parent type, carries a true
    /// ComVisible; a null parent type only skips the second check.
    /// </summary>
    private bool HasComVisibleAttributeSetToTrue(IMemberElement member) {
      if(member == null)
        return false;
      if(HasComVisibleAttributeSetToTrue(member.Attributes))
        return true;
      ITypeElement type = member.ParentType;
      if(type != null && HasComVisibleAttributeSetToTrue(type.Attributes))
        return true;
      return false;
    }
    /// <summary>
    /// The attribute name is compared as an exact string. Only a single argument that is the
    /// boolean literal true counts, so ComVisible(false), a non-literal argument or any other
    /// argument count is ignored.
    /// </summary>
    private bool HasComVisibleAttributeSetToTrue(IAttributeElementCollection attributes) {
      foreach(IAttributeElement attribute in attributes) {
        if(attribute.Name == "ComVisible")
          if(attribute.Arguments.Count == 1) {
            IPrimitiveExpression primitive = attribute.Arguments[0] as IPrimitiveExpression;
            if(primitive != null)
              if(primitive.IsBooleanLiteral)
                if((bool)primitive.Value)
                  return true;
          }
      }
      return false;
    }
    /// <summary>
    /// Each rule returns false at its first match, so the order of the checks changes only cost,
    /// not outcome; true comes back only when no rule applies.
    /// </summary>
    bool IsValidMember(ScopeResolveResult resolveResult, IMemberElement member) {
      if(member == null)
        return false;
      if(member.IsAbstract)
        return false;
      if(member.IsOverride)
        return false;
      if(member.IsVirtual)
        return false;
      if(member.IsStatic)
        return false;
      if(member.IsExtern)
        return false;
      if(member.IsPartial)
        return false;
      if(member.IsExplicitInterfaceMember)
        return false;

      // The parent is tested apart from the member: anything nested in an interface, property,
      // enumeration, event or delegate is rejected whatever its own kind.
      IElement parentElement = member.Parent;
      if(parentElement is IInterfaceElement)
        return false;
      if(parentElement is IPropertyElement)
        return false;
      if(parentElement is IEnumerationElement)
        return false;
      if(parentElement is IEventElement)
        return false;
      if(parentElement is IDelegateElement)
        return false;

      if(member is IMethodPrototypeElement)
        return false;
      if(member is IParameterElement)
        return false;
      // Anything with an enclosing method, such as a local declaration, is rejected here.
      if (member.GetParent(LanguageElementType.Method) != null)
        return false;

      // Constants are rejected both as fields and as variable declarations.
      if(member is IFieldElement && ((IFieldElement)member).IsConst)
        return false;
      if(member is IVariableDeclarationStatement && ((IVariableDeclarationStatement)member).IsConst)
        return false;

      if(member is IDelegateElement)
        return false;
      if(member is IPropertyElement) {
        IPropertyElement property = (IPropertyElement)member;
        if(property.IsAutoImplemented)
          return false;
        if(property.IsIndexed)
          return false;
      }
      if(member is IMethodElement) {
        IMethodElement method = (IMethodElement)member;
        if(method.IsConstructor)
          return false;
        if(method.IsDestructor)
          return false;
        if(method.MethodType == MethodTypeEnum.Destructor)
          return false;
        if(method.IsMemberFunctionConst)
          return false;
        if(method.IsMainProcedure())
          return false;
        if(method.IsInitializeComponent())
          return false;
        if(method.IsWebMethod)
          return false;
        if(SourceModelUtils.IsMvcActionMethod(method))
            return false;
        // With a resolve result, its own event-handler test decides; without one, SourceModelUtils
        // makes the same decision.
        if(resolveResult != null) {
          if(resolveResult.IsEventHandler(method))
            return false;
        } else if(SourceModelUtils.IsEventHandler(method))
          return false;
        }
      if(SourceModelUtils.IsInterfaceImplementedMember(member))
        return false;
      // Only a member of an unnamed union is rejected; a named union passes this check.
      if(parentElement is IUnionElement && CodeRush.StrUtil.IsNullOrEmpty(parentElement.Name))
        return false;

      // Members for which HasAttributes reports true are rejected before the narrower ComVisible
      // test is reached.
      if(HasAttributes(member))
        return false;
      if(HasComVisibleAttributeSetToTrue(member))
        return false;

      return true;
    }
  }
}
