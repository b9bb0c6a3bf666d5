/*
 * Shared static helpers for refactorings that move members between a type and its relatives.
 * Before offering the action, IsValidMember screens the member and hands back the scope resolution
 * it computed, GetBaseTypes collects the candidate destination classes, and SetupDisplayName turns
 * them into one caption or a submenu. After code is inserted, FormatRanges reformats the touched
 * spans, while MakeTargetTypeVisible or StartTargetPicker bring the destination type's file
 * forward in the editor. The helpers keep no state of their own; each works only on the elements,
 * ranges and editor objects passed in.
 */
using System;
using System.Linq;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;

namespace Refactor_MoveMembers
{
    sealed partial class RefactoringHelper
    {
        /// <summary>
        /// Reuses the buffer already registered for the file and opens one only when the lookup
        /// yields null.
        /// </summary>
        static ITextBuffer GetFileTextBuffer(string fileName)
        {
            ITextBuffer fileBuffer = CodeRush.TextBuffers[fileName];
            return fileBuffer ?? CodeRush.TextBuffers.Open(fileName);
        }

        public static void FormatRanges(FileSourceRangeCollection ranges)
        {
            if (ranges == null)
                return;
            foreach (FileSourceRange fileRange in ranges)
            {
                ITextBuffer fileBuffer = GetFileTextBuffer(fileRange.File.Name);
                if (fileBuffer == null) continue;
                SourceRange range = fileRange.Range;
                range.Start.Line--;
                // Keeps the start on the first line when the range already begins there.
                if (range.Start.Line < 1)
                    range.Start.Line = 1;

                range.End.Line++;
                // Undoes the widening when it would reach or pass the buffer's line count, so the
                // end stays inside the buffer.
                if (range.End.Line >= fileBuffer.LineCount)
                    range.End.Line--;

                fileBuffer.Format(range);
            }
        }

        /// <summary>
        /// Returns an empty collection, not null, when the member has no parent type or the
        /// resolver finds no base types.
        /// </summary>
        public static IElementCollection GetBaseTypes(IMemberElement activeMember)
        {
            IElementCollection result = new IElementCollection();
            ITypeElement parentType = activeMember.ParentType;
            if (parentType == null)
                return result;
            ITypeElement[] baseTypes = ParserServices.SourceTreeResolver.ResolveAllBaseTypes(parentType);
            if (baseTypes == null)
                return result;
            foreach (ITypeElement element in baseTypes)
            {
                // Types from referenced assemblies cannot be edited and interfaces cannot take a
                // body, so only classes declared in source stay as targets.
                if (element.InReferencedAssembly)
                    continue;
                if (element is IInterfaceElement)
                    continue;
                result.Add(element);
            }
            return result;
        }

        /// <summary>
        /// Runs cheap flag and shape checks first and builds the scope resolution only once they
        /// pass. resolveResult is therefore null whenever the method returns false before that
        /// step. When it is set, it is reused by the type-parameter and markup-field checks.
        /// </summary>
        public static bool IsValidMember(Member activeMember, RefactoringType refactoringType, out ScopeResolveResult resolveResult)
        {
            resolveResult = null;
            if (activeMember == null)
                return false;
            if (activeMember.IsOverride
                || activeMember.IsOverloads
                || activeMember.IsNew
                || activeMember.IsExplicitInterfaceMember
                || activeMember.IsReadOnly)
                return false;

            // Virtual and abstract members are accepted for other refactoring kinds but rejected
            // for a push-down.
            if (refactoringType == RefactoringType.PushDown)
            {
                if (activeMember.IsVirtual)
                    return false;
                if (activeMember.IsAbstract)
                    return false;
            }
            if (activeMember.Parent is IInterfaceElement)
                return false;

            if (activeMember is IMethodPrototypeElement)
                return false;


            if (activeMember is Method)
            {
                Method method = (Method)activeMember;
                if (method.IsConstructor)
                    return false;
                if (method.IsDestructor)
                    return false;
                if (method.IsFinalizer)
                    return false;
                if (method.IsMemberFunctionConst)
                    return false;
                if (method.IsMainProcedure())
                    return false;
                if (SourceModelUtils.IsEventHandler(method))
                    return false;
            }


            if (SourceModelUtils.IsInterfaceImplementedMember(activeMember))
                return false;

            if (HasBaseClassReferences(activeMember))
                return false;

            // Resolution reports the declarations the member's body refers to, which the two
            // checks below inspect.
            ScopeReferencesResolver srResolver = new ScopeReferencesResolver();
            resolveResult = srResolver.Resolve(activeMember);

            if (HasTypeParameterReferences(activeMember, resolveResult))
                return false;

            if (HasXamlFieldReferences(activeMember, resolveResult))
                return false;

            return true;
        }

        private static string GetFilePath(IElement element)
        {
            if (element == null)
                return string.Empty;

            SourceFile file = element.FirstFile as SourceFile;
            if (file == null)
                return string.Empty;

            return file.FilePath;    
        }

        /// <summary>
        /// Reports whether the member uses a field declared by a markup tag whose file path is a
        /// prefix of the member's file path. For example, a field from Page.aspx matches a member
        /// in Page.aspx.cs, because such a field cannot follow the member into another type.
        /// </summary>
        private static bool HasXamlFieldReferences(IMemberElement member, ScopeResolveResult resolveResult)
        {
            if (member == null)
                return false;
            if (resolveResult == null)
                return false;
            if (resolveResult.Declarations == null)
                return false;
            if (resolveResult.Declarations.Length == 0)
                return false;

            // An element with no source file yields an empty path. An empty field path is a prefix
            // of every string, so it makes the StartsWith test succeed.
            string memeberDocumentPath = GetFilePath(member);
            for (int i = 0; i < resolveResult.Declarations.Length; i++)
            {
                IFieldElement field = resolveResult.Declarations[i] as IFieldElement;
                if (field == null)
                    continue;
                if (!field.IsAspxTag)
                    continue;
                string fieldPath = GetFilePath(field);
                if (memeberDocumentPath.StartsWith(fieldPath))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Any reference to a type parameter blocks the move, because the parameter may not exist
        /// in the destination type.
        /// </summary>
        static bool HasTypeParameterReferences(Member member, ScopeResolveResult resolveResult)
        {
            if (member == null)
                return false;
            if (resolveResult == null)
                return false;
            if (resolveResult.Declarations == null)
                return false;

            foreach (IElement referenceElement in resolveResult.Declarations)
            {
                ITypeParameter param = referenceElement as ITypeParameter;
                if (param != null)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// With a selection present, it must match the member's name range exactly. Without one,
        /// the caret may sit anywhere from the start of the member through the end of its name,
        /// covering modifiers and return type.
        /// </summary>
        public static bool IsValidMemberSelection(Member activeMember, TextViewSelection selection, SourcePoint caret)
        {
            if (activeMember == null || selection == null)
                return false;

            if (selection.Exists)
                return (selection.LogicalRange == activeMember.NameRange);

            SourceRange memberNameRange = new SourceRange(activeMember.Range.Start, activeMember.NameRange.End);
            return memberNameRange.Contains(caret);
        }

        /// <summary>
        /// With exactly one destination, the caption names it directly. Otherwise one submenu item
        /// is added per type, and an empty collection adds nothing.
        /// </summary>
        public static void SetupDisplayName(CheckContentAvailabilityEventArgs ea, IElementCollection types, string displayName)
        {
            if (types.Count == 1)
            {
                ea.MenuCaption = displayName + " to: " + types[0].Name;
                return;
            }

            foreach (IElement element in types)
            {
                string str = element.Name;
                ea.AddSubMenuItem(str);
            }
        }

        public static void SortMembersByType(LanguageElementCollection membersToPut)
        {
            if (membersToPut == null)
                return;
            membersToPut.Sort(new LanguageElementTypeComparer());
        }

        /// <summary>
        /// Activates the destination file, scrolls the target range into view and puts the caret at
        /// its start. Bindings on targetPoint are removed whether or not a view was found.
        /// </summary>
        public static void MakeTargetTypeVisible(TypeDeclaration targetType, SourceRange targetPoint)
        {
            if (targetType == null)
                return;
            SourceFile file = targetType.FileNode;
            if (file != null)
            {
                TextDocument document = CodeRush.File.Activate(file.Name) as TextDocument;
                if (document != null)
                {
                    TextView view = document.PrimaryView;
                    if (view != null)
                    {
                        view.MakeVisible(targetPoint);
                        view.Caret.MoveTo(targetPoint.Start);

                        // Runs twenty steps, moving right only while the character after the caret
                        // is whitespace. This skips at most twenty whitespace characters and stops
                        // moving at the first other character.
                        for (int i = 0; i < 20; i++)
                        {
                            if (Char.IsWhiteSpace(view.Caret.RightChar))
                                view.Caret.MoveRight(1);
                        }
                    }
                }
            }
            targetPoint.RemoveAllBindings();
        }

        /// <summary>
        /// Logs and returns false for a missing picker or type. It also returns false for a type
        /// with no child nodes, a last node that is not a language element, or a file that cannot
        /// be activated as a text document.
        /// </summary>
        public static bool StartTargetPicker(TargetPicker targetPicker, TypeDeclaration targetType)
        {
            if (targetPicker == null)
            {
                Log.SendErrorWithStackTrace("TargetPicker is not specified.");
                return false;
            }
            if (targetType == null)
            {
                Log.SendErrorWithStackTrace("TargetType is not found.");
                return false;
            }
            if (targetType.NodeCount == 0)
                return false;
            // The type's last child node is the picker's starting anchor, and MoveDown(1) then
            // advances the picker one step from it.
            LanguageElement targetElement = targetType.Nodes[targetType.NodeCount - 1] as LanguageElement;
            if(targetElement == null)
                return false;
            string fileName = targetType.FileNode.Name;
            TextDocument document = CodeRush.File.Activate(fileName) as TextDocument;
            if (document != null)
            {
                targetPicker.Start(document.ActiveView, targetElement);
                targetPicker.MoveDown(1);
            }
            else
                return false;
            return true;
        }
    }
}
