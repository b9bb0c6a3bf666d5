/*
 * Option enums and interface contracts for finding duplicate code and consolidating it. A settings
 * object decides which nodes are relevant, the component key and integer value each node adds to a
 * vector, and the thresholds for significance, short distances and merge window lengths. Vector
 * data holds values by component index or by key, and vector lists collect context vectors and
 * merged window vectors. Matching strategies compare two elements or two element collections. Many
 * enums add alias members that share an earlier member's value, so the two names compare equal and
 * can't both label cases of one switch.
 */
namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication {
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Methods aliases MethodDeclaration (1) and FirstClass aliases TypeDeclaration (0), so each
	/// pair is a single value.
	/// </summary>
	public enum MoveIntroducedTypeParametersInto { TypeDeclaration, MethodDeclaration, Methods = MethodDeclaration, FirstClass = TypeDeclaration }
	[Flags]
	public enum ChunkingFlags { Method }
	public enum MemberReferencesConsolidation { WrapReferencesIntoLambdas, PassReferencesAsParameters, PassReferences = PassReferencesAsParameters,
		WrapReferencesIntoLambdaExpressions = WrapReferencesIntoLambdas, UseIntroducedMembers }
	public enum DependencyMembersConsolidation {
		CreateVirtualOrAbstractMembersInAncestor,
		PassDependenciesAsParameters,
		Disabled,
		// The names the consolidation plug-in (006) uses.
		Parameterize = PassDependenciesAsParameters,
		CreateVirtualOrAbstractMembers = CreateVirtualOrAbstractMembersInAncestor,
		DuplicateInIntroducedTypes
	}
	public enum ConsolidatedDeclarationType { Method, Class }
	/// <summary>
	/// The names after the engine's own are those the consolidation plug-in (006) uses: the same
	/// place under another name, or a place of its own that this engine does not propose.
	/// </summary>
	public enum ConsolidatedDeclarationProjectPosition { NewProject, CurrentProject, ExistingProject, ReferencedProject, UnreferencedProject,
		New = NewProject, Local = CurrentProject, ExistingProjectWithExistingRef = ReferencedProject, Other = UnreferencedProject,
		/// <summary>
		/// None follows Other (4), so it is 5, and the plug-in's own places run from 6 to 12
		/// without meeting an engine value; a default value is NewProject.
		/// </summary>
		None, FindFromSolution, SpecificProject, InitialClass, BuildSystem_BuildFile, LanguageAssembly_BuildFile, LanguageAssembly_Projects, Assembly_BuildFile }
	/// <summary>
	/// The names after the engine's own are those the consolidation plug-in (006) uses: the same
	/// place under another name, or a place of its own that this engine does not propose.
	/// </summary>
	public enum ConsolidatedDeclarationPosition { CurrentClass, BaseClass, ExistingClass, NewHelperClass, NewAncestorClass, ExistingMethod, OutsideClass,
		/// <summary>
		/// Base and Ancestor both mean BaseClass (1), not NewAncestorClass (4); only NewAncestor
		/// names the new ancestor.
		/// </summary>
		InCurrentClass = CurrentClass, InBaseClass = BaseClass, Base = BaseClass, Ancestor = BaseClass, NewAncestor = NewAncestorClass,
		ReplacingMethod = ExistingMethod, ExistingMethodOrProperty = ExistingMethod, InNewClass = NewHelperClass, CreateNewClass = NewHelperClass,
		ExistingType = ExistingClass, DifferentClass = ExistingClass, Other = OutsideClass,
		/// <summary>
		/// CreateNestedClass follows Other, which equals OutsideClass (6), so the added places take
		/// 7 through 17 and stay distinct from the engine's.
		/// </summary>
		CreateNestedClass, ExistingNsOtherClass, HelperClass, InNewMethod, MethodCandidate, NewGeneratedFile, NewPartFile,
		NewTypeInNewFile, NewTypeInSpecificFile, PartialClass, TargetClass }
	public enum ConsolidationUnavailableReason {
		Unknown,
		DependentMembers,
		PartialMatch,
		ParametersConsolidationFailed,
		ShouldReturn,
		DuplicateBelongsToLargerUnbreakableStructure,
		DuplicateConsistOfSeparateBlocks,
		MaximumParametersExceeded,
		MaximumTypeParametersExceeded,
		CircularReferencesResult,
		// The reasons the duplicate-code window's consolidation check gives.
		None,
		CodeBlockIsNotSolid,
		ContainsMultipleStatements,
		NextSiblingCompletesPrevious,
	}

	public enum DuplicateCodeAnalysisBlockLevel {
		/// <summary>
		/// Levels start at 5 and rise by 10, so no member is 0: a default value, or a cast of an
		/// unlisted number such as 25, names no level, and Enum.IsDefined returns false for it.
		/// </summary>
		Level0 = 5,
		Level1 = 10,
		Level2 = 20,
		Level3 = 30,
		Level4 = 40,
		Level5 = 50,
		Level6 = 60,
		Level7 = 70,
		Level8 = 80,
		Level9 = 90,
		Level10 = 100,
		// The named levels the option pages and option files use.
		StructTypeMember = Level3,
		ProcedureAndMethod = Level5,
		Medium = Level5
	}

	public interface IRelevantNodeTypes {
		DuplicateCodeVectorSpace CreateVectorSpace();
		IEnumerable<LanguageElementType> GetRelevantNodeTypes();
	}

	public interface IDuplicateCodeBlockMatchingStrategy {
		DuplicateCodeBlockMatchingResult Match(IElement first, IElement second);
		DuplicateCodeBlockMatchingResult Match(IElementCollection first, IElementCollection second);
	}

	public interface IDuplicateCodeSettings {
		DuplicateCodeVector CreateVector();
		string[] GetComponentsSpace();
		bool IsRelevantComponent(IElement node);
		object GetComponentKey(IElement node);
		int GetComponentValue(IElement node);
		bool IsSignificantVector(DuplicateCodeVector vector);
		bool DistanceIsShort(double codeSize, double distance);
		double GetVectorDistanceForClustering();
		double GetFirstGroupCodeSize();
		int GetMergeWindowLength();
		int GetMaxMergeWindowLength();
		bool SkipIntersectingVectors { get; }
		bool SkipVectorMerging { get; }
		bool CanAddNodeVector(IElement node);
		int SettingsTypeID { get; set; }
	}

	public interface IDuplicateCodeSettingsProvider {
		IDuplicateCodeSettings GetDuplicateCodeSettings();
	}

	public interface IDuplicateCodeVectorList {
		void AddVectors(IDuplicateCodeVectorList childVectors);
		void AddContextVector(DuplicateCodeVector nodeVector);
		void CloseVectorContext();
		void AddVectorWindow(DuplicateCodeVector mergedVector);
		IDuplicateCodeVectorList CreateInstance();
	}

	public interface ILanguageElementNameFormatter {
		string RemoveFormatting(string name);
		string AddFormatting(string name);
	}

	public interface IDuplicateCodeVectorData {
		int GetComponentIndex(object componentKey);
		void SetValueByKey(object componentKey, double value);
		void SetValue(int index, double value);
		double GetValueByKey(object componentKey);
		double GetValue(int index);
		int ComponentCount { get; }
		object GetComponentKey(int i);
	}

	[Flags]
	public enum MatchResult {
		/// <summary>
		/// FullMatch is 0, so a default MatchResult reads as a full match.
		/// </summary>
		FullMatch,
		PartialMatch,
		CompletelyDifferent,
		DifferentReferenceNames,
		DifferentPrimitivesUsed,
		DifferentElementTypes,
		DifferentElementsCount,
		DifferentMemberOverloads,
	}
}
