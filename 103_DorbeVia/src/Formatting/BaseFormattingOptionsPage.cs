/*
 * Shows the formatting rules of the one category a subclass picks through GetFormattingCategory as
 * a tree of check-box and numeric editors, with a code pane that previews the focused rule.
 * PreparePage and outside option changes call Reload, which keeps per-language working copies of
 * the live rules in _RulesCache, applies stored values and lets PopulateTreeList group rule nodes
 * under the backslash-separated SubCategory path. Editing a cell writes into the cached copy and
 * refreshes every cell. CommitChanges copies this category's cached values onto the live rules,
 * drops both caches and saves, while CancelChanges only drops the caches. The static helpers turn
 * categories into the names used for storage keys and back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting;
using DevExpress.CodeRush.UserControls;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraTreeList.ViewInfo;
namespace DorbeVia.Formatting {
  [UserLevel(UserLevel.Advanced)]
  public abstract partial class BaseFormattingOptionsPage : OptionsPage {
    // This constants are used for OptionsPage serialization
    private const string STR_General = "General";
    private const string STR_BlankLines = "Blank Lines";
    private const string STR_LineBreaks = "Line Breaks";
    private const string STR_Indentation = "Indentation";
    private const string STR_Spacing = "Spacing";
    private const string STR_WrappingAndAlignment = "Wrapping/Alignment";
    private const string STR_SortingAndOrdering = "Sorting/Ordering";
    private const string STR_OtherAndLanguageSpecific = "Other/Language Specific";
    /// <summary>
    /// Returned by GetFormattingCategory(string) for an unknown name, and IsValidCategory checks
    /// for this value.
    /// </summary>
    private const FormattingCategory INVALID_CATEGORY = (FormattingCategory)(-1);
    /// <summary>
    /// Working copies of each language's rules, so edits leave the live rules alone until commit.
    /// This is null after ClearCaches until the next Reload.
    /// </summary>
    private Dictionary<ParserLanguageID, FormattingRuleCollection> _RulesCache;
    /// <summary>
    /// Keeps one editor per cached rule instance, so CustomNodeCellEdit does not build a new editor
    /// each time a cell asks for one.
    /// </summary>
    private Dictionary<BaseFormattingRule, DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItem> _EditorsCache;
    /// <summary>
    /// InitializeComponent builds the tree, code view and tooltip controller and hooks up every
    /// handler below.
    /// </summary>
    public BaseFormattingOptionsPage() {
      InitializeComponent();
    }
    /// <summary>
    /// PopulateTreeList, CommitOptionsPageChanges and the storage calls all filter rules by the
    /// category returned here.
    /// </summary>
    public   abstract FormattingCategory GetFormattingCategory();
    protected   override void Initialize() {
      base.Initialize();
    }
    /// <summary>
    /// Together with GetPageName this makes the options key used by Storage and the path Show
    /// passes to the Options command.
    /// </summary>
    public static string GetCategory() {
      return @"Editor\Code Formatting";
    }
    public static string GetPageName() {
      return "Formatting Options";
    }
    /// <summary>
    /// This is the inverse of GetFormattingCategory(string). Any value outside the eight known
    /// categories maps to an empty string.
    /// </summary>
    public static string GetFormattingCategoryName(FormattingCategory category) {
      switch (category) {
        case FormattingCategory.General:
          return STR_General;
        case FormattingCategory.BlankLines:
          return STR_BlankLines;
        case FormattingCategory.LineBreaks:
          return STR_LineBreaks;
        case FormattingCategory.Indentation:
          return STR_Indentation;
        case FormattingCategory.Spacing:
          return STR_Spacing;
        case FormattingCategory.WrappingAndAlignment:
          return STR_WrappingAndAlignment;
        case FormattingCategory.SortingAndOrdering:
          return STR_SortingAndOrdering;
        case FormattingCategory.OtherAndLanguageSpecific:
          return STR_OtherAndLanguageSpecific;
      }
      return string.Empty;
    }
    /// <summary>
    /// Matching is exact and case-sensitive, so "Spacing" gives FormattingCategory.Spacing while
    /// "spacing" gives INVALID_CATEGORY.
    /// </summary>
    public static FormattingCategory GetFormattingCategory(string name) {
      if (name == STR_General)
        return FormattingCategory.General;
      if (name == STR_BlankLines)
        return FormattingCategory.BlankLines;
      if (name == STR_LineBreaks)
        return FormattingCategory.LineBreaks;
      if (name == STR_Indentation)
        return FormattingCategory.Indentation;
      if (name == STR_Spacing)
        return FormattingCategory.Spacing;
      if (name == STR_WrappingAndAlignment)
        return FormattingCategory.WrappingAndAlignment;
      if (name == STR_SortingAndOrdering)
        return FormattingCategory.SortingAndOrdering;
      if (name == STR_OtherAndLanguageSpecific)
        return FormattingCategory.OtherAndLanguageSpecific;
      return INVALID_CATEGORY;
    }
    /// <summary>
    /// Each call returns a new array, in the same order as the switch above.
    /// </summary>
    public static string[] GetFormattingCategoryNames() {
      string[] result = new string[] {STR_General, STR_BlankLines, STR_LineBreaks,
        STR_Indentation, STR_Spacing, STR_WrappingAndAlignment, 
        STR_SortingAndOrdering, STR_OtherAndLanguageSpecific};
      return result;
    }
    public static bool IsValidCategory(FormattingCategory category) {
      return category != INVALID_CATEGORY;
    }
    /// <summary>
    /// Only the direct children in nodes are searched. Group nodes hold their path segment as Tag,
    /// and rule nodes hold a rule, so a rule node never matches.
    /// </summary>
    TreeListNode FindNodeByName(TreeListNodes nodes, string subCategory) {
      foreach (TreeListNode node in nodes) {
        if (object.Equals(node.Tag, subCategory))
          return node;
      }
      return null;
    }
    /// <summary>
    /// Rebuilds the whole tree for one language. A null storage keeps whatever values the cached
    /// copies already hold.
    /// </summary>
    void PopulateTreeList(ParserLanguageID languageId, DecoupledStorage storage) {
      treeList.ClearNodes();
      treeList.BeginUnboundLoad();
      codeView.ShowCode(string.Empty, LanguageID);
      try {
        FormattingCategory category = GetFormattingCategory();
        FormattingRuleCollection rules = null;
        // On a cache hit the copies are reused, so edits made before switching to another language
        // and back are still there.
        if (_RulesCache.ContainsKey(languageId))
          rules = _RulesCache[languageId];
        else {
          // Each live rule is cloned through its runtime type's parameterless constructor, and
          // only Value is copied into the new object.
          FormattingRuleCollection originalRules = CodeRush.CodeStyle.Formatting.GetRules(languageId);
          // Returning inside the try still runs the finally block. The tree stays empty, and
          // CustomDrawEmptyArea then shows its message.
          if (originalRules == null)
            return;
          rules = new FormattingRuleCollection();
          foreach (BaseFormattingRule rule in originalRules) {
            BaseFormattingRule newRule = (BaseFormattingRule)Activator.CreateInstance(rule.GetType());
            newRule.Value = rule.Value;
            rules.Add(newRule);
          }
          _RulesCache.Add(languageId, rules);
        }
        if (rules == null) return;        
        // Stored values overwrite the copies for this category only. LanguageChange passes null,
        // so this step is skipped there.
        if (storage != null) {
          FormattingService fs = CodeRush.CodeStyle.Formatting as FormattingService;
          if (fs != null) {
            fs.LoadFromOptions(rules, category, languageId, storage);
          }
        }
        // Rules of other categories stay in the cache but get no node.
        foreach (BaseFormattingRule rule in rules) {
          if (rule.Category == category) {
            TreeListNode parentNode = AddParentNodeIfNeeded(rule);
            AddRuleTreeListNode(rule, parentNode);
          }          
        }
      } finally {
        // This runs even after an early return or an exception, so every BeginUnboundLoad is
        // matched.
        treeList.EndUnboundLoad();
        treeList.ExpandAll();
      }
    }
    /// <summary>
    /// Walks the SubCategory path one segment at a time, reusing or creating a group node at each
    /// level. For example, "A\B" gives a top-level node "A" with a child "B", and a second rule
    /// with "A\B" reuses both. A null or empty path returns null, which makes the rule a top-level
    /// node.
    /// </summary>
    TreeListNode AddParentNodeIfNeeded(BaseFormattingRule rule) {
      string subCategory = rule.SubCategory;
      TreeListNode parentNode = null;
      if (!string.IsNullOrEmpty(subCategory)) {
        string[] items = subCategory.Split('\\');
        TreeListNodes nodes = treeList.Nodes;
        foreach (string item in items) {
          TreeListNode nodeTempParent = FindNodeByName(nodes, item);
          if (nodeTempParent == null) {
            // Group nodes carry no cell value. Their string Tag is what CustomDrawNodeCell paints
            // and what BeforeFocusNode and ShowingEditor use to block focus and editing.
            nodeTempParent = treeList.AppendNode(new object[] { }, parentNode);
            nodeTempParent.Tag = item;
          }
          parentNode = nodeTempParent;
          nodes = parentNode.Nodes;
        }
      } else {
        parentNode = null;
      }
      return parentNode;
    }
    void AddRuleTreeListNode(BaseFormattingRule rule, TreeListNode parentNode) {
      // The rule's value fills the "Value" column, and the Tag lets every handler get back to the
      // rule.
      TreeListNode node = treeList.AppendNode(new object[] { rule.Value }, parentNode);
      node.Tag = rule;
    }
    /// <summary>
    /// Recursively copies each rule's value into its cell, setting only the cells whose value
    /// differs.
    /// </summary>
    void UpdateValues(TreeListNodes nodes) {
      if (nodes == null || nodes.Count == 0) return;
      foreach (TreeListNode node in nodes) {
        BaseFormattingRule rule = node.Tag as BaseFormattingRule;
        if (rule != null)
          if (!object.Equals(node.GetValue("Value"), rule.Value))
            node.SetValue("Value", rule.Value);
        this.UpdateValues(node.Nodes);
      }
    }
    /// <summary>
    /// Works the other way from UpdateValues: it recursively copies each rule node's cell value
    /// back into its rule.
    /// </summary>
    void SetValuesFromNodes(TreeListNodes nodes) {
      if (nodes == null || nodes.Count == 0) return;
      foreach (TreeListNode node in nodes) {
        BaseFormattingRule rule = node.Tag as BaseFormattingRule;
        if (rule != null)
          rule.Value = node.GetValue("Value");
        this.SetValuesFromNodes(node.Nodes);
      }
    }
    /// <summary>
    /// Both caches are created here if missing, since ClearCaches sets them to null. Clearing
    /// _RulesCache forces new copies of the live rules, so uncommitted edits are discarded.
    /// </summary>
    private void Reload(OptionsPageStorageEventArgs ea) {
      if (_RulesCache == null)       
        _RulesCache = new Dictionary<ParserLanguageID, FormattingRuleCollection>();
      if (_EditorsCache == null)
        _EditorsCache = new Dictionary<BaseFormattingRule, DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItem>();
      _RulesCache.Clear();
      PopulateTreeList(ParserLanguage.FromString(ea.Page.LanguageID), ea.Storage);
    }
    /// <summary>
    /// This is an override point for subclasses. The base version just reloads.
    /// </summary>
    protected virtual void PrepareOptionsPage(OptionsPageStorageEventArgs ea) {
      this.Reload(ea);
    }
    /// <summary>
    /// Each rule gets its DefaultValue unless the Visual Studio C# settings load and hold a loaded
    /// mapping for the rule's Name, in which case that value wins. Only the cached copies and cells
    /// change; nothing is saved until commit. The settings are created and loaded again at each
    /// non-empty child level.
    /// </summary>
    protected virtual void RestoreOptionsPageDefaults(TreeListNodes nodes) {
      if (nodes == null || nodes.Count == 0) return;
      CSharpVSFormattingSettings vsSettings = new CSharpVSFormattingSettings();
      bool vsSettingsLoaded = vsSettings.Load();
      foreach (TreeListNode node in nodes) {
        BaseFormattingRule rule = node.Tag as BaseFormattingRule;
        if (rule != null) {
          object value = rule.DefaultValue;
          if (vsSettingsLoaded) {
            VSFormattingRule vsRule = vsSettings.GetByCRRule(rule.Name);
            if (vsRule != null)
              if (vsRule.IsLoaded)
                value = vsRule.VSValue;
          }
          rule.Value = value;
          node.SetValue("Value", rule.Value);
        }
        RestoreOptionsPageDefaults(node.Nodes);
      }
    }
    /// <summary>
    /// For every cached language, this category's values are copied onto the live rules matched by
    /// Name, and cached rules with no live match are skipped. This must happen before ClearCaches
    /// throws the copies away.
    /// </summary>
    protected void CommitOptionsPageChanges(CommitChangesEventArgs ea) {
      if (_RulesCache == null || _RulesCache.Keys == null) return;
      FormattingCategory category = GetFormattingCategory();
      foreach (ParserLanguageID languageId in _RulesCache.Keys) {
        FormattingRuleCollection cachedRules = _RulesCache[languageId];
        FormattingRuleCollection rules = CodeRush.CodeStyle.Formatting.GetRules(languageId);
        if (cachedRules != null && rules != null) {
          foreach (BaseFormattingRule rule in cachedRules) {
            if (rule != null && rule.Category == category) {
              BaseFormattingRule originalRule = rules[rule.Name];
              if (originalRule != null)
                originalRule.Value = rule.Value;
            }
          }
        }
      }
      // After this both caches are null, and the next Reload creates them again.
      ClearCaches();
      FormattingService fs = CodeRush.CodeStyle.Formatting as FormattingService;
      if (fs != null) {
        // Storage is only passed on the FormattingService path. In both branches only the page's
        // current language is saved, although values were copied for every cached language.
        fs.Save(category, ParserLanguage.FromString(ea.Page.LanguageID), ea.Storage); 
      } else {
        CodeRush.CodeStyle.Formatting.Save(ParserLanguage.FromString(ea.Page.LanguageID));
      }
    }
    #region General Events  
    /// <summary>
    /// A change made elsewhere reloads the page and drops any uncommitted edits.
    /// </summary>
    protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea) {
      Reload(ea);
    }
    #endregion
    #region Options Page Events
    private void BaseFormattingOptionsPage_PreparePage(Object sender, OptionsPageStorageEventArgs ea) {
      PrepareOptionsPage(ea);
    }

    private void BaseFormattingOptionsPage_RestoreDefaults(object sender, OptionsPageEventArgs ea) {
      // Only the tree for the current language is reset.
      RestoreOptionsPageDefaults(treeList.Nodes);
    }

    private void BaseFormattingOptionsPage_CommitChanges(object sender, CommitChangesEventArgs ea) {
      CommitOptionsPageChanges(ea);
    }

    private void BaseFormattingOptionsPage_LanguageChange(object sender, LanguageChangedEventArgs ea) {
      // No storage is passed, so a language already cached shows its edited copies, and a new one
      // shows the live values.
      PopulateTreeList(ParserLanguage.FromString(ea.LanguageID), null);
    }

    private void BaseFormattingOptionsPage_CancelChanges(object sender, OptionsPageStorageEventArgs ea) {
      // Only the copies are dropped, because the live rules were never changed before commit.
      ClearCaches();
    }
    #endregion
    /// <summary>
    /// Picks the editor for each cell. Group nodes get a bare RepositoryItem. Rules with EditOption
    /// None get a check box, Numeric rules get a spin editor, and any other option keeps the
    /// default editor without caching it. Exceptions are logged and not rethrown.
    /// </summary>
    private void treeList_CustomNodeCellEdit(object sender, GetCustomNodeCellEditEventArgs e) {
      try {
        TreeListNode node = e.Node;
        if (node == null)
          return;
        BaseFormattingRule rule = node.Tag as BaseFormattingRule;
        if (rule == null) {
          e.RepositoryItem = new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItem();
          return;
        }
        if (e.Column != columnValue)
          return;
        // Optimization
        DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItem cachedEditor;
        if (_EditorsCache != null && _EditorsCache.TryGetValue(rule, out cachedEditor)) {
          e.RepositoryItem = cachedEditor;
          return;
        }
        string displayText = rule.GetDisplayText();
        FormattingOption editOption = rule.EditOption;
        switch (editOption) {
          case FormattingOption.None:
            CustomRepositoryItemCheckEdit repositoryItemCheckEdit =
              new CustomRepositoryItemCheckEdit();
            repositoryItemCheckEdit.CheckedChanged+=repositoryItem_EditValueChanged;
            // The change handler finds its way back to the node through Tag.
            repositoryItemCheckEdit.Tag = node;

            // Remove parent node name (e.g. "Attribute location: Expression bodied property getter" ->
            // "Expression bodied property getter") for sub-classified rules
            TreeListNode parent = node.ParentNode;
            // The match ignores case. For example, parent "Braces" and text "Braces around single
            // statements" give "around single statements", which then becomes "Around single
            // statements".
            if (parent != null && parent.Tag is string) {
              string prefix = (string)parent.Tag;
              if (displayText.ToLower().StartsWith(prefix.ToLower())) {
                displayText = displayText.Substring(prefix.Length).Trim();
                displayText = char.ToUpper(displayText[0]) + displayText.Substring(1);
              }
            }            
            repositoryItemCheckEdit.Caption = displayText;
            repositoryItemCheckEdit.GlyphAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Near;
            e.RepositoryItem = repositoryItemCheckEdit;

            _EditorsCache.Add(rule, repositoryItemCheckEdit);
            break;
          case FormattingOption.Numeric:
            // The display text becomes the spin editor's caption, since the tree's column headers
            // are hidden.
            RepositoryItemSpinEditWithCaption repositoryItemSpinEdit = 
              new RepositoryItemSpinEditWithCaption(displayText);
            repositoryItemSpinEdit.EditValueChanged+=repositoryItem_EditValueChanged;
            repositoryItemSpinEdit.Tag = node;
            e.RepositoryItem = repositoryItemSpinEdit;
            _EditorsCache.Add(rule, repositoryItemSpinEdit);
            break;
        }
      } catch (Exception exc) {
        Log.SendException(exc);  
      }      
      
    }
    /// <summary>
    /// Goes from the editor's Tag to the repository item, then to the node and its cached rule. It
    /// stores the new value, refreshes all cells and then the code sample.
    /// </summary>
    void repositoryItem_EditValueChanged(object sender, EventArgs e) {
      DevExpress.ZenmeRix.Controls.XtraEditors.BaseEdit editor = sender as DevExpress.ZenmeRix.Controls.XtraEditors.BaseEdit;
      if (editor == null) return;     
      DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItem repositoryItem = editor.Tag as DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItem;
      TreeListNode node = repositoryItem.Tag as TreeListNode;
      if (node == null) return;
      BaseFormattingRule rule = node.Tag as BaseFormattingRule;
      if (rule == null) return;
      if (editor.EditValue is decimal)
        rule.Value = editor.EditValue;
      rule.Value = editor.EditValue;
      this.UpdateValues(treeList.Nodes);
      this.UpdateCodeSample(node, rule);
    }

    /// <summary>
    /// Only group nodes (string Tag) are drawn here, with a horizontal gradient from the selection
    /// colour to the back colour, a border and a label. Rule nodes keep the default drawing.
    /// </summary>
    private void treeList_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e) {
      TreeListNode node = e.Node;
      if (node == null)
        return;
      string text = node.Tag as string;
      if (string.IsNullOrEmpty(text))
        return;
      Rectangle r = e.Bounds;
      e.Graphics.FillRectangle(
        new LinearGradientBrush(e.Bounds, TreeListNodeUtils.GetSelectionColor(treeList), e.Appearance.BackColor, 0f), r);
      e.Graphics.DrawRectangle(new Pen(e.Appearance.BackColor), e.Bounds);
      // The fixed sample string gives one text height, so every label is centred the same way.
      SizeF s = e.Graphics.MeasureString("Text", treeList.Font);
      PointF position = new PointF(r.Left + 1, r.Top + (r.Height - s.Height) / 2);
      e.Graphics.DrawString(text, treeList.Font, new SolidBrush(Color.Black), position);
      e.Handled = true;
    }
    /// <summary>
    /// Focusing a rule node previews it. BeforeFocusNode already stops group nodes from taking
    /// focus.
    /// </summary>
    private void treeList_FocusedNodeChanged(object sender, DevExpress.ZenmeRix.Controls.XtraTreeList.FocusedNodeChangedEventArgs e) {
      TreeListNode node = e.Node;
      if (node == null)
        return;
      BaseFormattingRule rule = node.Tag as BaseFormattingRule;
      if (rule == null)
        return;
      UpdateCodeSample(node, rule);
    }

    /// <summary>
    /// The sample uses the page's LanguageID. Nothing changes if no parser exists for that
    /// language.
    /// </summary>
    void UpdateCodeSample(TreeListNode node, BaseFormattingRule rule) {
      if (node == null || rule == null)
        return;
      ParserBase parser = CodeRush.Language.GetParserFromLanguageID(LanguageID);
      if (parser == null)
        return;
      string code = CodeSamples.GetCode(LanguageID, rule);
      codeView.ShowCode(code, LanguageID);
    }

    private void treeList_BeforeFocusNode(object sender, BeforeFocusNodeEventArgs e) {
      if (e.Node == null)
        return;
      BaseFormattingRule rule = e.Node.Tag as BaseFormattingRule;
      if (rule != null)
        return;
      // Only rule nodes can take focus.
      e.CanFocus = false;
    }

    private void treeList_ShowingEditor(object sender, CancelEventArgs e) {
      TreeListNode node = treeList.FocusedNode;
      if (node == null)
        return;
      BaseFormattingRule rule = node.Tag as BaseFormattingRule;
      if (rule != null)
        return;
      // This stops an editor from opening on a focused group node.
      e.Cancel = true;
    }

    /// <summary>
    /// Runs only when the tree has no nodes, for example when the language has no rules. It fills
    /// the area and centres the message.
    /// </summary>
    private void treeList_CustomDrawEmptyArea(object sender, DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawEmptyAreaEventArgs e) {
      if (treeList.Nodes.Count > 0)
        return;
      using (Brush brush = new SolidBrush(e.Appearance.ForeColor)) {
        using (Brush backBrush = new SolidBrush(e.Appearance.BackColor)) {
          e.Graphics.FillRectangle(backBrush, e.Bounds);
          StringFormat format = StringFormat.GenericDefault;
          format.Alignment = StringAlignment.Center;
          format.LineAlignment = StringAlignment.Center;
          e.Graphics.DrawString("Not supported for this language", treeList.Font, brush, e.Bounds, format);        
        }
      }
      e.Handled = true;
    }
    /// <summary>
    /// Each cached editor is unhooked from the change handler but not disposed, and both caches
    /// become null.
    /// </summary>
    void ClearCaches() {      
      if (_EditorsCache != null) {
        // BUG: TreeList (XtraEditors.Repository.RepositoryItems_FTS.DesignTable) Uses editors from the cache
        // therefore we cannot dispose of them without causing "Cannot access disposed object"
        foreach (KeyValuePair<BaseFormattingRule, DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItem> item in _EditorsCache) {
          CustomRepositoryItemCheckEdit checkEdit = item.Value as CustomRepositoryItemCheckEdit;
          if (checkEdit != null)
            checkEdit.CheckedChanged -= this.repositoryItem_EditValueChanged;
          else {
            RepositoryItemSpinEditWithCaption spinEdit = item.Value as RepositoryItemSpinEditWithCaption;
            if (spinEdit != null)
              spinEdit.EditValueChanged -= this.repositoryItem_EditValueChanged;
          }          
        }
        _EditorsCache.Clear();
        _EditorsCache = null;
      }
      if (_RulesCache != null) {
        _RulesCache.Clear();
        _RulesCache = null;
      }
    }

    /// <summary>
    /// Shows the rule's Description when the pointer is over a cell of a TreeList. Group nodes and
    /// rules without a description show no tooltip.
    /// </summary>
    private void toolTipController1_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e) {
      if (!(e.SelectedControl is TreeList)) return;
      TreeList treeList = (TreeList)e.SelectedControl;

      TreeListHitInfo hitInfo = treeList.CalcHitInfo(e.ControlMousePosition);
      if (hitInfo.HitInfoType != HitInfoType.Cell) return;

      object info = new TreeListCellToolTipInfo(hitInfo.Node, hitInfo.Column, null);      
      BaseFormattingRule rule = hitInfo.Node.Tag as BaseFormattingRule;
      if (rule == null || string.IsNullOrEmpty(rule.Description)) return;
      e.Info = new ToolTipControlInfo(info, rule.Description);
    }

  }
}
