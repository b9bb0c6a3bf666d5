/*
 * Collects the text changes that turn a method into a property, one target element at a time, as a
 * CodeRush format instruction. CollectChangesForTarget sends method declarations to one of two
 * paths. The first replaces the method with generated property text. The second deletes the method
 * and adds a getter or setter to a property that already exists, also adjusting Visual Basic
 * ReadOnly/WriteOnly modifiers and visibility. Call sites become either an assignment to the
 * property or a read of it. The _NewVarDeclarationScopes table is shared across calls on one
 * instance, so only the first read-style call statement in a method or accessor declares
 * "unusedVar"; later ones assign to it.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using CR = DevExpress.CodeRush.Core.CodeRush;

namespace Refactor_MethodToProperty {
    /// <summary>
    /// Instances carry state between CollectChangesForTarget calls, so the scope table fills up as
    /// call sites in the same method or accessor are processed on one instance.
    /// </summary>
    public class MethodToPropertyInstruction : DevExpress.CodeRush.Core.Replacement.FormatInstruction {
        /// <summary>
        /// When true, the method is merged into an existing property instead of becoming a new one,
        /// and ProcessNewName never wraps names in link tags.
        /// </summary>
        private bool _AddToExistProperty;
        /// <summary>
        /// Compared case-sensitively with each element's simple name; only an exact match is
        /// renamed to _NewName.
        /// </summary>
        private string _OldName;
        private string _NewName;
        /// <summary>
        /// Keyed and valued by the parent method or accessor of a call statement. A present key
        /// means "unusedVar" is already declared there, so later calls emit an assignment rather
        /// than a second declaration.
        /// </summary>
        Hashtable _NewVarDeclarationScopes = new Hashtable();

        /// <summary>
        /// forPreview is read back through ForPreview in ProcessNewName, where a preview suppresses
        /// link tags.
        /// </summary>
        public MethodToPropertyInstruction(bool forPreview, string oldName, string newName, bool addToExistProperty)
            : base(forPreview, true) {
            _OldName = oldName;
            _NewName = newName;
            _AddToExistProperty = addToExistProperty;
        }
        /// <summary>
        /// Finds where a Basic ReadOnly/WriteOnly keyword is inserted, trying four places in order:
        /// one column past the end of the visibility modifier, then the start of the
        /// virtual/override/abstract modifier, then the start of Overloads, then the start of the
        /// name. Returns Empty for a null property.
        /// </summary>
        SourcePoint GetPropertyAccessPoint(Property prop) {
            if(prop == null)
                return SourcePoint.Empty;
            if(!prop.VisibilityRange.IsEmpty)
                return new SourcePoint(prop.VisibilityRange.End.Line, prop.VisibilityRange.End.Offset + 1);
            else if(!prop.VirtualOverrideAbstractRange.IsEmpty)
                return prop.VirtualOverrideAbstractRange.Start;
            else if(!prop.OverloadsRange.IsEmpty)
                return prop.OverloadsRange.Start;
            return prop.NameRange.Start;
        }
        /// <summary>
        /// A new getter is placed at the start of an existing setter, and a new setter at the end
        /// of an existing getter. With no opposite accessor, the point is the logical start of the
        /// property body; Empty means there is nowhere to insert.
        /// </summary>
        SourcePoint GetAccessorInsertionPoint(Property prop, bool isGetter) {
            if(prop == null)
                return SourcePoint.Empty;
            if(isGetter) {
                if(prop.Setter != null)
                    return prop.Setter.Range.Start;
            } else {
                if(prop.Getter != null)
                    return prop.Getter.Range.End;
            }
            if(!prop.BlockCodeRange.IsEmpty)
                return prop.BlockCodeRange.LogicalRange.Start;
            return SourcePoint.Empty;
        }

        /// <summary>
        /// Widens a property's access to match the method being merged into it. Nothing happens
        /// unless the method-versus-property visibility comparison is positive, or in languages
        /// with prototypes and implementations.
        /// </summary>
        void AddPropertyVisibilityChange(FileChangeCollection changes, Method method, Property prop) {
            if(changes == null || method == null || prop == null)
                return;

            if(Utils.CompareVisibilities(method.Visibility, prop.Visibility) <= 0)
                return;
            if(CodeRush.Language.SupportsPrototypesAndImplementations())
                return;
            // Overwrites the property's visibility keyword in place with the method's keyword; a
            // property without an explicit modifier is left unchanged here.
            if(!prop.VisibilityRange.IsEmpty) {
                string visibility = string.Empty;
                CodeRush.Language.GetVisibility(method.Visibility, out visibility);
                FileChange change = new FileChange(prop.FileNode.FilePath, prop.VisibilityRange, visibility);
                changes.Add(change);
                this.AddFormatRange(prop.FileNode.FilePath, prop.VisibilityRange);
            }
            PropertyAccessor accessor = prop.Setter;
            if(accessor == null)
                accessor = prop.Getter;
            // prop.Visibility still holds the property's old access, because the change above is
            // only queued. Prefixing the setter, or else the getter, with that old keyword keeps
            // the existing accessor at its previous access while the property itself widens.
            if(accessor != null && accessor.Visibility == MemberVisibility.None && !prop.VisibilityRange.IsEmpty) {
                string visibility = string.Empty;
                CodeRush.Language.GetVisibility(prop.Visibility, out visibility);
                SourceRange changeRange = new SourceRange(accessor.Range.Start, accessor.Range.Start);
                FileChange change = new FileChange(accessor.FileNode.FilePath, changeRange, visibility + " ");
                changes.Add(change);
            }
        }

        /// <summary>
        /// Deletes the method's full block cut range by replacing it with empty text; no format
        /// range is registered for the removed code.
        /// </summary>
        void AddMethodDeletion(FileChangeCollection changes, Method method) {
            if(changes == null || method == null)
                return;

            string filePath = method.FileNode.FilePath;
            SourceRange deleteRange = method.GetFullBlockCutRange();
            FileChange change = new FileChange(filePath, deleteRange, string.Empty);
            changes.Add(change);
        }
        /// <summary>
        /// Applies only to Basic. Adding a getter deletes an existing WriteOnly modifier, or
        /// otherwise inserts "ReadOnly " at the property access point. Adding a setter mirrors this
        /// with ReadOnly and "WriteOnly ". Every change disables expansion handling and marks its
        /// range for formatting.
        /// </summary>
        void AddPropertyAccessChange(FileChangeCollection changes, Property prop, bool addGetter) {
            if(changes == null || prop == null)
                return;
            if(!CodeRush.Language.IsBasic)
                return;
            if(addGetter) {
                SourceRange accessRange = prop.WriteOnlyRange;
                if(!accessRange.IsEmpty) {
                    FileChange change = new FileChange(prop.FileNode.FilePath, prop.WriteOnlyRange, string.Empty);
                    change.Data = ExpansionHandling.None;
                    changes.Add(change);
                    this.AddFormatRange(prop.FileNode.FilePath, prop.WriteOnlyRange);
                } else {
                    SourcePoint accessPoint = GetPropertyAccessPoint(prop);
                    if(accessPoint.IsEmpty)
                        return;
                    SourceRange insertRange = new SourceRange(accessPoint, accessPoint);
                    FileChange change = new FileChange(prop.FileNode.FilePath, insertRange, "ReadOnly ");
                    change.Data = ExpansionHandling.None;
                    changes.Add(change);
                    this.AddFormatRange(prop.FileNode.FilePath, insertRange);
                }
            } else {
                if(!addGetter) {
                    SourceRange accessRange = prop.ReadOnlyRange;
                    if(!accessRange.IsEmpty) {
                        FileChange change = new FileChange(prop.FileNode.FilePath, prop.ReadOnlyRange, string.Empty);
                        change.Data = ExpansionHandling.None;
                        changes.Add(change);
                        this.AddFormatRange(prop.FileNode.FilePath, prop.ReadOnlyRange);
                    } else {
                        SourcePoint accessPoint = GetPropertyAccessPoint(prop);
                        if(accessPoint.IsEmpty)
                            return;
                        SourceRange insertRange = new SourceRange(accessPoint, accessPoint);
                        FileChange change = new FileChange(prop.FileNode.FilePath, insertRange, "WriteOnly ");
                        change.Data = ExpansionHandling.None;
                        changes.Add(change);
                        this.AddFormatRange(prop.FileNode.FilePath, insertRange);
                    }
                }
            }
        }
        /// <summary>
        /// An empty expansion makes the two-argument overload delete the member rather than replace
        /// it.
        /// </summary>
        void AddMemberReplacement(FileChangeCollection changes, Member member) {
            AddMemberReplacement(changes, member, string.Empty);
        }
        /// <summary>
        /// For deletion, the cut range includes all support elements and expansion handling is off.
        /// A non-empty expansion replaces only member.Range and asks for a terminator to be added.
        /// Both cases register their range for formatting.
        /// </summary>
        void AddMemberReplacement(FileChangeCollection changes, Member member, string newExpansion) {
            if(changes == null || member == null)
                return;
            FileChange change = null;
            if(CR.StrUtil.IsNullOrEmpty(newExpansion)) {
                SourceRange deleteRange = member.GetFullBlockCutRange(BlockElements.AllSupportElements);
                change = new FileChange(member.FileNode.FilePath, deleteRange, newExpansion);
                change.Data = ExpansionHandling.None;
                this.AddFormatRange(member.FileNode.FilePath, deleteRange);
            } else {
                SourceRange replaceRange = member.Range;
                change = new FileChange(member.FileNode.FilePath, replaceRange, newExpansion);
                change.Data = ExpansionHandling.AddTerminator;
                this.AddFormatRange(member.FileNode.FilePath, replaceRange);
            }
            changes.Add(change);
        }
        /// <summary>
        /// Builds the property reference that replaces a call. The method or call expression is
        /// first swapped for its qualifier. If that element has a non-null qualifier of its own,
        /// the result is a member access of newName on that qualifier, using the pointer operator
        /// when the element is a pointer reference. Otherwise the result is the bare name.
        /// </summary>
        Expression CallToElementReference(LanguageElement call, string newName) {
            Expression newElement = new ElementReferenceExpression(newName);
            if(call is MethodCall)
                call = ((MethodCall)call).Qualifier;
            else if(call is MethodCallExpression)
                call = ((MethodCallExpression)call).Qualifier;
            if(call is IHasQualifier) {
                Expression lastQualifier = ((IHasQualifier)call).Qualifier;
                if(lastQualifier != null) {
                    ElementBuilder builder = CR.Language.GetActiveElementBuilder();
                    MemberAccesOperatorType accType = MemberAccesOperatorType.Default;
                    if(call is PointerElementReference || call is PointerMethodReference)
                        accType = MemberAccesOperatorType.Pointer;
                    newElement = builder.BuildMemberAccessReference(lastQualifier, newName, accType);
                }
            }
            return newElement;
        }
        /// <summary>
        /// Produces the value assigned when a setter-style call becomes an assignment. It takes a
        /// clone of the first argument, unwrapping a named-argument initializer to its right side
        /// and a direction expression such as ref/out to its inner expression. It falls back to the
        /// language's null expression when the element is not a MethodCall or has no arguments.
        /// </summary>
        Expression CallToInitializer(LanguageElement call) {
            Expression result = DefaultValueGenerator.GetNullExpression();
            MethodCall mcall = call as MethodCall;
            if(mcall == null || mcall.ArgumentsCount == 0)
                return result;
            Expression arg = mcall.Arguments[0];
            if(arg is AttributeVariableInitializer)
                result = ((AttributeVariableInitializer)arg).RightSide.Clone() as Expression;
            else if(arg is ArgumentDirectionExpression)
                result = ((ArgumentDirectionExpression)arg).Expression.Clone() as Expression;
            else
                result = arg.Clone() as Expression;
            return result;
        }
        /// <summary>
        /// Replaces the whole call range with generated "Name = value" text. The trailing line
        /// terminator is stripped because the call's own terminator stays outside the replaced
        /// range.
        /// </summary>
        FileChange GetMethodCallToAssignmentChange(LanguageElement call) {
            if(call == null || call.FileNode == null)
                return null;
            string filePath = call.FileNode.FilePath;
            SourceRange replaceRange = call.Range;
            bool generateLink;
            string finalName = ProcessNewName(call, out generateLink);
            Assignment assig = new Assignment();
            assig.LeftSide = CallToElementReference(call, finalName);
            assig.Expression = CallToInitializer(call);
            string content = CR.Language.GenerateElement(assig);
            content = CR.StrUtil.RemoveTrailingLineTerminator(content);
            return new FileChange(filePath, replaceRange, content);
        }
        /// <summary>
        /// Wraps the replacement in the block start and end tags that the language reports as
        /// needed for the parent statement. For example, a declaration that replaces the single
        /// unbraced body of a control statement needs its own block. The text is trimmed first so
        /// the tags sit one space from it.
        /// </summary>
        private string AddBlockIfNecessery(string replacement, ParentingStatement parentStatement) {
            if(parentStatement == null || CR.StrUtil.IsNullOrEmpty(replacement))
                return replacement;
            DevExpress.CodeRush.Core.BlockInformationArgs argues = CR.Language.GetBlockNecessityInformation(parentStatement);
            if(argues == null)
                return replacement;
            replacement = replacement.Trim();
            if(!CR.StrUtil.IsNullOrEmpty(argues.BlockStartTag))
                replacement = argues.BlockStartTag + " " + replacement;

            if(!CR.StrUtil.IsNullOrEmpty(argues.BlockEndTag))
                replacement = replacement + " " + argues.BlockEndTag;
            return replacement;
        }

        /// <summary>
        /// An expression call becomes just the property reference. A call statement cannot become a
        /// bare reference, so the first one in its method or accessor becomes a declaration of
        /// "unusedVar" typed with the method's return type, and later ones become assignments to
        /// that variable.
        /// </summary>
        FileChange GetMethodCallToReferenceChange(LanguageElement call, TypeReferenceExpression type) {
            if(call == null || call.FileNode == null)
                return null;
            string filePath = call.FileNode.FilePath;
            SourceRange replaceRange = call.Range;
            string content = string.Empty;
            bool generateLink;
            string finalName = ProcessNewName(call, out generateLink);
            Expression eref = CallToElementReference(call, finalName);
            content = CR.Language.GenerateElement(eref);
            content = CR.StrUtil.RemoveTrailingLineTerminator(content);
            if(call is Statement) {
                LanguageElement parentMethod = call.GetParentMethodOrAccessor();
                if(parentMethod != null && !_NewVarDeclarationScopes.Contains(parentMethod)) {
                    _NewVarDeclarationScopes.Add(parentMethod, parentMethod);
                    InitializedVariable var = new InitializedVariable(string.Empty, "unusedVar", eref);
                    var.MemberTypeReference = type;
                    string languageID = CR.Language.GetLanguageID(call);
                    content = CR.Language.GenerateElement(var, languageID);
                    content = CR.StrUtil.RemoveTrailingLineTerminator(content);
                    // When the call is itself the nearest statement, its parent is used to decide
                    // whether a block wrapper is required.
                    LanguageElement parentSomething = call.GetParentStatementOrVariable();
                    if(parentSomething == call)
                        parentSomething = call.Parent;

                    content = AddBlockIfNecessery(content, parentSomething as ParentingStatement);
                    content = CR.StrUtil.RemoveTrailingLineTerminator(content);
                } else {
                    Assignment assig = new Assignment();
                    assig.LeftSide = new ElementReferenceExpression("unusedVar");
                    assig.Expression = eref;
                    content = CR.Language.GenerateElement(assig);
                }
            }
            return new FileChange(filePath, replaceRange, content);
        }
        /// <summary>
        /// Steps from a call to its qualifier for as long as the qualifier is a
        /// MethodCallExpression with the same name, so the change covers the innermost call of such
        /// a chain.
        /// </summary>
        void ProcessMethodCallIfNeeded(ref LanguageElement element) {
            while((element is IHasQualifier) && (element is MethodCall || element is MethodCallExpression)) {
                IHasQualifier hasQualifier = (IHasQualifier)element;
                if(!(hasQualifier.Qualifier is MethodCallExpression) || hasQualifier.Qualifier.Name != element.Name)
                    break;
                element = hasQualifier.Qualifier;
            }
        }
        /// <summary>
        /// Calls to a method that can act as a setter become assignments; all others become reads.
        /// A null change, from an element with no file node, is dropped.
        /// </summary>
        void AddChangesForMethodCall(FileChangeCollection changes, LanguageElement call, TypeReferenceExpression type, bool hasSetter) {
            if(changes == null || call == null)
                return;
            ProcessMethodCallIfNeeded(ref call);
            FileChange change = hasSetter ? GetMethodCallToAssignmentChange(call) : GetMethodCallToReferenceChange(call, type);
            if(change != null)
                changes.Add(change);
        }

        /// <summary>
        /// Reads the target file's current text from its buffer and decides, for the paste point,
        /// whether the inserted text must begin with CRLF and end with a line terminator. It adds
        /// or removes them to match. If there is no file name, no text or no open buffer, the text
        /// is returned unchanged.
        /// </summary>
        private string CorrectLineTerminatorsIfNeeded(string fileName, string text, SourcePoint pastePoint) {
            if(string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(text))
                return text;

            DevExpress.ZenmeRix.TextBuffers.ITextBuffer textBuffer = CodeRush.TextBuffers.Open(fileName);
            if(textBuffer == null)
                return text;

            string currentText = textBuffer.Text;
            if(CR.StrUtil.IsStartLineTerminatorNeeded(currentText, pastePoint)) {
                if(!text.StartsWith("\r\n"))
                    text = "\r\n" + text;
            }
            else {
                if(text.StartsWith("\r\n"))
                    text = text.Remove(0, 2);
            }

            if(CR.StrUtil.IsEndLineTerminatorNeeded(currentText, pastePoint))
                text = CR.StrUtil.AddLineTerminatorIfNecessery(text);
            else
                text = CR.StrUtil.RemoveTrailingLineTerminator(text);

            return text;
        }
        /// <summary>
        /// The accessor gets its own visibility only when the property-versus-method comparison is
        /// positive and Visual Studio 2005 or later is in use. The setter goes after any existing
        /// getter, and the formatting range spans the whole property body.
        /// </summary>
        void AddSetterInsertionChanges(FileChangeCollection changes, Property prop, Method method, bool generateQualifier) {
            bool accessorWithVisibility = Utils.CompareVisibilities(prop.Visibility, method.Visibility) > 0 && CR.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005);

            SourcePoint accessPoint = GetAccessorInsertionPoint(prop, false);
            string content = CodeCreator.GenerateSetter(method, prop.Name, "value", accessorWithVisibility, 0, generateQualifier);
            content = CR.StrUtil.RemoveTrailingLineTerminator(content);
            
            content = this.CorrectLineTerminatorsIfNeeded(prop.FileNode.FilePath, content, accessPoint);
            FileChange change = new FileChange(prop.FileNode.FilePath, new SourceRange(accessPoint), content);
            change.Data = ExpansionHandling.AddTerminator;
            changes.Add(change);
            this.AddFormatRange(prop.FileNode.FilePath, prop.GetFullBlockRange(BlockElements.BlockCode));
        }
        /// <summary>
        /// Mirrors the setter path, but the getter is placed before any existing setter and no
        /// terminator handling is requested on the change.
        /// </summary>
        void AddGetterInsertionChanges(FileChangeCollection changes, Property prop, Method method, bool generateQualifier) {
            bool accessorWithVisibility = Utils.CompareVisibilities(prop.Visibility, method.Visibility) > 0 && CR.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005);

            SourcePoint accessPoint = GetAccessorInsertionPoint(prop, true);
            string content = CodeCreator.GenerateGetter(method, prop.Name, accessorWithVisibility, 0, generateQualifier);
            content = this.CorrectLineTerminatorsIfNeeded(prop.FileNode.FilePath, content, accessPoint);
            FileChange change = new FileChange(prop.FileNode.FilePath, new SourceRange(accessPoint), content);
            changes.Add(change);
            this.AddFormatRange(prop.FileNode.FilePath, prop.GetFullBlockRange(BlockElements.BlockCode));
        }
        /// <summary>
        /// The method deletion is queued first. For a method prototype the deletion is the only
        /// change. Otherwise a missing setter is filled first, and a missing getter only when no
        /// setter was added. The visibility widening is applied in every non-prototype case, even
        /// when neither accessor was added.
        /// </summary>
        FileChangeCollection GetExistingPropertyChanges(SourceTreeResolver resolver, Method method) {
            FileChangeCollection changes = new FileChangeCollection();
            if(method == null)
                return changes;
            IPropertyElement propEl = Utils.FindExistingProperty(resolver, method);
            if(propEl == null)
                return changes;
            Property prop = propEl.ToLanguageElement() as Property;
            if(prop == null)
                return changes;

            AddMethodDeletion(changes, method);
            if(method is IMethodPrototypeElement)
                return changes;
            if(!prop.HasSetter && Utils.MethodCanBeSetter(method)) {
                AddSetterInsertionChanges(changes, prop, method, false);
                AddPropertyAccessChange(changes, prop, false);
            } 
            else if(!prop.HasGetter && Utils.MethodCanBeGetter(method)) {
                AddGetterInsertionChanges(changes, prop, method, false);
                AddPropertyAccessChange(changes, prop, true);
            }
            AddPropertyVisibilityChange(changes, method, prop);
            return changes;
        }
        /// <summary>
        /// Replaces the method with generated property text. A setter is included when the method
        /// qualifies as one, and visibility is emitted only when the method had an explicit
        /// visibility modifier.
        /// </summary>
        FileChangeCollection GetNewPropertyChanges(SourceTreeResolver resolver, Method method) {
            FileChangeCollection changes = new FileChangeCollection();
            bool addSetter = Utils.MethodCanBeSetter(method);
            bool addVisibility = !method.VisibilityRange.IsEmpty;
            bool generateLink;
            string simpleName;
            string finalName = ProcessNewName(method, out generateLink, out simpleName);
            string content = CodeCreator.GenerateProperty(resolver, method, finalName, simpleName, "value", addSetter, addVisibility, 0, generateLink);
            AddMemberReplacement(changes, method, content);
            return changes;
        }

        string ProcessNewName(IElement element, out bool generateLink) {
            string simpleName;
            return this.ProcessNewName(element, out generateLink, out simpleName);
        }
        /// <summary>
        /// Maps an element's simple name to the name written into the code. For example, with
        /// _OldName "GetValue" and _NewName "Value", an element named GetValue yields "Value",
        /// while one named Other keeps "Other". clearName receives the name before any link tag is
        /// added. Link tags are generated only outside preview and only for new properties.
        /// </summary>
        string ProcessNewName(IElement element, out bool generateLink, out string clearName){
            string name = _NewName;
            string simpleName = Utils.GetSimpleName(element.Name);
            if(string.Compare(simpleName, _OldName, false) != 0)
                name = simpleName;
            clearName  = name;
            generateLink = !this.ForPreview && !_AddToExistProperty;
            if(generateLink)
                name = Utils.GenerateMultiLinkTag(name, DevExpress.CodeRush.Core.Propagation.IntercodeUserSymbol, string.Format("Method to Property group - {0}", name));
            return name;
        }
        /// <summary>
        /// Targets that are not Method language elements produce no changes. The instruction flag
        /// chooses between merging into an existing property and generating a new one.
        /// </summary>
        FileChangeCollection GetDeclarationReplacements(SourceTreeResolver resolver, IMethodElement target) {
            if(target == null)
                return new FileChangeCollection();
            Method method = target.ToLanguageElement() as Method;
            if(method == null)
                return new FileChangeCollection();
            if(_AddToExistProperty)
                return this.GetExistingPropertyChanges(resolver, method);
            return this.GetNewPropertyChanges(resolver, method);

        }
        /// <summary>
        /// The declared type of "unusedVar" comes from the method's member type, defaulting to
        /// "object" when empty, and is replaced by a clone of the method's type reference when one
        /// exists.
        /// </summary>
        FileChangeCollection GetMethodCallReplacements(Method method, IElement target) {
            FileChangeCollection changes = new FileChangeCollection();
            LanguageElement call = target.ToLanguageElement();
            if(call == null)
                return changes;
            string memberType = method.MemberType;
            if(memberType == null || memberType.Length == 0)
                memberType = "object";
            TypeReferenceExpression memberTypeRef = new TypeReferenceExpression(memberType);
            if(method.MemberTypeReference != null)
                memberTypeRef = method.MemberTypeReference.Clone() as TypeReferenceExpression;
            bool hasSetter = Utils.MethodCanBeSetter(method);
            AddChangesForMethodCall(changes, call, memberTypeRef, hasSetter);
            return changes;
        }
        FileChangeCollection GetExplicitImplementerReplacements(IElement target) {
            return new FileChangeCollection();
        }
        /// <summary>
        /// Method call expressions and statements are rewritten. Explicit-implementer references
        /// and every other target yield an empty collection.
        /// </summary>
        FileChangeCollection GetReferenceReplacements(Method method, IElement target) {
            if(target is IMethodCallExpression || target is IMethodCallStatement)
                return this.GetMethodCallReplacements(method, target);
            IMemberElement member;
            if(LiteModelUtils.IsExplicitImplementer(target as IExpression, out member))
                return this.GetExplicitImplementerReplacements(target);
            return new FileChangeCollection();
        }

        /// <summary>
        /// Entry point for each target of the refactoring, where declaration is the method being
        /// converted. Method element targets take the declaration path and everything else the
        /// reference path. The resulting collection is registered with list even when empty.
        /// </summary>
        public override void CollectChangesForTarget(SourceTreeResolver resolver, ReplacementsInfo list, IElement declaration, IElement target) {
            FileChangeCollection changes = null;
            Method method = declaration.ToLanguageElement() as Method;
            if(target is IMethodElement)
                changes = this.GetDeclarationReplacements(resolver, target as IMethodElement);
            else
                changes = GetReferenceReplacements(method, target);
            list.AddReplacements(target, changes);
        }
    }
}
