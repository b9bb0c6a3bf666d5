/*
 * Implements a "make member non-static" refactoring. It removes the static modifier from the
 * selected member and rewrites every reference to the member so that it is called through an
 * instance instead of through the type. The CheckAvailability handler gates the action through
 * GetAvailability and CanBeNonStatic. Apply runs ApplyRefactoring, which collects edits as
 * FileChange objects in several phases, merges edits that target the same range, applies them in
 * one compound action, and then links the renamed identifiers. Per-run state lives in
 * _AddedDeclarations, _NativeCppOC and _MovedDeclarationFullName; these are created at the start
 * of a run and cleared or reset before the next one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using System.Windows.Forms;

using DevExpress.ZenmeRix.Interop;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.ZenmeRix.Platform;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.Interop;
using DevExpress.Refactor.Diagnostics;
using DevExpress.CodeRush.VSCore;

using DevExpress.CodeRush.Core.Replacement;
using static DevExpress.Refactor.Core.UI;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;

namespace Refactor_Visibilities
{
    public class MakeMethodNonStaticPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Maps a reference's enclosing method, accessor or type to a declaration that must be
        /// inserted at the start of that block. It is recreated for each run in
        /// GetChangesWithoutAddedDeclarations and set back to null before the edits are applied.
        /// </summary>
        private Hashtable _AddedDeclarations = null;
        /// <summary>
        /// Location of a variable that was moved out of a multi-variable declaration. The moved
        /// variable becomes a new element, so after reparsing GetActiveMember looks it up by this
        /// location instead of at the caret.
        /// </summary>
        private string _MovedDeclarationFullName;
        /// <summary>
        /// Non-null only during a run in native C++. Each enclosing member that references the
        /// refactored member gets one entry, so a method with three calls shares one local instance
        /// variable.
        /// </summary>
        private Dictionary<IElement, NativeCppObjectCreation> _NativeCppOC;
        private System.ComponentModel.IContainer components;
        private DevExpress.Refactor.Core.RefactoringProvider rpMakeNonStatic;
        /// <summary>
        /// Describes one local pointer variable in a native C++ method. The variable is declared
        /// right after the method's opening brace and deleted right before its closing brace, and
        /// every rewritten reference in that method calls through it.
        /// </summary>
        private class NativeCppObjectCreation
        {
            private IElement _Method;
            private string _VariableName;
            private string _TypeName;
            public NativeCppObjectCreation(IElement method, string typeName)
            {
                _Method = method;
                _TypeName = typeName;
                // The name is derived from the type name by the naming heuristics and then made
                // unique inside the method, so it cannot collide with an existing local or
                // parameter.
                string newVariableName = DevExpress.Refactor.Core.NamingHeuristics.FormatVariableName(
                  new ObjectCreationExpression(new TypeReferenceExpression(typeName)), typeName);
                _VariableName = NamingHeuristics.MakeUniqueName(_Method as LanguageElement, newVariableName);
            }
            /// <summary>
            /// Builds a declaration of the form "T* name = new T". A leading CRLF puts it on its
            /// own line when it is inserted just after the opening brace, and the trailing
            /// terminator is removed so no blank line is added.
            /// </summary>
            private string GetDeclaration()
            {
                ObjectCreationExpression newExpression = new ObjectCreationExpression(new TypeReferenceExpression(_TypeName));
                InitializedVariable newVariable = new InitializedVariable();
                newVariable.Name = _VariableName;
                TypeReferenceExpression memberTypeReference = new TypeReferenceExpression(_TypeName);
                // The pointer type needs both the outer reference and a base type of the same name
                // before it is generated as "T*".
                memberTypeReference.BaseType = new TypeReferenceExpression(_TypeName);
                memberTypeReference.TypeReferenceType = TypeReferenceType.Pointer;
                newVariable.MemberTypeReference = memberTypeReference;
                newVariable.Expression = newExpression;
                return "\r\n" + CodeRush.StrUtil.RemoveLastLineTerminator(CodeRush.Language.GenerateElement(newVariable));
            }
            /// <summary>
            /// Builds the statement that deletes the pointer variable. It is inserted at the start
            /// of the closing brace so that it runs as the method's last statement.
            /// </summary>
            private string GetDeletion()
            {
                Expression variableReference = new ElementReferenceExpression(_VariableName);
                DeleteExpression deleteExpression = new DeleteExpression(variableReference);
                deleteExpression.AddDetailNode(variableReference);
                Statement statement = new Statement(CodeRush.Language.GenerateElement(deleteExpression));
                return CodeRush.Language.GenerateElement(statement);
            }
            /// <summary>
            /// Adds both edits to the given collection. It is called after same-range edits have
            /// been merged, so these insertions are never concatenated with reference edits.
            /// Elements that have no block get no edits.
            /// </summary>
            public void AddDeclarationAndDeletionChanges(FileChangeCollection result)
            {
                if (result == null)
                    return;
                string newDeclaration = GetDeclaration();
                string newDeletion = GetDeletion();
                IHasBlock method = _Method as IHasBlock;
                if (method == null)
                    return;
                var f = _Method.FirstFile.Name;
                result.Add(new FileChange(f, method.BlockStart.End, newDeclaration));
                result.Add(new FileChange(f, method.BlockEnd.Start, newDeletion));
            }
            public string VariableName
            {
                get { return _VariableName; }
            }
        }
        
        /// <summary>
        /// The base initialisation runs first, and then the provider captions are chosen for the
        /// language that is active at that moment.
        /// </summary>
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
            LoadUserInterfaceText();
        }
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        /// <summary>
        /// Picks the VB wording when the active language is Basic and the default wording
        /// otherwise. It sets the action hint, the display name and the description together so
        /// they always match.
        /// </summary>
        private void LoadUserInterfaceText()
        {
            if (CodeRush.Language.IsBasic)
            {
                rpMakeNonStatic.ActionHintText = DevExpress.Refactor.Core.UI.MakeMemberNonStatic.ActionHintTextVB;
                rpMakeNonStatic.DisplayName = DevExpress.Refactor.Core.UI.MakeMemberNonStatic.NameVB;
                rpMakeNonStatic.Description = DevExpress.Refactor.Core.UI.MakeMemberNonStatic.DescriptionVB;
            }
            else
            {
                rpMakeNonStatic.ActionHintText = DevExpress.Refactor.Core.UI.MakeMemberNonStatic.ActionHintText;
                rpMakeNonStatic.DisplayName = DevExpress.Refactor.Core.UI.MakeMemberNonStatic.Name;
                rpMakeNonStatic.Description = DevExpress.Refactor.Core.UI.MakeMemberNonStatic.Description;
            }
        }
        /// <summary>
        /// Compares the active language ID with the same "C/C++" string that the LanguageSupported
        /// handler accepts.
        /// </summary>
        private bool IsActiveLanguageCPP()
        {
            return CodeRush.Language.Active == "C/C++";
        }
        /// <summary>
        /// With no selection the caret alone is enough. With a selection, the selection must cover
        /// exactly the member's name; a selection that also covers the "static" keyword disables
        /// the action.
        /// </summary>
        private bool IsValidSelection(Member member, DevExpress.CodeRush.Core.TextViewSelection selection)
        {
            if (member == null || selection == null)
                return false;
            if (!selection.Exists)
                return true;
            return member.NameRange == selection.LogicalRange;
        }
        private bool IsMainMethod(Method method)
        {
            if (method == null)
                return false;
            return method.IsMainProcedure();
        }
        private bool IsConstructor(Method method)
        {
            if (method == null)
                return false;
            return method.IsConstructor;
        }
        /// <summary>
        /// True only for C++ fields that are InitializedVariable instances, that is, fields
        /// declared with an initializer. Such fields are excluded from the refactoring.
        /// </summary>
        private bool IsInitializedFiledInCpp(Member member)
        {
            if (member == null || !CodeRush.Language.IsCPlusPlus)
                return false;
            InitializedVariable field = member as InitializedVariable;
            if (field == null)
                return false;
            return field.IsField;
        }
        /// <summary>
        /// With no declared constructors the implicit public constructor can be used, so the result
        /// is true. Otherwise at least one constructor must be non-private. For example,
        /// constructors (private, public) give true, while a single private constructor gives
        /// false, because the rewritten callers could not create an instance.
        /// </summary>
        private bool HasValidConstructor(TypeDeclaration parentType)
        {
            if (parentType == null)
                return false;
            IMemberElementCollection constructors = parentType.FindMembers(parentType.Name, ElementFilters.Constructor, false);
            if (constructors == null || constructors.Count == 0)
                return true;
            bool hasPrivateConstructor = true;
            foreach (IMemberElement constructor in constructors)
            {
                if (constructor.Visibility != MemberVisibility.Private)
                    hasPrivateConstructor = false;
            }
            return !hasPrivateConstructor;
        }
        /// <summary>
        /// A reference counts as instance-capable unless it is in a static type, in a static
        /// variable's initializer, or in a static non-Main method of another type. A static method
        /// of the member's own type is allowed only when that type itself is not static.
        /// </summary>
        private bool IsReferenceInNonStaticMemberOrType(LanguageElement reference, Member member)
        {
            if (reference == null)
                return false;
            TypeDeclaration memberParentType = member.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
            TypeDeclaration parentType = reference.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
            Member referenceParentMember = reference.GetParentMethodOrPropertyOrEvent() as Member;
            if (referenceParentMember != null && referenceParentMember.IsStatic && referenceParentMember is Method && !((Method)referenceParentMember).IsMainProcedure() && parentType != null)
            {
                // The && binds tighter than ||, so this rejects either a different declaring type
                // or a static enclosing type.
                if (memberParentType != null && memberParentType.FullName != parentType.FullName || parentType.IsStatic)
                    return false;
            }
            BaseVariable referenceParentMemberVariable = GetParentBaseVariable(reference);
            if (referenceParentMemberVariable != null && referenceParentMemberVariable.IsStatic)
                return false;
            if (parentType != null && parentType.IsStatic)
                return false;
            return true;
        }
        /// <summary>
        /// Handles both assignment statements and assignment expressions by checking whether the
        /// reference is exactly the left-hand side.
        /// </summary>
        private bool IsLeftSideOfAssignment(LanguageElement reference)
        {
            Assignment assignment = reference.Parent as Assignment;
            if (assignment == null)
            {
                AssignmentExpression assignmentExpression = reference.Parent as AssignmentExpression;
                return assignmentExpression != null && assignmentExpression.LeftSide == reference;
            }
            return assignment.LeftSide == reference;
        }
        /// <summary>
        /// Rejects the member if any reference sits inside a field initializer, because such an
        /// initializer has no instance to call through. For a field or property of a struct,
        /// writing to it through a new temporary instance would change only the copy, so any
        /// reference that is an assignment target also rejects the member.
        /// </summary>
        private bool HasValidReferences(Member member)
        {
            if (member == null)
                return false;
            LanguageElementCollection references = new ReferenceSearcher().FindReferences(member.Solution as LanguageElement, member);
            if (references == null || references.Count == 0)
                return true;
            bool canSkip = (member is Variable || member is Property) && member.Parent is Struct;
            foreach (LanguageElement reference in references)
            {
                InitializedVariable field = reference.GetParent(LanguageElementType.InitializedVariable) as InitializedVariable;
                if (field != null && field.IsField)
                    return false;
                if (canSkip && IsLeftSideOfAssignment(reference))
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Runs the cheap structural checks first: constructors, operators, missing, abstract or
        /// static declaring types, Main, and DllImport methods. The reference search in
        /// HasValidReferences runs only after all of these pass.
        /// </summary>
        private bool CanBeNonStatic(Member member) 
        {
            if (member == null)
                return false;
            Method method = member as Method;
            if (IsConstructor(method))
                return false;
            if (method != null && method.IsClassOperator)
                return false;
            TypeDeclaration memberParentType = member.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
            if (memberParentType == null)
                return false;
            if (memberParentType.IsAbstract)
                return false;
            if (memberParentType.IsStatic)
                return false;
            if (IsMainMethod(method))
                return false;
            if (method != null && method.HasDllImportAttribute)
                return false;
            if (!HasValidConstructor(memberParentType))
                return false;
            if (!HasValidReferences(member))
                return false;
            if (IsInitializedFiledInCpp(member))
                return false;
            return true;
        }
        /// <summary>
        /// The caret must lie between the start of the member and the end of its name. For "public
        /// static void Run()" that covers "public static void Run" but not the parameter list or
        /// the body. Extern methods are excluded in every language, and class operators are
        /// excluded here for C#.
        /// </summary>
        private bool GetAvailability(CheckContentAvailabilityEventArgs ea) 
        {
            if (ea == null)
                return false;
            Member member = GetActiveMember(ea.Element);
            if (member == null || !member.IsStatic)
                return false;
            SourceRange signatureRange = new SourceRange(member.Range.Start, member.NameRange.End);
            if (!signatureRange.Contains(ea.TextViewCaret.SourcePoint))
                return false;
            if (!this.IsValidSelection(member, ea.TextView.Selection))
                return false;
            Method method = member as Method;
            if (method != null)
            {
                if ((CodeRush.Language.IsCSharp && method.IsClassOperator) || method.IsExtern)
                    return false;
            }
            return CanBeNonStatic(member);
        }
        /// <summary>
        /// After a variable has been moved out of a declaration list, the active element at the
        /// caret no longer matches it. The saved location is used instead, resolved against the
        /// freshly parsed source.
        /// </summary>
        private Member GetActiveMember()
        {
            if (!string.IsNullOrEmpty(_MovedDeclarationFullName))
            {
                IElement declaration = CodeRush.Source.GetDeclaration(CodeRush.Caret.SourcePoint, _MovedDeclarationFullName);
                if (declaration == null)
                    return null;
                return (declaration.ToLanguageElement() as Member);
            }
            return GetActiveMember(CodeRush.Source.Active);
        }
        /// <summary>
        /// Accepts the member itself, the nearest Member ancestor, or the direct parent, so a caret
        /// on a name or keyword inside the declaration still resolves to the member.
        /// </summary>
        private Member GetActiveMember(LanguageElement element)
        {
            if (element == null)
                return null;
            Member member = element as Member;
            if (member == null)
                member = element.GetParent(LanguageElementType.Member) as Member;
            if (member == null)
                member = element.Parent as Member;
            return member;
        }
        /// <summary>
        /// A file node itself has no FileNode, so it is accepted as its own file. The buffer for a
        /// file that is not yet open is opened so linked identifiers can be placed in files the
        /// user has not opened.
        /// </summary>
        private ITextBuffer GetTextBuffer(LanguageElement element)
        {
            if (element == null)
                return null;
            SourceFile sourceFile = element.FileNode;
            if (sourceFile == null)
            {
                sourceFile = element as SourceFile;
                if (sourceFile == null)
                    return null;
            }
            string fileName = sourceFile.Name;

            ITextBuffer textBuffer = CodeRush.TextBuffers[fileName];
            if (textBuffer == null)
                textBuffer = CodeRush.TextBuffers.Open(fileName);

            return textBuffer;
        }
        /// <summary>
        /// The reference must implement IHasQualifier. If its qualifier is itself a method
        /// reference, that reference's own qualifier is returned one level up.
        /// </summary>
        private Expression GetQualifier(LanguageElement reference)
        {
            if (reference == null)
                return null;
            Expression qualifier = ((IHasQualifier)reference).Qualifier;
            if (qualifier == null)
                return null;
            if (qualifier is IMethodReferenceExpression)
            {
                qualifier = ((IHasQualifier)qualifier).Qualifier;
            }
            return qualifier;
        }
        /// <summary>
        /// Added declarations are grouped by the closest method or accessor. References outside any
        /// method, such as in field initializers, fall back to the enclosing type.
        /// </summary>
        private LanguageElement GetKeyFromReference(LanguageElement reference)
        {
            if (reference == null)
                return null;
            LanguageElement key = reference.GetParentMethodOrAccessor();
            if (key == null)
                key = reference.GetParentClassInterfaceStructOrModule();
            return key;
        }
        private LanguageElement GetAddedDeclaration(LanguageElement reference)
        {
            if (reference == null)
                return null;
            LanguageElement key = GetKeyFromReference(reference);
            if (key == null)
                return null;
            // Returns null when nothing was recorded for the key. Only PushAddedDeclaration and
            // RemoveAddedDeclaration change the table.
            return _AddedDeclarations[key] as LanguageElement;
        }
        private void RemoveAddedDeclaration(LanguageElement reference)
        {
            if (reference == null || _AddedDeclarations == null)
                return;
            LanguageElement key = GetKeyFromReference(reference);
            if (key == null)
                return;
            _AddedDeclarations.Remove(key);
        }
        private void PushAddedDeclaration(LanguageElement reference, LanguageElement declaration)
        {
            if (reference == null || declaration == null || _AddedDeclarations == null)
                return;
            LanguageElement key = GetKeyFromReference(reference);
            if (key == null)
                return;
            // Hashtable.Add throws on a duplicate key. GetNewReference checks GetAddedDeclaration
            // before reaching this through GetExpression, so each key is pushed at most once in
            // that path.
            _AddedDeclarations.Add(key, declaration);
        }
        /// <summary>
        /// An existing local, parameter or field can be reused as the instance only when its type
        /// is the declaring type. It must also be uninitialised or initialised with an object
        /// creation, and it must be either in the same method as the reference or a field that is
        /// not short-initialised.
        /// </summary>
        private bool IsElementValidForReference(LanguageElement element, LanguageElement reference, TypeDeclaration parentType)
        {
            if (element == null || reference == null || parentType == null)
                return false;
            InitializedVariable valElement = element as InitializedVariable;
            Param paramElement = element as Param;
            string elementType = String.Empty;
            if (valElement != null)
                elementType = valElement.MemberType;
            if (paramElement != null)
                elementType = paramElement.ParamType;
            if (String.IsNullOrEmpty(elementType))
                return false;
            if (elementType != parentType.Name)
            {
                if (IsActiveLanguageCPP())
                {
                    // In C++ the last character is dropped before comparing, so a pointer type
                    // "Widget*" matches the type name "Widget".
                    if (elementType.Substring(0, elementType.Length - 1) != parentType.Name)
                        return false;
                }
                else
                    return false;
            }
            if (valElement != null && valElement.Expression != null && !(valElement.Expression is ObjectCreationExpression))
                return false;
            if (paramElement != null && paramElement.InsideProperty)
                return false;
            if (element.GetParentMethodOrAccessor() == reference.GetParentMethodOrAccessor())
                return true;
            if (valElement != null && valElement.IsField && !valElement.IsShortInitialize)
                return true;
            return false;
        }
        /// <summary>
        /// Extends the element's range up to the next sibling so that the separating whitespace is
        /// deleted as well. The last element in a method instead ends at the closing brace, and
        /// when it is on a different line from that brace, the start offset is adjusted to the
        /// offset at which the brace begins.
        /// </summary>
        private SourceRange GetDeleteRange(LanguageElement element)
        {
            SourceRange eRange =  new SourceRange(element.Range);
            if (element.NextSibling != null)
            {
                eRange.End = element.NextSibling.Range.Start;
            }
            else
            {
                Method method = element.Parent as Method;
                if (method != null && !method.BlockEnd.Start.IsEmpty)
                {
                    eRange.End = method.BlockEnd.Start;
                    if (eRange.Start.Line != method.BlockEnd.End.Line)
                        eRange.Start.Offset = method.BlockEnd.Start.Offset;
                }
            }
            return eRange;
        }
        /// <summary>
        /// Looks for a reusable instance among the local declarations of the reference's type. A
        /// match declared before the reference is used as is. A match declared after it is deleted,
        /// and needAddDeclaration stays true, so the caller re-inserts a clone at the start of the
        /// block where the reference can see it.
        /// </summary>
        private LanguageElement GetValidDeclaration(LanguageElement reference, FileChangeCollection changes, TypeDeclaration memberParentType,out bool needAddDeclaration)
        {
            needAddDeclaration = true;
            TypeDeclaration referenceType = reference.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
            if (referenceType == null)
                return null;
            ArrayList localDeclarations = SourceModelUtils.CollectLocalDeclarations(referenceType);
            for (int i = 0; i < localDeclarations.Count; i++)
            {
                LanguageElement element = localDeclarations[i] as LanguageElement;
                if (element != null && IsElementValidForReference(element, reference, memberParentType))
                {
                    if (element.StartsBefore(reference.Range.Start))
                        needAddDeclaration = false;
                    else
                        changes.Add(new FileChange(element.FileNode.Name, GetDeleteRange(element), String.Empty));
                    return element;
                }
            }
            return null;
        }
        /// <summary>
        /// When no reusable declaration exists, a new object creation is built. For a reference
        /// inside a field, and in any language other than Basic, the bare creation expression is
        /// returned so the call becomes inline, as in "new Helper().Run()". In Basic the variable
        /// is recorded for insertion at the block start and referenced by name.
        /// </summary>
        private Expression GetExpression(LanguageElement reference, FileChangeCollection changes, TypeDeclaration memberParentType)
        {
            if (reference == null || changes == null || memberParentType == null)
                return null;
            bool needAddDeclaration = true;
            LanguageElement validDeclaration = GetValidDeclaration(reference, changes, memberParentType,out needAddDeclaration);
            if (validDeclaration == null)
            {
                validDeclaration = GetNewObjectCreation(reference, memberParentType);
                InitializedVariable variable = reference.Parent as InitializedVariable;
                if ((variable != null && variable.IsField) || !CodeRush.Language.IsBasic)
                   return ((InitializedVariable)validDeclaration).Expression;
            }
            if (needAddDeclaration)
            {
                PushAddedDeclaration(reference, validDeclaration.Clone() as LanguageElement);
            }
            return new ElementReferenceExpression(validDeclaration.Name);
        }
        /// <summary>
        /// An out parameter whose first reference is an assignment to itself needs no argument
        /// value and yields an empty string. Other parameters get the default value of their type,
        /// taken from the full type name when it resolves and from the type reference otherwise.
        /// </summary>
        private string GetParamInitialization(Param param)
        {
            if (param == null)
                return String.Empty;
            if (param.IsOutParam)
            {
                ArrayList references = param.References;
                if (references != null && references.Count > 0)
                {
                    Assignment assignment = ((LanguageElement)references[0]).GetParent(LanguageElementType.Assignment) as Assignment;
                    if (assignment != null && assignment.LeftSide != null && assignment.Expression != null && assignment.LeftSide.Name == param.Name)
                        return String.Empty;
                }
            }
            string fullTypeName = CodeRush.Language.GetFullTypeName(param.MemberType);
            string defaultValue;
            if (CodeRush.StrUtil.IsNullOrEmpty(fullTypeName))
                defaultValue = DefaultValueGenerator.GenerateDefaultValueForType(param.MemberTypeReference);
            else
                defaultValue = DefaultValueGenerator.GenerateDefaultValueForType(fullTypeName);
            return defaultValue;
        }
        /// <summary>
        /// Chooses the non-private constructor with the fewest parameters, keeping the earlier one
        /// on a tie. With constructors (int) and (int, string), one default argument is generated.
        /// If no constructor is usable the collection is empty, and it is null only when no type is
        /// given.
        /// </summary>
        private ExpressionCollection GetConstructorArguments(TypeDeclaration parentType)
        {
            ExpressionCollection ctorArguments = null;
            if (parentType == null)
                return ctorArguments;
            IMemberElementCollection constructors = parentType.FindMembers(parentType.Name, ElementFilters.Constructor, false);
            ExpressionCollection defaultArguments = new ExpressionCollection();
            if (constructors != null)
            {
                LanguageElementCollection ctorWithMinArguments = null;
                foreach(IMemberElement constructor in constructors)
                {
                    Method method = constructor.ToLanguageElement() as Method;
                    if (method != null && method.Visibility != MemberVisibility.Private)
                    {
                        if (ctorWithMinArguments == null || ctorWithMinArguments.Count > method.Parameters.Count)
                            ctorWithMinArguments = method.Parameters;
                    }
                }
                if (ctorWithMinArguments != null)
                {
                    foreach (Param param in ctorWithMinArguments)
                    {
                        defaultArguments.Add(new SnippetExpression(GetParamInitialization(param)));
                    }
                }
            }
            return defaultArguments;
        }
        /// <summary>
        /// The variable name is formatted from the type name and then made unique within the type
        /// that contains the reference.
        /// </summary>
        private string GetObjectCreationName(LanguageElement target, TypeDeclaration parentType)
        {
            if (target == null || parentType == null)
                return String.Empty;
            MethodReferenceExpression newPointerObjectCreation =
                new MethodReferenceExpression(parentType.Name, SourceRange.Empty);
            string varName = parentType.Name;
            varName = DevExpress.Refactor.Core.NamingHeuristics.FormatVariableName(newPointerObjectCreation, varName);
            varName = NameCollision.GetUniqueNameInsideScope(target.GetParentTypeDeclaration(), varName, CodeRush.Language.IsCaseSensitive);     
            return varName;
        }
        /// <summary>
        /// When the reference is qualified, its qualifier text is used as the created type. For
        /// example "Helper.Run()" creates "Helper", and the type name is the fallback otherwise.
        /// Managed classes in projects without the old compile syntax get the managed creation
        /// form, and any C++ creation is typed as a pointer.
        /// </summary>
        private InitializedVariable GetNewObjectCreation(LanguageElement reference, TypeDeclaration memberParentType)
        {
            Expression qualifier = GetQualifier(reference);
            string qualifierName = String.Empty;
            if (qualifier != null)
                qualifierName = CodeRush.Language.GenerateElement(qualifier);
            else
                qualifierName = memberParentType.Name;

            ExpressionCollection ctorArguments = GetConstructorArguments(memberParentType);
            ElementBuilder builder = CodeRush.Language.GetElementBuilder(CodeRush.Language.Active);
            Expression expr = builder.BuildObjectCreationExpression(qualifierName, ctorArguments);
            TypeReferenceExpression memberType = new TypeReferenceExpression(qualifierName);
            ProjectElement project = memberParentType.Project as ProjectElement;
            if (memberParentType is ManagedClass && project != null && !project.HasOldSyntaxCompileOptions)
            {
                memberType.IsManaged = true;
                expr = builder.BuildManagedObjectCreationExpression(qualifierName, ctorArguments);
            }
            if (IsActiveLanguageCPP())
            {
                memberType.BaseType = new TypeReferenceExpression(qualifierName);
                memberType.TypeReferenceType = DevExpress.CodeRush.StructuralParser.TypeReferenceType.Pointer;
            }
            InitializedVariable field = new InitializedVariable(CodeRush.Language.GenerateElement(memberType),
                                                    GetObjectCreationName(reference, memberParentType),
                                                    expr);
            field.IsObjectCreationInit = true;
            return field;
        }
        /// <summary>
        /// C++ uses a pointer member reference on the instance, and other languages use ordinary
        /// member access.
        /// </summary>
        private MethodCallExpression GetMethodCallExpression(ElementBuilder builder, Expression qualifier, string name, ExpressionCollection arguments)
        {
            MethodCallExpression expr = builder.BuildMethodCallExpression(name, arguments);
            if (IsActiveLanguageCPP())
                expr.Qualifier = new PointerMethodReference(qualifier, name, SourceRange.Empty);
            else
                expr.Qualifier = new MethodReferenceExpression(qualifier, name, SourceRange.Empty);
            return expr;
        }
        private MethodCall GetMethodCall(ElementBuilder builder, Expression qualifier, string name, ExpressionCollection args)
        {
            MethodCall methodCall = builder.BuildMethodCall(name, args, qualifier);
            if (IsActiveLanguageCPP()) //workaround
                methodCall.Qualifier = new PointerMethodReference(qualifier, name, SourceRange.Empty);
            return methodCall;
        }
        private ElementReferenceExpression GetElementReferenceExpression(ElementBuilder builder, Expression qualifier, string name)
        {
            if (IsActiveLanguageCPP()) //workaround
                return new PointerElementReference(qualifier, name, SourceRange.Empty);
            return builder.BuildQualifiedElementReference(qualifier, name);
        }
        /// <summary>
        /// Only method calls, method call expressions and element references are rewritten. Any
        /// other reference kind gives null, and GetFileChange then skips that reference.
        /// </summary>
        private LanguageElement GetChangedReference(LanguageElement reference, Expression qualifier)
        {
            if (reference == null)
                return null;
            LanguageElement newReference = null;
            ElementBuilder builder = CodeRush.Language.GetElementBuilder(CodeRush.Language.Active);
            if (builder == null)
                return null;
            if (reference is MethodCall)
            {
                newReference = GetMethodCall(builder, qualifier, reference.Name, ((MethodCall)reference).Arguments);
            }
            if (reference is MethodCallExpression)
            {
                newReference = GetMethodCallExpression(builder, qualifier, reference.Name, ((MethodCallExpression)reference).Arguments);
            }
            if (reference is ElementReferenceExpression)
            {
                newReference = GetElementReferenceExpression(builder, qualifier, reference.Name);
            }
            return newReference;
        }
        /// <summary>
        /// Climbs through detail nodes only, so it finds a variable whose initializer holds the
        /// reference but stops at the first node that is not a detail.
        /// </summary>
        private BaseVariable GetParentBaseVariable(LanguageElement reference)
        {
            if (reference == null)
                return null;
            BaseVariable result = null;
            while (result == null && reference != null && reference.IsDetailNode)
            {
                result = reference.Parent as BaseVariable;
                reference = reference.Parent;
            }
            return result;
        }
        private bool IsParentField(LanguageElement reference)
        {
            if (reference == null)
                return false;
            BaseVariable parentField = GetParentBaseVariable(reference);
            if (parentField == null)
                return false;
            return parentField.IsField;
        }
        /// <summary>
        /// Two types are treated as the same when their Location strings match.
        /// </summary>
        private bool IsEqualLocation(LanguageElement reference, TypeDeclaration memberParentType)
        {
            if (reference == null || memberParentType == null)
                return false;
            TypeDeclaration referenceParentType = reference.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
            if (referenceParentType == null)
                return false;
            return referenceParentType.Location == memberParentType.Location;
        }
        /// <summary>
        /// Searches the descendant tree recursively and compares types by FullName, so a reference
        /// from a grandchild type also counts.
        /// </summary>
        private bool IsInDescendants(LanguageElement reference, ITypeElement memberParentType)
        {
            if (reference == null || memberParentType == null)
                return false;
            ITypeElement referenceParentType = reference.GetParentClassInterfaceStructOrModule() as ITypeElement;
            if (referenceParentType == null)
                return false;
            ITypeElement[] descendants = memberParentType.GetDescendants();
            if (descendants == null)
                return false;
            foreach (ITypeElement descendant in descendants)
            {
                if (referenceParentType.FullName == descendant.FullName)
                    return true;
                if (IsInDescendants(reference, descendant))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Basic always keeps the created instance. Elsewhere the qualifier can be dropped for a
        /// reference in an instance member of the same type, or in a descendant type, because the
        /// member is then reachable on the current instance. A static member of the same type still
        /// needs an object.
        /// </summary>
        private bool NeedObjectCreation(LanguageElement reference, TypeDeclaration memberParentType)
        {
            if (reference == null || memberParentType == null)
                return false;
            if (CodeRush.Language.IsBasic)
                return true;
            Member referenceParentMember = reference.GetParent(LanguageElementType.Member) as Member;
            if (IsEqualLocation(reference, memberParentType))
            {
                if (referenceParentMember != null)
                {
                    if (!referenceParentMember.IsStatic)
                        return false;
                }
                else
                    return false;
            }
            if (IsInDescendants(reference, memberParentType))
                return false;
            return true;
        }
        /// <summary>
        /// Chooses the instance expression for one reference. In native C++ the method's shared
        /// pointer variable is used. In other non-Basic code, top-level references, field
        /// initializers and static methods get an inline creation. Remaining cases reuse an added
        /// or existing declaration. An inline creation that turns out to be unnecessary is
        /// discarded, leaving an unqualified call.
        /// </summary>
        private LanguageElement GetNewReference(LanguageElement reference, FileChangeCollection changes, TypeDeclaration memberParentType)
        {
           if (reference == null || changes == null || memberParentType == null)
               return null;
           Expression qualifier;
           NativeCppObjectCreation cppOC = null;
           IElement parentMethod = reference.GetParent(LanguageElementType.Member) as IElement;
           // TryGetValue also fills cppOC when the method already has an entry, so a method's
           // later references reuse the same variable.
           if (_NativeCppOC != null && parentMethod != null && !_NativeCppOC.TryGetValue(parentMethod, out cppOC))
           {
               cppOC = new NativeCppObjectCreation(parentMethod, memberParentType.Name);
               _NativeCppOC.Add(parentMethod, cppOC);
           }

           bool createObjectForValue = !CodeRush.Language.IsBasic;
           if (cppOC != null)
               qualifier = new ElementReferenceExpression(cppOC.VariableName);
           else if (createObjectForValue && (!reference.IsDetailNode || IsParentField(reference) || (parentMethod != null && ((Member)parentMethod).IsStatic)))
               qualifier = ((InitializedValue)GetNewObjectCreation(reference, memberParentType)).Expression;
           else
           {
               LanguageElement createdElement = GetAddedDeclaration(reference);
               if (createdElement != null)
                   qualifier = new ElementReferenceExpression(createdElement.Name);
               else
                   qualifier = GetExpression(reference, changes, memberParentType);
           }
           // Dropping the qualifier here also removes any declaration queued for this block, so no
           // unused instance variable is inserted.
           if (!NeedObjectCreation(reference, memberParentType) && qualifier is ObjectCreationExpression)
           {
               qualifier = null;
               RemoveAddedDeclaration(reference);
           }
           else if (IsActiveLanguageCPP() && qualifier is ObjectCreationExpression)//workaround
               qualifier = new ParenthesizedExpression(qualifier);
           return GetChangedReference(reference, qualifier);
        }
        /// <summary>
        /// Method-call statements whose source expression is already qualified by a single
        /// unqualified name, and that sit in the declaring type itself, are left unchanged. The
        /// type comparison uses reference identity.
        /// </summary>
        private bool ShouldSkipReferenceChangeForMethodCall(TypeDeclaration memberParentType, LanguageElement reference)
        {
            MethodCall methodCall = reference as MethodCall;
            if (methodCall == null)
                return false;
            MethodCallExpression methodCallExpression =
                methodCall.SourceExpression as MethodCallExpression;
            if (methodCallExpression == null || methodCallExpression.Qualifier == null)
                return false;
            ReferenceExpressionBase reMethodCallExpressionQualifier =
                methodCallExpression.Qualifier as ReferenceExpressionBase;
            if (reMethodCallExpressionQualifier == null || reMethodCallExpressionQualifier.Qualifier != null)
                return false;
            TypeDeclaration referenceParentType = reference.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
            if (referenceParentType == null)
                return false;
            return referenceParentType == memberParentType;
        }
        /// <summary>
        /// The whole range of the original reference is replaced with the generated text. The line
        /// terminator the generator appends is removed so the surrounding code stays on the same
        /// line.
        /// </summary>
        private DevExpress.CodeRush.Core.Replacement.FileChange GetFileChange(Member member, LanguageElement reference, FileChangeCollection changes)
        {
            if (member == null || reference == null || changes == null)
                return null;
            SourceFile referenceFile = reference.FileNode;
            if (referenceFile == null)
                return null;
            string fileName = referenceFile.Name;
            TypeDeclaration memberParentType = member.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
            if (ShouldSkipReferenceChangeForMethodCall(memberParentType, reference))
                return null;
            LanguageElement newReference = GetNewReference(reference, changes, memberParentType);
            if (newReference == null)
                return null;
            string refText = CodeRush.Language.GenerateElement(newReference);
            refText = CodeRush.StrUtil.RemoveLastLineTerminator(refText);         
            DevExpress.CodeRush.Core.Replacement.FileChange fileChange = new DevExpress.CodeRush.Core.Replacement.FileChange(fileName, reference.Range, refText);

            return fileChange;
        }
        /// <summary>
        /// Widens the static keyword's range by one column so the trailing space goes with it. For
        /// example, "static " at columns 8 to 14 becomes 8 to 15, so "public static int" becomes
        /// "public int".
        /// </summary>
        private SourceRange GetStaticRangeWithSpace(Member member)
        {
            if (member == null || member.StaticRange.IsEmpty)
                return SourceRange.Empty;
            SourceRange rangeWithSpaces = new SourceRange(member.StaticRange);
            rangeWithSpaces.End.Offset++;
            return rangeWithSpaces;
        }
        /// <summary>
        /// For "static int a, b, c;" where b is the member, a non-static copy of b is inserted as
        /// its own declaration after the end of c, and b is cut from the list. Cutting the last
        /// variable starts one column before the end of the previous variable's range, and cutting
        /// the first variable starts at its name.
        /// </summary>
        private void MoveFromMultiDeclaration(Member member,FileChangeCollection changes, Variable variable)
        {
            this._MovedDeclarationFullName = variable.Location;
            Variable newVariableDeclaration = variable.Clone() as Variable;
            // The clone is unlinked from its siblings so that generating it produces one
            // standalone declaration.
            newVariableDeclaration.IsStatic = false;
            newVariableDeclaration.SetPreviousVariable(null);
            newVariableDeclaration.SetNextVariable(null);
            SourceRange centralLogicalRange = new SourceRange(variable.LastVariable.Range.End);
            SourceRange parentLogicalRange = variable.Range;
            if (variable.IsEnd)
            {
                SourcePoint firstPoint = variable.PreviousVariable.Range.End;
                SourcePoint secondPoint = variable.NameRange.End;
                parentLogicalRange = new SourceRange(firstPoint.Line, firstPoint.Offset - 1, secondPoint.Line, secondPoint.Offset);
            }
            if (variable.IsStart)
                parentLogicalRange = new SourceRange(variable.NameRange.Start, variable.Range.End);
            string text = Environment.NewLine + CodeRush.Language.GenerateElement(newVariableDeclaration);
            text = CodeRush.StrUtil.RemoveLastLineTerminator(text);
            changes.Add(new DevExpress.CodeRush.Core.Replacement.FileChange(member.FileNode.Name, centralLogicalRange, text));
            changes.Add(new DevExpress.CodeRush.Core.Replacement.FileChange(member.FileNode.Name, parentLogicalRange, ""));
        }
        /// <summary>
        /// Clears the saved location first, so a previous run's value cannot redirect
        /// GetActiveMember. Members with no static keyword range add no change.
        /// </summary>
        private void RemoveStaticKeyword(Member member, FileChangeCollection changes)
        {
            this._MovedDeclarationFullName = null;
            if (member == null)
                return;
            Variable variable = member as Variable;
            if (variable != null && variable.IsInDeclarationList)
            {
                MoveFromMultiDeclaration(member, changes, variable);
                return;
            }
            SourceRange staticRange = GetStaticRangeWithSpace(member);
            if (staticRange.IsEmpty)
                return;
            DevExpress.CodeRush.Core.Replacement.FileChange fileChange = new DevExpress.CodeRush.Core.Replacement.FileChange(member.FileNode.Name, staticRange, String.Empty);
            changes.Add(fileChange);
        }
        private void SetupMemberReference(Member member, LanguageElement reference, FileChangeCollection changes)
        {
            if (member == null || reference == null)
                return;
            DevExpress.CodeRush.Core.Replacement.FileChange fileChange = GetFileChange(member, reference, changes);
            if (fileChange != null)
                changes.Add(fileChange);
        }
        /// <summary>
        /// Resets the added-declaration table before rewriting references, because GetNewReference
        /// fills it while producing edits. The static keyword is removed last, after every
        /// reference edit.
        /// </summary>
        private FileChangeCollection GetChangesWithoutAddedDeclarations(Member member)
        {
            _AddedDeclarations = new Hashtable();
            FileChangeCollection changes = new FileChangeCollection();
            LanguageElementCollection references = new ReferenceSearcher().FindReferences(member.Solution as LanguageElement, member);
            if (references != null && references.Count > 0)
            {
                foreach(LanguageElement reference in references)
                {
                    SetupMemberReference(member, reference, changes);
                }
            }
            RemoveStaticKeyword(member, changes);
            return changes;
        }
        /// <summary>
        /// Only keys that are delimited blocks produce inserts, placed at the start of their code
        /// range. Declarations keyed to other elements are dropped.
        /// </summary>
        private FileChangeCollection GetChangesAddedDeclarations()
        {
            FileChangeCollection addedChanges = new FileChangeCollection();
            if (_AddedDeclarations == null || _AddedDeclarations.Count == 0)
                return addedChanges;
            IDictionaryEnumerator en = _AddedDeclarations.GetEnumerator();
            while (en.MoveNext())
            {
                DelimiterCapableBlock block = en.Key as DelimiterCapableBlock;
                if (block != null)
                {
                    LanguageElement newElementDeclaration = (LanguageElement)en.Value;
                    string newText = CodeRush.Language.GenerateElement(newElementDeclaration);
                    addedChanges.Add(new DevExpress.CodeRush.Core.Replacement.FileChange(((LanguageElement)block.FileNode).Name, new SourceRange(block.BlockCodeRange.Start), newText));
                }
            }
            return addedChanges;
        }
        /// <summary>
        /// Several edits can target the same file and range, such as two inserts at one block
        /// start. These are merged into one change whose text joins them in list order, so inserts
        /// "A" then "B" become "AB". The list is traversed in O(n²).
        /// </summary>
        private FileChangeCollection GetCombinedChangesIfNeeded(FileChangeCollection changes)
        {
            FileChangeCollection result = new FileChangeCollection();
            ArrayList addedNumbers = new ArrayList();
            for (int i = 0; i < changes.Count; i++)
            {
                if (!addedNumbers.Contains(i))
                {
                    FileChange firstChange = changes[i];
                    string newChangedText = firstChange.Text;
                    for (int j = i + 1; j < changes.Count; j++)
                    {
                        FileChange nextChange = changes[j];
                        if (firstChange.File == nextChange.File && firstChange.Range == nextChange.Range)
                        {
                            newChangedText += nextChange.Text;
                            addedNumbers.Add(j);
                        }
                    }
                    result.Add(new FileChange(firstChange.File, firstChange.Range, newChangedText));
                }
            }
            return result;
        }
		/// <summary>
		/// The order matters. Reference edits are collected first because they fill
		/// _AddedDeclarations. The declaration inserts are placed ahead of them so that they come
		/// first when merged. Native C++ pointer declarations are added only after merging. Per-run
		/// state is cleared before the edits are applied.
		/// </summary>
		private void MakeMemberNonStatic(TextDocument document, TextView textView, Member member)
		{
            if (document == null || member == null)
                return;
            if (CodeRush.Language.IsNativeCPlusPlus)
                _NativeCppOC = new Dictionary<IElement, NativeCppObjectCreation>();
            FileChangeCollection changes = GetChangesWithoutAddedDeclarations(member);
            FileChangeCollection addedChanges = GetChangesAddedDeclarations();
            addedChanges.AddRange(changes);
            FileChangeCollection combinedChanges = GetCombinedChangesIfNeeded(addedChanges);
            if (_NativeCppOC != null)
            {
                foreach(NativeCppObjectCreation objectCreation in _NativeCppOC.Values)
                    if (objectCreation != null)
                        objectCreation.AddDeclarationAndDeletionChanges(combinedChanges);
            }
            _AddedDeclarations = null;
            _NativeCppOC = null;
            CodeRush.File.ApplyChanges(combinedChanges, true, true);
            SetLinks(textView);
        }
		/// <summary>
		/// All edits across files are grouped into one compound action under the provider's display
		/// name, and the linked identifiers share one group. Both are closed in finally even if the
		/// refactoring throws, and exceptions are logged rather than rethrown.
		/// </summary>
		private void ApplyRefactoring(TextDocument document, TextView textView, Member member)
		{
			if (document == null) { Log.SendErrorWithStackTrace("Document is null."); return; }
            if (member == null) { Log.SendErrorWithStackTrace("Method is null."); return; }
            ICompoundAction compoundAction = CodeRush.TextBuffers.NewMultiFileCompoundAction(rpMakeNonStatic.DisplayName, true);
            IMultiLidContainerGroup multiIDs = CodeRush.LinkedIdentifiers.OpenMultiLidContainerGroup();
			try
			{
                MakeMemberNonStatic(document, textView, member);
			}
			catch (Exception e)
			{
				Log.SendException(DevExpress.Refactor.Core.UI.MakeMemberNonStatic.Name, e);
			}
            finally
            {
                multiIDs.Close();
                compoundAction.Close();
            }
		}
        /// <summary>
        /// Reparses first so the member and its references reflect the applied edits before they
        /// are searched again.
        /// </summary>
        private void SetLinks(TextView textView)
        {
            CodeRush.Source.ParseIfTextChanged();
            Member member = GetActiveMember();
            if (member == null)
                return;

            int referencesCount = LinkReferences(member);
            LinkElement(textView, member, referencesCount);
        }
        /// <summary>
        /// Links every reference's name so the member can be renamed in one step. References whose
        /// file cannot be opened are skipped but are still counted.
        /// </summary>
        private int LinkReferences(LanguageElement element)
        {
            LanguageElementCollection references = new ReferenceSearcher().FindReferences(element.Solution as LanguageElement, element);
            foreach (LanguageElement reference in references)
            {
                ITextBuffer textBuffer = GetTextBuffer(reference);
                if (textBuffer != null)
                    CodeRush.LinkedIdentifiers.AddMultiLink(textBuffer, reference.NameRange, reference.Name);
            }
            return references.Count;
        }
        /// <summary>
        /// With no references the caret is simply moved to the member's name. Otherwise the name
        /// joins the linked group and is selected from end to start.
        /// </summary>
        private void LinkElement(TextView textView, LanguageElement element, int referencesCount)
        {
            if (textView == null || element == null)
                return;
            if (referencesCount == 0)
            {
                textView.Caret.MoveTo(element.NameRange.Start);
            }
            else
            {
                ITextBuffer textBuffer = GetTextBuffer(element);
                if(textBuffer == null)
                    return;
                CodeRush.LinkedIdentifiers.AddMultiLink(textBuffer, element.NameRange, element.Name);
                textView.Selection.Set(element.NameRange.End, element.NameRange.Start);
            }
        }
        /// <summary>
        /// The captions are set only when the action is available, with the VB wording in Basic.
        /// </summary>
        private void rpMakeNonStatic_CheckAvailability(object sender, DevExpress.CodeRush.Core.CheckContentAvailabilityEventArgs ea) {
            ea.Available = GetAvailability(ea);
            if (ea.Available)
            {
                if (CodeRush.Language.IsBasic)
                {
                    ea.MenuCaption = DevExpress.Refactor.Core.UI.MakeMemberNonStatic.NameVB;
                    ea.HintCaption = DevExpress.Refactor.Core.UI.MakeMemberNonStatic.NameVB;
                }
                else
                {
                    ea.MenuCaption = DevExpress.Refactor.Core.UI.MakeMemberNonStatic.Name;
                    ea.HintCaption = DevExpress.Refactor.Core.UI.MakeMemberNonStatic.Name;
                }
            }
        }
        private void rpMakeNonStatic_LanguageSupported(DevExpress.CodeRush.Core.LanguageSupportedEventArgs ea) {
            ea.Handled = (ea.LanguageID == "CSharp" || ea.LanguageID == "Basic" || ea.LanguageID == "C/C++");
          }
        /// <summary>
        /// The action works on the element from the event arguments, not on the caret position.
        /// </summary>
        private void rpMakeNonStatic_Apply(object sender, DevExpress.CodeRush.Core.ApplyContentEventArgs ea) {
            if (sender == null || ea == null)
                return;
			Member member = GetActiveMember(ea.Element);
            if (member == null)
                return;
            this.ApplyRefactoring(ea.TextDocument, ea.TextView, member);
		}
        /// <summary>
        /// The preview strikes through the static keyword and its trailing space, which is the same
        /// range RemoveStaticKeyword deletes for a member outside a declaration list.
        /// </summary>
        private void rpMakeNonStatic_PreparePreview(object sender, DevExpress.CodeRush.Core.PrepareContentPreviewEventArgs ea) {
            Member member = GetActiveMember(ea.Element);
            SourceRange staticRange = GetStaticRangeWithSpace(member);
            ea.AddStrikethrough(staticRange);
		}

        public MakeMethodNonStaticPlugIn()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Disposes the designer container, which owns the refactoring provider created in
        /// InitializeComponent.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Registers the provider and wires its four events. AutoUndo is off, and the undo grouping
        /// comes from the compound action opened in ApplyRefactoring.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.rpMakeNonStatic = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpMakeNonStatic)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpMakeNonStatic
            // 
            this.rpMakeNonStatic.ActionHintText = "Make Member Non-static";
            this.rpMakeNonStatic.AutoActivate = true;
            this.rpMakeNonStatic.AutoUndo = false;
            this.rpMakeNonStatic.Description = "";
            this.rpMakeNonStatic.DisplayName = "Make Member Non-static";
            this.rpMakeNonStatic.ProviderName = "Make Member Non-static";
            this.rpMakeNonStatic.Register = true;
            this.rpMakeNonStatic.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpMakeNonStatic_LanguageSupported);
            this.rpMakeNonStatic.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpMakeNonStatic_Apply);
            this.rpMakeNonStatic.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpMakeNonStatic_CheckAvailability);
            this.rpMakeNonStatic.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpMakeNonStatic_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.rpMakeNonStatic)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion Component Designer generated code
	}
}
