/*
 * Wraps a metadata item as a tree node whose children are added by the caller instead of being
 * produced from the item. Its display name is built on first request from the item's display text,
 * and a member with a parent type is shown as "Type.Member". Children are sorted each time they
 * are enumerated. It produces no code element, and its assembly path is read through the item's
 * assembly and metadata scope, falling back to an empty string when any link is missing.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.MetaData;
using DevExpress.ZenmeRix.Decompiler;

namespace CR_DecompilerUI {
	class AnalyzedMemberNode : MemberTreeNode, IAnalyzedNode {
		List<TreeNode> _Children;
		string _Name;

		public AnalyzedMemberNode(IMetaDataInfo info)
			: base(null, info) {
			_Children = new List<TreeNode>();
		}
		string GetName() {
			if(_Info == null)
				return string.Empty;
			if(_Info is ITypeInfo)
				return _Info.GetDisplayText(DisplayTextOptions.USE_VISIBLITY_PREFIX | DisplayTextOptions.USE_CLASS_KIND_PREFIX | DisplayTextOptions.USE_CSHARP);
			// A member that has a parent type gets the type's prefixed text joined by a dot to the
			// member's own text; a member without one falls through to a text carrying only the
			// member-kind prefix.
			var info = _Info as IMemberInfo;
			if(info != null && info.ParentType != null)
				return string.Format("{0}.{1}", info.ParentType.GetDisplayText(DisplayTextOptions.USE_VISIBLITY_PREFIX | DisplayTextOptions.USE_CLASS_KIND_PREFIX | DisplayTextOptions.USE_CSHARP),
					info.GetDisplayText(DisplayTextOptions.USE_VISIBLITY_PREFIX | DisplayTextOptions.USE_MEMBER_KIND_PREFIX | DisplayTextOptions.USE_CSHARP));
			return _Info.GetDisplayText(DisplayTextOptions.USE_MEMBER_KIND_PREFIX);
		}
		public void AddChild(TreeNode child) {
			if(child == null)
				return;
			child.SetParent(this);
			_Children.Add(child);
		}
		/// <summary>
		/// This node has no code of its own to show, so both the element and the cache are null.
		/// </summary>
		protected override LanguageElement GetElement(ParserLanguageID languageID, InstructionProcessor processor, out ElementsCache cache) { 
			cache = null;
			return null;
		}
		public override int ImageIndex {
			get { return IconHelper.GetIconIndex(Info); }
		}
		public override string Name {
			get {
				// Because the check is IsNullOrEmpty, an empty result (from a null item) is not
				// cached and is rebuilt on every read.
				if(string.IsNullOrEmpty(_Name))
					_Name = GetName();
				return _Name;
			}
		}
		public override IEnumerable<TreeNode> Children {
			get { 
				// The sort is in place on the stored list, so adding a child while this
				// enumeration is running makes the List enumerator throw.
				_Children.Sort(new TreeNodeComparer());
				foreach(TreeNode child in _Children)
					yield return child;
			}
		}
		public override string AssemblyPath {
			get {
				var assemblyItem = _Info as IAssemblyItem;
				if(assemblyItem == null)
					return String.Empty;
				var assembly = assemblyItem.Assembly;
				if(assembly == null)
					return String.Empty;
				var metaDataScope = assembly as IMetaDataScopeItem;
				if(metaDataScope == null || metaDataScope.Scope == null) return String.Empty;
				return metaDataScope.Scope.Location;
			}
		}
	}

}
