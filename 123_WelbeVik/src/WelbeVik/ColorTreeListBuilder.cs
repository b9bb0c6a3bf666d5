/*
 * Fills a DevExpress TreeList from a color scheme, with one row per group and one per setting.
 * Dotted names are split into nested intermediate group nodes. Each setting row holds the last
 * name segment, the color it displays after following its binding chain, and its binding path.
 * Nodes are tagged with the group or setting object, or with the group name for intermediate
 * nodes. Lookups for existing group nodes consider only tagged nodes, matched by first-column
 * text.
 */
#region Using
using System;
using System.Collections.Generic;
using System.Drawing;

using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
#endregion

namespace WelbeVik {
  public static class ColorTreeListBuilder {

    static string GetName(object data) {
      if (data is ColorSettingOptItem)
        return (data as ColorSettingOptItem).DisplayName;

      if (data is ColorSettingOptGroup)
        return (data as ColorSettingOptGroup).Name;

      return null;
    }

    /// <summary>
    /// Follows bindings through the scheme until a lookup returns null and returns the last setting
    /// reached. For example, if A is bound to B and B to C, and C is unbound, A resolves to C. If C
    /// were bound back to A, or any setting repeated, the result is null. An unbound item also
    /// gives null.
    /// </summary>
    static ColorSettingOptItem ResolveBinding(ColorSettingOptItem item, ColorSettingOptScheme scheme) {
      if (scheme == null || item == null)
        return null;

      ColorSettingOptItem next = null;
      HashSet<ColorSettingOptItem> visited = new HashSet<ColorSettingOptItem>();

      // A setting reached a second time marks a cycle further along the chain.
      for (ColorSettingOptItem current = scheme.GetColorSetting(item.BindingColorGroup, item.BindingColorSetting); current != null; current = scheme.GetColorSetting(current.BindingColorGroup, current.BindingColorSetting)) {

        if (current == item || !visited.Add(current))
          return null;// CycleRef

        next = current;
      }

      return next;

    }

    /// <summary>
    /// Uses the item's own color, or DefaultColor for a null item, unless the binding chain
    /// resolves to another setting, whose color wins.
    /// </summary>
    public static Color GetEditColor(ColorSettingOptItem item, ColorSettingOptScheme scheme) {
      Color result = item != null ? item.Color : DefaultColor;

      ColorSettingOptItem next = ResolveBinding(item, scheme);

      if (next == null)
        return result;

      return next.Color;

    }

    /// <summary>
    /// Always returns three values in the order name, color, binding path. Groups get nulls for the
    /// last two, and missing input gives an all-null row.
    /// </summary>
    static object[] GetNodeData(ColorSettingOptScheme scheme, object item, string name) {
      if (item == null || string.IsNullOrEmpty(name))
        return new object[3];

      ColorSettingOptItem setting = item as ColorSettingOptItem;

      if (setting != null) {
        Color clr = GetEditColor(setting, scheme);
        string path = setting.GetBindingPath();

        return new object[] { name, clr, path };
      }

      return new object[] { name, null, null };
    }

    /// <summary>
    /// Reads the node's value in the first column as text; returns null when the tree has no
    /// columns.
    /// </summary>
    static string GetNodeName(TreeListNode node) {
      if (node == null || node.TreeList == null)
        return null;

      TreeListColumn col = node.TreeList.Columns != null && node.TreeList.Columns.Count > 0 ? node.TreeList.Columns[0] : null;

      if (col == null)
        return null;

      return node.GetValue(col) as string;
    }

    static TreeListNode FindByName(TreeListNodes nodes, string name) {
      if (nodes == null || string.IsNullOrEmpty(name))
        return null;

      foreach (TreeListNode node in nodes) {
        // Untagged nodes, such as a setting row not yet tagged by BuildTreeList, never match.
        if (node.Tag == null)
          continue;

        if (GetNodeName(node) == name)
          return node;
      }

      return null;
    }

    static TreeListNodes GetNodes(TreeList treeListControl, TreeListNode node) {
      if (node == null) {
        if (treeListControl == null)
          return null;

        return treeListControl.Nodes;
      }

      return node.Nodes;
    }

    /// <summary>
    /// Example: for "Editor.Text.Keyword", the loop finds or creates "Editor", then "Text" beneath
    /// it, and appends a "Keyword" row under "Text". A leading dot gives index 0, so the loop is
    /// skipped and the whole name becomes the row. A trailing dot leaves no leaf name and returns
    /// null after creating the group nodes.
    /// </summary>
    static TreeListNode AppendNode(TreeList treeListControl, TreeListNode parentNode, ColorSettingOptScheme scheme, object data) {
      if (data == null || treeListControl == null)
        return null;

      string name = GetName(data);

      if (string.IsNullOrEmpty(name))
        return null;

      for (int index = name.IndexOf('.'); index > 0; index = name.IndexOf('.')) {
        string groupName = name.Substring(0, index);

        if (!string.IsNullOrEmpty(groupName)) {
          TreeListNodes nodes = GetNodes(treeListControl, parentNode);

          TreeListNode node = FindByName(nodes, groupName);

          if (node == null) {
            node = treeListControl.AppendNode(new object[] { groupName, null, null }, parentNode);
            node.Tag = groupName;
          }

          if (node != null)
            parentNode = node;
        }

        if (index < 0)
          break;

        if ((index + 1) < name.Length)
          name = name.Substring(index + 1);
        else
          name = null;

        if (string.IsNullOrEmpty(name))
          break;

        index = name.IndexOf('.');
      }

      if (string.IsNullOrEmpty(name))
        return null;

      object[] nodedata = GetNodeData(scheme, data, name);

      return treeListControl.AppendNode(nodedata, parentNode);
    }

    /// <summary>
    /// Returns without touching the control for a null scheme. Groups whose node cannot be appended
    /// are skipped together with their items. EndUnboundLoad runs in finally, so the control leaves
    /// batch loading even when building throws.
    /// </summary>
    public static void BuildTreeList(ColorSettingOptScheme scheme, TreeList treeListControl) {
      if (scheme == null)
        return;

      treeListControl.BeginUnboundLoad();

      try {

        treeListControl.ClearNodes();

        foreach (ColorSettingOptGroup group in scheme) {

          TreeListNode parentNode = AppendNode(treeListControl, null, scheme, group);

          if (parentNode == null)
            continue;

          parentNode.Tag = group;

          foreach (ColorSettingOptItem item in group) {

            TreeListNode node = AppendNode(treeListControl, parentNode, scheme, item);

            if (node == null)
              continue;

            node.Tag = item;
          }
        }

        treeListControl.BestFitColumns();

      } finally {
        treeListControl.EndUnboundLoad();
      }
    }

    #region constants
    /// <summary>
    /// Shown for a null setting that has no resolvable binding.
    /// </summary>
    static Color DefaultColor = SystemColors.ControlDark;
    #endregion
  }
}
