/*
 * Reports, as errors, StaticResource lookups whose key matches no reachable resource declaration.
 * CheckCodeIssues first collects the parent elements of every reference to the
 * StaticResourceExtension type in the declaration-to-reference map. GetResolvedResourceBinding
 * turns each of these into an entity result, treating it as either a markup extension expression
 * or an object creation expression. GetReferencesToUndeclaredResources pulls the resource key from
 * each result and yields the key when the resource helper finds no declaration for it. That
 * sequence is lazy, so resolving and lookup happen while CheckCodeIssues iterates; unsuppressed
 * keys get an error, and exceptions are logged.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.Diagnostics;

namespace CR_CodeIssueUI
{
    public class XamlUndeclaredStaticResourceSearcher : BaseCodeIssueSearcher
    {
        private IElementCollection GetStaticResourceBindings(Dictionary<IElement, List<IElement>> declarationReferenceMapping)
        {
            // An empty collection, never null, is returned when the extension type has no entry.
            IElementCollection bindings = new IElementCollection();
            List<IElement> references = null;
            foreach (KeyValuePair<IElement, List<IElement>> pair in declarationReferenceMapping)
            {
                // Only the first entry whose full name matches is used; the loop stops there.
                if (pair.Key.FullName == "System.Windows.StaticResourceExtension")
                {
                    references = pair.Value;
                    break;
                }
            }

            if (references == null)
                return bindings;

            foreach (IElement reference in references)
            {
                // The reference is the type-name part of the binding. Its Parent is the binding
                // itself, whose Source or ObjectType is later looked up in the
                // reference-to-declaration map.
                bindings.Add(reference.Parent);
            }

            return bindings;
        }

        private XamlEntityResolvigResult GetResolvedResourceBinding(IElement resourceBinding, ReferenceDeclarationMapping referenceDeclarationMapping)
        {
            IMarkupExtensionExpression markupExtension = resourceBinding as IMarkupExtensionExpression;
            if (markupExtension != null)
            {
                // The extension's Source is resolved through the map. If it does not resolve to a
                // type, null is returned and the binding is skipped.
                ITypeElement markupExtensionTarget = (referenceDeclarationMapping[markupExtension.Source]) as ITypeElement;
                if (markupExtensionTarget == null)
                    return null;

                return new XamlEntityResolvigResult(markupExtension, markupExtensionTarget, null, null);
            } 

            IObjectCreationExpression objectCreationExpression = resourceBinding as IObjectCreationExpression;
            if (objectCreationExpression != null)
            {
                ITypeElement objectCreationTarget = (referenceDeclarationMapping[objectCreationExpression.ObjectType]) as ITypeElement;
                if (objectCreationTarget == null)
                    return null;

                return new XamlEntityResolvigResult(objectCreationExpression, objectCreationTarget, null);
            }
            // Bindings of any other element kind cannot be resolved and are skipped by the caller.
            return null;
        }

        private IEnumerable<IElement> GetReferencesToUndeclaredResources(IElementCollection bindings, ScopeResolveResult resolvedScope)
        {

            // The mapping and the resource helper are built once, when iteration starts, and
            // shared by every binding.
            ReferenceDeclarationMapping referenceDeclarationMapping = resolvedScope.GetReferenceDeclarationMapping();

            XamlResourceHelper resourceHelper = new XamlResourceHelper(resolvedScope.Resolver as SourceTreeResolver);

            foreach (IElement resourceBinding in bindings)
            {
                XamlEntityResolvigResult resolvedResourceBinding = GetResolvedResourceBinding(resourceBinding, referenceDeclarationMapping);
                if (resolvedResourceBinding == null)
                    continue;

                // Only keys written as reference expressions are checked; other key forms are
                // skipped.
                IReferenceExpression resourceKey = resolvedResourceBinding.ExtractResourceKey() as IReferenceExpression;
                if (resourceKey == null)
                    continue;

                // The lookup passes both the key element and its name. A key is yielded only when
                // no declaration is found, so declared keys produce nothing.
                if (resourceHelper.FindResourceDeclarationByKey(resourceKey, resourceKey.Name) == null)
                    yield return resourceKey;
            }
        }
        
        public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea)
        {
            try
            {
                System.Collections.Generic.Dictionary<IElement, List<IElement>> declarationReferenceMapping = ea.GetScopeDeclarationReferenceMapping();
                if (declarationReferenceMapping == null)
                    return;

                IElementCollection bindings = GetStaticResourceBindings(declarationReferenceMapping);
                
                // Each yielded element is a resource key, so suppression and the error range apply
                // to the key rather than to the whole binding.
                foreach (IElement syntaxElement in GetReferencesToUndeclaredResources(bindings, ea.ResolveScope()))
                {
                    if (ea.IsSuppressed(syntaxElement))
                        continue;

                    ea.AddError(syntaxElement.FirstNameRange, "Undeclared static resource");
                }
            
            }
            catch (Exception exception)
            {
                Log.SendException(exception);
            }
        }
    }
}
