/*
 * Finds the types that directly name a given type among their ancestors, across every project of
 * the type's solution, or only in its own project when it has no solution. The first query against
 * a project scans all type symbols of that project's source model. As a side effect, when the
 * target has a name, the scan indexes each type it visits under the name of every primary and
 * secondary ancestor it lists. Later queries read that index by the target's name. Ancestor names
 * only preselect candidates, and each candidate is confirmed with DescendsFrom through the
 * resolver. A project's index lives until Clear is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.StructuralParser {
  internal class CacheDescendantsSearcher {
    #region Inner variables
    ISourceTreeResolver _Resolver;
    Dictionary<IProjectElement, Hashtable> _TypesWithAncestors = new Dictionary<IProjectElement, Hashtable>();
    #endregion
    public CacheDescendantsSearcher(ISourceTreeResolver resolver) {
      _Resolver = resolver;
    }
    #region Helpers
    int GetStringCode(string text) {
      if (text == null) return 0;
      return text.GetHashCode();
    }
    bool CompareStrings(string first, string second) {
      return first == second;
    }
    /// <summary>
    /// Returns null when the project is not a ProjectElement or has no source model or symbol
    /// table. Otherwise the project's index exists afterwards whichever branch runs, so only the
    /// first query per project pays for the full scan.
    /// </summary>
    ITypeElement[] GetDescendants(IProjectElement project, ITypeElement target) {
      ProjectElement projectElement = project as ProjectElement;
      if (target == null || projectElement == null || projectElement.SourceModel == null) return null;

      HybridObjectStorage symbolsTable = projectElement.SourceModel.ProjectSymbols;
      if (symbolsTable == null) return null;

      Hashtable typesPerAncestors;
      if (_TypesWithAncestors.TryGetValue(projectElement, out typesPerAncestors))
        return GetDescendants(typesPerAncestors, target);
      // The empty index is stored first and then filled by the scan below.
      typesPerAncestors = new Hashtable();
      _TypesWithAncestors[projectElement] = typesPerAncestors;
      return GetDescendants(symbolsTable, target, typesPerAncestors);
    }
    /// <summary>
    /// Reads the candidates listed under the target's simple name. Returns null when the name is
    /// empty or no type names it; otherwise returns the candidates DescendsFrom accepts, which may
    /// be an empty array.
    /// </summary>
    ITypeElement[] GetDescendants(Hashtable typesPerAncestor, ITypeElement target) {
      if (typesPerAncestor == null || target == null) return null;
      string targetName = target.Name;
      if (string.IsNullOrEmpty(targetName)) return null;

      object obj = typesPerAncestor[targetName];
      if (obj == null) return null;
      List<ITypeElement> list = obj as List<ITypeElement>;
      if (list == null || list.Count == 0) return null;

      List<ITypeElement> result = new List<ITypeElement>();
      foreach (ITypeElement type in list) {
        if (type.DescendsFrom(_Resolver, target))
          result.Add(type);
      }
      return result.ToArray();
    }
    /// <summary>
    /// For each ITypeElement, ContainsAncestor runs first, so the type is indexed even when it does
    /// not match; DescendsFrom is evaluated only for types that name the target directly.
    /// </summary>
    ITypeElement[] GetDescendants(HybridObjectStorage symbols, ITypeElement target, Hashtable typesPerAncestors) {
      List<ITypeElement> result = new List<ITypeElement>();

      foreach (object obj in symbols.Values) {
        if (obj is ITypeElement) {
          ITypeElement type = (ITypeElement)obj;
          if (ContainsAncestor(type, target.Name, typesPerAncestors) && type.DescendsFrom(_Resolver, target)) {
            result.Add(type);
          }
        }
      }
      return result.ToArray();
    }
    /// <summary>
    /// Compares by string equality against the primary ancestor and then each secondary one. An
    /// empty ancestor name returns false before the type is indexed.
    /// </summary>
    bool ContainsAncestor(ITypeElement target, string ancetorName, Hashtable typesPerAncestors) {
      if (target == null || String.IsNullOrEmpty(ancetorName)) return false;
      if (typesPerAncestors != null) SaveTargetInHash(target, typesPerAncestors);

      ITypeReferenceExpression primaryAncestor = target.PrimaryAncestor;
      if (primaryAncestor != null && CompareStrings(primaryAncestor.Name, ancetorName))
        return true;

      ITypeReferenceExpressionCollection secondaryAncestors = target.SecondaryAncestors;
      if (secondaryAncestors != null && secondaryAncestors.Count > 0) {
        for (int i = 0; i < secondaryAncestors.Count; i++) {
          ITypeReferenceExpression currentAncestor = secondaryAncestors[i];
          if (currentAncestor != null && CompareStrings(currentAncestor.Name, ancetorName))
            return true;
        }
      }

      return false; 
    }
    /// <summary>
    /// Files the type under every ancestor name it lists, primary first, so one scan serves later
    /// queries for any ancestor.
    /// </summary>
    void SaveTargetInHash(ITypeElement target, Hashtable typesPerAncestors) {
      if (typesPerAncestors == null || target == null)
        return;
      
      ITypeReferenceExpression primaryAncestor = target.PrimaryAncestor;
      if (primaryAncestor != null) {
        string ancestorName = primaryAncestor.Name;
        SavePerName(target, typesPerAncestors, ancestorName);
      }

      ITypeReferenceExpressionCollection secondaryAncestors = target.SecondaryAncestors;
      if (secondaryAncestors != null && secondaryAncestors.Count > 0) {
        for (int i = 0; i < secondaryAncestors.Count; i++) {
          ITypeReferenceExpression currentAncestor = secondaryAncestors[i];
          if (currentAncestor != null)
            SavePerName(target, typesPerAncestors, currentAncestor.Name);
        }
      }  
    }
    /// <summary>
    /// Creates the list on the first use of a name and skips a type already in it, so the same type
    /// is never listed twice under one name.
    /// </summary>
    void SavePerName(ITypeElement target, Hashtable typesPerAncestors, string name) {
      List<ITypeElement> list = typesPerAncestors[name] as List<ITypeElement>;
      if(list == null) {
        list = new List<ITypeElement>();
        typesPerAncestors[name] = list;
      }
      if(list.Contains(target)) return;
      list.Add(target);
    }
    #endregion

    /// <summary>
    /// Returns null for a null target. With a solution, the per-project results are concatenated in
    /// project order, and projects returning null are skipped, so the result is then never null.
    /// </summary>
    public ITypeElement[] GetDescendants(ITypeElement target) {
      if(target == null) return null;
      ISolutionElement solution = target.Solution;
      if(solution == null) return GetDescendants(target.Project, target);

      List<ITypeElement> result = new List<ITypeElement>();
      foreach(IProjectElement project in solution.Projects) {
        ITypeElement[] descendents = GetDescendants(project, target);
        if(descendents != null)
          result.AddRange(descendents);
      }
      return result.ToArray();
    }
    /// <summary>
    /// Drops every project index so that the next query rescans the source models.
    /// </summary>
    public void Clear() {
      _TypesWithAncestors.Clear();
    }
  }
}
