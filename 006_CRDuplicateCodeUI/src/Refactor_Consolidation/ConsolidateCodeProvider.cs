/*
 * Decides whether a duplicate-code issue can be consolidated and, if it can, builds the menu of
 * places where the shared code may go. CheckAvailability drives the whole path. It turns each
 * duplicate in the issue's cluster into a DuplicateCodeBlock through CollectNodes and
 * IsSolidBlock, then finds the block that lies under the issue's range and runs
 * ConsolidationEngine on all the blocks. Only when the engine's result can be applied does it fill
 * submenus from three sources: engine-proposed positions, most-recently-used classes from options,
 * and projects from options. Each submenu item carries its ConsolidationPosition in Tag.
 */
using System;
using System.Collections.Generic;
using CR_DuplicateCodeUI.Consolidation;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;
using DevExpress.Refactor.Core;

namespace Refactor_Consolidation {
  public class ConsolidateCodeProvider {
    #region Node parsing functions
    /// <summary>
    /// Depth-first search that returns the first enclosing statement or variable found for any
    /// non-null element in children. When an element has no such parent, the search descends into
    /// that element's own children. Returns null when children is null or nothing in the subtree
    /// qualifies.
    /// </summary>
    LanguageElement GetParent(NodeList children) {
      if(children == null)
        return null;
      foreach(IElement item in children) {
        if(item == null)
          continue;
        IElement nextElement = item.ToLanguageElement();
        if(nextElement == null)
          continue;
        LanguageElement parent = nextElement.GetParentStatementOrVariable() as LanguageElement;
        if(parent == null)
          parent = GetParent(nextElement.Children);
        if(parent != null)
          return parent;
      }
      return null;
    }
    void AddNodesOfElement(LanguageElementCollection resultCollection, LanguageElement element, params LanguageElementType[] skipTypes) {
      resultCollection.AddNodesOfElement(element, skipTypes);
    }
    /// <summary>
    /// Resolves each duplicate item to a language element, falling back to GetParent over the
    /// item's children, and appends it to resultCollection; items that resolve to nothing are
    /// skipped. Returns false with ContainsMultipleStatements when the last item's next sibling
    /// completes it, or when a lone item completes its predecessor. A null parentCollection also
    /// returns false, with reason None.
    /// </summary>
    bool CollectNodes(IEnumerable<IElement> parentCollection, LanguageElementCollection resultCollection, out ConsolidationUnavailableReason unavailableReason) {
      unavailableReason = ConsolidationUnavailableReason.None;
      if(parentCollection == null)
        return false;
      if(resultCollection == null)
        resultCollection = new LanguageElementCollection();
      // Copied into a list so the loop can index items and compare the position against Count.
      List<IElement> children = new List<IElement>(parentCollection);
      for(int i = 0; i < children.Count; i++) {
        IElement item = children[i];
        LanguageElement foundChild = item.ToLanguageElement();
        if(foundChild == null)
          foundChild = GetParent(item.Children);
        if(foundChild != null) {
          if(foundChild.NextSibling != null && foundChild.NextSibling.CompletesPrevious || (foundChild.CompletesPrevious && children.Count == 1)) {
            if(i == (children.Count - 1)) {
              unavailableReason = ConsolidationUnavailableReason.ContainsMultipleStatements;
              return false;
            }
          }
          // With exactly one item, a Case is replaced by its child nodes minus any default
          // section, and an Accessor by all its child nodes; the method returns at once since no
          // other items remain.
          if(children.Count == 1) {
            if(foundChild is Case) {
              AddNodesOfElement(resultCollection, foundChild, LanguageElementType.DefaultSection);
              return true;
            }
            if(foundChild is Accessor) {
              AddNodesOfElement(resultCollection, foundChild);
              return true;
            }
          }
          resultCollection.Add(foundChild);
        }
      }
      return true;
    }
    /// <summary>
    /// True when nodes sit at consecutive indexes of the parent's node list, in order, starting at
    /// firstNode's index. For example, if firstNode is at index 2, the nodes must be at 2, 3, 4. A
    /// missing parent or node list gives false. firstNode is passed as nodes[0], so its own index
    /// is checked first.
    /// </summary>
    bool IsSolidBlock(LanguageElement firstNode, LanguageElementCollection nodes) {
      LanguageElement parent = firstNode.Parent;
      if(parent == null)
        return false;
      NodeList parentNodes = parent.Nodes;
      if(parentNodes == null)
        return false;
      int parentIndex = parentNodes.IndexOf(firstNode);
      foreach(LanguageElement element in nodes) {
        if(parentNodes.IndexOf(element) != parentIndex)
          return false;
        parentIndex++;
      }
      return true;
    }
    /// <summary>
    /// Builds one block per duplicate and returns null as soon as any duplicate fails, so a single
    /// bad duplicate makes the whole issue unavailable. The reason from the failing step is left in
    /// unavailableReason. It stays None when the issue data is not a cluster or a duplicate yields
    /// no nodes.
    /// </summary>
    List<DuplicateCodeBlock> GetDuplicateCodeBlocks(CodeIssue duplicateCodeIssue, out ConsolidationUnavailableReason unavailableReason) {
      unavailableReason = ConsolidationUnavailableReason.None;
      DuplicateCodeCluster codeCluster = duplicateCodeIssue.Data as DuplicateCodeCluster;
      if(codeCluster == null)
        return null;
	  List<DuplicateCodeBlock> result = new List<DuplicateCodeBlock>();
	  foreach(DuplicateCodeItem item in codeCluster.Duplicates) {
        LanguageElementCollection nodes = new LanguageElementCollection();
        if (!CollectNodes(item.Nodes, nodes, out unavailableReason))
          return null;
        if(nodes.Count == 0)
          return null;
        DuplicateCodeBlock block;
        var firstNode = nodes[0];
        // A lone member that is not a variable, such as a method, contributes its body nodes
        // rather than its declaration, and those are not checked for contiguity.
        if (nodes.Count == 1 && firstNode is Member && !(firstNode is BaseVariable)) {
          LanguageElementCollection firstMemberNodes = new LanguageElementCollection();
          firstMemberNodes.AddRange(((Member)nodes[0]).Nodes);
          block = DuplicateCodeBlock.FromNodes(firstMemberNodes);
        } else {
          // Any other node set must be consecutive siblings of one parent, or CodeBlockIsNotSolid
          // is reported.
          if (!IsSolidBlock(firstNode, nodes)) {
            unavailableReason = ConsolidationUnavailableReason.CodeBlockIsNotSolid;
            return null;
          }
          block = DuplicateCodeBlock.FromNodes(nodes);
        }
        // A null block is dropped without failing, so the list can hold fewer blocks than the
        // cluster has duplicates.
        if (block != null)
          result.Add(block);
      }

      return result;
    }
    /// <summary>
    /// Returns the index of the first block that LocationMatches against the issue, or -1 when none
    /// does, including for an empty sequence.
    /// </summary>
    int GetSelectedBlockIndex(IEnumerable<DuplicateCodeBlock> duplicateBlocks, SourceRange issueRange, SourceFile issueFile) {
      List<DuplicateCodeBlock> blocks = new List<DuplicateCodeBlock>(duplicateBlocks);
      if(blocks.Count == 0)
        return -1;
      for(int i = 0; i < blocks.Count; i++) {
        ISourceFile blockFile = blocks[i].OriginalBlockMethod.FirstFile;
        if(LocationMatches(issueRange, issueFile, blockFile, blocks[i]))
          return i;
      }
      return -1;
    }
    /// <summary>
    /// Requires the block's file to have the issue file's name, compared case-insensitively, and
    /// its original range to intersect the issue range.
    /// </summary>
    static bool LocationMatches(SourceRange issueRange, SourceFile issueFile, ISourceFile sourceFile, DuplicateCodeBlock block) {
      return sourceFile != null && string.Compare(issueFile.Name, sourceFile.Name, true) == 0 && issueRange.IntersectsWith(block.OriginalRange);
    }
    #endregion
    #region Available positions functions
    /// <summary>
    /// Yields an empty string rather than null when the file or its project is missing;
    /// GetProjectPosition then reports no position.
    /// </summary>
    string GetActiveProjectName(SourceFile fileNode) {
      if(fileNode == null)
        return string.Empty;
      var fileProject = fileNode.Project;
      if(fileProject == null)
        return string.Empty;
      return fileProject.Name;
    }
    string GetUniqueTypeName(string projectName, string typeName, string namespaceName) {
      ProjectElement project = Helper.GetProjectElementByName(projectName);
      string shortTypeName = project.GetShortTypeName(Helper.RemoveMultiLink(typeName));
      string finalShortTypeName = shortTypeName;
      var fullTypeName = project.GetTypeFullName(namespaceName, finalShortTypeName);
      var existingTypeDeclaration = Helper.FindClassDeclarationInProject(projectName, fullTypeName);
      const int maxIndex = 100;
      for(int index = 1; index <= maxIndex; index++) {
        if(existingTypeDeclaration == null)
          break;
        finalShortTypeName = shortTypeName + index.ToString();
        fullTypeName = project.GetTypeFullName(namespaceName, finalShortTypeName);
        existingTypeDeclaration = Helper.FindClassDeclarationInProject(projectName, fullTypeName);
      }
      return DevExpress.ZenmeRix.Constants.TextCommands.MultiLink(finalShortTypeName);
    }
    /// <summary>
    /// Gives Local when both names are equal, compared case-sensitively, and FindFromSolution
    /// otherwise. Returns false with None when either name is null or empty, and the caller then
    /// skips that class.
    /// </summary>
    bool GetProjectPosition(string targetProjectName, string activeProjectName, out ConsolidatedDeclarationProjectPosition projectPos) {
      projectPos = ConsolidatedDeclarationProjectPosition.None;
      if(string.IsNullOrEmpty(targetProjectName) || string.IsNullOrEmpty(activeProjectName))
        return false;
      if(targetProjectName == activeProjectName) {
        projectPos = ConsolidatedDeclarationProjectPosition.Local;
      } else {
        projectPos = ConsolidatedDeclarationProjectPosition.FindFromSolution;
      }
      return true;
    }
    /// <summary>
    /// Adjusts each engine-proposed position in place, then adds it as a submenu item whose Tag is
    /// the position.
    /// </summary>
    void AddAvailablePositionsSubMenus(SourceFile fileNode, ConsolidateCodeAvailabilityCheckResult result) {
      ConsolidationFileChangeResult consolidationResult = result.ConsolidationResult;
      SolutionElement solutionElement = fileNode.Solution as SolutionElement;
      foreach(ConsolidationPosition position in consolidationResult.AvailablePositions) {
        string activeNamespace;
        bool checkHasOne;
        // A new part-file position is kept only if the existing declaration is a method that every
        // calling side has the visibility to call.
        if(position.DeclarationPos == ConsolidatedDeclarationPosition.NewPartFile) {
          Method method = (consolidationResult.Declaration.ExistingDeclaration as Method);
          if(method == null)
            continue;
          bool canUse = true;
          foreach(ConsolidationCallingSide callingSide in consolidationResult.CallingSides) {
            if(!callingSide.HasValidVisibilityToCall(method)) {
              canUse = false;
              break;
            }
          }
          if(!canUse)
            continue;
        }
        // This runs before the FindFromSolution check, so a None position stays None and is
        // excluded from the type-name uniqueness step below.
        if(position.ProjectPos == ConsolidatedDeclarationProjectPosition.None)
          position.ProjectName = solutionElement.GetUniqueProjectName(position.ProjectName);
        if(position.ProjectPos == ConsolidatedDeclarationProjectPosition.FindFromSolution && position.ProjectName == this.GetActiveProjectName(fileNode))
          position.ProjectPos = ConsolidatedDeclarationProjectPosition.Local;
        activeNamespace = consolidationResult.Declaration.NamespaceName;
        position.NamespaceName = activeNamespace;
        checkHasOne = position.DeclarationPos == ConsolidatedDeclarationPosition.NewTypeInNewFile;
        // Only new-type positions tied to a project get a unique type name. Positions in a
        // non-local project that the solution lacks are dropped entirely.
        if((position.DeclarationPos == ConsolidatedDeclarationPosition.NewTypeInSpecificFile || checkHasOne) && position.ProjectPos != ConsolidatedDeclarationProjectPosition.None) {
          string projectName = position.ProjectName;
          if(position.ProjectPos != ConsolidatedDeclarationProjectPosition.Local) {
            if(!solutionElement.ContainsProject(position.ProjectPath))
              continue;
          }
          position.TypeName = Helper.GetUniqueTypeName(projectName, position.TypeName, activeNamespace);
		  // AncestorName is written back to the shared Declaration, so later positions in this
		  // loop start from the already-uniquified name.
		  if (checkHasOne && consolidationResult.Declaration.CanCreateNewBaseClass) {
			  string ancestorName = consolidationResult.Declaration.AncestorName;
			  string resultAncestorName = Helper.GetUniqueTypeName(projectName, ancestorName, activeNamespace);
			  consolidationResult.Declaration.AncestorName = resultAncestorName;
		  }
        }
        SubMenuItem menuItem = result.AddSubMenuItem(position.Name);
        menuItem.Tag = position;
      }
    }
    /// <summary>
    /// Offers each enabled most-recently-used class from options as an ExistingType target. Nothing
    /// is offered when the result has ancestor or member dependencies.
    /// </summary>
    void AddExistingClassesSubMenus(IElement activeElement, SourceFile fileNode, ConsolidateCodeAvailabilityCheckResult result, IConsolidateCodeProviderOptions options) {
      SolutionElement solutionElement = fileNode.Solution as SolutionElement;
      ConsolidationFileChangeResult consolidationResult = result.ConsolidationResult;
      if(consolidationResult.HasAncestorDependencies)
        return;
      if(consolidationResult.HasMemberDependencies())
        return;
      ITypeElement parentType = activeElement != null ? activeElement.ParentType : null;
      Dictionary<string, bool> classList = options.GetMRUClasses();
      if(classList == null)
        return;
      foreach(KeyValuePair<string, bool> classItem in classList) {
        if(!classItem.Value)
          continue;
        string targetClassName;
        string targetProjectPath;
        options.GetProjectPathAndClassName(classItem.Key, out targetProjectPath, out targetClassName);
        if(!solutionElement.ContainsProject(targetProjectPath))
          continue;
        ProjectElement projectItem = solutionElement.GetProjectElement(targetProjectPath);
        if(projectItem == null)
          continue;
        ITypeElement foundType = Helper.FindTypeElementInProject(projectItem, targetClassName);
        // Classes that come from referenced assemblies or have no parent namespace are skipped;
        // the position needs a namespace name.
        if(foundType == null || foundType.InReferencedAssembly || foundType.ParentNamespace == null)
          continue;
        // Skips a class that the active element's containing type already Is, matched by full
        // name.
        if(parentType != null && parentType.Is(foundType.FullName))
          continue;
        // Skips the class when its project is unknown or when targeting its project would
        // introduce a circular project reference.
        if(foundType.Project == null || ConsolidationEngine.WillIntroduceCircularReference(targetProjectPath, consolidationResult.SourceResult))
          continue;
        string foundProjectName = foundType.Project.Name;
        string activeProjectName = this.GetActiveProjectName(fileNode);
        ConsolidatedDeclarationProjectPosition projectPos;
        if(!this.GetProjectPosition(foundProjectName, activeProjectName, out projectPos))
          continue;
        ConsolidationPosition position = new ConsolidationPosition(ConsolidatedDeclarationPosition.ExistingType, projectPos, targetClassName, foundProjectName);
        position.ProjectPath = projectItem.FilePath;
        position.NamespaceName = foundType.ParentNamespace.FullName;
        SubMenuItem menuItem = result.AddSubMenuItem(position.Name);
        menuItem.Tag = position;
      }
    }
    /// <summary>
    /// Offers a new helper class in each enabled project from options, under the same dependency
    /// gates as the most-recently-used classes. Projects already covered by an engine position,
    /// absent from the solution, or creating a circular reference are skipped.
    /// </summary>
    void AddExistingProjectsFromOptionsSubMenus(SourceFile fileNode, ConsolidateCodeAvailabilityCheckResult result, IConsolidateCodeProviderOptions options) {
      SolutionElement solutionElement = fileNode.Solution as SolutionElement;
      ConsolidationFileChangeResult consolidationResult = result.ConsolidationResult;
      if(consolidationResult.HasAncestorDependencies)
        return;
      if(consolidationResult.HasMemberDependencies())
        return;
      string className = Helper.RemoveMultiLink(consolidationResult.Declaration.TypeName);
      // The suffix is added only when missing: Foo becomes FooHelper, while FooHelper stays as it
      // is; the name is then made unique in that project.
      if(!className.EndsWith(ConsolidateCodeUtils.STR_Helper)) {
        className += ConsolidateCodeUtils.STR_Helper;
      }
      Dictionary<string, bool> projects = options.GetProjects();
      if(projects == null)
        return;
      foreach(var project in projects) {
        if(!project.Value)
          continue;
        string projectPath = project.Key;
        if(this.AlreadyAddedSubMenuItem(consolidationResult, projectPath))
          continue;
        if(!solutionElement.ContainsProject(projectPath))
          continue;
        if(ConsolidationEngine.WillIntroduceCircularReference(projectPath, consolidationResult.SourceResult))
          continue;
        string uniqueClassName = Helper.GetUniqueTypeName(projectPath, className, consolidationResult.Declaration.NamespaceName);
        string projectName = ConsolidateCodeUtils.GetSimpleProjectName(projectPath);
        ConsolidationPosition position = new ConsolidationPosition(ConsolidatedDeclarationPosition.NewTypeInSpecificFile, ConsolidatedDeclarationProjectPosition.SpecificProject, uniqueClassName, projectName);
        position.ProjectPath = projectPath;
        position.NamespaceName = consolidationResult.Declaration.NamespaceName;
        SubMenuItem menuItem = result.AddSubMenuItem(position.Name);
        menuItem.Tag = position;
      }
    }
    /// <summary>
    /// Compares the project file name without its extension against each engine position's
    /// ProjectName, so src/Core.csproj matches a position named Core. Items added from
    /// most-recently-used classes are not consulted.
    /// </summary>
    bool AlreadyAddedSubMenuItem(ConsolidationFileChangeResult consolidationResult, string projectPath) {
      string projectName = ConsolidateCodeUtils.GetSimpleProjectName(projectPath);
      foreach(ConsolidationPosition item in consolidationResult.AvailablePositions) {
        if(item.ProjectName == projectName)
          return true;
      }
      return false;
    }
    #endregion
    /// <summary>
    /// The result starts unavailable, and each early return leaves it that way. Null inputs leave
    /// ConsolidationResult unset. Unbuildable blocks produce an empty consolidation result that
    /// carries the reason. When no block matches the issue location, the empty result gets no
    /// reason assigned.
    /// </summary>
    public ConsolidateCodeAvailabilityCheckResult CheckAvailability(CodeIssue duplicateCodeIssue, IElement activeElement, IConsolidateCodeProviderOptions options) {
      ConsolidateCodeAvailabilityCheckResult result = new ConsolidateCodeAvailabilityCheckResult();
      if(duplicateCodeIssue == null || activeElement == null)
        return result;
      ConsolidationUnavailableReason unavailableReason;
      result.DuplicateBlocks = GetDuplicateCodeBlocks(duplicateCodeIssue, out unavailableReason);
      if(result.DuplicateBlocks == null) {
        ConsolidationResult emptyConsolidationResult = new ConsolidationResult();
        emptyConsolidationResult.UnavailableReason = unavailableReason;
        result.ConsolidationResult = new ConsolidationFileChangeResult(emptyConsolidationResult);
        return result;
      }
      SourceFile fileNode = activeElement.FirstFile as SourceFile;
      result.SelectedBlockIndex = GetSelectedBlockIndex(result.DuplicateBlocks, duplicateCodeIssue.Range, fileNode);
      if(result.SelectedBlockIndex < 0) {
        ConsolidationResult emptyConsolidationResult = new ConsolidationResult();
        result.ConsolidationResult = new ConsolidationFileChangeResult(emptyConsolidationResult);
        return result;
      }
      ConsolidationEngine engine = new ConsolidationEngine(options.EngineOptions);
      ConsolidationResult consolidationResult = engine.Consolidate(result.DuplicateBlocks, result.SelectedBlockIndex);
      ConsolidationFileChangeResult fileChangeResult = new ConsolidationFileChangeResult(consolidationResult);
      result.ConsolidationResult = fileChangeResult;
      if(!result.ConsolidationResult.CanApply)
        return result;
      // The order matters: engine positions must be added first, because AlreadyAddedSubMenuItem
      // checks against them when project options are added.
      this.AddAvailablePositionsSubMenus(fileNode, result);
      this.AddExistingClassesSubMenus(activeElement, fileNode, result, options);
      this.AddExistingProjectsFromOptionsSubMenus(fileNode, result, options);
      SubMenuItem[] menuItems = result.GetSubMenuItems();
      // Available becomes true only when the engine result can apply and at least one submenu item
      // was produced.
      if(menuItems == null || menuItems.Length == 0)
        return result;
      result.Available = true;
      return result;
    }
  }
}
