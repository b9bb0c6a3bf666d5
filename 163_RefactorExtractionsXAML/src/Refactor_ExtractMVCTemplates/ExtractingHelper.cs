/*
 * Supports extracting a selected piece of an MVC view, in Razor or WebForms markup, into a
 * separate template. IsValidSelection checks that the selection covers whole children of one
 * common parent. The GetAllElementReferences and FindMethodCalls walks then collect the references
 * and editor calls inside the extracted nodes, matching calls against the active file's code tree.
 * GetDecisionAboutModelReferenceForReplace finds the deepest reference prefix that all model
 * references share and stores its depth in the static _ExtractedModelReferenceLevel.
 * ReplaceModelReferences reads that field, so the decision must run first. The remaining helpers
 * build the template's directive, usings and indentation.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using System.Collections.Generic;

namespace Refactor_ExtractMVCTemplates
{
    /// <summary>
    /// Every member is static, so _ExtractedModelReferenceLevel is shared by every caller and every
    /// extraction.
    /// </summary>
    public static class ExtractingHelper
    {
        /// <summary>
        /// Depth of the common model reference below its root name: 0 for the root itself, 1 for
        /// Model.A, and -1 when there were no model references. Only
        /// GetDecisionAboutModelReferenceForReplace writes it, and it returns before writing when
        /// the file has no model. ReplaceModelReferences reads it. Until the first write it is 0.
        /// </summary>
        static int _ExtractedModelReferenceLevel;

        #region Const
        /// <summary>
        /// These four names decide what counts as an editor call. IsValidMethodDeclaration tests
        /// each as a substring of a method's full name.
        /// </summary>
        public const string STR_SystemWebMvcHtmlInputExtensions = "System.Web.Mvc.Html.InputExtensions";
        public const string STR_SystemWebMvcHtmlEditorExtensions = "System.Web.Mvc.Html.EditorExtensions";
        public const string STR_DevExpressWebMvcUIExtensionsFactory = "DevExpress.Web.Mvc.UI.ExtensionsFactory";
        public const string STR_DevExpressWebMvcEditorExtension = "DevExpress.Web.Mvc.EditorExtension";
        public const string STR_EditorFor = "EditorFor";
        /// <summary>
        /// Base class written into the Inherits attribute of a WebForms control directive.
        /// GetPageDirectiveCode appends "&lt;ModelType&gt;" when a model type is known.
        /// </summary>
        public const string STR_Control = "System.Web.Mvc.ViewUserControl";
        public const string STR_RazorExtension = ".cshtml";
        public const string STR_AscxExtension = ".ascx";
        public const string STR_Html = "Html";
        /// <summary>
        /// "m" is the root name used for a lambda's implicit parameter and "Model" the root name
        /// used in view code; ConvertModelReferenceIfNeed swaps one for the other.
        /// </summary>
        public const string STR_ModelShortName = "m";
        public const string STR_ModelName = "Model";
        public const string STR_EditorTemplates = "EditorTemplates";
        #endregion

        /// <summary>
        /// True only for an HtmlText whose text is nothing but spaces, tabs, CR and LF. Every other
        /// element type returns false, so callers can use this to skip blank text between tags.
        /// </summary>
        public static bool IsEmptyHtmlText(IElement element)
        {
            HtmlText htmlText = element as HtmlText;
            if (htmlText != null && string.IsNullOrEmpty(htmlText.Text.Trim(new char[] { ' ', '\t', '\r', '\n' })))
                return true;
            return false;
        }

        /// <summary>
        /// Statement calls and expression calls are different node types, and both implement
        /// IHasArguments. Any other node comes back as null through the "as" cast.
        /// </summary>
        public static IHasArguments CastToMethodCall(LanguageElement node)
        {
            if (node.ElementType == LanguageElementType.MethodCall)
                return node as MethodCall;
            return node as MethodCallExpression;
        }

        /// <summary>
        /// Folds the ranges together starting from SourceRange.Empty, so an empty list yields
        /// Empty.
        /// </summary>
        public static SourceRange GetRangeUnion(List<IElement> nodes)
        {
            SourceRange range = SourceRange.Empty;
            for (var i = 0; i < nodes.Count; i++ )
            {
                var languageElement = nodes[i] as LanguageElement;
                range = SourceRange.Union(range, languageElement.Range);
            }
            return range;
        }

        /// <summary>
        /// For an HTML element the inner range (between its tags) is returned, so a selection may
        /// not include the parent's own tags. For a statement the whole range is returned. Any
        /// other parent gives Empty, which IsValidSelection treats as no limit.
        /// </summary>
        public static SourceRange GetValidSelectionRangeBoundaries(IElement commonParent)
        {
            var htmlElement = commonParent as HtmlElement;
            if (htmlElement != null)
            {
                return htmlElement.InnerRange;
            }
            var statement = commonParent as Statement;
            if (statement != null)
            {
                return statement.Range;
            }
            return SourceRange.Empty;
        }

        /// <summary>
        /// Each dictionary entry maps a node to its ancestor chain, with the common parent at
        /// parentIndex. For each entry the ancestor at parentIndex + 1, the common parent's child
        /// that holds the node, is taken when the chain is long enough. Otherwise the node itself
        /// is taken, and for the start or end boundary node only if it is not blank text. The union
        /// of the taken ranges is returned, or Empty when nothing was taken.
        /// </summary>
        public static SourceRange GetTouchedNodesRangeExceptBoundaryIfPossible(Dictionary<IElement, List<IElement>> parents, int parentIndex, IElement start, IElement end)
        {
            SourceRange result = SourceRange.Empty;
            int index = parentIndex + 1;
            // Despite the names, isStartEmpty and isEndEmpty are true when the boundary node
            // exists and is not whitespace-only text.
            bool isStartEmpty = start != null && !IsEmptyHtmlText(start);
            bool isEndEmpty = end != null && !IsEmptyHtmlText(end);
            foreach (KeyValuePair<IElement, List<IElement>> pair in parents)
            {
                List<IElement> collection = pair.Value;
                LanguageElement languageElement = null;
                if (index < collection.Count)
                    languageElement = collection[index] as LanguageElement;
                else if (pair.Key != start && pair.Key != end)
                    languageElement = pair.Key as LanguageElement;
                else if ((pair.Key == start && isStartEmpty) || (pair.Key == end && isEndEmpty))
                    languageElement = pair.Key as LanguageElement;
                if (languageElement != null)
                    result = SourceRange.Union(result, languageElement.Range);
            }
            return result;
        }

        public static AspCodeEmbedding GetAspCodeEmbedding(SourceFile fileNode, LanguageElement node, LanguageExtensionBase languageExtension)
        {
            // Razor files take the code as it is. WebForms files get a leading '=' so that the
            // embedding is an output expression.
            var result = new AspCodeEmbedding { IsRazorEmbedding = SourceModelUtils.IsRazorFile(fileNode) };
            string generatedCodeTemp = CodeRush.Language.GenerateElement(node, languageExtension);
            result.Code = result.IsRazorEmbedding ? generatedCodeTemp : '=' + generatedCodeTemp;
            // The parsed node is kept as a detail node, which FindUsings and GetEmbeddingNodes
            // read back instead of reparsing the generated text.
            result.AddDetailNode(node);
            return result;
        }

        /// <summary>
        /// Chooses the language extension from the language the page declares and generates the
        /// code with it.
        /// </summary>
        public static AspCodeEmbedding GetAspCodeEmbedding(SourceFile fileNode, LanguageElement node)
        {
            var languageType = fileNode.AspPageLanguage;
            var languageExtention = CodeRush.Language.GetLanguageExtensionFromDotNetLanguageType(languageType);
            return GetAspCodeEmbedding(fileNode, node, languageExtention);
        }

        /// <summary>
        /// True when any non-null node is a Razor model directive, a page directive or a control
        /// directive. A null array gives false.
        /// </summary>
        public static bool ModelDirectiveIsExist(LanguageElement[] nodes)
        {
            if (nodes == null)
                return false;
            for (var i = 0; i < nodes.Length; i++)
            {
                LanguageElement node = nodes[i];
                if (node != null)
                    if (node is RazorModelDirective || node is PageDirective || node is ControlDirective)
                        return true;
            }
            return false;
        }

        public static bool ParentIsHtmlElement(IElement commonParent)
        {
            // The file root also counts as an HTML context. A code embedding does not count, even
            // though it passes the HtmlElement test.
            return (commonParent is HtmlElement && !(commonParent is AspCodeEmbedding)) || commonParent is SourceFile;
        }

        public static bool IsValidCommonParent(IElement commonParent, SourceRange selectionRange)
        {
            // Only an assignment is rejected as a common parent; every other parent passes.
            if (commonParent is Assignment)
                return false;
            return true;
        }

        /// <summary>
        /// Accepts a selection only if the range touched by the selected nodes and the boundary
        /// nodes, each widened to the child of the common parent that holds it, lies inside the
        /// selection. For example, a selection starting in the middle of a &lt;p&gt; gets the whole
        /// &lt;p&gt; as its start node. The &lt;p&gt; range begins before the selection, so the
        /// result is false.
        /// </summary>
        public static bool IsValidSelection(LanguageElement[] selectedNodes, SourceRange selectionRange, TextDocument textDocument)
        {
            int index = 0;
            if (selectedNodes == null || selectedNodes.Length == 0)
                return false;
            Dictionary<IElement, List<IElement>> parents = SourceModelUtils.GetParents(new List<IElement>(selectedNodes));
            IElement commonParent = SourceModelUtils.GetCommonParent(parents, out index);
            if (!IsValidCommonParent(commonParent, selectionRange))
                return false;
            SourceRange rangeBoundaries = GetValidSelectionRangeBoundaries(commonParent);
            if (!rangeBoundaries.IsEmpty && !rangeBoundaries.Contains(selectionRange))
                return false;
            // A copy, so that adding the boundary nodes leaves the parents map built from the
            // selected nodes unchanged.
            Dictionary<IElement, List<IElement>> collectionParent = new Dictionary<IElement, List<IElement>>(parents);
            LanguageElement startNode = textDocument.GetNodeAt(selectionRange.Start);
            if (startNode != commonParent)
            {
                var startParents = SourceModelUtils.GetParents(startNode);
                // Climbs to the child of the common parent that holds the start point. A chain too
                // short for that keeps the node found at the point.
                startNode = (index+1 < startParents.Count) ? startParents[index+1] as LanguageElement : startNode;
                // A node that ends exactly where the selection starts is only adjacent to it and
                // is dropped.
                startNode = startNode.Range.End != selectionRange.Start ? startNode : null;
                if (startNode != null && startNode != commonParent && !collectionParent.ContainsKey(startNode))
                    collectionParent.Add(startNode, startParents);
            }
            LanguageElement endNode = textDocument.GetNodeAt(selectionRange.End);
            if (endNode != commonParent)
            {
                var endParents = SourceModelUtils.GetParents(endNode);
                endNode = (index + 1 < endParents.Count) ? endParents[index + 1] as LanguageElement : endNode;
                // Likewise, a node that starts exactly where the selection ends is not touched by
                // it.
                endNode = endNode.Range.Start != selectionRange.End ? endNode : null;
                if (endNode != null && endNode != commonParent && !collectionParent.ContainsKey(endNode))
                    collectionParent.Add(endNode, endParents);
            }
            SourceRange result = GetTouchedNodesRangeExceptBoundaryIfPossible(collectionParent, index, startNode, endNode);
            // Empty means nothing was touched, which never counts as a valid selection.
            if (result == SourceRange.Empty)
                return false;
            return selectionRange.Contains(result);
        }

        /// <summary>
        /// Used only through Equals, by ContainsElement, to drop repeated namespace references.
        /// </summary>
        internal class NamespaceRefsComparer : IEqualityComparer<LanguageElement>
        {
            /// <summary>
            /// Two namespace references match when they are the same object or have the same Name,
            /// so two imports of one namespace count once. Two elements that are both not namespace
            /// references also match.
            /// </summary>
            public bool Equals(LanguageElement x, LanguageElement y)
            {
                var namespaceReference1 = x as NamespaceReference;
                var namespaceReference2 = y as NamespaceReference;
                if(namespaceReference1 == null && namespaceReference2 == null)
                {
                    return true;
                }
                return namespaceReference1 == namespaceReference2 || namespaceReference1.Name == namespaceReference2.Name;
            }

            public int GetHashCode(LanguageElement obj)
            {
                if (ReferenceEquals(obj, null)) throw new System.ArgumentNullException("obj");
                return obj.GetHashCode();
            }
        }

        /// <summary>
        /// Linear scan with the name-based comparer, so each check costs one comparison per
        /// collected reference.
        /// </summary>
        static bool ContainsElement(List<LanguageElement> list, LanguageElement element)
        {
            var comparer = new NamespaceRefsComparer();
            foreach(var node in list)
            {
                if(comparer.Equals(node, element))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Collects namespace references from nodes[start] up to but not including nodes[end]. A
        /// reference may stand as its own node or be the first detail node of a code embedding.
        /// Duplicates by name are skipped. If start or end falls outside 0..Count-1, the list is
        /// returned unchanged. A null list is first replaced by a new one, which is both returned
        /// and passed back through ref.
        /// </summary>
        public static List<LanguageElement> FindUsings(NodeList nodes, int start, int end, ref List<LanguageElement> result)
        {
            if (result == null)
                result = new List<LanguageElement>();
            if (start < 0 || start >= nodes.Count || end < 0 || end >= nodes.Count)
                return result;
            for (var i = start; i < end; i++)
            {
                var languageElement = nodes[i] as LanguageElement;
                NamespaceReference namespaceRef = null;
                if (languageElement.ElementType == LanguageElementType.NamespaceReference)
                {
                    namespaceRef = (NamespaceReference) languageElement;
                }
                if (languageElement.ElementType == LanguageElementType.AspCodeEmbedding)
                {
                    var acbElement = (AspCodeEmbedding)languageElement;
                    namespaceRef = acbElement.DetailNodeCount > 0 ? acbElement.DetailNodes[0] as NamespaceReference : null;
                }
                if (namespaceRef != null && !ContainsElement(result, namespaceRef))
                    result.Add(namespaceRef);
            }
            return result;
        }

        /// <summary>
        /// For each reference, walks its ancestors from the nearest one outward. In each ancestor
        /// it collects the usings that come before the child on the path to the reference. The
        /// result is every using placed above the reference at any level of nesting.
        /// </summary>
        public static List<LanguageElement> GetUsingsForReferences(ExpressionCollection references)
        {
            List<LanguageElement> result = new List<LanguageElement>();
            var parents = SourceModelUtils.GetParents(ConvertToList(references), false);
            foreach (var item in parents)
            {
                IElement previos = item.Key;
                List<IElement> parent = item.Value;
                for (int i = parent.Count - 1; i >= 0; i--)
                {
                    LanguageElement language = parent[i] as LanguageElement;
                    // The index of the previous child on the path bounds the scan. When the child
                    // is not found, the -1 makes FindUsings return without scanning.
                    int prevIndex = language.Nodes.IndexOf(previos);
                    FindUsings(language.Nodes, 0, prevIndex, ref result);
                    previos = language;
                }
            }
            return result;
        }

        /// <summary>
        /// C# maps to "C#" and both VB kinds map to "VB"; any other language falls back to its
        /// LanguageID.
        /// </summary>
        public static string GetLanguageShortName(LanguageExtensionBase languageExtension)
        {
            if (languageExtension.DotNetLanguageType == DotNetLanguageType.CS)
                return "C#";
            else if (languageExtension.DotNetLanguageType == DotNetLanguageType.VBDotNet || languageExtension.DotNetLanguageType == DotNetLanguageType.VB)
                return "VB";
            return languageExtension.LanguageID;
        }

        public static string GetPageDirectiveCode(SourceFile fileNode, string modelTypeCode, string language)
        {
            if (SourceModelUtils.IsRazorFile(fileNode))
            {
                if (string.IsNullOrEmpty(modelTypeCode))
                    modelTypeCode = SourceModelUtils.GetModel(fileNode);
                if (!string.IsNullOrEmpty(modelTypeCode))
                {
                    var rDirective = new RazorModelDirective { Model = modelTypeCode };
                    // A Razor directive takes the rest of its line, so the view's markup starts on the next.
                    return CodeRush.Language.GenerateElement(rDirective, "HTML") + "\r\n";
                }
                return string.Empty;
            }
            string model = string.IsNullOrEmpty(modelTypeCode) ? string.Empty : "<" + modelTypeCode + ">";
            var directive = new ControlDirective
            {
                Language = language,
                Inherits = STR_Control + model
            };
            return CodeRush.Language.GenerateElement(directive, "HTML");
        }

        /// <summary>
        /// Builds a new collection without whitespace-only text; the input collection is not
        /// changed.
        /// </summary>
        public static LanguageElementCollection CleanEmptyElements(LanguageElementCollection extractedNodes)
        {
            LanguageElementCollection result = new LanguageElementCollection();
            for (int i = 0; i < extractedNodes.Count; i++)
            {
                LanguageElement node = extractedNodes[i];
                if (!IsEmptyHtmlText(node))
                    result.Add(node);
            }
            return result;
        }

        /// <summary>
        /// Follows the first child, which holds the qualifier, down a chain of element references
        /// to the innermost one. For Model.A.B this yields Model. When the chain ends in anything
        /// other than a plain element reference, such as a method call, the result is null.
        /// </summary>
        public static Expression GetOwnerElementReference(Expression element)
        {
            while (element is ElementReferenceExpression && element.NodeCount > 0)
            {
                element = element.Nodes[0] as Expression;
            }
            if (element.NodeCount == 0 && element is ElementReferenceExpression)
            {
                return element;
            }
            return null;
        }

        /// <summary>
        /// Level 0 gives the root. Level k gives the reference k members above it, whose range
        /// spans from the root to that member. A level deeper than the chain gives null.
        /// </summary>
        public static Expression GetOwnerElementReference(Expression element, int level)
        {
            int currentLevel = 0;
            Expression ownerReference = null;
            return GetOwnerElementReference(element, level, ref currentLevel, out ownerReference);
        }

        /// <summary>
        /// Recurses to the root first and counts levels on the way back out. The root sets
        /// currentLevel to 0 and each enclosing reference adds one. The match is carried up through
        /// the out parameter, not the return value of the inner call. For Model.A.B, level 2
        /// returns the whole Model.A.B expression and level 0 returns Model.
        /// </summary>
        public static Expression GetOwnerElementReference(Expression element, int level, ref int currentLevel, out Expression ownerReference)
        {
            ownerReference = null;
            var refElement = element as ElementReferenceExpression;
            if (refElement == null)
            {
                ownerReference = null;
                return null;
            }
            if (refElement.NodeCount > 0)
            {
                GetOwnerElementReference(element.Nodes[0] as Expression, level, ref currentLevel, out ownerReference);
                currentLevel++;
                if (level == currentLevel)
                {
                    ownerReference = refElement;
                }
                return ownerReference;
            }
            else
            {
                currentLevel = 0;
                if (level == currentLevel)
                {
                    ownerReference = refElement;
                }
                return ownerReference;
            }
        }

        /// <summary>
        /// Resolves only the root of the chain. The root expression is passed back through
        /// ownerElementReference even when it resolves to nothing.
        /// </summary>
        public static IElement GetResolvedOwnerReference(Expression argument, ISourceTreeResolver resolver, out Expression ownerElementReference)
        {
            ownerElementReference = GetOwnerElementReference(argument);
            if (ownerElementReference == null)
                return null;
            return ownerElementReference.Resolve(resolver);
        }

        /// <summary>
        /// Edits the live document only for a moment. It saves the original text of the range and
        /// binds a copy of the range to the code so that the copy follows each replacement as the
        /// text changes length. It then rewrites each model reference and reads the result into
        /// code. Finally it puts the original text back, leaving the document as it was. Reading
        /// the text must happen before the restore.
        /// </summary>
        public static void ReplaceModelReferences(TextDocument document, SourceRange strikeOutRange, Dictionary<IElement, ITypeElement> modelReferences, out string code)
        {
            string strikeOutCode = document.GetText(strikeOutRange);
            SourceRange strikeOutRangeClone = strikeOutRange.Clone();
            strikeOutRangeClone.BindToCode(document);
            foreach (var item in modelReferences)
            {
                var reference = item.Key as Expression;
                Expression ownerReference = GetOwnerElementReference(reference, _ExtractedModelReferenceLevel);
                // Replaces the owner prefix at the stored level with the innermost root name.
                // Example: with level 1, "Model.A.B" becomes "Model.B". A reference with no
                // prefix at that level (a lambda, or one shallower than the level) stays as it is.
                if (ownerReference != null)
                    document.Replace(ownerReference.Range, GetOwnerElementReference(reference).Name, string.Empty); ;
            }
            code = document.GetText(strikeOutRangeClone);
            document.Replace(strikeOutRangeClone, strikeOutCode, string.Empty);
        }

        /// <summary>
        /// Always works on a clone and returns it, so the original reference is never changed. With
        /// toLambdaImplicitParameter, a root named Model is replaced by m, so Model.Name becomes
        /// m.Name. Without it, any other root is replaced by Model, so m.Name becomes Model.Name.
        /// Every other case returns an unchanged clone.
        /// </summary>
        public static LanguageElement ConvertModelReferenceIfNeed(LanguageElement modelReference, bool toLambdaImplicitParameter)
        {
            Expression prevReference = GetOwnerElementReference(modelReference as Expression);
            if (toLambdaImplicitParameter)
            {
                if (prevReference.Name == ExtractingHelper.STR_ModelName)
                {
                    modelReference = modelReference.Clone() as LanguageElement;
                    prevReference = GetOwnerElementReference(modelReference as Expression);
                    prevReference.Parent.ReplaceNode(prevReference, new ElementReferenceExpression(ExtractingHelper.STR_ModelShortName));
                    return modelReference;
                }
            }
            else
                if (prevReference.Name != ExtractingHelper.STR_ModelName)
                {
                    modelReference = modelReference.Clone() as LanguageElement;
                    prevReference = GetOwnerElementReference(modelReference as Expression);
                    // A reference that is only the root has no parent node to do the replacement,
                    // so it stays as it is.
                    if (prevReference.Parent != null)
                    {
                        prevReference.Parent.ReplaceNode(prevReference, new ElementReferenceExpression(ExtractingHelper.STR_ModelName));
                    }
                    return modelReference;
                }
            return modelReference.Clone() as LanguageElement;
        }

        /// <summary>
        /// Returns the deepest reference that every model reference begins with, or null when the
        /// file has no model or nothing is shared. For example, Model.Address.City and
        /// Model.Address.Zip share Model.Address, at level 1, so isWholeModel is false. Model.Name
        /// and Model.Age share Model, at level 0. There isWholeModel is true only if Model resolves
        /// to the file's model type.
        /// </summary>
        public static LanguageElement GetDecisionAboutModelReferenceForReplace(SourceFile fileNode, Dictionary<IElement, ITypeElement> elementReferences, out IElement modelReferenceType, out bool isWholeModel)
        {
            modelReferenceType = null;
            isWholeModel = true;
            string modelFullName = SourceModelUtils.GetModel(fileNode);
            if (string.IsNullOrEmpty(modelFullName))
                return null;
            ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
            LanguageElementCollection modelReferences = new LanguageElementCollection();
            foreach (var item in elementReferences)
            {
                var reference = item.Key as Expression;
                Expression resolvedElement = null;
                // A reference that is the name of a method reference is skipped. So is one whose
                // root does not resolve to a type.
                if (reference.Parent.ElementType != LanguageElementType.MethodReferenceExpression && GetResolvedOwnerReference(reference, resolver, out resolvedElement) is ITypeElement)
                    modelReferences.Add(reference);
            }
            Expression commonModelRef = GetCommonElementReference(modelReferences, modelFullName, out _ExtractedModelReferenceLevel);
            if (commonModelRef == null)
                return null;
            modelReferenceType = commonModelRef.Resolve(resolver);
            Expression prevRef = GetOwnerElementReference(commonModelRef);
            ITypeElement type = commonModelRef.Resolve(resolver) as ITypeElement;
            string modelRefName = type == null ? null : type.FullName;
            isWholeModel = (prevRef == commonModelRef) && (modelRefName == modelFullName);
            return commonModelRef;
        }

        /// <summary>
        /// Two references match when both resolve, have the same Name and resolve to equal types.
        /// They also match when both resolve to types whose full name is the model's, so Model and
        /// a lambda parameter m of the model type match despite their different names.
        /// </summary>
        static bool ModelRefsAreEqual(Expression ref1, Expression ref2, string model)
        {
            if (ref1 == null || ref2 == null)
                return false;
            ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
            IElement type1 = ref1.Resolve(resolver);
            IElement type2 = ref2.Resolve(resolver);
            if (type1 != null && type2 != null && ref1.Name == ref2.Name && TypeComparer.TypesAreEqual(resolver, type1, type2))
                return true;
            ITypeElement element1 = type1 as ITypeElement;
            ITypeElement element2 = type2 as ITypeElement;
            if (element1 == null || element2 == null)
                return false;
            if (element1.FullName == model && element2.FullName == model)
                return true;
            return false;
        }

        /// <summary>
        /// Compares the element at one depth across all chains, using the first chain's element as
        /// the reference. Returns null as soon as any chain is too short or differs, and also for
        /// an empty map.
        /// </summary>
        static IElement CheckCommonElementReference(int parentIndex, Dictionary<IElement, List<IElement>> parents, string model)
        {
            IElement result = null;
            foreach(var item in parents)
            {
                List<IElement> parent = item.Value;
                if (parentIndex >= parent.Count)
                    return null;
                if (result == null) result = parent[parentIndex];
                if (!ModelRefsAreEqual(result as Expression, parent[parentIndex] as Expression, model))
                    return null;
            }
            return result;
        }

        /// <summary>
        /// Turns each reference into a chain that starts at its root and runs outward through the
        /// enclosing element references only, then finds the deepest depth at which all chains
        /// agree. parentIndex receives that depth, or -1 when they do not even share a root.
        /// </summary>
        static Expression GetCommonElementReference(LanguageElementCollection modelReferences, string model, out int parentIndex)
        {
            List<IElement> elements = new List<IElement>();
            for (int i = 0; i < modelReferences.Count; i++)
                elements.Add(GetOwnerElementReference((modelReferences[i] as Expression)));
            Dictionary<IElement, List<IElement>> parents = SourceModelUtils.GetParents(elements, false);
            foreach (var item in parents)
            {
                List<IElement> parent = item.Value;
                int index = -1;
                for (int i = parent.Count - 1; i >= 0; i--)
                {
                    // The ancestor lists run from the outermost node down to the nearest one. The
                    // last entry that is not an element reference marks where the reference chain
                    // begins.
                    if(parent[i].ElementType != LanguageElementType.ElementReference)
                    {
                        index = i;
                        break;
                    }
                }
                if(index >= 0) parent.RemoveRange(0, index + 1);
                parent.Add(item.Key);
                // After the reversal, index 0 is the root name and each later index is one more
                // member, matching the level numbering of GetOwnerElementReference.
                parent.Reverse();
            }
            parentIndex = -1;
            if (parents == null)
                return null;
            IElement commonRef = null;
            // Ends at the first depth where the chains disagree or one runs out, so a single
            // reference returns itself in full.
            for (int i = 0; ; i++)
            {
                IElement common = CheckCommonElementReference(i, parents, model);
                if (common == null)
                    return commonRef as Expression;
                parentIndex = i;
                commonRef = common;
            }
        }

        /// <summary>
        /// Without a model filter, every simple reference that resolves is recorded. Its value is
        /// the resolved element when that is a type, and null otherwise.
        /// </summary>
        public static Dictionary<IElement, ITypeElement> GetElementReferences(ExpressionCollection references)
        {
            Dictionary<IElement, ITypeElement> elementReferences = new Dictionary<IElement, ITypeElement>();
            RetrieveElementTypeReferences(references, null, elementReferences);
            return elementReferences;
        }

        /// <summary>
        /// Only lambdas and plain element references are examined, and unresolvable ones are
        /// skipped. The expression instance is the dictionary key, so one expression is recorded
        /// once. With a model, a reference is kept only when its root resolves to a type whose full
        /// name contains the model text. For example, root type "App.Person" passes for model
        /// "Person".
        /// </summary>
        public static void RetrieveElementTypeReferences(ExpressionCollection arguments, string model, Dictionary<IElement, ITypeElement> elementReferences)
        {
            if (arguments == null || arguments.Count == 0)
                return;
            for (int i = 0; i < arguments.Count; i++)
            {
                Expression argument = arguments[i];
                ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
                if (argument.ElementType == LanguageElementType.LambdaName || argument.ElementType == LanguageElementType.ElementReference)
                {
                    IElement resolvedArgument = argument.Resolve(resolver);
                    if (resolvedArgument != null)
                    {
                        if (argument.ElementType == LanguageElementType.LambdaName)
                        {
                            TryGetModelTypeReferenceFromLambda(argument, resolvedArgument, resolver, model, elementReferences);
                        }
                        else
                        {
                            if (!elementReferences.ContainsKey(argument))
                            {
                                if (string.IsNullOrEmpty(model))
                                    elementReferences.Add(argument, resolvedArgument as ITypeElement);
                                else
                                {
                                    Expression ownerElement = null;
                                    var swa = GetResolvedOwnerReference(argument, resolver, out ownerElement);
                                    ITypeElement ownerType = swa as ITypeElement;
                                    if (ownerType != null && (ownerType).FullName.Contains(model))
                                        elementReferences.Add(argument, resolvedArgument as ITypeElement);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The element references inside the lambda body are collected first, under the same model
        /// filter. Then, if the lambda resolves to a constructed generic type, the lambda itself is
        /// recorded with its first type argument resolved. For a type constructed as
        /// Func&lt;Person, string&gt;, that is Person.
        /// </summary>
        public static void TryGetModelTypeReferenceFromLambda(Expression argument, IElement resolvedArgument, ISourceTreeResolver resolver, string model,
            Dictionary<IElement, ITypeElement> modelReferences)
        {
            RetrieveElementTypeReferences(GetAllElementReferences(argument), model, modelReferences);
            var callType = resolvedArgument as ITypeElement;
            if (callType == null || !callType.IsGeneric || !callType.IsActivatedGeneric)
            {
                return;
            }
            if (callType.TypeParameters == null || callType.TypeParameters.Count == 0)
                return;
            IElement modelRefType = callType.TypeParameters[0].ActivatedType.Resolve(resolver);
            modelReferences.Add(argument, modelRefType as ITypeElement);
        }

        public static Dictionary<IElement, ITypeElement> GetModelReferences(ExpressionCollection references, string model)
        {
            Dictionary<IElement, ITypeElement> modelReferences = new Dictionary<IElement, ITypeElement>();
            RetrieveElementTypeReferences(references, model, modelReferences);
            return modelReferences;
        }

        /// <summary>
        /// Each public overload starts with a fresh visit map and a shallow walk, so only the
        /// outermost reference of each dotted chain is returned.
        /// </summary>
        public static ExpressionCollection GetAllElementReferences(LanguageElementCollection elements)
        {
            Dictionary<IElement, int> iteratedElements = new Dictionary<IElement, int>();
            return GetAllElementReferences(elements, false, iteratedElements);
        }

        public static ExpressionCollection GetAllElementReferences(LanguageElement element)
        {
            Dictionary<IElement, int> iteratedElements = new Dictionary<IElement, int>();
            return GetAllElementReferences(element, iteratedElements);
        }

        /// <summary>
        /// All elements share one visit map, so a node reached again from a later element is not
        /// walked twice.
        /// </summary>
        public static ExpressionCollection GetAllElementReferences(LanguageElementCollection elements, bool deeper, Dictionary<IElement, int> iteratedElements)
        {
            ExpressionCollection result = new ExpressionCollection();
            for (int i = 0; i < elements.Count; i++)
            {
                LanguageElement node = elements[i];
                result.AddRange(GetAllElementReferences(node, deeper, iteratedElements));
            }
            return result;
        }

        public static ExpressionCollection GetAllElementReferences(LanguageElement element, Dictionary<IElement, int> iteratedElements)
        {
            return GetAllElementReferences(element, false, iteratedElements);
        }

        /// <summary>
        /// Counts visits per node. The first visit records 1 and walks the node. Any later visit
        /// logs a parse-tree loop and returns, which keeps a cycle from recursing forever.
        /// </summary>
        static void FindElementReferences(ref LanguageElement node, ExpressionCollection result, bool deeper, Dictionary<IElement, int> iteratedElements)
        {
            int iterations;
            if (iteratedElements.TryGetValue(node, out iterations))
            {
                iterations++;
                if (iterations > 1)
                {
                    SourceModelUtils.LogParseTreeLoopError(node);
                    iteratedElements[node] = iterations;
                    return;
                }
            } else iterations = 1;
            iteratedElements[node] = iterations;

            // A call is swapped for the matching call in the active file's code tree before it is
            // walked. When none is found, the null yields no references.
            if (CastToMethodCall(node) != null)
            {
                node = ResolveMethodCall(node);
            }
            result.AddRange(GetAllElementReferences(node, deeper, iteratedElements));
        }

        /// <summary>
        /// A reference is added and, unless deeper is set, its qualifiers are not walked: Model.A.B
        /// gives only the outer expression, while deeper also yields Model.A and Model. Code
        /// embeddings have their embedded nodes walked before the ordinary and detail nodes.
        /// </summary>
        public static ExpressionCollection GetAllElementReferences(LanguageElement element, bool deeper, Dictionary<IElement, int> iteratedElements)
        {
            ExpressionCollection result = new ExpressionCollection();
            if (element == null)
                return result;
            if (element.ElementType == LanguageElementType.ElementReference)
            {
                result.Add(element);
                if (!deeper)
                    return result;
            }
            if (element.ElementType == LanguageElementType.AspCodeEmbedding)
            {
                LanguageElementCollection embeddingNodes = GetEmbeddingNodes(element as AspCodeEmbedding);
                for (int i = 0; i < embeddingNodes.Count; i++)
                {
                    LanguageElement node = embeddingNodes[i];
                    FindElementReferences(ref node, result, deeper, iteratedElements);
                }
            }
            for (int i = 0; i < element.NodeCount; i++)
            {
                LanguageElement node = element.Nodes[i] as LanguageElement;
                FindElementReferences(ref node, result, deeper, iteratedElements);
            }
            for (int i = 0; i < element.DetailNodeCount; i++)
            {
                LanguageElement node = element.DetailNodes[i] as LanguageElement;
                FindElementReferences(ref node, result, deeper, iteratedElements);
            }
            return result;
        }

        /// <summary>
        /// Maps a call onto the active ASP file's code tree by taking the element found at the
        /// start of the call's name. If that element is the method reference part of the call, its
        /// parent is used. The result is null when the input is not a call, there is no active ASP
        /// file or code, or nothing at that position is a call.
        /// </summary>
        public static LanguageElement ResolveMethodCall(LanguageElement methodCall)
        {
            IHasArguments callExpression = CastToMethodCall(methodCall);
            if (callExpression == null)
                return null;                       
            IAspSourceFile file = CodeRush.Source.ActiveFileNode as IAspSourceFile;
            if (file == null || file.Code == null) return null;
            var callExpressionElement = file.Code.GetChildAt(((LanguageElement)ExtractingHelper.CastToMethodCall(callExpression as LanguageElement)).NameRange.Start);
            if (callExpressionElement == null)
                return null;
            callExpression = ExtractingHelper.CastToMethodCall(callExpressionElement);
            if (callExpression == null && callExpressionElement.ElementType == LanguageElementType.MethodReferenceExpression)
            {
                callExpression = ExtractingHelper.CastToMethodCall(callExpressionElement.Parent);
            }
            if (callExpression == null)
                return null;
            return (LanguageElement)callExpression;
        }

        public static Dictionary<IElement, ITypeElement> GetModelReferencesFromArguments(LanguageElementCollection methodCalls, string model)
        {
            Dictionary<IElement, ITypeElement> modelReferences = new Dictionary<IElement, ITypeElement>();
            for (int i = 0; i < methodCalls.Count; i++)
            {
                IHasArguments argumentList = ExtractingHelper.CastToMethodCall(methodCalls[i]);
                if (argumentList != null)
                    RetrieveElementTypeReferences(argumentList.Arguments, model, modelReferences);
            }
            return modelReferences;
        }

        /// <summary>
        /// The caller's node is replaced with the resolved call, or with null, even when the answer
        /// is false.
        /// </summary>
        public static bool IsEditorMethodCall(ref LanguageElement node)
        {
            node = ResolveMethodCall(node);
            if (node == null)
                return false;
            IMethodElement methodDecl = node.GetDeclaration(false) as IMethodElement;
            if (methodDecl == null)
                return false;
            return IsValidMethodDeclaration(methodDecl);
        }

        /// <summary>
        /// Detail nodes are preferred when the embedding has any; otherwise its nodes are read from
        /// the file's code by range.
        /// </summary>
        public static LanguageElementCollection GetEmbeddingNodes(AspCodeEmbedding embedding)
        {
            LanguageElementCollection result = new LanguageElementCollection();
            if (embedding.DetailNodeCount > 0)
            {
                result.AddRange(embedding.DetailNodes);
                return result;
            }
            SourceFile fileNode = CodeRush.Source.ActiveFileNode as SourceFile;
            // An embedding with no detail nodes is read from the file's last node when that node
            // is a method; with none, the list stays empty.
            Method method = fileNode != null ? fileNode.Nodes[fileNode.NodeCount - 1] as Method : null;
            if (method == null)
                return result;
            foreach (var node in SourceModelUtils.GetNodesInRange(method, embedding.Range))
                result.Add(node);
            return result;
        }
        
        /// <summary>
        /// Depth-first search. A call that qualifies is added and its arguments are not searched,
        /// so nested calls are not reported. A call that does not qualify is searched like any
        /// other node. With findOnlyEditors, the node added is the resolved call from the active
        /// file's code tree.
        /// </summary>
        public static void FindMethodCalls(LanguageElement node, LanguageElementCollection methodCalls, bool findOnlyEditors)
        {
            if (node == null || methodCalls == null)
                return;
            if (node.ElementType == LanguageElementType.MethodCallExpression || node.ElementType == LanguageElementType.MethodCall)
            {
                if (!findOnlyEditors || IsEditorMethodCall(ref node))
                {
                    methodCalls.Add(node);
                    return;
                }
            }
            // For a code embedding, only its embedded nodes are searched, not the embedding's own
            // children.
            if (node.ElementType == LanguageElementType.AspCodeEmbedding)
            {
                LanguageElementCollection embeddingNodes = GetEmbeddingNodes(node as AspCodeEmbedding);
                for (int i = 0; i < embeddingNodes.Count; i++)
                {
                    LanguageElement embeddingNode = embeddingNodes[i];
                    FindMethodCalls(embeddingNode, methodCalls, findOnlyEditors);
                }
                return;
            }
            for (int i = 0; i < node.NodeCount; i++)
            {
                FindMethodCalls(node.Nodes[i] as LanguageElement, methodCalls, findOnlyEditors);
            }
            for (int i = 0; i < node.DetailNodeCount; i++)
            {
                FindMethodCalls(node.DetailNodes[i] as LanguageElement, methodCalls, findOnlyEditors);
            }
        }

        public static LanguageElementCollection GetMethodCalls(LanguageElementCollection extractedNodes, bool findOnlyEditors)
        {
            LanguageElementCollection methodCalls = new LanguageElementCollection();
            for (int i = 0; i < extractedNodes.Count; i++)
            {
                FindMethodCalls(extractedNodes[i], methodCalls, findOnlyEditors);
            }
            return methodCalls;
        }

        /// <summary>
        /// Editor calls only, each one resolved against the active file's code tree.
        /// </summary>
        public static LanguageElementCollection GetPossibleEditorsCalls(LanguageElementCollection extractedNodes)
        {
            return GetMethodCalls(extractedNodes, true);
        }

        /// <summary>
        /// Substring tests on the full name. For example, a method under
        /// System.Web.Mvc.Html.InputExtensions passes through the first test.
        /// </summary>
        public static bool IsValidMethodDeclaration(IMethodElement methodDeclaration)
        {
            string fullName = methodDeclaration.FullName;
            if (fullName.Contains(STR_SystemWebMvcHtmlInputExtensions))
                return true;
            if (fullName.Contains(STR_SystemWebMvcHtmlEditorExtensions))
                return true;
            if (fullName.Contains(STR_DevExpressWebMvcUIExtensionsFactory))
                return true;
            if (fullName.Contains(STR_DevExpressWebMvcEditorExtension))
                return true;
            return false;
        }

        /// <summary>
        /// Starts at the parent, not the element itself, and returns the resolved form of the
        /// nearest ancestor that is an editor call, or null. Each test works on its own copy of the
        /// ancestor, so the resolution does not disturb the walk up the tree.
        /// </summary>
        public static IElement GetParentEditorCallIfPossible(LanguageElement element)
        {
            for (LanguageElement node = element.Parent; node != null; node = node.Parent)
            {
                element = node;
                if (IsEditorMethodCall(ref element))
                    return element;
            }
            return null;
        }

        //ExtractingHelper
        public static List<IElement> ConvertToList(LanguageElement[] collection)
        {
            // Keeps the order; a null array gives null rather than an empty list.
            if (collection == null)
                return null;
            List<IElement> result = new List<IElement>(collection.Length);
            for (int i = 0; i < collection.Length; i++)
            {
                result.Add(collection[i]);
            }
            return result;
        }

        //ExtractingHelper
        public static List<IElement> ConvertToList(LanguageElementCollectionBase collection)
        {
            if (collection == null)
                return null;
            List<IElement> result = new List<IElement>(collection.Count);
            for (int i = 0; i < collection.Count; i++)
            {
                result.Add(collection[i] as IElement);
            }
            return result;
        }

        //ExtractingHelper
        public static void DropMarker(SourcePoint destPoint)
        {
            // Always uses the active document, and an empty point drops nothing.
            TextDocument document = CodeRush.Documents.ActiveTextDocument;
            if (!destPoint.IsEmpty)
                CodeRush.Markers.Drop(document, destPoint, MarkerStyle.SelectionEnd, 0, false, true);
        }

        //ExtractingHelper
        public static string PlaneIndents(string code, int tabSize)
        {
            // Removes the last line's indent from every line. Surrounding whitespace is trimmed
            // and tabs become tabSize spaces. The text after the last CRLF, up to its first
            // visible character, is then replaced by a bare CRLF everywhere. For example,
            // "<div>\r\n        <p/>\r\n    </div>" removes "\r\n    " and gives "<div>\r\n
            // <p/>\r\n</div>". A line indented less than the last one does not match and keeps its
            // indent.
            string tab = new string(' ', tabSize);
            string result = code;
            result = result.Trim(new char[] { '\t', '\n', '\r', ' ' });
            result = result.Replace("\t", tab);
            int start = result.LastIndexOf("\r\n");
            // Single-line code is only trimmed; its tabs are left as they are.
            if (start < 0)
                return code.Trim();
            bool nonWhiteSpaceCharNotFound = true;
            int end = start;
            for (int i = start; i < result.Length; i++)
            {
                char ch = result[i];
                if (nonWhiteSpaceCharNotFound)
                    if (ch == '\r' || ch == '\n')
                    {
                        end++;
                        continue;
                    }
                if (!Char.IsWhiteSpace(ch))
                    break;
                nonWhiteSpaceCharNotFound = false;
                end++;
            }
            if (end == start)
                return code;
            string removeIndents = result.Substring(start, end - start);
            if (string.IsNullOrEmpty(removeIndents))
                return code;
            result = result.Replace(removeIndents, "\r\n");
            return result;
        }

        //ExtractingHelper
        public static string IncreaseIndent(string code, int tabSize)
        {
            // Adds tabSize spaces before the first line and after each CRLF. With tabSize 4,
            // "a\r\nb" becomes "    a\r\n    b". Lines separated by a bare LF keep their indent.
            string tab = new string(' ', tabSize);
            code = tab + code;
            code = code.Replace("\r\n", "\r\n" + tab);
            return code;
        }

        //ExtractingHelper
        public static bool RazorSectionsIsExist(List<IElement> nodes)
        {
            if (nodes == null)
                return false;
            for (int i = 0; i < nodes.Count; i++)
            {
                if (nodes[i] is RazorSection)
                    return true;
            }
            return false;
        }

        //ExtractingHelper
        public static bool CheckForRazorSections(LanguageElement[] selectedNodes)
        {
            // True when a selected node is a Razor section or has one among its ancestors; a null
            // array gives false.
            List<IElement> nodes = ConvertToList(selectedNodes);
            if (nodes == null)
                return false;
            if (RazorSectionsIsExist(nodes))
                return true;
            foreach (var item in SourceModelUtils.GetParents(nodes))
            {
                if (RazorSectionsIsExist(item.Value))
                    return true;
            }
            return false;
        }
    }
}
