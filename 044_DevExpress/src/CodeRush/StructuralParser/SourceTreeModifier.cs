/*
 * Translates a syntax tree by cloning it and running a rule collection over the clone. Translate
 * clones the element while keeping its parent link, strips SupportElement nodes from the clone,
 * then applies each rule in order, each rule receiving the tree the previous one produced. A
 * rule's EnumerationMode picks the walk: only the root, one post-order pass applying it wherever
 * supported, or repeated searches that rewrite the first match and restart. Exceptions raised
 * while rules run are logged and the clone is still returned. SetRules supplies the collection;
 * with none set, Translate returns the cleaned clone unchanged.
 */
using System;
using DevExpress.CodeRush.Common.Collections;
using DevExpress.CodeRush.StructuralParser.Diagnostics;

namespace DevExpress.CodeRush.StructuralParser {
	public class SourceTreeModifier {
		/// <summary>
		/// Null until SetRules is called; RuleCount then reports 0.
		/// </summary>
		protected SourceTreeModificationRuleCollection _Rules;
		public SourceTreeModifier() { }

		private void ReplaceNodeIfNeeded(LanguageElement oldElement, LanguageElement newElement) {
			LanguageElement.ReplaceChildElement(oldElement, newElement);
		}

		/// <summary>
		/// Works on a snapshot because replacing a child changes nodes mid-loop; stops at the first
		/// node where the rule fired and returns true so the caller can rescan.
		/// </summary>
		private bool ApplyRule(ISourceTreeModificationRule rule, NodeList nodes) {
			if (nodes == null || nodes.Count == 0)
				return false;
			int nCount = nodes.Count;
			NodeList localCopy = new NodeList();
			for (int i = 0; i < nCount; i++)
				localCopy.Add(nodes[i]);
			for (int i = 0; i < nCount; i++) {
				LanguageElement localCopyNode = localCopy[i] as LanguageElement;
				if (localCopyNode != null) {
					LanguageElement localCopyNodeAsElement = localCopyNode;
					bool ruleApplied = ApplyRule(rule, ref localCopyNodeAsElement);
					if (ruleApplied) {
						ReplaceNodeIfNeeded(localCopyNode, localCopyNodeAsElement);
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Pre-order search: the element itself first, then its detail nodes, then its ordinary
		/// nodes. A match at this level is returned through ref, and the caller splices it into the
		/// tree.
		/// </summary>
		private bool ApplyRule(ISourceTreeModificationRule rule, ref LanguageElement element) {
			if (element == null)
				return false;
			if (rule.Supports(element)) {
				element = rule.Execute(element);
				return true;
			}
			return ApplyRule(rule, element.DetailNodes) ||
				   ApplyRule(rule, element.Nodes);
		}

		/// <summary>
		/// Tests only the root; children are never visited in this mode.
		/// </summary>
		private LanguageElement ApplyRuleInSinglePass(ISourceTreeModificationRule rule, LanguageElement element) {
			if (!rule.Supports(element))
				return element;
			return rule.Execute(element);			
		}

		/// <summary>
		/// Children are rewritten before their parent, so the rule sees subtrees that are already
		/// translated when it checks the parent.
		/// </summary>
		private LanguageElement ApplyRuleRecursivelyInSinglePass(ISourceTreeModificationRule rule, LanguageElement element) {
			if (element == null)
				return null;
			// Apply to detail nodes
			ApplyRuleRecursivelyInSinglePass(rule, element.DetailNodes);
			// Apply to children
			ApplyRuleRecursivelyInSinglePass(rule, element.Nodes);
			// Apply to self
			if (rule.Supports(element)) {
				LanguageElement result = rule.Execute(element);
				// Splices the replacement into the parent; the result is also returned so the
				// root's replacement reaches the caller.
				ReplaceNodeIfNeeded(element, result);
				return result;
			}
			return element;
		}

		private void ApplyRuleRecursivelyInSinglePass(ISourceTreeModificationRule rule, NodeList nodes) {
			if (nodes == null || nodes.Count == 0)
				return;
			// Snapshot so that replacements made while walking do not shift indices in the live
			// list.
			int nCount = nodes.Count;
			NodeList localCopy = new NodeList();
			for (int i = 0; i < nCount; i++)
				localCopy.Add(nodes[i]);
			for (int i = 0; i < nCount; i++) {
				LanguageElement localCopyNode = localCopy[i] as LanguageElement;
				if (localCopyNode != null) {
					ApplyRuleRecursivelyInSinglePass(rule, localCopyNode);
				}
			}
		}

		private LanguageElement ApplyRuleRecursivelyInMultiPass(ISourceTreeModificationRule rule, LanguageElement element) {
			// Each loop rescans the whole tree from the root and ends only when no element
			// supports the rule, so Execute must produce elements the rule no longer supports.
			while (ApplyRule(rule, ref element)) { }
			return element;
		}

		protected virtual LanguageElement ApplyRuleWithMode(ISourceTreeModificationRule rule, LanguageElement element) {
			if (rule == null || element == null)
				return element;
			// A mode not listed leaves the element unchanged.
			switch (rule.EnumerationMode) {
				case SourceTreeEnumerationMode.SinglePass:
					return ApplyRuleInSinglePass(rule, element);
				case SourceTreeEnumerationMode.SingleRecursivePostOrderPass:
					return ApplyRuleRecursivelyInSinglePass(rule, element);
				case SourceTreeEnumerationMode.MultiRecursivePass:
					return ApplyRuleRecursivelyInMultiPass(rule, element);
			}
			return element;
		}

		private LanguageElement ApplyRulesWithMode(SourceTreeModificationRuleCollection rules, LanguageElement node) {
			if (rules == null || node == null) return node;
			int ruleCount = rules.Count;
			// Rules run in collection order: with rules A then B, B sees the tree A produced,
			// including a replaced root.
			for (int i = 0; i < ruleCount; i++)
				node = ApplyRuleWithMode(rules[i], node);
			return node;
		}

		protected LanguageElement ApplyRulesWithMode(LanguageElement node) {
			return ApplyRulesWithMode(_Rules, node);
		}

		#region CleanUpFromSupportElements
		private void CleanUpFromSupportElements(LanguageElement element) {
			if (element == null) return;
			LanguageElementCollection supportElements = new LanguageElementCollection();
			// Matches are collected first and removed afterwards so the tree is not changed while
			// it is being enumerated.
			foreach (SupportElement supportElement in new ElementEnumerable(element, typeof(SupportElement), true)) {
				supportElements.Add(supportElement);
			}
			int nCount = supportElements.Count;
			for (int i = 0; i < nCount; i++) {
				LanguageElement supportElement = supportElements[i];
				if (supportElement != null && supportElement.Parent != null) {
					// Detail nodes and ordinary nodes live in separate lists, so each kind needs
					// its own removal call.
					if (supportElement.IsDetailNode)
						supportElement.Parent.RemoveDetailNode(supportElement);
					else
						supportElement.Parent.RemoveNode(supportElement);
				}
			}
		}
		#endregion

		protected virtual LanguageElement CloneElementBeforeTranslate(LanguageElement element) {
			LanguageElement result = element.Clone() as LanguageElement;
			// The clone takes the original's Parent so walks upward from it see the same context;
			// the original tree is never modified.
			if (result != null && element.Parent != null)
				result.SetParent(element.Parent);
			return result;
		}
		public virtual void SetRules(SourceTreeModificationRuleCollection rules) {
			_Rules = rules;
		}
		public virtual LanguageElement Translate(LanguageElement element) {
			if (element == null)
				return element;
			LanguageElement clonedInput = CloneElementBeforeTranslate(element);
			CleanUpFromSupportElements(clonedInput);
			try {
				// If a rule throws, the assignment is skipped, and the returned clone keeps any
				// in-place edits that earlier rules already made.
				clonedInput = ApplyRulesWithMode(_Rules, clonedInput);
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
			return clonedInput;
		}
		public LanguageElementCollection Translate(LanguageElementCollection elements) {
			LanguageElementCollection result = new LanguageElementCollection();
			if (elements == null)
				return result;
			// Elements that translate to null are dropped, so the result can be shorter than the
			// input.
			foreach (LanguageElement element in elements) {
				LanguageElement translatedElement = Translate(element);
				if (translatedElement != null)
					result.Add(translatedElement);
			}
			return result;
		}
		/// <summary>
		/// Applies only the given rule, ignoring the stored collection, with no support-element
		/// cleanup and no exception logging.
		/// </summary>
		public virtual LanguageElement Translate(LanguageElement element, ISourceTreeModificationRule rule) {
			if (element == null || rule == null)
				return element;
			LanguageElement clonedInput = CloneElementBeforeTranslate(element);
			return ApplyRuleWithMode(rule, clonedInput);
		}
		public int RuleCount {
			get { return _Rules == null ? 0 : _Rules.Count; }
		}
	}
}
