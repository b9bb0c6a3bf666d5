/*
 * Finds the declaration and references of a generic type parameter, including the typeparam and
 * typeparamref mentions in XML doc comments, for CodeRush navigation and renaming. The
 * CheckAvailability handler enables the search only when the selection sits on a type parameter
 * name or on an XML attribute value that names one. The full search and the preview search both go
 * through GetRanges. GetRanges resolves the parameter and, for partial types, swaps in the
 * matching parameter of the declaration found in the project cache. It then gathers the doc
 * comment ranges, the declaration range and the reference ranges inside the enclosing type or
 * namespace. The constructor builds the search provider and wires its handlers.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using System.ComponentModel;

namespace ObreRio.Searchers {
    public class TypeParameterPlugIn : StandardPlugIn {
        private IContainer components;
        /// <summary>
        /// Search provider whose four events drive every search; it is created, configured and
        /// hooked up in InitializeComponent.
        /// </summary>
        private DevExpress.CodeRush.Core.SearchProvider spTypeParameter;

        #region plugin init
        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }
        #endregion

        #region private methods
        /// <summary>
        /// Quick filter run before the costlier declaration lookup. It accepts type parameter
        /// declarations, every XML attribute (its value is checked later) and elements with no
        /// qualifier; a qualified name such as X.T is rejected, since a type parameter cannot be
        /// reached through a qualifier.
        /// </summary>
        private bool CanBeTypeParameterReference(LanguageElement element) {
            if(element == null)
                return false;

            if(element is DevExpress.CodeRush.StructuralParser.TypeParameter)
                return true;

            if(element is XmlAttribute)
                return true;

            if(!(element is IHasQualifier))
                return false;

            IHasQualifier qualifierSite = (IHasQualifier)element;
            return (qualifierSite.Qualifier == null);
        }

        private DevExpress.CodeRush.StructuralParser.TypeParameter GetTypeParameter(LanguageElement element) {
            SourceRange elementNameRange;
            return GetTypeParameter(element, out elementNameRange);
        }

        /// <summary>
        /// Resolves an element to the type parameter it declares or references. An XML attribute is
        /// matched by its value against the documented member's type parameters, and anything else
        /// goes through CodeRush.Source.GetDeclaration. nameRange reports the span the selection
        /// must fall inside.
        /// </summary>
        private DevExpress.CodeRush.StructuralParser.TypeParameter GetTypeParameter(LanguageElement element, out SourceRange nameRange) {
            // Assigned first so the out value is defined on every early return.
            nameRange = SourceRange.Empty;

            if(element == null)
                return null;

            if(element is XmlAttribute) {
                nameRange = ((XmlAttribute)element).ValueRange;
                return GetTypeParameterForAttribute((XmlAttribute)element);
            }

            // Set before the lookup, so a failed lookup still reports the element's name range.
            nameRange = element.NameRange;

            ITypeParameter iTypeParameter = CodeRush.Source.GetDeclaration((IElement)element) as ITypeParameter;
            if(iTypeParameter == null)
                return null;

            return iTypeParameter.ToLanguageElement() as DevExpress.CodeRush.StructuralParser.TypeParameter;
        }

        /// <summary>
        /// Climbs to the enclosing doc comment, takes the member it documents, and walks that
        /// member's generic modifier for a TypeParameter whose name equals the attribute value. The
        /// first match is returned. The comparison uses string equality, so name="t" does not match
        /// T. Returns null when the target is not an access-specified element or has no generic
        /// modifier.
        /// </summary>
        private DevExpress.CodeRush.StructuralParser.TypeParameter GetTypeParameterForAttribute(XmlAttribute attr) {
            XmlDocComment xdc = attr.GetParent(LanguageElementType.XmlDocComment) as XmlDocComment;
            if(xdc == null)
                return null;

            AccessSpecifiedElement target = xdc.TargetNode as AccessSpecifiedElement;
            if(target == null || target.GenericModifier == null)
                return null;

            string typeparamname = attr.Value;
            SourceTreeEnumerator targetsTree = new SourceTreeEnumerator(target.GenericModifier);
            while(targetsTree.MoveNext()) {
                DevExpress.CodeRush.StructuralParser.TypeParameter tp = targetsTree.Current as DevExpress.CodeRush.StructuralParser.TypeParameter;
                if((tp != null) && (tp.Name == typeparamname))
                    return tp;
            }

            return null;
        }

        /// <summary>
        /// Returns true when the type that declares the parameter is found by full name in its
        /// project and its declaration spans more than one file. For example, a partial class split
        /// across two files gives Files.Count 2, so the result is true.
        /// </summary>
        private bool NeedRenamePartialElement(LanguageElement active) {
            if(active == null)
                return false;

            DevExpress.CodeRush.StructuralParser.TypeParameter par = GetTypeParameter(active);
            if(par == null)
                return false;

            GenericModifier genModif = par.Parent as GenericModifier;
            if(genModif == null)
                return false;

            ITypeElement iTypeElement = genModif.Parent as ITypeElement;
            if(iTypeElement == null)
                return false;

            IProjectElement project = iTypeElement.Project;
            if(project == null)
                return false;

            IElement refProj = project.FindElementByFullName(iTypeElement.FullName);
            if(refProj == null)
                return false;

            if(refProj.Files == null)
                return false;

            return refProj.Files.Count > 1;
        }

        /// <summary>
        /// Availability runs through these checks in order: not inside a macro call; the active
        /// node contains the selection, with XML attributes exempt because their value range is
        /// checked separately; the element can be a type parameter reference; it resolves to a
        /// parameter; and the selection equals or lies within the resolved name range.
        /// </summary>
        private bool IsAvailable(CheckSearchAvailabilityEventArgs ea) {
            if((ea == null) || ea.InMacroCall)
                return false;

            LanguageElement actElm = SearcherHelper.GetActiveElement(ea.CodeActive, ea.Caret, ea.SelectionRange);
            if(!(SearcherHelper.ActiveNodeContainsRange(actElm, ea.SelectionRange) || ea.CodeActive is XmlAttribute))
                return false;

            LanguageElement active = ea.CodeActive;
            if(!CanBeTypeParameterReference(active))
                return false;

            SourceRange elementNameRange;
            DevExpress.CodeRush.StructuralParser.TypeParameter par = GetTypeParameter(active, out elementNameRange);
            if(par == null)
                return false;

            SourceRange selection = ea.SelectionRange;
            return selection == elementNameRange || elementNameRange.Contains(selection);
        }

        /// <summary>
        /// Adds the typeparam and typeparamref ranges that name this parameter from the doc comment
        /// of the member owning its generic modifier. Empty ranges are dropped. Every range is
        /// tagged with the parameter's own file node, because the doc comment belongs to that
        /// declaration.
        /// </summary>
        private void AddXmlDocRange(DevExpress.CodeRush.StructuralParser.FileSourceRangeCollection coll, IElementCollection references, DevExpress.CodeRush.StructuralParser.TypeParameter typeParameter) {
            GenericModifier genMod = typeParameter.Parent as GenericModifier;
            if(genMod == null)
                return;

            CodeElement codeElem = genMod.Parent as CodeElement;
            if(codeElem == null)
                return;

            XmlDocComment xdc = codeElem.DocComment;
            if(xdc == null)
                return;

            DevExpress.CodeRush.Core.SourceRangeCollection xdcReferenceRanges = SearcherHelper.GetXmlParamSourceRanges(xdc, references, new string[] { "typeparam", "typeparamref" }, typeParameter.Name);
            if(xdcReferenceRanges == null)
                return;

            foreach(SourceRange sr in xdcReferenceRanges) {
                if(!sr.IsEmpty)
                    coll.Add(new FileSourceRange(typeParameter.FileNode, sr));
            }
        }

        /// <summary>
        /// References are searched only within the nearest enclosing class, interface, struct or
        /// module, falling back to the namespace when there is none; null means no search.
        /// </summary>
        private LanguageElement GetSearchScope(LanguageElement element) {
            DevExpress.CodeRush.StructuralParser.TypeParameter parameter = GetTypeParameter(element);
            if(parameter == null)
                return null;

            LanguageElement search = parameter.GetParentClassInterfaceStructOrModule();
            if(search == null)
                search = parameter.GetParent(LanguageElementType.Namespace);

            return search;
        }

        /// <summary>
        /// Position of the parameter in the type's list, found by reference comparison; -1 covers a
        /// missing type, a non-generic type and no match.
        /// </summary>
        private int GetTypeParameterIndex(TypeDeclaration type, DevExpress.CodeRush.StructuralParser.TypeParameter typeParameter) {
            if((type == null) || (typeParameter == null))
                return -1;

            IGenericElement genericType = type as IGenericElement;
            if(genericType == null)
                return -1;

            ITypeParameterCollection typeParameterCollection = genericType.TypeParameters;
            if((typeParameterCollection == null) || (typeParameterCollection.Count == 0))
                return -1;

            for(int i = 0; i < typeParameterCollection.Count; i++) {
                if(typeParameterCollection[i] == typeParameter)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// In a partial type, each part declares its own TypeParameter node. The parameter is
        /// therefore mapped by position to the declaration returned from the project cache. For
        /// example, V in one part of partial class P&lt;K,V&gt; has index 1 and becomes
        /// decl.TypeParameters[1]. Any missing piece or out-of-range index falls back to the
        /// original parameter.
        /// </summary>
        private ITypeParameter GetTypeParameterTypeDeclaration(DevExpress.CodeRush.StructuralParser.TypeParameter typeParameter) {
            if(typeParameter == null)
                return null;

            TypeDeclaration parentTD = typeParameter.GetParentTypeDeclaration() as TypeDeclaration;
            if(parentTD == null)
                return null;

            if(!parentTD.IsPartial)
                return typeParameter;

            int index = GetTypeParameterIndex(parentTD, typeParameter);
            if(index < 0)
                return typeParameter;

            ITypeElement decl = SearcherHelper.GetDeclarationFromProjectCache(typeParameter, parentTD) as ITypeElement;
            if(decl == null)
                return typeParameter;

            ITypeParameterCollection typeParCol = decl.TypeParameters;
            if((typeParCol == null) || (typeParCol.Count == 0) || (typeParCol.Count <= index))
                return typeParameter;

            return typeParCol[index];
        }

        private DevExpress.CodeRush.StructuralParser.FileSourceRangeCollection GetRanges(LanguageElement element, IElementCollection references, SourceRange selection) {
            return GetRanges(element, references, selection, false);
        }

        /// <summary>
        /// Doc ranges use the local parameter, because its own doc comment is what was written. The
        /// declaration range and the reference search use the mapped parameter. The mapped
        /// parameter is added to references before the reference search runs, and references is
        /// null for previews, so nothing is collected then.
        /// </summary>
        private DevExpress.CodeRush.StructuralParser.FileSourceRangeCollection GetRanges(LanguageElement element, IElementCollection references, SourceRange selection, bool isPreview) {
            DevExpress.CodeRush.StructuralParser.FileSourceRangeCollection frangeCol = new DevExpress.CodeRush.StructuralParser.FileSourceRangeCollection();
            LanguageElement scope = GetSearchScope(element);
            DevExpress.CodeRush.StructuralParser.TypeParameter parameter = GetTypeParameter(element);
            if((scope == null) || (parameter == null))
                return frangeCol;

            ITypeParameter typeParameter = GetTypeParameterTypeDeclaration(parameter);
            if(typeParameter == null)
                typeParameter = parameter;

            AddXmlDocRange(frangeCol, references, parameter);

            SearcherHelper.AddRange(frangeCol, typeParameter);

            if(references != null)
                references.Add(typeParameter);

            SearcherHelper.AddReferenceRanges(frangeCol, references, typeParameter, scope, isPreview);

            return frangeCol;
        }
        #endregion

        #region search provider event handlers
        private void spTypeParameter_CheckAvailability(object sender, CheckSearchAvailabilityEventArgs ea) {
            ea.Available = IsAvailable(ea);
        }

        private void spTypeParameter_SearchReferences(object sender, SearchEventArgs ea) {
            IElementCollection references = new IElementCollection();
            // Both the ranges and the collected elements are reported, so renaming has the
            // declaration as well as its uses.
            ea.AddRanges(GetRanges(ea.CodeActive, references, ea.SelectionRange));
            ea.AddReferences(references);
        }

        private void spTypeParameter_SearchPreviewReferences(object sender, SearchForPreviewEventArgs ea) {
            DevExpress.CodeRush.StructuralParser.FileSourceRangeCollection frangeCol = GetRanges(ea.CodeActive, null, ea.SelectionRange, true);
            // Preview needs ranges in the given text document, so the file ranges are converted
            // first.
            ea.AddRanges(SearcherHelper.GetDocumentRanges(ea.TextDocument, frangeCol));
        }

        private void spTypeParameter_GetRangeToSelect(object sender, GetRangeToSelectEventArgs ea) {
            // The range CodeRush selects for the active element when a search starts.
            ea.RangeToSelect = SearcherHelper.GetRangeToSelect(ea.CodeActive, true);
        }
        #endregion

        public TypeParameterPlugIn() {
            // Creates and wires the search provider, so the handlers are live once construction
            // finishes.
            InitializeComponent();
        }

        #region Component Designer generated code
        protected override void Dispose(bool disposing) {
            // Only the designer container is disposed here, and only on an explicit dispose.
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Registers the provider for navigation and renaming and hooks its four handlers.
        /// BeginInit and EndInit bracket the setup so the property changes apply together.
        /// </summary>
        private void InitializeComponent() {
            this.spTypeParameter = new DevExpress.CodeRush.Core.SearchProvider();
            ((System.ComponentModel.ISupportInitialize)(this.spTypeParameter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // spTypeParameter
            // 
            this.spTypeParameter.Description = "";
            this.spTypeParameter.ProviderName = "Type Parameter References Searcher";
            this.spTypeParameter.Register = true;
            this.spTypeParameter.UseForNavigation = true;
            this.spTypeParameter.UseForRenaming = true;
            this.spTypeParameter.GetRangeToSelect += new DevExpress.CodeRush.Core.GetRangeToSelectEventHandler(this.spTypeParameter_GetRangeToSelect);
            this.spTypeParameter.SearchPreviewReferences += new DevExpress.CodeRush.Core.SearchPreviewReferencesEventHandler(this.spTypeParameter_SearchPreviewReferences);
            this.spTypeParameter.CheckAvailability += new DevExpress.CodeRush.Core.CheckSearchAvailabilityEventHandler(this.spTypeParameter_CheckAvailability);
            this.spTypeParameter.SearchReferences += new DevExpress.CodeRush.Core.SearchReferencesEventHandler(this.spTypeParameter_SearchReferences);
            ((System.ComponentModel.ISupportInitialize)(this.spTypeParameter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion
    }
}
