/*
 * Plain data holder describing how one target control's attributes are folded into a skin control.
 * It records the skin ID, the original and consolidated controls, the attributes to remove, and
 * nested infos for inner controls, which form a tree. The properties are unchecked field wrappers.
 * Only AttributesToDeleteCount, which sums over the tree, and Consolidated, which is derived from
 * ConsolidatedSkinControl, compute anything.
 */
using System.Collections;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_MoveStyleAttributesToTheme {
	public class AttributeConsolidationInfo {
		#region Fields
		string _SkinID;
		DevExpress.CodeRush.StructuralParser.HtmlElement _TargetControl;
		DevExpress.CodeRush.StructuralParser.HtmlElement _SkinControl;
		DevExpress.CodeRush.StructuralParser.HtmlElement _ConsolidatedSkinControl;
		DevExpress.CodeRush.StructuralParser.HtmlElement _ConsolidatedControl;
		IEnumerable<HtmlAttribute> _AttributesToDelete;
		/// <summary>
		/// Child infos form a tree; AttributesToDeleteCount walks it recursively.
		/// </summary>
		IEnumerable<AttributeConsolidationInfo> _InnerConsolidationInfos;
		#endregion Fields

		public AttributeConsolidationInfo() : base() { }

		#region Properties
		public DevExpress.CodeRush.StructuralParser.HtmlElement TargetControl {
			get { return _TargetControl; }
			set { _TargetControl = value; }
		}
		public DevExpress.CodeRush.StructuralParser.HtmlElement SkinControl {
			get { return _SkinControl; }
			set { _SkinControl = value; }
		}
		public string SkinID {
			get { return _SkinID; }
			set { _SkinID = value; }
		}
		public DevExpress.CodeRush.StructuralParser.HtmlElement ConsolidatedSkinControl {
			get { return _ConsolidatedSkinControl; }
			set { _ConsolidatedSkinControl = value; }
		}
		public DevExpress.CodeRush.StructuralParser.HtmlElement ConsolidatedControl {
			get { return _ConsolidatedControl; }
			set { _ConsolidatedControl = value; }
		}
		public IEnumerable<HtmlAttribute> AttributesToDelete {
			get { return _AttributesToDelete; }
			set { _AttributesToDelete = value; }
		}
		public int AttributesToDeleteCount {
			get {
				if (_AttributesToDelete == null)
					return 0;
				// Copies the sequence into a list to count it, so a lazy sequence is enumerated on
				// every read. Three attributes here with inner infos of 1 and 2 give 6.
				int result = new List<HtmlAttribute>(_AttributesToDelete).Count;
				foreach (AttributeConsolidationInfo item in _InnerConsolidationInfos) {
					result += item.AttributesToDeleteCount;
				}
				return result;
			}
		}
		public IEnumerable<AttributeConsolidationInfo> InnerConsolidationInfos {
			get { return _InnerConsolidationInfos; }
			set { _InnerConsolidationInfos = value; }
		}
		/// <summary>
		/// Set only through ConsolidatedSkinControl; assigning the other properties alone leaves
		/// this false.
		/// </summary>
		public bool Consolidated {
			get {
				return ConsolidatedSkinControl != null;
			}
		}
		#endregion Properties
	}
}
