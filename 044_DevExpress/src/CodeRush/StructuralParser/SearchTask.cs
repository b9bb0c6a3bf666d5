/*
 * Runs one step of the cascade search: a SearchTask holds one member of one type with the flags
 * gathered so far. Execute records the member in the searcher's result and then asks the searcher
 * for the linked members, registering a task for each one. Since tasks for pairs already seen are
 * not created again, a later hit only calls AddSearchTarget. Once the task has executed,
 * AddSearchTarget also re-records the member so the new flags reach the result. TypesHash is the
 * type-to-member-to-flags map passed between the searcher's lookups.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.StructuralParser {
  using TSearchTarget = SearchTarget;
  using TDependentSearchMap = Dictionary<ITypeElement, Dictionary<IMemberElement, SearchTarget>>;

  internal class TypesHash : Dictionary<ITypeElement, Dictionary<IMemberElement, TSearchTarget>> { }
  internal class SearchTask {
    #region Inner variables
    private CascadeMemberSearcher _Searcher;
    private ITypeElement _Type;
    private IMemberElement _Member;
    private TSearchTarget _Target;
    private bool _Executed;
    #endregion

    public SearchTask(CascadeMemberSearcher searcher, ITypeElement parentType, IMemberElement member, TSearchTarget targetSet) {
      _Searcher = searcher;
      _Type = parentType;
      _Member = member;
      _Target = targetSet;
    }
    #region Helpers
    /// <summary>
    /// The searcher returns null for an existing pair and queues each new task itself, so this loop
    /// only forwards the pairs.
    /// </summary>
    void RegisterDepengingTasks() {
      TDependentSearchMap dependentMap = _Searcher.FindDependentTypesWithRelatedMembers(_Type, _Member);
      if(dependentMap == null) return;

      foreach(ITypeElement derivedType in dependentMap.Keys) {
        Dictionary<IMemberElement, TSearchTarget> membersMap = dependentMap[derivedType];
        if(membersMap == null) continue;

        foreach(KeyValuePair<IMemberElement, TSearchTarget> pair in membersMap) {
          IMemberElement member = pair.Key;
          TSearchTarget taskTarget = pair.Value;

          _Searcher.RegisterTask(derivedType, member, taskTarget);
        }
      }
    }
    void RegisterMembers() {
      _Searcher.RegisterMember(_Member, _Target);
    }
    /// <summary>
    /// Returns false for a null map and for any member of a descendant of the task's type that is
    /// not explicit; otherwise it returns true.
    /// </summary>
    bool AllDescendentsAreExplicit(Dictionary<ITypeElement, List<IMemberElement>> types) {
      if(types == null) return false;
      foreach(ITypeElement type in types.Keys) {
        if(type.DescendsFrom(_Type)) {
          List<IMemberElement> members = types[type];
          foreach(IMemberElement member in members)
            if(!member.IsExplicitInterfaceMember)
              return false;
        }
      }
      return true;
    }
    #endregion

    /// <summary>
    /// The member is recorded and _Executed set before dependents are registered, because
    /// registering them can call AddSearchTarget on this very task, and those flags must reach the
    /// result.
    /// </summary>
    public void Execute() {
      if(_Searcher == null || _Member == null) return;

      RegisterMembers();
      _Executed = true;

      RegisterDepengingTasks();
    }

    /// <summary>
    /// Before execution the flags only accumulate, and Execute records them all at once.
    /// </summary>
    public void AddSearchTarget(TSearchTarget target) {
      _Target |= target;

      if(!_Executed) return;

      _Searcher.RegisterMember(_Member, _Target);
    }

    #region Properties
    /// <summary>
    /// Compares the member's parent with the task's type by reference.
    /// </summary>
    public bool HasOwnMember {
      get {
        if(Type == null || Member == null) return false;
        return Member.Parent == Type;
      }
    }
    public ITypeElement Type {
      get { return _Type; }
    }
    public IMemberElement Member {
      get { return _Member; }
    }
    public TSearchTarget TaskTarget {
      get { return _Target; }
    }
    #endregion
  }
}
