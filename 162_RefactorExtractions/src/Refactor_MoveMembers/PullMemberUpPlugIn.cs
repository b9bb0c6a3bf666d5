/*
 * Provides a refactoring that moves a member, together with the members it depends on, from its
 * type into a chosen base type. IsAvailable uses GetBaseTypes, which keeps only the base types
 * that pass a series of rejection rules. On apply, the handler resolves the target type and either
 * starts a modal target picker or applies the move at once. Both paths end in ApplyRefactoring,
 * where PullMemberUp gathers the dependencies, CorrectMembers clones and adjusts them, and
 * MoveMembers inserts the new code and removes the originals as one batch of file changes. The
 * fields _ActiveMember and _TargetType carry state from Apply to the picker's TargetSelected
 * event, and CleanUp clears them unless the picker is still active.
 */
using System.Runtime.CompilerServices;
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.Interop;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.Refactor.Core;
using static DevExpress.Refactor.Core.UI;
using DependencyResolver = DevExpress.Refactor.Core.DependencyResolver;
namespace Refactor_MoveMembers
{
	public partial class PullMemberUpPlugIn : StandardPlugIn
	{
		// ZenmeRix-generated code...
		#region InitializePlugIn
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}
		#endregion
		#region FinalizePlugIn
		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}
		#endregion

		/// <summary>
		/// Cached resolver, created lazily by the Resolver property and dropped by CleanUp, so each
		/// availability check starts with a new one.
		/// </summary>
		SourceTreeResolver _SourceTreeResolver;
		/// <summary>
		/// Member found in rpPullUp_Apply, kept so tpPullUp_TargetSelected can finish the
		/// refactoring after the user picks a location.
		/// </summary>
		Member _ActiveMember;
		/// <summary>
		/// Base type declaration resolved in rpPullUp_Apply and paired with _ActiveMember for the
		/// deferred picker path.
		/// </summary>
		TypeDeclaration _TargetType;

		/// <summary>
		/// Returns true only when the element and selection identify a single member that the
		/// helper accepts for pull-up and at least one base type survives GetBaseTypes. As a side
		/// effect it sets the menu display name from those base types.
		/// </summary>
		bool IsAvailable(CheckContentAvailabilityEventArgs ea)
		{
			Member activeMember = RefactoringHelper.GetActiveMember(ea.Element);
			if (activeMember == null)
				return false;
			if (!RefactoringHelper.IsValidMemberSelection(activeMember, ea.TextView.Selection, ea.Caret))
				return false;
			ScopeResolveResult resolveResult;
			if (!RefactoringHelper.IsValidMember(activeMember, RefactoringType.PullUp, out resolveResult))
				return false;
			// A variable declared inside a declaration list, such as one of several names in a
			// single field statement, is rejected.
			Variable variableElement = activeMember as Variable;
			if (variableElement != null && variableElement.IsInDeclarationList)
				return false;
			// The resolveResult from the validity check is passed on so GetBaseTypes can reject
			// targets whose type parameter names clash with types the member refers to.
			IElementCollection baseTypes = GetBaseTypes(activeMember, resolveResult);
			if (baseTypes == null || baseTypes.Count == 0)
				return false;
			RefactoringHelper.SetupDisplayName(ea, baseTypes, rpPullUp.DisplayName);
			return true;
		}

		/// <summary>
		/// Builds the members to insert into the target. Each Member is cloned, its short type
		/// names are resolved against the target, and its doc comment and attribute sections are
		/// copied onto the clone; other elements are cloned as they are. Returns an empty
		/// collection when either argument is null.
		/// </summary>
		LanguageElementCollection CorrectMembers(TypeDeclaration targetType, LanguageElementCollection membersToMove)
		{
			LanguageElementCollection filteredMembers = new LanguageElementCollection();
			if (targetType == null || membersToMove == null)
				return filteredMembers;
			foreach (LanguageElement element in membersToMove)
			{
				LanguageElement clone = (LanguageElement)element.Clone();
				Member memberElement = element as Member;
				if (memberElement != null)
				{
					Member filteredMember = (Member)memberElement.Clone();
					// A private member still referenced by code outside the moving set becomes
					// protected, so code left in the derived type can reach it once it lives in
					// the base type.
					if (IsPrivateMember(element) && IsReferencedInCode(membersToMove, element))
						filteredMember.Visibility = MemberVisibility.Protected;
					CodeRush.Refactoring.ResolveShortTypesToFullTypesIfNeeded(targetType, memberElement, filteredMember);
					if (memberElement.DocComment != null)
						filteredMember.SetDocComment((XmlDocComment)memberElement.DocComment.Clone());
					if (memberElement.AttributeSections != null)
					{
						foreach (LanguageElement attributeSection in memberElement.AttributeSections)
						{
							filteredMember.AttributeSections.Add((LanguageElement)attributeSection.Clone());
						}
					}
					filteredMembers.Add(filteredMember);
				}
				else
					filteredMembers.Add(clone);
			}
			return filteredMembers;
		}
		/// <summary>
		/// For each name, adds a namespace reference to the file that holds the target type,
		/// skipping the target's own namespace. That file is activated before any reference is
		/// declared. Nothing happens when the target has no file node.
		/// </summary>
		void DeclareNamespaces(TypeDeclaration targetType, List<string> namespaces)
		{
			if (targetType == null || namespaces == null)
				return;
			if (targetType.FileNode == null)
				return;
			string fileName = targetType.FileNode.Name;
			CodeRush.File.Activate(fileName);
			INamespaceElement parentNamespace = targetType.GetParentNamespace();
			foreach (string name in namespaces)
				if ((parentNamespace == null) || (parentNamespace.FullName != name))
					CodeRush.Source.DeclareNamespaceReference(name);
		}
		/// <summary>
		/// Removes dependencies that need not move: members whose parent type has the same first
		/// range as the target, members of types the target already is, and type elements not
		/// nested directly in the current type.
		/// </summary>
		void FilterDependencies(ITypeElement targetType, ITypeElement currentType, IElementCollection dependencies)
		{
			if (targetType == null || dependencies == null)
				return;
			// The index is decremented after each removal so the element shifted into slot i is
			// not skipped.
			for (int i = 0; i < dependencies.Count; i++)
			{
				IElement dependence = dependencies[i];
				ITypeElement parentType = dependence.ParentType;
				if (parentType != null && parentType.FirstRange == targetType.FirstRange)
				{
					dependencies.Remove(dependence);
					i--;
				}
				else if (targetType.Is(parentType))
				{
					dependencies.Remove(dependence);
					i--;
				}
				else if (dependence is ITypeElement && currentType != null)
				{
					if ((parentType == null) || (parentType.FullName != currentType.FullName))
					{
						dependencies.Remove(dependence);
						i--;
					}
				}
			}
		}
		/// <summary>
		/// Starts from the base types of the member's type and removes each candidate that fails a
		/// rule; the rest are offered as targets. Returns an empty collection when there are no
		/// base types.
		/// </summary>
		IElementCollection GetBaseTypes(Member activeMember, ScopeResolveResult resolveResult)
		{
			IElementCollection baseTypes;
			baseTypes = RefactoringHelper.GetBaseTypes(activeMember);
			if (baseTypes == null || baseTypes.Count == 0)
				return IElementCollection.Empty;
			bool isAbstract = activeMember.IsAbstract;
			IElementCollection restrictedTypes = GetRequiredAncestorTypes(activeMember);
			for (int i = 0; i < baseTypes.Count; i++)
			{
				ITypeElement baseType = (ITypeElement)baseTypes[i];
				// Snapshot of the count; comparing it with Count later shows whether an inner loop
				// already removed this candidate, so its remaining checks are skipped and i is not
				// decremented twice.
				int typesCount = baseTypes.Count;
				List<string> namespaces;
				IElementCollection dependencies = GetDependencies(baseType, activeMember, out namespaces);
				if (dependencies != null)
				{
					// A candidate is rejected if any travelling dependency is an override, an
					// explicit interface member or interface member, read-only, declared new,
					// refers to base members, already has a same-signature member in the
					// candidate, or is abstract while the candidate is not. A type parameter name
					// clash also rejects it. These checks run only while iterating dependencies,
					// so with no dependencies none of them apply.
					foreach (object o in dependencies)
					{
						IMemberElement memberElement = o as IMemberElement;
						if (memberElement != null && memberElement.IsOverride)
						{
							baseTypes.Remove(baseType);
							i--;
							break;
						}
						if (memberElement != null)
						{
							if (memberElement.IsExplicitInterfaceMember || memberElement.ParentType is IInterfaceElement)
							{
								baseTypes.Remove(baseType);
								i--;
								break;
							}
						}
						if (memberElement != null && memberElement.IsReadOnly)
						{
							baseTypes.Remove(baseType);
							i--;
							break;
						}
						if (memberElement != null && memberElement.IsNew)
						{
							baseTypes.Remove(baseType);
							i--;
							break;
						}
						if (RefactoringHelper.HasBaseClassReferences(memberElement))
						{
							baseTypes.Remove(baseType);
							i--;
							break;
						}
						if (IsSameSignatureMemberDeclared(baseType, memberElement))
						{
							baseTypes.Remove(baseType);
							i--;
							break;
						}
						if (memberElement != null && memberElement.IsAbstract && !baseType.IsAbstract)
						{
							baseTypes.Remove(baseType);
							i--;
							break;
						}
						if (resolveResult != null && HasTypeParametersWithTheSameNameDeclared(resolveResult, baseType))
						{
							baseTypes.Remove(baseType);
							i--;
							break;
						}
					}
				}
				if (baseTypes.Count < typesCount)
					continue;
				// Checks on the member itself: an abstract member needs an abstract target, and a
				// target that already declares a same-signature member is rejected.
				if (isAbstract && !baseType.IsAbstract)
				{
					baseTypes.Remove(baseType);
					i--;
				}
				else if (IsSameSignatureMemberDeclared(baseType, activeMember))
				{
					baseTypes.Remove(baseType);
					i--;
				}
				if (baseTypes.Count < typesCount)
					continue;
				// The candidate must derive from each type returned by GetRequiredAncestorTypes;
				// one missing ancestor rejects it.
				foreach (ITypeElement restrictedType in restrictedTypes)
				{
					if (!baseType.Is(restrictedType))
					{
						baseTypes.Remove(baseType);
						i--;
						break;
					}
				}
			}
			return baseTypes;
		}
		/// <summary>
		/// True when the candidate declares a type parameter named like any type among the resolved
		/// declarations. For example, with target Base&lt;T&gt; and a member using a class named T,
		/// moved code would bind T to the type parameter instead.
		/// </summary>
		bool HasTypeParametersWithTheSameNameDeclared(ScopeResolveResult resolveResult, ITypeElement targetType)
		{
			if (resolveResult == null || targetType == null)
				return false;
			ITypeParameterCollection typeParameters = targetType.TypeParameters;
			if (typeParameters == null || typeParameters.Count == 0)
				return false;
			IElement[] declarations = resolveResult.Declarations;
			if (declarations == null || declarations.Length == 0)
				return false;
			foreach (ITypeParameter typeParameter in typeParameters)
			{
				for (int i = 0; i < declarations.Length; i++)
				{
					ITypeElement type = declarations[i] as ITypeElement;
					if (type != null && typeParameter.Name == type.Name)
						return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Collects the members the active member references, also reporting the namespaces they
		/// need, then trims them with FilterDependencies against the target and the member's own
		/// type. With a null input it returns an empty collection and namespaces stays null.
		/// </summary>
		IElementCollection GetDependencies(ITypeElement targetType, Member activeMember, out List<string> namespaces)
		{
			namespaces = null;
			IElementCollection result = new IElementCollection();
			if (targetType == null || activeMember == null)
				return result;
			ITypeElement currentType = activeMember.GetParentTypeDeclaration() as ITypeElement;
			result = DependencyResolver.GetReferencedMembers(activeMember, out namespaces);
			FilterDependencies(targetType, currentType, result);
			return result;
		}
		/// <summary>
		/// The preview marks the full block range, while the actual removal uses the block cut
		/// range.
		/// </summary>
		SourceRange GetElementRemoveRange(LanguageElement element, bool isPreview)
		{
			if (element == null)
				return SourceRange.Empty;
			if (isPreview)
				return element.GetFullBlockRange();
			else
				return element.GetFullBlockCutRange();
		}
		/// <summary>
		/// Converts each dependency to a language element and appends the active member unless a
		/// dependency already matches it by full name and signature, so the member is listed once.
		/// The preview's Count - 1 relies on this.
		/// </summary>
		LanguageElementCollection GetMembersToMove(Member activeMember, IElementCollection dependencies)
		{
			LanguageElementCollection membersToMove = new LanguageElementCollection();
			if (activeMember == null)
				return membersToMove;
			bool isActiveMemberExists = false;
			string memberName = activeMember.FullName;
			if (dependencies != null)
			{
				foreach (IElement element in dependencies)
				{
					if ((element.FullName == memberName) && (SignatureBuilder.GetSignature(element) == SignatureBuilder.GetSignature(activeMember)))
						isActiveMemberExists = true;
					LanguageElement languageElement = element.ToLanguageElement();
					if (languageElement != null)
						membersToMove.Add(languageElement);
				}
			}
			if (!isActiveMemberExists)
				membersToMove.Add(activeMember);
			return membersToMove;
		}
		/// <summary>
		/// Resolves a type element to a declaration. When it has several declarations, they are
		/// sorted by file name and the first is taken: parts in Base.cs and Base.Designer.cs
		/// compare as "Base" and "Base.Designer", so Base.cs wins. Returns null when nothing
		/// converts.
		/// </summary>
		TypeDeclaration GetTargetType(ITypeElement typeElement)
		{
			if (typeElement == null)
				return null;
			LanguageElementCollection typeElements = LanguageElementRestorer.ConvertToLanguageElements(typeElement);
			if (typeElements != null)
			{
				if (typeElements.Count > 1)
				{
					typeElements.Sort(new FileNameSorter());
					return typeElements[0] as TypeDeclaration;
				}
				else if (typeElements.Count > 0)
					return typeElements[0] as TypeDeclaration;
			}
			return null;
		}
		/// <summary>
		/// Chooses among the valid base types. With no submenu item it takes the first; otherwise
		/// it takes the type whose name matches the item, falling back to a source-wide lookup by
		/// that name. A null resolveResult is passed, so the type parameter check is skipped here.
		/// </summary>
		TypeDeclaration GetTargetType(Member activeMember, SubMenuItem subMenuItem)
		{
			if (activeMember == null)
				return null;
			IElementCollection baseTypes = GetBaseTypes(activeMember, null);
			if (baseTypes == null || baseTypes.Count == 0)
				return null;
			if (subMenuItem == null)
				return GetTargetType(baseTypes[0] as ITypeElement);
			string subMenuItemName = subMenuItem.Name;
			foreach (IElement type in baseTypes)
			{
				if (type.Name == subMenuItemName)
					return GetTargetType(type as ITypeElement);
			}
			ITypeElement selectedType = CodeRush.Source.FindType(subMenuItem.Name);
			if (selectedType != null)
				return GetTargetType(selectedType);
			return null;
		}
		/// <summary>
		/// The picker's location, when given, wins; otherwise code goes at the end of the target's
		/// block code range. Either way the result is an empty range.
		/// </summary>
		SourceRange GetTargetTypePoint(TargetPickerLocation location, TypeDeclaration targetType)
		{
			if (location != null)
				return new SourceRange(location.SourcePoint, location.SourcePoint);
			if (targetType == null)
				return SourceRange.Empty;
			SourcePoint point = targetType.BlockCodeRange.End;
			return new SourceRange(point, point);
		}

		/// <summary>
		/// Compares the two types by simple name only.
		/// </summary>
		bool IsInsideSameType(LanguageElement element, IElement reference)
		{
			if (element == null || reference == null)
				return false;
			ITypeElement currentType = element.GetParentTypeDeclaration() as ITypeElement;
			if (currentType == null)
				return false;
			ITypeElement parentType = reference.ParentType;
			if (parentType == null)
				return false;
			return currentType.Name == parentType.Name;
		}
		bool IsPrivateMember(LanguageElement element)
		{
			return (element is Member) && (((Member)element).Visibility == MemberVisibility.Private);
		}
		/// <summary>
		/// True when some reference to the element within its parent type lies outside every moving
		/// member of the same type, meaning code left behind still uses it. isNotInSelection is set
		/// when the reference's name range falls inside a moving member.
		/// </summary>
		bool IsReferencedInCode(LanguageElementCollection membersToMove, LanguageElement element)
		{
			if (membersToMove == null || element == null)
				return false;
			LanguageElement parentType = element.GetParentTypeDeclaration();
			IElementCollection references = element.FindAllReferences(parentType);
			if (references == null || references.Count == 0)
				return false;
			foreach (IElement reference in references)
			{
				bool isNotInSelection = false;
				SourceRange referenceNameRange = reference.FirstNameRange.ToSourceRange();
				foreach (LanguageElement movingMember in membersToMove)
				{
					if (IsInsideSameType(movingMember, reference))
					{
						SourceRange range = movingMember.Range;
						if (range.Contains(referenceNameRange))
						{
							isNotInSelection = true;
							break;
						}
					}
				}
				if (!isNotInSelection)
					return true;
			}
			return false;
		}
		/// <summary>
		/// A match is either a member whose parameters match according to SignatureHelper, or a
		/// field with the same name as the field being checked.
		/// </summary>
		bool IsSameSignatureMemberDeclared(ITypeElement type, IMemberElement member)
		{
			if (type == null || member == null)
				return false;
			foreach (IMemberElement item in type.Members)
			{
				if (SignatureHelper.SignaturesMatch(Resolver, member as IWithParameters, item as IWithParameters))
					return true;
				IFieldElement field = item as IFieldElement;
				IFieldElement fieldMember = member as IFieldElement;
				if ((field != null) && (fieldMember != null) && (field.Name == fieldMember.Name))
					return true;
			}
			return false;
		}
		/// <summary>
		/// Binds the active member's start to the code while the edits run, then in finally
		/// restores the recorded offset and drops a selection marker there, even if applying fails.
		/// All insertions and removals go into one FileChangeCollection that is applied together,
		/// and the changed ranges are then formatted.
		/// </summary>
		void MoveMembers(TypeDeclaration targetType, Member activeMember, LanguageElementCollection membersToMove, LanguageElementCollection membersToPut, TargetPickerLocation location)
		{
			if (targetType == null || activeMember == null || membersToMove == null || membersToPut == null)
				return;
			TextDocument document = activeMember.Document as TextDocument;
			SourcePoint activeMemberStart = activeMember.Range.Start;
			activeMemberStart.BindToCode(activeMember.Document);
			int activeMemberOffset = activeMemberStart.Offset;
			try
			{
				RefactoringHelper.SortMembersByType(membersToPut);
				FileChangeCollection changes = new FileChangeCollection();
				PutNewMembers(changes, targetType, membersToPut, location);
				RemoveMembers(changes, membersToMove);
				RefactoringHelper.FormatRanges(CodeRush.File.ApplyChanges(changes));
			}
			finally
			{
				activeMemberStart.RemoveBinding();
				activeMemberStart.Offset = activeMemberOffset;
				CodeRush.Markers.Drop(document, activeMemberStart, MarkerStyle.Selection, 0, false, true);
			}
		}
		/// <summary>
		/// Concatenates the generated code for every element, each doc comment before its member,
		/// into one string inserted at a single point in the target type's file.
		/// </summary>
		void PutNewMembers(FileChangeCollection changes, TypeDeclaration targetType, LanguageElementCollection membersToPut, TargetPickerLocation location)
		{
			if (targetType == null || membersToPut == null)
				return;
			string newCode = string.Empty;
			foreach (LanguageElement element in membersToPut)
			{
				string memberDocComment = string.Empty;
				if (element is Member)
				{
					Member memberElement = element as Member;
					// the member's attribute sections are written with it (its clone holds them)
					if (memberElement.DocComment != null)
						memberDocComment += CodeRush.Language.GenerateElement(memberElement.DocComment);
				}
				memberDocComment += CodeRush.Language.GenerateElement(element);
				newCode += memberDocComment;
			}
			SourceRange targetPoint = GetTargetTypePoint(location, targetType);
			FileChange change = new FileChange(targetType.FileNode.Name, targetPoint, newCode);
			changes.Add(change);
		}
		/// <summary>
		/// Each moving element becomes a change that replaces its cut range in its own file with
		/// empty text.
		/// </summary>
		void RemoveMembers(FileChangeCollection changes, LanguageElementCollection membersToMove)
		{
			if (membersToMove == null)
				return;
			foreach (LanguageElement element in membersToMove)
			{
				SourceRange memberRange = GetElementRemoveRange(element, false);
				FileChange change = new FileChange(element.FileNode.Name, memberRange, string.Empty);
				changes.Add(change);
			}
		}
		/// <summary>
		/// Binds the target point before any edits so it follows later text changes, then uses it
		/// to bring the target type into view after the move. Logs and returns when the target or
		/// the member is null.
		/// </summary>
		void PullMemberUp(TypeDeclaration targetType, Member activeMember, TargetPickerLocation location)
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
			List<String> namespaces;
			SourceRange targetPoint;
			targetPoint = GetTargetTypePoint(location, targetType);
			targetPoint.BindToCode(targetType.Document);
			IElementCollection dependencies = GetDependencies(targetType, activeMember, out namespaces);

			LanguageElementCollection membersToMove = GetMembersToMove(activeMember, dependencies);
			LanguageElementCollection membersToPut = CorrectMembers(targetType, membersToMove);
			MoveMembers(targetType, activeMember, membersToMove, membersToPut, location);
			RefactoringHelper.MakeTargetTypeVisible(targetType, targetPoint);
		}
		/// <summary>
		/// Groups every edit, across files, into one compound action that is closed in finally even
		/// if the move throws.
		/// </summary>
		void ApplyRefactoring(TypeDeclaration targetType, Member activeMember, TargetPickerLocation location)
		{
			ICompoundAction compoundAction = CodeRush.TextBuffers.NewMultiFileCompoundAction(rpPullUp.DisplayName, true);
			try
			{
				PullMemberUp(targetType, activeMember, location);
			}
			finally
			{
				compoundAction.Close();
			}
		}
		/// <summary>
		/// Does nothing while the target picker is active, because its TargetSelected handler still
		/// needs _ActiveMember and _TargetType. Otherwise it clears them, the resolver and the
		/// dependency cache.
		/// </summary>
		void CleanUp()
		{
			if (tpPullUp.IsActive)
				return;
			_ActiveMember = null;
			_TargetType = null;
			_SourceTreeResolver = null;
			DependencyResolver.ClearCache();
		}

		/// <summary>
		/// Lazily created resolver used by SignatureHelper.SignaturesMatch in
		/// IsSameSignatureMemberDeclared.
		/// </summary>
		SourceTreeResolver Resolver
		{
			get
			{
				if (_SourceTreeResolver == null)
					_SourceTreeResolver = new SourceTreeResolver();
				return _SourceTreeResolver;
			}
		}

		/// <summary>
		/// Each availability check first clears stored state, then evaluates IsAvailable.
		/// </summary>
		void rpPullUp_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			CleanUp();
			ea.Available = IsAvailable(ea);
		}
		/// <summary>
		/// When StartTargetPicker returns false, the refactoring is applied at once at the end of
		/// the target type. Otherwise it waits for the picker's TargetSelected or Canceled event.
		/// </summary>
		void rpPullUp_Apply(object sender, ApplyContentEventArgs ea)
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
			if (!RefactoringHelper.StartTargetPicker(tpPullUp, _TargetType))
				ApplyRefactoring(_TargetType, _ActiveMember, null);
		}
		/// <summary>
		/// Strikes through every element that would move and shows how many dependencies go with
		/// the member, counted as the moving elements minus the member itself. For example, three
		/// elements give " (with 2 dependencies)" and one gives " (with no dependencies)".
		/// </summary>
		void rpPullUp_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
		{
			Member activeMember = RefactoringHelper.GetActiveMember(ea.Element);
			TypeDeclaration targetType = GetTargetType(activeMember, ea.SelectedSubMenuItem);
			List<string> namespaces;
			IElementCollection dependencies = GetDependencies(targetType, activeMember, out namespaces);
			LanguageElementCollection movingElements = GetMembersToMove(activeMember, dependencies);
			if (movingElements == null)
				return;
			SourceRangeCollection rangesForDelete = new SourceRangeCollection();
			foreach (LanguageElement movingElement in movingElements)
			{
				rangesForDelete.Add(GetElementRemoveRange(movingElement, true));
			}
			int dependenciesCount = movingElements.Count - 1;
			string dependenciesText = string.Format(" (with {0} {1})", (dependenciesCount == 0) ? "no" : dependenciesCount.ToString(), (dependenciesCount == 1) ? "dependency" : "dependencies");
			ea.HintCaption = rpPullUp.DisplayName + "\r\n" + dependenciesText;
			foreach (SourceRange sourceRange in rangesForDelete)
				ea.AddStrikethrough(sourceRange);
		}

		/// <summary>
		/// Completes the deferred refactoring at the picked location, using the state stored in
		/// rpPullUp_Apply.
		/// </summary>
		void tpPullUp_TargetSelected(object sender, TargetSelectedEventArgs ea)
		{
			ApplyRefactoring(_TargetType, _ActiveMember, ea.Location);
		}
		/// <summary>
		/// Canceling the picker releases the stored state through CleanUp.
		/// </summary>
		void tpPullUp_Canceled(object sender, EventArgs e)
		{
			CleanUp();
		}

		/// <summary>
		/// Orders elements by file name without directory or extension. Elements lacking an element
		/// or a file node compare as equal.
		/// </summary>
		private class FileNameSorter : IComparer
		{
			#region IComparer Members
			public int Compare(object x, object y)
			{
				LanguageElement file1 = x as LanguageElement;
				LanguageElement file2 = y as LanguageElement;
				if (file1 == null || file2 == null)
					return 0;
				SourceFile node1 = file1.FileNode;
				SourceFile node2 = file2.FileNode;
				if (node1 == null || node2 == null)
					return 0;
				string name1 = Path.GetFileNameWithoutExtension(node1.Name);
				string name2 = Path.GetFileNameWithoutExtension(node2.Name);
				return string.Compare(name1, name2);
			}
			#endregion
		}

		/// <summary>
		/// Builds the designer components first, because LoadUserInterfaceText changes the hint
		/// they create.
		/// </summary>
		public PullMemberUpPlugIn()
			: base()
		{
			InitializeComponent();
			LoadUserInterfaceText();
		}

		/// <summary>
		/// Replaces the behavior texts of the shortcut hint rows, matched by action name, with
		/// shared texts and copies the shared column labels.
		/// </summary>
		void LoadUserInterfaceText()
		{
			keyHntPullMemberUp.ChangeBehaviorDescription("Refactor Target Move Up", SharedText.MoveTargetPickerUp);
			keyHntPullMemberUp.ChangeBehaviorDescription("Refactor Target Move Down", SharedText.MoveTargetPickerDown);
			keyHntPullMemberUp.ChangeBehaviorDescription("Refactor Accept", "Move members at target location.");
			keyHntPullMemberUp.ChangeBehaviorDescription("Refactor Cancel", SharedText.CancelThisRefactoring);
			keyHntPullMemberUp.Key = ShortCutHint.Key;
			keyHntPullMemberUp.Behavior = ShortCutHint.Behavior;
			keyHntPullMemberUp.UndefinedText = ShortCutHint.UndefinedText;
			keyHntPullMemberUp.OrText = ShortCutHint.OrText;
			keyHntPullMemberUp.Title = "Pull Member Up -- Targeting";
		}

		// ZenmeRix-generated code...
		#region Component Designer generated code
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#region InitializeComponent
		/// <summary>
		/// Wires the provider's availability, apply and preview events and the picker's
		/// target-selected and canceled events to the handlers above. The picker runs in modal mode
		/// and shows the four shortcut rows.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PullMemberUpPlugIn));
			DevExpress.CodeRush.Core.InsertionPoint insertionPoint1 = new DevExpress.CodeRush.Core.InsertionPoint();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow1 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow2 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow3 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow4 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			this.rpPullUp = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			this.tpPullUp = new DevExpress.CodeRush.PlugInCore.TargetPicker(this.components);
			this.keyHntPullMemberUp = new DevExpress.CodeRush.Core.ShortcutsHint(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpPullUp)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tpPullUp)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpPullUp
			// 
			this.rpPullUp.ActionHintText = "Pull Member Up";
			this.rpPullUp.ApplicationSphere.CodeMoving = true;
			this.rpPullUp.ApplicationSphere.CodeSimplification = false;
			this.rpPullUp.ApplicationSphere.MemberSignature = false;
			this.rpPullUp.AutoActivate = true;
			this.rpPullUp.AutoUndo = false;
			this.rpPullUp.CodeIssueMessage = null;
			this.rpPullUp.Description = "Moves this member with its dependencies to the selected base type.";
			this.rpPullUp.NeedsSelection = false;
			this.rpPullUp.ParentMenu = null;
			this.rpPullUp.ProviderName = "Pull Member Up";
			this.rpPullUp.Register = true;
			this.rpPullUp.RequiresSubMenuChoice = false;
			this.rpPullUp.SupportsAsyncMode = true;
			this.rpPullUp.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpPullUp_CheckAvailability);
			this.rpPullUp.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpPullUp_Apply);
			this.rpPullUp.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpPullUp_PreparePreview);
			// 
			// tpPullUp
			// 
			this.tpPullUp.BigHint = null;
			this.tpPullUp.Code = null;
			insertionPoint1.ArrowFillColor = System.Drawing.Color.Red;
			insertionPoint1.ArrowFillOpacity = 30;
			insertionPoint1.ArrowLineColor = System.Drawing.Color.Red;
			insertionPoint1.LineColor = System.Drawing.Color.Red;
			insertionPoint1.LineOpacity = 200;
			this.tpPullUp.InsertionPoint = insertionPoint1;
			this.tpPullUp.IsModalMode = true;
			this.tpPullUp.ShortcutsHint = this.keyHntPullMemberUp;
			this.tpPullUp.TargetSelected += new DevExpress.CodeRush.PlugInCore.TargetSelectedEventHandler(this.tpPullUp_TargetSelected);
			this.tpPullUp.Canceled += new System.EventHandler(this.tpPullUp_Canceled);
			// 
			// keyHntPullMemberUp
			// 
			this.keyHntPullMemberUp.AnimationSpeed = DevExpress.CodeRush.Core.AnimationSpeed.Normal;
			this.keyHntPullMemberUp.Behavior = "Behavior";
			this.keyHntPullMemberUp.FeatureDetail = null;
			this.keyHntPullMemberUp.Key = "Key";
			shortcutsHintRow1.ActionName = "Refactor Target Move Up";
			shortcutsHintRow1.Behavior = "$Move the target picker <b>up</b>.";
			shortcutsHintRow1.Icon = DevExpress.CodeRush.Core.BehaviorIcon.ArrowUp;
			shortcutsHintRow1.RowName = "";
			shortcutsHintRow1.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
			shortcutsHintRow2.ActionName = "Refactor Target Move Down";
			shortcutsHintRow2.Behavior = "$Move the target picker <b>down</b>.";
			shortcutsHintRow2.Icon = DevExpress.CodeRush.Core.BehaviorIcon.ArrowUp;
			shortcutsHintRow2.RowName = "";
			shortcutsHintRow2.RowStyle = DevExpress.CodeRush.Core.RowStyle.MoveFormats;
			shortcutsHintRow3.ActionName = "Refactor Accept";
			shortcutsHintRow3.Behavior = "<b>Place the Method</b> at the target location.";
			shortcutsHintRow3.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Checkmark;
			shortcutsHintRow3.RowName = "";
			shortcutsHintRow3.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
			shortcutsHintRow4.ActionName = "Refactor Cancel";
			shortcutsHintRow4.Behavior = "$<b>Cancel</b> this refactoring.";
			shortcutsHintRow4.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Cancel;
			shortcutsHintRow4.RowName = "";
			shortcutsHintRow4.RowStyle = DevExpress.CodeRush.Core.RowStyle.Cancel;
			this.keyHntPullMemberUp.Shortcuts.Add(shortcutsHintRow1);
			this.keyHntPullMemberUp.Shortcuts.Add(shortcutsHintRow2);
			this.keyHntPullMemberUp.Shortcuts.Add(shortcutsHintRow3);
			this.keyHntPullMemberUp.Shortcuts.Add(shortcutsHintRow4);
			this.keyHntPullMemberUp.Title = "Pull Member Up -- Targeting";
			this.keyHntPullMemberUp.UserGuidePage = null;
			((System.ComponentModel.ISupportInitialize)(this.rpPullUp)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tpPullUp)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion
		private System.ComponentModel.IContainer components;
		private RefactoringProvider rpPullUp;
		private TargetPicker tpPullUp;
		private ShortcutsHint keyHntPullMemberUp;
		#endregion
	}
}
