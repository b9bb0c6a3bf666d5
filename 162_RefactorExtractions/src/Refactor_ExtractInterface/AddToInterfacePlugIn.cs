/*
 * Offers an "Add to Interface" refactoring as a CodeRush code provider for a public instance
 * method or property whose name holds the caret. CheckAvailability resets shared state, then
 * GetAvailability filters the member and its class or struct and collects the base interfaces
 * declared in source that lack a matching member. It shows one interface in the caption, or
 * several as a submenu. Apply resolves the chosen interface and queues a declaration for it plus
 * NotImplementedException stubs for its other implementers in _ChangeCollection, then applies
 * them, links the new names and rewrites the active member if needed. _TargetInterface carries the
 * single-candidate choice from the availability check to Apply.
 */
#region Using

using System;
using System.IO;
using System.Resources;
using System.Diagnostics;
using EnvDTE;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using System.ComponentModel;
using System.Reflection;
using DevExpress.Refactor;
using DevExpress.Refactor.Diagnostics;
using DevExpress.CodeRush;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Interop.VSIP;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.Core.Replacement;
using CheckAvailabilityEventArgs = DevExpress.Refactor.Core.CheckAvailabilityEventArgs;
using ApplyContentEventArgs = DevExpress.CodeRush.Core.ApplyContentEventArgs;
using System.Collections.Specialized;
using System.Collections.Generic;

using StringHashTable = System.Collections.Hashtable;
using DevExpress.CodeRush.Extensions;

using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.ZenmeRix.Constants;
using TextDocument = DevExpress.CodeRush.Core.TextDocument;
using MemberFilter = DevExpress.CodeRush.StructuralParser.MemberFilter;
using Property = DevExpress.CodeRush.StructuralParser.Property;
using Expression = DevExpress.CodeRush.StructuralParser.Expression;

#endregion

namespace Refactor_ExtractInterface
{
	public partial class AddToInterfacePlugIn : StandardPlugIn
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

		#region Windows form designer support
		/// <summary>
		/// The provider whose CheckAvailability and Apply events drive the whole refactoring; it
		/// stays null until InitializeComponent creates it.
		/// </summary>
		private CodeProvider rpAddToInterface;

		IContainer components;
		/// <summary>
		/// InitializeComponent must run first, because LoadUserInterfaceText writes into
		/// rpAddToInterface.
		/// </summary>
		public AddToInterfacePlugIn()
		{
			InitializeComponent();
			LoadUserInterfaceText();
		}
		/// <summary>
		/// Replaces the "$" placeholder texts set in InitializeComponent with UI strings;
		/// DisplayName is also the prefix of the single-interface caption built in
		/// SetupDisplayName.
		/// </summary>
		public void LoadUserInterfaceText()
		{
			rpAddToInterface.Description = UI.AddToInterface.Description;
			rpAddToInterface.ActionHintText = UI.AddToInterface.Name;
			rpAddToInterface.DisplayName = UI.AddToInterface.Name;
		}

		/// <summary>
		/// NeedsSelection is false to match IsValidSelection, which rejects any selection; undo
		/// grouping comes from the compound action that ApplyRefactoring opens.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddToInterfacePlugIn));
			this.rpAddToInterface = new DevExpress.CodeRush.Core.CodeProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpAddToInterface)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpAddToInterface
			// 
			this.rpAddToInterface.ActionHintText = "$Add to Interface";
			this.rpAddToInterface.AutoActivate = true;
			this.rpAddToInterface.AutoUndo = false;
			this.rpAddToInterface.ApplicationSphere.MemberSignature = true;
			this.rpAddToInterface.CodeIssueMessage = null;
			this.rpAddToInterface.Description = "$Adds this method to the interface.";
			this.rpAddToInterface.NeedsSelection = false;
			this.rpAddToInterface.ParentMenu = null;
			this.rpAddToInterface.ProviderName = "Add to Interface";
			this.rpAddToInterface.Register = true;
			this.rpAddToInterface.RequiresSubMenuChoice = false;
			this.rpAddToInterface.SupportsAsyncMode = false;
			this.rpAddToInterface.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpAddToInterface_CheckAvailability);
			this.rpAddToInterface.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpAddToInterface_Apply);
			((System.ComponentModel.ISupportInitialize)(this.rpAddToInterface)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion

		#region CheckAvailability & Apply code

		private ISourceTreeResolver _Resolver;
		/// <summary>
		/// Created on first use, which is the signature comparison in MemberImplementsInterface.
		/// </summary>
		private ISourceTreeResolver Resolver
		{
			get
			{
				if (_Resolver == null)
					_Resolver = new SourceTreeResolver();
				return _Resolver;
			}
		}

		/// <summary>
		/// Set by SetupDisplayName when exactly one interface qualifies and by Apply from the
		/// submenu choice; AddInterfaceMemberImplements reads it to qualify the Implements
		/// reference.
		/// </summary>
		private string _TargetInterface;
		/// <summary>
		/// Rebuilt on each apply by SetupChangeCollection, filled by AddInterfaceMemberChange and
		/// consumed by ApplyChangeCollection.
		/// </summary>
		private FileChangeCollection _ChangeCollection;

		/// <summary>
		/// Clearing the fields first keeps a target left over from an earlier member from reaching
		/// the next Apply.
		/// </summary>
		private void rpAddToInterface_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
		{
			InitializeFields();
			ea.Availability = GetAvailability(ea);
		}

		private void rpAddToInterface_Apply(object sender, ApplyRefactoringEventArgs ea)
		{
			Member activeMember = GetActiveMember(ea.Element);
			// The name is also stored in the field because AddInterfaceMemberImplements, deep in
			// the call chain, reads _TargetInterface rather than taking it as a parameter.
			string targetInterface = _TargetInterface = GetTargetInterfaceName(ea.SelectedSubMenuItem);
			ApplyRefactoring(ea.TextDocument, activeMember, targetInterface);
		}

		#endregion

		#region Availability

		/// <summary>
		/// Accepts only public, non-static members that are not overloads, extern or constructors;
		/// methods must return a value or be void.
		/// </summary>
		private bool IsValidMemberElement(Member member)
		{
			if (member == null)
				return false;

			if (member.Visibility != MemberVisibility.Public) // if member not public - return false
				return false;
			if (member.IsStatic) // if member static - return false
				return false;
			if (member.IsOverloads) // if member overload - return false
				return false;
			if (member.IsExtern) // if member extern - return false
				return false;
			if (ElementFilters.IsConstructor(member)) // if member is constructor - return false
				return false;

			// If member is method - method must be type of: function or subroutine
			if (member is Method && !IsValidMethodType((Method)member))
				return false;

			// If member is property - getter or setter must be public
			Property property = member as Property;
			// For a C# property at least one accessor must be public or have default visibility,
			// which inherits the property's public access. { get; private set; } passes through
			// its getter, while { private get; private set; } fails.
			if (property != null)
			{
				// In Basic any public property is accepted without looking at its accessors.
				if (CodeRush.Language.IsBasic)
					return true;

				Get getAccessor = property.Getter;
				Set setAccessor = property.Setter;
				bool hasPublicGetter = getAccessor != null &&
									   (getAccessor.Visibility == MemberVisibility.Public ||
										getAccessor.Visibility == MemberVisibility.Default);
				bool hasPublicSetter = setAccessor != null &&
									   (setAccessor.Visibility == MemberVisibility.Public ||
										setAccessor.Visibility == MemberVisibility.Default);
				if (!hasPublicGetter && !hasPublicSetter)
					return false;
			}

			return true;
		}

        private bool IsValidMethodType(Method method)
		{
			if (method == null)
				return false;
            // Every other MethodTypeEnum value is rejected.
            return method.MethodType == MethodTypeEnum.Function || method.MethodType == MethodTypeEnum.Void;
		}

		/// <summary>
		/// True only with no selection and the caret inside the member's name range or the range of
		/// its first word.
		/// </summary>
		private bool IsValidSelection(Member member, TextViewSelection selection, SourcePoint caret)
		{
			if (member == null || selection == null)
				return false;

			if (selection.Exists)
				return false;

			// ActiveWord - NameRange or StartWordRange, selection does not exist
			SourceRange nameRange = member.NameRange;
			if (nameRange.Contains(caret))
				return true;

			if (CodeRush.Source.GetStartWordRange(member).Contains(caret))
				return true;

			return false;
		}

		/// <summary>
		/// Only C++ enums are rejected here; GetActiveTypeDeclaration has already limited the type
		/// to a class or struct.
		/// </summary>
		private bool IsValidTypeDeclaration(TypeDeclaration type)
		{
			if (type == null)
				return false;

			if (CodeRush.Language.IsCPlusPlus && type.ElementType == LanguageElementType.Enum) {
				return false;
			}

			return true;
		}

		#endregion

		#region MemberExist

		/// <summary>
		/// Searches the interface's implementers in the active solution, skipping the type being
		/// edited by full name. If any already has a member with the same name and matching
		/// parameters, GetPossibleInterfaces drops the interface so that implementer would not get
		/// a duplicate stub.
		/// </summary>
		private bool MemberExistInDescendants(IMemberElement member, IInterfaceElement interfaceElement)
		{
			if (member == null || interfaceElement == null)
				return false;

			LanguageElement solution = CodeRush.Source.ActiveSolution;
			ITypeElement[] descendats = interfaceElement.GetDescendants(solution);
			if (descendats == null || descendats.Length == 0)
				return false;

			ITypeElement activeType = CodeRush.Source.ActiveClassInterfaceStructOrModule;
			if (activeType == null)
				return false;

			foreach (ITypeElement descendat in descendats) {
				if (descendat.FullName == activeType.FullName)
					continue; // skip activeType
				if (MemberExistInTypeElement(descendat, member))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Matching uses MemberAddToInterfaceFilter, so name and parameter list must both agree; a
		/// null type or an empty name counts as not found.
		/// </summary>
		private bool MemberExistInTypeElement(ITypeElement type, IMemberElement member)
		{
			if (member == null)
				return false;

			string memberName = member.Name;
			if (CodeRush.StrUtil.IsNullOrEmpty(memberName) || type == null)
				return false;

			IElementFilter memberFilter = new MemberAddToInterfaceFilter(member);
			return type.FindMember(memberName, memberFilter, true) != null;
		}

		/// <summary>
		/// Compares the member with each member the interface declares through SignatureHelper and
		/// the lazy Resolver; any match means the interface already declares it.
		/// </summary>
		private bool MemberImplementsInterface(Member member, IInterfaceElement interfaceElement)
		{
			if (member == null || interfaceElement == null)
				return false;

			int membersCount = interfaceElement.Members.Count;
			for (int i = 0; i < membersCount; ++i) {
				IMemberElement interfaceMember = interfaceElement.Members[i];
				if (SignatureHelper.SignaturesMatch(Resolver, member as IWithParameters, interfaceMember as IWithParameters))
					return true;
			}

			return false;
		}

		#endregion

		#region Misc

		/// <summary>
		/// With one candidate the caption becomes "&lt;DisplayName&gt; : &lt;interface&gt;" and the
		/// name is kept for Apply. With several candidates each becomes a submenu item named by its
		/// signature, and the user's pick arrives later as SelectedSubMenuItem.
		/// </summary>
		private void SetupDisplayName(CheckAvailabilityEventArgs ea, StringCollection possibleInterfaces)
		{
			if (ea == null || possibleInterfaces == null)
				return;

			if (possibleInterfaces.Count == 1) {
				_TargetInterface = possibleInterfaces[0];
				string menuItemName = string.Format("{0} : {1}", rpAddToInterface.DisplayName, _TargetInterface);
				ea.MenuCaption = menuItemName;
				ea.HintCaption = menuItemName;
				return;
			}

			foreach (string interfaceName in possibleInterfaces) {
				ea.AddSubMenuItem(interfaceName, interfaceName);
			}
		}

		#endregion

		#region GetAvailability

		/// <summary>
		/// Cheap caret and member checks come first, so the base-type resolution and implementer
		/// scan in GetPossibleInterfaces run only for a plausible member. SetupDisplayName changes
		/// the menu only when the result is Available.
		/// </summary>
		private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
		{
			if (ea == null)
				return RefactoringAvailability.None;

			Member activeMember = GetActiveMember(ea.Element);
			if (activeMember == null)
				return RefactoringAvailability.None;

			if (!IsValidSelection(activeMember, ea.TextView.Selection, ea.Caret))
				return RefactoringAvailability.None;

			if (!IsValidMemberElement(activeMember))
				return RefactoringAvailability.None;

			TypeDeclaration activeType = GetActiveTypeDeclaration(activeMember);
			if (activeType == null)
				return RefactoringAvailability.None;
			if (!IsValidTypeDeclaration(activeType))
				return RefactoringAvailability.None;

			StringCollection possibleInterfaces = GetPossibleInterfaces(activeType, activeMember);
			if (possibleInterfaces == null || possibleInterfaces.Count == 0)
			{
				return RefactoringAvailability.None;
			}

			SetupDisplayName(ea, possibleInterfaces);
			return RefactoringAvailability.Available;
		}

		#endregion

		#region AddToInterface

		/// <summary>
		/// Links the active member's name in the active file's buffer, using the name's current
		/// text as the link identifier; an empty range does nothing.
		/// </summary>
		private void AddActiveMemberLinkedIdentifier(SourceRange nameRange)
		{
			if (nameRange.IsEmpty)
				return;

			SourceFile sourceFile = CodeRush.Source.ActiveSourceFile;
			if (sourceFile == null)
				return;

			ITextBuffer textBuffer = GetFileTextBuffer(sourceFile.Name);
			string identifier = textBuffer.GetText(nameRange);
			CodeRush.LinkedIdentifiers.AddMultiLink(textBuffer, nameRange, identifier);
		}

		/// <summary>
		/// Each range joins the multi-link under its own current text, so ranges holding the same
		/// name end up in the same link.
		/// </summary>
		private void AddLinkedIdentifiers(ITextBuffer buffer, SourceRange[] linkRanges)
		{
			if (buffer == null || linkRanges == null || linkRanges.Length == 0)
				return;

			foreach (SourceRange range in linkRanges) {
				string identifier = buffer.GetText(range);
				CodeRush.LinkedIdentifiers.AddMultiLink(buffer, range, identifier);
			}
		}

		/// <summary>
		/// A clone of the doc comment is attached, so the generated declaration and stubs carry the
		/// member's documentation while the member keeps its own.
		/// </summary>
		private void AddInterfaceMemberComments(Member member, Member clone)
		{
			if (member == null || clone == null)
				return;

			if (member.DocComment != null) {
				SupportElement docComment = member.DocComment.Clone() as SupportElement;
				clone.AddSupportElement(docComment);
			}
		}

		/// <summary>
		/// Keeps only the interfaces among the class's base types.
		/// </summary>
		private List<ITypeElement> GetBaseInterfaces(Class parentClass)
		{
			ITypeElement[] baseTypes = parentClass.GetBaseTypes();
			List<ITypeElement> baseInterfaces = new List<ITypeElement>();

			foreach (ITypeElement type in baseTypes) {
				if (type.ElementType == LanguageElementType.Interface)
					baseInterfaces.Add(type);
			}

			return baseInterfaces;
		}

		/// <summary>
		/// Basic always needs an Implements clause. Otherwise none is added when the class has no
		/// parent class or exactly one base interface; with two or more, one is added only if some
		/// base interface already declares a member of that name.
		/// </summary>
		private bool NeedAddInterfaceMemberImplements(Member member)
		{
			if (CodeRush.Language.Active == "Basic") {
				return true;
			}

			Class memberParentClass = member.GetParentClass();
			List<ITypeElement> baseInterfaces = memberParentClass != null ? GetBaseInterfaces(memberParentClass) : null;

			if (baseInterfaces == null || baseInterfaces.Count == 1)
				return false;

			foreach (ITypeElement baseInterface in baseInterfaces) {
				IMemberElementCollection memberElements = baseInterface.FindMembers(member.Name);
				if (memberElements != null && memberElements.Count > 0) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// clone.Name is already wrapped by TextCommands.MultiLink in both callers (unless the
		/// member is an override), so the qualifier's member name carries the same link markup as
		/// the declaration.
		/// </summary>
		private void AddInterfaceMemberImplements(Member clone, Member member)
		{
			if (clone == null)
				return;

			if (!NeedAddInterfaceMemberImplements(member))
				return;

			QualifiedElementReference interfaceMemberReference = new QualifiedElementReference(new QualifiedElementReference(_TargetInterface), clone.Name, SourceRange.Empty);
			clone.AddImplementsExpression(interfaceMemberReference);
		}

		/// <summary>
		/// Replaces the clone's body with throw new NotImplementedException(). A method gets the
		/// throw as its body. A property keeps only its public or default-visibility accessors,
		/// each re-cloned with default visibility and a throwing body. Other member kinds are left
		/// with no nodes.
		/// </summary>
		private void AddInterfaceMemberNodes(Member member, Member clone)
		{
			Throw throwNode = new Throw();
			// The exception is referenced by its short name, which is why
			// DeclareNamespaceReferences later adds the System namespace.
			throwNode.Expression = new ObjectCreationExpression(new TypeReferenceExpression("NotImplementedException"));

			clone.RemoveAllNodes();
			if (member is Method) {
				clone.AddNode(throwNode);
				return;
			}

			if (member is Property) {
				Property property = member as Property;
				Get propertyGetter = property.Getter;
				Set propertySetter = property.Setter;

				// Non-public accessors are dropped because an interface declaration and the stubs
				// that implement it expose only the public side.
				if (propertyGetter != null && propertyGetter.Visibility != MemberVisibility.Public && propertyGetter.Visibility != MemberVisibility.Default)
					propertyGetter = null;
				if (propertySetter != null && propertySetter.Visibility != MemberVisibility.Public && propertySetter.Visibility != MemberVisibility.Default)
					propertySetter = null;

				(clone as Property).IsAutoImplemented = false;

				if (propertyGetter != null) {
					propertyGetter = propertyGetter.Clone() as Get;
					propertyGetter.Visibility = MemberVisibility.Default;
					propertyGetter.RemoveAllNodes();
					propertyGetter.AddNode(throwNode);
					clone.AddNode(propertyGetter);
				}
				if (propertySetter != null) {
					propertySetter = propertySetter.Clone() as Set;
					propertySetter.Visibility = MemberVisibility.Default;
					propertySetter.RemoveAllNodes();
					propertySetter.AddNode(throwNode);
					clone.AddNode(propertySetter);
				}
			}
		}

		/// <summary>
		/// Updates the original member after the interface and implementers have changed. Unless
		/// GetActiveMemberNewCode reports that the member can stay as written, its text is replaced
		/// by generated code through a text expansion, which handles the Caret, BlockAnchor and
		/// MultiLink commands placed in the name.
		/// </summary>
		private void ConvertActiveMember(TextDocument document, Member member, SourceRange memberRange, SourceRange nameRange)
		{
			if (document == null || member == null)
				return;

			string memberName = member.Name;
			Member clone = member.Clone() as Member;
			// An override's name is fixed by its base member, so it is neither linked nor selected
			// as a block.
			bool needLinkedMemberName = !member.IsOverride;

			if (needLinkedMemberName)
				clone.Name = TextCommands.MultiLink(clone.Name);

			// Placed between the two name assignments so the Implements reference gets the linked
			// name but not the Caret and BlockAnchor markers.
			AddInterfaceMemberImplements(clone, member);

			if (needLinkedMemberName)
				clone.Name = TextCommands.Caret + clone.Name + TextCommands.BlockAnchor;
			else
				clone.Name = TextCommands.Caret + clone.Name;
			
			bool canSafelyLeaveTheMember;
			string newCode = GetActiveMemberNewCode(document, clone, member, out canSafelyLeaveTheMember);

			if (canSafelyLeaveTheMember) {
				// When the text stays, the existing name joins the link group and is selected from
				// end back to start instead of going through the expansion markers.
				SourceRange caretRange = new SourceRange(nameRange.Start, nameRange.Start);

				if (needLinkedMemberName) {
					CodeRush.LinkedIdentifiers.AddMultiLink(document, nameRange, memberName);
					caretRange = new SourceRange(nameRange.End, nameRange.Start);
				}
				
				document.ActiveView.Select(caretRange, true);
			}
			else {
				// memberRange was bound to the document in AddToInterface, so it still covers the
				// member even if earlier insertions in the same file moved its lines.
				document.DeleteText(memberRange);
				CodeRush.TextExpansions.Insert(document, memberRange.Start, newCode, false, true);
			}
		}

		/// <summary>
		/// Needed for the short NotImplementedException reference in the generated stubs.
		/// </summary>
		private void DeclareNamespaceReferences()
		{
			CodeRush.Source.DeclareNamespaceReference("System");
		}

		private void FormatTextBufferChange(ITextBuffer buffer, SourceRange range)
		{
			if (buffer == null)
				return;

			SourceRange fileRange = range;
			fileRange.Start.Line -= 1; // unclip first line
			fileRange.End.Line += 1; // unclip last line

			buffer.Format(fileRange);
		}

		/// <summary>
		/// Decides whether the active member must be regenerated. C# methods stay untouched. A
		/// property stays only when every accessor it has uses default visibility: { get; set; }
		/// and { get; } stay, { get; private set; } is regenerated. The generated text loses its
		/// final line terminator because it replaces the member's exact range.
		/// </summary>
		private string GetActiveMemberNewCode(TextDocument document, Member clone, Member member, out bool canSafelyLeaveTheMember)
		{
			canSafelyLeaveTheMember = false;
			if (document == null || clone == null || member == null)
				return string.Empty;

			// C++ members become virtual so the class's version implements the interface member.
			if (CodeRush.Language.IsCPlusPlus) {
				// Set IsVirtual for CPP
				clone.IsVirtual = true;
			}

			// If member is Method - leave as is for C#
			if (member is Method && CodeRush.Language.IsCSharp) {
				canSafelyLeaveTheMember = true;
				return string.Empty;
			}

			// If member is Property - Setter or Getter must have public Visibility 
			if (member is Property) {
				Property clonedProperty = clone as Property;
				Set setAccessor = (member as Property).Setter;
				Get getAccessor = (member as Property).Getter;

				bool hasPublicGetter = getAccessor != null && getAccessor.Visibility == MemberVisibility.Default;
				bool hasPublicSetter = setAccessor != null && setAccessor.Visibility == MemberVisibility.Default;
				if ((hasPublicGetter && hasPublicSetter) ||
					(hasPublicGetter && setAccessor == null) ||
					(hasPublicSetter && getAccessor == null)) {
					canSafelyLeaveTheMember = true;
				}

				clone = clonedProperty;
			}

			string generatedCode = CodeRush.Language.GenerateElement(clone);
			return CodeRush.StrUtil.RemoveLastLineTerminator(generatedCode);
		}

		private TypeDeclaration GetActiveTypeDeclaration(Member member)
		{
			if (member == null)
				return null;

			TypeDeclaration activeType = member.GetParentClassInterfaceOrStruct() as TypeDeclaration;
			if (activeType is Class || activeType is Struct)
				return activeType;

			return null;
		}

		/// <summary>
		/// The member is parented to the target type only while its code is generated, then
		/// detached so the same instance can be generated again for the next implementer. The
		/// trailing CRLF makes the inserted text end its own line ahead of the member it precedes,
		/// and the doc comment and attribute text come first.
		/// </summary>
		private string GetInterfaceMemberCode(TypeDeclaration type, Member interfaceMember, string supportElements)
		{
			if (interfaceMember == null)
				return string.Empty;
			if (supportElements == null)
				supportElements = string.Empty;

			interfaceMember.SetParent(type);
			string interfaceMemberCode = CodeRush.Language.GenerateElement(interfaceMember);
			if (!interfaceMemberCode.EndsWith("\r\n")) {
				interfaceMemberCode = interfaceMemberCode + "\r\n";
			}
			interfaceMember.SetParent(null);

			return supportElements + interfaceMemberCode;
		}

		/// <summary>
		/// Builds the member used for the interface and for every implementer stub. It returns null
		/// when inner types cannot be processed, which AddToInterface logs and stops on. Type names
		/// are expanded to full names where the interface's context needs it, event initializers
		/// are cleared, and the OperationContract attribute text is added to supportElements
		/// through the ref parameter.
		/// </summary>
		private Member GetInterfaceMemberElement(Interface interfaceElement, IInterfaceElement @interface, Member member, ref string supportElements)
		{
			if (interfaceElement == null || member == null)
				return null;

			Member clone = (Member)member.Clone();

			if (!MemberHelper.ProcessInnerTypes(member, clone)) {
				return null;
			}

			MemberHelper.ResolveShortTypesToFullTypesIfNeeded(interfaceElement, member, clone);

			if (clone is Event) {
				((Event)(object)clone).ClearInitializer();
			}

			if (!member.IsOverride) {
				clone.Name = TextCommands.MultiLink(clone.Name);
			}

			supportElements += GenerateOperationContractAttributeIfNeeded(@interface);

			AddInterfaceMemberNodes(member, clone);
			AddInterfaceMemberComments(member, clone);
			AddInterfaceMemberImplements(clone, member);

			return clone;
		}

		/// <summary>
		/// Checks the interface's attributes by resolved full name. The first
		/// System.ServiceModel.ServiceContractAttribute found yields a generated
		/// [OperationContract] section for the new member; otherwise the result is empty.
		/// </summary>
		private string GenerateOperationContractAttributeIfNeeded(IInterfaceElement @interface)
		{
			// Process attributes
			if (@interface == null || @interface.Attributes == null)
				return string.Empty;

			int attributesCount = @interface.Attributes.Count;
			for (int i = 0; i < attributesCount; i++) {
				IAttributeElement attributeElement = @interface.Attributes[i] as IAttributeElement;
				if (attributeElement == null)
					continue;
				IElement declaration = attributeElement.GetDeclaration();
				if (declaration == null)
					continue;
				if (declaration.FullName == "System.ServiceModel.ServiceContractAttribute") {
					AttributeSection refactorAttributeSection = new AttributeSection();
					DevExpress.CodeRush.StructuralParser.Attribute refactorAttribute = new DevExpress.CodeRush.StructuralParser.Attribute();
					refactorAttribute.Name = "OperationContract";
					refactorAttributeSection.AddAttribute(refactorAttribute);
					return CodeRush.Language.GenerateElement(refactorAttributeSection);
				}
			}

			return string.Empty;
		}

		/// <summary>
		/// Returns the text from column 1 up to the member's start offset on its line, which is its
		/// indentation when nothing precedes it; it falls back to opening the file's buffer.
		/// </summary>
		private string GetMemberIndent(LanguageElement member, SourcePoint startPoint)
		{
			if(member != null && member.Document != null)
				return member.Document.GetText(startPoint.Line, 1, startPoint.Line, startPoint.Offset);

			ITextBuffer textBuffer = CodeRush.TextBuffers.Open(member.FileNode.Name);
			if(textBuffer == null)
				return string.Empty;
			return textBuffer.GetText(new SourceRange(startPoint.Line, 1, startPoint.Line, startPoint.Offset));
		}

		/// <summary>
		/// Keeps members in name order, comparing names case-insensitively when the language is not
		/// case sensitive. With members Alpha and Delta, a new member Charlie goes at Delta's
		/// start. Delta's indent is then appended to the inserted code so Delta stays indented, but
		/// only if that indent is whitespace-only.
		/// </summary>
		private SourcePoint GetInterfaceMemberPoint(TypeDeclaration type, string memberName, ref string interfaceMemberCode)
		{
			if (type == null || memberName == null)
				return SourcePoint.Empty;

			BlockElements allChildren = BlockElements.Nodes;
			bool isNameCaseInsensitive = !CodeRush.Language.IsCaseSensitive;

			// First try to find member after which we will insert our member
			LanguageElement complementedMember = null;
			foreach (LanguageElement child in type.AllMembers) {
				complementedMember = child;
				if (string.Compare(child.Name, memberName, isNameCaseInsensitive) > 0) {
					SourcePoint memberStart = child.GetFullBlockRange(allChildren).Start;
					string indent = GetMemberIndent(child, memberStart);
					if (string.IsNullOrEmpty(indent.Trim(' ', '\t'))) {
						interfaceMemberCode = interfaceMemberCode + indent;
					}

					return memberStart;
				}
			}
			// When no name compares greater, the start of the last member is used and no indent is
			// appended.
			if(complementedMember != null)
				return complementedMember.GetFullBlockRange(allChildren).Start;

			// If can't find member in type - try to find opening brace
			SourcePoint openingBrace = SourcePoint.Empty;
			CodeRush.Language.GetCodeBlockStart(type, ref openingBrace);

			// If there are not members in this type - start insert after opening brace
			LanguageElement firstElement = type.NodeCount > 0 ? type.Nodes[0] as LanguageElement : null;
			// With no members, the first node that is not a comment (such as a region line) is
			// used; otherwise the position of the opening brace is used.
			if (firstElement != null) {
				// First element can be comment 
				if (!(firstElement is Comment))
					return firstElement.GetFullBlockRange(allChildren).Start;

				// Exclude comment lines (for example: regions)
				for (int i = 0; i < type.NodeCount; i++) {
					if (!(type.Nodes[i] is Comment) && type.Nodes[i] != null)
						return ((LanguageElement)type.Nodes[i]).GetFullBlockRange(allChildren).Start;
				}

				return openingBrace;
			}

			return openingBrace;
		}

		/// <summary>
		/// Builds the interface's display name: its plain name, or the name followed by a space and
		/// the generated type-parameter list. This string becomes the menu entry and the target
		/// name that GetTargetInterfaceElement resolves.
		/// </summary>
		private string GetInterfaceSignature(IInterfaceElement interfaceElement)
		{
			if (interfaceElement == null)
				return string.Empty;

			ITypeParameterCollection typeParameters = interfaceElement.TypeParameters;
			string signature = interfaceElement.Name;
			if (typeParameters != null && typeParameters.Count > 0) {
				GenericModifier generic = new GenericModifier(ConverToTypeParameterCollection(typeParameters));
				string generatedTypeParameters = CodeRush.Language.GenerateElement(generic);
				generatedTypeParameters = CodeRush.StrUtil.RemoveLastLineTerminator(generatedTypeParameters);
				if (!string.IsNullOrEmpty(generatedTypeParameters))
					signature += " " + generatedTypeParameters;
			}

			return signature;
		}

		/// <summary>
		/// Only the type parameter names are copied, which is all the signature text needs.
		/// </summary>
		private TypeParameterCollection ConverToTypeParameterCollection(ITypeParameterCollection typeParameters)
		{
			TypeParameterCollection result = new TypeParameterCollection();

			if (typeParameters == null)
				return result;

			foreach (ITypeParameter iTypeParameter in typeParameters) {
				TypeParameter typeParameter = new TypeParameter(iTypeParameter.Name);
				result.Add(typeParameter);
			}

			return result;
		}

		/// <summary>
		/// Looks the active type up again in its project by full name, then walks all of its base
		/// types. It keeps interfaces that are not from referenced assemblies, do not already
		/// declare a matching signature, and have no other implementer with the same member, in the
		/// order the base types are returned.
		/// </summary>
		private StringCollection GetPossibleInterfaces(TypeDeclaration activeType, Member member)
		{
			StringCollection possibleInterfaces = new StringCollection();

			if (activeType == null || member == null)
				return possibleInterfaces;

			ITypeElement createdActiveType = GetTypeElementFromCache(activeType);
			ITypeElement[] baseTypes = CodeRush.Source.GetAllBaseTypes(createdActiveType);

			if (baseTypes == null)
				return possibleInterfaces;

			for (int i = 0; i < baseTypes.Length; i++) {
				IInterfaceElement interfaceElement = baseTypes[i] as IInterfaceElement;
				if (interfaceElement != null && !interfaceElement.InReferencedAssembly && !MemberImplementsInterface(member, interfaceElement) && !MemberExistInDescendants(member, interfaceElement)) {
					string interfaceSignature = GetInterfaceSignature(interfaceElement);
					possibleInterfaces.Add(interfaceSignature);
				}
			}

			return possibleInterfaces;
		}

		/// <summary>
		/// Generates the doc comment (if any) as text with a line terminator, ready to prefix each
		/// generated declaration.
		/// </summary>
		private string GetSupportElementsCode(Member member)
		{
			if (member == null)
				return string.Empty;

			LanguageElement docComment = null;
			ElementList elementList = new ElementList();

			if(member.DocComment != null) {
				docComment = (LanguageElement)member.DocComment.Clone();
				elementList.AddNode(docComment);
			}

			string code = CodeRush.Language.GenerateElement(elementList);
			if (!string.IsNullOrEmpty(code)) { // NOTE: Empty CRLF always in the end of list
				code = CodeRush.StrUtil.AddLineTerminatorIfNecessery(code);
			}
			return code;
		}

		/// <summary>
		/// Tries a type lookup by name first. If that fails, it resolves the class's primary
		/// ancestor and then its secondary ancestors, taking the first reference whose name equals
		/// the target exactly.
		/// </summary>
		private IInterfaceElement GetTargetInterfaceElement(Member member, string targetInterface)
		{
			IInterfaceElement targetInterfaceElement = CodeRush.Source.FindType(targetInterface) as IInterfaceElement;
			if (targetInterfaceElement != null)
				return targetInterfaceElement;

			if (member == null)
				return null;

			TypeDeclaration memberParentClass = member.GetParentTypeDeclaration() as TypeDeclaration;
			if (memberParentClass == null)
				return null;

			TypeReferenceExpression baseClassTypeReference = memberParentClass.PrimaryAncestorType;
			if (baseClassTypeReference != null && baseClassTypeReference.Name == targetInterface) {
				targetInterfaceElement = baseClassTypeReference.Resolve(ParserServices.SourceTreeResolver) as IInterfaceElement;
			}
			if (targetInterfaceElement != null)
				return targetInterfaceElement;

			foreach (TypeReferenceExpression interfaceTypeReference in memberParentClass.SecondaryAncestorTypes) {
				if (interfaceTypeReference.Name == targetInterface)
					return interfaceTypeReference.Resolve(ParserServices.SourceTreeResolver) as IInterfaceElement;
			}

			return null;
		}

		/// <summary>
		/// A submenu choice wins; without one, the single candidate stored by SetupDisplayName is
		/// used.
		/// </summary>
		private string GetTargetInterfaceName(SubMenuItem selectedSubMenuItem)
		{
			if (selectedSubMenuItem == null)
				return _TargetInterface;
			return selectedSubMenuItem.Name;
		}

		/// <summary>
		/// Returns the project's element with the same full name, or null when the type has no
		/// project or the lookup fails.
		/// </summary>
		private ITypeElement GetTypeElementFromCache(ITypeElement type)
		{
			if (type == null)
			{
				return null;
			}

			IProjectElement project = type.Project;
			if (project == null)
			{
				return null;
			}

			ITypeElement createdType = project.FindElementByFullName(type.FullName) as ITypeElement;

			return createdType;
		}

		/// <summary>
		/// For each file that ApplyChanges touched, the ranges stored in Data are linked in that
		/// file's buffer and the changed range is reformatted.
		/// </summary>
		private void SetupLinkedIdentifiers(FileSourceRangeCollection ranges)
		{
			if (ranges == null)
				return;

			foreach (FileSourceRange fileSourceRange in ranges) {
				string fileName = fileSourceRange.File.Name;
				ITextBuffer buffer = GetFileTextBuffer(fileName);
				if (buffer != null) {
					SourceRange[] linkedIdentifiersRangesInFile = fileSourceRange.Data as SourceRange[];
					if (ranges != null) {
						AddLinkedIdentifiers(buffer, linkedIdentifiersRangesInFile);
						FormatTextBufferChange(buffer, fileSourceRange.Range);
					}
				}
			}
		}

		/// <summary>
		/// Queues an insertion, since the range is empty at the computed point; nothing changes in
		/// the file until ApplyChangeCollection runs.
		/// </summary>
		private void AddInterfaceMemberChange(TypeDeclaration type, Member interfaceMember, string supportElements)
		{
			if (type == null || interfaceMember == null)
				return;

			SourceFile typeFile = type.FileNode;
			if (typeFile == null)
				return;

			string fileName = typeFile.Name;
			string interfaceMemberCode = GetInterfaceMemberCode(type, interfaceMember, supportElements);
			SourcePoint interfaceMemberPoint = GetInterfaceMemberPoint(type, interfaceMember.Name, ref interfaceMemberCode);
			SourceRange addRange = new SourceRange(interfaceMemberPoint, interfaceMemberPoint);

			FileChange fileChange = new FileChange(fileName, addRange, interfaceMemberCode);
			_ChangeCollection.Add(fileChange);
		}

		/// <summary>
		/// Queues a throwing stub for every implementer except the active type, which
		/// ConvertActiveMember handles, and except derived interfaces, which inherit the
		/// declaration.
		/// </summary>
		private void AddImplementersChanges(Interface @interface, Member interfaceMember, string supportElements)
		{
			if (@interface == null || interfaceMember == null)
				return;

			LanguageElement solution = CodeRush.Source.ActiveSolution;
			ITypeElement[] descendats = @interface.GetDescendants(solution);

			if (descendats == null || descendats.Length == 0)
				return;

			ITypeElement activeType = CodeRush.Source.ActiveClassInterfaceStructOrModule;
			if (activeType == null)
				return;

			foreach (ITypeElement iDescendat in descendats) {
				TypeDeclaration descendat = iDescendat.ToLanguageElement() as TypeDeclaration;
				if (descendat == null || descendat.FullName == activeType.FullName || descendat is Interface)
					continue;

				AddInterfaceMemberChange(descendat, interfaceMember, supportElements);
			}
		}

		private FileSourceRangeCollection ApplyChangeCollection()
		{
			if (_ChangeCollection == null)
				return null;

			return CodeRush.File.ApplyChanges(_ChangeCollection, false);
		}

		/// <summary>
		/// Reuses an already open buffer for the file and opens one only when none exists.
		/// </summary>
		private ITextBuffer GetFileTextBuffer(string fileName)
		{
			ITextBuffer buffer = CodeRush.TextBuffers[fileName] as ITextBuffer;
			if (buffer == null) {
				buffer = CodeRush.TextBuffers.Open(fileName);
			}
			return buffer;
		}

		/// <summary>
		/// Starts a fresh change set. The interface declaration is made from a clone stripped of
		/// Implements expressions and of the virtual, abstract and async modifiers. Implementers
		/// receive the unstripped member, including its Implements clause. The interface change is
		/// queued first.
		/// </summary>
		private void SetupChangeCollection(Interface @interface, Member interfaceMember, string supportElements)
		{
			if (@interface == null || interfaceMember == null)
				return;

			_ChangeCollection = new FileChangeCollection();
			Member memberForInterface = (Member)interfaceMember.Clone();
			if (memberForInterface.ImplementsExpressions != null) {
				foreach (Expression implementsExpression in memberForInterface.ImplementsExpressions.ToArray()) {
					memberForInterface.RemoveImplementsExpression(implementsExpression);
				}
			}
			memberForInterface.IsVirtual = false;
			memberForInterface.IsAbstract = false;
			Method method = memberForInterface as Method;
			if (method != null)
				method.IsAsynchronous = false;
			AddInterfaceMemberChange(@interface, memberForInterface, supportElements);
			AddImplementersChanges(@interface, interfaceMember, supportElements);
		}

		/// <summary>
		/// Order matters here. The member and name ranges are bound before changes are applied,
		/// because insertions into the same file shift their lines. Linked identifiers are set up
		/// before the active member is converted, so its name joins the same link group. Bindings
		/// are removed only after the conversion has used them.
		/// </summary>
		private void AddToInterface(TextDocument document, Member member, IInterfaceElement @interface)
		{
			if (document == null || member == null || @interface == null)
				return;

			Interface interfaceElement = @interface.ToLanguageElement() as Interface;
			if (interfaceElement == null)
				return;

			string supportElements = GetSupportElementsCode(member);
			Member interfaceMember = GetInterfaceMemberElement(interfaceElement, @interface, member, ref supportElements);

			if (interfaceMember == null) {
				Log.SendErrorWithStackTrace("Can't generate interface member.");
				return;
			}

			SourceRange memberRange = member.Range;
			SourceRange nameRange = member.NameRange;

			memberRange.BindToCode(document);
			nameRange.BindToCode(document);

			SetupChangeCollection(interfaceElement, interfaceMember, supportElements);

			// Collect all linked-identifier names and backup them in following collection
			FileSourceRangeCollection linkedIdentifiers = ApplyChangeCollection();

			SetupLinkedIdentifiers(linkedIdentifiers);

			// Convert active member to property or method
			ConvertActiveMember(document, member, memberRange, nameRange);

			nameRange.RemoveAllBindings();
			memberRange.RemoveAllBindings();

			// Add 'System' reference to class declaration if needed
			DeclareNamespaceReferences();
		}

		/// <summary>
		/// Stops with a logged error on a missing document, member, target name or target
		/// interface. All edits across files then run inside one multi-file compound action and one
		/// linked-identifier group, and the finally block closes both even if AddToInterface
		/// throws.
		/// </summary>
		private void ApplyRefactoring(TextDocument document, Member member, string targetInterface)
		{
			if (document == null)
			{
				Log.SendErrorWithStackTrace("Active TextDocument is null.");
				return;
			}

			if (member == null)
			{
				Log.SendErrorWithStackTrace("Active Member is null");
				return;
			}

			if (CodeRush.StrUtil.IsNullOrEmpty(targetInterface))
			{
				Log.SendErrorWithStackTrace("Target interface name is null or empty.");
				return;
			}

			IInterfaceElement targetInterfaceTypeElement = GetTargetInterfaceElement(member, targetInterface);
			if (targetInterfaceTypeElement == null)
			{
				Log.SendErrorWithStackTrace("Can't find target interface.");
				return;
			}

			ICompoundAction compoundAction = CodeRush.TextBuffers.NewMultiFileCompoundAction(rpAddToInterface.ProviderName, true);
			IMultiLidContainerGroup multiLidGroup = CodeRush.LinkedIdentifiers.OpenMultiLidContainerGroup();
			try {
				AddToInterface(document, member, targetInterfaceTypeElement);
			}
			finally {
				multiLidGroup.Close();
				compoundAction.Close();
			}
		}

		#endregion

		#region Cleanup

		private void InitializeFields()
		{
			_TargetInterface = null;
			_ChangeCollection = null;
		}

		#endregion

		/// <summary>
		/// Member filter matching exactly the same name and parameter list. Two members without
		/// parameter lists match by name alone; a member with parameters never matches one without.
		/// </summary>
		internal class MemberAddToInterfaceFilter : MemberFilter
		{
			private IMemberElement _Member;
			private IWithParameters _HasParams;

			public MemberAddToInterfaceFilter(IMemberElement member)
			{
				_Member = member;
				_HasParams = _Member as IWithParameters;
			}

			public override bool Apply(IElement element)
			{
				if (!base.Apply(element))
					return false;

				IMemberElement member = element as IMemberElement;
				if (member == null)
					return false;
				// The name comparison is ordinal and case-sensitive whatever the active language.
				if (member.Name != _Member.Name)
					return false;

				IWithParameters hasParams = member as IWithParameters;

				if (hasParams != null && _HasParams != null)
					return SignatureHelper.ParametersMatch(ParserServices.SourceTreeResolver, hasParams.Parameters, _HasParams.Parameters);
				else
					return hasParams == null && _HasParams == null;
			}
		}
	}
}
