/*
 * Supplies three XAML completion providers to the editor host: resource keys inside StaticResource
 * and DynamicResource extensions; property, value, x:Name and binding-path entries; and property
 * names of the markup extension being typed. Each provider's CheckAvailability runs the same
 * context resolution that its CollectCompletions later repeats, so the two must agree on when a
 * list exists. Resolved elements become CompletionItem records, which are sorted by name and added
 * to one named completion set. When the host leaves that set's replace range empty, it is rebuilt
 * from the text around the caret. The shared _AllowMinusForName flag is set at the start of every
 * provider handler and decides whether '-' counts as part of a word during that scan, and a commit
 * handler reparses the document after value and markup-extension property insertions.
 */
namespace Code_Creation {
    using System;
    using System.ComponentModel;
    using System.Collections.Generic;
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.UserControls;
    using DevExpress.CodeRush.StructuralParser;
    using DevExpress.CodeRush.PlugInCore;
    using DevExpress.CodeRush.VSCore;
    using DevExpress.ZenmeRix.Interop;

    /// <summary>
    /// Hosts the providers built in InitializeComponent; the plug-in lifetime overrides attach and
    /// detach the commit handler.
    /// </summary>
    public class XamlIntellisensePlugin : StandardPlugIn {
        /// <summary>
        /// Positions in Images16x16 used as the icon for each kind of completion item; they are
        /// indexes into that image list, not flags.
        /// </summary>
        const int I_ResourceKey = 32;
        const int I_Value = 134;
        const int I_XName = 224;
        const int I_Property = 323;
        const int I_MethodPublic = 138;
        const int I_Method = 358;

        /// <summary>
        /// The first two strings are stamped on created completions as their CompletionType and
        /// recognized again in ehIntellisenseCompletionCommit; STR_DxCompletionSet names the
        /// completion set that every provider fills and then reads back.
        /// </summary>
        const string STR_XamlValues = "XamlValues";
        const string STR_XamlMarkupExtProps = "XamlMarkupExtProps";
        const string STR_ResourceKey = "ResourceKey";
        const string STR_DxCompletionSet = "DevExpress";

        /// <summary>
        /// When true, IsValidIdentifierChar accepts '-', so a key such as "Brush-Main" is scanned
        /// as one word. Resource handlers set it true and the other handlers set it false.
        /// GetActiveMarkupExtensionContext also sets it true for resource extensions, and the value
        /// persists until the next handler resets it.
        /// </summary>
        bool _AllowMinusForName;

        /// <summary>
        /// One candidate before it becomes a host Completion. Name is both the inserted text and
        /// the sort key, and IconIndex picks the image. Element keeps the source member and is left
        /// null for resource keys; the markup-extension provider reads it for the description.
        /// </summary>
        internal class CompletionItem {
            public string Name;
            public int IconIndex;
            public IElement Element;
        }

        #region PlugIn Overrides
        /// <summary>
        /// Subscribes to the global commit event; FinalizePlugIn removes it with a new delegate,
        /// which matches because delegates compare by target and method.
        /// </summary>
        public override void InitializePlugIn() {
            base.InitializePlugIn();
            EventNexus.IntellisenseCompletionCommit += new IntellisenseCompletionCommitEventHandler(ehIntellisenseCompletionCommit);
        }

        public override void FinalizePlugIn() {
            EventNexus.IntellisenseCompletionCommit -= new IntellisenseCompletionCommitEventHandler(ehIntellisenseCompletionCommit);
            base.FinalizePlugIn();
        }
        #endregion

        #region Common
        /// <summary>
        /// Any project that is not a ProjectElement counts as non-WPF, which is why callers also
        /// test whether the file itself is XAML.
        /// </summary>
        bool IsWPFProject(IProjectElement project) {
            ProjectElement wpfProject = project as ProjectElement;
            return wpfProject != null ? wpfProject.IsWpfProject : false;
        }
        #endregion

        #region Resource Key Provider
        /// <summary>
        /// Resolves the markup entity around the caret together with the exact element under it,
        /// then lets the overload below decide.
        /// </summary>
        bool CheckResourceKeyContext(LanguageElement activeElement, SourcePoint caret) {
            IElement activeSnapshotElement;
            SourceTreeResolver resolver = ParserServices.SourceTreeResolver as SourceTreeResolver;
            XamlEntityResolvigResult resolvingResult = XamlResolvingHelper.ResolveParentXamlEntity(resolver, activeElement, caret, out activeSnapshotElement);
            return CheckResourceKeyContext(resolver, activeSnapshotElement, resolvingResult);
        }

        /// <summary>
        /// Only StaticResource or DynamicResource entities qualify. Keys are then offered in three
        /// cases: the caret element is the extension with no arguments yet (as right after
        /// "{StaticResource "), the caret element is one of the resolved extension's arguments, or
        /// the context helper confirms that the ResourceKey property is being set. Any other
        /// position returns false.
        /// </summary>
        bool CheckResourceKeyContext(SourceTreeResolver resolver, IElement activeSnapshotElement, XamlEntityResolvigResult resolvingResult) {
            if (resolvingResult == null)
                return false;
            if (!resolvingResult.IsStaticResource() && !resolvingResult.IsDynamicResource())
                return false;

            IMarkupExtensionExpression markupExpression = activeSnapshotElement as IMarkupExtensionExpression;
            if (markupExpression != null)
                if (markupExpression.Args == null || markupExpression.Args.Count == 0)
                    return true;

            markupExpression = resolvingResult.MarkupExpression;
            if (markupExpression != null) {
                IExpression expression = activeSnapshotElement as IExpression;
                if (expression != null)
                    if (markupExpression.Args != null && markupExpression.Args.IndexOf(expression) >= 0)
                        return true;
            }

            XamlContextHelper contextHelper = new XamlContextHelper(resolver);
            if (contextHelper.CheckActiveContextIfNeed(activeSnapshotElement, resolvingResult, "System.Windows.StaticResourceExtension.ResourceKey", false, true))
                return true;

            return false;
        }

        /// <summary>
        /// Filters keys by Style TargetType, and applies only when the resource resolves to a Style
        /// with a TargetType. If the active element's type or the target cannot be resolved, the
        /// key is kept. The target comes from the first argument of a markup extension such as
        /// {x:Type Button}, or from a plain reference. The final test compares references, so a
        /// style aimed at any other type, a base type included, is rejected.
        /// </summary>
        bool CheckTypeTargeting(IObjectCreationExpression activeObjectCreation, IObjectCreationExpression resourceObjectCreation, XamlResourceHelper resourceHelper) {
            XamlEntityResolvigResult resourceEntityResolvigResult = resourceHelper.Resolver.ResolveXamlEntity(resourceObjectCreation);
            IElement targetType = resourceEntityResolvigResult != null ? resourceEntityResolvigResult.GetInitializerValue("TargetType") : null;
            if (targetType == null || !resourceEntityResolvigResult.IsStyle())
                return true;

            XamlEntityResolvigResult activeEntityResolvigResult = resourceHelper.Resolver.ResolveXamlEntity(activeObjectCreation);
            IElement entityType = activeEntityResolvigResult != null ? activeEntityResolvigResult.EntityType : null;
            if (entityType == null)
                return true;

            IElement targetValue = null;
            IMarkupExtensionExpression targetMarkupExpression = targetType as IMarkupExtensionExpression;
            if (targetMarkupExpression != null && targetMarkupExpression.Args != null && targetMarkupExpression.Args.Count > 0)
                targetValue = targetMarkupExpression.Args[0].Resolve(resourceHelper.Resolver);
            else if (targetType is IReferenceExpression)
                targetValue = ((IReferenceExpression)(targetType as IReferenceExpression)).Resolve(resourceHelper.Resolver);
            if (targetValue == null)
                return true;

            return entityType == targetValue;
        }

        /// <summary>
        /// A key is kept when either side has no enclosing object creation. It is dropped when the
        /// caret element lies inside the very object that declares the key, or when that object's
        /// Style targets a different type.
        /// </summary>
        bool FilterResourceKey(IElement resourceKey, IElement activeElement, XamlResourceHelper resourceHelper) {
            IObjectCreationExpression activeObjectCreationExpression = activeElement.GetParent(LanguageElementType.ObjectCreationExpression) as IObjectCreationExpression;
            IObjectCreationExpression resourceObjectCreationExpression = resourceKey.GetParent(LanguageElementType.ObjectCreationExpression) as IObjectCreationExpression;
            if (activeObjectCreationExpression == null || resourceObjectCreationExpression == null)
                return true;
            if (activeObjectCreationExpression.IsParentedBy(resourceObjectCreationExpression))
                return false;

            if (!CheckTypeTargeting(activeObjectCreationExpression, resourceObjectCreationExpression, resourceHelper))
                return false;

            return true;
        }

        /// <summary>
        /// Gathers every resource key reachable from the nearest XAML element, filters it and sorts
        /// by name. The method returns null when no keys are reachable, but an empty list when all
        /// of them are filtered out; either way the collecting handler adds nothing.
        /// </summary>
        IList<CompletionItem> GetXamlResourceKeys(IElement activeElement) {
            XamlResourceHelper resourceHelper = new XamlResourceHelper(ParserServices.SourceTreeResolver as SourceTreeResolver);
            activeElement = XamlResolvingHelper.FindXamlElement(activeElement);
            IList<IElement> resourceKeys = resourceHelper.FindAllAccessibleResourceKeys(activeElement);
            if (resourceKeys == null || resourceKeys.Count == 0)
                return null;

            List<CompletionItem> items = new List<CompletionItem>();
            foreach (IElement resourceKey in resourceKeys)
                if (FilterResourceKey(resourceKey, activeElement, resourceHelper))
                    items.Add(new CompletionItem {
                        Name = resourceKey.Name,
                        IconIndex = I_ResourceKey
                    });
            items.Sort((x, y) => {
                return String.Compare(x.Name, y.Name);
            });
            return items;
        }

        /// <summary>
        /// An empty name passes, because no character fails the test.
        /// </summary>
        bool IsValidIdentifier(string name) {
            foreach(char ch in name)
                if(!IsValidIdentifierChar(ch))
                    return false;
            return true;
        }

        /// <summary>
        /// Underscore, letters and digits always count; '-' counts only while _AllowMinusForName is
        /// set.
        /// </summary>
        bool IsValidIdentifierChar(char ch) {
            return ch == '_' || (_AllowMinusForName && ch == '-') || Char.IsLetterOrDigit(ch);
        }

        /// <summary>
        /// Scans left for the nearest delimiter (a character IsValidIdentifierChar rejects) and
        /// returns its index. The result is textLine.Length when lastPosition is at or past the
        /// end, and -1 when every character down to index 0 is an identifier character. A delimiter
        /// at lastPosition moves the start one place left. In "{StaticResource Br}" with
        /// lastPosition 18 on the '}', the scan starts at 17 and returns 15, the space before "Br".
        /// </summary>
        int GetLastDelimiterIndex(string textLine, int lastPosition) {
            if(lastPosition >= textLine.Length)
                return textLine.Length;

            if(lastPosition > 0 && !IsValidIdentifierChar(textLine[lastPosition])) {
                if(IsValidIdentifierChar(textLine[lastPosition--]))
                    lastPosition--;
            }

            int index = lastPosition;
            while(index >= 0) {
                if(!IsValidIdentifierChar(textLine[index]))
                    return index;
                index--;
                lastPosition--;
            }
            return lastPosition;
        }

        /// <summary>
        /// Mirror scan to the right, returning the first delimiter index from the start point, or
        /// textLine.Length when the word runs to the end. The start shifts left over a delimiter
        /// exactly as in GetLastDelimiterIndex, so for "{StaticResource Br}" with lastPosition 18
        /// the scan begins on 'r' and returns 18.
        /// </summary>
        int GetNextDelimiterIndex(string textLine, int lastPosition) {
            if(lastPosition >= textLine.Length)
                return textLine.Length;

            if(lastPosition > 0 && !IsValidIdentifierChar(textLine[lastPosition])) {
                if(IsValidIdentifierChar(textLine[lastPosition--]))
                    lastPosition--;
            }

            int index = lastPosition;
            while(index < textLine.Length) {
                if(!IsValidIdentifierChar(textLine[index]))
                    return index;
                index++;
                lastPosition++;
            }
            return lastPosition;
        }

        /// <summary>
        /// Exact, case-sensitive name match; a null or empty name never matches.
        /// </summary>
        bool CompletionExist(IEnumerable<CompletionItem> completionItems, string name) {
            if(String.IsNullOrEmpty(name))
                return false;

            foreach(CompletionItem item in completionItems)
                if(item.Name == name)
                    return true;
            return false;
        }

        /// <summary>
        /// Keeps any range the host already set; otherwise it rebuilds one on the caret line from
        /// the word around the caret. If the word from its start to the next delimiter is a known
        /// completion, the whole word is replaced. Otherwise the range runs from the word start to
        /// the caret, or is empty at the caret. The +1 correction turns zero-based string indexes
        /// into range columns. For "{StaticResource Br}" with the caret at offset 19, start is 16,
        /// end is 18 and the prefix is "Br", giving columns 17 to 19.
        /// </summary>
        SourceRange GetApplicableRange(SourceRange currentRange, IEnumerable<CompletionItem> completionItems, TextDocument document, SourcePoint caret) {
            if(!currentRange.IsEmpty)
                return currentRange;

            int correction = 1;
            if(document == null || caret.IsEmpty)
                return SourceRange.Empty;

            int lastPosition = caret.Offset - 1; // -1 because caret include one preceeding symbol to trigger completion window
            string line = document.GetLine(caret.Line);

            int start = GetLastDelimiterIndex(line, lastPosition);
            int end = GetNextDelimiterIndex(line, lastPosition);
            // A start of -1, which occurs when the word reaches column zero, leaves the range
            // empty.
            if(start < 0 || end < 0)
                return SourceRange.Empty;

            // Moves from the delimiter onto the word's first character.
            start++;
            string prefix = start < line.Length ? line.Substring(start, lastPosition - start) : String.Empty;
            // The postfix is taken only when the next delimiter lies beyond lastPosition; joined
            // with the prefix, it forms the word checked against the list.
            string postfix = end > lastPosition ? line.Substring(lastPosition, end - lastPosition) : String.Empty;
            if(CompletionExist(completionItems, prefix + postfix))
                return new SourceRange(caret.Line, start + correction, caret.Line, end + correction);
            if(start < caret.Offset - 1)
                return new SourceRange(caret.Line, start + correction, caret.Line, caret.Offset);
            return new SourceRange(caret, caret);
        }
        #endregion

        #region XName and Property/Value Providers
        /// <summary>
        /// Walks the parent list from its last entry toward its first. It returns the first
        /// HtmlElement declared as ControlTemplate, DataTemplate or Style, or null when there is
        /// none or activeElement is null.
        /// </summary>
        LanguageElement GetParentTemplate(LanguageElement activeElement) {
            if (activeElement == null)
                return null;
            List<IElement> parents = SourceModelUtils.GetParents(activeElement);
            for (int i = parents.Count - 1; i >= 0; i--) {
                HtmlElement htmlElement = parents[i] as HtmlElement;
                if (htmlElement != null) {
                    ITypeElement decl = htmlElement.GetDeclaration(false) as ITypeElement;
                    if (decl != null &&
                        (decl.FullName == "System.Windows.Controls.ControlTemplate" ||
                        decl.FullName == "System.Windows.DataTemplate" ||
                        decl.FullName == "System.Windows.Style"))
                    {
                        return htmlElement;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Finds the template enclosing a field's declaration by taking the element at the start of
        /// the field's name in the same file. A null active template short-circuits to null, so
        /// this lookup happens only when the caret is itself inside a template.
        /// </summary>
        LanguageElement GetParentTemplate(LanguageElement activeParentTemplate, IBaseVariable field) {
            if (activeParentTemplate == null)
                return null;
            LanguageElement parent = activeParentTemplate.FileNode.GetChildAt(field.FirstNameRange.Start);
            return GetParentTemplate(parent);
        }

        /// <summary>
        /// Decides whether an x:Name field is in scope at the caret. Because the overload above
        /// skips the lookup when activeParentTemplate is null, a caret outside any template accepts
        /// every field. Inside a template, a field is accepted when it is outside any template, in
        /// the same template or in an enclosing one. It is rejected when its template is nested
        /// within the caret's, and unrelated templates fall through to true.
        /// </summary>
        bool CheckXamlXNameContext(LanguageElement activeParentTemplate, IBaseVariable field) {
            LanguageElement parent = GetParentTemplate(activeParentTemplate, field);
            if (activeParentTemplate == null && parent == null)
                return true;

            if (activeParentTemplate != null && parent == null)
                return true;
            if (activeParentTemplate == null && parent != null)
                return false;

            if(activeParentTemplate == parent)
                return true;
            if (activeParentTemplate.IsParentedBy(parent))
                return true;
            if (parent.IsParentedBy(activeParentTemplate))
                return false;

            return true;
        }

        /// <summary>
        /// Dependency members, properties and events are kept unless private, or non-public and not
        /// visible from the project's imports. Fields flagged as markup tags become x:Name items,
        /// filtered by template scope, with "_contentLoaded" excluded. Methods and enum members get
        /// their own icons, but a method has no continue, so it also goes through the enum test.
        /// Other elements are dropped, and the result is sorted by name.
        /// </summary>
        IEnumerable<CompletionItem> PrepareCompletions(LanguageElement activeElement, IEnumerable<IElement> elements) {
            List<CompletionItem> completionItems = new List<CompletionItem>();
            LanguageElement parentTemplate = null;
            foreach (IElement element in elements) {
                if (element is IDependencyMember || element is IPropertyElement || element is IEventElement) {
                    IMemberElement member = element as IMemberElement;
                    if (member != null && member.Visibility == MemberVisibility.Private)
                        continue;
                    if (member != null && member.Visibility != MemberVisibility.Public && !SourceTreeResolver.IsVisibleFromImports(activeElement.Project, member))
                        continue;

                    // Dependency members are listed under the name they were registered with, not
                    // their declared member name.
                    string name = element is IDependencyMember ? ((IDependencyMember)element).RegisteredName : element.Name;
                    completionItems.Add(new CompletionItem {
                        Name = name,
                        Element = element,
                        IconIndex = I_Property
                    });
                    continue;
                }

                IBaseVariable field = element as IBaseVariable;
                if (field != null && field.IsAspxTag && field.Name != "_contentLoaded") {
                    // The caret's template is looked up on the first x:Name field and reused once
                    // found; a null result is looked up again for the next field.
                    parentTemplate = parentTemplate != null ? parentTemplate : GetParentTemplate(activeElement);
                    if (CheckXamlXNameContext(parentTemplate, field))
                        completionItems.Add(new CompletionItem {
                            Name = field.Name,
                            Element = element,
                            IconIndex = I_XName
                        });
                    continue;
                }

                if (element is IMethodElement) {
                    completionItems.Add(new CompletionItem {
                        Name = element.Name,
                        Element = element,
                        IconIndex = I_Method
                    });
                }

                if (element.ParentType.ElementType == LanguageElementType.EnumType) {
                    completionItems.Add(new CompletionItem {
                        Name = element.Name,
                        Element = element,
                        IconIndex = I_Value
                    });
                }
            }
            // String.Compare orders names by the current culture.
            completionItems.Sort((x, y) => {
                return String.Compare(x.Name, y.Name);
            });
            return completionItems;
        }

        /// <summary>
        /// Returns false to suppress completions and true to let them proceed. It acts only on
        /// Binding entities with initializers, and a control's object initializer replaces the
        /// markup extension's initializers. The first Path initializer whose value ends before the
        /// caret decides: completion continues only if that value ends one column before the caret
        /// and CheckCharAt finds '.' or '='. In that case the value becomes bingingArgument and
        /// resolveBindingPathContext is set, so members of the value's type are listed; any other
        /// position of that Path vetoes.
        /// </summary>
        bool CheckBindingInitializersLocation(IElement activeSnapshotElement, XamlEntityResolvigResult resolvingResult, TextDocument document, SourcePoint caret, ref bool resolveBindingPathContext, ref IElement bingingArgument) {
            if (activeSnapshotElement == null || resolvingResult == null)
                return false;

            IExpressionCollection initializers = null;
            if (resolvingResult.MarkupExpression != null)
                initializers = resolvingResult.MarkupExpression.Initializers;
            if (resolvingResult.ControlCreation != null && resolvingResult.ControlCreation.ObjectInitializer != null)
                initializers = resolvingResult.ControlCreation.ObjectInitializer.Initializers;
            if (initializers != null && resolvingResult.IsBinding()) {
                foreach (IElement initializer in initializers) {
                    IElement leftSide = XamlResolvingHelper.GetXamlPropertyInitializerLeftSide(initializer);
                    if (leftSide != null && leftSide.Name == "Path") {
                        IElement rightSide = XamlResolvingHelper.GetXamlPropertyInitializerRightSide(initializer);
                        // Uses the initializer itself when the right side is missing, and its name
                        // range when the full range is empty.
                        SourceRange range = SourceModelUtils.GetFullRange(rightSide ?? initializer);
                        if (range.IsEmpty)
                            range = initializer.FirstNameRange;

                        if (range.EndsBefore(caret.Line, caret.Offset)) {
                            if (CheckCharAt('.', document, caret) || CheckCharAt('=', document, caret)) {
                                if (range.End.Offset == caret.Offset - 1) {
                                    bingingArgument = rightSide;
                                    resolveBindingPathContext = true;
                                    return true;
                                }
                            }
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Tests the character at index Offset - 2 of the point's line, so a caret at offset 10
        /// checks line[8]. It returns false when the document is missing, the line is empty or the
        /// index falls outside it.
        /// </summary>
        bool CheckCharAt(char ch, TextDocument document, SourcePoint point) {
            if (document == null)
                return false;
            string activeLine = document.GetLine(point.Line);
            if (string.IsNullOrEmpty(activeLine))
                return false;
            int indexCharAt = point.Offset - 2;
            if (indexCharAt < 0 || indexCharAt >= activeLine.Length)
                return false;
            return activeLine[indexCharAt] == ch;
        }

        /// <summary>
        /// Positional-argument counterpart of CheckBindingInitializersLocation. For a Binding, the
        /// first argument ending before the caret decides: binding-path resolution is enabled only
        /// when it ends one column before the caret and CheckCharAt finds '.', as after "{Binding
        /// Foo.", and otherwise the result is false. Non-Binding contexts return true.
        /// </summary>
        bool CheckBindingArgumentsLocation(IElement activeSnapshotElement, XamlEntityResolvigResult resolvingResult, TextDocument document, SourcePoint caret, ref bool resolveBindingPathContext, ref IElement bingingArgument) {
            if (activeSnapshotElement == null || resolvingResult == null)
                return false;

            IMarkupExtensionExpression binding = activeSnapshotElement as IMarkupExtensionExpression;
            if (binding != null && resolvingResult.IsBinding()) {
                foreach (IElement argument in binding.Args) {
                    SourceRange range = argument.FirstNameRange;
                    if (range.EndsBefore(caret.Line, caret.Offset)) {
                        if (CheckCharAt('.', document, caret) && range.End.Offset == caret.Offset - 1) {
                            bingingArgument = argument;
                            resolveBindingPathContext = true;
                            return true;
                        }
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Lists the properties of the type behind a binding path segment: the member type of a
        /// dependency property, or the type of an ordinary property, filtered by the context
        /// helper. Anything else yields null, and the caller then falls back to general context
        /// resolution.
        /// </summary>
        IEnumerable<IElement> ResolveBindingPathContext(IElement bingingArgument, XamlContextHelper contextHelper) {
            IElement bindingArgumentDeclaration = bingingArgument.GetDeclaration(false);
            IDependencyPropertyElement dependencyPropertyArgument = bindingArgumentDeclaration as IDependencyPropertyElement;
            if (dependencyPropertyArgument != null && dependencyPropertyArgument.MemberType != null) {
                IEnumerable<IElement> dependencies = contextHelper.GetDependencyMemberEnumerator(dependencyPropertyArgument.MemberType.GetDeclaration() as ITypeElement);
                dependencies = contextHelper.FilterProperties(dependencies);
                return dependencies;
            }
            IPropertyElement propertyElement = bindingArgumentDeclaration as IPropertyElement;
            if (propertyElement != null && propertyElement.Type != null) {
                IEnumerable<IElement> dependencies = contextHelper.GetDependencyMemberEnumerator(propertyElement.Type.GetDeclaration() as ITypeElement);
                dependencies = contextHelper.FilterProperties(dependencies);
                return dependencies;
            }
            return null;
        }

        /// <summary>
        /// Runs the argument check before the initializer check, and either can veto with null. A
        /// detected binding path supplies its member list; otherwise the helper resolves the
        /// context of the binding argument, or of the caret element when no argument was chosen. A
        /// null result means no completions, which is exactly what CheckAvailability tests.
        /// </summary>
        IEnumerable<IElement> GetPropertyOrValueContext(LanguageElement activeElement, TextDocument document, SourcePoint caret) {
            IElement activeSnapshotElement;
            SourceTreeResolver resolver = ParserServices.SourceTreeResolver as SourceTreeResolver;
            XamlEntityResolvigResult resolvingResult = XamlResolvingHelper.ResolveParentXamlEntity(resolver, activeElement, caret, out activeSnapshotElement);

            IElement bingingArgument = null;
            bool resolveBindingPathContext = false;
            if (!CheckBindingArgumentsLocation(activeSnapshotElement, resolvingResult, document, caret, ref resolveBindingPathContext, ref bingingArgument))
                return null;

            if (!CheckBindingInitializersLocation(activeSnapshotElement, resolvingResult, document, caret, ref resolveBindingPathContext, ref bingingArgument))
                return null;

            IEnumerable<IElement> elements = null;
            XamlContextHelper contextHelper = new XamlContextHelper(resolver);
            if (resolveBindingPathContext)
                elements = ResolveBindingPathContext(bingingArgument, contextHelper);
            if(elements == null)
                elements = contextHelper.ResolveContext(bingingArgument ?? activeSnapshotElement, resolvingResult);
            return elements;
        }

        /// <summary>
        /// Reads the host-version option that decides whether the filled set becomes the selected
        /// one; any version not matched by the first two checks uses the last option.
        /// </summary>
        bool NeedActivateCompletionSet() {
            VisualStudioVersion visualStudioVersion = CodeRush.VSSettings.VisualStudioVersion;
            if (visualStudioVersion == VisualStudioVersion.VS2010)
                return CodeRush.Intellisense.Options.ActivateDxTabInXAMLforVS2010;
            if (visualStudioVersion == VisualStudioVersion.VS2012)
                return CodeRush.Intellisense.Options.ActivateDxTabInXAMLforVS2012;
            return CodeRush.Intellisense.Options.ActivateDxTabInXAMLforVS2013andLater;
        }

        #endregion

        #region MarkupExtensionCompletion Provider
        /// <summary>
        /// Accepts the caret when it is on the markup extension itself, on a reference that is one
        /// of its entity arguments, or on a reference forming the left side of one of its
        /// initializers. The result is false when no markup extension was resolved.
        /// </summary>
        bool CheckActiveElementLocation(IElement activeSnapshotElement, XamlEntityResolvigResult resolvingResult) {
            IMarkupExtensionExpression markupExpression = resolvingResult.MarkupExpression;
            if (markupExpression == null)
                return false;

            if (activeSnapshotElement == markupExpression) // e.g. just typed '{' char
                return true;

            IReferenceExpression reference = activeSnapshotElement as IReferenceExpression;
            if (reference != null && XamlResolvingHelper.IsXamlEntityArgument(markupExpression, reference))
                return true;

            if (markupExpression.Initializers != null)
                foreach (IElement initializer in markupExpression.Initializers)
                    if (XamlResolvingHelper.IsXamlPropertyInitializerLeftSide(initializer, reference))
                        return true;

            return false;
        }

        /// <summary>
        /// Lazily yields the entity type's public properties and its dependency properties; a
        /// member matching both tests is yielded once per test. As an iterator, the result is never
        /// null, even when no members qualify.
        /// </summary>
        IEnumerable<IElement> GetActiveMarkupExtensionContext(XamlEntityResolvigResult resolvingResult) {
            foreach (IMemberElement entityTypeMember in resolvingResult.EntityType.Members) {
                var property = entityTypeMember as IPropertyElement;
                if (property != null && property.Visibility == MemberVisibility.Public) {
                    yield return property;
                }
                if (entityTypeMember is IDependencyPropertyElement) {
                    yield return entityTypeMember;
                    continue;
                }
            }
        }

        /// <summary>
        /// Null is returned when nothing resolves, when the caret is not at an argument or property
        /// name, or when '.' was just typed on the extension itself. It is also null when '-' was
        /// just typed while minus is allowed, or when the entity type is unknown. A non-null result
        /// only means these checks passed; the sequence may still be empty.
        /// </summary>
        IEnumerable<IElement> GetActiveMarkupExtensionContext(LanguageElement activeElement, SourcePoint caret, out IElement activeSnapshotElement, out XamlEntityResolvigResult resolvingResult) {
            SourceTreeResolver resolver = ParserServices.SourceTreeResolver as SourceTreeResolver;
            resolvingResult = XamlResolvingHelper.ResolveParentXamlEntity(resolver, activeElement, caret, out activeSnapshotElement);
            if (resolvingResult == null || activeSnapshotElement == null)
                return null;
            if (resolvingResult.IsStaticResource() || resolvingResult.IsDynamicResource())
                _AllowMinusForName = true;

            if (!CheckActiveElementLocation(activeSnapshotElement, resolvingResult))
                return null;

            if (activeSnapshotElement is IMarkupExtensionExpression && CheckCharAt('.', activeElement.Document as TextDocument, caret))
                return null;
            if (_AllowMinusForName && CheckCharAt('-', activeElement.Document as TextDocument, caret))
                return null;

            if (resolvingResult.EntityType == null)
                return null;

            return GetActiveMarkupExtensionContext(resolvingResult);
        }

        /// <summary>
        /// Acts only on completions created by the value and markup-extension providers. The
        /// document is reparsed so that later completion sees the inserted text. After a
        /// markup-extension property, whose text ends in '=', command 107 of the standard command
        /// set is also executed.
        /// </summary>
        void ehIntellisenseCompletionCommit(IntellisenseCompletionCommitEventArgs ea) {
            if (ea.Completion.CompletionType != STR_XamlValues && ea.Completion.CompletionType != STR_XamlMarkupExtProps)
                return;

            TextDocument document = ea.FileNode != null ? ea.FileNode.Document as TextDocument : null;
            if (document == null)
                return;
            document.ParseIfTextChanged();

            if (ea.Completion.CompletionType == STR_XamlMarkupExtProps)
                CodeRush.Command.Execute(VisualStudioCommands.CMDSETID_StandardCommandSet2K, 107);
        }
        #endregion

        #region ResourceKey Provider handlers
        /// <summary>
        /// Claims only the "XAML" language id.
        /// </summary>
        void icpXamlResources_LanguageSupported(LanguageSupportedEventArgs ea) {
            ea.Handled = ea.LanguageID == "XAML";
        }

        /// <summary>
        /// Availability is computed only for WPF projects or XAML files, and not when the caret
        /// sits exactly at the end of a processing instruction. On every early return, Available is
        /// left as it was.
        /// </summary>
        void icpXamlResources_CheckAvailability(object sender, CheckCompletionProviderAvailabilityEventArgs ea) {
            _AllowMinusForName = true;
            TextView textView = ea.TextView;
            LanguageElement activeElement = ea.ActiveElement;
            SourcePoint caret = ea.Caret;
            SourceFile sourceFile = ea.FileNode as SourceFile;
            if (textView == null || activeElement == null || caret.IsEmpty || sourceFile == null)
                return;
            if (activeElement.ElementType == LanguageElementType.ProcessingInstruction && activeElement.Range.End == caret)
                return;

            if (IsWPFProject(activeElement.Project) || SourceModelUtils.IsXamlFile(sourceFile))
                ea.Available = CheckResourceKeyContext(activeElement, caret);
        }

        /// <summary>
        /// Adds each filtered key with a fixed description. If the shared set then exists, its
        /// replace range is rebuilt around the caret and the set may be selected. Nothing happens
        /// when no keys are reachable.
        /// </summary>
        void icpXamlResources_CollectCompletions(object sender, IntellisenseCollectingCompletionsEventArgs ea) {
            _AllowMinusForName = true;
            string setName = STR_DxCompletionSet;
            LanguageElement activeElement = ea.ActiveElement;
            SourcePoint caret = ea.Caret;
            IList<CompletionItem> completionItems = GetXamlResourceKeys(activeElement);
            if (completionItems == null)
                return;

            foreach (CompletionItem item in completionItems)
                ea.AddCompletionIfNotExist(setName, new Completion(item.Name) {
                    Description = "Available Resource Key",
                    IconSource = Images16x16.Images[item.IconIndex]
                });

            CompletionSet set;
            if (!ea.CompletionSets.TryGetValue(setName, out set) || set == null)
                return;

            SourceRange currentApplicableRange = set.ApplicableTo;
            set.ApplicableTo = GetApplicableRange(currentApplicableRange, completionItems, activeElement.Document as TextDocument, caret);
            if(NeedActivateCompletionSet())
                ea.SelectedCompletionSet = set;
        }
        #endregion

        #region Property and Value Providers handlers
        void icpXamlValues_LanguageSupported(LanguageSupportedEventArgs ea) {
            ea.Handled = ea.LanguageID == "XAML";
        }

        /// <summary>
        /// Uses the same gating as the resource provider, but availability is whether
        /// GetPropertyOrValueContext resolves a non-null context. The document is taken before the
        /// null checks and is null when activeElement is null.
        /// </summary>
        void icpXamlValues_CheckAvailability(object sender, CheckCompletionProviderAvailabilityEventArgs ea) {
            _AllowMinusForName = false;
            TextView textView = ea.TextView;
            LanguageElement activeElement = ea.ActiveElement;
            SourcePoint caret = ea.Caret;
            SourceFile sourceFile = ea.FileNode as SourceFile;
            TextDocument document = activeElement != null ? activeElement.Document as TextDocument : null;
            if (textView == null || activeElement == null || caret.IsEmpty || sourceFile == null)
                return;
            if (activeElement.ElementType == LanguageElementType.ProcessingInstruction && activeElement.Range.End == caret)
                return;

            if (IsWPFProject(activeElement.Project) || SourceModelUtils.IsXamlFile(sourceFile))
                ea.Available = GetPropertyOrValueContext(activeElement, document, caret) != null;
        }

        /// <summary>
        /// Repeats the context resolution done in CheckAvailability and converts the elements
        /// through PrepareCompletions. Each completion is tagged XamlValues so the commit handler
        /// reparses after insertion.
        /// </summary>
        void icpXamlValues_CollectCompletions(object sender, IntellisenseCollectingCompletionsEventArgs ea) {
            _AllowMinusForName = false;
            string setName = STR_DxCompletionSet;
            LanguageElement activeElement = ea.ActiveElement;
            SourcePoint caret = ea.Caret;
            IEnumerable<IElement> elements = GetPropertyOrValueContext(activeElement, activeElement.Document as TextDocument, caret);
            if (elements == null)
                return;

            IEnumerable<CompletionItem> completionItems = PrepareCompletions(activeElement, elements);
            foreach (CompletionItem item in completionItems)
                ea.AddCompletionIfNotExist(setName, new Completion(item.Name) {
                    Description = item.Name,
                    IconSource = Images16x16.Images[item.IconIndex],
                    CompletionType = STR_XamlValues,
                });

            CompletionSet set;
            if (!ea.CompletionSets.TryGetValue(setName, out set) || set == null)
                return;

            SourceRange currentApplicableRange = set.ApplicableTo;
            set.ApplicableTo = GetApplicableRange(currentApplicableRange, completionItems, activeElement.Document as TextDocument, caret);
            if (NeedActivateCompletionSet())
                ea.SelectedCompletionSet = set;
        }
        #endregion

        #region MarkupExtensionProps Provider handlers
        void icpXamlMarkupExtProps_LanguageSupported(LanguageSupportedEventArgs ea) {
            ea.Handled = ea.LanguageID == "XAML";
        }

        /// <summary>
        /// Unlike the other two providers, this one makes no processing-instruction test;
        /// availability rests only on GetActiveMarkupExtensionContext returning non-null.
        /// </summary>
        void icpXamlMarkupExtProps_CheckAvailability(object sender, CheckCompletionProviderAvailabilityEventArgs ea) {
            _AllowMinusForName = false;
            TextView textView = ea.TextView;
            LanguageElement activeElement = ea.ActiveElement;
            SourcePoint caret = ea.Caret;
            SourceFile sourceFile = ea.FileNode as SourceFile;
            if (textView == null || activeElement == null || caret.IsEmpty || sourceFile == null)
                return;

            if (IsWPFProject(activeElement.Project) || SourceModelUtils.IsXamlFile(sourceFile)) {
                IElement activeSnapshotElement;
                XamlEntityResolvigResult resolvingResult;
                ea.Available = 
                    GetActiveMarkupExtensionContext(activeElement, caret, out activeSnapshotElement, out resolvingResult) != null;
            }
        }

        /// <summary>
        /// Each completion inserts "Name=" but displays only the name, with the element's root
        /// namespace as its description. It is tagged so the commit handler reparses and runs its
        /// follow-up command. The set is not selected when the resolved extension is x:Type.
        /// </summary>
        void icpXamlMarkupExtProps_CollectCompletions(object sender, IntellisenseCollectingCompletionsEventArgs ea) {
            _AllowMinusForName = false;
            string setName = STR_DxCompletionSet;
            LanguageElement activeElement = ea.ActiveElement;
            SourcePoint caret = ea.Caret;

            IElement activeSnapshotElement;
            XamlEntityResolvigResult resolvingResult;
            IEnumerable<IElement> elements =
                GetActiveMarkupExtensionContext(activeElement, caret, out activeSnapshotElement, out resolvingResult);
            if (elements == null)
                return;

            IEnumerable<CompletionItem> completionItems = PrepareCompletions(activeElement, elements);
            foreach (CompletionItem item in completionItems)
                ea.AddCompletionIfNotExist(setName, new Completion(item.Name + "=") {
                    DisplayText = item.Name,
                    Description = item.Element.RootNamespaceFullName,
                    IconSource = Images16x16.Images[item.IconIndex],
                    CompletionType = STR_XamlMarkupExtProps,
                });

            CompletionSet set;
            if (!ea.CompletionSets.TryGetValue(setName, out set) || set == null)
                return;

            SourceRange currentApplicableRange = set.ApplicableTo;
            set.ApplicableTo = GetApplicableRange(currentApplicableRange, completionItems, activeElement.Document as TextDocument, caret);
            if (NeedActivateCompletionSet() && !resolvingResult.IsXType())
                ea.SelectedCompletionSet = set;
        }
        #endregion

        /// <summary>
        /// Builds the three providers and their event wiring as the plug-in is constructed.
        /// </summary>
        public XamlIntellisensePlugin() {
            InitializeComponent();
        }

        /// <summary>
        /// Disposes the component container only on explicit disposal and only when it exists.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if(disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        IContainer components;
        /// <summary>
        /// Provider instances created in InitializeComponent and configured there with Register set
        /// to true.
        /// </summary>
        IntellisenseCompletionProvider icpXamlResources;
        IntellisenseCompletionProvider icpXamlValues;
        IntellisenseCompletionProvider icpXamlMarkupExtProps;

        /// <summary>
        /// Creates the three providers and gives each a description, a provider name, Register =
        /// true and its LanguageSupported, CheckAvailability and CollectCompletions handlers. All
        /// of this runs between BeginInit and EndInit calls on the image list, the providers and
        /// the plug-in itself.
        /// </summary>
        void InitializeComponent() {
            this.icpXamlResources = new DevExpress.CodeRush.Core.IntellisenseCompletionProvider();
            this.icpXamlValues = new DevExpress.CodeRush.Core.IntellisenseCompletionProvider();
            this.icpXamlMarkupExtProps = new DevExpress.CodeRush.Core.IntellisenseCompletionProvider();
            ((ISupportInitialize)(this.Images16x16)).BeginInit();
            ((ISupportInitialize)(this.icpXamlResources)).BeginInit();
            ((ISupportInitialize)(this.icpXamlValues)).BeginInit();
            ((ISupportInitialize)(this.icpXamlMarkupExtProps)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();
            // 
            // icpXamlResources
            // 
            this.icpXamlResources.Description = "Collects completions for StaticResource and DynamicResource Keys";
            this.icpXamlResources.ProviderName = "Xaml Resources";
            this.icpXamlResources.Register = true;
            this.icpXamlResources.LanguageSupported += new LanguageSupportedEventHandler(this.icpXamlResources_LanguageSupported);
            this.icpXamlResources.CheckAvailability += new CheckCompletionProviderAvailabilityEventHandler(this.icpXamlResources_CheckAvailability);
            this.icpXamlResources.CollectCompletions += new CollectCompletionsEventHandler(this.icpXamlResources_CollectCompletions);
            // 
            // icpXamlValues
            // 
            this.icpXamlValues.Description = "Collects completions for Xaml property values";
            this.icpXamlValues.ProviderName = "Xaml Values";
            this.icpXamlValues.Register = true;
            this.icpXamlValues.LanguageSupported += new LanguageSupportedEventHandler(this.icpXamlValues_LanguageSupported);
            this.icpXamlValues.CheckAvailability += new CheckCompletionProviderAvailabilityEventHandler(this.icpXamlValues_CheckAvailability);
            this.icpXamlValues.CollectCompletions += new CollectCompletionsEventHandler(this.icpXamlValues_CollectCompletions);
            // 
            // icpXamlMarkupExtProps
            // 
            this.icpXamlMarkupExtProps.Description = "Collects completions for active xaml markup extension";
            this.icpXamlMarkupExtProps.ProviderName = "Xaml Markup Extension Properties";
            this.icpXamlMarkupExtProps.Register = true;
            this.icpXamlMarkupExtProps.LanguageSupported += new LanguageSupportedEventHandler(this.icpXamlMarkupExtProps_LanguageSupported);
            this.icpXamlMarkupExtProps.CheckAvailability += new CheckCompletionProviderAvailabilityEventHandler(this.icpXamlMarkupExtProps_CheckAvailability);
            this.icpXamlMarkupExtProps.CollectCompletions += new CollectCompletionsEventHandler(this.icpXamlMarkupExtProps_CollectCompletions);
            ((ISupportInitialize)(this.Images16x16)).EndInit();
            ((ISupportInitialize)(this.icpXamlResources)).EndInit();
            ((ISupportInitialize)(this.icpXamlValues)).EndInit();
            ((ISupportInitialize)(this.icpXamlMarkupExtProps)).EndInit();
            ((ISupportInitialize)(this)).EndInit();

        }
    }
}
