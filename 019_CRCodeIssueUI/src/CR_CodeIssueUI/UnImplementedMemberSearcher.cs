/*
 * Warns about members of non-interface types whose bodies the code judges to hold no user code,
 * such as an empty method or one whose statements only throw System.NotImplementedException.
 * CheckCodeIssues walks each type in the scope, resolves the scope for that type, and runs every
 * member through a chain of exclusions before IsUnimplemented decides. IsUnimplemented splits into
 * method and property checks, and both rely on HasUserCode. HasUserCode looks at the code children
 * of a method or accessor and uses IsNotImplementedException to recognise the throw that still
 * counts as unimplemented.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
  public class UnImplementedMemberSearcher : BaseCodeIssueSearcher
  {
    /// <summary>
    /// Returns false for a null method, for no code children, or for a lone empty statement with no
    /// children, such as a body holding only a stray semicolon. Otherwise HasCode has the first
    /// say. If it finds nothing, any child that is not a throw of NotImplementedException counts as
    /// user code, and so does a throw that IsUserException accepts.
    /// </summary>
    bool HasUserCode(ScopeResolveResult resolveResult, IMethodElement method)
    {
      if (method == null)
        return false;

      IElementCollection children = method.CodeChildren;
      if (children == null || children.Count == 0)
        return false;

      if (children.Count == 1)
      {
        IElement element = children[0];
        if (element.ElementType == LanguageElementType.EmptyStatement && element.Children.Count == 0)
          return false;
      }

      if (HasCode(resolveResult, children, true))
        return true;

      foreach (IElement child in children)
      {
        // A child that is not a throw statement gives null here, which IsNotImplementedException
        // rejects, so that child counts as user code.
        IThrowStatement throwStatement = child as IThrowStatement;
        if (!IsNotImplementedException(resolveResult, throwStatement))
          return true;
        if (IsUserException(resolveResult, throwStatement))
          return true;
      }

      return false;
    }

    /// <summary>
    /// This compares the full name of the resolved declaration, so a type named
    /// NotImplementedException in another namespace does not match.
    /// </summary>
    bool IsNotImplementedException(IElement type)
    {
      return type != null && type.FullName == "System.NotImplementedException";
    }

    /// <summary>
    /// Only the throw new T(...) form is recognised; rethrowing a variable or throwing a call's
    /// result returns false. The type reference is looked up in the scope's reference map when a
    /// resolve result exists, and through the source tree resolver otherwise. A resolve result
    /// without a map falls through to false.
    /// </summary>
    bool IsNotImplementedException(ScopeResolveResult resolveResult, IThrowStatement throwStatement)
    {
      if (throwStatement == null)
        return false;
      IObjectCreationExpression creationExpression = throwStatement.Expression as IObjectCreationExpression;
      if (creationExpression != null)
      {
        ITypeReferenceExpression typeReference = creationExpression.ObjectType;
        if (typeReference != null)
        {
          if (resolveResult != null)
          {
            ReferenceDeclarationMapping map = resolveResult.GetReferenceDeclarationMapping();
            if (map != null)
            {
              IElement declaration = map[typeReference];
              return IsNotImplementedException(declaration);
            }
          }
          else
          {
            IElement element = typeReference.Resolve(ParserServices.SourceTreeResolver);
            return IsNotImplementedException(element);
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Virtual methods, constructors, destructors, prototypes and partial declarations without a
    /// delimited block are never reported; only the remaining methods go on to HasUserCode.
    /// </summary>
    bool IsUnimplementedMethod(ScopeResolveResult resolveResult, IMemberElement member)
    {
      IMethodElement method = member as IMethodElement;
      if (method == null)
        return false;
      if (method.IsVirtual)
        return false;
      if (method.IsConstructor || method.IsDestructor)
        return false;
      if (method is IMethodPrototypeElement)
        return false;
      if (method.IsPartial && !method.HasDelimitedBlock)
        return false;
      return !HasUserCode(resolveResult, method);
    }

    /// <summary>
    /// Auto-implemented properties are skipped. Otherwise the property counts as unimplemented if
    /// either accessor that is present lacks user code, so a getter with code and an empty setter
    /// still qualifies.
    /// </summary>
    bool IsUnimplementedProperty(ScopeResolveResult resolveResult, IMemberElement member)
    {
      IPropertyElement property = member as IPropertyElement;
      if (property == null)
        return false;
      if (property.IsAutoImplemented)
        return false;
      if (property.GetMethod != null && !HasUserCode(resolveResult, property.GetMethod))
        return true;
      if (property.SetMethod != null && !HasUserCode(resolveResult, property.SetMethod))
        return true;
      return false;
    }

    bool IsImported(IMemberElement member)
    {
      if (member == null)
        return false;
      return member.IsExtern || HasDllImportAttribute(member);
    }

    bool IsInterfaceMember(IMemberElement member)
    {
      if (member == null)
        return false;
      return member.ParentType is IInterfaceElement;
    }

    /// <summary>
    /// Only file names are compared, so members of a partial or multi-file type are reported only
    /// in the file that holds their first declaration.
    /// </summary>
    bool IsValidMemberSourceFile(ISourceFile activeFile, IMemberElement member)
    {
      if (activeFile == null || member == null || member.FirstFile == null)
        return false;
      return member.FirstFile.Name == activeFile.Name;
    }

    /// <summary>
    /// Explicit Implements entries are checked first, and SourceModelUtils decides when there are
    /// none.
    /// </summary>
    bool IsInterfaceImplementedMember(IMemberElement member)
    {
      if (member.Implements != null && member.Implements.Count > 0)
        return true;
      return SourceModelUtils.IsInterfaceImplementedMember(member);
    }

    public bool IsUnimplemented(ScopeResolveResult resolveResult, IMemberElement member)
    {
      if (member == null)
        return false;
      return IsUnimplementedMethod(resolveResult, member) || IsUnimplementedProperty(resolveResult, member);
    }

    public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea)
    {
      IElement scope = ea.Scope;
      if (scope == null)
        return;

      IElementFilter filter = new ElementTypeFilter(typeof(ITypeElement));
      foreach (IElement element in SourceModelUtils.GetElementEnumerator(scope, filter))
      {
        ITypeElement typeElement = element as ITypeElement;
        if (typeElement == null)
          continue;
        if (typeElement is IInterfaceElement)
          continue;

        // The scope is resolved inside the type loop, once per type, and the result is shared by
        // the checks on that type's members.
        ScopeResolveResult resolveResult = ea.ResolveScope();
        
        foreach (IMemberElement member in typeElement.Members)
        {
          if (member.IsAbstract)
            continue;
          if (IsInterfaceMember(member))
            continue;
          if (member.IsPartial)
            continue;
          // For partial types or types spread over several files, a member is examined only when
          // its first file matches the scope. The scope must be an ISourceFile for this; with any
          // other kind of scope these members are skipped.
          if (typeElement.IsPartial || typeElement.Files.Count > 1)
          {
            if (!IsValidMemberSourceFile(ea.Scope as ISourceFile, member))
              continue;
          }

          // Members reach this body check only after the structural exclusions. Members that are
          // extern or accepted by HasDllImportAttribute, and interface implementations, are
          // filtered after it.
          if (!IsUnimplemented(resolveResult, member))
            continue;

          if (IsImported(member))
            continue;

          if (IsInterfaceImplementedMember(member))
            continue;

          if (ea.IsSuppressed(member))
            continue;

          ea.AddWarning(member.FirstNameRange, "Member is not implemented");
        }
      }
    }
  }
}
