/*
 * Finds the style attributes of an ASP.NET markup element that a theme can hold, and splits that
 * element into a skin control and a slimmed page control. An attribute counts as themeable when
 * StyleProperties contains its name and value, and an optional predicate can narrow the set first.
 * For server controls, each nested non-server element that has attributes gets its own inner info,
 * so inner property tags are split the same way. Consolidate either builds a brand-new skin from
 * this control or merges it into an existing skin control. Both paths return an
 * AttributeConsolidationInfo with the rebuilt skin control, the rebuilt page control and one
 * nested result per inner property.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.ASP;
using DevExpress.CodeRush.StructuralParser;
namespace Refactor_MoveStyleAttributesToTheme {
	using System;

	/// <summary>
	/// Holds the themeable attributes and the SkinID of one element, plus its inner property infos;
	/// all of these are filled in whenever the control is assigned.
	/// </summary>
	public class HtmlElementStyleAttributesInfo {
		private List<HtmlAttribute> _ThemeableAttributes;
		/// <summary>
		/// Filled only for server controls; each entry has _IsInnerInfo set, so no SkinID or runat
		/// attribute is added for it.
		/// </summary>
		private List<HtmlElementStyleAttributesInfo> _InnerPropertiesStyleAttributeInfos;
		private HtmlElement _Control;
		/// <summary>
		/// Null means every attribute is tested; this filter is used again whenever the Control
		/// setter runs.
		/// </summary>
		private Predicate<HtmlAttribute> _Filter;
		private string _ControlSkinID;
		private bool _IsInnerInfo;
		public HtmlElementStyleAttributesInfo() {
			this._ThemeableAttributes = new List<HtmlAttribute>();
			this._InnerPropertiesStyleAttributeInfos = new List<HtmlElementStyleAttributesInfo>();
		}
		public HtmlElementStyleAttributesInfo(HtmlElement element) : this(element, null) { }
		/// <summary>
		/// The filter is stored before SetControl, because SetControl reads it while collecting
		/// attributes.
		/// </summary>
		public HtmlElementStyleAttributesInfo(HtmlElement element, Predicate<HtmlAttribute> attributesFilter) : this() {
			this._Filter = attributesFilter;
			SetControl(element);
		}
		/// <summary>
		/// Records the element, reads its SkinID, then appends its themeable attributes and, for
		/// server controls, one info per inner property element.
		/// </summary>
		private void SetControl(HtmlElement element) {
			this._Control = element;
			this._ControlSkinID = GetSkinID(element);
			CollectThemeableControlAttributes(element, this._ThemeableAttributes, this._Filter);
			if(AspHelper.IsServerControl(element)) {
				CollectInnerPropertiesStyleAttributeInfos(element, this._InnerPropertiesStyleAttributeInfos);
			}
		}
		/// <summary>
		/// Returns the element's SkinID attribute value, or an empty string when the element is
		/// null or has no SkinID.
		/// </summary>
		private string GetSkinID(HtmlElement element) {
			if(element == null)
				return string.Empty;
			HtmlAttribute skinIDAttribute = element.Attributes["SkinID"];
			return skinIDAttribute == null ? string.Empty : skinIDAttribute.Value;
		}
		#region static helpers
		/// <summary>
		/// A new StyleProperties is made for each call, and the test uses both the attribute's name
		/// and its value.
		/// </summary>
		static bool IsThemeableAttribute(HtmlAttribute attribute) {
			if(attribute == null)
				return false;
			StyleProperties properties = new DevExpress.Refactor.Core.ASP.StyleProperties();
			return properties.Contains(attribute.Name, attribute.Value);
		}
		/// <summary>
		/// Keeps only HtmlElements that are not server controls and have at least one attribute, so
		/// plain property tags with settings become inner infos.
		/// </summary>
		static System.Collections.IEnumerable GetInnerPropertiesEnumerable(HtmlElement control) {
			IElementFilter filter = new PredicateElementFilter(delegate(IElement element) {
				HtmlElement element2 = element as HtmlElement;
				if(element2 == null)
					return false;
				if(AspHelper.IsServerControl(element2))
					return false;
				if(!element2.HasAttributes)
					return false;
				return true;
			});
			ElementEnumerable enumerable = new ElementEnumerable(control, filter, true);
			return enumerable;
		}
		/// <summary>
		/// Inner infos are built without a filter; because inner elements are never server
		/// controls, they do not gather inner infos of their own, so nesting stops at one level.
		/// </summary>
		static void CollectInnerPropertiesStyleAttributeInfos(HtmlElement control, List<HtmlElementStyleAttributesInfo> collection) {
			if(collection == null)
				return;
			System.Collections.IEnumerable enumerable = GetInnerPropertiesEnumerable(control);
			if(enumerable == null)
				return;
			foreach(HtmlElement element in enumerable) {
				HtmlElementStyleAttributesInfo info = new HtmlElementStyleAttributesInfo(element);
				info._IsInnerInfo = true;
				collection.Add(info);
			}
		}
		public static void CollectThemeableControlAttributes(HtmlElement element, IList<HtmlAttribute> collection) {
			CollectThemeableControlAttributes(element, collection, null);
		}
		/// <summary>
		/// Appends each attribute that passes the optional filter and is themeable; a null or
		/// attribute-less element adds nothing.
		/// </summary>
		public static void CollectThemeableControlAttributes(HtmlElement element, IList<HtmlAttribute> collection, Predicate<HtmlAttribute> filter) {
			if(element == null || !element.HasAttributes)
				return;
			foreach(HtmlAttribute attribute in element.Attributes) {
				if(filter == null || filter(attribute)) {
					if(IsThemeableAttribute(attribute)) {
						collection.Add(attribute);
					}
				}
			}
		}
		#endregion static helpers
		private HtmlElement CreateNewSkinControl() {
			return CreateNewSkinControl(this.ControlSkinID);
		}
		/// <summary>
		/// Builds a fresh unfiltered info for the given element, so the skin control uses that
		/// element's own SkinID.
		/// </summary>
		private HtmlElement CreateNewSkinControl(HtmlElement element) {
			HtmlElementStyleAttributesInfo info = new HtmlElementStyleAttributesInfo(element);
			return info.CreateNewSkinControl();
		}
		/// <summary>
		/// Copies only names the result lacks, so the first attribute with a given name wins; the
		/// getters list SkinID and runat first for that reason.
		/// </summary>
		private void AddAttributes(HtmlElement result, System.Collections.IEnumerable attributesCollection) {
			if(attributesCollection == null)
				return;
			HtmlAttributeCollection resAttrs = result.Attributes;
			foreach(HtmlAttribute attr in attributesCollection) {
				if(resAttrs == null || resAttrs[attr.Name] == null) {
					result.AddAttribute(attr.Name, attr.Value);
				}
			}
		}
		/// <summary>
		/// Builds "&lt;TagName&gt;Skin" plus the postfix; a negative postfix adds no suffix, and a
		/// non-server control gives an empty string.
		/// </summary>
		public string GetSkinIDAttirbuteValue(ServerControlElement control, int postfix) {
			if(control == null)
				return string.Empty;
			string postfixStr = string.Empty;
			if(postfix >= 0)
				postfixStr = postfix.ToString();
			return string.Format("{0}Skin{1}", control.TagName, postfixStr);
		}
		/// <summary>
		/// Compares the candidate with each skin control's SkinID attribute; an empty or null list
		/// never conflicts.
		/// </summary>
		private bool SkinIdConflicted(string skinId, List<HtmlElement> skinControls) {
			if(skinControls == null || skinControls.Count <= 0)
				return false;
			foreach(HtmlElement element in skinControls) {
				string elementSkinId = GetSkinID(element);
				if(skinId == elementSkinId)
					return true;
			}
			return false;
		}
		/// <summary>
		/// Keeps an existing SkinID; otherwise it derives a name with no numeric suffix.
		/// </summary>
		public string GetSkinIdAttributeValue() {
			return (ControlHasSkinID) ? (this.ControlSkinID) : (GetSkinIDAttirbuteValue(this.Control as ServerControlElement, -1));
		}
		/// <summary>
		/// Tries candidate names until none clashes: for tag name Button it tries ButtonSkin, then
		/// ButtonSkin0, ButtonSkin1 and so on. An empty candidate, from a non-server control, ends
		/// the loop.
		/// </summary>
		public string GetSkinIdAttributeValue(List<HtmlElement> skinControls) {
			// Starts at -2 so that the first increment gives -1, which is the unsuffixed name.
			int postFix = -2;
			string res = string.Empty;
			do {
				postFix++;
				res = GetSkinIDAttirbuteValue(this.Control as ServerControlElement, postFix);
			} while(!String.IsNullOrEmpty(res) && SkinIdConflicted(res, skinControls));
			return res;
		}
		/// <summary>
		/// Supplies the attributes for a rebuilt element; each implementation reads the second
		/// argument in its own way.
		/// </summary>
		public delegate IEnumerable<HtmlAttribute> AttributesGetter(HtmlElementStyleAttributesInfo info, IEnumerable<HtmlAttribute> missingAttrs, string skinId);
		/// <summary>
		/// Rebuilds the child through the first inner info whose tag name matches it. The child
		/// counts as handled even when the rebuilt element has no attributes and is dropped.
		/// </summary>
		private void AddInnerPropertieIfNeeded(AttributesGetter attributesGetter, IEnumerable<AttributeConsolidationInfo> innerConsolidationInfos, HtmlElement result, LanguageElement child, out bool nodeProcessed) {
			nodeProcessed = false;
			if(_InnerPropertiesStyleAttributeInfos != null && _InnerPropertiesStyleAttributeInfos.Count > 0) {
				foreach(HtmlElementStyleAttributesInfo info in _InnerPropertiesStyleAttributeInfos) {
					if(child.Name != info.Control.Name)
						continue;
					AttributeConsolidationInfo innerConsolidationInfo = null;
					if(innerConsolidationInfos != null)
						foreach(AttributeConsolidationInfo innerinfo in innerConsolidationInfos) {
							// Inner consolidation results are matched by tag name only, so the
							// first result with that name is used.
							if(innerinfo.TargetControl.Name != child.Name)
								continue;
							innerConsolidationInfo = innerinfo;
							break;
						}
					HtmlElement innerProps = info.CreateControl(attributesGetter, innerConsolidationInfo, string.Empty);
					if(innerProps != null && innerProps.Attributes != null && innerProps.Attributes.Count >= 1) {
						result.AddNode(innerProps);
					}
					nodeProcessed = true;
					break;
				}
			}
		}
		/// <summary>
		/// Copies only the tag name and the close-tag flags; the caller adds child nodes. The
		/// consolidation info supplies its AttributesToDelete as the getter's second argument.
		/// </summary>
		private HtmlElement CreateControl(AttributesGetter attributesGetter, AttributeConsolidationInfo consolidationInfo, string skinID) {
			if(this.Control == null)
				return null;
			HtmlElement newElement = new HtmlElement();
			newElement.Name = this.Control.Name;
			newElement.HasCloseTag = this.Control.HasCloseTag;
			newElement.IsEmptyTag = this.Control.IsEmptyTag;
			IEnumerable<HtmlAttribute> missingAttrs = null;
			if(consolidationInfo != null)
				missingAttrs = consolidationInfo.AttributesToDelete;
			AddAttributes(newElement, attributesGetter(this, missingAttrs, skinID));
			return newElement;
		}
		/// <summary>
		/// Skin control attributes: SkinID (when the helper returns one) and runat for the outer
		/// element only, then the themeable attributes, then any attributes to move in.
		/// </summary>
		private IEnumerable<HtmlAttribute> GetAttributesForNewSkinControl(HtmlElementStyleAttributesInfo info, IEnumerable<HtmlAttribute> missingAttrs, string skinId) {
			List<HtmlAttribute> resAttrs = new List<HtmlAttribute>();
			if(!info._IsInnerInfo) {
				HtmlAttribute skinIDAttr = AspHelper.GetSkinIdAttributeDefinition(skinId);
				if(skinIDAttr != null)
					resAttrs.Add(skinIDAttr);
				resAttrs.Add(AspHelper.GetRunAtAttributeDefinition());
			}
			resAttrs.AddRange(info._ThemeableAttributes);
			if(missingAttrs != null)
				resAttrs.AddRange(missingAttrs);
			return resAttrs;
		}
		/// <summary>
		/// Child nodes that are not inner property elements are left out, so the new skin holds
		/// only style settings.
		/// </summary>
		private HtmlElement CreateNewSkinControl(string skinID) {
			if(this.Control == null)
				return null;
			HtmlElement language = CreateControl(GetAttributesForNewSkinControl, null, skinID);
			for(int i = 0; i < this.Control.Nodes.Count; i++) {
				LanguageElement child = this.Control.Nodes[i] as LanguageElement;
				if(child != null) {
					bool nodeProcessed = false;
					AddInnerPropertieIfNeeded(GetAttributesForNewSkinControl, null, language, child, out nodeProcessed);
				}
			}
			return language;
		}
		/// <summary>
		/// Page control attributes: SkinID, runat when absent, and clones of every attribute that
		/// is not themeable; themeable ones move to the skin.
		/// </summary>
		private IEnumerable<HtmlAttribute> GetAttributesForNewControl(HtmlElementStyleAttributesInfo info, IEnumerable<HtmlAttribute> skipAttrs, string skinId) {
			List<HtmlAttribute> resAttrs = new List<HtmlAttribute>();
			HtmlAttributeCollection orgAttrs = info.Control.Attributes;
			if(!info._IsInnerInfo) {
				HtmlAttribute skinIDAttr = AspHelper.GetSkinIdAttributeDefinition(skinId);
				if(skinIDAttr != null)
					resAttrs.Add(skinIDAttr);
				if(orgAttrs["runat"] == null)
					resAttrs.Add(AspHelper.GetRunAtAttributeDefinition());
			}
			foreach(HtmlAttribute attr in orgAttrs) {
				if(!ListContainsAttribute(info._ThemeableAttributes, attr)) {
					resAttrs.Add((HtmlAttribute)attr.Clone());
				}
			}
			return resAttrs;
		}
		/// <summary>
		/// Unlike the skin version, children that are not inner property elements are copied
		/// unchanged into the new control.
		/// </summary>
		private HtmlElement CreateNewControl(string skinID) {
			if(this.Control == null)
				return null;
			HtmlElement language = CreateControl(GetAttributesForNewControl, null, skinID);
			for(int i = 0; i < this.Control.Nodes.Count; i++) {
				LanguageElement child = this.Control.Nodes[i] as LanguageElement;
				if(child != null) {
					bool nodeProcessed = false;
					AddInnerPropertieIfNeeded(GetAttributesForNewControl, null, language, child, out nodeProcessed);
					if(!nodeProcessed)
						language.AddNode(child);
				}
			}
			return language;
		}
		/// <summary>
		/// Matching is by attribute name only; values are ignored.
		/// </summary>
		private bool ListContainsAttribute(IEnumerable<HtmlAttribute> targetAttributes, HtmlAttribute newAttribute) {
			if(targetAttributes == null || newAttribute == null)
				return false;
			foreach(HtmlAttribute attribute in targetAttributes) {
				if(newAttribute.Name == attribute.Name)
					return true;
			}
			return false;
		}
		/// <summary>
		/// An empty requested ID gives an empty ID. A control SkinID of A with a request of B
		/// fails, a request of A gives A, and a control without a SkinID takes the request.
		/// </summary>
		private bool ConsolidateSkinID(string skinContorolSkinId, out string consolidatedSkinId) {
			consolidatedSkinId = string.Empty;
			if(string.IsNullOrEmpty(skinContorolSkinId))
				return true;
			if(!string.IsNullOrEmpty(this.ControlSkinID) && this.ControlSkinID != skinContorolSkinId)
				return false;
			consolidatedSkinId = skinContorolSkinId;
			return true;
		}
		/// <summary>
		/// Themeable attributes of this control that the skin lacks by name: with BackColor and
		/// ForeColor here and only BackColor in the skin, the result is ForeColor.
		/// </summary>
		private List<HtmlAttribute> GetMissingAttributes(HtmlElementStyleAttributesInfo skinControlInfo) {
			List<HtmlAttribute> res = new List<HtmlAttribute>();
			foreach(HtmlAttribute attribute in _ThemeableAttributes) {
				if(!ListContainsAttribute(skinControlInfo._ThemeableAttributes, attribute)) {
					res.Add(attribute);
				}
			}
			return res;
		}
		/// <summary>
		/// Takes the path that builds a new skin from scratch, with an empty skin ID.
		/// </summary>
		public AttributeConsolidationInfo Consolidate() {
			HtmlElement skin = null;
			return Consolidate(skin, string.Empty);
		}
		public AttributeConsolidationInfo Consolidate(HtmlElementStyleAttributesInfo info) {
			string skinID = string.Empty;
			return Consolidate(info, skinID);
		}
		/// <summary>
		/// Rebuilds the existing skin control from its own info, adds the missing attributes, and
		/// replaces its matching inner property tags using the inner consolidation results.
		/// </summary>
		private HtmlElement GetConsolidatedSkinControl(HtmlElementStyleAttributesInfo info, AttributeConsolidationInfo consolidationInfo, string consolidatedSkinId, List<HtmlAttribute> missingAttributes) {
			HtmlElement consolidatedSkinControl = info.CreateControl(GetAttributesForNewSkinControl, consolidationInfo, consolidatedSkinId);
			HtmlElement infoControl = info.Control;
			for(int i = 0; i < infoControl.Nodes.Count; i++) {
				LanguageElement child = infoControl.Nodes[i] as LanguageElement;
				if(child != null) {
					bool nodeProcessed = false;
					info.AddInnerPropertieIfNeeded(GetAttributesForNewSkinControl, consolidationInfo.InnerConsolidationInfos, consolidatedSkinControl, child, out nodeProcessed);
					if(!nodeProcessed)
						consolidatedSkinControl.AddNode(child);
				}
			}
			return consolidatedSkinControl;
		}
		/// <summary>
		/// Page control attributes after merging: SkinID and runat for the outer element, then
		/// clones of attributes that are not themeable or that the skin already has by name.
		/// </summary>
		private List<HtmlAttribute> GetConsolidatedControlAttributes(HtmlElementStyleAttributesInfo info, IEnumerable<HtmlAttribute> missingAttributes, string consolidatedSkinId) {
			List<HtmlAttribute> resAttrs = new List<HtmlAttribute>();
			HtmlAttributeCollection orgAttrs = info.Control.Attributes;
			if(!info._IsInnerInfo) {
				HtmlAttribute skinIDAttr = AspHelper.GetSkinIdAttributeDefinition(consolidatedSkinId);
				if(skinIDAttr != null)
					resAttrs.Add(skinIDAttr);
				if(orgAttrs["runat"] == null)
					resAttrs.Add(AspHelper.GetRunAtAttributeDefinition());
			}
			foreach(HtmlAttribute attr in orgAttrs) {
				bool skip = false;
				// The attribute is kept when it is not themeable, or when it is themeable but not
				// in the list moved to the skin.
				if(!ListContainsAttribute(info._ThemeableAttributes, attr)) {
					skip = true;
				} else {
					if(!ListContainsAttribute(missingAttributes, attr)) {
						skip = true;
					}
				}
				if(skip) {
					resAttrs.Add((HtmlAttribute)attr.Clone());
				}
			}
			return resAttrs;
		}
		/// <summary>
		/// Rebuilds this control with the merged attribute set; children that are not inner
		/// property elements are copied as they are.
		/// </summary>
		private HtmlElement GetConsolidatedControl(AttributeConsolidationInfo consolidationInfo, string consolidatedSkinId) {
			HtmlElement newElement = CreateControl(GetConsolidatedControlAttributes, consolidationInfo, consolidatedSkinId);
			for(int i = 0; i < this.Control.Nodes.Count; i++) {
				LanguageElement child = this.Control.Nodes[i] as LanguageElement;
				if(child != null) {
					bool nodeProcessed = false;
					AddInnerPropertieIfNeeded(GetConsolidatedControlAttributes, consolidationInfo.InnerConsolidationInfos, newElement, child, out nodeProcessed);
					if(!nodeProcessed)
						newElement.AddNode(child);
				}
			}
			return newElement;
		}
		/// <summary>
		/// Fills the shared result fields, then consolidates each inner info against the skin's
		/// inner infos, keeping the first result whose Consolidated flag is set.
		/// </summary>
		private void AssignConsolidationParameters(HtmlElementStyleAttributesInfo skinControlInfo, AttributeConsolidationInfo result, string consolidatedSkinId, List<HtmlAttribute> attributesToDelete) {
			result.SkinID = consolidatedSkinId;
			result.TargetControl = this.Control;
			result.AttributesToDelete = attributesToDelete;
			List<HtmlElementStyleAttributesInfo> innerPropertiesStyleAttributeInfos = null;
			if(skinControlInfo != null) {
				result.SkinControl = skinControlInfo.Control;
				innerPropertiesStyleAttributeInfos = skinControlInfo._InnerPropertiesStyleAttributeInfos;
			}
			List<AttributeConsolidationInfo> innerInfos = new List<AttributeConsolidationInfo>();
			if(this._InnerPropertiesStyleAttributeInfos != null) {
				foreach(HtmlElementStyleAttributesInfo info in _InnerPropertiesStyleAttributeInfos) {
					AttributeConsolidationInfo innerOne = null;
					if(innerPropertiesStyleAttributeInfos != null) {
						foreach(HtmlElementStyleAttributesInfo skinInfo in innerPropertiesStyleAttributeInfos) {
							innerOne = info.Consolidate(skinInfo);
							if(innerOne.Consolidated) {
								break;
							}
						}
					} else {
						// With no skin control info, each inner property is consolidated as a new
						// skin.
						innerOne = info.Consolidate();
					}
					if(innerOne != null && innerOne.Consolidated) {
						innerInfos.Add(innerOne);
					}
				}
			}
			result.InnerConsolidationInfos = innerInfos;
		}
		/// <summary>
		/// Merges this control into an existing skin control's info. A null info, a different tag
		/// name or a SkinID mismatch returns an empty result.
		/// </summary>
		public AttributeConsolidationInfo Consolidate(HtmlElementStyleAttributesInfo info, string skinID) {
			AttributeConsolidationInfo result = new AttributeConsolidationInfo();
			if(info == null)
				return result;
			if(this.Control.Name != info.Control.Name)
				return result;
			string consolidatedSkinId;
			if(!ConsolidateSkinID(skinID, out consolidatedSkinId))
				return result;
			List<HtmlAttribute> missingAttributes = GetMissingAttributes(info);
			// Parameters must be assigned first, because both builders below read
			// InnerConsolidationInfos and AttributesToDelete from the result.
			AssignConsolidationParameters(info, result, consolidatedSkinId, missingAttributes);
			result.ConsolidatedSkinControl = GetConsolidatedSkinControl(info, result, consolidatedSkinId, missingAttributes);
			result.ConsolidatedControl = GetConsolidatedControl(result, consolidatedSkinId);
			return result;
		}
		/// <summary>
		/// New-skin path: all themeable attributes are moved, and each inner property is
		/// consolidated on its own without a skin.
		/// </summary>
		private AttributeConsolidationInfo Consolidate(string skinID) {
			AttributeConsolidationInfo result = new AttributeConsolidationInfo();
			result.TargetControl = this.Control;
			result.AttributesToDelete = this._ThemeableAttributes;
			result.SkinID = skinID;
			List<AttributeConsolidationInfo> innerInfos = new List<AttributeConsolidationInfo>();
			if(this._InnerPropertiesStyleAttributeInfos != null) {
				foreach(HtmlElementStyleAttributesInfo info in _InnerPropertiesStyleAttributeInfos) {
					AttributeConsolidationInfo innerOne = info.Consolidate();
					if(innerOne.Consolidated) {
						innerInfos.Add(innerOne);
					}
				}
			}
			result.InnerConsolidationInfos = innerInfos;
			result.ConsolidatedSkinControl = CreateNewSkinControl(skinID);
			result.ConsolidatedControl = CreateNewControl(skinID);
			return result;
		}
		/// <summary>
		/// Returns null when there is no control. Otherwise it picks the new-skin path or the merge
		/// path and always sets TargetControl to this control.
		/// </summary>
		public AttributeConsolidationInfo Consolidate(HtmlElement skinControl, string skinID) {
			if(this.Control == null)
				return null;
			AttributeConsolidationInfo result;
			if(skinControl == null) {
				result = Consolidate(skinID);
			} else {
				HtmlElementStyleAttributesInfo info = new HtmlElementStyleAttributesInfo(skinControl);
				result = Consolidate(info, skinID);
			}
			result.TargetControl = this.Control;
			return result;
		}
		/// <summary>
		/// Setting the control reruns SetControl with the filter given at construction.
		/// </summary>
		public HtmlElement Control {
			get { return _Control; }
			set { SetControl(value); }
		}
		/// <summary>
		/// True when this element or any inner property element has at least one themeable
		/// attribute.
		/// </summary>
		public bool HasThemeableAttributes {
			get {
				if(_ThemeableAttributes != null && _ThemeableAttributes.Count > 0)
					return true;
				if(_InnerPropertiesStyleAttributeInfos != null) {
					foreach(HtmlElementStyleAttributesInfo info in _InnerPropertiesStyleAttributeInfos) {
						if(info.HasThemeableAttributes)
							return true;
					}
				}
				return false;
			}
		}
		public string ControlSkinID { get { return _ControlSkinID; } }
		public bool ControlHasSkinID { get { return !String.IsNullOrEmpty(this.ControlSkinID); } }
		public IEnumerable<HtmlAttribute> ThemeableAttributes { get { return _ThemeableAttributes; } }
	}
}
