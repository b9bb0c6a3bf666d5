/*
 * Holds the model for merging duplicate code blocks into one declaration: settings that cap
 * introduced parameters, candidate target positions with their display text, recorded changes to
 * base-type references, and the result that turns the merged declaration into code.
 * ConsolidationResult owns a Declaration and its calling sides. GetDeclarationCode may wrap the
 * declaration in a namespace, which promotes a method to a class and requalifies every calling
 * side. It then applies generic modifiers and editable name fields, simplifies types, adds
 * dependency members and support code, and generates text. Dependency lookups read
 * CodeDifferences, which stays null until CreateCodeDifferences runs. ConsolidationSolution counts
 * blocks and groups them by project and type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;
using DevExpress.CodeRush.StructuralParser;

using DevExpress.CodeRush.StructuralParser.Helpers;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication
{
	/// <summary>
	/// Settings read while consolidating; GetUnavailableReasonDescription reads the two maximum
	/// counts to fill its messages. Each setter returns early when the new value equals the stored
	/// one, so re-setting a value leaves the field as it was.
	/// </summary>
	public class ConsolidationOptions
	{
		/// <summary>
		/// No constructor sets these, so they start as false, zero and the default value of each
		/// enum until a caller assigns them.
		/// </summary>
		private bool _LimitMaximumNumberOfIntroducedParameters;
		private bool _LimitMaximumNumberOfIntroducedTypeParameters;
		private bool _IntroduceParameterObjectForIntroducedParameters;
		private int _MaximumNumberOfIntroducedParameters;
		private int _MaximumNumberOfIntroducedTypeParameters;
		private MoveIntroducedTypeParametersInto _MoveIntroducedTypeParametersInto;
		private DependencyMembersConsolidation _DependencyMembersConsolidation;
		private MemberReferencesConsolidation _MemberReferencesConsolidation;

		public bool LimitMaximumNumberOfIntroducedParameters
		{
			get { return _LimitMaximumNumberOfIntroducedParameters; }
			set
			{
				if (_LimitMaximumNumberOfIntroducedParameters == value)
					return;
				_LimitMaximumNumberOfIntroducedParameters = value;
			}
		}

		public bool LimitMaximumNumberOfIntroducedTypeParameters
		{
			get { return _LimitMaximumNumberOfIntroducedTypeParameters; }
			set
			{
				if (_LimitMaximumNumberOfIntroducedTypeParameters == value)
					return;
				_LimitMaximumNumberOfIntroducedTypeParameters = value;
			}
		}

		public bool IntroduceParameterObjectForIntroducedParameters
		{
			get { return _IntroduceParameterObjectForIntroducedParameters; }
			set
			{
				if (_IntroduceParameterObjectForIntroducedParameters == value)
					return;
				_IntroduceParameterObjectForIntroducedParameters = value;
			}
		}

		public int MaximumNumberOfIntroducedParameters
		{
			get { return _MaximumNumberOfIntroducedParameters; }
			set
			{
				if (_MaximumNumberOfIntroducedParameters == value)
					return;
				_MaximumNumberOfIntroducedParameters = value;
			}
		}

		public int MaximumNumberOfIntroducedTypeParameters
		{
			get { return _MaximumNumberOfIntroducedTypeParameters; }
			set
			{
				if (_MaximumNumberOfIntroducedTypeParameters == value)
					return;
				_MaximumNumberOfIntroducedTypeParameters = value;
			}
		}

		public MoveIntroducedTypeParametersInto MoveIntroducedTypeParametersInto
		{
			get { return _MoveIntroducedTypeParametersInto; }
			set
			{
				if (_MoveIntroducedTypeParametersInto == value)
					return;
				_MoveIntroducedTypeParametersInto = value;
			}
		}

		public DependencyMembersConsolidation DependencyMembersConsolidation
		{
			get { return _DependencyMembersConsolidation; }
			set
			{
				if(_DependencyMembersConsolidation == value)
					return;
				_DependencyMembersConsolidation = value;
			}
		}

		public MemberReferencesConsolidation MemberReferencesConsolidation
		{
			get { return _MemberReferencesConsolidation; }
			set
			{
				if (_MemberReferencesConsolidation == value)
					return;
				_MemberReferencesConsolidation = value;
			}
		}
	}

	/// <summary>
	/// Describes one candidate target: the kind of declaration site and the kind of project, plus
	/// names used in its label. The constructor sets only four fields; ProjectPath, NamespaceName
	/// and FolderPath stay null until a caller assigns them.
	/// </summary>
	public class ConsolidationPosition
	{
		public ConsolidatedDeclarationPosition DeclarationPos;
		public ConsolidatedDeclarationProjectPosition ProjectPos;
		public string TypeName;
		public string ProjectName;
		public string ProjectPath;
		public string NamespaceName;
		public string FolderPath;

		public ConsolidationPosition(ConsolidatedDeclarationPosition declarationPos, ConsolidatedDeclarationProjectPosition projectPos,
			string typeName, string projectName)
		{
			DeclarationPos = declarationPos;
			ProjectPos = projectPos;
			TypeName = typeName;
			ProjectName = projectName;
		}

		public string Name
		{
			get
			{
				// The shortened type name is computed up front but only some of the labels below
				// put it into their text.
				string type = Helper.GetShortTypeName(Helper.RemoveMultiLink(TypeName));
				switch (DeclarationPos)
				{
					case ConsolidatedDeclarationPosition.ExistingMethod:
						return string.Format("replace with method call");
					case ConsolidatedDeclarationPosition.CurrentClass:
						return string.Format("to the current class");
					case ConsolidatedDeclarationPosition.BaseClass:
						return string.Format("to the base class");
					case ConsolidatedDeclarationPosition.ExistingClass:
						// Example: an ExistingClass position in the current project with a type
						// shortened to Parser gives "to the Parser class in the current project";
						// any other project position names ProjectName instead.
						if(ProjectPos == ConsolidatedDeclarationProjectPosition.CurrentProject)
							return string.Format("to the {0} class in the current project", type);
						return string.Format("to the {0} class in the {1} project", type, ProjectName);
					case ConsolidatedDeclarationPosition.NewHelperClass:
						// The label depends on the project position; string.Format ignores
						// arguments its format does not reference, so only the placeholders
						// present in each text are filled.
						switch (ProjectPos)
						{
							case ConsolidatedDeclarationProjectPosition.NewProject:
								return string.Format("to a new class in a new project", type, ProjectName);
							case ConsolidatedDeclarationProjectPosition.CurrentProject:
								return string.Format("to a new class in the current project", type);
							case ConsolidatedDeclarationProjectPosition.ReferencedProject:
								// The {1} placeholder takes the second argument, ProjectName; with
								// ProjectName "Core" the label reads "to a new class in the
								// referenced project (Core)".
								return string.Format("to a new class in the referenced project ({1})", type, ProjectName);
							case ConsolidatedDeclarationProjectPosition.ExistingProject:
								return string.Format("to a new class in the {1} project", type, ProjectName);
							case ConsolidatedDeclarationProjectPosition.UnreferencedProject:
								return string.Format("to the {0} class in the {1} project", type, ProjectName);
							default:
								// A project position not listed here yields an empty label.
								return string.Empty;
						}
					case ConsolidatedDeclarationPosition.NewAncestorClass:
						// Only the current-project and new-project cases get their own wording;
						// every other project position falls back to the generic new-ancestor
						// phrase.
						if (ProjectPos == ConsolidatedDeclarationProjectPosition.CurrentProject)
							return string.Format("to a new ancestor in the current project", type);
						if (ProjectPos == ConsolidatedDeclarationProjectPosition.NewProject)
							return string.Format("to a new ancestor in a new project", type, ProjectName);
						return string.Format("to a new ancestor");
					default:
						// Declaration positions not handled above give an empty label.
						return String.Empty;
				}
			}
		}
	}

	/// <summary>
	/// Records one type whose primary base-type reference is to change: the file holding the
	/// reference, the type's full name and the source range of the base-type name.
	/// AddAncestorChange builds these.
	/// </summary>
	public class AncestorChange
	{
		public AncestorChange(string fileName, string typeFullName, SourceRange ancestorNameRange)
		{
			FileName = fileName;
			TypeFullName = typeFullName;
			AncestorNameRange = ancestorNameRange;
		}

		public string FileName { get; set; }
		public string TypeFullName { get; set; }
		public SourceRange AncestorNameRange { get; set; }
	}

	/// <summary>
	/// Orders dependency elements for GetDependenciesMemberDeclarations: when the element types
	/// differ, a field sorts before the other element, and otherwise elements sort by name.
	/// </summary>
	public class DependenciesSorter : IComparer
	{
		public int Compare(object x, object y)
		{
			// A null on either side compares as equal, so nulls are not moved ahead of or behind
			// other items.
			if (x == null || y == null)
				return 0;

			// The casts throw InvalidCastException if the collection holds anything that is not an
			// IElement.
			IElement xElement = (IElement)x;
			IElement yElement = (IElement)y;

			// One of the items is a member, the other is a method. Members should be first.
			if (xElement.ElementType != yElement.ElementType)
			{
				if (xElement.ElementType == LanguageElementType.Field)
					return -1;

				if (yElement.ElementType == LanguageElementType.Field)
					return 1;
			}

			// Alphabetical
			return string.Compare(xElement.Name, yElement.Name);
		}
	}

	/// <summary>
	/// Outcome of analysing a set of duplicates: whether consolidation can be applied, the reason
	/// when it cannot, the merged declaration, the calling sides that replace each duplicate, the
	/// found dependencies and the positions offered. Its methods rewrite the declaration tree and
	/// generate the text to insert.
	/// </summary>
	public class ConsolidationResult
	{
		#region Constants

		/// <summary>
		/// Description attached to the editable class-name field added by
		/// AddTextFieldsIntoDeclarationElements.
		/// </summary>
		public const string STR_ClassFieldDescription = "Enter the name of the consolidated class";

		#endregion

		/// <summary>
		/// Backing list for SourceProjects, created lazily; it is a separate list from the public
		/// BlockProjects field.
		/// </summary>
		private List<string> _BlockProjects;
		private List<ConsolidationPosition> _AvailablePositions;
		private CodeDifferences _CodeDifferences;
		/// <summary>
		/// Created in the constructor, so AddAncestorChange can append without a null check.
		/// </summary>
		public List<AncestorChange> AncestorChanges;

		private bool _CanApply;
		private ConsolidationUnavailableReason _UnavailableReason;
		private ConsolidationDeclaration _Declaration;
		private List<ConsolidationCallingSide> _CallingSides;
		public List<string> BlockTypeFullNames;
        public List<string> BlockProjects;
		public string TargetProjectLanguageID;

		public IElement OriginalBlockMethod;

		/// <summary>
		/// Aggregates the blocks being merged; Structure and BlocksCount read straight from it.
		/// </summary>
		internal ConsolidationSolution Solution = new ConsolidationSolution();

		public ConsolidationResult()
		{
			AncestorChanges = new List<AncestorChange>();
		}

		/// <summary>
		/// Projects that support a root namespace prepend it to their declarations, so it is
		/// removed here to avoid nesting it twice. With root "Root", "Root.Tools" becomes "Tools"
		/// and "Root" becomes empty, while "RootX.Tools" stays as it is because the prefix must be
		/// followed by a dot. declarationElement must be non-null because its Project is read.
		/// </summary>
		private string SkipRootNamespaceIfNeeded(string namespaceName, IElement declarationElement)
		{
			// There is no any namespace specified
			if (string.IsNullOrEmpty(namespaceName))
				return string.Empty;

			// Do nothing if a project is not VB.NET
			IProjectElement parentProject = declarationElement.Project;
			if (parentProject == null || !parentProject.SupportsRootNamespace)
				return namespaceName;

			// Skip a root namespace
			string rootNamespace = parentProject.RootNamespace;
			if (string.IsNullOrEmpty(rootNamespace))
				return namespaceName;

			if (namespaceName == rootNamespace)
				namespaceName = string.Empty;
			else if (namespaceName.StartsWith(rootNamespace + "."))
				namespaceName = namespaceName.Substring(rootNamespace.Length + 1);

			return namespaceName;
		}

		/// <summary>
		/// Returns null when there is no declaration or its element is not an
		/// AccessSpecifiedElement. A method declaration is promoted to a class, and the result is
		/// wrapped in a namespace unless the namespace resolves to empty.
		/// </summary>
		private LanguageElement WrapInNamespace(ConsolidationDeclaration declaration)
		{
			if (declaration == null)
				return null;

			AccessSpecifiedElement element = declaration.Declaration as AccessSpecifiedElement;
			if (element == null)
				return null;

			var ns = SkipRootNamespaceIfNeeded(declaration.NamespaceName, element);

			var namespaceElement = new Namespace(ns);

			if (element is Method)
			{
				// The class name is taken before PromoteToClass, because the ref argument replaces
				// element with the new class.
				string newClassName = Helper.CleanUpNameFromFields(element.Name);
				declaration.PromoteToClass(ref element);

				// Update a qualifier of calling sides' methods
				foreach (ConsolidationCallingSide callingSide in CallingSides)
				{
					var sourceNamespaceName = callingSide.SourceNamespaceName;

					var fullQualifier = declaration.GetCallingSideFullQualifier(sourceNamespaceName, newClassName);
					callingSide.SetReferenceQualifier(fullQualifier);
				}
			}

			// An empty namespace, including one emptied by root-namespace stripping, means no
			// wrapper; the Namespace created above is then discarded.
			if (string.IsNullOrEmpty(ns))
				return element;

			namespaceElement.AddNode(element);
			return namespaceElement;
		}

		/// <summary>
		/// Generates the calling-side element in the calling side's language and places its header
		/// and footer elements before and after it. Header and footer use the GenerateElement
		/// overload without a language ID.
		/// </summary>
		public string GetCallingSideCode(ConsolidationCallingSide callingSide, LanguageElement callingSideElement)
		{
			var generatedCode = ParserServices.LanguageService.GenerateElement(callingSideElement, callingSide.LanguageId);

			string headerGeneratedCode = String.Empty;
			foreach (LanguageElement element in callingSide.HeaderElements)
			{
				headerGeneratedCode += ParserServices.LanguageService.GenerateElement(element);
			}

			string footerGeneratedCode = String.Empty;
			foreach (LanguageElement element in callingSide.FooterElements)
			{
				footerGeneratedCode += ParserServices.LanguageService.GenerateElement(element);
			}

			generatedCode = headerGeneratedCode + generatedCode + footerGeneratedCode;

			// Only one trailing line terminator is removed, so the text can be placed inline at
			// the call site.
			if (ParserServices.StringService.EndsWithLineTerminator(generatedCode))
				generatedCode = ParserServices.StringService.RemoveLastLineTerminator(generatedCode);

			return generatedCode;
		}

		/// <summary>
		/// Builds the merged declaration's text for insertion at targetPoint in targetFile.
		/// Declaration must be set, since it is dereferenced first. The steps modify the elements
		/// held by Declaration in place: namespace wrapping, the base type for a new ancestor,
		/// generic modifiers, optional editable name fields and simplified parameter and return
		/// types. Dependency and support code is added last.
		/// </summary>
		public string GetDeclarationCode(SourceFile targetFile, SourcePoint targetPoint, TypeDeclaration currentType, ConsolidatedDeclarationPosition pos, bool addTextFields)
		{
			var declarationElement = Declaration.Declaration;

			if (declarationElement == null)
				return string.Empty;

			LanguageElement targetDeclaration;
			if (Declaration.WrapNamespace)
				targetDeclaration = WrapInNamespace(Declaration);
			else
				targetDeclaration = declarationElement;

			var declarationPosition = Declaration.Position;

			// Only a new ancestor class gets its own primary base type, set before generic
			// modifiers are applied.
			if (declarationPosition == ConsolidatedDeclarationPosition.NewAncestorClass)
				SetTypePrimaryAccessor(targetDeclaration);

			SetTypeGenericModifierIfExist(targetDeclaration);
			SetMethodGenericModifierIfExist(targetDeclaration);

			// When addTextFields is set, the method and class names are wrapped as editable
			// fields.
			if (addTextFields)
				AddTextFieldsIntoDeclarationElements(targetDeclaration);

			// Parameter and return types are simplified against targetFile and targetPoint, so
			// type names are written as they would resolve at the insertion point; null type
			// references are left alone.
			var declaredMethod = Declaration.GetMethodDeclaration();
			if (declaredMethod != null)
			{
				foreach (Param param in declaredMethod.Parameters)
				{
					if (param.MemberTypeReference != null)
						param.MemberTypeReference = Helper.GetSimplifiedTypeReference(targetFile, targetPoint, param.MemberTypeReference);
				}
			}

			if (declaredMethod != null && declaredMethod.MemberTypeReference != null)
				declaredMethod.MemberTypeReference = Helper.GetSimplifiedTypeReference(targetFile, targetPoint, declaredMethod.MemberTypeReference);

			// Adds members moved from the current type and support code as the position requires;
			// for other positions the list holds only the declaration.
			var topDeclaration = GetDeclarationWithDependenciesAndSupportCode(currentType, pos, declarationElement, targetDeclaration);

			// The target project's language is used when known; otherwise the overload without a
			// language ID is used.
			if (!string.IsNullOrEmpty(TargetProjectLanguageID))
				return ParserServices.LanguageService.GenerateElement(topDeclaration, TargetProjectLanguageID);

			return ParserServices.LanguageService.GenerateElement(topDeclaration);
		}

		/// <summary>
		/// Gives the generated class a generic modifier only when a class exists and there is at
		/// least one type parameter; otherwise the class is left unchanged.
		/// </summary>
		private void SetTypeGenericModifierIfExist(LanguageElement targetDeclaration)
		{
			var classDeclaration = Declaration.GetClassDeclaration(targetDeclaration);
			if (classDeclaration == null)
				return;

			var typeParameters = Declaration.TypeDeclarationTypeParameters;
			if (typeParameters == null || typeParameters.Count == 0)
				return;

			var modifier = new GenericModifier(typeParameters);
			classDeclaration.SetGenericModifier(modifier);
		}

		/// <summary>
		/// A null type-parameter list leaves the method untouched, while an empty list sets a null
		/// modifier and clears any generic modifier already there; a non-empty list sets a new one.
		/// </summary>
		private void SetMethodGenericModifierIfExist(LanguageElement targetDeclaration)
		{
			var method = Declaration.GetMethodDeclaration(targetDeclaration);
			if (method == null)
				return;

			var typeParameters = Declaration.MethodDeclarationTypeParameters;
			if (typeParameters == null)
				return;

			GenericModifier modifier = null;
			if (typeParameters.Count > 0)
				modifier = new GenericModifier(typeParameters);

			method.SetGenericModifier(modifier);
		}

		/// <summary>
		/// Only the BaseClass and NewAncestorClass positions add anything, and only when a target
		/// type is found. For BaseClass the dependency members go into the list ahead of the
		/// declaration. For NewAncestorClass everything is inserted into the new class at index 0,
		/// so later insertions land first. The final order is base constructors, abstract-member
		/// implementations, moved dependencies, then the class's own members.
		/// </summary>
		private ElementList GetDeclarationWithDependenciesAndSupportCode(TypeDeclaration currentType, ConsolidatedDeclarationPosition pos, 
																			LanguageElement declarationElement, LanguageElement targetDeclaration)
		{
			ElementList elements = new ElementList();

			if (pos == ConsolidatedDeclarationPosition.BaseClass || pos == ConsolidatedDeclarationPosition.NewAncestorClass)
			{
				TypeDeclaration targetType = GetTargetTypeDeclaration(currentType, targetDeclaration, pos);
				if (targetType != null)
				{
					bool isNewAncestor = pos == ConsolidatedDeclarationPosition.NewAncestorClass;

					// Copy dependencies into a declaration
					LanguageElementCollection members = GetDependencyMembers(currentType, isNewAncestor);

					if (pos == ConsolidatedDeclarationPosition.BaseClass)
						elements.AddNodes(members);
					else
					{
						// For a new ancestor the moved dependencies are made abstract, so the
						// class holding them is marked abstract whenever at least one is moved.
						if (members != null && members.Count > 0)
							targetType.IsAbstract = true;

						targetType.InsertNodes(0, members);

						// Copy implementations of abstract members of base class in a new ancestor
						LanguageElementCollection implementations = GetAbstractMembersImplementations(currentType);
						targetType.InsertNodes(0, implementations);

						// Call base constructors from a new ancestor
						LanguageElementCollection baseConstructorsImplementations = GetBaseTypeConstructorImplementations(currentType, targetType);
						targetType.InsertNodes(0, baseConstructorsImplementations);
					}
				}
			}

			elements.AddNode(targetDeclaration);
			return elements;
		}

		/// <summary>
		/// Generates constructors for the new ancestor from the constructors of the current type's
		/// base type. All of them go into one snippet element, with caret and marker placeholders
		/// stripped because the text is inserted as plain code. Returns an empty collection, never
		/// null, when there is no base type or it has no constructors.
		/// </summary>
		private LanguageElementCollection GetBaseTypeConstructorImplementations(TypeDeclaration currentType, TypeDeclaration targetType)
		{
			LanguageElementCollection elements = new LanguageElementCollection();

			TypeDeclaration baseType = GetBaseTypeFromPrimaryAncestorReference(currentType);
			if (baseType == null)
				return elements;

			IElementCollection baseConstructors = SourceModelUtils.GetConstructors(baseType, true);
			if (baseConstructors == null || baseConstructors.Count == 0)
				return elements;

			string declarationText = MissingConstructorsHelper.GetConstructorsCode(baseConstructors, targetType, true);
			declarationText = declarationText.Replace("«Caret»", string.Empty);
			declarationText = declarationText.Replace("«Marker»", string.Empty);
			elements.Add(new SnippetCodeElement(declarationText));

			return elements;
		}

		/// <summary>
		/// Only when the current type's base type is abstract, implements each of its abstract
		/// members against the current type, with a body that throws as built by GetThrowStatement.
		/// Returns an empty collection when there is no base type or it is not abstract.
		/// </summary>
		private LanguageElementCollection GetAbstractMembersImplementations(TypeDeclaration currentType)
		{
			LanguageElementCollection elements = new LanguageElementCollection();

			TypeDeclaration baseType = GetBaseTypeFromPrimaryAncestorReference(currentType);
			if (baseType == null)
				return elements;

			if (!baseType.IsAbstract)
				return elements;

			// Copy abstract members of base type into a declaration
			IElementCollection abstractMembers = CollectAbstractMembers(baseType);
			foreach (IMemberElement member in abstractMembers)
			{
				Member implementation = SourceModelUtils.ImplementMember(currentType, member, false, false);

				MemberImplementationHelper.AddThrowStatementNode(implementation, GetThrowStatement());

				elements.Add(implementation);
			}

			return elements;
		}

		/// <summary>
		/// Gathers the members marked abstract from AllMembers; a null type gives an empty
		/// collection.
		/// </summary>
		private IElementCollection CollectAbstractMembers(TypeDeclaration typeDeclaration)
		{
			IElementCollection members = new IElementCollection();

			if (typeDeclaration == null)
				return members;

			foreach (IElement e in typeDeclaration.AllMembers)
			{
				IMemberElement member = e as IMemberElement;
				if (member != null && member.IsAbstract)
					members.Add(member);
			}

			return members;
		}

		/// <summary>
		/// BaseClass targets the current type's existing base type, NewAncestorClass targets the
		/// class inside the generated declaration, and any other position gives null.
		/// </summary>
		private TypeDeclaration GetTargetTypeDeclaration(TypeDeclaration currentType, LanguageElement declarationElement, ConsolidatedDeclarationPosition pos)
		{
			if (pos == ConsolidatedDeclarationPosition.BaseClass)
				return GetBaseTypeFromPrimaryAncestorReference(currentType);

			if (pos == ConsolidatedDeclarationPosition.NewAncestorClass)
				return Declaration.GetClassDeclaration(declarationElement);

			return null;
		}

		/// <summary>
		/// Returns null when there is no base type or its language element is not a
		/// TypeDeclaration.
		/// </summary>
		private static TypeDeclaration GetBaseTypeFromPrimaryAncestorReference(TypeDeclaration currentType)
		{
			var baseType = Helper.GetBaseType(currentType);
			if (baseType == null)
				return null;
			return baseType.ToLanguageElement() as TypeDeclaration;
		}

		/// <summary>
		/// Always returns a collection, empty when the type is null, has no dependencies, or yields
		/// no declarations.
		/// </summary>
		private LanguageElementCollection GetDependencyMembers(TypeDeclaration currentType, bool isNewAncestor)
		{
			LanguageElementCollection elements = new LanguageElementCollection();

			if (currentType == null)
				return elements;

            IElementCollection dependencies = GetDependencies(currentType);
            if (dependencies == null || dependencies.Count == 0)
                return elements;

            LanguageElementCollection declarations = GetDependenciesMemberDeclarations(currentType, dependencies, isNewAncestor);
            if (declarations == null)
                return elements;

            return declarations;
        }

        /// <summary>
        /// Returns the dependencies of the first duplicate block whose original method's parent
        /// type has the same full name as currentType, or null when none matches. It reads
        /// CodeDifferences, so CreateCodeDifferences must have run.
        /// </summary>
        private IElementCollection GetDependencies(TypeDeclaration currentType)
        {
            foreach (DuplicateCodeBlock duplicateCodeBlock in CodeDifferences.Dependencies.Keys)
            {
                if (duplicateCodeBlock.OriginalBlockMethod.ParentType.FullName == currentType.FullName)
                    return CodeDifferences.Dependencies[duplicateCodeBlock];
            }

            return null;
        }

        /// <summary>
        /// A dependency is moved only when it is declared directly in currentType, matched by full
        /// name, and is not an override; null inputs or a missing parent type give false.
        /// </summary>
        public bool ShouldMoveDependecy(ITypeElement currentType, Member memberElement)
        {
            if (currentType == null)
                return false;

            if (memberElement == null)
                return false;

            var parentTypeOfMember = memberElement.GetParentTypeDeclaration();
            if (parentTypeOfMember == null)
                return false;

            if (parentTypeOfMember.FullName != currentType.FullName)
                return false;

            if (memberElement.IsOverride)
                return false;

            return true;
        }

		/// <summary>
		/// Sorts the given collection in place with DependenciesSorter, then keeps only the members
		/// ShouldMoveDependecy accepts. Edits go to the result of Clone rather than to the element
		/// found in the source.
		/// </summary>
		public LanguageElementCollection GetDependenciesMemberDeclarations(TypeDeclaration currentType, IElementCollection dependencies, bool isNewAncestor)
		{
			LanguageElementCollection elements = new LanguageElementCollection();

			dependencies.Sort(new DependenciesSorter());

			foreach (IElement element in dependencies)
			{
				// Elements that are not Members become null here and are then skipped, because
				// ShouldMoveDependecy rejects null.
				var dependecy = element.ToLanguageElement() as Member;

				if (!ShouldMoveDependecy(currentType, dependecy))
					continue;

				dependecy = dependecy.Clone() as Member;

				SetValidVisibility(dependecy);

				// In a new ancestor a dependency is only declared abstract. In a base class it
				// becomes virtual, a method's body becomes a throw, and a property becomes
				// auto-implemented and virtual; for example a depended-on method Count() becomes a
				// virtual Count() that throws NotImplementedException.
				if (isNewAncestor)
					dependecy.IsAbstract = true;
				else
				{
					dependecy.IsVirtual = true;

					if (dependecy is Method)
						ReplaceNodesWithThrowStatement(dependecy);

					if (dependecy is Property)
					{
						Property property = dependecy as Property;
						property.IsAutoImplemented = true;

						property.IsAbstract = false;
						property.IsVirtual = true;
					}
				}

				elements.Add(dependecy);
			}

			return elements;
		}

		/// <summary>
		/// Maps Published visibility to Public on the member and, for a property, on its getter and
		/// setter; other visibilities are kept.
		/// </summary>
		private static void SetValidVisibility(Member memberElement)
		{
			if (memberElement.Visibility == MemberVisibility.Published)
				memberElement.Visibility = MemberVisibility.Public;

			Property property = memberElement as Property;
			if (property != null)
			{
				if (property.Getter != null && property.Getter.Visibility == MemberVisibility.Published)
					property.Getter.Visibility = MemberVisibility.Public;

				if (property.Setter != null && property.Setter.Visibility == MemberVisibility.Published)
					property.Setter.Visibility = MemberVisibility.Public;
			}
		}

		/// <summary>
		/// Replaces the element's whole body with a single throw statement; null is ignored.
		/// </summary>
		private void ReplaceNodesWithThrowStatement(LanguageElement languageElement)
		{
			if (languageElement == null)
				return;

			languageElement.RemoveAllNodes();
			languageElement.AddNode(GetThrowStatement());
		}

		/// <summary>
		/// Native C++ gets an empty snippet, managed C++ builds the exception with
		/// ManagedObjectCreationExpression, and other languages use an ordinary object creation of
		/// NotImplementedException. The language is taken from the language service, not from
		/// TargetProjectLanguageID.
		/// </summary>
		private LanguageElement GetThrowStatement()
		{
			if (ParserServices.LanguageService.IsNativeCPlusPlus)
				return new SnippetCodeElement("");

			Throw throwStatement = new Throw();
			TypeReferenceExpression expression = new TypeReferenceExpression("NotImplementedException");

			if (ParserServices.LanguageService.IsCPlusPlus)
				throwStatement.Expression = new ManagedObjectCreationExpression(expression);
			else
				throwStatement.Expression = new ObjectCreationExpression(expression);

			return throwStatement;
		}

		/// <summary>
		/// Sets the generated class's primary base type, using the short form of AncestorName, and
		/// copies AncestorVisibility. This happens only when a class exists, CanCreateNewBaseClass
		/// is false and AncestorName is non-empty.
		/// </summary>
		private void SetTypePrimaryAccessor(LanguageElement targetDeclaration)
		{
			// Add a primary ancestor
			TypeDeclaration classDeclaration = Declaration.GetClassDeclaration(targetDeclaration);
			if (classDeclaration != null && !Declaration.CanCreateNewBaseClass && !string.IsNullOrEmpty(Declaration.AncestorName))
			{
				string shortTypeName = Helper.GetShortTypeName(Declaration.AncestorName);
				classDeclaration.PrimaryAncestorType = new TypeReferenceExpression(shortTypeName);
				classDeclaration.Visibility = Declaration.AncestorVisibility;
			}
		}

		/// <summary>
		/// The method name is wrapped from Declaration.MethodName rather than from the element's
		/// current name, while the class name wraps its own current name together with
		/// STR_ClassFieldDescription.
		/// </summary>
		private void AddTextFieldsIntoDeclarationElements(LanguageElement targetDeclaration)
		{
			// Add text fields to make the names of members editable
			var declarationMethod = Declaration.GetMethodDeclaration(targetDeclaration);
			if (declarationMethod != null)
				declarationMethod.Name = Helper.WrapIntoField(Declaration.MethodName, string.Empty);

			var typeDeclaration = Declaration.GetClassDeclaration(targetDeclaration);
            if (typeDeclaration != null)
                typeDeclaration.Name = Helper.WrapIntoField(typeDeclaration.Name, STR_ClassFieldDescription);
		}

		/// <summary>
		/// Adds the project's name once; List.Contains compares names with case-sensitive equality,
		/// and a null project throws.
		/// </summary>
		public void AddSourceProject(IProjectElement project)
		{
            string projectName = project.Name;
            if (!SourceProjects.Contains(projectName))
                    SourceProjects.Add(projectName);
		}

		/// <summary>
		/// Ignores an empty type name or a null base-type reference. The file name falls back to
		/// empty when the reference has no file. The range is the whole TypeReferenceExpression
		/// range when the reference converts to one, and otherwise its first name range.
		/// </summary>
		public void AddAncestorChange(string typeFullName, ITypeReferenceExpression primaryAncestor)
		{
			if (string.IsNullOrEmpty(typeFullName))
				return;
			if (primaryAncestor == null)
				return;

			var filename = primaryAncestor.FirstFile != null ? primaryAncestor.FirstFile.Name : string.Empty;
            SourceRange ancestorNameRange;
            TypeReferenceExpression typeRef = primaryAncestor.ToLanguageElement() as TypeReferenceExpression;
            if(typeRef != null)
			    ancestorNameRange = typeRef.Range;
            else
                ancestorNameRange = primaryAncestor.FirstNameRange;
			AncestorChanges.Add(new AncestorChange(filename, typeFullName, ancestorNameRange));
		}

		/// <summary>
		/// Maps UnavailableReason to a user message. options is read only for the two
		/// maximum-exceeded reasons, where the configured limit goes into the text. Unknown and any
		/// unlisted reason get the generic message.
		/// </summary>
		public string GetUnavailableReasonDescription(ConsolidationOptions options)
		{
			switch (UnavailableReason)
			{
				case ConsolidationUnavailableReason.DependentMembers:
					return "One or more dependencies exist within this block of code. For now, SolriNex can only consolidate methods without references to members declared outside the method. We’re working hard to add this functionality to a future update.";
				case ConsolidationUnavailableReason.ParametersConsolidationFailed:
					return "Parameters have different types. Unfortunately at this time SolriNex is not able to consolidate code blocks operating on different types. We’re working hard to add this functionality to a future update.";
				case ConsolidationUnavailableReason.ShouldReturn:
					return "The code block contains one or more exit points that impact program flow. Unfortunately at this time SolriNex is not able to consolidate these code blocks. We’re working hard to add this functionality to a future update.";
				case ConsolidationUnavailableReason.DuplicateBelongsToLargerUnbreakableStructure:
					return "The duplicate code block is part of a larger block that cannot be separated. Unfortunately at this time SolriNex is not able to consolidate these code blocks. We’re working hard to add this functionality to a future update.";
				case ConsolidationUnavailableReason.DuplicateConsistOfSeparateBlocks:
					return "The duplicate code block consists of few separated code blocks. Unfortunately at this time SolriNex is not able to consolidate these code blocks. We’re working hard to add this functionality to a future update.";
				case ConsolidationUnavailableReason.PartialMatch:
					return "The duplicate code blocks contain minor differences. Unfortunately at this time SolriNex is not able to consolidate these different code blocks. We’re working hard to add this functionality to a future update.";
				case ConsolidationUnavailableReason.MaximumParametersExceeded:
					int parametersCount = options.MaximumNumberOfIntroducedParameters;
					return String.Format("The maximum number of parameters ({0}) for the resulting method exceeded.", parametersCount);
				case ConsolidationUnavailableReason.MaximumTypeParametersExceeded:
					int typeParametersCount = options.MaximumNumberOfIntroducedTypeParameters;
					return string.Format("The maximum number of type parameters ({0}) for the resulting method exceeded.", typeParametersCount);
				case ConsolidationUnavailableReason.CircularReferencesResult:
					return "Unfortunately we cannot find a suitable target location and so SolriNex is unable to consolidate these blocks of code at this time. This may be due to circular references or numerous dependencies that significantly increase the complexity of the consolidated code. If you would like to help us improve our consolidation engine, please click the Report link to report this issue.";
				case ConsolidationUnavailableReason.Unknown:
				default:
					return "Unfortunately SolriNex is unable to consolidate this duplicate code. If you would like to help us improve the product, click the Report link to submit this issue to the SolriNex team.";
			}
		}

		public bool CanApply
		{
			get { return _CanApply; }
			set { _CanApply = value; }
		}

		public ConsolidationUnavailableReason UnavailableReason
		{
			get { return _UnavailableReason; }
			set { _UnavailableReason = value; }
		}

		public ConsolidationDeclaration Declaration
		{
			get { return _Declaration; }
			set { _Declaration = value; }
		}

		/// <summary>
		/// Created on first read, so callers always get a list, never null.
		/// </summary>
		public List<ConsolidationCallingSide> CallingSides
		{
			get
			{
				if (_CallingSides == null)
					_CallingSides = new List<ConsolidationCallingSide>();

				return _CallingSides;
			}
		}

		/// <summary>
		/// Replaces any earlier differences and passes this result, so the new CodeDifferences can
		/// refer back to it.
		/// </summary>
		public void CreateCodeDifferences(DuplicateCodeBlock selectedCodeBlock, ConsolidationOptions options)
		{
			_CodeDifferences = new CodeDifferences(this, selectedCodeBlock, options);
		}

		/// <summary>
		/// Null until CreateCodeDifferences runs; GetDependencies dereferences it.
		/// </summary>
		public CodeDifferences CodeDifferences
		{
			get { return _CodeDifferences; }
		}

		public List<ConsolidationPosition> AvailablePositions
		{
			get
			{
				if (_AvailablePositions == null)
					_AvailablePositions = new List<ConsolidationPosition>();

				return _AvailablePositions;
			}
		}

		/// <summary>
		/// Lazily created and never null; AddSourceProject fills it without duplicates.
		/// </summary>
		public List<string> SourceProjects
		{
			get
			{
				if (_BlockProjects == null)
					_BlockProjects = new List<string>();

				return _BlockProjects;
			}
		}

		// Project name/class full name/blocks name
        public Dictionary<string, NameValueCollection> Structure
        {
            get { return Solution.Structure; }
        }

		// Amount of blocks
		public int BlocksCount
		{
			get { return Solution.BlocksCount; }
		}

		public bool AddShouldReturnParameter { get; set; }

		/// <summary>
		/// A null parameter is a no-op; otherwise every calling side is updated against the current
		/// Declaration.
		/// </summary>
		internal void AddShouldReturnToCallingSides(Param shouldReturnParam)
		{
			if (shouldReturnParam == null)
				return;

			foreach (ConsolidationCallingSide callingSide in CallingSides)
				callingSide.AddShouldReturn(Declaration, shouldReturnParam);
		}

		/// <summary>
		/// Finds the calling side whose DuplicateBlock equals block under ==, or null when block is
		/// null or none matches.
		/// </summary>
		internal ConsolidationCallingSide GetCallingSideForBlock(DuplicateCodeBlock block)
		{
			if (block == null)
				return null;

			foreach (ConsolidationCallingSide callingSide in CallingSides)
			{
				if (callingSide.DuplicateBlock == block)
					return callingSide;
			}

			return null;
		}

		public bool HasAncestorDependencies { get; set; }

		/// <summary>
		/// Reports zero before CreateCodeDifferences has run, rather than throwing.
		/// </summary>
		public int NumberOfIntroducedParameters
		{
			get
			{
				if (_CodeDifferences == null)
					return 0;
				return _CodeDifferences.NumberOfIntroducedParameters;
			}
		}

		public int NumberOfIntroducedTypeParameters
		{
			get
			{
				if (_CodeDifferences == null)
					return 0;

				return _CodeDifferences.NumberOfIntroducedTypeParameters;
			}
		}

		internal void IntroduceParameterObjectIfNeeded()
		{
			int numberOfIntroducedParameters = NumberOfIntroducedParameters;
			if (numberOfIntroducedParameters < 2)
				return;

			Method consolidatedMethod = Declaration.Declaration.GetMethod();
		}

		/// <summary>
		/// Removes parameters of the merged method that have no references, and removes the
		/// arguments at the same indices from each calling side, so argument positions must line up
		/// with parameter positions. For parameters (a, b, c) with b unused, the list is [1]: b is
		/// dropped and the argument at index 1 is dropped on every side.
		/// </summary>
		internal void RemoveUnusedParametersIfNeeded()
		{
			if (Declaration == null)
				return;

			Method consolidatedMethod = Declaration.GetMethodDeclaration();
			if (consolidatedMethod == null)
				return;

			List<int> unusedParameters = GetUnusedParameters(consolidatedMethod);
			if (unusedParameters == null || unusedParameters.Count == 0)
				return;

			// The indices are all found before anything is removed, and the parameters are removed
			// in one call, so removing one cannot shift the index of another.
			LanguageElementCollection parametersToRemove = new LanguageElementCollection();
			for (int i = 0; i < unusedParameters.Count; i++)
			{
				int parameterIndex = unusedParameters[i];
				Param param = consolidatedMethod.GetParameter(parameterIndex);
				if (param != null)
					parametersToRemove.Add(param);
			}

			consolidatedMethod.RemoveParameters(parametersToRemove);

			// Null entries in CallingSides are skipped.
			for (int i = 0; i < CallingSides.Count; i++)
			{
				var callingSide = CallingSides[i];
				if (callingSide != null)
					callingSide.RemoveArguments(unusedParameters);
			}
		}

		/// <summary>
		/// Returns the indices of parameters for which the reference search inside the method finds
		/// no reference. The searcher runs without filters, project cache or location checks, and
		/// with an external resolver. A null parameter collection gives an empty list.
		/// </summary>
		private List<int> GetUnusedParameters(Method method)
		{
			IParameterElementCollection parameters = method.Parameters;

			List<int> unusedParameters = new List<int>();

			if (parameters == null)
				return unusedParameters;

			ISourceTreeResolver resolver = new SourceTreeResolver();
			ReferenceSearcher searcher = new ReferenceSearcher(resolver);
			searcher.UseFilters = false;
			searcher.UseProjectCache = false;
			searcher.CheckReferenceLocation = false;
			searcher.UsesExternalResolver = true;

			for (int i = 0; i < parameters.Count; i++)
			{
				IParameterElement parameter = parameters[i];
				
				IElementCollection references = searcher.FindLiteReferences(method, parameter, 1);
				if (references == null || references.Count == 0)
					unusedParameters.Add(i);
			}

			return unusedParameters;
		}
	}

	/// <summary>
	/// Tracks the blocks being merged: Structure maps a project name to a NameValueCollection keyed
	/// by type full name whose values are the names of the blocks' parents, and BlocksCount counts
	/// recorded blocks.
	/// </summary>
	public class ConsolidationSolution
	{
		public int BlocksCount = 0;
        public Dictionary<string, NameValueCollection> Structure = new Dictionary<string, NameValueCollection>();

		public ConsolidationSolution()
		{
		}

		public void AddBlock(DuplicateCodeBlock block)
		{
			// A block with no parent, no parent type or no project is dropped and not counted.
			IElement parent = block.OriginalParent;
			if (parent == null)
				return;

			ITypeElement typeDeclaration = parent.ParentType;
			if (typeDeclaration == null)
				return;

			IProjectElement project = parent.Project;
			if (project == null)
				return;

            // NameValueCollection.Add appends to an existing key, so blocks in methods A and B of
            // type Ns.Foo in project P give Structure["P"]["Ns.Foo"] == "A,B" and BlocksCount 2;
            // its keys compare case-insensitively by default.
            if (Structure.ContainsKey(project.Name))
            {
                var projectStructure = Structure[project.Name];
                projectStructure.Add(typeDeclaration.FullName, parent.Name);
            }
            else
            {
                var projectStructure = new NameValueCollection();
                projectStructure.Add(typeDeclaration.FullName, parent.Name);
                Structure.Add(project.Name, projectStructure);
            }


			BlocksCount++;
		}
	}
}
