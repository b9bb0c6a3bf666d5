/*
 * Warns on each reference to a member that carries System.ObsoleteAttribute and attaches the
 * attribute's message. CheckCodeIssues stores the scope resolver in _Resolver, then asks
 * IsObsolete about each declaration in the declaration-to-reference map. IsObsolete checks the
 * declaration's own attributes and, for a dependency member, also the member its parent type holds
 * under its RegisteredName. The message is the first argument that is a string literal, or a
 * reference to a const with a string-literal value. Each unsuppressed reference gets a warning on
 * its name range, and exceptions are logged and end the pass.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Diagnostics.Context;

namespace CR_CodeIssueUI
{
    public class XamlObsoleteMemberUsageSearcher : BaseCodeIssueSearcher
    {
        private const string STR_Obsolete = "Obsolete";
        private const string STR_SystemObsoleteAttribute = "System.ObsoleteAttribute";

        /// <summary>
        /// Assigned at the start of each CheckCodeIssues call; HasObsoleteAttribute dereferences
        /// it, so the helpers must run only after that assignment.
        /// </summary>
        private ISourceTreeResolver _Resolver;

        private bool IsObsolete(IElement declaration, out IAttributeElement obsoleteAttribute)
        {
            bool result = HasObsoleteAttribute(declaration as IHasAttributes, out obsoleteAttribute);
            if (result)
                return result;

            IDependencyMember dependencyMember = declaration as IDependencyMember;
            // Fallback for dependency members. For example, a member registered as "Text" is
            // swapped for the parent type's member named "Text", and that member's attributes are
            // checked instead.
            if (dependencyMember != null && declaration.ParentType != null)
                declaration = declaration.ParentType.FindMember(dependencyMember.RegisteredName);

            return HasObsoleteAttribute(declaration as IHasAttributes, out obsoleteAttribute);
        }

        private bool HasObsoleteAttribute(IHasAttributes declaration, out IAttributeElement obsoleteAttribute)
        {
            obsoleteAttribute = null;
            if (declaration == null || declaration.Attributes == null)
                return false;

            foreach (IAttributeElement a in declaration.Attributes)
            {
                // The cheap name-prefix test matches both "Obsolete" and "ObsoleteAttribute". Any
                // other name starting with "Obsolete" is then rejected by the full-name check
                // below.
                if (!a.Name.StartsWith(STR_Obsolete)) 
                    continue;

                ITypeElement attrType = _Resolver.FindFirstElementDeclaration(a) as ITypeElement;
                if (attrType != null && attrType.FullName == STR_SystemObsoleteAttribute)
                {
                    obsoleteAttribute = a;
                    // The first attribute that resolves to the system type wins, and its arguments
                    // supply the message.
                    break;
                }
            }

            return obsoleteAttribute != null;
        }

        private string GetDescriptionFromExpression(IPrimitiveExpression expression)
        {
            // Non-string primitives give null, so the caller moves on to the next argument.
            if (expression != null && expression.PrimitiveType == PrimitiveType.String)
                return expression.Value as string;

            return null;
        }

        private string ExtractMessageFromAttribute(IAttributeElement obsoleteAttribute)
        {
            // Arguments are scanned in order. For example, with ("Use Bar", true) the string comes
            // first and becomes the message.
            foreach (IExpression arg in obsoleteAttribute.Args)
            {
                string result = GetDescriptionFromExpression(arg as IPrimitiveExpression);
                if (result != null)
                    return result;


                IReferenceExpression rArg = arg as IReferenceExpression;
                // Handles a message passed as a reference to a constant. The constant's
                // initializer is used only if it is a string literal.
                IConstElement cArg = rArg != null ? rArg.GetDeclaration(false) as IConstElement : null;
                result = cArg != null ? GetDescriptionFromExpression(cArg.Expression as IPrimitiveExpression) : null;

                if (result != null)
                    return result;


            }

            // With no usable string argument the message is empty, but the warning is still added.
            return string.Empty;
        }

        public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea)
        {
            try
            {
                ScopeResolveResult resolvedScope = ea.ResolveScope();
                _Resolver = resolvedScope.Resolver;

                System.Collections.Generic.Dictionary<IElement, List<IElement>> declarationReferenceMapping = ea.GetScopeDeclarationReferenceMapping();
                if (declarationReferenceMapping == null)
                    return;

                foreach (KeyValuePair<IElement, List<IElement>> pair in declarationReferenceMapping)
                {
                    IAttributeElement obsoleteAttribute;
                    // When this returns true, obsoleteAttribute is non-null, so
                    // ExtractMessageFromAttribute can read its Args.
                    if (!IsObsolete(pair.Key, out obsoleteAttribute)) 
                        continue;
                    
                    string message = ExtractMessageFromAttribute(obsoleteAttribute);

                    foreach (IElement reference in pair.Value)
                    {
                        if (ea.IsSuppressed(reference))
                            continue;

                        ea.AddWarning(reference.FirstNameRange, "Member is obsolete", message);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }
    }
}
