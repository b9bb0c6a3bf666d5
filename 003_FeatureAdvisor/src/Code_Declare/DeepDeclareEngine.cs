/*
 * Finds the places that use the type under the caret and runs CodeRush declare providers at each
 * one to create the members those uses need. Uses are member accesses on the type, new
 * expressions, and member or indexer uses of a variable or parameter of that type. The public
 * static entry points fetch providers by name, mark them nested and pass them to the instance
 * DeclareRestMembers. That method finds the type, collects bound source points, and runs the first
 * available provider at each point inside one BeginUpdate/EndUpdate batch. Afterwards the points
 * are unbound and the nested flag is reset, on the early exits too.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Core;

namespace Code_Declare
{
    /// <summary>
    /// This engine declares unbounded references of the given code element.
    /// </summary>
    internal class DeepDeclareEngine
    {
        #region Predicates

        /// <summary>
        /// Returns the active element if it is one of the given kinds, else its nearest ancestor of
        /// that kind. Kinds are tried in the order given, so with Class, Struct, Interface and the
        /// caret inside a struct nested in a class, the outer class is found first. Returns null
        /// when nothing is active or nothing matches.
        /// </summary>
        TypeDeclaration GetActiveTypeDeclaration(params LanguageElementType[] types)
        {
            LanguageElement current = CodeRush.Source.Active;
            if (current == null)
                return null;
            foreach (LanguageElementType elementType in types)
            {
                if (current.ElementType == elementType)
                    return current as TypeDeclaration;
                LanguageElement parent = current.GetParent(elementType);
                if (parent != null)
                    return parent as TypeDeclaration;
            }
            return null;
        }

        LanguageElementCollection GetReferences(LanguageElement element, TextView originalView)
        {
            if (element == null)
                return LanguageElementCollection.Empty;
            // The search covers only the current file when the element is declared in the file
            // being edited, and the element's project otherwise; a class declared in the open file
            // is looked for in that file alone.
            LanguageElement scope = (originalView.FileNode == element.FileNode)
                                        ? (LanguageElement)element.FileNode
                                        : element.Project as ProjectElement;
            ReferenceSearcher searcher = new ReferenceSearcher();
            return searcher.FindReferences(scope, element);
        }

        /// <summary>
        /// Binds the start of the name of parentReference to the document and stores it, unless it is already stored.
        /// </summary>
        /// <param name="referencePoints">(Contains the points where a new member should be declared)</param>
        static void AddReferencePoint(List<SourcePoint> referencePoints, TextView originalView, LanguageElement parentReference)
        {
            if (originalView == null)
                return;

            // The duplicate check runs before binding, so a point reached twice, for example
            // through the type and through a variable, is bound and stored once.
            SourcePoint point = parentReference.NameRange.Start;
            if (!referencePoints.Contains(point))
            {
                TextDocument document = originalView.TextDocument;
                // The point is bound to the document so that it can still be used after earlier
                // providers insert text; CleanUpPoints removes the binding.
                point.BindToCode(document);
                referencePoints.Add(point);
            }
        }

        /// <summary>
        /// Gets all source points where a member should be declared.
        /// </summary>
        /// <param name="activeType">(a class, struct or interface)</param>
        List<SourcePoint> GetMemberReferencePoints(TypeDeclaration activeType, TextView originalView)
        {
            List<SourcePoint> referencePoints = new List<SourcePoint>();
            if (activeType == null || originalView == null)
                return referencePoints;
            // Each reference to the type is sorted by its parent: a member access on the type
            // itself, a use inside a variable or parameter declaration whose own uses are then
            // followed, or a constructor call.
            foreach (LanguageElement reference in GetReferences(activeType, originalView))
            {
                LanguageElement parent = reference.Parent;
                if (parent is ReferenceExpressionBase)
                    AddReferencePoint(referencePoints, originalView, parent);
                else
                {
                    // For a declaration such as "Foo x" or a Foo parameter, every member access or
                    // indexer on x (x.Bar, x[0]) becomes a point.
                    BaseVariable prm = reference.GetParent(LanguageElementType.Variable,
                                                           LanguageElementType.Param,
                                                           LanguageElementType.ImplicitVariable,
                                                           LanguageElementType.InitializedVariable) as BaseVariable;
                    if (prm != null)
                    {
                        foreach (LanguageElement subReference in GetReferences(prm, originalView))
                        {
                            LanguageElement subParent = subReference.Parent;
                            if (subParent is ReferenceExpressionBase || subParent is IndexerExpression)
                                AddReferencePoint(referencePoints, originalView, subParent);
                        }
                    }
                }
                // For new Foo(...), the type name becomes a point. When the creation is the
                // qualifier of a member access, as in new Foo().Bar, that access becomes a point
                // as well.
                if (parent is ObjectCreationExpression)
                {
                    AddReferencePoint(referencePoints, originalView, reference);
                    IHasQualifier iq = parent.Parent as IHasQualifier;
                    if (iq != null && iq.Qualifier == parent)
                        AddReferencePoint(referencePoints, originalView, parent.Parent);
                }
            }
            return referencePoints;
        }

        #endregion
        #region Declaration Methods

        void ExecuteContentProviders(List<ContentProvider> providersToRun, TextView originalView, List<SourcePoint> referencePoints)
        {
            if (providersToRun == null || originalView == null || referencePoints == null)
                return;

            TextDocument originalDocument = originalView.TextDocument;

            foreach (SourcePoint referencePoint in referencePoints)
            {
                // Reparsed before each point, because the previous provider may have changed the
                // text.
                ParseIfTextChanged(originalDocument, referencePoint);
                CodeRush.Content.ResetIsUpdating();
                // The context has a zero-length range at the point.
                SmartTagContext pContext = new SmartTagContext(
                    originalView,
                    referencePoint,
                    new SourceRange(referencePoint));

                // Providers are tried in list order and at most one runs per point. When both
                // property providers are available, the auto-implemented one, added first, wins.
                foreach (ContentProvider provider in providersToRun)
                {
                    if (provider.GetAvailability(pContext) == RefactoringAvailability.Available)
                    {
                        // Text fields left by the previous provider are cleared before the next
                        // one runs. Adornments are refreshed once, after all points.
                        ClearTextFields(originalDocument);
                        provider.Execute(pContext);
                        CodeRush.Source.ParseIfTextChanged();
                        break;
                    }
                }
            }
            originalDocument.TextFields.UpdateFieldAdornments();
        }

        void ParseIfTextChanged(TextDocument originalDocument, SourcePoint referencePoint)
        {
            if (originalDocument == null)
                return;

            LanguageElement referenceNode = originalDocument.GetNodeAt(referencePoint);

            if (referenceNode != null)
            {
                // For a qualified reference such as Color.Red whose qualifier resolves to an
                // enumeration, the enumeration's document is reparsed instead of this one. If that
                // document cannot be obtained, the original is parsed.
                IEnumerationElement enumeration = GetEnumerationDeclaration(referenceNode as ElementReferenceExpression);
                if (enumeration != null && enumeration.FirstFile != null)
                {
                    TextDocument enumerationDoc = CodeRush.Documents.GetTextDocument(((IElement)enumeration.FirstFile).Name);
                    if (enumerationDoc != null)
                    {
                        CodeRush.Source.ParseIfTextChanged(enumerationDoc);
                        return;
                    }
                }
            }
            CodeRush.Source.ParseIfTextChanged(originalDocument);
        }

        IEnumerationElement GetEnumerationDeclaration(ElementReferenceExpression activeRef)
        {
            if (activeRef == null)
                return null;
            IHasQualifier iq = activeRef;
            if (iq == null)
                return null;
            Expression exp = iq.Qualifier;
            if (exp == null)
                return null;
            // Resolved through the source tree; any qualifier that is not an enumeration gives
            // null.
            return exp.Resolve(ParserServices.SourceTreeResolver) as IEnumerationElement;
        }

        void ClearTextFields(TextDocument document)
        {
            if (document == null)
                return;
            if (document.TextFields == null)
                return;
            document.TextFields.Clear();
        }

        void CleanUpPoints(List<SourcePoint> referencePoints)
        {
            foreach (SourcePoint point in referencePoints)
                point.RemoveBinding();
        }

        void CleanUpProviders(List<ContentProvider> providersToRun)
        {
            foreach (ContentProvider provider in providersToRun)
                provider.IsNestedProvider = false;
        }

        void DeclareRestMembers(TextView originalView, List<ContentProvider> providersToRun, params LanguageElementType[] types)
        {
            // Nothing runs when no provider was found by name; in that case no nested flag was
            // set.
            if (providersToRun == null || providersToRun.Count == 0)
                return;

            // Reparsed so that the active element and the reference search see the current text.
            CodeRush.Source.ParseIfTextChanged();
            TypeDeclaration typeDeclaration = GetActiveTypeDeclaration(types);
            if (typeDeclaration == null)
            {
                // Early exits still reset the IsNestedProvider flags set by the static callers.
                CleanUpProviders(providersToRun);
                return;
            }

            List<SourcePoint> referencePoints = GetMemberReferencePoints(typeDeclaration, originalView);
            if (referencePoints == null || referencePoints.Count == 0)
            {
                CleanUpProviders(providersToRun);
                return;
            }

            // All provider edits share one update batch. An exception is logged and skips the
            // remaining points, and EndUpdate still runs.
            CodeRush.Source.BeginUpdate();
            try
            {
                ExecuteContentProviders(providersToRun, originalView, referencePoints);
            }
            catch (System.Exception e)
            {
                LogBase<Log>.SendException(e);
            }
            finally
            {
                CodeRush.Source.EndUpdate();
            }
            // Because the exception is caught, cleanup runs whether or not a provider failed.
            CleanUpPoints(referencePoints);
            CleanUpProviders(providersToRun);
        }

        public static void DeclareRestEnumElements(TextView originalView)
        {
            List<ContentProvider> providersToRun = new List<ContentProvider>();
            // Only the enum element provider is used, and the type search looks for an enclosing
            // Enumeration.
            ContentProvider current = CodeRush.CodeMod.Get("Declare Enum Element");
            if (current != null)
            {
                current.IsNestedProvider = true;
                providersToRun.Add(current);
            }
            DeepDeclareEngine engine = new DeepDeclareEngine();
            engine.DeclareRestMembers(originalView, providersToRun, LanguageElementType.Enumeration);
        }

        public static void DeclareRestMembers(TextView originalView)
        {
            List<ContentProvider> providersToRun = new List<ContentProvider>();
            // Providers that CodeRush cannot find are skipped. The order they are added in sets
            // their priority at each point.
            ContentProvider current = CodeRush.CodeMod.Get("Declare Event");
            if (current != null)
            {
                current.IsNestedProvider = true;
                providersToRun.Add(current);
            }
            ContentProvider provider = CodeRush.CodeMod.Get("Declare Property (auto-implemented)");
            if (provider != null)
            {
                provider.IsNestedProvider = true;
                providersToRun.Add(provider);
            }
            provider = CodeRush.CodeMod.Get("Declare Property");
            if (provider != null)
            {
                provider.IsNestedProvider = true;
                providersToRun.Add(provider);
            }
            provider = CodeRush.CodeMod.Get("Create Method Stub");
            if (provider != null)
            {
                provider.IsNestedProvider = true;
                providersToRun.Add(provider);
            }
            provider = CodeRush.CodeMod.Get("Declare Constructor");
            if (provider != null)
            {
                provider.IsNestedProvider = true;
                providersToRun.Add(provider);
            }
            DeepDeclareEngine engine = new DeepDeclareEngine();
            engine.DeclareRestMembers(originalView, providersToRun, LanguageElementType.Class, LanguageElementType.Struct, LanguageElementType.Interface);
        }
        #endregion
    }
}
