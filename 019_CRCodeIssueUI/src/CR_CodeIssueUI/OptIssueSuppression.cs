/*
 * Shows the stored code issue suppressions as a tree where nested scope nodes (solution, project,
 * directory, file) come from each suppression's scope location, and provider nodes sit under the
 * scope they apply to. When the page is prepared, the tree is cleared and refilled from the
 * plug-in's suppression engine: scope-wide entries set the flag on a scope node, and per-provider
 * entries add provider children. Clicking a node's state image toggles its flag. On commit, new
 * suppression models are rebuilt from the tree, compared with the engine's current ones to produce
 * change lists, copied into the engine's own objects, announced through an event and then saved
 * for the active solution.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.UserControls;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

namespace CR_CodeIssueUI {
  [UserLevel(UserLevel.Advanced)]
  public class OptIssueSuppression : OptionsPage {
    private ImageList ilTreeState;
    private IContainer components;
    TreeList tlIssues;
    TreeListColumn tlcScope;
    ToolTipController ttcTips;
    LabelControl lblText;
    /// <summary>
    /// Bound to the StoreCacheNearSolutionFile option: read when the page is prepared, written back
    /// on commit and reset on restore defaults.
    /// </summary>
    CheckEdit chkStroreSupressionsCacheNearSolution;

    /// <summary>
    /// Passed as the Interval of each provider tooltip built by GetSuperToolTipInfo.
    /// </summary>
    private const int IntTipInfoInterval = 300;
    /// <summary>
    /// Title text of the provider description tooltip.
    /// </summary>
    private const string StrDescription = "Description";

    #region TreeNodeTag

    /// <summary>
    /// Base for the tags on every node this page creates. Its only state is the suppression flag,
    /// which starts false and is what the save methods read back from the tree.
    /// </summary>
    public abstract class TreeNodeTag : ZenmeRixAbstactTreeListNodeTag
    {
        private bool _IsSuppressed;

        public TreeNodeTag(TreeListNode treeNode)
            : base(treeNode)
        {
        }

        /// <summary>
        /// Used by the page's ToggleSuppression(node), which then refreshes the node's state image
        /// so the change shows at once.
        /// </summary>
        public void ToggleSuppression()
        {
            IsSuppressed = !IsSuppressed;
        }

        public bool IsSuppressed
        {
            get { return _IsSuppressed; }
            set { _IsSuppressed = value; }
        }
    }

    /// <summary>
    /// Orders tags for sorting. A null tag comes before a non-null one, scope tags come before
    /// provider tags, and tags of the same kind compare by name.
    /// </summary>
    public class TreeNodeTagComparer: IComparer<TreeNodeTag>
    {
        #region CompareTags
        int CompareProviderTags(ProviderTreeNodeTag x, ProviderTreeNodeTag y)
        {
            return System.String.Compare(x.ProviderName, y.ProviderName);
        }

        /// <summary>
        /// Only a directory-versus-file pair gets precedence by kind, so a directory "Z" sorts
        /// before a file "A.cs". Every other pair of scope kinds, such as a project and a
        /// directory, compares by name alone.
        /// </summary>
        int CompareScopeTags(ScopeNodeTreeNodeTag x, ScopeNodeTreeNodeTag y)
        {
            ScopeNode xScopeNode = x.ScopeNode;
            ScopeNode yScopeNode = y.ScopeNode;
            if (xScopeNode is DirectoryScopeNode && yScopeNode is FileScopeNode)
                return -1;
            if (xScopeNode is FileScopeNode && yScopeNode is DirectoryScopeNode)
                return 1;
            return System.String.Compare(xScopeNode.Name, yScopeNode.Name);
        }
        #endregion
        #region IComparer<TreeNodeTag> Members

        /// <summary>
        /// Example: a scope tag against a provider tag returns -1. Reversed, xisScopePath is null,
        /// so the pair falls through to the final return 1.
        /// </summary>
        public int Compare(TreeNodeTag x, TreeNodeTag y)
        {
            if (x == null && y == null)
                return 0;
            if (x == null)
                return -1;
            if (y == null)
                return 1;
            ScopeNodeTreeNodeTag xisScopePath = x as ScopeNodeTreeNodeTag;
            ScopeNodeTreeNodeTag yisScopePath = y as ScopeNodeTreeNodeTag;
            if (xisScopePath != null && yisScopePath != null)
                return CompareScopeTags(xisScopePath, yisScopePath);
            ProviderTreeNodeTag xisProvider = x as ProviderTreeNodeTag;
            ProviderTreeNodeTag yisProvider = y as ProviderTreeNodeTag;
            if (xisProvider != null && yisProvider!=null)
                return CompareProviderTags(xisProvider, yisProvider);
            // Here the two tags are of different kinds. A scope tag on the left sorts first, and
            // every other mismatched pair returns 1.
            if (xisScopePath != null)
                return -1;
            return 1;
        }

        #endregion
    }

    /// <summary>
    /// Tag for one level of a scope path. The wrapped ScopeNode's kind chooses the icon, and its
    /// Name is both the display text and the key FindScopeNode matches on.
    /// </summary>
    public class ScopeNodeTreeNodeTag : TreeNodeTag {

        private ScopeNode _ScopeNode;

        public ScopeNodeTreeNodeTag(TreeListNode treeNode)
            : base(treeNode) {
        }

        /// <summary>
        /// Chooses between two shared image indices by the suppression flag. Provider tags use the
        /// same pair, so both node kinds show their state in the same way.
        /// </summary>
        public override int StateImageIndex {
            get { return IsSuppressed ? 167 : 166; }
        }

        /// <summary>
        /// Chooses the icon by scope kind. A directory's index follows the node's expanded state,
        /// and a kind not listed gets -1.
        /// </summary>
        public override int IconIndex {
            get {
                if (ScopeNode is SolutionScopeNode)
                    return 85;
                if (ScopeNode is ProjectScopeNode)
                    return 320;
                if (ScopeNode is DirectoryScopeNode)
                    return TreeNode.Expanded ? 48 : 47;
                if (ScopeNode is FileScopeNode)
                    return 260;
                return -1;
            }
        }

        public override string DisplayText {
            // A tag with no scope node yet shows empty text rather than throwing.
            get { return ScopeNode == null ? "" : ScopeNode.Name; }
        }

        public ScopeNode ScopeNode {
            get { return _ScopeNode; }
            set { _ScopeNode = value; }
        }
    }

    /// <summary>
    /// Tag for a provider leaf. ProviderName is both the shown text and the key the save step uses
    /// to group scopes per provider.
    /// </summary>
    public class ProviderTreeNodeTag : TreeNodeTag {

        private string _ProviderName;

        public ProviderTreeNodeTag(TreeListNode treeNode)
            : base(treeNode) {
        }

        /// <summary>
        /// Looks the provider up by name. GetProviderDescription turns a null result into an empty
        /// string, so a tooltip is still built for a provider that is no longer registered.
        /// </summary>
        public CodeIssueProvider GetProvider() {
            return CodeRush.Issues.Get(ProviderName);
        }

        public string GetProviderDescription() {
            CodeIssueProvider provider = GetProvider();
            if (provider == null)
                return string.Empty;
            return provider.Description;
        }

        public override int StateImageIndex
        {
            get { return IsSuppressed ? 167 : 166; }
        }

        public override string DisplayText {
            get { return ProviderName; }
        }

        public string ProviderName {
            get { return _ProviderName; }
            set { _ProviderName = value; }
        }
    }
    #endregion
    #region TreeList helpers

    /// <summary>
    /// Builds a super tooltip with a "Description" title item followed by the provider's
    /// description. The node is passed as the tooltip's object and the plain description as its
    /// text.
    /// </summary>
    ToolTipControlInfo GetSuperToolTipInfo(TreeListNode node, ProviderTreeNodeTag tag) {
        SuperToolTip sTip = new SuperToolTip();
        ToolTipTitleItem titleItem1 = sTip.Items.AddTitle(StrDescription);
        titleItem1.Images = SharedImages.Images16x16;
        titleItem1.ImageIndex = 228;
        titleItem1.ImageToTextDistance = 2;
        String description = tag.GetProviderDescription();
        sTip.Items.Add(description);
        ToolTipControlInfo info = new ToolTipControlInfo(node, description);
        info.Interval = IntTipInfoInterval;
        info.SuperTip = sTip;
        return info;
    }

    #endregion
    /// <summary>
    /// Maps a scope location string to the scope first seen with it during one diff, so the pass
    /// over new scopes can skip locations that the old pass already handled.
    /// </summary>
    class CheckedScopesDictionary : Dictionary<string, ProviderSuppressionScope> {
    }
    #region TreeList
    #region nodes
    /// <summary>
    /// Appends a one-column node whose cell value is the name. Callers attach the tag.
    /// </summary>
    TreeListNode AppendNode(TreeList treeList, string name, TreeListNode parentNode) {
      TreeListNode result = treeList.AppendNode(new string[] { name }, parentNode);
      return result;
    }

    /// <summary>
    /// The flag comes from the loaded scope entry, so a provider shows checked exactly when its
    /// suppression at that scope was stored as suppressed.
    /// </summary>
    TreeListNode AppendProviderNode(TreeList treeList, string name, TreeListNode parentNode, bool isSuppressed)
    {
        TreeListNode result = AppendNode(treeList, name, parentNode);
        ProviderTreeNodeTag tag = new ProviderTreeNodeTag(result);
        tag.ProviderName = name;
        tag.Icons = SharedImages.Images16x16;
        tag.IsSuppressed = isSuppressed;
        result.Tag = tag;
        return result;
    }

    /// <summary>
    /// The flag is left false here. For scope-wide entries, SetIsSuppressedScope sets it
    /// afterwards.
    /// </summary>
    TreeListNode AppendScopeNode(TreeList treeList, ScopeNode node, TreeListNode parentNode) {
        TreeListNode result = AppendNode(treeList, node.Name, parentNode);
        ScopeNodeTreeNodeTag tag = new ScopeNodeTreeNodeTag(result);
        tag.Icons = SharedImages.Images16x16;
        tag.ScopeNode = node;
        result.Tag = tag;
        return result;
    }

    /// <summary>
    /// Searches only the direct children, matching on ScopeNode.Name. The first match wins, so
    /// sibling paths that share a name share one node. A null collection yields null.
    /// </summary>
    TreeListNode FindScopeNode(TreeListNodes nodes, string name) {
      if (nodes == null)
        return null;
      foreach (TreeListNode node in nodes)
      {
        ScopeNodeTreeNodeTag tag = node.Tag as ScopeNodeTreeNodeTag;
        if (tag != null)
        {
          ScopeNode scopeNode = tag.ScopeNode;
          if (scopeNode != null && scopeNode.Name == name)
          {
            return node;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// The node comes from CreateScopeNode, which returns only nodes made by AppendScopeNode or
    /// found by FindScopeNode, and both carry a scope tag.
    /// </summary>
    void SetIsSuppressedScope(TreeListNode node, ProviderSuppressionScope scope)
    {
        (node.Tag as ScopeNodeTreeNodeTag).IsSuppressed = scope.IsSuppressed;
    }

    TreeListNode CreateScopeNode(TreeList treeList, ProviderSuppressionScope scope)
    {
        ScopeLocation location = scope.GetScopeLocation();
        return CreateScopeNode(treeList, location);
    }

    /// <summary>
    /// Walks the location's nodes from the root down, reusing an existing child with the same name
    /// at each level or appending a new one, and returns the deepest node. Example: with S/P/F.cs
    /// already loaded, S/P/G.cs reuses S and P and appends only G.cs under P. An empty location
    /// returns null.
    /// </summary>
    TreeListNode CreateScopeNode(TreeList treeList, ScopeLocation scopeLocation) {
      TreeListNode result = null;
      TreeListNodes rootNodes = treeList.Nodes;
      foreach (ScopeNode node in scopeLocation.GetNodes()) {
        TreeListNode scopeNode = FindScopeNode(rootNodes, node.Name);
        // Appends under the previous level's node, which is null for the first level and so makes
        // the node top-level.
        if (scopeNode == null)
          scopeNode = AppendScopeNode(treeList, node, result);
        result = scopeNode;
        rootNodes = scopeNode.Nodes;
      }
      return result;
    }

    /// <summary>
    /// Called from the tree's CompareNodeValues handler. A null tag sorts before a non-null one,
    /// and all other pairs go to TreeNodeTagComparer.
    /// </summary>
    int CompareTreeNodeTags(TreeNodeTag firstTag, TreeNodeTag secondTag)
    {
        if (firstTag == null)
            return -1;
        if (secondTag == null)
            return 1;
        if (firstTag == null && secondTag == null)
            return 0;
        TreeNodeTagComparer comparer = new TreeNodeTagComparer();
        return comparer.Compare(firstTag, secondTag);
    }

    /// <summary>
    /// Setting an ascending sort on the single column makes the tree order its nodes through
    /// CompareNodeValues, so the tag comparer decides the order rather than the cell text. The
    /// finally block ensures EndSort runs even if sorting throws.
    /// </summary>
    void SortNodes()
    {
        tlIssues.BeginSort();
        try
        {
            tlcScope.SortOrder = SortOrder.Ascending;
        }
        finally
        {
            tlIssues.EndSort();
        }
    }

    #endregion
    #endregion
    /// <summary>
    /// Loads from the engine that the plug-in exposes.
    /// </summary>
    void LoadSuppressions() {
      IProviderSuppressionEngine engine = GetSuppressionEngine();
      LoadSuppressions(tlIssues, engine);
    }

    /// <summary>
    /// Does nothing without both a tree and an engine. The scope-wide entries and each provider's
    /// entries all go through CreateScopeNode, so a provider suppressed at a scope that is also
    /// suppressed scope-wide ends up under that same scope node. The tree is fully expanded and
    /// sorted before EndUnboundLoad.
    /// </summary>
    void LoadSuppressions(TreeList treeList, IProviderSuppressionEngine engine) {
      if (treeList == null || engine == null)
        return;
      treeList.BeginUnboundLoad();
      try
      {
        ProviderSuppression scopeSuppressions = engine.ScopeSuppressions;
        LoadSuppression(treeList, scopeSuppressions);
        foreach (ProviderSuppression suppression in engine.Suppressions)
          LoadSuppression(treeList, suppression);
        treeList.ExpandAll();
        SortNodes();
      }
      finally
      {
        treeList.EndUnboundLoad();
      }
    }

    /// <summary>
    /// Loads every scope of one suppression under that suppression's provider name. A null scope
    /// collection loads nothing.
    /// </summary>
    void LoadSuppression(TreeList treeList, ProviderSuppression suppression)
    {
        if (treeList == null || suppression == null)
            return;
        string providerName = suppression.ProviderName;
        IEnumerable<ProviderSuppressionScope> scopes = GetScopes(suppression);
        if (scopes == null)
            return;
        foreach (ProviderSuppressionScope scope in scopes)
            LoadSuppression(treeList, providerName, scope);
    }

    /// <summary>
    /// An entry with a null or empty provider name marks the scope node itself. Any other name adds
    /// a provider child that carries the scope's flag.
    /// </summary>
    void LoadSuppression(TreeList treeList, string providerName, ProviderSuppressionScope scope)
    {
        TreeListNode scopeNode = CreateScopeNode(treeList, scope);
        if (string.IsNullOrEmpty(providerName))
            SetIsSuppressedScope(scopeNode, scope); 
        else
            AppendProviderNode(treeList, providerName, scopeNode, scope.IsSuppressed);
    }

    /// <summary>
    /// The engine's in-memory state is replaced and the change event raised first. Only then are
    /// the suppressions saved for the active solution, so the save writes the edited state.
    /// </summary>
    void SaveSuppressions() {
      IProviderSuppressionEngine engine = GetSuppressionEngine();
      SaveSuppressions(engine);

      SolutionElement activeSolution = CodeRush.Source.ActiveSolution;
      engine.SaveSuppressions(activeSolution);
    }

    #region GetAllNodes
    /// <summary>
    /// Walks the whole tree depth-first and collects provider nodes at any depth, in tree order.
    /// </summary>
    List<TreeListNode> GetAllProviderNodes(TreeListNodes nodes) {
      List<TreeListNode> providers = new List<TreeListNode>();
      GetAllProviderNodes(providers, nodes);
      return providers;
    }

    void GetAllProviderNodes(List<TreeListNode> providers, TreeListNodes nodes) {
      if (providers == null || nodes == null)
        return;
      foreach (TreeListNode node in nodes)
      {
        if (node.Tag is ProviderTreeNodeTag)
          providers.Add(node);
        GetAllProviderNodes(providers, node.Nodes);
      }
    }

    /// <summary>
    /// The same depth-first walk, collecting scope nodes.
    /// </summary>
    List<TreeListNode> GetAllScopeNodes(TreeListNodes nodes) {
      List<TreeListNode> scopeNodes = new List<TreeListNode>();
      GetAllScopeNodes(scopeNodes, nodes);
      return scopeNodes;
    }

    void GetAllScopeNodes(List<TreeListNode> scopeNodes, TreeListNodes nodes) {
      if (scopeNodes == null || nodes == null)
        return;
      foreach (TreeListNode node in nodes)
      {
        if (node.Tag is ScopeNodeTreeNodeTag)
          scopeNodes.Add(node);
        GetAllScopeNodes(scopeNodes, node.Nodes);
      }
    }
    #endregion
    #region Get&SetIsSuppressedNode(s)
    /// <summary>
    /// Builds the scope path from the root down to the node. It collects scope tags from the node
    /// and each ancestor (provider nodes add nothing themselves) and then reverses the list.
    /// Example: a provider under F.cs under P under S gives [S, P, F.cs]. A null node yields null.
    /// </summary>
    static List<ScopeNode> GetScopeNodes(TreeListNode node) {
      if (node == null)
        return null;
      List<ScopeNode> nodes = new List<ScopeNode>();
      ScopeNodeTreeNodeTag scopeTag = node.Tag as ScopeNodeTreeNodeTag;
      if (scopeTag != null)
        nodes.Add(scopeTag.ScopeNode);
      TreeListNode curNode = node.ParentNode;
      while (curNode != null) {
        scopeTag = curNode.Tag as ScopeNodeTreeNodeTag;
        if (scopeTag != null)
          nodes.Add(scopeTag.ScopeNode);
        curNode = curNode.ParentNode;
      }
      nodes.Reverse();
      return nodes;
    }

    ScopeLocation GetScopeLocation(TreeListNode node) {
      if (node == null)
        return null;
      List<ScopeNode> nodes = GetScopeNodes(node);
      return GetScopeLocation(nodes);
    }

    /// <summary>
    /// Adds Clone() of each scope node in path order. A null list yields null.
    /// </summary>
    ScopeLocation GetScopeLocation(List<ScopeNode> nodes) {
      if (nodes == null)
        return null;
      ScopeLocation location = new ScopeLocation();
      foreach (ScopeNode node in nodes) {
        ScopeNode clone = node.Clone();
        location.Add(clone);
      }
      return location;
    }

    /// <summary>
    /// Builds fresh models from the tree and diffs each against the engine's current objects. Those
    /// same objects are then overwritten in place with SetScopes and with Clear plus AddRange, so
    /// anything holding them sees the new state. The diffs must run before this overwrite, because
    /// afterwards the old and new contents would be equal.
    /// </summary>
    void SaveSuppressions(IProviderSuppressionEngine engine) {
        ProviderSuppression newScopeSuppressions = new ProviderSuppression();
        SaveScopeSuppressionsTo(newScopeSuppressions);
        ProviderSuppression oldScopeSuppressions = engine.ScopeSuppressions;
        List<ProviderSuppressionScopeChange> scopeSuppressionEngineChanges = CompareScopeSuppressions(oldScopeSuppressions, newScopeSuppressions);
        ProviderSuppressionList newSuppressions = new ProviderSuppressionList();
        SaveSuppressionsTo(newSuppressions);
        ProviderSuppressionList oldSuppressions = engine.Suppressions;
        List<ProviderSuppressionChange> suppressionEngineChanges = CompareSuppressions(oldSuppressions, newSuppressions);
        CodeIssueSuppressionChanges changes = new CodeIssueSuppressionChanges();
        changes.ScopeChanges = scopeSuppressionEngineChanges;
        changes.SuppressionChanges = suppressionEngineChanges;

        oldScopeSuppressions.SetScopes(newScopeSuppressions.Scopes);
        oldSuppressions.Clear();
        oldSuppressions.AddRange(newSuppressions);
        ErrorHighlightingPlugIn.OnCodeIssueSuppressionsChanged(this, changes);
    }

    /// <summary>
    /// Makes two passes that share one dictionary of checked scopes. The first pass compares old
    /// scopes with new ones, and the second reports only the new locations that the first pass
    /// never saw.
    /// </summary>
    List<ProviderSuppressionScopeChange> CompareScopeSuppressions(ProviderSuppression oldScopeSuppressions, ProviderSuppression newScopeSuppressions) {
      List<ProviderSuppressionScopeChange> result = new List<ProviderSuppressionScopeChange>();
      CheckedScopesDictionary checkedScopes = new CheckedScopesDictionary();
      List<ProviderSuppressionScopeChange> oldResult = CompareOldScopeSuppressions(oldScopeSuppressions, newScopeSuppressions, checkedScopes);
      if (oldResult != null)
        result.AddRange(oldResult);
      oldResult = CompareNewScopeSuppressions(newScopeSuppressions, checkedScopes);
      if (oldResult != null)
        result.AddRange(oldResult);
      return result;
    }

    /// <summary>
    /// For each old scope: if it is missing from the new set, a ScopeEnabled change is made,
    /// because dropping a suppression re-enables the scope. If its flag changed, the change is
    /// ScopeDisabled when now suppressed and ScopeEnabled otherwise. If nothing changed, no change
    /// is made. Every old location is recorded for the second pass.
    /// </summary>
    List<ProviderSuppressionScopeChange> CompareOldScopeSuppressions(ProviderSuppression oldScopeSuppressions, ProviderSuppression newScopeSuppressions, CheckedScopesDictionary checkedScopes) {
      List<ProviderSuppressionScopeChange> result = new List<ProviderSuppressionScopeChange>();
      int scopeCount = oldScopeSuppressions.ScopeCount;
      for (int i = 0; i < scopeCount; i++) {
        ProviderSuppressionScopeChange change = null;
        ProviderSuppressionScope oldScope = oldScopeSuppressions[i];
        ProviderSuppressionScope newScope = newScopeSuppressions.GetScope(oldScope.Location);
        if (newScope == null)
        {
          change = new ProviderSuppressionScopeChange();
          change.ScopeLocation = oldScope.Location;
          change.ChangeType = ProviderSuppressionScopeChangeType.ScopeEnabled;
        }
        else if (oldScope.IsSuppressed != newScope.IsSuppressed)
        {
          change = new ProviderSuppressionScopeChange();
          change.ScopeLocation = newScope.Location;
          if (newScope.IsSuppressed)
            change.ChangeType = ProviderSuppressionScopeChangeType.ScopeDisabled;
          else
            change.ChangeType = ProviderSuppressionScopeChangeType.ScopeEnabled;
        }
        // Guards against repeated locations, since Dictionary.Add throws on a duplicate key.
        if (!checkedScopes.ContainsKey(oldScope.Location))
        {
            checkedScopes.Add(oldScope.Location, oldScope);
        }
        if (change != null)
          result.Add(change);
      }
      return result;
    }

    /// <summary>
    /// Example: old {A suppressed}, new {A suppressed, B suppressed}. The first pass finds no
    /// change for A, and this pass adds ScopeDisabled for B only, since A is already in
    /// checkedScopes.
    /// </summary>
    List<ProviderSuppressionScopeChange> CompareNewScopeSuppressions(ProviderSuppression newScopeSuppressions, CheckedScopesDictionary checkedScopes) {
      List<ProviderSuppressionScopeChange> result = new List<ProviderSuppressionScopeChange>();
      int scopeCount = newScopeSuppressions.ScopeCount;
      for (int i = 0; i < scopeCount; i++) {
        ProviderSuppressionScopeChange change = null;
        ProviderSuppressionScope newScope = newScopeSuppressions[i];
        if (!checkedScopes.ContainsKey(newScope.Location))
        {
          change = new ProviderSuppressionScopeChange();
          change.ScopeLocation = newScope.Location;
          if (newScope.IsSuppressed)
            change.ChangeType = ProviderSuppressionScopeChangeType.ScopeDisabled;
          else
            change.ChangeType = ProviderSuppressionScopeChangeType.ScopeEnabled;
        }
        // Recording the location also stops a location repeated within the new set from producing
        // a second change.
        if (!checkedScopes.ContainsKey(newScope.Location))
        {
            checkedScopes.Add(newScope.Location, newScope);
        }
        if (change != null)
          result.Add(change);
      }
      return result;
    }

    /// <summary>
    /// Diffs per provider name. A provider missing from the new list gets an enable change. A
    /// provider present in both gets a nested scope diff, added only when it is non-empty. A
    /// provider only in the new list gets one change per scope, taken from each scope's flag.
    /// </summary>
    List<ProviderSuppressionChange> CompareSuppressions(ProviderSuppressionList oldSuppressions, ProviderSuppressionList newSuppressions) {
      List<ProviderSuppressionChange> result = new List<ProviderSuppressionChange>();
      foreach (ProviderSuppression oldSuppression in oldSuppressions) {
        string providerName = oldSuppression.ProviderName;
        ProviderSuppression newSuppression = newSuppressions.GetSuppression(providerName);
        if (newSuppression == null) {
          ProviderSuppressionEnableChange change = new ProviderSuppressionEnableChange(providerName);
          change.Enabled = true;
          result.Add(change);
        }
        else {
          List<ProviderSuppressionScopeChange> scopeChanges = 
            CompareScopeSuppressions(oldSuppression, newSuppression);
          if (scopeChanges != null && scopeChanges.Count > 0)
            result.Add(new ProviderSuppressionScopeChangesChange(providerName, scopeChanges));
        }
      }
      foreach (ProviderSuppression newSuppression in newSuppressions) {
        string providerName = newSuppression.ProviderName;
        ProviderSuppression oldSuppression = oldSuppressions.GetSuppression(providerName);
        if (oldSuppression == null) {
          List<ProviderSuppressionScopeChange> scopeChanges = GetScopeChanges(newSuppression.Scopes);
          result.Add(new ProviderSuppressionScopeChangesChange(providerName, scopeChanges));
        }
      }
      return result;
    }

    /// <summary>
    /// Converts each scope into a change by its flag alone, without comparing it with anything.
    /// </summary>
    List<ProviderSuppressionScopeChange> GetScopeChanges(IEnumerable<ProviderSuppressionScope> scopes) {
      List<ProviderSuppressionScopeChange> result = new List<ProviderSuppressionScopeChange>();
      foreach (ProviderSuppressionScope scope in scopes) {
        ProviderSuppressionScopeChange change = new ProviderSuppressionScopeChange();
        change.ScopeLocation = scope.Location;
        if (scope.IsSuppressed)
          change.ChangeType = ProviderSuppressionScopeChangeType.ScopeDisabled;
        else
          change.ChangeType = ProviderSuppressionScopeChangeType.ScopeEnabled;
        result.Add(change);
      }
      return result;
    }

    /// <summary>
    /// Writes only the scope nodes that are checked. An unchecked scope node contributes nothing,
    /// so the diff treats it as removed and reports ScopeEnabled. Looking up with GetScope before
    /// AddScope merges nodes that have the same location string.
    /// </summary>
    void SaveScopeSuppressionsTo(ProviderSuppression scopeSuppressions) {
      if (scopeSuppressions == null)
        return;
      foreach (TreeListNode node in GetAllScopeNodes(tlIssues.Nodes))
      {
        ScopeNodeTreeNodeTag tag = node.Tag as ScopeNodeTreeNodeTag;
        if (tag != null && tag.IsSuppressed)
        {
          ScopeLocation scopeLocation = GetScopeLocation(node);
          if (scopeLocation != null) {
            string scopeLocString = scopeLocation.GetLocationString();
            ProviderSuppressionScope suppressionScope = scopeSuppressions.GetScope(scopeLocString);
            if (suppressionScope == null)
              suppressionScope = scopeSuppressions.AddScope(scopeLocString);
            suppressionScope.IsSuppressed = tag.IsSuppressed;
          }
        }
      }
    }

    /// <summary>
    /// Writes every provider node, checked or not, grouped by provider name and keyed by the
    /// location string of the node's ancestor scope path. An unchecked provider therefore stays
    /// stored with its flag set to false.
    /// </summary>
    void SaveSuppressionsTo(ProviderSuppressionList suppressions) {
      if (suppressions == null)
        return;
      foreach (TreeListNode node in GetAllProviderNodes(tlIssues.Nodes))
      {
        ProviderTreeNodeTag providerTag = node.Tag as ProviderTreeNodeTag;
        if (providerTag != null)
        {
          ScopeLocation scopeLocation = GetScopeLocation(node);
          if (scopeLocation != null) {
            string scopeLocString = scopeLocation.GetLocationString();
            ProviderSuppression suppression = suppressions.GetSuppression(providerTag.ProviderName);
            if (suppression == null)
              suppression = suppressions.Add(providerTag.ProviderName);
            ProviderSuppressionScope suppressionScope = suppression.GetScope(scopeLocString);
            if (suppressionScope == null)
              suppressionScope = suppression.AddScope(scopeLocString);
            suppressionScope.IsSuppressed = providerTag.IsSuppressed;
          }
        }
      }
    }
    #endregion
    /// <summary>
    /// Returns the engine held in a static property on the suppression plug-in.
    /// </summary>
    IProviderSuppressionEngine GetSuppressionEngine() {
      return IssueSuppressionPlugIn.Suppression;
    }

    IEnumerable<ProviderSuppressionScope> GetScopes(ProviderSuppression suppression) {
      return suppression.Scopes;
    }

    #region Suppressions
    /// <summary>
    /// Ignores nodes that have no TreeNodeTag. The state image is refreshed right after the flag
    /// flips.
    /// </summary>
    void ToggleSuppression(TreeListNode node) {
      if (node == null)
        return;
      TreeNodeTag tag = node.Tag as TreeNodeTag;
      if (tag == null)
        return;
      tag.ToggleSuppression();
      AbstractTreeListNodeTagBase.UpdateStateImageIndex(node);
    }

    /// <summary>
    /// Asks for confirmation, naming the tag's display text, and deletes the node only on Yes, so
    /// the next save leaves out what that node held.
    /// </summary>
    void RemoveSupression(TreeListNode node) {
      TreeNodeTag tag = node.Tag as TreeNodeTag;
      if (tag == null)
        return;
      string removeMessage = string.Format("Remove the selected suppression ({0})?", tag.DisplayText);
      DialogResult result = MessageBox.Show(removeMessage, "Confirm",
        MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
      if (result == DialogResult.Yes)
        tlIssues.DeleteNode(node);
    }
    #endregion

    #region Handles
    private void tlIssues_GetStateImage(object sender, GetStateImageEventArgs e) {
      AbstractTreeListNodeTagBase.UpdateStateImageIndex(e);
    }

    /// <summary>
    /// Hands sorting to the tag comparer, so the order depends on node kind as well as on name.
    /// </summary>
    private void tlIssues_CompareNodeValues(object sender, CompareNodeValuesEventArgs e) {
      TreeNodeTag tag1 = e.Node1.Tag as TreeNodeTag;
      TreeNodeTag tag2 = e.Node2.Tag as TreeNodeTag;
      e.Result = CompareTreeNodeTags(tag1, tag2);
    }

    /// <summary>
    /// A click on the check image toggles that node's suppression flag.
    /// </summary>
    private void tlIssues_StateImageClick(object sender, NodeClickEventArgs e) {
      ToggleSuppression(e.Node);
    }

    private void tlIssues_KeyDown(object sender, KeyEventArgs e) {
    }

    /// <summary>
    /// Rebuilds the tree from the engine each time the page is prepared, which discards any edits
    /// that were not committed.
    /// </summary>
    private void OptIssueSuppression_PreparePage(object sender, OptionsPageStorageEventArgs ea) {
      tlIssues.ClearNodes();
      LoadSuppressions();
      chkStroreSupressionsCacheNearSolution.Checked = IssueSuppressionsOptions.Instance.StoreCacheNearSolutionFile;
    }

    /// <summary>
    /// Saves the option to the page's storage first, then the suppressions, then refreshes the
    /// active document's issues so the editor reflects the new set.
    /// </summary>
    private void OptIssueSuppression_CommitChanges(object sender, OptionsPageStorageEventArgs ea) {
      IssueSuppressionsOptions.Instance.StoreCacheNearSolutionFile = chkStroreSupressionsCacheNearSolution.Checked;
      IssueSuppressionsOptions.Instance.Save(OptIssueSuppression.Storage);
      SaveSuppressions();
      CodeRush.Issues.RefreshActiveDocumentIssues();
    }

    /// <summary>
    /// Empties the tree. If the page is then committed, the empty models make the diff report an
    /// enable change for every stored scope and provider suppression.
    /// </summary>
    private void OptIssueSuppression_RestoreDefaults(object sender, OptionsPageEventArgs ea) {
      chkStroreSupressionsCacheNearSolution.Checked = IssueSuppressionsOptions.Default.StoreCacheNearSolutionFile;
      tlIssues.ClearNodes();
    }

    /// <summary>
    /// Shows a tooltip only for provider nodes under the mouse. If any step of the hit test finds
    /// nothing, e.Info stays unset and no tooltip appears.
    /// </summary>
    private void ttcTips_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e) {
      TreeList treeList = e.SelectedControl as TreeList;
      if (treeList == null)
        return;
      TreeListHitInfo hitInfo = treeList.CalcHitInfo(e.ControlMousePosition);
      if (hitInfo == null)
        return;
      TreeListNode node = hitInfo.Node;
      if (node == null)
        return;
      ProviderTreeNodeTag tag = node.Tag as ProviderTreeNodeTag;
      if (tag == null)
        return;
      e.Info = GetSuperToolTipInfo(node, tag);
    }

    private void bbiRemove_ItemClick(object sender, ItemClickEventArgs e) {
      MessageBox.Show("Remove");
    }

    private void tlIssues_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
    {
        AbstractTreeListNodeTagBase.DrawTreeListNode(e);
    }

    #endregion
    /// <summary>
    /// The state image list is set after InitializeComponent to the same shared 16x16 list that the
    /// tags index into.
    /// </summary>
    public OptIssueSuppression() {
      InitializeComponent();
      tlIssues.StateImageList = SharedImages.Images16x16;
    }

    protected override void Dispose(bool disposing) {
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// Attaches the tree, tooltip and page handlers, including those for prepare, commit and
    /// restore defaults. The page's whole load and save cycle therefore depends on this running in
    /// the constructor.
    /// </summary>
    private void InitializeComponent() {
      components = new Container();
      tlIssues = new TreeList();
      tlcScope = new TreeListColumn();
      ttcTips = new ToolTipController(components);
      lblText = new LabelControl();
      chkStroreSupressionsCacheNearSolution = new CheckEdit();
      ((ISupportInitialize)tlIssues).BeginInit();
      ((ISupportInitialize)chkStroreSupressionsCacheNearSolution.Properties).BeginInit();
      ((ISupportInitialize)this).BeginInit();
      SuspendLayout();
      // tlIssues
      tlIssues.Columns.AddRange(new TreeListColumn[] { tlcScope });
      tlIssues.Dock = DockStyle.Fill;
      tlIssues.Location = new Point(0, 13);
      tlIssues.Name = "tlIssues";
      tlIssues.OptionsBehavior.Editable = false;
      tlIssues.OptionsView.ShowColumns = false;
      tlIssues.OptionsView.ShowHorzLines = false;
      tlIssues.OptionsView.ShowIndicator = false;
      tlIssues.OptionsView.ShowVertLines = false;
      tlIssues.Size = new Size(530, 449);
      tlIssues.TabIndex = 0;
      tlIssues.ToolTipController = ttcTips;
      tlIssues.GetStateImage += new GetStateImageEventHandler(tlIssues_GetStateImage);
      tlIssues.StateImageClick += new NodeClickEventHandler(tlIssues_StateImageClick);
      tlIssues.CompareNodeValues += new CompareNodeValuesEventHandler(tlIssues_CompareNodeValues);
      tlIssues.CustomDrawNodeCell += new CustomDrawNodeCellEventHandler(tlIssues_CustomDrawNodeCell);
      tlIssues.KeyDown += new KeyEventHandler(tlIssues_KeyDown);
      // tlcScope
      tlcScope.Caption = "Scope";
      tlcScope.FieldName = "Scope";
      tlcScope.MinWidth = 27;
      tlcScope.Name = "tlcScope";
      tlcScope.Visible = true;
      tlcScope.VisibleIndex = 0;
      // ttcTips
      ttcTips.GetActiveObjectInfo += new ToolTipControllerGetActiveObjectInfoEventHandler(ttcTips_GetActiveObjectInfo);
      // lblText
      lblText.Dock = DockStyle.Top;
      lblText.Location = new Point(0, 0);
      lblText.Name = "lblText";
      lblText.Size = new Size(553, 13);
      lblText.TabIndex = 3;
      lblText.Text = "The following issue providers are suppressed. To restore issue provider availability, clear the associated check box.";
      // chkStroreSupressionsCacheNearSolution
      chkStroreSupressionsCacheNearSolution.Dock = DockStyle.Bottom;
      chkStroreSupressionsCacheNearSolution.Location = new Point(0, 462);
      chkStroreSupressionsCacheNearSolution.Name = "chkStroreSupressionsCacheNearSolution";
      chkStroreSupressionsCacheNearSolution.Properties.Caption = "Store issue supressions cache near solution file";
      chkStroreSupressionsCacheNearSolution.Size = new Size(530, 18);
      chkStroreSupressionsCacheNearSolution.TabIndex = 5;
      // OptIssueSuppression
      AutoScaleDimensions = new SizeF(6f, 13f);
      Controls.Add(tlIssues);
      Controls.Add(chkStroreSupressionsCacheNearSolution);
      Controls.Add(lblText);
      Name = "OptIssueSuppression";
      CommitChanges += new OptionsPage.CommitChangesEventHandler(OptIssueSuppression_CommitChanges);
      PreparePage += new OptionsPage.PreparePageEventHandler(OptIssueSuppression_PreparePage);
      RestoreDefaults += new OptionsPage.RestoreDefaultsEventHandler(OptIssueSuppression_RestoreDefaults);
      ((ISupportInitialize)tlIssues).EndInit();
      ((ISupportInitialize)chkStroreSupressionsCacheNearSolution.Properties).EndInit();
      ((ISupportInitialize)this).EndInit();
      ResumeLayout(false);
      PerformLayout();
    }

    /// <summary>
    /// Each access builds a new storage from the category and page name. The commit step saves the
    /// options through it.
    /// </summary>
    public static DecoupledStorage Storage {
      get { return new DecoupledStorage(GetCategory(), GetPageName()); }
    }

    public override string Category {
      get { return GetCategory(); }
    }

    public override string PageName {
      get { return GetPageName(); }
    }

    /// <summary>
    /// Joins the category and page name with a backslash. Show passes this path to the Options
    /// command to open this page.
    /// </summary>
    public static string FullPath {
      get { return GetCategory() + @"\" + GetPageName(); }
    }

    public static string GetCategory() {
      return @"Editor\Code Analysis";
    }

    public static string GetPageName() {
      return "Issue Suppression";
    }

    public static void Show() {
      CodeRush.Command.Execute("Options", FullPath);
    }
    protected override void Initialize() {
      base.Initialize();
    }
  }
}
