/*
 * Decides whether a property can be turned into an auto-implemented one. IsAvailable checks the
 * element kind, the Visual Studio version, the language and the project target, then passes the
 * property to IsConvertibleProperty. That method accepts accessors that only throw when an option
 * allows it, and otherwise requires the getter and setter to read and write one field.
 * IsValidGetter and IsValidSetter extract that field reference from a single-statement body, and
 * IsValidFieldReference then checks the field's modifiers, visibility, attributes, file and every
 * use in the declaring type. Accessor bodies are read through GetNonCommentCodeChildren, so
 * comments never count as statements.
 */
using System;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;

namespace FensaRia {
  class ConvertToAutoImplementedPropertyHelper : ContentAvailabilityHelperBase {
    public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element) {
      IPropertyElement property = element as IPropertyElement;
      if (property == null)
        return false;
      if (property.IsAutoImplemented || property.IsIndexed)
        return false;
      // C# needs VS2008 or later. Other languages need VS2010, and a web-site project in those
      // languages must also target framework 4.0 or later.
      if (ParserServices.VSSettingsService.VersionLessThan(DevExpress.ZenmeRix.Common.VisualStudioVersion.VS2008))
        return false;
      if (!ParserServices.LanguageService.IsInCSharp(element)) {
        if (ParserServices.VSSettingsService.VersionLessThan(DevExpress.ZenmeRix.Common.VisualStudioVersion.VS2010))
          return false;

        IProjectElement project = element.Project;
        if (project != null && project.IsWebSite && project.TargetFramework < FrameworkVersion.Framework4_0)
          return false;
      }
      // Override and explicit interface properties are refused unless they declare both accessors.
      if ((property.IsOverride || property.IsExplicitInterfaceMember) && (property.SetMethod == null || property.GetMethod == null))
        return false;
      if (!IsConvertibleProperty(property))
        return false;
      return true;
    }
		/// <summary>
		/// True only when the accessor body, ignoring comments, is a single throw statement; a null
		/// accessor gives false.
		/// </summary>
		private bool IsAccessorWithOneThrow(IMethodElement accessor) {
			if (accessor == null)
				return false;
			IElementCollection nonCommentBlockChildren = GetNonCommentCodeChildren(accessor);
			if (nonCommentBlockChildren == null || nonCommentBlockChildren.Count != 1)
				return false;
			return nonCommentBlockChildren[0] is DevExpress.CodeRush.StructuralParser.Throw;
		}
    /// <summary>
    /// Both accessors must exist. When either accessor's visibility differs from the property's,
    /// the language must support accessor visibility on auto properties.
    /// </summary>
    bool IsConvertibleProperty(IPropertyElement property) {
      if (property == null)
        return false;
      IMethodElement getMethod = property.GetMethod;
      IMethodElement setMethod = property.SetMethod;
      if (getMethod == null || setMethod == null)
        return false;
      if (getMethod.Visibility != property.Visibility || setMethod.Visibility != property.Visibility) {
        if (!CodeRush.Language.SupportsAutoImplementedPropertyAccessorVisibility(ParserServices.LanguageService.GetLanguageID(property)))
          return false;
      }
			// The option defaults to false and stays false when there are no options. When it is
			// on, a property whose two accessors each just throw is accepted without any backing
			// field check.
			bool convertNotImplementedProps = false;
			if (CodeRush.Options != null) {
				using (DecoupledStorage settings = CodeRush.Options.GetStorage("Editor\\Refactoring", "Convert to Auto-implemented property"))
					convertNotImplementedProps = settings.ReadBoolean("General", "ConvertNotImplementedProperties", false);
			}
			if (convertNotImplementedProps && (IsAccessorWithOneThrow(getMethod) && IsAccessorWithOneThrow(setMethod))) 
				return true;
      IElementReferenceExpression getterRef;
      if (!IsValidGetter(getMethod, out getterRef))
        return false;
      IElementReferenceExpression setterRef;
      if (!IsValidSetter(setMethod, out setterRef))
        return false;
      // Both references must name the same field, so a getter returning _name paired with a setter
      // assigning _count is rejected.
      if (getterRef == null && setterRef == null)
        return false;
      if (getterRef != null && setterRef != null && getterRef.Name != setterRef.Name)
        return false;
      return IsValidFieldReference(property, getterRef, setterRef);
    }
    /// <summary>
    /// Checks the backing field named by the getter reference, or by the setter reference when the
    /// getter gave none. The field must be reached unqualified or through this and must resolve to
    /// a field declaration. It must also carry no modifier or attribute that an auto property
    /// cannot keep.
    /// </summary>
    bool IsValidFieldReference(IPropertyElement property, IElementReferenceExpression getterRef, IElementReferenceExpression setterRef) {
      if (property == null)
        return false;
      IElementReferenceExpression findFieldRef = getterRef;
      if (findFieldRef == null)
        findFieldRef = setterRef;
      if (findFieldRef == null)
        return false;
      IExpression source = findFieldRef.Source;
      if (source != null && !(source is IThisReferenceExpression))
        return false;
      IFieldElement field = findFieldRef.GetDeclaration(false) as IFieldElement;
      if (field == null)
        return false;
      if (field.IsReadOnly)
        return false;
      if (field.IsVolatile)
        return false;
      if (field.IsWithEvents)
        return false;
      if (field.IsStatic != property.IsStatic)
        return false;
      // A field initializer is allowed only where SupportsDefaultValueInitializer holds. That
      // means Visual Basic on VS2010 or later, so in C# an initialized field blocks the
      // conversion.
      if (field.Expression != null && !SupportsDefaultValueInitializer(property))
        return false;
      // Can't make non-public property autoimplemented with public field (its references become the property's)
      if (field.Visibility == MemberVisibility.Public && property.Visibility != MemberVisibility.Public)
        return false;
      if (field.Visibility == MemberVisibility.Internal && property.Visibility != MemberVisibility.Internal)
        return false;
      if (HasAttributes(field))
        return false;
      ITypeElement parentType = field.ParentType;
      IElement fieldType = ParserServices.SourceTreeResolver.ResolveElementType(field);
      bool isStructField = (fieldType is ITypeElement) && ((fieldType as ITypeElement) is IStructElement);
      if (SourceModelUtils.IsDesignerFile(field.FirstFile))
        return false;
      // Every use of the field inside its declaring type is checked. For explicit interface
      // members, each use must sit in a property of the same name, and no use may be an out or ref
      // argument.
      IElementCollection references = field.FindAllReferences(parentType);
      if (references != null) {
        if (property.IsExplicitInterfaceMember) {
          foreach (IElement reference in references) {
            IPropertyElement parentProperty = reference.ParentProperty;
            if (parentProperty == null || parentProperty.Name != property.Name)
              return false;
          }
        }
        foreach (IElement reference in references) {
          IArgumentDirectionExpression directionExpr = reference.Parent as IArgumentDirectionExpression;
          if (directionExpr != null) {
            if (directionExpr.Direction == ArgumentDirection.Out || directionExpr.Direction == ArgumentDirection.Ref)
              return false;
          }
          // For a field of struct type, any enclosing reference expression that is modified, as in
          // _point.X = 5, rejects the conversion, because through a property that would modify a
          // returned copy.
          if (isStructField && reference is IElementReferenceExpression) {
            IElementReferenceExpression expression = (IElementReferenceExpression)reference;
            while (expression != null) {
              expression = expression.Parent as IElementReferenceExpression;
              if (expression != null && expression.IsModified)
                return false;
            }
          }
          // For a virtual or override property with a private or protected field, a use inside a
          // virtual or override property of the same name rejects the conversion.
          if (property.IsVirtual || property.IsOverride) {
            if (field.Visibility == MemberVisibility.Private || field.Visibility == MemberVisibility.Protected) {
              IPropertyElement referencingProperty = reference.GetParent(LanguageElementType.Property) as IPropertyElement;
              if (referencingProperty != null && referencingProperty.Name == property.Name) {
                if (referencingProperty.IsOverride || referencingProperty.IsVirtual)
                  return false;
              }
            }
          }
        }
      }
      // In a struct, any reference found from the accessor's field reference that lies inside a
      // constructor rejects the conversion.
      if (parentType is IStructElement) {
        IElementCollection getterReferences = findFieldRef.FindAllReferences(parentType);
        if (getterReferences != null) {
          foreach (IElement reference in getterReferences) {
            IMethodElement method = reference.ParentMethod;
            if (method != null)
              if (method.IsConstructor)
                return false;
          }
        }
      }
      return true;
    }
    /// <summary>
    /// False for C# in every version and for Visual Basic before VS2010.
    /// </summary>
    bool SupportsDefaultValueInitializer(IElement property) {
      return ParserServices.LanguageService.IsInVisualBasic(property) && ParserServices.VSSettingsService.VersionAtLeast(DevExpress.ZenmeRix.Common.VisualStudioVersion.VS2010);
    }
    /// <summary>
    /// A null getter is accepted with a null reference. Otherwise the body must be one statement: a
    /// return of a plain reference, or in Visual Basic an assignment of a reference to the
    /// property's own name, as in Name = _name. Anything else, including a non-reference expression
    /// such as return _a + 1, fails.
    /// </summary>
    bool IsValidGetter(IMethodElement getter, out IElementReferenceExpression getterRef) {
      getterRef = null;
      if (getter == null)
        return true;
      IElementCollection nonCommentBlockChildren = GetNonCommentCodeChildren(getter);
      if (nonCommentBlockChildren == null || nonCommentBlockChildren.Count != 1)
        return false;
      IElementReferenceExpression foundRef = null;
      IReturnStatement returnStatement = nonCommentBlockChildren[0] as IReturnStatement;
      if (returnStatement == null) {
        if (ParserServices.LanguageService.IsInVisualBasic(getter)) {
          IAssignmentStatement assignStatement = nonCommentBlockChildren[0] as IAssignmentStatement;
          if (assignStatement == null)
            return false;
          IPropertyElement parentProperty = getter.Parent as IPropertyElement;
          if (parentProperty == null)
            return false;
          IElementReferenceExpression assignRef = assignStatement.LeftSide as IElementReferenceExpression;
          if (assignRef == null)
            return false;
          if (assignRef.Name != parentProperty.Name)
            return false;
          foundRef = assignStatement.Expression as IElementReferenceExpression;
        }
        else
          return false;
      }
      else
        foundRef = returnStatement.Expression as IElementReferenceExpression;
      if (foundRef == null)
        return false;
      getterRef = foundRef;
      return true;
    }
		/// <summary>
		/// Never returns null: a null element yields an empty collection, and comments among the
		/// code children are dropped.
		/// </summary>
		private IElementCollection GetNonCommentCodeChildren(IElement element) {
			IElementCollection list = new IElementCollection();
			if (element == null)
				return list;

			foreach(IElement child in element.CodeChildren) {
				if(child is Comment)
					continue;
				list.Add(child);
			}
			return list;
		}
    /// <summary>
    /// A null setter is accepted with a null reference. Otherwise the body must be a single
    /// assignment whose right side is named value in any letter case, which also covers Value in
    /// Visual Basic. Its left side must be a reference, and that reference becomes setterRef.
    /// </summary>
    bool IsValidSetter(IMethodElement setter, out IElementReferenceExpression setterRef) {
      setterRef = null;
      if (setter == null)
        return true;
      IElementCollection nonCommentBlockChildren = GetNonCommentCodeChildren(setter);
      if (nonCommentBlockChildren == null || nonCommentBlockChildren.Count != 1)
        return false;
      IAssignmentStatement assignment = nonCommentBlockChildren[0] as IAssignmentStatement;
      if (assignment == null)
        return false;
      if (assignment.Expression == null || assignment.Expression.Name.ToLower() != "value")
        return false;
      setterRef = assignment.LeftSide as IElementReferenceExpression;
      return setterRef != null;
    }
  }
}
