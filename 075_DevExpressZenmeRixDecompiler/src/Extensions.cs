/*
 * Extension helpers over parsed code elements. One returns the file path of the referenced
 * assembly an element comes from. The other maps an element of a constructed generic back to its
 * declaration in the generic template. It finds same-named members in the template, and when
 * several exist it clones each, attaches the clone to the constructed parent, substitutes
 * activated types for type parameters and keeps the one whose declaration matches.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;

namespace DevExpress.ZenmeRix.Decompiler {
    public static class Extensions {
        /// <summary>
        /// Maps each type parameter name to its activated type; the map is empty when the element
        /// or its parameters are absent.
        /// </summary>
        static Dictionary<string, ITypeReferenceExpression> GetTypeParametersCache(IGenericElement genericTemplate) {
            Dictionary<string, ITypeReferenceExpression> result = new Dictionary<string, ITypeReferenceExpression>();
            if(genericTemplate == null)
                return result;
            ITypeParameterCollection parameters = genericTemplate.TypeParameters;
            if(parameters == null)
                return result;
            foreach(ITypeParameter parameter in parameters) {
                if(parameter != null)
                    result.Add(parameter.Name, parameter.ActivatedType);
            }
            return result;
        }
        public static string GetAssemblyFilePath(this IElement element) {
            // Only elements from referenced assemblies whose model holds an AssemblyReference
            // yield a path; everything else gives null.
            if(element == null || !element.InReferencedAssembly)
                return null;
            IAssemblyModel model = element.AssemblyModel;
            if(model == null)
                return null;
            AssemblyReference assembly = model.Assembly as AssemblyReference;
            if(assembly == null)
                return null;
            return assembly.FilePath;
        }
        public static IElement GetGenericTemplateIfNeeded(this IElement element) {
            if(element == null)
                return null;
            
            IGenericElement ge = element as IGenericElement;
            // A generic element maps directly to its template, or stays as it is when no template
            // exists.
            if(ge != null && ge.IsGeneric) {
                IGenericElement genericTemplate = ge.GenericTemplate;
                if(genericTemplate == null)
                    return element;
                return genericTemplate;
            }
            // Otherwise the element is treated as a member of a generic parent and looked up by
            // name in that parent's template.
            IGenericElement declaringElement = element.Parent as IGenericElement;
            if(declaringElement == null || !declaringElement.IsGeneric)
                return element;
            IGenericElement genericDeclaration = declaringElement.GenericTemplate;
            if(genericDeclaration == null)
                return element;
            IElementCollection originalMethods = LiteModelUtils.FindElements(genericDeclaration.Children, element.Name, true);
            if(originalMethods == null)
                return element;
            // A single match needs no signature comparison.
            if(originalMethods.Count == 1)
                return originalMethods[0];
            Dictionary<string, ITypeReferenceExpression> typeParametersCache = GetTypeParametersCache(declaringElement);

            foreach(IElement originalMethod in originalMethods) {
                IElement genericMethod = originalMethod.Clone() as IGenericElement;
                if(genericMethod == null)
                    continue;
                IElementModifier modifier = genericMethod as IElementModifier;
                if(modifier != null)
                    modifier.SetParent(declaringElement);

                foreach(IElement child in SourceModelUtils.GetElementEnumerator(genericMethod, new ElementTypeFilter(typeof(ITypeReferenceExpression)))) {
                    ITypeReferenceExpression type = child as ITypeReferenceExpression;
                    if(type != null) {
                        ITypeElement typeElement = ParserServices.SourceTreeResolver.ResolveExpression(type) as ITypeElement;
                        // Only references that resolve to type parameters are replaced; for
                        // example, T becomes the activated type recorded for T, such as int.
                        if(typeElement != null && typeElement.IsTypeParameter) {
                            string name = typeElement.Name;
                            if(typeParametersCache.ContainsKey(name)) {
                                IElementModifier parent = type.Parent as IElementModifier;
                                if(parent != null)
                                    parent.ReplaceChild(type, typeParametersCache[name]);
                            }
                        }
                    }
                }
                // Matching the substituted copy against element picks the overload, but the
                // uncloned template member is what gets returned.
                if(LiteModelUtils.DeclarationsMatch(ParserServices.SourceTreeResolver, element, genericMethod))
                    return originalMethod;
            }
            // When no overload matched, the element itself is returned.
            return element;
        }
    }
}
