/*
 * Flags XAML assignments that set a property to its declared default value and reports them as
 * dead code. CheckCodeIssues walks the scope's declaration-to-reference map and keeps only
 * dependency properties and properties. For each one it gets the default-value expression and
 * tests every reference for an assignment that matches it. A match is reported only if it is not
 * suppressed and HasStyle finds no style that sets or could apply to the owning XAML element, so
 * styled elements are left alone. Any exception is logged and ends the pass.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Diagnostics.Context;

namespace CR_CodeIssueUI
{
    public class XamlDefaultValueUsedSearcher : BaseCodeIssueSearcher
    {
        public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea)
        {
            try
            {
                ScopeResolveResult resolvedScope = ea.ResolveScope();

                System.Collections.Generic.Dictionary<IElement, List<IElement>> declarationReferenceMapping = ea.GetScopeDeclarationReferenceMapping();
                if (declarationReferenceMapping == null)
                    return;

                // The resolver and the resource helper built from it are shared by every HasStyle
                // call in this pass.
                SourceTreeResolver resolver = resolvedScope.Resolver as SourceTreeResolver;
                XamlResourceHelper resourceHelper = new XamlResourceHelper(resolver);

                foreach (KeyValuePair<IElement, List<IElement>> pair in declarationReferenceMapping)
                {
                    IElement declaration = pair.Key;
                    if (declaration == null)
                        continue;

                    if (!(declaration is IDependencyPropertyElement || declaration is IPropertyElement))
                        continue;

                    IExpression defaultValueExpression = XamlAttrDefaultValueHelper.GetDefaultValueExpression(declaration);
                    // Plain properties without a default expression are skipped. Dependency
                    // properties go on even when defaultValueExpression is null, so
                    // IsInitializedByDefaultValue decides with a null default.
                    if (defaultValueExpression == null && !(declaration is IDependencyPropertyElement))
                        continue;

                    IElement unnecessaryAssignment;
                    foreach (IElement reference in pair.Value)
                    {
                        // The && chain short-circuits, so unnecessaryAssignment is only used after
                        // IsInitializedByDefaultValue returns true. The more costly style lookup
                        // also runs only for assignments that already match the default.
                        if (XamlAttrDefaultValueHelper.IsInitializedByDefaultValue(defaultValueExpression, reference, resolver, out unnecessaryAssignment) &&
                            !ea.IsSuppressed(unnecessaryAssignment) &&
                            !HasStyle(resourceHelper, resolver, reference))
                        {
                            // Only the name range of the assignment is marked, not the whole
                            // attribute.
                            ea.AddDeadCode(unnecessaryAssignment.FirstNameRange, "Default value may be assigned");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }

        /// <summary>
        /// Returns true when the XAML element owning the reference sets Style directly. It also
        /// returns true when an accessible resource is a Style whose TargetType resolves to a type
        /// for which the element's EntityType.Is returns true. Otherwise it returns false.
        /// </summary>
        private bool HasStyle(XamlResourceHelper helper, SourceTreeResolver resolver, IElement reference)
        {
            XamlEntityResolvigResult entityInfo = XamlResolvingHelper.ResolveParentXamlEntity(resolver, reference);
            if (entityInfo == null)
                return false;

            if (entityInfo.GetInitializerValue("Style") != null)
                return true;

            // Without the element's type there is nothing to compare against a style's TargetType,
            // so only the explicit Style check above can match.
            if (entityInfo.EntityType == null)
                return false;

            //Analyze styles
            IList<IElement> accessibleResources = helper.FindAllAccessibleResources(reference);
            if (accessibleResources == null || accessibleResources.Count == 0)
                return false;

            foreach (IElement r in accessibleResources)
            {
                // Only resources written as object creations can be resolved to a Style here;
                // other resource elements are skipped.
                IObjectCreationExpression creationExpression = r as IObjectCreationExpression;
                if (creationExpression == null || creationExpression.ObjectType == null)
                    continue;
                
                XamlEntityResolvigResult resInfo = resolver.ResolveXamlEntity(creationExpression);
                if (resInfo == null || !resInfo.IsStyle())
                    continue;

                IElement targetType = resInfo.GetInitializerValue("TargetType");
                // A TargetType that does not resolve to a type element cannot match, so that style
                // is ignored.
                ITypeElement styleTargetType = resolver.ResolveExpression(targetType as IExpression, false) as ITypeElement;
                if (styleTargetType != null && entityInfo.EntityType.Is(resolver, styleTargetType))
                    return true;

            }

            return false;
        }
    }
}
