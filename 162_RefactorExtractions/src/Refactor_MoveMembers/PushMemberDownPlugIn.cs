/*
 * Implements a CodeRush "Push Member Down" refactoring that moves the member at the caret,
 * together with the members it depends on, from its type into a descendant class. When the
 * refactoring is applied, the plug-in resolves the member and target type and stores them in
 * fields, because the target picker may run before the edit. The edit happens either right away or
 * when the picker reports a location. PushMemberDown then gathers dependencies, chooses what to
 * move and what must become protected, and builds clones to insert. MoveMembers collects all edits
 * into a single FileChangeCollection and applies them together. CleanUp resets the shared fields
 * and caches, but not while the picker is active.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using System.Drawing;
using System.Xml.Serialization;
using System.IO;
using static DevExpress.Refactor.Core.UI;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.ZenmeRix.TextBuffers;

using DependencyResolver = DevExpress.Refactor.Core.DependencyResolver;
namespace Refactor_MoveMembers
{
    public class PushMemberDownPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Created lazily by the Resolver property and set back to null by CleanUp, so each
        /// availability check can start with a new resolver.
        /// </summary>
        private SourceTreeResolver _SourceTreeResolver;
        /// <summary>
        /// Set in rpPushDown_Apply and read in tpPushDown_TargetSelected, so it must survive until
        /// the target picker finishes.
        /// </summary>
        private Member _ActiveMember;
        private TypeDeclaration _TargetType;
        private System.ComponentModel.IContainer components;
        private DevExpress.Refactor.Core.RefactoringProvider rpPushDown;
        private DevExpress.CodeRush.PlugInCore.TargetPicker tpPushDown;
        private DevExpress.CodeRush.Core.ShortcutsHint keyHntPushMemberDown;

        #region INIT
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion

        #region RefactoringProvider EventHandlers
        /// <summary>
        /// The checks run in order and stop at the first failure. The member must be selected
        /// validly and pass the PushDown validity check, the language must not be C++, and the
        /// member's type must have at least one descendant in source. The descendants are then
        /// passed to SetupDisplayName so they can be offered as choices.
        /// </summary>
        private bool IsAvailable(CheckContentAvailabilityEventArgs ea)
        {
            Member activeMember = RefactoringHelper.GetActiveMember(ea.Element);
            if (activeMember == null)
                return false;
            if (!RefactoringHelper.IsValidMemberSelection(activeMember, ea.TextView.Selection, ea.Caret))
                return false;
            ScopeResolveResult result;
            if (!RefactoringHelper.IsValidMember(activeMember, RefactoringType.PushDown, out result)) 
                return false;
            if (CodeRush.Language.IsCPlusPlus)
                return false;

            IElementCollection descendants = GetDescendantTypes(activeMember.GetParentTypeDeclaration() as ITypeElement);
            if (descendants == null || descendants.Count == 0)
                return false;

            RefactoringHelper.SetupDisplayName(ea, descendants, rpPushDown.DisplayName);
            return true;
        }

        /// <summary>
        /// Returns early while the target picker is active. Otherwise an availability check during
        /// targeting would clear the member and target type that TargetSelected still needs.
        /// </summary>
        private void CleanUp()
        {
            if (tpPushDown.IsActive == true)
                return;

            _ActiveMember = null;
            _TargetType = null;
            _SourceTreeResolver = null;

            // Clears the dependency resolver's cache so the next lookup does not reuse results
            // from an earlier invocation.
            DependencyResolver.ClearCache();
        }

        private void rpPushDown_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            // Initialize
            CleanUp();
            ea.Available = IsAvailable(ea);
        }
        #endregion

        #region RefactorIt Methods
        /// <summary>
        /// Builds the elements that will be inserted into the target type. Each Member is cloned,
        /// and its doc comment and attribute sections are attached to the clone. Other elements are
        /// added as plain clones. The originals in membersToMove are left alone so they can still
        /// be removed and searched for references.
        /// </summary>
        private LanguageElementCollection CorrectMembers(TypeDeclaration targetType, LanguageElementCollection membersToMove)
        {
            LanguageElementCollection membersToReplace = new LanguageElementCollection();
            if (targetType == null || membersToMove == null)
                return membersToReplace;

            foreach (LanguageElement member in membersToMove)
            {
                LanguageElement elementCopy = (LanguageElement)member.Clone();

                if (member is Member)
                {
                    // This is a cast, so memberCopy is the same object as member, not a copy.
                    Member memberCopy = member as Member;
                    Member correctedMember = (Member)memberCopy.Clone();

                    // The doc comment is cloned and attached to the clone as a support element.
                    if ((memberCopy).DocComment != null)
                        correctedMember.AddSupportElement((SupportElement)((SupportElement)memberCopy.DocComment).Clone());

                    if (memberCopy.AttributeSections != null)
                        correctedMember.AttributeSections.AddRange(memberCopy.AttributeSections);

                    membersToReplace.Add(correctedMember);
                }
                else
                {
                    membersToReplace.Add(elementCopy);
                }
            }
            return membersToReplace;
        }

        /// <summary>
        /// Rewrites private members as protected so the members pushed into the descendant can
        /// still access them. Elements that are not a Member or have no file are skipped, and the
        /// members after them are still processed.
        /// </summary>
        private void ChangeMemberVisibilities(FileChangeCollection changes, LanguageElementCollection membersToChange)
        {
            if (changes == null || membersToChange == null)
                return;

            foreach (object obj in membersToChange)
            {
                Member member = obj as Member;
                if (member == null)
                    continue;
                if (member.FileNode == null)
                    continue;
                if (member.Visibility == MemberVisibility.Private)
                {
                    string publicText;
                    // GetVisibility supplies the active language's keyword for Protected. If it
                    // returns false, no change is recorded for this member.
                    if (CodeRush.Language.GetVisibility(MemberVisibility.Protected, out publicText))
                    {
                        // Replaces only the text of the visibility modifier, leaving the rest of
                        // the declaration as it is.
                        changes.Add(new FileChange(member.FileNode.Name, member.VisibilityRange, publicText));
                    }
                }
            }
        }

        /// <summary>
        /// Adds using/import declarations that the moved code needs. Namespaces are taken from the
        /// dependency lookup and may be null, in which case nothing is done.
        /// </summary>
        private void DeclareNamespaces(TypeDeclaration targetType, List<string> namespaces)
        {
            if (targetType == null || namespaces == null)
                return;
            if (targetType.FileNode == null)
                return;

            string fileName = targetType.FileNode.Name;

            // Open the File
            CodeRush.File.Activate(fileName);
            INamespaceElement inNamespace = targetType.GetParentNamespace();
            foreach (string namespaceName in namespaces)
            {
                // Skips the namespace that already encloses the target type, since its names are
                // visible without a declaration.
                if (inNamespace != null && inNamespace.FullName == namespaceName)
                    continue;

                CodeRush.Source.DeclareNamespaceReference(namespaceName);
            }
        }

        /// <summary>
        /// Returns the members that activeMember references but that are not among the dependencies
        /// being moved. These stay behind and are later made protected so the moved code can still
        /// reach them. Matching is by FullName. Example: if activeMember references A and B and
        /// dependencies contains only A, the result is [B].
        /// </summary>
        private LanguageElementCollection FilterDependencies(TypeDeclaration targetType, Member activeMember, IElementCollection dependencies)
        {
            LanguageElementCollection descendantDependencies = new LanguageElementCollection();
            if (targetType == null || activeMember == null || dependencies == null)
                return descendantDependencies;

            List<string> tempNamespaces;
            IElementCollection references = DependencyResolver.GetReferencedMembers(activeMember, out tempNamespaces);
            if (references == null)
                return descendantDependencies;

            foreach (IElement element in references)
            {
                bool found = false;
                foreach (object obj in dependencies)
                    if (((IElement)obj).FullName == element.FullName)
                    {
                        found = true;
                        break;
                    }

                if (!found)
                {
                    LanguageElement dependencyElement = element.ToLanguageElement();
                    if (dependencyElement != null)
                        descendantDependencies.Add(dependencyElement);
                }
            }

            return descendantDependencies;
        }

        /// <summary>
        /// namespaces stays null on the early return. DeclareNamespaces accepts that as "nothing to
        /// declare".
        /// </summary>
        private IElementCollection GetDependencies(TypeDeclaration targetType, Member activeMember, out List<string> namespaces)
        {
            namespaces = null;

            IElementCollection dependencies = new IElementCollection();
            if (targetType == null || activeMember == null)
                return dependencies;

            dependencies = DependencyResolver.GetDependentMembers(activeMember, out namespaces);
            return dependencies;
        }

        /// <summary>
        /// Collects descendants depth first. Each type is added before its own descendants, so if A
        /// has descendants B and C and B has D, the result is [B, D, C]. Types from referenced
        /// assemblies and interfaces are skipped along with everything below them, because the
        /// recursion happens after the checks.
        /// </summary>
        private IElementCollection GetDescendantTypes(ITypeElement parentType)
        {
            IElementCollection _DescendantTypes = new IElementCollection();
            if (parentType == null)
                return _DescendantTypes;

            ITypeElement[] types = parentType.GetDescendants(Resolver);
            if (types == null)
                return _DescendantTypes;

            foreach (ITypeElement type in types)
            {
                // ignore any write-only types in precompiled result sets
                if (type.InReferencedAssembly)
                    continue;

                // types that descend from interfaces are invalid
                if (type is IInterfaceElement)
                    continue;

                _DescendantTypes.Add(type);

                _DescendantTypes.AddRange(GetDescendantTypes(type));
            }
            return _DescendantTypes;
        }

        /// <summary>
        /// The preview strikes through the full block range, while the actual removal uses the
        /// block cut range.
        /// </summary>
        private SourceRange GetElementRemoveRange(LanguageElement element, bool isPreview)
        {
            if (element == null)
                return SourceRange.Empty;

            if (isPreview == true)
                return element.GetFullBlockRange();

            return element.GetFullBlockCutRange();
        }

        /// <summary>
        /// Chooses the original elements to move: dependencies declared in the active member's own
        /// type or in unrelated types, plus the active member itself. Dependencies declared in a
        /// base class of the active type are skipped because they remain inherited. If dependencies
        /// is null, the result is empty and not even the active member is included.
        /// </summary>
        private LanguageElementCollection GetMembersToMove(Member activeMember, IElementCollection dependencies)
        {
            LanguageElementCollection members = new LanguageElementCollection();
            if (activeMember == null)
                return members;

            ITypeElement activeParent = activeMember.GetParentTypeDeclaration() as ITypeElement;
            if (activeParent == null)
                return members;

            bool containsActiveMemberWithExactSignature = false;
            var activeMemberName = activeMember.FullName;
            if (dependencies != null)
            {
                foreach (IElement dependency in dependencies)
                {
                    ITypeElement parent = dependency.ParentType;
                    // Skips a dependency whose type differs from the active type but is one of its
                    // ancestors.
                    if (parent.FullName != activeParent.FullName && activeParent.Is(parent.FullName))
                        continue;
                    // Both name and signature must match. For example, an overload Foo(string)
                    // listed as a dependency of Foo(int) shares the full name but not the
                    // signature, so Foo(int) is still added below.
                    if ((dependency.FullName == activeMemberName) && (SignatureBuilder.GetSignature(dependency) == SignatureBuilder.GetSignature(activeMember)))
                        containsActiveMemberWithExactSignature = true;

                    LanguageElement dependencyElement = dependency.ToLanguageElement();
                    if (dependencyElement != null)
                        members.Add(dependencyElement);
                    else
                        Log.SendWarningWithStackTrace("Could not convert element " + dependency.FullName);
                }
                // Prevents the active member from being moved twice when the dependency list
                // already includes it.
                if(!containsActiveMemberWithExactSignature)
                {
                    members.Add(activeMember);
                }
            }

            return members;
        }

        /// <summary>
        /// Without a submenu choice the first entry of GetDescendantTypes is used, which is the
        /// first direct descendant. Otherwise the type is looked up by the chosen item's Name. If
        /// neither yields a TypeDeclaration, the result is null.
        /// </summary>
        private TypeDeclaration GetTargetType(Member activeMember, SubMenuItem subMenuItem)
        {
            if (activeMember == null)
                return null;

            if (subMenuItem == null)
            {
                var descendants = GetDescendantTypes(activeMember.GetParentTypeDeclaration() as ITypeElement);
                if (descendants != null && descendants.Count > 0)
                    return descendants[0].ToLanguageElement() as TypeDeclaration;
            }
            else
            {
                ITypeElement type = CodeRush.Source.FindType(subMenuItem.Name);
                if (type != null)
                    return type.ToLanguageElement() as TypeDeclaration;
            }
            return null;
        }

        /// <summary>
        /// A location chosen in the picker takes precedence. Otherwise members go at the end of the
        /// target type's block code range. Both cases give an empty range, so the change inserts
        /// rather than replaces.
        /// </summary>
        private SourceRange GetTargetTypePoint(TargetPickerLocation location, TypeDeclaration targetType)
        {
            if (location != null)
                return new SourceRange(location.SourcePoint, location.SourcePoint);

            if (targetType == null)
                return SourceRange.Empty;

            SourcePoint targetPoint = targetType.BlockCodeRange.End;
            return new SourceRange(targetPoint, targetPoint);
        }

        /// <summary>
        /// Generates a declaration that initializes a new instance of typeName. varName comes in as
        /// a proposed name and is made unique within parentMemberElement, so the caller must use
        /// the updated value when rewriting references.
        /// </summary>
        private string GetDescendantInstanceVarCode(string typeName, Member parentMemberElement, ref string varName)
        {
            if (string.IsNullOrEmpty(typeName) || (parentMemberElement == null))
                return string.Empty;

            Expression exp = new ObjectCreationExpression(new TypeReferenceExpression(typeName));
            varName = NameCollision.GetUniqueNameInsideScope(parentMemberElement, varName);
            InitializedVariable ivElements = new InitializedVariable(typeName, varName, exp);

            return CodeRush.Language.GenerateElement(ivElements);
        }

        /// <summary>
        /// The declaration goes before the member's first child node. If the member has no nodes,
        /// it goes at the start of its code block.
        /// </summary>
        private SourcePoint GetDescendantInstanceVarInsertPoint(AccessSpecifiedElement member, Member parentMemberElement)
        {
            SourcePoint start = SourcePoint.Empty;
            if (member == null || parentMemberElement == null)
                return start;

            if (parentMemberElement.NodeCount == 0)
                CodeRush.Language.GetCodeBlockStart(parentMemberElement, ref start);
            else
                start = ((LanguageElement)parentMemberElement.Nodes[0]).Range.Start;

            return start;
        }

        /// <summary>
        /// activeMember must not be null because its document and range are read before any check;
        /// PushMemberDown guarantees this. Every range is computed against the unedited text and
        /// applied in one ApplyChanges call, and the ranges it returns are then formatted.
        /// </summary>
        private void MoveMembers(TypeDeclaration targetType, Member activeMember, LanguageElementCollection membersToMove, LanguageElementCollection membersToPut, LanguageElementCollection membersToChange, TargetPickerLocation location)
        {
            if (targetType == null || membersToMove == null || membersToChange == null)
                return;

            TextDocument textDocument = activeMember.Document as TextDocument;

            SourcePoint sourcePoint = activeMember.Range.Start;
            // The point is bound to the code so it follows text shifts caused by the edits. The
            // marker below then lands at the member's original location.
            sourcePoint.BindToCode(activeMember.Document);
            try
            {
                // Sorting happens before PutNewMembers so the generated code follows the sorted
                // order.
                RefactoringHelper.SortMembersByType(membersToPut);

                FileChangeCollection fileChanges = new FileChangeCollection();
                ChangeMemberVisibilities(fileChanges, membersToChange);
                PutNewMembers(fileChanges, targetType, membersToPut, location);
                RemoveMembers(fileChanges, membersToMove);
                ReplacePublicMemberReferences(fileChanges, targetType, membersToMove);
                RefactoringHelper.FormatRanges(CodeRush.File.ApplyChanges(fileChanges));
            }
            finally
            {
                // This runs in finally, so the binding is removed and the marker dropped even if
                // building or applying the changes throws.
                sourcePoint.RemoveBinding();
                CodeRush.Markers.Drop(textDocument, sourcePoint, MarkerStyle.Standard, 0, false, true);
            }
        }

        /// <summary>
        /// Generates code for each member in order, joins the pieces, and inserts them with a
        /// single change at the target point.
        /// </summary>
        private void PutNewMembers(FileChangeCollection changes, TypeDeclaration targetType, LanguageElementCollection membersToPut, TargetPickerLocation location)
        {
            if (targetType == null || targetType.FileNode == null || membersToPut == null)
                return;

            string newMembers = string.Empty;
            foreach (LanguageElement member in membersToPut)
            {
                // build the new code
                string appendText = CodeRush.Language.GenerateElement(member);
                newMembers += appendText;
            }

            SourceRange sourceRange = GetTargetTypePoint(location, targetType);

            FileChange addChange = new FileChange(targetType.FileNode.Name, sourceRange, newMembers);
            changes.Add(addChange);
        }

        /// <summary>
        /// Records one deletion per original element that belongs to a file. Elements with no
        /// FileNode are skipped.
        /// </summary>
        private void RemoveMembers(FileChangeCollection changes, LanguageElementCollection membersToMove)
        {
            if (membersToMove == null)
                return;

            foreach (LanguageElement member in membersToMove)
            {
                if (member.FileNode == null)
                    continue;

                SourceRange sourceRange = GetElementRemoveRange(member, false);

                FileChange removalChange = new FileChange(member.FileNode.Name, sourceRange, string.Empty);
                changes.Add(removalChange);
            }
        }

        /// <summary>
        /// Rewrites the qualifier of each outside reference so it points at the target type. A
        /// static member or nested type gets the type name. An instance member gets a new local
        /// instance of the target type, declared at the start of the member that contains the
        /// reference. For example, two calls p.Foo() in Run lead to one declaration in Run and two
        /// qualifiers replaced with that local's name.
        /// </summary>
        private void ReplaceMemberReferences(FileChangeCollection changes, TypeDeclaration targetType, AccessSpecifiedElement member)
        {
            if (changes == null || targetType == null || member == null)
                return;

            IElementCollection references = member.FindAllReferences();
            if (references == null || references.Count == 0)
                return;

            IMemberElement thisMember = null;

            foreach (IElement reference in references)
            {
                if (reference.FirstFile == null)
                    continue;
                IWithSource withSource = reference as IWithSource;
                if (withSource == null)
                    continue;
                IExpression source = withSource.Source;
                // For a method call the reference source is the method reference, so its own
                // source, the object qualifier, is taken instead.
                if (source is IMethodReferenceExpression)
                    source = ((IMethodReferenceExpression)source).Source;

                if (source == null)
                    continue;

                Expression exp = source.ToLanguageElement() as Expression;
                if (exp == null)
                    continue;

                string replaceName = targetType.Name;
                string fileName = reference.FirstFile.Name;
                SourceRange sourceRange = exp.Range;

                // No instance is needed here, so the qualifier becomes the type name.
                if (member.IsStatic || member is ITypeElement)
                {
                    var change = new FileChange(fileName, sourceRange, replaceName);
                    changes.Add(change);
                }
                else
                {
                    IMemberElement memberElement = reference.ParentMember;
                    if (memberElement != null)
                    {
                        Member member1 = memberElement.ToLanguageElement() as Member;
                        if (member1 != null)
                        {
                            bool needCreateInstanceVarCode = true;
                            // thisMember remembers the last containing member, so consecutive
                            // references in the same member share one declaration instead of each
                            // inserting its own.
                            if (thisMember == memberElement)
                                needCreateInstanceVarCode = false;
                            else
                                thisMember = memberElement;

                            string varName = CodeRush.Strings.Get("FormatLocalName", replaceName);
                            string varCode = GetDescendantInstanceVarCode(replaceName, member1, ref varName);
                            var codePoint = GetDescendantInstanceVarInsertPoint(member, member1);

                            if (needCreateInstanceVarCode)
                            {
                                var change = new FileChange(fileName, new SourceRange(codePoint, codePoint), varCode);
                                changes.Add(change);
                            }

                            // Replaces the qualifier expression with the local's name, even when
                            // no new declaration was inserted for this reference.
                            FileChange change2 = new FileChange(fileName, sourceRange, varName);
                            changes.Add(change2);
                        }
                    }
                }
            }
        }

        private void ReplacePublicMemberReferences(FileChangeCollection changes, TypeDeclaration targetType, LanguageElementCollection membersToMove)
        {
            if (changes == null || targetType == null || membersToMove == null)
                return;

            foreach (var obj in membersToMove)
            {
                AccessSpecifiedElement member = obj as AccessSpecifiedElement;
                if (member == null)
                    continue;

                // Only update references if the visibility is >= internal.
                MemberVisibility visibility = member.Visibility;
                if (visibility != MemberVisibility.Private && visibility != MemberVisibility.Protected)
                    ReplaceMemberReferences(changes, targetType, member);
            }
        }

        /// <summary>
        /// Runs the complete edit in order: dependencies, members to protect, members to move,
        /// clones to insert, file changes, namespaces, and finally navigation.
        /// </summary>
        private void PushMemberDown(TypeDeclaration targetType, Member activeMember, TargetPickerLocation location)
        {
            if (targetType == null)
            {
                Log.SendErrorWithStackTrace("Target type declaration is null.");
                return;
            }
            if (activeMember == null)
            {
                Log.SendErrorWithStackTrace("Active member is null.");
                return;
            }

            // Find the target type's insertion point.
            SourceRange sourceRange = GetTargetTypePoint(location, targetType);
            // Bound before any edit so the insertion point still matches the target type after
            // text above it changes.
            sourceRange.BindToCode(targetType.Document);

            // Get the active member's dependencies.
            List<string> namespaces;
            IElementCollection dependencies = GetDependencies(targetType, activeMember, out namespaces);

            // Find the dependencies that don't exist in the current type (i.e., we'll need to declare them in the descendant).
            LanguageElementCollection membersToChange = FilterDependencies(targetType, activeMember, dependencies);

            // Do the magic.
            LanguageElementCollection membersToMove = GetMembersToMove(activeMember, dependencies);
            // Clones go into the target type. The originals in membersToMove are what get removed
            // and searched for references.
            LanguageElementCollection membersToPut = (CorrectMembers(targetType, membersToMove));
            MoveMembers(targetType, activeMember, membersToMove, membersToPut, membersToChange, location);

            // Add/update namespaces.
            DeclareNamespaces(targetType, namespaces);

            // Move cursor to target type insertion point, show target type with temp markers, springload tab well.
            RefactoringHelper.MakeTargetTypeVisible(targetType, sourceRange);
        }

        /// <summary>
        /// Wraps the multi-file edit in one compound action named after the provider. The action is
        /// closed in finally, even if PushMemberDown fails.
        /// </summary>
        private void ApplyRefactoring(TypeDeclaration targetType, Member activeMember, TargetPickerLocation location)
        {
            ICompoundAction compoundAction = CodeRush.TextBuffers.NewMultiFileCompoundAction(rpPushDown.DisplayName, true);
            try
            {
                PushMemberDown(targetType, activeMember, location);
            }
            finally
            {
                compoundAction.Close();
            }
        }

        /// <summary>
        /// Created on first use, so GetDescendantTypes always has a resolver after CleanUp has
        /// cleared it.
        /// </summary>
        private SourceTreeResolver Resolver
        {
            get
            {
                if (_SourceTreeResolver == null)
                    _SourceTreeResolver = new SourceTreeResolver();

                return _SourceTreeResolver;
            }
        }
        #endregion

        #region RefactoringProvider Event Handlers
        /// <summary>
        /// Stores the member and target type for later picker events. If StartTargetPicker returns
        /// false, the refactoring is applied at once with no location, which means the end of the
        /// target type's code block.
        /// </summary>
        private void rpPushDown_Apply(object sender, ApplyContentEventArgs ea)
        {
            _ActiveMember = RefactoringHelper.GetActiveMember(ea.Element);
            if (_ActiveMember == null)
            {
                Log.SendErrorWithStackTrace("Active member is null.");
                return;
            }

            _TargetType = GetTargetType(_ActiveMember, ea.SelectedSubMenuItem);

            if (_TargetType == null)
            {
                Log.SendErrorWithStackTrace("Could not find target type declaration.");
                return;
            }

            if (RefactoringHelper.StartTargetPicker(tpPushDown, _TargetType) == false)
                ApplyRefactoring(_TargetType, _ActiveMember, null);
        }

        /// <summary>
        /// Recomputes the member, target type and members to move instead of using stored fields,
        /// then strikes through each element that would be removed.
        /// </summary>
        private void rpPushDown_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            Member activeMember = RefactoringHelper.GetActiveMember(ea.Element);
            TypeDeclaration targetType = GetTargetType(activeMember, ea.SelectedSubMenuItem);

            List<string> namespaces;
            IElementCollection dependencies = GetDependencies(targetType, activeMember, out namespaces);
            LanguageElementCollection membersToMove = GetMembersToMove(activeMember, dependencies);

            if (membersToMove == null)
                return;

            SourceRangeCollection sourceRanges = new SourceRangeCollection();
            foreach (LanguageElement element in membersToMove)
                sourceRanges.Add(GetElementRemoveRange(element, true));

            // The active member counts as one of the moved members, so the count excludes it. For
            // example, 3 members give " (with 2 dependencies)", 2 give " (with 1 dependency)", and
            // 1 gives " (with no dependencies)".
            var dependencyCount = membersToMove.Count - 1;
            var dependencyLabel = string.Format(" (with {0} {1})", dependencyCount == 0 ? "no" : dependencyCount.ToString(), dependencyCount == 1 ? "dependency" : "dependencies");
            ea.HintCaption = rpPushDown.DisplayName + "\r\n" + dependencyLabel;

            foreach (SourceRange sourceRange in sourceRanges)
                ea.AddStrikethrough(sourceRange);
        }
        #endregion

        #region TargetPicker EventHandlers
        /// <summary>
        /// Cancelling the picker clears the state saved in Apply. The picker is no longer active,
        /// so CleanUp does not return early.
        /// </summary>
        private void tpPushDown_Canceled(object sender, EventArgs e)
        {
            CleanUp();
        }

        /// <summary>
        /// Completes the refactoring saved in Apply at the location the user picked.
        /// </summary>
        private void tpPushDown_TargetSelected(object sender, TargetSelectedEventArgs ea)
        {
            ApplyRefactoring(_TargetType, _ActiveMember, ea.Location);
        }
        #endregion

        #region CTOR
        public PushMemberDownPlugIn()
        {
            // Must run first because it creates rpPushDown and keyHntPushMemberDown, which the
            // lines below use.
            InitializeComponent();
            rpPushDown.EarlyExperience = true;
            rpPushDown.UnregisterExtension();
            LoadUserInterfaceText();
        }
        /// <summary>
        /// Replaces the behavior texts of the shortcut hint rows, matched by action name, and
        /// copies the Key, Behavior, UndefinedText and OrText labels from ShortCutHint.
        /// </summary>
        private void LoadUserInterfaceText()
        {
            keyHntPushMemberDown.ChangeBehaviorDescription("Refactor Target Move Up", SharedText.MoveTargetPickerUp);
            keyHntPushMemberDown.ChangeBehaviorDescription("Refactor Target Move Down", SharedText.MoveTargetPickerDown);
            keyHntPushMemberDown.ChangeBehaviorDescription("Refactor Accept", "Move members at target location.");
            keyHntPushMemberDown.ChangeBehaviorDescription("Refactor Cancel", SharedText.CancelThisRefactoring);
            keyHntPushMemberDown.Key = ShortCutHint.Key;
            keyHntPushMemberDown.Behavior = ShortCutHint.Behavior;
            keyHntPushMemberDown.UndefinedText = ShortCutHint.UndefinedText;
            keyHntPushMemberDown.OrText = ShortCutHint.OrText;
            keyHntPushMemberDown.Title = "Push Member Down -- Targeting";
        }
        #endregion

        /// <summary>
        /// Disposes the container, which owns the provider, picker and hint created in
        /// InitializeComponent.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the provider, target picker and shortcut hint inside the components container so
        /// Dispose releases them. It configures them between BeginInit and EndInit and subscribes
        /// the availability, apply, preview, target-selected and cancel handlers that drive the
        /// refactoring.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PushMemberDownPlugIn));
            DevExpress.CodeRush.Core.InsertionPoint insertionPoint1 = new DevExpress.CodeRush.Core.InsertionPoint();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow1 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow2 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow3 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow4 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            this.rpPushDown = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.tpPushDown = new DevExpress.CodeRush.PlugInCore.TargetPicker(this.components);
            this.keyHntPushMemberDown = new DevExpress.CodeRush.Core.ShortcutsHint(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpPushDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tpPushDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpPushDown
            // 
            this.rpPushDown.ActionHintText = "Push Member Down";
            this.rpPushDown.ApplicationSphere.CodeMoving = true;
            this.rpPushDown.ApplicationSphere.CodeSimplification = false;
            this.rpPushDown.ApplicationSphere.MemberSignature = false;
            this.rpPushDown.AutoActivate = true;
            this.rpPushDown.AutoUndo = false;
            this.rpPushDown.CodeIssueMessage = null;
            this.rpPushDown.Description = "Moves this member with its dependencies to one of the selected descendants.";
            this.rpPushDown.NeedsSelection = false;
            this.rpPushDown.ParentMenu = null;
            this.rpPushDown.ProviderName = "Push Member Down";
            this.rpPushDown.Register = true;
            this.rpPushDown.RequiresSubMenuChoice = false;
            this.rpPushDown.SupportsAsyncMode = false;
            this.rpPushDown.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpPushDown_CheckAvailability);
            this.rpPushDown.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpPushDown_Apply);
            this.rpPushDown.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpPushDown_PreparePreview);
            // 
            // tpPushDown
            // 
            this.tpPushDown.BigHint = null;
            this.tpPushDown.Code = null;
            insertionPoint1.ArrowFillColor = System.Drawing.Color.Red;
            insertionPoint1.ArrowFillOpacity = 30;
            insertionPoint1.ArrowLineColor = System.Drawing.Color.Red;
            insertionPoint1.LineColor = System.Drawing.Color.Red;
            insertionPoint1.LineOpacity = 200;
            this.tpPushDown.InsertionPoint = insertionPoint1;
            this.tpPushDown.IsModalMode = true;
            this.tpPushDown.ShortcutsHint = this.keyHntPushMemberDown;
            this.tpPushDown.TargetSelected += new DevExpress.CodeRush.PlugInCore.TargetSelectedEventHandler(this.tpPushDown_TargetSelected);
            this.tpPushDown.Canceled += new System.EventHandler(this.tpPushDown_Canceled);
            // 
            // keyHntPushMemberDown
            // 
            this.keyHntPushMemberDown.AnimationSpeed = DevExpress.CodeRush.Core.AnimationSpeed.Default;
            this.keyHntPushMemberDown.Behavior = "Behavior";
            this.keyHntPushMemberDown.FeatureDetail = null;
            this.keyHntPushMemberDown.Key = "Key";
            shortcutsHintRow1.ActionName = "Refactor Target Move Up";
            shortcutsHintRow1.Behavior = "$Move the target picker <b>up</b>.";
            shortcutsHintRow1.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
            shortcutsHintRow1.RowName = "";
            shortcutsHintRow1.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            shortcutsHintRow2.ActionName = "Refactor Target Move Down";
            shortcutsHintRow2.Behavior = "$Move the target picker <b>down</b>.";
            shortcutsHintRow2.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
            shortcutsHintRow2.RowName = "";
            shortcutsHintRow2.RowStyle = DevExpress.CodeRush.Core.RowStyle.Low;
            shortcutsHintRow3.ActionName = "Refactor Accept";
            shortcutsHintRow3.Behavior = "<b>Place the Method</b> at the target location.";
            shortcutsHintRow3.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Key;
            shortcutsHintRow3.RowName = "";
            shortcutsHintRow3.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            shortcutsHintRow4.ActionName = "Refactor Cancel";
            shortcutsHintRow4.Behavior = "$<b>Cancel</b> this refactoring.";
            shortcutsHintRow4.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Escape;
            shortcutsHintRow4.RowName = "";
            shortcutsHintRow4.RowStyle = DevExpress.CodeRush.Core.RowStyle.Lowest;
            this.keyHntPushMemberDown.Shortcuts.Add(shortcutsHintRow1);
            this.keyHntPushMemberDown.Shortcuts.Add(shortcutsHintRow2);
            this.keyHntPushMemberDown.Shortcuts.Add(shortcutsHintRow3);
            this.keyHntPushMemberDown.Shortcuts.Add(shortcutsHintRow4);
            this.keyHntPushMemberDown.Title = "Push Member Down -- Targeting";
            this.keyHntPushMemberDown.UserGuidePage = null;
            ((System.ComponentModel.ISupportInitialize)(this.rpPushDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tpPushDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

    }
}
