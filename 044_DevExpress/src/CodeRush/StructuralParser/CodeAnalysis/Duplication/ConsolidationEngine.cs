/*
 * Decides whether a set of duplicate code blocks can be merged into one shared method, and builds
 * the plan for doing it. Consolidate normalizes every block.
 * CalculateConsolidationDeclarationProperties then chooses where the shared declaration lives and
 * rejects blocks with unsupported yield, break or continue usage, or with dependencies that cannot
 * move. MatchBlocks compares each normalized block with the selected one, builds a rewritten call
 * for every duplicate site and widens parameter types. The declaration is then finalized, block
 * differences are merged, and candidate target positions are added and pruned for circular project
 * references. All intermediate state travels in the ConsolidationResult and
 * ConsolidationDeclaration passed between these steps; the options object is the only field.
 */
using System;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization;
using System.Collections.Specialized;
using System.IO;
using System.Collections;
using System.Linq;
namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication
{
  /// <summary>
  /// Holds no per-run state besides the options, so each Consolidate call builds a fresh
  /// ConsolidationResult, although it normalizes and mutates the blocks it is given.
  /// </summary>
  public class ConsolidationEngine
  {
    #region Constants
    /// <summary>
    /// Full names in metadata form, where the backtick and number give the generic arity. They are
    /// compared against FullName when a type and its bases are searched for enumerable interfaces.
    /// </summary>
    private const string STR_GenericIEnumerable = "System.Collections.Generic.IEnumerable`1";
    private const string STR_IEnumerable = "System.Collections.IEnumerable";
    /// <summary>
    /// Project name shown for positions that target a project which does not exist yet.
    /// AddNewAncestorPositions also uses it as the fallback when no common project name is known.
    /// </summary>
    private const string STR_NewProject = "NewProject";
    /// <summary>
    /// Suffix appended to a namespace name to build a separate namespace for the extracted code,
    /// and to a project name to name a new project in AddBaseClassPositions.
    /// </summary>
    private const string STR_Extracted = "Extracted";
    /// <summary>
    /// Appended to the target type name to name a new helper class, e.g. Order becomes OrderHelper
    /// before it is wrapped as a multi-link name.
    /// </summary>
    private const string STR_Helper = "Helper";
    /// <summary>
    /// Appended to the target type name to name a new intermediate base class, e.g. Order becomes
    /// OrderBase.
    /// </summary>
    private const string STR_Base = "Base";
    /// <summary>
    /// Separator used so that a namespace counts as nested only at a segment boundary: A.B is
    /// inside A, but AB is not.
    /// </summary>
    private const string DOT = ".";
    #endregion

    /// <summary>
    /// May be null when passed to the constructor. The Options property replaces null with
    /// defaults, but InitializeResult and HasNonconsolidatedDependentMembers read the field
    /// directly.
    /// </summary>
    private ConsolidationOptions _Options;
    /// <summary>
    /// Default engine with a fresh default options object.
    /// </summary>
    public ConsolidationEngine() : this(new ConsolidationOptions()) { }
    public ConsolidationEngine(ConsolidationOptions options) 
    {
      _Options = options;
    }
    /// <summary>
    /// True only when there is at least one reference and every reference is the collection
    /// expression of a foreach, as in foreach(var x in items). Any other use, a null entry or an
    /// empty list gives false. A parameter therefore qualifies for retyping to an enumerable
    /// interface only when it is used purely for iteration.
    /// </summary>
    private bool OnlyForEachExpressionUsages(IElementCollection references) 
    {
      if(references == null || references.Count == 0) 
        return false;
      foreach(IElement reference in references) {
        if(reference == null)
          return false;
        IForEachStatement statement = reference.Parent as IForEachStatement;
        // The reference must be the Expression slot itself, not the loop variable or something
        // nested inside the expression.
        if(statement == null || statement.Expression != reference)
          return false;
      }
      return true;
    }
    /// <summary>
    /// Linear search that returns the first element whose FullName matches exactly, cast to
    /// ITypeElement. It returns null when nothing matches or when the matching element is not a
    /// type element.
    /// </summary>
    private ITypeElement FindTypeInCollection(IEnumerable collection, string fullName) 
    {
      foreach(IElement type in collection) {
        if(type.FullName == fullName)
          return type as ITypeElement;
      }
      return null;
    }
    private bool CollectionContainsType(IEnumerable collection, string fullName) 
    {
      return FindTypeInCollection(collection, fullName) != null;
    }
    /// <summary>
    /// Resolves the non-generic IEnumerable in the scope of startElement, so the result depends on
    /// what that location can see.
    /// </summary>
    private ITypeElement ResolveIEnumerableType(IElement startElement) 
    {
      return ParserServices.SourceTreeResolver.ResolveType(startElement, STR_IEnumerable) as ITypeElement;
    }
    /// <summary>
    /// For an array type reference such as int[], the result is IEnumerable&lt;int&gt; first,
    /// followed by the non-generic IEnumerable. A non-array or null reference gives an empty
    /// collection. If the generic interface cannot be resolved or constructed, only the non-generic
    /// entry remains.
    /// </summary>
    private IElementCollection GetArrayIEnumerableTypes(ITypeReferenceExpression referenceTypeRef) 
    {
      IElementCollection result = new IElementCollection();
      if(referenceTypeRef == null || !referenceTypeRef.IsArrayType)
        return result;
      result.Add(ResolveIEnumerableType(referenceTypeRef));
      ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
      ITypeElement genericEnumerableType = resolver.ResolveType(referenceTypeRef, STR_GenericIEnumerable) as ITypeElement;
      if(genericEnumerableType == null)
        return result;
      LiteTypeReferenceExpressionCollection argumentTypes = new LiteTypeReferenceExpressionCollection();
      argumentTypes.Add(referenceTypeRef.BaseType);
      // Constructs the closed generic type from the open IEnumerable`1, using the array's element
      // type (BaseType) as its single type argument; a fresh Hashtable is passed for the
      // activation.
      genericEnumerableType = GenericElementActivator.ActivateMemberIfNeeded(resolver, genericEnumerableType, null, argumentTypes, new Hashtable()) as ITypeElement;
      if(genericEnumerableType == null)
        return result;
      // Inserted at index 0 so that GetCommonEnumerableType, which scans in order, tries the more
      // specific generic interface before the non-generic one.
      result.Insert(0, genericEnumerableType);
      return result;
    }
    /// <summary>
    /// For a type element, searches the type itself plus all of its resolved base types. It returns
    /// the generic IEnumerable when found, followed by the non-generic one. Any element that is not
    /// a type element is treated as a possible array type reference instead.
    /// </summary>
    private IElementCollection GetBaseEnumerableTypes(IElement type)
    {
      IElementCollection result = new IElementCollection();
      ITypeElement typeElement = type as ITypeElement;
      if(typeElement != null)
      {
        IElementCollection typeCollection = new IElementCollection();
        // The type itself is included so that a parameter declared directly as IEnumerable is also
        // found.
        typeCollection.Add(type);
        ITypeElement[] baseTypes = ParserServices.SourceTreeResolver.ResolveAllBaseTypes(typeElement);
        if((baseTypes != null) && (baseTypes.Length > 0))
          typeCollection.AddRange(baseTypes);
        ITypeElement genericEnumerableElement = FindTypeInCollection(typeCollection, STR_GenericIEnumerable);
        if(genericEnumerableElement != null)
          result.Add(genericEnumerableElement);
        ITypeElement enumerableElement = FindTypeInCollection(typeCollection, STR_IEnumerable);
        if(enumerableElement != null)
          result.Add(enumerableElement);
        return result;
      }
      return GetArrayIEnumerableTypes(type as ITypeReferenceExpression);
    }
    /// <summary>
    /// Last fallback for finding a shared parameter type. It applies only when both parameters are
    /// used solely as foreach sources. It returns the first entry of the first parameter's
    /// enumerable list that equals any entry of the second's. Because generic entries come first, a
    /// shared IEnumerable&lt;T&gt; wins over the non-generic IEnumerable.
    /// </summary>
    private IElement GetCommonEnumerableType(IElement firstParamType, IElement secondParamType, IElementCollection firstParamReferences, IElementCollection secondParamReferences) 
    {
      if(!OnlyForEachExpressionUsages(firstParamReferences) || !OnlyForEachExpressionUsages(secondParamReferences))
        return null;
      IElementCollection firstParamBases = GetBaseEnumerableTypes(firstParamType);
      IElementCollection secondParamBases = GetBaseEnumerableTypes(secondParamType);
      if(firstParamBases == null || secondParamBases == null)
        return null;
      // The outer loop follows the first parameter's order, so the type returned comes from the
      // first list.
      for(int i = 0; i < firstParamBases.Count; ++i) {
        for(int j = 0; j < secondParamBases.Count; ++j) {
          if(TypeComparer.TypesAreEqual(ParserServices.SourceTreeResolver, firstParamBases[i], secondParamBases[j]))
            return firstParamBases[i];
        }
      }
      return null;
    }
    /// <summary>
    /// Finds one type that could replace both parameters' types. Each parameter's declared type is
    /// narrowed to the type its references actually access. The result is that type when both sides
    /// are equal; otherwise the target of an implicit conversion (for int and long, when int
    /// converts to long, long is returned); and finally a shared enumerable interface. Null from
    /// any resolution step means there is no common type.
    /// </summary>
    private IElement GetParametersCommonBaseType(IParameterElement firstParameter, IParameterElement secondParameter) 
    {
      if(firstParameter == null || secondParameter == null)
        return null;
      IElement firstParameterType = Helper.ResolveVariableType(firstParameter);
      IElement secondParameterType = Helper.ResolveVariableType(secondParameter);
      if(firstParameterType == null || secondParameterType == null)
        return null;
      // The references are needed both to narrow the accessed type and for the foreach-only check
      // in GetCommonEnumerableType.
      IElementCollection firstParameterReferences = Helper.GetVariableReferences(firstParameter);
      IElementCollection secondParameterReferences = Helper.GetVariableReferences(secondParameter);
      if(firstParameterReferences == null || secondParameterReferences == null)
        return null;

      // Every comparison below uses these narrowed types rather than the declared types.
      IElement firstParameterAccessedType = Helper.ResolveAccessedTypeElement(firstParameterType, firstParameterReferences);
      IElement secondParameterAccessedType = Helper.ResolveAccessedTypeElement(secondParameterType, secondParameterReferences);
      if(firstParameterAccessedType == null || secondParameterAccessedType == null)
        return null;

      ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
        
      if(TypeComparer.TypesAreEqual(resolver, firstParameterAccessedType, secondParameterAccessedType))
        return firstParameterAccessedType;
      
      // If the first type converts implicitly to the second, the second can accept values of both,
      // so it is the common type. The reverse direction is tried next.
      if(TypeComparer.HasImplicitConversion(resolver, firstParameterAccessedType, secondParameterAccessedType))
        return secondParameterAccessedType;
      if(TypeComparer.HasImplicitConversion(resolver, secondParameterAccessedType, firstParameterAccessedType))
        return firstParameterAccessedType;

      return GetCommonEnumerableType(firstParameterAccessedType, secondParameterAccessedType, firstParameterReferences, secondParameterReferences);
    }
    /// <summary>
    /// Compares the selected block's parameters with the current block's, position by position up
    /// to the shorter list. For each pair whose types differ, it either widens the declaration's
    /// parameter to a common type or records an introduced type parameter. It returns false when
    /// only one side of a pair maps back to an original Param, or when widening or recording fails.
    /// A missing parameter list on either side counts as success.
    /// </summary>
    private bool ConsolidateParameterTypes(CodeDifferences codeDifferences, DuplicateCodeBlock currentBlock, DuplicateCodeBlock selectedBlock, ConsolidationDeclaration declaration, Method originalMethodElement)
    {
      IParameterElementCollection originalMethodParameters = ((IMethodElement)selectedBlock.NormalizedBlockMethod).Parameters;
      IParameterElementCollection currentBlockMethodParameters = ((IMethodElement)currentBlock.NormalizedBlockMethod).Parameters;
      if(originalMethodParameters == null || currentBlockMethodParameters == null)
          return true;
      // When the declaration's return type differs from the current block's converted method, the
      // difference is recorded as an introduced type parameter. Unlike the parameter case below,
      // the boolean result is ignored here.
      TypeReferenceExpression declarationTypeRef = declaration.GetMethodDeclaration().MemberTypeReference;
      TypeReferenceExpression blockTypeRef = originalMethodElement.MemberTypeReference;
      if(declarationTypeRef != null && blockTypeRef != null && !TypeComparer.TypesAreEqual(ParserServices.SourceTreeResolver, declarationTypeRef, blockTypeRef))
        Helper.AddIntroducedTypeParameter(codeDifferences, currentBlock, selectedBlock, blockTypeRef, declarationTypeRef);

      // Parameters beyond the shorter count are not compared here. ConsolidateParameters later
      // adopts whichever method has more parameters as the declaration.
      int parametersCount = Math.Min(originalMethodParameters.Count, currentBlockMethodParameters.Count);
      for(int i = 0; i < parametersCount; i++) 
      {
        // Normalized parameters are mapped back to original Params: the selected block's into the
        // declaration, the current block's into its converted method.
        Param originalParameter = DuplicateCodeBlock.GetOriginalElement(selectedBlock.Context, declaration.Declaration, originalMethodParameters[i]) as Param;
        Param currentParameter = DuplicateCodeBlock.GetOriginalElement(currentBlock.Context, originalMethodElement, currentBlockMethodParameters[i]) as Param;
        // A pair where neither side maps back to an original Param is skipped; a one-sided mapping
        // means the parameter lists do not line up.
        if(originalParameter == null && currentParameter == null)
          continue;
        if(originalParameter == null || currentParameter == null)
          return false;
        if(!TypeComparer.TypesAreEqual(ParserServices.SourceTreeResolver, originalParameter, currentParameter))
        {
          IElement commonBaseType = GetParametersCommonBaseType(originalParameter, currentParameter);
          // Widening is allowed only when the current method never returns this parameter
          // directly, because the return expression's type would change with it.
          if(commonBaseType != null && CanReplaceParameterType(originalMethodElement, currentParameter, commonBaseType))
            { if(!ReplaceParameterType(declaration, originalParameter, commonBaseType)) return false; }
          else if(!Helper.AddIntroducedTypeParameter(codeDifferences, currentBlock, selectedBlock, currentParameter.MemberTypeReference, originalParameter.MemberTypeReference))
            return false;
        }
      }
      return true;
    }
    /// <summary>
    /// Walks every return statement in the method recursively. It returns false if any of them
    /// returns a plain reference that resolves to exactly this parameter, e.g. return value; where
    /// value is the parameter. Returns of literals or other expressions do not block replacement.
    /// </summary>
    private bool CanReplaceParameterType(Method originalMethod, Param param, IElement commonBaseType) 
    {
      ElementEnumerable nodeEnumerator = new ElementEnumerable(originalMethod, LanguageElementType.Return, true);
      foreach(LanguageElement element in nodeEnumerator) {
        Return ret = element as Return;
        if(ret == null || ret.Expression == null || ret.Expression is PrimitiveExpression || !(ret.Expression is ElementReferenceExpression))
          continue;
        BaseVariable retVar = ret.Expression.GetDeclaration() as BaseVariable;
        if(retVar == null || retVar != param)
          continue;
        return false;
      }
      return true;
    }
    /// <summary>
    /// Copies the selected type's base class into the declaration. A missing base, or
    /// System.Object, clears the ancestor name and sets the ancestor visibility to public. With no
    /// ancestor name, AddNewAncestorPositions can only offer a brand-new base class.
    /// </summary>
    private void InitializeAncestorProperties(ConsolidationDeclaration declaration, ITypeElement baseType) 
    {
      if(baseType == null || baseType.FullName == "System.Object") 
      {
        declaration.AncestorName = null;
        declaration.AncestorVisibility = MemberVisibility.Public;
        declaration.IsAncestorInsideAssembly = false;
        return;
      }
      // The name is stored in generic full-name form so that it can be compared with the other
      // blocks' base types in CalculateConsolidationDeclarationProperties.
      declaration.AncestorName = Helper.GetGenericTypeFullName(baseType);
      declaration.AncestorVisibility = baseType.Visibility;
      declaration.IsAncestorInsideAssembly = baseType.InReferencedAssembly;
      if(baseType.ParentNamespace != null)
        declaration.AncestorUsing = baseType.ParentNamespace.FullName;
      if(baseType.AssemblyModel != null && baseType.AssemblyModel.Assembly != null) 
        declaration.AncestorAssemblyPath = baseType.AssemblyModel.Assembly.Name;
    }
    /// <summary>
    /// Writes one placement decision into the declaration. The insertion point is computed from the
    /// target type: the start of the type for a new helper class, otherwise its first member.
    /// </summary>
    private void SetConsolidationDeclarationProperties(ConsolidationDeclaration declaration, ConsolidatedDeclarationPosition position, ConsolidatedDeclarationType type, string typeName, ITypeElement targetTypeElement) 
    {
      if(declaration == null)
        return;
      declaration.Position = position;
      declaration.Type = type;
      declaration.TypeName = typeName;
      declaration.InsertionPoint = GetDeclarationInsertionPoint(targetTypeElement, position);
    }
    /// <summary>
    /// Chooses the placement from the inheritance relation between the selected block's type and
    /// the current block's type. Unrelated types force a new helper class and set
    /// newHelperClassTargetSet, after which later blocks cannot change the choice. The same type
    /// keeps the current class unless a base class was already chosen. Otherwise the ancestor of
    /// the two becomes a base-class target. Example: selected Derived and current Base gives
    /// originalIsAChild true and blockIsAChild false, so Base is the target.
    /// </summary>
    private void SetConsolidationDeclarationProperties(ConsolidationDeclaration declaration, ITypeElement originalTypeElement, ITypeElement blockTypeElement, ref bool newHelperClassTargetSet, ref bool baseClassTargetSet) {
      // Is tests whether the first type is, or derives from, the second, so for identical types
      // both flags are true.
      bool originalIsAChild = originalTypeElement.Is(blockTypeElement);
      bool blockIsAChild = blockTypeElement.Is(originalTypeElement);
      if(!originalIsAChild && !blockIsAChild) {
        //New Helper Class:
        newHelperClassTargetSet = true;
        SetConsolidationDeclarationProperties(declaration, ConsolidatedDeclarationPosition.NewHelperClass,
          ConsolidatedDeclarationType.Class, originalTypeElement.Name, originalTypeElement);
        return;
      }
      // Once a helper class has been chosen for any block, related pairs leave the earlier
      // decision untouched.
      if(!newHelperClassTargetSet) {
        //Current Class:
        if(originalTypeElement.FullName == blockTypeElement.FullName && !baseClassTargetSet) {
          SetConsolidationDeclarationProperties(declaration, ConsolidatedDeclarationPosition.CurrentClass,
            ConsolidatedDeclarationType.Method, originalTypeElement.FullName, originalTypeElement);
          return;
        }
        //Base Class:
        if(blockIsAChild) {
          baseClassTargetSet = true;
          SetConsolidationDeclarationProperties(declaration, ConsolidatedDeclarationPosition.BaseClass,
            ConsolidatedDeclarationType.Method, originalTypeElement.FullName, originalTypeElement);
          return;
        }
        if(originalIsAChild) {
          baseClassTargetSet = true;
          SetConsolidationDeclarationProperties(declaration, ConsolidatedDeclarationPosition.BaseClass,
            ConsolidatedDeclarationType.Method, blockTypeElement.FullName, blockTypeElement);
        }
      }
    }
    /// <summary>
    /// Makes one pass over all blocks to decide where and how the shared method is declared. It
    /// accumulates flags for dependencies, static dependencies and differing projects, plus the
    /// common referenced projects and common base types. A block with unsupported yield usage, an
    /// invalid break or continue, or dependencies that cannot be consolidated ends the run with a
    /// reason and null. Afterwards it fills the available positions and builds the declaration from
    /// a converted clone of the selected block's method.
    /// </summary>
    private ConsolidationDeclaration CalculateConsolidationDeclarationProperties(ConsolidationResult consolidationResult, List<DuplicateCodeBlock> blocksList, DuplicateCodeBlock selectedBlock, out bool hasDependencies)
    {
      hasDependencies = false;
      // An empty or missing block list, or no selected block, is reported with the same reason as
      // a duplicate inside a larger unbreakable structure.
      if(blocksList == null || blocksList.Count == 0 || selectedBlock == null) {
        consolidationResult.UnavailableReason = ConsolidationUnavailableReason.DuplicateBelongsToLargerUnbreakableStructure;
        return null;
      }
      ConsolidationDeclaration resultDeclaration = new ConsolidationDeclaration();
      IElement selectedBlockMethodElement = selectedBlock.OriginalBlockMethod;
      resultDeclaration.MethodName = selectedBlockMethodElement.Name;
      // Starts permissive and is cleared as soon as any block's type already has a class as its
      // primary ancestor, since a C# class can have only one base class.
      resultDeclaration.CanCreateNewBaseClass = true;
      IElementCollection commonBaseTypes = new IElementCollection();
      bool projectsAreDifferent = false;
      ProjectElement firstBlockProject = GetProjectElement(selectedBlock);
      // Seeded with the selected block's project and its referenced projects. Each later block
      // removes entries it does not reference, leaving the projects every block can reach.
      List<string> commonReferencedProjects = InitializeReferencedProjects(selectedBlock);
      bool canConsolidateDependencies;

      ITypeElement firstParentType = GetOriginalParentType(selectedBlock);
      ITypeElement firstAncestorType = Helper.GetBaseType(firstParentType);
      InitializeAncestorProperties(resultDeclaration, firstAncestorType);

      bool baseClassTargetSet = false;
      bool newHelperClassTargetSet = false;
      bool hasStaticDependencies = false;
      bool namespaceConsolidated = false;

      for(int i = 0; i < blocksList.Count; i++) 
      {
        DuplicateCodeBlock currentBlock = blocksList[i];
        ITypeElement currentParentType = GetOriginalParentType(currentBlock);
        //Has any block primary ancestor
        if(HasClassPrimaryAncestor(currentParentType))
          resultDeclaration.CanCreateNewBaseClass = false;

        ITypeElement currentAncestorType = Helper.GetBaseType(currentParentType);
        // The ancestor name survives only while every block's base type has the same generic full
        // name. After one mismatch it stays null, because the check needs a non-null name.
        if(currentAncestorType != null && resultDeclaration.AncestorName != null && resultDeclaration.AncestorName != Helper.GetGenericTypeFullName(currentAncestorType))
            resultDeclaration.AncestorName = null;

        ITypeReferenceExpression primaryAncestor = currentParentType.PrimaryAncestor;
        // Ancestor changes are recorded only for primary ancestors declared in a source file.
        if (primaryAncestor != null && primaryAncestor.FirstFile != null)
            consolidationResult.AddAncestorChange(currentParentType.FullName, primaryAncestor);
        
        if(HasNotConsolidatedYieldStatements(currentBlock, resultDeclaration) || HasIncorrectFlowBreakConstructions(currentBlock.OriginalBlockMethod)) 
        {
          consolidationResult.UnavailableReason = ConsolidationUnavailableReason.ShouldReturn;
          return null;
        }
        // Has dependencies
        bool blockHasStaticDependencies;
        bool blockHasDependencies = HasNonconsolidatedDependentMembers(consolidationResult.CodeDifferences, currentBlock, resultDeclaration, out canConsolidateDependencies, out blockHasStaticDependencies);
        // Dependencies are accumulated with |= across blocks, but canConsolidateDependencies
        // reflects only the current block. The abort fires when any block so far had dependencies
        // and the current block cannot consolidate its own.
        hasDependencies |= blockHasDependencies;
        hasStaticDependencies |= blockHasStaticDependencies;
        if(hasDependencies && !canConsolidateDependencies) 
        {
          consolidationResult.UnavailableReason = ConsolidationUnavailableReason.DependentMembers;
          return null;
        }
        // The selected block contributes only the validity and dependency checks above; all
        // comparisons below are made relative to it.
        if(currentBlock != selectedBlock)
        {
          // A duplicate that already spans a whole method is remembered as an existing declaration
          // that AddAdditionalAvailablePositions may offer as a target. When several qualify, the
          // last one wins.
          if(currentBlock.IsWholeMethodBlock) 
          {
            Method block = currentBlock.OriginalParent as Method;
            if(block != null)
              resultDeclaration.ExistingDeclaration = block;
          }
          ProjectElement project = GetProjectElement(currentBlock);
          // ProjectElement instances are compared by reference.
          if(firstBlockProject != project) projectsAreDifferent = true;

          ConsolidateCommonReferencedProjects(commonReferencedProjects, currentBlock);

          // Base types shared with the selected block's type are accumulated across all pairs.
          IElementCollection blocksCommonBaseTypes = GetCommonBaseTypes(firstParentType, currentParentType);
          commonBaseTypes.AddRange(blocksCommonBaseTypes);

          SetConsolidationDeclarationProperties(resultDeclaration, firstParentType, currentParentType, ref newHelperClassTargetSet, ref baseClassTargetSet);
          // ConsolidateNamespaceName returns true only when the selected type has no namespace but
          // the current block has one. In every other case it runs again for each block, and later
          // blocks overwrite the namespace settings. It never runs for base-class placement.
          if(!namespaceConsolidated && resultDeclaration.Position != ConsolidatedDeclarationPosition.BaseClass)
            namespaceConsolidated = ConsolidateNamespaceName(resultDeclaration, firstParentType, currentBlock);
        }
      }

      // ProjectName is set only when every block is in the same project. Otherwise it stays null,
      // which AddNewAncestorPositions replaces with the new-project placeholder.
      if(!projectsAreDifferent)
        resultDeclaration.ProjectName = firstBlockProject.Name;
      InitializeAvailablePositions(consolidationResult, resultDeclaration, commonReferencedProjects,
        commonBaseTypes, projectsAreDifferent, hasDependencies, hasStaticDependencies);

      // The declaration is built from a clone of the selected block's method without changing its
      // calling side. It is then parented to the parent of the selected block's enclosing member,
      // so it is resolved in that scope.
      InitializeConsolidatedDeclaration(resultDeclaration, ConvertOriginalBlockMethodAndNodes(resultDeclaration, selectedBlock, false));
      resultDeclaration.Declaration.SetParent(selectedBlock.OriginalParent.Parent as LanguageElement);
      
      // Checked on the finished declaration, because the flow-break analysis inspects the
      // converted body.
      if(WillContainShouldReturn(selectedBlock, resultDeclaration.Declaration.GetMethod())) 
      {
        consolidationResult.AddShouldReturnParameter = true; 
      }
      return resultDeclaration;
    }
    /// <summary>
    /// Copies the input into a list and normalizes each block in place with a single normalizer
    /// configured by the rules. The blocks themselves are mutated, and list indices follow the
    /// input order.
    /// </summary>
    private List<DuplicateCodeBlock> GetNormalizedBlocksList(IEnumerable<DuplicateCodeBlock> blockCollection, IEnumerable<INormalizationRule> rules) 
    {
      SourceTreeNormalizer normalizer = new SourceTreeNormalizer();
      normalizer.SetRules(rules);
      List<DuplicateCodeBlock> list = new List<DuplicateCodeBlock>(blockCollection);
      foreach(DuplicateCodeBlock block in list) {
        block.Normalize(normalizer);
      }
      return list;
    }
		/// <summary>
		/// Public entry point that uses the default consolidation normalization rules.
		/// </summary>
		public ConsolidationResult Consolidate(IEnumerable<DuplicateCodeBlock> list, int selectedBlock) 
		{
      ConsolidationNormalizationRulesProvider provider = new ConsolidationNormalizationRulesProvider();
      IEnumerable<INormalizationRule> rules = provider.Get();
			return Consolidate(list, selectedBlock, rules);
		}
    /// <summary>
    /// The order of the steps matters. Normalization must come before matching. The declaration
    /// must exist before MatchBlocks, because each block is converted against it.
    /// FinalizeDeclarationConsolidation needs the calling sides that MatchBlocks collected. Every
    /// failure leaves CanApply false with an UnavailableReason set; a null entry at blockIndex is
    /// reported as an unbreakable structure.
    /// </summary>
    internal ConsolidationResult Consolidate(IEnumerable<DuplicateCodeBlock> blockCollection, int blockIndex, IEnumerable<INormalizationRule> rules) 
    {
			ConsolidationResult ConsolidationResult = new ConsolidationResult();
      if(blockCollection == null) {
			  ConsolidationResult.UnavailableReason = ConsolidationUnavailableReason.DuplicateBelongsToLargerUnbreakableStructure;
			  return ConsolidationResult;
      }
			List<DuplicateCodeBlock> list = GetNormalizedBlocksList(blockCollection, rules);
			DuplicateCodeBlock selectedBlock = list[blockIndex];
      if(selectedBlock == null) {
			  ConsolidationResult.UnavailableReason = ConsolidationUnavailableReason.DuplicateBelongsToLargerUnbreakableStructure;
			  return ConsolidationResult;
      }

			// Sets CanApply to true up front; later failures switch it off.
			InitializeResult(ConsolidationResult, selectedBlock);
      bool hasDependencies;
			ConsolidationDeclaration consolidatedDeclaration = CalculateConsolidationDeclarationProperties(ConsolidationResult, list, selectedBlock, out hasDependencies);
			if(consolidatedDeclaration == null) {
				ConsolidationResult.CanApply = false;
				return ConsolidationResult;
			}
			ConsolidationCallingSide genericCallingSide;
      bool matched = MatchBlocks(ConsolidationResult, list, selectedBlock, consolidatedDeclaration, out genericCallingSide);
			if(!matched) {
				ConsolidationResult.CanApply = false;
				return ConsolidationResult;
			}

      // Runs only after every block matched, so argument directions reflect all call sites.
      FinalizeDeclarationConsolidation(ConsolidationResult, selectedBlock, consolidatedDeclaration, genericCallingSide);

      // Differences are merged only after finalization, because they operate on the finished
      // declaration and calling sides.
      if(!ConsolidateBlockDifferences(list, ConsolidationResult)) {
        ConsolidationResult.CanApply = false;
        ConsolidationResult.UnavailableReason = ConsolidationUnavailableReason.PartialMatch;
        return ConsolidationResult;
      }
      // The existing-method position is added before verification, so it is also checked for
      // circular references.
      AddAdditionalAvailablePositions(ConsolidationResult);
      VerifyAvailablePositions(ConsolidationResult, hasDependencies);

      return ConsolidationResult;
    } 
    /// <summary>
    /// Merges the recorded differences in order: first new type parameters across the blocks, then
    /// differing expressions. Either one failing means the blocks cannot share one body.
    /// Parameter-object introduction is optional, and unused parameters are removed last so the
    /// removal sees the final parameter set.
    /// </summary>
    private bool ConsolidateBlockDifferences(List<DuplicateCodeBlock> blocksList, ConsolidationResult result)
    {
      if(!result.CodeDifferences.ConsolidateNewTypeParameters(blocksList))
        return false;
      if(!result.CodeDifferences.ConsolidateDifferenceExpressions())
        return false;
      if(Options.IntroduceParameterObjectForIntroducedParameters)
        result.IntroduceParameterObjectIfNeeded();
      result.RemoveUnusedParametersIfNeeded();
      return true;
    }
    /// <summary>
    /// Merges the selected block's calling side into the accumulated one so that argument
    /// directions (ref or out) cover every site, and applies them to the declaration's parameters.
    /// It then inserts default assignments for out parameters not set before the first return. The
    /// should-return parameter, when needed, is added to the declaration and propagated to every
    /// calling side.
    /// </summary>
    private void FinalizeDeclarationConsolidation(ConsolidationResult result, DuplicateCodeBlock selectedBlock, ConsolidationDeclaration consolidatedDeclaration, ConsolidationCallingSide genericCallingSide)
    {
      result.Declaration = consolidatedDeclaration;

      ConsolidationCallingSide selectedCallingSide = result.GetCallingSideForBlock(selectedBlock);
      ConsolidateArgumentDirections(ref genericCallingSide, selectedCallingSide);

      ConsolidateParameterDirections(result.Declaration, genericCallingSide);
      InitializeOutParametersIfRequired(result.Declaration);

      // The declaration records whether any call site sits in a static member.
      result.Declaration.HasStaticCallingSide = HasStaticCallingSide(result.CallingSides);

      if(result.AddShouldReturnParameter) {
        Param param = result.Declaration.AddShouldReturnParameter();
        result.AddShouldReturnToCallingSides(param);
      }
    }

    /// <summary>
    /// For each block, the selected one included, matches its normalized body against the selected
    /// block's and records the differences in result.CodeDifferences. A partial match, or delegate
    /// differences that cannot be consolidated, aborts. Each matched block gets a converted method
    /// clone, a rewritten calling side added to result.CallingSides, and parameter consolidation.
    /// genericCallingSide accumulates argument directions over all sites.
    /// </summary>
    private bool MatchBlocks(ConsolidationResult result, List<DuplicateCodeBlock> blocksList, 
      DuplicateCodeBlock selectedBlock, ConsolidationDeclaration consolidatedDeclaration, out ConsolidationCallingSide genericCallingSide)
    {
      genericCallingSide = null;
      for(int i = 0; i < blocksList.Count; i++) {
        DuplicateCodeBlock currentBlock = blocksList[i];

        IElement selectedBlockMethod = selectedBlock.NormalizedBlockMethod;
        IElement currentBlockMethod = currentBlock.NormalizedBlockMethod;
        DuplicateCodeBlockMatchingWithResolving matching = new DuplicateCodeBlockMatchingWithResolving(result.CodeDifferences, selectedBlock, currentBlock);
        // Matching works on CodeChildren of the normalized methods, so the normalization rules
        // decide which textual differences are ignored.
        DuplicateCodeBlockMatchingResult matchResult = matching.Match(selectedBlockMethod.CodeChildren, currentBlockMethod.CodeChildren);
        if(!matchResult.FullMatch) {
          result.UnavailableReason = ConsolidationUnavailableReason.PartialMatch;
          return false;
        }
        if(result.CodeDifferences.IsUnavailableConsolidationDelegateDeclarations()) {
          result.UnavailableReason = ConsolidationUnavailableReason.PartialMatch;
          return false;
        }

        // With changeCallingSide true, declarations of locals that become out-parameter
        // assignments are placed in front of this block's call site.
        Method originalMethodElement = ConvertOriginalBlockMethodAndNodes(consolidatedDeclaration, currentBlock, true);

        ISourceFile sourceFile = currentBlock.OriginalBlockMethod.FirstFile;
        string fileName = sourceFile.Name;

        // A block inside a static member makes the whole declaration static, as applied below.
        bool isStaticSource = (currentBlock.OriginalParent as IMemberElement).IsStatic;
        ConsolidationCallingSide callingSide = GetCallingSide(selectedBlock, currentBlock,
          originalMethodElement, fileName, consolidatedDeclaration, isStaticSource);
        ConsolidateArgumentDirections(ref genericCallingSide, callingSide);
        result.CallingSides.Add(callingSide);
        
        if(!ConsolidateParameters(result, currentBlock, selectedBlock, originalMethodElement, consolidatedDeclaration)) {
          result.UnavailableReason = ConsolidationUnavailableReason.ParametersConsolidationFailed;
          return false;
        }

        // Source projects are collected here and later compared with the declaration's project
        // references in VerifyAvailablePositions.
        result.AddSourceProject(sourceFile.Project);
        if(isStaticSource)
          consolidatedDeclaration.MakeMethodStatic();
        // Only fully matched blocks are added to the solution, and an abort on a later block
        // returns before it is added.
        result.Solution.AddBlock(currentBlock);
      }
      return true;
    }

    private void InitializeResult(ConsolidationResult result, DuplicateCodeBlock selectedBlock)
    {
      result.OriginalBlockMethod = selectedBlock.OriginalBlockMethod;
      result.CreateCodeDifferences(selectedBlock,_Options);
      result.CanApply = true;
    }
    /// <summary>
    /// A block's parent may be a type, when the block sits directly in a type, or a member, in
    /// which case the member's declaring type is used.
    /// </summary>
    private ITypeElement GetOriginalParentType(DuplicateCodeBlock currentBlock) 
    {
      return (currentBlock.OriginalParent is ITypeElement) ? (currentBlock.OriginalParent as ITypeElement) : currentBlock.OriginalParent.ParentType;
    }
    /// <summary>
    /// Builds the replacement code for one duplicate site. When the normalized parameter counts
    /// agree, a fresh call is built whose arguments keep ref and out directions. Otherwise the
    /// block's own call or argument list is reused. The call is qualified with the declaration
    /// name, becomes a statement for void methods, and is wrapped in return unless the declaration
    /// is a single expression. Finally it is spliced back into the original calling side.
    /// </summary>
    private LanguageElement GetCallingSideElement(DuplicateCodeBlock selectedBlock, DuplicateCodeBlock currentBlock, 
      Method originalBlockMethod, ConsolidationDeclaration declaration, string declarationName) 
    {
      if(currentBlock == null)
        return null;
      IMethodElement selectedBlockMethod = selectedBlock.NormalizedBlockMethod as IMethodElement;
      IMethodElement currentBlockMethod = currentBlock.NormalizedBlockMethod as IMethodElement;
      Method originalSelectedBlockMethod = selectedBlock.OriginalBlockMethod as Method;

      LanguageElement initialCallingSide = currentBlock.CallingSide;
      // The calling side is either a call expression, which is replaced whole, or a larger element
      // whose argument list is replaced.
      LanguageElement originalCallingSide = initialCallingSide is MethodCallExpression ? 
        initialCallingSide : initialCallingSide.FindChildByElementType(LanguageElementType.Args);
      if(originalCallingSide == null)
        return null;
      LanguageElement callingSideCore;
      if(currentBlockMethod.Parameters.Count == selectedBlockMethod.Parameters.Count) 
      {
        MethodReferenceExpression methodReference = new MethodReferenceExpression(originalBlockMethod.Name);
        callingSideCore = new MethodCallExpression(methodReference);
        // Sized by the converted method's parameter count so that arguments are placed by index
        // rather than appended in loop order.
        Expression[] methodParameters = new Expression[originalBlockMethod.Parameters.Count];
        for(int i = 0; i < currentBlockMethod.Parameters.Count; i++) 
        {
          IParameterElement currentElement = currentBlockMethod.Parameters[i];
          IParameterElement blockParameter = currentBlock.GetOriginalElement(currentElement) as IParameterElement;
          IParameterElement selectedBlockParameter = selectedBlockMethod.Parameters[i];
          IParameterElement originalParameter = selectedBlock.GetOriginalElement(selectedBlockParameter) as IParameterElement;
          // Example: if normalized parameter 0 corresponds to the second parameter of the selected
          // method, its argument goes into slot 1, which keeps the call aligned with the
          // declaration's parameter order.
          int indexInMethod = originalSelectedBlockMethod.Parameters.IndexOf(originalParameter);
          if(indexInMethod >= 0) 
          {
            Expression expression = new ElementReferenceExpression(blockParameter.Name);
            // Plain In arguments are passed as bare names; ref and out arguments are wrapped so
            // that the direction keyword is emitted.
            if(blockParameter.Direction != ArgumentDirection.In) 
              expression = new ArgumentDirectionExpression(blockParameter.Direction, expression);
            methodParameters[indexInMethod] = expression;
          }
        }
        foreach(Expression parameter in methodParameters) 
        {
          ((MethodCallExpression)callingSideCore).AddArgument(parameter);
        }
      } 
      else 
      {
        callingSideCore = originalCallingSide;
      }

      LanguageElement result = currentBlock.ChangeCallingSideRelativeToBlock(currentBlock, callingSideCore);
      (result as IHasQualifier).Qualifier = new MethodReferenceExpression(declarationName);
      // A void call stands as its own statement, so the expression is converted into a call
      // statement named after the declaration.
      if(Helper.IsVoidMethod(originalBlockMethod)) {
        result.Name = declarationName;
        result = MethodCall.FromMethodCallExpression(result as MethodCallExpression);
      }
      else if(!declaration.IsExpression)
        result = new Return(result as Expression);

      // A call-expression calling side is replaced outright. Otherwise the new call replaces only
      // the argument list inside the larger element.
      if(initialCallingSide is MethodCallExpression) 
      {
        initialCallingSide = result;
      } 
      else 
      {
        LanguageElement.ReplaceChildElement(originalCallingSide, result);
      }
      return initialCallingSide;
    }
    /// <summary>
    /// Wraps the rewritten call in a ConsolidationCallingSide together with the block's range,
    /// file, namespace, the full qualifier for the declaration, and the parent type and method. It
    /// also copies local declarations from inside the block that are still needed after it. Returns
    /// null when no call could be built.
    /// </summary>
    private ConsolidationCallingSide GetCallingSide(DuplicateCodeBlock selectedBlock, DuplicateCodeBlock currentBlock, 
      Method originalBlockMethod, string fileName, ConsolidationDeclaration declaration, bool isStaticSource) 
    {
      if(currentBlock == null)
        return null;
      string namespaceName = GetNamespaceFullName(currentBlock);
      // The method name is cleaned of selection markup before it is used for qualification.
      string methodName = Helper.CleanUpNameFromSelection(declaration.MethodName);
      LanguageElement callingSideReference = GetCallingSideElement(selectedBlock, currentBlock, originalBlockMethod, declaration, methodName);
      if(callingSideReference == null)
        return null;
      ConsolidationCallingSide callingSide = new ConsolidationCallingSide(currentBlock.OriginalRange, fileName, callingSideReference);
      MethodReferenceExpression qualifier = declaration.GetCallingSideFullQualifier(namespaceName, methodName);
      callingSide.DuplicateBlock = currentBlock;
      callingSide.SourceNamespaceName = namespaceName;
      callingSide.SetReferenceQualifier(qualifier);
      // Header elements keep locals declared inside the block available to surrounding code once
      // the block is replaced by a call.
      callingSide.HeaderElements.AddRange(ExtractReferencedDeclarations(currentBlock, callingSideReference));
      callingSide.IsStaticSource = isStaticSource;
      callingSide.ParentType = GetOriginalParentType(currentBlock);
      callingSide.ParentMethod = currentBlock.OriginalParent as IMethodElement;
      return callingSide;
    }

    /// <summary>
    /// True when an argument of the rewritten call has the same name as the declaration; matching
    /// is by name only.
    /// </summary>
    private bool IsPassedAsAParameter(LanguageElement callingSideReference, LanguageElement varDeclaration) 
    {
      if(callingSideReference == null || varDeclaration == null)
        return false;
      MethodReferenceExpression methodRefExpr = Helper.GetReferenceExpression(callingSideReference);
      if(methodRefExpr == null)
        return false;
      ExpressionCollection arguments = Helper.GetArguments(methodRefExpr);
      if(arguments == null)
        return false;
      foreach(Expression expr in arguments) 
      {
        if(Helper.GetArgumentName(expr) == varDeclaration.Name)
          return true;
      }
      return false;
    }
    /// <summary>
    /// A declaration inside the block must stay at the call site when one of its references lies
    /// outside the block's range and the variable is not passed as an argument. The argument check
    /// depends only on the variable, so a variable passed as an argument is never reported,
    /// whatever its references.
    /// </summary>
    private bool IsReferencedOutside(LanguageElement varDeclaration, LanguageElement originalParent, SourceRange blockOriginalRange, LanguageElement callingSideReference) {
      if(varDeclaration == null || originalParent == null)
        return false;
      IElementCollection references = varDeclaration.FindAllReferences(originalParent);
      if(references == null || references.Count == 0)
        return false;
      foreach(IElement reference in references) {
        if (!blockOriginalRange.Contains(reference.FirstNameRange) && !IsPassedAsAParameter(callingSideReference, varDeclaration))
          return true;
      }
      return false;
    }
    /// <summary>
    /// Scans the block's parent member for local variables, delegate declarations and
    /// LineMethodDecl elements declared inside the block's range and referenced outside it. Clones
    /// of these go into the calling-side header, so the member still declares them after the block
    /// is replaced.
    /// </summary>
    private LanguageElementCollection ExtractReferencedDeclarations(DuplicateCodeBlock block, LanguageElement callingSideReference)
    {
      LanguageElementCollection result = new LanguageElementCollection();
      if(block == null) 
        return result;
      LanguageElement originalBlockAncestorMethod = block.OriginalParent as LanguageElement;
      if(originalBlockAncestorMethod == null)
        return result;
      LanguageElementType[] declarations = 
        new LanguageElementType[] {LanguageElementType.DelDecl, LanguageElementType.LocalVars, LanguageElementType.LineMethodDecl};
      ElementEnumerable enumerator = new ElementEnumerable(originalBlockAncestorMethod, declarations, true);
      foreach(LanguageElement varDeclaration in enumerator) {
        SourceRange range = block.OriginalRange;
        // Only declarations fully inside the block's range are candidates; declarations before the
        // block already remain in place.
        if(range.Contains(varDeclaration.Range) && IsReferencedOutside(varDeclaration, originalBlockAncestorMethod, range, callingSideReference))
          result.Add(varDeclaration.Clone() as LanguageElement);
      }
      return result;
    }
    /// <summary>
    /// Intersects the two types' resolved base lists by full name, keeping the first type's order.
    /// The two types themselves are not included, only their bases.
    /// </summary>
    private IElementCollection GetCommonBaseTypes(ITypeElement firstType, ITypeElement secondType) 
    {
      IElementCollection result = new IElementCollection();
      if(firstType == null || secondType == null)
        return result;
      ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
      ITypeElement[] firstTypeBases = resolver.ResolveAllBaseTypes(firstType);
      ITypeElement[] secondTypeBases = resolver.ResolveAllBaseTypes(secondType);
      if(firstTypeBases == null || secondTypeBases == null)
        return result;
      foreach(ITypeElement type in firstTypeBases) {
        if(type != null && CollectionContainsType(secondTypeBases, type.FullName))
          result.Add(type);
      }
      return result;
    }
    /// <summary>
    /// Rewrites the declaration parameter's type to the common type under its short name. When a
    /// namespace was stripped, it is added to the declaration's usings once. Fails when no short
    /// name could be produced or an argument is null.
    /// </summary>
    private bool ReplaceParameterType(ConsolidationDeclaration declaration, Param paramToReplace, IElement commonBaseType) 
    {
      if(paramToReplace == null || commonBaseType == null)
        return false;
      string extendedNamespaceName;
      TypeReferenceExpression extendedNamespace = null;
      string simpleCommonType = Helper.StripNamespaceInsideNewFile(commonBaseType, out extendedNamespaceName, out extendedNamespace);
      if(string.IsNullOrEmpty(simpleCommonType))
        return false;
      // Contains prevents the same namespace from being added twice when several parameters widen
      // to types in one namespace.
      if(!string.IsNullOrEmpty(extendedNamespaceName) && declaration != null && !declaration.UsingsList.Contains(extendedNamespaceName))
        declaration.UsingsList.Add(extendedNamespaceName);
      TypeReferenceExpression commonTypeRef = new TypeReferenceExpression(simpleCommonType);
      commonTypeRef.SetParent(paramToReplace);
      paramToReplace.MemberTypeReference = commonTypeRef;
      return true;
    }
    /// <summary>
    /// Adjusts visibility to what the position needs: protected in a base class, private in the
    /// current class, and public static in a helper or existing class. Other positions keep the
    /// current visibility. The method is then either promoted into a new class, for the Class type,
    /// or used directly as the declaration. The passed element is mutated.
    /// </summary>
    private void InitializeConsolidatedDeclaration(ConsolidationDeclaration consolidatedDeclaration, IElement originalBlockMethod) 
    {
      AccessSpecifiedElement accessOriginalMember = originalBlockMethod as AccessSpecifiedElement;
      if(accessOriginalMember == null)
        return;
      switch(consolidatedDeclaration.Position) {
        case ConsolidatedDeclarationPosition.BaseClass:
          accessOriginalMember.Visibility = MemberVisibility.Protected;
          break;
        case ConsolidatedDeclarationPosition.CurrentClass:
          accessOriginalMember.Visibility = MemberVisibility.Private;        
          break;
        case ConsolidatedDeclarationPosition.ExistingClass:
        case ConsolidatedDeclarationPosition.NewHelperClass:
          accessOriginalMember.Visibility = MemberVisibility.Public;
          accessOriginalMember.IsStatic = true;
          break;
      }
      // The file name comes from the method's file node before any promotion to a class.
      consolidatedDeclaration.FileName = accessOriginalMember.FileNode.Name;
      if(consolidatedDeclaration.Type == ConsolidatedDeclarationType.Class) 
      {
        consolidatedDeclaration.PromoteToClass(ref accessOriginalMember);
      }
      else
        consolidatedDeclaration.Declaration = accessOriginalMember;
    }
    /// <summary>
    /// After type consolidation, if the current block's converted method has more parameters than
    /// the declaration so far, it replaces the declaration and the current block becomes
    /// DeclarationBlock. Example: with 2 declaration parameters and 3 in the current method, 3 &gt;
    /// 2, so the three-parameter method becomes the declaration. The declaration therefore ends up
    /// with the largest parameter list seen.
    /// </summary>
    private bool ConsolidateParameters(ConsolidationResult result, DuplicateCodeBlock currentBlock, DuplicateCodeBlock selectedBlock, Method originalMethodElement, ConsolidationDeclaration consolidatedDeclaration)
    {
      if(originalMethodElement == null)
        return false;

      if(!ConsolidateParameterTypes(result.CodeDifferences, currentBlock, selectedBlock, consolidatedDeclaration, originalMethodElement))
        return false;

      int declarationParametersCount = consolidatedDeclaration.MethodParameters.Count;
      int originalParametersCount = originalMethodElement.ParameterCount;
      if(originalParametersCount > declarationParametersCount)
      {
        InitializeConsolidatedDeclaration(consolidatedDeclaration, originalMethodElement);
        result.CodeDifferences.DeclarationBlock = currentBlock;
      }
      return true;
    }
    /// <summary>
    /// For a new helper class, returns the start of the whole target type declaration, so the new
    /// class goes before it. Otherwise returns the start of the type's first child node. Returns an
    /// empty point when the type is not a source declaration or has no child nodes.
    /// </summary>
    private SourcePoint GetDeclarationInsertionPoint(ITypeElement targetTypeElement, ConsolidatedDeclarationPosition declarationPosition)
    {
      TypeDeclaration typeDecl = targetTypeElement.ToLanguageElement() as TypeDeclaration;
      if(typeDecl == null)
        return SourcePoint.Empty;
      if(declarationPosition == ConsolidatedDeclarationPosition.NewHelperClass)
        return typeDecl.GetFullBlockRange().Start;
      for(int i = 0; i < typeDecl.NodeCount; ++i) 
      {
        LanguageElement node = typeDecl.Nodes[i] as LanguageElement;
        if(node != null) 
        {
          return node.GetFullBlockRange().Start;
        }
      }
      return SourcePoint.Empty;
    }
    /// <summary>
    /// The first call clones the calling side as the starting point. Later calls merge through
    /// callingSide.Consolidate, whose result replaces the accumulated value.
    /// </summary>
    private void ConsolidateArgumentDirections(ref ConsolidationCallingSide genericCallingSide, ConsolidationCallingSide callingSide) 
    {
      if(genericCallingSide == null) {
        genericCallingSide = callingSide.Clone();
      }
      else {
        genericCallingSide = callingSide.Consolidate(genericCallingSide);
      }
    }
    /// <summary>
    /// The global namespace, or a block without a method, gives an empty string.
    /// </summary>
    private string GetNamespaceFullName(DuplicateCodeBlock block) 
    {
      IElement blockMethod = block.OriginalBlockMethod;
      if(blockMethod == null)
        return string.Empty;
      INamespaceElement nsp = blockMethod.ParentNamespace;
      if(nsp == null)
        return string.Empty;
      return nsp.FullName;
    }
    /// <summary>
    /// Climbs to the outermost nested Namespace so that a new namespace is inserted before the
    /// whole enclosing namespace block rather than inside it. Returns an empty point when the
    /// namespace has no language element.
    /// </summary>
    private SourcePoint GetNamespaceInsertionPoint(INamespaceElement nsp) 
    {
      LanguageElement nspElement = nsp.ToLanguageElement();
      if(nspElement != null) {
        while(nspElement.Parent is Namespace) {
          nspElement = nspElement.Parent;
        }
        return nspElement.GetFullBlockRange().Start;
      }
      return SourcePoint.Empty;
    }
    /// <summary>
    /// True when one of the project's assembly references comes from a source project whose file
    /// path equals the given path exactly. Binary references without a source project never match.
    /// </summary>
    private bool HasReferencedProject(ProjectElement project, string commonReferencedProject) 
    {
      if(project == null || project.AssemblyReferences == null)
        return false;
      foreach(AssemblyReference reference in project.AssemblyReferences) 
      {
        ProjectElement referent = reference.SourceProject;
        if((referent != null) && (referent.FilePath == commonReferencedProject))
          return true;
      }
      return false;
    }
    private void ConsolidateCommonReferencedProjects(List<string> commonReferencedProjects, DuplicateCodeBlock block) 
    {
      ProjectElement blockProject = GetProjectElement(block);
      if(blockProject == null)
        return;
      // Iterates backwards so that RemoveAt does not shift entries that have not been visited yet.
      for(int i = commonReferencedProjects.Count -1; i >= 0; --i) 
      {
        if(!HasReferencedProject(blockProject, commonReferencedProjects[i]))
          commonReferencedProjects.RemoveAt(i);
      }
    }
    private ProjectElement GetProjectElement(DuplicateCodeBlock block) 
    {
      IElement blockMethod = block.OriginalBlockMethod;
      if(blockMethod == null)
        return null;
      return blockMethod.Project as ProjectElement;
    }
    /// <summary>
    /// Seed list: the selected block's project path first, then every distinct source-project path
    /// it references. References without a source project are skipped, and a missing project gives
    /// an empty list.
    /// </summary>
    private List<string> InitializeReferencedProjects(DuplicateCodeBlock firstBlock)
    {
      List<string> commonReferencedProjects = new List<string>();
      ProjectElement firstBlockProject = GetProjectElement(firstBlock);
      if(firstBlockProject == null)
        return commonReferencedProjects;
      commonReferencedProjects.Add(firstBlockProject.FilePath);
      NodeList references = firstBlockProject.AssemblyReferences;
      foreach(AssemblyReference reference in references) 
      {
        ProjectElement sourceProject = reference.SourceProject;
        if(sourceProject == null) 
          continue;
        string sourceProjectPath = sourceProject.FilePath;
        if(!commonReferencedProjects.Contains(sourceProjectPath))
          commonReferencedProjects.Add(sourceProjectPath);
      }
      return commonReferencedProjects;
    }
    /// <summary>
    /// Turns the chosen placement into concrete targets. A base-class placement with static
    /// dependencies gets only base-class options. A current-class placement adds itself plus the
    /// base-class options. A helper-class placement adds a common base type and new ancestor
    /// options. With dependencies it stops there, or fails if nothing was added. Otherwise it also
    /// offers helpers in the current project, a new project, and each commonly referenced project.
    /// </summary>
    private void InitializeAvailablePositions(ConsolidationResult consolidationResult, ConsolidationDeclaration resultDeclaration, List<string> commonReferencedProjects, 
      IElementCollection commonAncestors, bool blockProjectsAreDifferent, bool hasDependencies, bool hasStaticDependencies) 
    {
      string validTypeName = Helper.GetValidNewTargetTypeName(resultDeclaration.TypeName);
      string projectName = resultDeclaration.ProjectName;
      string ancestorName = resultDeclaration.AncestorName;
      string validTypeNameNoMultiLink = Helper.RemoveMultiLink(validTypeName);
      // Example: a type named Order gives OrderHelper, wrapped as a multi-link name; the
      // multi-link marker is removed first so it is not doubled.
      string typeNameExtractedMultiLink = Helper.MultiLink(validTypeNameNoMultiLink + STR_Helper);
      ConsolidatedDeclarationPosition position = resultDeclaration.Position;
      if(hasStaticDependencies && position == ConsolidatedDeclarationPosition.BaseClass) {
        AddBaseClassPositions(consolidationResult, resultDeclaration, commonAncestors, validTypeNameNoMultiLink, 
          typeNameExtractedMultiLink, blockProjectsAreDifferent, hasDependencies, hasStaticDependencies);
        return;
      }
      switch(position) 
      {
        case ConsolidatedDeclarationPosition.CurrentClass:
          consolidationResult.AvailablePositions.Add(new ConsolidationPosition(position, ConsolidatedDeclarationProjectPosition.CurrentProject, validTypeName, projectName));
          AddBaseClassPositions(consolidationResult, resultDeclaration, commonAncestors, validTypeNameNoMultiLink, 
            typeNameExtractedMultiLink, blockProjectsAreDifferent, hasDependencies, hasStaticDependencies);
          break;
        case ConsolidatedDeclarationPosition.BaseClass:
          AddBaseClassPositions(consolidationResult, resultDeclaration, commonAncestors, validTypeNameNoMultiLink, typeNameExtractedMultiLink, 
            blockProjectsAreDifferent, hasDependencies, hasStaticDependencies);
          break;
        case ConsolidatedDeclarationPosition.NewHelperClass:
          AddCommonBaseTypesPositions(consolidationResult, resultDeclaration, commonAncestors, validTypeNameNoMultiLink);
          AddNewAncestorPositions(consolidationResult, resultDeclaration, ancestorName, validTypeNameNoMultiLink, projectName, blockProjectsAreDifferent);
          if(hasDependencies) {
            // With dependencies, the helper-class targets below are skipped. If no other position
            // exists, consolidation is reported as unavailable.
            if (consolidationResult.AvailablePositions.Count == 0) {
              consolidationResult.UnavailableReason = ConsolidationUnavailableReason.DependentMembers;
              consolidationResult.CanApply = false;
              break;
            }
            else
              goto case ConsolidatedDeclarationPosition.ExistingClass;
          }
          // A current-project helper only makes sense when all blocks share one project.
          if(!blockProjectsAreDifferent)
            consolidationResult.AvailablePositions.Add(new ConsolidationPosition(position, ConsolidatedDeclarationProjectPosition.CurrentProject, typeNameExtractedMultiLink, projectName));
          consolidationResult.AvailablePositions.Add(new ConsolidationPosition(position, ConsolidatedDeclarationProjectPosition.NewProject, typeNameExtractedMultiLink, STR_NewProject));
          // Each referenced project is named by its file name without extension and keeps its full
          // path for the circular-reference check.
          foreach(string project in commonReferencedProjects) 
          {
            ConsolidationPosition availablePosition =
              new ConsolidationPosition(position, ConsolidatedDeclarationProjectPosition.ReferencedProject, typeNameExtractedMultiLink, GetSimpleProjectName(project));
            availablePosition.ProjectPath = project;
            consolidationResult.AvailablePositions.Add(availablePosition);
          }
          goto case ConsolidatedDeclarationPosition.ExistingClass;
        case ConsolidatedDeclarationPosition.ExistingClass:
          break;
      }
    }
    /// <summary>
    /// Checks whether placing the declaration in the target project would create a reference cycle.
    /// For each project in result.Structure, a cycle is reported if the target already references
    /// that project, directly or transitively. It is also reported if that project directly
    /// references the target and a project the declaration needs also references the target
    /// directly. An empty path means no project change, so it never reports a cycle.
    /// </summary>
    public static bool WillIntroduceCircularReference(string targetProjectPath, ConsolidationResult result) 
    {
      if(string.IsNullOrEmpty(targetProjectPath)) 
        return false;
      ProjectElement targetProjectElement = GetProjectElementByPath(targetProjectPath);
      ConsolidationDeclaration declaration = result.Declaration;
      Dictionary<string, NameValueCollection> structure = result.Structure;
      if(structure != null) 
      {
        foreach(KeyValuePair<string, NameValueCollection> pair in structure) 
        {
          string currentProjectName = pair.Key;
          ProjectElement currentProject = GetProjectElementByName(currentProjectName);
          if(currentProject == null)
            continue;
          // Recursive search, so an indirect chain such as target to X to current also counts as a
          // cycle.
          if(ProjectContainsReference(targetProjectElement, currentProject, true))
            return true;
          if(!ProjectContainsReference(currentProject, targetProjectElement, false))
            continue;
          foreach(string referenceName in declaration.ProjectReferences) 
          {
            ProjectElement reference = GetProjectElementByName(referenceName);
            if(ProjectContainsReference(reference, targetProjectElement, false))
              return true;
          }
        }
      }
      return false;
    }
    /// <summary>
    /// Convenience overload that starts the search with a fresh visited set.
    /// </summary>
    private static bool ProjectContainsReference(ProjectElement originalProject, ProjectElement referenceProject, bool recursive) 
    {
      return ProjectContainsReference(originalProject, referenceProject, new Hashtable(), recursive);
    }
    /// <summary>
    /// Depth-first search over source-project references that compares each reference's
    /// SourceProjectFullName with the target's file path. The cache records visited projects so
    /// that shared or cyclic references are explored once. With recursive false, only direct
    /// references count.
    /// </summary>
    private static bool ProjectContainsReference(ProjectElement originalProject, ProjectElement referenceProject, Hashtable cache, bool recursive) 
    {
      if(originalProject == null || referenceProject == null)
        return false;
      if (cache != null)
      cache.Add(originalProject, originalProject);
      foreach(AssemblyReference reference in originalProject.AssemblyReferences) 
      {
        if(reference.SourceProjectFullName == referenceProject.FilePath) 
          return true;
        if(!recursive)
            continue;
        ProjectElement sourceProject = reference.SourceProject;
        if(sourceProject == null ||
            cache.ContainsKey(sourceProject) ||
            !ProjectContainsReference(sourceProject, referenceProject, cache, recursive)) 
            continue;
        return true;
      }
      return false;
    }
    /// <summary>
    /// Linear lookup by display name in the active solution; returns the first match, or null when
    /// there is no solution.
    /// </summary>
    private static ProjectElement GetProjectElementByName(string projectName)
    {
      NodeList nodesList = GetProjectElementsNodesList();
      if(nodesList == null)
        return null;
      foreach(object element in nodesList) 
      {
        ProjectElement project = element as ProjectElement;
        if(project != null && project.Name == projectName)
          return project;
      }
      return null;
    }
    /// <summary>
    /// Same lookup as above, matched on the project file path instead of the name.
    /// </summary>
    private static ProjectElement GetProjectElementByPath(string projectPath) 
    {
      NodeList nodesList = GetProjectElementsNodesList();
      if(nodesList == null)
        return null;
      foreach(object element in nodesList) 
      {
        ProjectElement project = element as ProjectElement;
        if(project != null && project.FilePath == projectPath)
          return project;
      }
      return null;
    }
    private static NodeList GetProjectElementsNodesList()
    {
        SolutionElement solutionElement = ParserServices.SourceModelService.ActiveSolution;
        if(solutionElement == null) 
          return null;
        NodeList nodesList = solutionElement.ProjectElements;
        if(nodesList == null)
          return null;
      return nodesList;
    }
    /// <summary>
    /// Offers a common base type first, then new ancestor classes unless there are static
    /// dependencies. With dependencies, no helper-class positions follow. Otherwise it adds a
    /// helper in the current project, only when all blocks share one project, and a helper in a new
    /// project named after the current project plus the suffix.
    /// </summary>
    static void AddBaseClassPositions(ConsolidationResult consolidationResult, ConsolidationDeclaration resultDeclaration, IElementCollection commonAncestors,
      string validTypeNameNoMultiLink, string typeNameExtractedMultiLink, bool blockProjectsAreDifferent, bool hasDependencies, bool hasStaticDependencies) 
    {
      ConsolidatedDeclarationPosition position = resultDeclaration.Position;
      string projectName = resultDeclaration.ProjectName;
      string ancestorName = resultDeclaration.AncestorName;
      AddCommonBaseTypesPositions(consolidationResult, resultDeclaration, commonAncestors, validTypeNameNoMultiLink);
      if(!hasStaticDependencies)
        AddNewAncestorPositions(consolidationResult, resultDeclaration, ancestorName, validTypeNameNoMultiLink, projectName, blockProjectsAreDifferent);
      if(hasDependencies)
        return;
      if(!blockProjectsAreDifferent)
        consolidationResult.AvailablePositions.Add(new ConsolidationPosition(ConsolidatedDeclarationPosition.NewHelperClass, ConsolidatedDeclarationProjectPosition.CurrentProject, typeNameExtractedMultiLink, projectName));
      consolidationResult.AvailablePositions.Add(new ConsolidationPosition(ConsolidatedDeclarationPosition.NewHelperClass, ConsolidatedDeclarationProjectPosition.NewProject, typeNameExtractedMultiLink, projectName + STR_Extracted));
    }
    /// <summary>
    /// When the blocks share an existing ancestor, a new intermediate base class named type plus
    /// Base is offered in the current project when all blocks share one, and in a new project when
    /// IsAncestorInsideAssembly is set. A missing project name becomes the placeholder. Without a
    /// common ancestor, a new base class is offered only when CanCreateNewBaseClass is still set,
    /// and AncestorName is then set to the new name.
    /// </summary>
    static void AddNewAncestorPositions(ConsolidationResult consolidationResult, ConsolidationDeclaration resultDeclaration, string commonAncestorFullName, 
      string typeName, string projectName, bool blockProjectsAreDifferent) 
    {
      string newAncestorName = typeName + STR_Base;
      string multilinkName = Helper.MultiLink(newAncestorName);
      if(!string.IsNullOrEmpty(commonAncestorFullName)) 
      {
        if(string.IsNullOrEmpty(projectName))
          projectName = STR_NewProject;
        if(!blockProjectsAreDifferent)
          consolidationResult.AvailablePositions.Add(new ConsolidationPosition(ConsolidatedDeclarationPosition.NewAncestorClass, ConsolidatedDeclarationProjectPosition.CurrentProject, multilinkName, projectName));
        if(resultDeclaration.IsAncestorInsideAssembly)
          consolidationResult.AvailablePositions.Add(new ConsolidationPosition(ConsolidatedDeclarationPosition.NewAncestorClass, ConsolidatedDeclarationProjectPosition.NewProject, multilinkName, projectName));
      }
      else if(resultDeclaration.CanCreateNewBaseClass)
      {
        resultDeclaration.AncestorName = multilinkName;
        if(!blockProjectsAreDifferent)
          consolidationResult.AvailablePositions.Add(new ConsolidationPosition(ConsolidatedDeclarationPosition.NewAncestorClass, ConsolidatedDeclarationProjectPosition.CurrentProject, multilinkName, projectName));
      }
    }
    /// <summary>
    /// Adds at most one position: the first common ancestor that is a source class (not an
    /// interface and not from a referenced assembly), not named like the target type, and with a
    /// known project. It also sets the declaration's namespace to that ancestor's namespace.
    /// </summary>
    static void AddCommonBaseTypesPositions(ConsolidationResult consolidationResult, ConsolidationDeclaration resultDeclaration, IElementCollection commonAncestors, string validTypeNameNoMultiLunk) 
    {
      List<string> commonInitiatedBaseClasses = new List<string>();
      if(commonAncestors != null && commonAncestors.Count > 0)
      {
        foreach(ITypeElement ancestor in commonAncestors)
        {
          if(ancestor.InReferencedAssembly || (ancestor is IInterfaceElement))
            continue;
          string ancestorName = ancestor.Name;
          if(ancestorName == validTypeNameNoMultiLunk || commonInitiatedBaseClasses.Contains(ancestor.FullName))
            continue;
          IProjectElement ancestorProject = ancestor.Project;
          if(ancestorProject == null)
            continue;
          ConsolidationPosition availablePosition =
            new ConsolidationPosition(ConsolidatedDeclarationPosition.BaseClass, ConsolidatedDeclarationProjectPosition.UnreferencedProject, ancestor.FullName, ancestorProject.Name);
          availablePosition.ProjectPath = ancestorProject.FilePath;
          INamespaceElement ancestorNamespace = ancestor.ParentNamespace;
          if(ancestorNamespace != null) 
            resultDeclaration.NamespaceName = ancestorNamespace.FullName;
          consolidationResult.AvailablePositions.Add(availablePosition);
          commonInitiatedBaseClasses.Add(ancestor.FullName);
          return;
        }
      }
    }

    /// <summary>
    /// Derives a display name from a project file path by dropping the directory and extension.
    /// </summary>
    private string GetSimpleProjectName(string commonReferencedProject) 
    {
      return Path.GetFileNameWithoutExtension(commonReferencedProject);
    }
    /// <summary>
    /// Counts return statements in the method, skipping those inside lambdas or anonymous methods
    /// nested in it, and reports whether any remain.
    /// </summary>
    private bool HasSeveralReturnStatements(IElement originalBlockMethod) 
    {
      LanguageElement languageElement = originalBlockMethod as LanguageElement;
      ElementEnumerable enumerator = new ElementEnumerable(languageElement, LanguageElementType.Return, true);
      int count = 0;
      foreach(LanguageElement element in enumerator) 
      {
        if(element == null) 
          continue;
        LanguageElement lambdaExpression = element.GetParentAnonymousExpression();
        if(lambdaExpression != null && lambdaExpression.IsParentedBy(languageElement))
          continue;
        ++count;
      }
      return count > 0;
    }
    /// <summary>
    /// Finds the statement that would run next by taking the following sibling. When there is none,
    /// it climbs to the parent and tries again, stopping at a method, accessor or type boundary,
    /// where null means nothing follows in the member. Example: the last statement of an if body,
    /// with code after the if, yields that following statement.
    /// </summary>
    private LanguageElement GetNextStatementToExecute(LanguageElement element) 
    {
      if(element == null)
        return null;
      LanguageElement current = element;
      LanguageElement sibling = current.NextStandaloneCodeSibling();
      while(sibling == null) {
        LanguageElement parent = current.Parent;
        if(parent == null || parent is Method || parent is PropertyAccessor || parent is TypeDeclaration)
          return null;
        sibling = parent.NextStandaloneCodeSibling();
        current = parent;
      }
      return sibling;
    }
    /// <summary>
    /// Takes the top-level nodes inside the block's range and asks whether anything executes after
    /// the last one. An empty selection counts as having no code after it.
    /// </summary>
    private bool HasCodeAfterSelection(DuplicateCodeBlock block) 
    {
      LanguageElement parentMethodElement = block.OriginalParent as LanguageElement;
      SourceRange originalBlockRange = block.OriginalRange;
      LanguageElement[] totalAffectedNodes = SourceModelUtils.GetNodesAffectedByRange(parentMethodElement, originalBlockRange);
      totalAffectedNodes = SourceModelUtils.GetRootNodesInsideRange(totalAffectedNodes, originalBlockRange);

      int nodesCount = totalAffectedNodes.Length;
      if(nodesCount == 0)
        return false;
      LanguageElement lastElement = totalAffectedNodes[nodesCount -1];
      LanguageElement nextStatement = GetNextStatementToExecute(lastElement);
      if(nextStatement != null)
        return true;
      return false;
    }
    /// <summary>
    /// A block with yield return or yield break is accepted only when it holds every yield of its
    /// enclosing member and nothing executes after it. Any yield marks the declaration with
    /// HasYieldStatements, which makes ConvertOriginalBlockMethodAndNodes take the return type from
    /// the parent member.
    /// </summary>
    private bool HasNotConsolidatedYieldStatements(DuplicateCodeBlock block, ConsolidationDeclaration declaration)
    {
      if(block == null)
        return false;
      IElementFilter filter = new ElementTypeFilter(new LanguageElementType[] {LanguageElementType.YieldReturn, LanguageElementType.YieldBreak});
      IEnumerable<IElement> yieldElements = SourceModelUtils.GetElementEnumerator(block.OriginalBlockMethod, filter);
      List<IElement> yieldElementsOrig = new List<IElement>(yieldElements);
      if(yieldElementsOrig.Count == 0)
        return false;
      declaration.HasYieldStatements = true;
      yieldElements = SourceModelUtils.GetElementEnumerator(block.OriginalParent, filter);
      List<IElement> parentYieldElements = new List<IElement>(yieldElements);
      // A differing count means some of the member's yields lie outside the block.
      if(yieldElementsOrig.Count != parentYieldElements.Count)
        return true;
      if(HasCodeAfterSelection(block))
        return true;
      return false;
    }
    /// <summary>
    /// A should-return flag is needed when the block contains a return statement, code follows the
    /// block in its member, and the extracted method does not always end in a flow break. In that
    /// case the caller must learn from the flag whether to return after the call.
    /// </summary>
    private bool WillContainShouldReturn(DuplicateCodeBlock block, Method methodDeclaration)
    {
      IElement blockMethodElement = block.OriginalBlockMethod as IElement;
      if(HasSeveralReturnStatements(blockMethodElement) && HasCodeAfterSelection(block) && !FlowBreakAnalysisIsAlwaysBreaked(methodDeclaration))
        return true;
      return false;
    }
    /// <summary>
    /// Each break needs an enclosing loop or switch among its ancestors, and each continue needs an
    /// enclosing loop. Finding one without such an ancestor reports the block as invalid for
    /// consolidation.
    /// </summary>
    private bool HasIncorrectFlowBreakConstructions(IElement originalBlockMethod)
    {
      IElementFilter filter = new ElementTypeFilter(new LanguageElementType[] {LanguageElementType.ContinueStatement, LanguageElementType.BreakStatement});
      IEnumerable<IElement> elements = SourceModelUtils.GetElementEnumerator(originalBlockMethod, filter);
      if(elements == null)
        return false;
      foreach(IElement element in elements) {
        if(element == null)
          continue;
        if(element.ElementType == LanguageElementType.BreakStatement) {
          IElement ancestorForLoop = element.GetParent(LanguageElementType.ForStatement, LanguageElementType.ForEachStatement, LanguageElementType.WhileStatement, LanguageElementType.DoStatement, LanguageElementType.SwitchStatement);
          if(ancestorForLoop == null) 
            return true;
        }
        if(element.ElementType == LanguageElementType.ContinueStatement) {
          IElement ancestorForLoop = element.GetParent(LanguageElementType.ForStatement, LanguageElementType.ForEachStatement, LanguageElementType.WhileStatement, LanguageElementType.DoStatement);
          if(ancestorForLoop == null) 
            return true;
        }
      }
      return false;
    }
    /// <summary>
    /// True only when flow-break analysis of the method body reports Breaked; a null method gives
    /// false.
    /// </summary>
    private bool FlowBreakAnalysisIsAlwaysBreaked(Method methodDeclaration)
    {
      if (methodDeclaration == null)
          return false;
        FlowBreakAnalysisResult table = FlowBreakAnalysis.Detect(methodDeclaration.Nodes);
      return table == FlowBreakAnalysisResult.Breaked;
    }
    /// <summary>
    /// Chooses the namespace for the helper declaration from the selected type's namespace and the
    /// current block's. Without a selected namespace, it wraps the code in a conflict-free name
    /// built with the suffix and returns true. Otherwise: nested namespaces pick the outer one (A
    /// and A.B give A). Unrelated namespaces, or a block without a namespace, get a wrapper named
    /// original plus suffix (Shop.Orders and Shop.Billing give Shop.OrdersExtracted). Equal
    /// namespaces keep the name. All these cases return false.
    /// </summary>
    private bool ConsolidateNamespaceName(ConsolidationDeclaration resultDeclaration, ITypeElement originalTypeElement, DuplicateCodeBlock currentBlock)
    {
      INamespaceElement originalNamespace = originalTypeElement.ParentNamespace;
      ITypeElement currentTypeElement = currentBlock.OriginalParent.ParentType;
      INamespaceElement currentBlockNamespace = currentBlock.OriginalBlockMethod.ParentNamespace;
      if(originalNamespace == null) {
        if(currentBlockNamespace == null)
          return false;
        resultDeclaration.WrapNamespace = true;
        // NameCollision resolves the new name against the selected type, so it does not clash with
        // existing names.
        resultDeclaration.NamespaceName = NameCollision.ResolveNameConflicts(originalTypeElement, STR_Extracted);
        resultDeclaration.InsertionPoint = GetDeclarationInsertionPoint(originalTypeElement, ConsolidatedDeclarationPosition.NewHelperClass);
        return true;
      }
      string originalFullNamespaceName = originalNamespace.FullName;
      if(currentBlockNamespace == null) {
        resultDeclaration.NamespaceName = originalFullNamespaceName + STR_Extracted;
        resultDeclaration.WrapNamespace = true;
        resultDeclaration.InsertionPoint = GetNamespaceInsertionPoint(originalNamespace);
      }
      else 
      {
        string currentFullNamespaceName = currentBlockNamespace.FullName;
        if(currentFullNamespaceName != originalFullNamespaceName)
        {
          // The insertion point follows whichever type sits in the outer namespace.
          if(currentFullNamespaceName.StartsWith(originalFullNamespaceName + DOT))
          {
            resultDeclaration.NamespaceName = originalFullNamespaceName;
            resultDeclaration.InsertionPoint = GetDeclarationInsertionPoint(originalTypeElement, ConsolidatedDeclarationPosition.NewHelperClass);
          }
          else if(originalFullNamespaceName.StartsWith(currentFullNamespaceName + DOT))
          {
            resultDeclaration.NamespaceName = currentFullNamespaceName;
            resultDeclaration.InsertionPoint = GetDeclarationInsertionPoint(currentTypeElement, ConsolidatedDeclarationPosition.NewHelperClass);
          }
          else if(currentFullNamespaceName != originalFullNamespaceName)
          {
            resultDeclaration.NamespaceName = originalFullNamespaceName + STR_Extracted;
            resultDeclaration.WrapNamespace = true;
            resultDeclaration.InsertionPoint = GetNamespaceInsertionPoint(originalNamespace);
          }
        }
        else
          resultDeclaration.NamespaceName = currentFullNamespaceName;
      }
      return false;
    }
    /// <summary>
    /// True only when the type's primary ancestor resolves to a class; an interface or an
    /// unresolved ancestor gives false.
    /// </summary>
    private bool HasClassPrimaryAncestor(ITypeElement typeElement)
    {
      if(typeElement == null)
        return false;
      
      ITypeReferenceExpression primaryAncestorRef = typeElement.PrimaryAncestor;
      if(primaryAncestorRef == null)
        return false;
      ITypeElement primaryAncestor = primaryAncestorRef.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
      if(primaryAncestor == null)
        return false;
      if(primaryAncestor is IClassElement)
        return true;
      return false;
    }
    /// <summary>
    /// Collects the members the block's method references and classifies them. A nested type of the
    /// method's class, or any event, means dependencies cannot be consolidated. Static non-field
    /// members only set hasStaticDependencies. Public members reached through a parameter are
    /// skipped. Other non-field members that are neither the method itself nor types become
    /// dependencies, while fields are passed over. Usings and references from scope resolution are
    /// added to the declaration except on the early returns.
    /// </summary>
    private bool HasNonconsolidatedDependentMembers(CodeDifferences codeDifferences, DuplicateCodeBlock block, ConsolidationDeclaration declaration, out bool canConsolidateDependencies, out bool hasStaticDependencies) 
    {
      canConsolidateDependencies = true;
      hasStaticDependencies = false;
      IMemberElement currentMethod = block.OriginalBlockMethod as IMemberElement;
      if(currentMethod == null)
        return false;
      ITypeElement methodParentType = currentMethod.ParentType;
      if(methodParentType == null)
        return false;
      List<string> unresolvedTypes;
      IElementCollection dependentMembersList = new IElementCollection();
      IElementCollection dependentMembers = DependencyResolver.GetReferencedMembers(currentMethod, out unresolvedTypes, false);
      // Scope resolution supplies the reference mappings used by IsCalledFromParameter and the
      // usings and references added at the end.
      ScopeResolveResult scopeResolveResult = DependencyResolver.ResolveScope(currentMethod);
      if(dependentMembers != null && dependentMembers.Count > 0) 
      {
        foreach(IElement element in dependentMembers) 
        {
          ITypeElement elementType = element as ITypeElement;
          if(elementType != null) 
          {
            // Only types nested in the method's own class block consolidation; other referenced
            // types are ignored.
            if(!elementType.IsParentedBy(methodParentType))
              continue;
            canConsolidateDependencies = false;
            return true;
          }
          IEventElement elementEvent = element as IEventElement;
          if(elementEvent != null) 
          {
            canConsolidateDependencies = false;
            return true;
          }
          IFieldElement elementField = element as IFieldElement;
          if(elementField == null) 
          {
            IMemberElement elementMember = element as IMemberElement;
            if(elementMember != null && elementMember.IsStatic) {
              hasStaticDependencies = true;
              continue;
            }
            if(elementMember != null && elementMember.Visibility == MemberVisibility.Public && IsCalledFromParameter(scopeResolveResult, elementMember))
              continue;
            // Excludes the method itself, so a recursive call is not counted as a dependency.
            if(!Helper.MembersAreEqual(currentMethod, elementMember) && element.ElementType != LanguageElementType.Type) {
              dependentMembersList.Add(element);
              continue;
            }
          }
        }
      }
      foreach(IMemberElement dependentMember in dependentMembersList)
      {
        // Every dependency contributes its type parameters. It is also recorded as a dependency
        // when dependency consolidation is disabled or the member is a void method.
        if(_Options.DependencyMembersConsolidation == DependencyMembersConsolidation.Disabled || Helper.IsVoidMethod(dependentMember as IMethodElement))
          codeDifferences.AddDependency(block, dependentMember);
        codeDifferences.AddTypeParametersFromMember(block, dependentMember);
      }
      ISourceFile sourceFile = block.OriginalBlockMethod.FirstFile;
      declaration.AddResolvedUsings(sourceFile, scopeResolveResult);
      declaration.AddDependencyUsings(dependentMembersList);
      declaration.AddResolvedReferences(sourceFile.Project, scopeResolveResult, dependentMembersList);

      return dependentMembersList.Count > 0;
    }
    /// <summary>
    /// True only when every reference to the member is a qualified access whose qualifier (Source)
    /// maps to a parameter, e.g. p.Name where p is a parameter. Any reference without a source, or
    /// with a non-parameter source, gives false, and so does a member with no references.
    /// </summary>
    private static bool IsCalledFromParameter(ScopeResolveResult resolveResult, IElement referencedMember) 
    {
      DeclarationReferencesMapping declarationToReferencesMapping = resolveResult.GetDeclarationReferencesMapping();
      ReferenceDeclarationMapping referenceToDeclarationsMapping = resolveResult.GetReferenceDeclarationMapping();

      if(declarationToReferencesMapping == null)
        return false;
      if(referenceToDeclarationsMapping == null)
        return false;
      IElementCollection referencesExpressions = declarationToReferencesMapping[referencedMember];
      if(referencesExpressions == null || referencesExpressions.Count == 0)
        return false;
      bool inParameter = true;
      foreach(IElement parentExpression in referencesExpressions) 
      {
        IWithSource withSource = parentExpression as IWithSource;
        if(withSource == null) {
          inParameter = false;
          break;
        }
        IExpression source = withSource.Source;
        if(source == null) {
          inParameter = false;
          break;
        }
        IParameterElement parameter = referenceToDeclarationsMapping[source] as IParameterElement;
        if(parameter == null) {
          inParameter = false;
          break;
        }
      }

      return inParameter;
    }
    /// <summary>
    /// Null checks guard the call; otherwise the work is delegated to the declaration.
    /// </summary>
    private void ConsolidateParameterDirections(ConsolidationDeclaration declaration, ConsolidationCallingSide genericCallingSide) 
    {
      if(declaration == null || genericCallingSide == null)
        return;
      declaration.ConsolidateParameterDirections(genericCallingSide);
    }
    /// <summary>
    /// The name comparison follows the active language's case sensitivity and ignores case when the
    /// language is case-insensitive. Only out parameters match.
    /// </summary>
    private static bool HasOutParameterDeclaration(string name, LanguageElementCollection parameters) 
    {
      if(string.IsNullOrEmpty(name) || parameters == null)
        return false;
      foreach(Param param in parameters) 
      {
        if((string.Compare(name, param.Name, !ParserServices.LanguageService.IsCaseSensitive) == 0) && param.IsOutParam)
          return true;
      }
      return false;
    }
    /// <summary>
    /// Turns T x = expr; into x = expr;, so that a local with the same name as an out parameter
    /// assigns the parameter instead of redeclaring it. A variable without an initializer gives
    /// null, and the caller drops it.
    /// </summary>
    private static LanguageElement ConvertVariableToAssignment(BaseVariable variable) 
    {
      InitializedValue initialized = variable as InitializedValue;
      if(initialized == null)
        return null;
      Assignment result = new Assignment();
      result.Expression = initialized.Expression.Clone() as Expression;
      result.LeftSide = new ElementReferenceExpression(initialized.Name);
      return result;
    }
    /// <summary>
    /// Builds a bare declaration for the call site with the variable's type. It uses the explicit
    /// type if present, otherwise the type of a new expression, otherwise the resolved type of the
    /// initializer. Example: var list = new List&lt;int&gt;(); gives a List&lt;int&gt; list
    /// declaration.
    /// </summary>
    private static LanguageElement GetOutParamVariableDeclaration(LanguageElement originalMethod, BaseVariable var) 
    {
      if(var == null)
        return null;
      Variable result = new Variable(var.MemberType, var.Name);
      TypeReferenceExpression typeRefExpr = var.MemberTypeReference;
      if(typeRefExpr != null) {
        typeRefExpr = var.MemberTypeReference.Clone() as TypeReferenceExpression;
      }
      else 
      {
        InitializedValue init = var as InitializedValue;
        if(init != null && init.Expression != null) 
        {
          Expression clonedExpr = init.Expression.Clone() as Expression;
          ObjectCreationExpression objCreation = clonedExpr as ObjectCreationExpression;
          if(objCreation != null) 
          {
            typeRefExpr = objCreation.ObjectType;
          } 
          else 
          {
            // The cloned initializer is parented to the original method so that names inside it
            // resolve in the original scope.
            if(originalMethod != null)
              clonedExpr.SetParent(originalMethod);
            IElement elemType = ParserServices.SourceTreeResolver.ResolveExpression(clonedExpr);
            if(elemType != null)
              typeRefExpr = SourceModelUtils.CreateTypeReferenceExpression(elemType);
          }
        }
      }
      result.MemberTypeReference = typeRefExpr;
      return result;
    }
    /// <summary>
    /// Clones the block's method and rebuilds its body from clones of the original nodes. A
    /// single-expression body becomes return expr; and the method's return type comes from that
    /// expression. An iterator takes its return type from the parent member. Locals that shadow out
    /// parameters become assignments, and their declarations are collected. With changeCallingSide
    /// true, those declarations are placed before the call site in a new element list that replaces
    /// the block's CallingSide.
    /// </summary>
    private Method ConvertOriginalBlockMethodAndNodes(ConsolidationDeclaration consolidatedDeclaration, 
      DuplicateCodeBlock resultBlock, bool changeCallingSide)
    {
      Method clonedBlockMethod = resultBlock.OriginalBlockMethod.Clone() as Method;
      // Parented to the original method's parent, so that the clone sits in the same scope as the
      // original.
      clonedBlockMethod.SetParent(resultBlock.OriginalBlockMethod.Parent as LanguageElement);
      LanguageElement callingSide = resultBlock.CallingSide;
      LanguageElementCollection parameters = clonedBlockMethod.Parameters;
      LanguageElementCollection additionalDeclarations = new LanguageElementCollection();
      LanguageElementCollection originalNodes = new LanguageElementCollection();
      originalNodes.AddRange(clonedBlockMethod.Nodes);
      // The nodes are copied out and removed so that each one can be transformed and added back in
      // order.
      clonedBlockMethod.RemoveAllNodes();

      bool isExpression = (originalNodes.Count == 1 && originalNodes[0] is Expression);
      if(isExpression) 
      {
        consolidatedDeclaration.IsExpression = isExpression;
        // The return type is taken from the original expression, not the clone, so that resolution
        // happens in the original tree.
        SetDeclarationMethodType(clonedBlockMethod, resultBlock.OriginalBlockMethod.CodeChildren[0] as Expression);
      }
      // For iterators, the parent member's type overrides any type set from an expression above.
      if(consolidatedDeclaration.HasYieldStatements) {
        IHasType parentWithType = resultBlock.OriginalParent as IHasType;
        if(parentWithType != null)
          SetDeclarationMethodType(clonedBlockMethod, parentWithType.Type);
      }
      foreach(LanguageElement node in originalNodes) 
      {
        LanguageElement clonedNode = node.Clone() as LanguageElement;
        if(clonedNode != null) 
        {
          if(clonedNode is BaseVariable && HasOutParameterDeclaration(clonedNode.Name, parameters)) {
            BaseVariable variable = clonedNode as BaseVariable;
            clonedNode = ConvertVariableToAssignment(variable);
            LanguageElement varDeclaration = GetOutParamVariableDeclaration(resultBlock.OriginalBlockMethod as LanguageElement, variable);
            if(varDeclaration != null)
              additionalDeclarations.Add(varDeclaration);
          }
          if(clonedNode == null) continue;
          if(isExpression) 
          {
            Return returnStmt = new Return((clonedNode as Expression));
            clonedBlockMethod.AddNode(returnStmt);
          } 
          else 
          {
            clonedBlockMethod.AddNode(clonedNode);
          }
        }
      }
      // The calling side is changed only for matched blocks, not when building the declaration
      // itself.
      if(changeCallingSide && additionalDeclarations.Count > 0)
      {
        ElementList newCallingSide = new ElementList(additionalDeclarations);
        newCallingSide.AddNode(callingSide);
        resultBlock.CallingSide = newCallingSide;
      }
      return clonedBlockMethod;
    }
    /// <summary>
    /// Sets the method's return type and makes it a function. A type reference expression is cloned
    /// as it is. Any other expression is resolved, and an unresolved one falls back to
    /// System.Object. Built-in types, or cases without a type reference, are written with the
    /// language's simple name, e.g. System.Int32 becomes int in C#; other types keep the full
    /// reference.
    /// </summary>
    private void SetDeclarationMethodType(Method targetMethod, IExpression expression) 
    {
      string returnType = null;
      TypeReferenceExpression typeRef = null;
      if(expression is ITypeReferenceExpression)
        typeRef = ((IElement)expression).Clone() as TypeReferenceExpression;
      else {
        IElement type = expression.Resolve(ParserServices.SourceTreeResolver);
        if(type != null) 
        {
          typeRef = SourceModelUtils.CreateTypeReferenceExpression(type, true);
          returnType = ParserServices.LanguageService.GenerateExpressionCode(typeRef);
        } 
        else {
          returnType = "System.Object";
        }
      }
      if((ParserServices.LanguageService.IsBuiltInType(returnType) || (typeRef == null)))
      {
        returnType = ParserServices.LanguageService.GetSimpleTypeName(returnType);
        targetMethod.SetMemberTypeReference(new TypeReferenceExpression(returnType));
      }
      else
        targetMethod.SetMemberTypeReference(typeRef);
      targetMethod.MethodType = MethodTypeEnum.Function;
    }
    /// <summary>
    /// Returns a clone of the generic parameter list of the block's parent type, or null when that
    /// type is not a generic type declaration in source.
    /// </summary>
    private GenericModifier GetGenericModifierForAncestor(IElement originalParent) 
    {
      if(originalParent == null)
        return null;
      ITypeElement originalTypeElement = (originalParent is ITypeElement) ? originalParent as ITypeElement : originalParent.ParentType;
      if(originalTypeElement == null) 
        return null;
      TypeDeclaration originalTypeDeclaration = originalTypeElement.ToLanguageElement() as TypeDeclaration;
      if(originalTypeDeclaration == null)
        return null;
      GenericModifier genericModifier = originalTypeDeclaration.GenericModifier;
      if(genericModifier == null)
        return null;
      return genericModifier.Clone() as GenericModifier;
    }
    /// <summary>
    /// Offers the existing whole-method duplicate as a target only when the declaration allows it,
    /// its method has a project, every calling side can reach it by visibility, and its parameters
    /// accept the declaration's parameter types.
    /// </summary>
    private void AddAdditionalAvailablePositions(ConsolidationResult result)
    {
      if(!result.Declaration.CanUseExistingDeclaration)
        return;
      IProjectElement existingDeclarationProject = result.Declaration.ExistingDeclaration.Project;
      if(existingDeclarationProject == null)
        return;
      if(!DeclarationCanBeCaReferencedByCallingSide(result))
        return;
      if(!DeclarationCanBeReferencedByCallingSideByParameters(result))
        return;
      string projectName = existingDeclarationProject.Name;
      string typeName = result.Declaration.ExistingDeclaration.GetParentTypeDeclaration().Name;
      ConsolidationPosition existingDeclarationPosition = 
        new ConsolidationPosition(ConsolidatedDeclarationPosition.ExistingMethod, 
        ConsolidatedDeclarationProjectPosition.ExistingProject, typeName, projectName);
      existingDeclarationPosition.ProjectPath = existingDeclarationProject.FilePath;
      result.AvailablePositions.Add(existingDeclarationPosition);
    }
    private bool DeclarationCanBeReferencedByCallingSideByParameters(ConsolidationResult result)
    {
      // Can't consolidate on methods with Type Parameters  for now:
      if(result.Declaration.MethodDeclarationTypeParameters.Count > 0)
        return false;

      // If either side is not a member with parameters, the parameter check has nothing to compare
      // and passes.
      MemberWithParameters methodDeclaration = result.Declaration.Declaration as MemberWithParameters;
      MemberWithParameters existingMethodDeclaration = result.Declaration.ExistingDeclaration as MemberWithParameters;
      if(methodDeclaration == null || existingMethodDeclaration == null)
        return true;
      int existingParametersCount = existingMethodDeclaration.ParameterCount;
      // The declaration must have at least as many parameters as the existing method. Each of the
      // existing method's parameters must then have a counterpart whose source type is, or derives
      // from, the existing parameter's type; unresolvable types reject.
      if(methodDeclaration.ParameterCount < existingParametersCount)
        return false;
      for(int i = 0; i < existingParametersCount; i++) {
        Param param1 = methodDeclaration.Parameters[i] as Param;
        Param param2 = existingMethodDeclaration.Parameters[i] as Param;

        if(param1 == null || param1.MemberTypeReference == null || param2 == null || existingMethodDeclaration.MemberTypeReference == null)
          return false;

        TypeDeclaration type1 = param1.MemberTypeReference.GetDeclaration() as TypeDeclaration;
        TypeDeclaration type2 = param2.MemberTypeReference.GetDeclaration() as TypeDeclaration;
        if(type1 == null || type2 == null)
          return false;
        if(!type1.Is(type2))
          return false;
      }

      return true;
    }
    /// <summary>
    /// Looks for a parameterless constructor among those declared on the type, or falls back to the
    /// implicit default constructor when none are declared.
    /// </summary>
    private IMemberElement FindDefaultConstructor(ITypeElement type, ISourceTreeResolver resolver) 
    {
      if(type == null) return null;
      IElementCollection constructors = LiteModelUtils.GetConstructorsFromType(resolver, type);
      if(constructors == null || constructors.Count <= 0) {
        IElement constructor = LiteModelUtils.GetDefaultConstructor(resolver, type);
        if(constructor == null) return null;
        constructors = new IElementCollection();
        constructors.Add(constructor);
      }
      foreach(IElement constructor in constructors) {
        IMethodElement cons = constructor as IMethodElement;
        if(cons != null && (cons.Parameters == null || cons.Parameters.Count <= 0))
          return cons;
      }
      return null;
    }
    /// <summary>
    /// None means no parameterless constructor was found, which makes
    /// DeclarationCanBeCaReferencedByCallingSide reject the existing method.
    /// </summary>
    private MemberVisibility GetDefaultConstructorVisibility(ITypeElement type, ISourceTreeResolver resolver) 
    {
      if(type == null) return MemberVisibility.None;
      IMemberElement constructor = FindDefaultConstructor(type, resolver);
      if(constructor == null) return MemberVisibility.None;
      return constructor.Visibility;
    }
    /// <summary>
    /// Compares how visible the existing method's entry point is with the widest access any calling
    /// site needs. A static method's own visibility counts; for an instance method, the
    /// parameterless constructor's visibility counts. A calling side needs private in the same
    /// type, internal in the same project (matched by name), protected in a derived type, and
    /// public otherwise. The largest need is kept using MemberVisibility order.
    /// </summary>
    private bool DeclarationCanBeCaReferencedByCallingSide(ConsolidationResult result)
    {
      IMemberElement existingMethod = result.Declaration.ExistingDeclaration as IMemberElement;
      if(existingMethod == null)
        return false;
      ITypeElement existingMethodTypeElement = existingMethod.ParentType;
      if(existingMethodTypeElement == null)
        return false;

      MemberVisibility existingMethodTypeVisibility = MemberVisibility.None;
      ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
      if(existingMethod.IsStatic) {
        existingMethodTypeVisibility = existingMethod.Visibility;
      }
      else {
        existingMethodTypeVisibility = GetDefaultConstructorVisibility(existingMethodTypeElement, resolver);
      }
      if(existingMethodTypeVisibility == MemberVisibility.None) 
        return false;

      IProjectElement existingMethodProject = existingMethod.Project;
      if(existingMethodProject == null)
        return false;
      List<ConsolidationCallingSide> callingSides = result.CallingSides;
      if(callingSides == null || callingSides.Count <= 0)
        return false;

      MemberVisibility maxReferencedScope = MemberVisibility.Private;

      foreach(ConsolidationCallingSide callingSide in callingSides)
      {
        ITypeElement currentMethodTypeElement = callingSide.ParentType;
        if(currentMethodTypeElement == null)
          return false;
        IProjectElement existingMethodContainerProject = callingSide.ParentType.Project;
        if(existingMethodContainerProject == null)
          return false;

        bool isDerivedOrSameTypeAsSource = TypeComparer.TypesAreEqual(resolver, currentMethodTypeElement, existingMethodTypeElement);
        if(isDerivedOrSameTypeAsSource) {
          if(maxReferencedScope < MemberVisibility.Private)
            maxReferencedScope = MemberVisibility.Private;
          continue;
        }
        bool isFromSameProject = existingMethodContainerProject.Name == existingMethodProject.Name;
        if(isFromSameProject) {
          if(maxReferencedScope < MemberVisibility.Internal)
            maxReferencedScope = MemberVisibility.Internal;
          continue;
        }
        bool isSubTypeOfSource = TypeComparer.TypeIsDerivedFrom(resolver, currentMethodTypeElement, existingMethodTypeElement);
        if(isSubTypeOfSource) 
        {
          if(maxReferencedScope < MemberVisibility.Protected)
            maxReferencedScope = MemberVisibility.Protected;
          continue;
        }
        // A site that is unrelated by type and lies in another project needs public access, the
        // widest level.
        maxReferencedScope = MemberVisibility.Public;
      }
      return (existingMethodTypeVisibility >= maxReferencedScope);
    }
    /// <summary>
    /// Walks positions backwards so that removals do not disturb unvisited indices. Positions in
    /// referenced or unreferenced projects are dropped when they would create a circular reference.
    /// Current-project positions are checked against the declaration's project references. If this
    /// empties a list that was non-empty, consolidation becomes unavailable, with a reason that
    /// depends on dependencies.
    /// </summary>
    private void VerifyAvailablePositions(ConsolidationResult result, bool hasDependencies)
    {
      List<ConsolidationPosition> positions = result.AvailablePositions;
      if(positions == null)
        return;
      int oldPositionsCount = positions.Count;
      for(int i = positions.Count - 1; i >= 0; i--)
      {
        ConsolidationPosition pos = positions[i];
        if(pos.ProjectPos == ConsolidatedDeclarationProjectPosition.ReferencedProject ||
          pos.ProjectPos == ConsolidatedDeclarationProjectPosition.UnreferencedProject) {
            if(WillIntroduceCircularReference(pos.ProjectPath, result))
              positions.RemoveAt(i);
            continue;
        }
        if(pos.ProjectPos == ConsolidatedDeclarationProjectPosition.CurrentProject && result.Declaration.ProjectReferences.Count > 0) {
          foreach(string sourceProject in result.SourceProjects) {
            foreach(string projectReference in result.Declaration.ProjectReferences) {
              if(sourceProject == projectReference) {
                positions.RemoveAt(i);
                continue;
              }
            }
          }
        }
      }
      // An initially empty list is left alone; only emptying by this pruning marks the result
      // unavailable.
      if(positions.Count == 0 && oldPositionsCount != 0) {
        if(hasDependencies)
          result.UnavailableReason = ConsolidationUnavailableReason.DependentMembers;
        else
          result.UnavailableReason = ConsolidationUnavailableReason.CircularReferencesResult;
        result.CanApply = false;
      }
    }
    /// <summary>
    /// True as soon as any calling side comes from a static member.
    /// </summary>
    private bool HasStaticCallingSide(IEnumerable<ConsolidationCallingSide> callingSides) 
    {
      foreach(ConsolidationCallingSide callingSide in callingSides) {
        if(callingSide.IsStaticSource)
          return true;
      }
      return false;
    }
    /// <summary>
    /// Prepends one assignment per out parameter that is not definitely set before the first
    /// return, placed at the start of the body. Each value comes from the default value generator
    /// for the parameter's type.
    /// </summary>
    private void InitializeOutParametersIfRequired(ConsolidationDeclaration consolidationDeclaration)
    {
      Method methodDeclaration = consolidationDeclaration.GetMethodDeclaration();
      if(methodDeclaration == null)
        return;
      List<Param> notInitedOutParams = GetNotInitializedOutParameters(methodDeclaration);
      LanguageElementCollection initializationCollection = new LanguageElementCollection();
      foreach(Param item in notInitedOutParams) 
      {
        Assignment assignment = new Assignment();
        assignment.LeftSide = new ElementReferenceExpression(item.Name);
        assignment.Expression = new SnippetExpression(DefaultValueGenerator.GenerateDefaultValueForType(item.MemberTypeReference));
        initializationCollection.Add(assignment);
      }
      methodDeclaration.InsertNodes(0, initializationCollection);
    }
    /// <summary>
    /// Reports an out parameter when it has no references, when a scanned reference lies after the
    /// first return, or when no assignment to it is found among the references or by
    /// AssignmentToParameterExist. References are scanned in order until one lies after the return
    /// or is the left side of an assignment.
    /// </summary>
    private static List<Param> GetNotInitializedOutParameters(Method methodDeclaration)
    {
      List<Param> resultList = new List<Param>();
      if(methodDeclaration == null)
        return resultList;

      // The first Return found this way is the boundary for every parameter; with no return,
      // position is not checked.
      LanguageElement firstReturnStatement = methodDeclaration.FindChildByElementType(LanguageElementType.Return);

      foreach(Param param in methodDeclaration.Parameters) 
      {
        if(param.IsOutParam)
        {
          IElementCollection references = param.FindAllReferences(methodDeclaration);
          if(references == null || references.Count == 0) {
            resultList.Add(param);
            continue;
          }
          bool referencedBeforeFirstReturn = true;
          bool referencedInAssignment = false;
          foreach(IElement reference in references) 
          {
            if(firstReturnStatement != null) 
            {
              TextRange referenceRange = reference.FirstNameRange;
              if(referenceRange.ToSourceRange().Start > firstReturnStatement.Range.Start) 
              {
                referencedBeforeFirstReturn = false;
                break;
              }
            }

            IAssignmentStatement assignmentStmtParent = reference.Parent as IAssignmentStatement;
            if(assignmentStmtParent != null && assignmentStmtParent.LeftSide == reference) {
              referencedInAssignment = true;
              break;
            }

            IAssignmentExpression assignmentExprParent = reference.Parent as IAssignmentExpression;
            if(assignmentExprParent != null && assignmentExprParent.LeftSide == reference) {
              referencedInAssignment = true;
              break;
            }

          }
          if(AssignmentToParameterExist(methodDeclaration.Nodes, param.Name, firstReturnStatement))
            referencedInAssignment = true;
          if(!referencedInAssignment || !referencedBeforeFirstReturn)
            resultList.Add(param);
        }
      }
      return resultList;
    }
    /// <summary>
    /// Looks for an Assignment whose left side has the given name; a match counts only if it starts
    /// before the first return, or always when there is none. A non-assignment node is searched
    /// through its children recursively, and the result of that search is returned directly.
    /// </summary>
    private static bool AssignmentToParameterExist(NodeList nodeList, string paramName, LanguageElement firstReturnStatement) {
      foreach(LanguageElement node in nodeList)
      {
        Assignment assignmentNode = node as Assignment;
        if(assignmentNode != null) {
          if(assignmentNode.LeftSide.Name != paramName)
            continue;
          if(firstReturnStatement != null)
            return assignmentNode.Range.Start < firstReturnStatement.Range.Start;
          else
            return true;
        }
        else return AssignmentToParameterExist(node.Nodes, paramName, firstReturnStatement);
      }
      return false;
    }
    #region Properties
    /// <summary>
    /// Lazily replaces a null options field with defaults, so readers of this property never see
    /// null.
    /// </summary>
    public ConsolidationOptions Options 
    {
      get 
      {
        if(_Options == null) 
          _Options = new ConsolidationOptions();
        return _Options;
      }
    }
    /// <summary>
    /// Static, so the fixed backslash-separated path string can be read without an engine instance.
    /// </summary>
    public static string StorageFullName 
    {
      get { return @"Editor\Code Analysis\Code Consolidation"; }
    }
    #endregion
  }
}
