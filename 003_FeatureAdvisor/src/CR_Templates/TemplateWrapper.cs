/*
 * Holds what one template-editor tree node stands for: a category, a template, or one expansion of
 * a template. The wrapper is kept in the node's Tag. Removing an expansion follows the node
 * hierarchy, so a node for a single expansion hands the request up to its template's node.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

namespace CR_Templates {

	public class TemplateWrapper {

		public Template Template;
		public bool IsData;
		public int DataIndex;
		public TemplateData Data;
		public TemplateCategory Category;
		public TemplateCategory ParentCategory;

		public TemplateWrapper() {
			Template = null;
			IsData = false;
			DataIndex = -1;
			Data = null;
			Category = null;
			ParentCategory = null;
		}

		public TemplateWrapper(DevExpress.CodeRush.Core.Template template) {
			Template = template;
			IsData = false;
			DataIndex = -1;
			Data = null;
			Category = null;
			ParentCategory = null;
		}

		public TemplateWrapper(TemplateCategory category, TemplateCategory parentCategory) {
			Template = null;
			IsData = false;
			DataIndex = -1;
			Data = null;
			Category = category;
			ParentCategory = parentCategory;
		}

		public void RemoveData(TreeListNode node, TemplateData data) {
			if (data == null || Template == null || Template.Items == null)
				return;
			// An expansion node forwards the request to its parent node, and only when that parent
			// is a template node.
			if (IsData) {
				TreeListNode parentNode = node.ParentNode;
				if(parentNode == null)
					return;
				TemplateWrapper templateWrapper = FromNode(parentNode);
				if(templateWrapper == null)
					return;
				if(templateWrapper.IsParentOfAlternateExpansions == false)
					return;
				templateWrapper.RemoveData(parentNode, data);
			}
			else {
				TemplateDataCollection items = Template.Items;
				int index = items.IndexOf(data);
				if (index < 0)
					return;
				// The last remaining expansion is never removed.
				if (items.Count == 1)
					return;
				items.RemoveAt(index);
				// Example: items A, B, C with Data = C. Removing C leaves two items and index 2 is
				// past the end, so Data becomes B. Removing B instead would set Data to C, now at
				// index 1.
				if (Data == data) {
					if (index >= items.Count) {
						Data = items[items.Count-1];
					}
					else
						Data = items[index];
				}
			}
		}

		public bool IsCategory {
			get { return Category != null; }
		}

		public bool IsExpansion {
			// True whenever no category is set, so template wrappers count as well.
			get { return Category == null; }
		}

		public bool IsParentOfAlternateExpansions {
			get { return Template != null && IsData == false; }
		}

		public static TemplateWrapper FromNode(TreeListNode node) {
			if (node == null || node.Tag == null)
				return null;
			return (TemplateWrapper)node.Tag;
		}

	}

}
