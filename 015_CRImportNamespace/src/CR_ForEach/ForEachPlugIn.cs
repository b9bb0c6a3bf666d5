/*
 * Implements a ForEach text command that turns an expression such as "public property in base"
 * into a visibility filter, a target kind and a scope. It collects the matching child elements of
 * that scope and expands caller-named templates once for each element. txtCmdForEach_Execute
 * drives the flow: it parses the parameters, picks the scope (the active namespace, the base
 * types, or one element resolved by GetScopeElement), and builds ForEachNode lists through
 * GetFullTypeNames, AddChild and CheckForPartial for the ChainTemplate overloads. Before an item's
 * template expands, its name and type are stored through the Set string provider, and the element
 * itself is exposed through CodeRush.Templates.ForEachElement, which the DeclareOverrideItem
 * provider reads. A stack of current elements lets templates run nested ForEach commands, and
 * ranges reported by the AfterTemplateExpand event are merged so the result can be formatted once
 * at the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;

namespace CR_ForEach {
	public partial class ForEachPlugIn : StandardPlugIn {
		/// <summary>
		/// Recreated empty at the start of each command run; its text is inserted into the document
		/// after the templates have expanded.
		/// </summary>
		StringBuilder _Expansion;

      /// <summary>
      /// Holds the elements of enclosing ForEach runs while a nested run iterates; PushElement and
      /// PopElement are paired so the outer item comes back after each inner one.
      /// </summary>
      private Stack _ElementStack = new Stack();
      /// <summary>
      /// True only when the filter word is Abstract or MustOverride and no visibility keyword
      /// matched; reset at the start of every run and read by VisibilityMatches.
      /// </summary>
      private bool _LookingForAbstractMembers = false;
      /// <summary>
      /// The element whose templates are expanding now; the itemElement scope word returns it, so a
      /// nested ForEach can iterate the children of the current item.
      /// </summary>
      IElement _CurrentElement = null;
      /// <summary>
      /// Active element captured when the command starts, used by GetQualifiedTypeName when
      /// CodeRush.Source.Active is null during expansion; cleared when the command ends.
      /// </summary>
      LanguageElement _Active;

		public ForEachPlugIn() {
			InitializeComponent();
		}

      public override void InitializePlugIn() {
         base.InitializePlugIn();
         // Subscribed for the plug-in's lifetime so every template expansion range can be merged
         // into _TemplateExpandRange; FinalizePlugIn removes the same handler.
         EventNexus.AfterTemplateExpand += new AfterTemplateExpandEventHandler(EventNexus_AfterTemplateExpand);
      }

      public override void FinalizePlugIn() {
         EventNexus.AfterTemplateExpand -= new AfterTemplateExpandEventHandler(EventNexus_AfterTemplateExpand);
         base.FinalizePlugIn();
      }
		
		int GetInKeywordIndex(string[] tokens) {
			// Stops before the last token so a trailing "in" is never taken as the keyword, which
			// keeps the caller's read of the token after it in bounds.
			for (int i=0;i<tokens.Length-1 ;i++ ) {
				string token = tokens[i];
				if (IgnoreCaseMatch(token,"in"))
					return i;
			}
			return -1;
		}

		bool VisibilityMatch (string testFilter, MemberVisibility memberVisibility) {
			string result;
			// Compares against the active language's keyword when the language supplies one,
			// otherwise against the enum member's name; case is ignored either way.
			if (CodeRush.Language.GetVisibility(memberVisibility, out result))
				return IgnoreCaseMatch(testFilter, result);
         return IgnoreCaseMatch(testFilter,memberVisibility.ToString());
		}

		bool IgnoreCaseMatch (string testStr1, string testStr2) {
			return (string.Compare(testStr1, testStr2, true) == 0);
		}

		bool GetIterationParameters(string iterationExpression, out string scope, out string filter, out string targetItem) {

			targetItem = "";
			// Splits on single spaces only, so two adjacent spaces produce an empty token that
			// shifts the positions read below.
			string[] iterations = iterationExpression.Split(new char[]{' '});

			int inKeyWordIndex = GetInKeywordIndex(iterations);
         scope = "";
         filter = "";
         int targetItemIndex = 0;

         // For "public property in base" the tokens are public, property, in, base: "in" is at
         // index 2, so the scope is base, the target is property and the filter is public. Without
         // "in", as in the default "Public Member", the last token is the target and the scope
         // stays empty, which GetScopeElement treats as the active type.
         if (inKeyWordIndex >= 0) {
            scope = iterations[inKeyWordIndex+1];
            targetItemIndex = inKeyWordIndex-1;
         } else
            targetItemIndex = iterations.Length-1;

			// Reached only when "in" is the first token, which leaves no target word; the command
			// then does nothing.
			if (targetItemIndex < 0) return false;

			targetItem = iterations[targetItemIndex];
			// Only the single token right before the target becomes the filter; any earlier tokens
			// are ignored.
			if (targetItemIndex > 0)
				filter = iterations[targetItemIndex-1];
			return true;
		}

		MemberVisibility GetMemberVisibility (string filter) {
			// An empty or unrecognised filter yields Any, which the caller then tests for the
			// Abstract and MustOverride words. Each check compares the whole filter, so the order
			// matters only when two visibilities produce the same text, and then the first one
			// wins.
			if (filter == "") return MemberVisibility.Any;
			if (VisibilityMatch(filter, MemberVisibility.Public)) return MemberVisibility.Public;
			if (VisibilityMatch(filter, MemberVisibility.ProtectedOrInternal)) return MemberVisibility.ProtectedOrInternal;
			if (VisibilityMatch(filter, MemberVisibility.ProtectedAndInternal)) return MemberVisibility.ProtectedAndInternal;
			if (VisibilityMatch(filter, MemberVisibility.Protected)) return MemberVisibility.Protected;
			if (VisibilityMatch(filter, MemberVisibility.Private)) return MemberVisibility.Private;
			if (VisibilityMatch(filter, MemberVisibility.Internal)) return MemberVisibility.Internal;
			return MemberVisibility.Any;
		}

		/// <summary>
		/// The kind of element a target word names, singular or plural: Local, Field, Member,
		/// Statement and Element (all elements) are the plug-in's own kinds; any other word
		/// (Method, Property, Event, Class, Parameter...) is the element type of that name, Unknown
		/// when there is none. TargetMatches has no case of its own for Parameters, so a parameter
		/// is looked for by its element type.
		/// </summary>
		void GetTargetDetails(string targetItem, out LanguageElementType targetElementType, out TargetType targetType) {
			targetElementType = LanguageElementType.Unknown;
			targetType = TargetType.Other;
			// Plural words are reduced first: "Properties" becomes "Property" and "Methods"
			// becomes "Method", while a word ending in "ss" such as "Class" is left whole.
			string singular = targetItem;
			if (singular.EndsWith("ies", StringComparison.OrdinalIgnoreCase))
				singular = singular.Substring(0, singular.Length - 3) + "y";
			else if (singular.EndsWith("s", StringComparison.OrdinalIgnoreCase) && !singular.EndsWith("ss", StringComparison.OrdinalIgnoreCase))
				singular = singular.Substring(0, singular.Length - 1);
			if (IgnoreCaseMatch(singular, "Local"))
				targetType = TargetType.Locals;
			else if (IgnoreCaseMatch(singular, "Field"))
				targetType = TargetType.Fields;
			else if (IgnoreCaseMatch(singular, "Member"))
				targetType = TargetType.Members;
			else if (IgnoreCaseMatch(singular, "Statement"))
				targetType = TargetType.Statements;
			else if (IgnoreCaseMatch(singular, "Element") || IgnoreCaseMatch(singular, "AllElement"))
				targetType = TargetType.AllElements;
			else {
				LanguageElementType elementType;
				// The original word is also tried, so an element type name that itself ends in a
				// single s still parses after its stripped form fails; when both attempts fail,
				// the type stays Unknown.
				if (Enum.TryParse(singular, true, out elementType) || Enum.TryParse(targetItem, true, out elementType))
					targetElementType = elementType;
			}
		}

      IElement GetScopeElement(string scopeStr) {
         IElement result = null;

         // Scope words are matched without regard to case, and an empty scope, Me and this all
         // mean the active type. Any word not listed is looked up as a type name. If any branch
         // gives null, GetFullTypeNames returns null and nothing expands.
         if ((scopeStr == "") || IgnoreCaseMatch(scopeStr, "Me") || IgnoreCaseMatch(scopeStr, "this"))
				result = CodeRush.Source.ActiveType;
         else if (IgnoreCaseMatch(scopeStr, "Block"))
				result = CodeRush.Source.ActiveMethodOrPropertyAccessor;
         else if (IgnoreCaseMatch(scopeStr, "Method"))
				result = CodeRush.Source.ActiveMethod;
         else if (IgnoreCaseMatch(scopeStr, "itemElement"))
            result = _CurrentElement;
         else if (IgnoreCaseMatch(scopeStr, "Property"))
				result = CodeRush.Source.ActiveProperty;
         else if (IgnoreCaseMatch(scopeStr, "ClipType"))
            result = CodeRush.Clipboard.LastType;
         else if (IgnoreCaseMatch(scopeStr, "ClipClass"))
            result = CodeRush.Source.FindType(CodeRush.Clipboard.GetText());
         else if (IgnoreCaseMatch(scopeStr, "File"))
				result = CodeRush.Source.ActiveFileNode;
			else
            result = CodeRush.Source.FindType(scopeStr);

         return result;
      }
		
		bool VisibilityMatches (MemberVisibility memberVisibility, IElement node) {
			// With no visibility filter, the abstract search still narrows members: interface
			// members are rejected, and other members pass only when abstract, while non-member
			// nodes always pass. A real visibility filter admits only members that have exactly
			// that visibility.
			if (memberVisibility == MemberVisibility.Any) {
            if (_LookingForAbstractMembers && node is IMemberElement) {
               IMemberElement member = (IMemberElement)node;
               if (member.ParentType is IInterfaceElement)
                  return false;
               return member.IsAbstract;
            }

            return true;
         }
			
			if (!(node is IMemberElement)) return false;
			return ((IMemberElement)node).Visibility == memberVisibility;
		}

		bool TargetMatches (IElement node, IElement parent, LanguageElementType elementType, TargetType targetType) {
			// Fields must be declared directly in a class or struct, while locals and statements
			// must sit inside a member. When the node's element type doesn't fit the chosen kind,
			// the nested ifs fall through to the final false. Other compares the parsed element
			// type with the node's own, so a target word left as Unknown only matches nodes whose
			// type is Unknown.
			if (targetType == TargetType.AllElements) return true;
			if (targetType == TargetType.Members) return node is IMemberElement;

			if (targetType == TargetType.Fields)
				if (node.ElementType == LanguageElementType.Field || node.ElementType == LanguageElementType.FieldDeclarator)
               return (parent is IClassElement) || (parent is IStructElement);

			if (targetType == TargetType.Locals)
				if (node.ElementType == LanguageElementType.Variable || node.ElementType == LanguageElementType.InitializedVariable)
					return (node.ParentMember != null);

			if (targetType == TargetType.Statements)
				if ((node.ElementType == LanguageElementType.AssignmentStatement) || (node.ElementType == LanguageElementType.Statement) ||  (node.ElementType == LanguageElementType.Return))
					return (node.ParentMember != null);
			
			if (targetType == TargetType.Other)
				return (elementType == node.ElementType);

			return false;
		}

      string GetTypeName(Expression type) {
         return CodeRush.Language.GenerateExpressionCode(type);
      }

      string GetQualifiedTypeName(ITypeElement type) {
         return GetQualifiedTypeName(type, null);
      }

      string GetQualifiedTypeName(ITypeElement type, TypeReferenceExpression memberType) {
         // Qualifies the type relative to the active element, falling back to the element cached
         // when the command started.
         LanguageElement relativeTo = CodeRush.Source.Active;
         if (relativeTo == null)
            relativeTo = _Active;

         TypeReferenceExpression relativeQualifier = SourceModelUtils.GetRelativeQualifier(relativeTo, type);

         // Copying the member's type arguments keeps a generic member type's arguments in the
         // generated name.
         if (memberType != null)
            relativeQualifier.TypeArguments = memberType.TypeArguments;

         return CodeRush.Language.GenerateElement(relativeQualifier);
      }

      string GetEnumAlias(IEnumerationElement enumeration) {
         // Returns a name only when the enumeration is the clipboard's last type and the clipboard
         // entry's alias points at an expression with the enumeration's name; every other case
         // gives an empty string.
         if (enumeration == null)
            return string.Empty;

         if (CodeRush.Clipboard.LastEntry == null)
            return string.Empty;

         IAliasDeclaration alias = CodeRush.Clipboard.LastEntry.Alias;

         if ((alias == null) || (alias.Expression == null))
            return string.Empty;

         if ((enumeration == (IElement)CodeRush.Clipboard.LastType) && (enumeration.Name == alias.Expression.Name))
            return alias.AliasName;

         return string.Empty;
      }

      string GetMemberTypeName(IElement node, IElement parent) {
			string result = null;
			ITypeElement typeElement = null;
         // Used only by the branch for enum elements that aren't typed members, where the alias
         // replaces the enumeration's name.
         string alias = GetEnumAlias(parent as IEnumerationElement);

         // Typed members use the text of their declared type, replaced by a qualified name when
         // that type's declaration resolves; when no IHasType type is present, the member's
         // MemberTypeReference is used the same way.
         if ((node is IMemberElement) && (node is IHasType)) {
            IHasType member = (IHasType)node;

            if (member.Type != null) {
               TypeReferenceExpression memberType = (TypeReferenceExpression)member.Type.ToLanguageElement();
               result = GetTypeName(memberType);
               typeElement = CodeRush.Source.GetDeclaration(member.Type) as ITypeElement;

               if (typeElement != null)
                  result = GetQualifiedTypeName(typeElement, memberType);

            } else {

               Member memberElement = node.ToLanguageElement() as Member;

               if (memberElement != null) {
                  result = GetTypeName(memberElement.MemberTypeReference);
                  typeElement = CodeRush.Source.GetDeclaration(memberElement.MemberTypeReference) as ITypeElement;

                  if (typeElement != null)
                     result = GetQualifiedTypeName(typeElement, memberElement.MemberTypeReference);
               }
            }

            // An enum element whose type couldn't be read takes its parent type's name.
            if ((result == null) && (node is IEnumElement) && (parent is ITypeElement)) {
               typeElement = (ITypeElement)parent;
               result = GetQualifiedTypeName(typeElement);
            }

         } else if (node is ITypeElement) {
            typeElement = (ITypeElement)node;
				result = GetQualifiedTypeName(typeElement);

         } else if ((parent is IEnumerationElement) && (node is IEnumElement) && !string.IsNullOrEmpty(alias))
            result = alias;

			else if (parent is ITypeElement) {
            // Any other node inside a type reports the containing type's name; nodes without a
            // type parent report Unknown.
            typeElement = (ITypeElement)parent;
				result = GetQualifiedTypeName(typeElement);
				
         } else
				result = "Unknown";

         // Built-in types are converted to the language's simple name; every other name has its
         // namespace stripped.
         if (CodeRush.Language.IsBuiltInType(result))
            result = CodeRush.Language.GetSimpleTypeName(result);
         else
            result = CodeRush.Source.StripNamespace(result); // strip off namespace

			return result;
		}

		void ExpandTemplate(string template, ForEachNode forEachNode) {
			// Empty templates are skipped, which turns the optional first, between and last
			// templates into no-ops when they aren't given.
			if ((template == string.Empty) || (forEachNode == null))
				return;
			string itemName = forEachNode.Name;
			// The Set calls must come before the expansion, because the template reads these
			// values with «?Get(itemName)» and «?Get(itemType)».
			CodeRush.Strings.Get("Set", "itemName," + itemName);
			string itemType = forEachNode.MemberType;
			CodeRush.Strings.Get("Set", "itemType," + itemType);
			CodeRush.Templates.ExpandTemplate(template);
		}

      private void ChainTemplate (ForEachNode node, string templateToCall, string firstTemplate, string betweenTemplate, ref int numElementsIterated) {
         // Saves the outer item so a nested ForEach run inside these templates can replace
         // _CurrentElement; the finally block restores it even when an expansion throws.
         PushElement();
         try {
            _CurrentElement = node.Node;
            // Published so string providers such as DeclareOverrideItem see the item being
            // expanded.
            CodeRush.Templates.ForEachElement = _CurrentElement;
            // The count picks the prefix: the first item gets the first template and every later
            // item gets the between template, both before the main template. For items A, B and C
            // the order is first(A), main(A), between(B), main(B), between(C), main(C), and the
            // caller then adds last(C).
            if (numElementsIterated == 0)
               ExpandTemplate(firstTemplate, node);
            else if (numElementsIterated > 0)
               ExpandTemplate(betweenTemplate, node);
            ExpandTemplate(templateToCall, node);
            numElementsIterated++;
         } finally {
            PopElement();
         }
      }

      void ChainTemplate(string templateToCall, string firstTemplate, string betweenTemplate, string lastTemplate, List<ForEachNode> fullTypeNames) {
			// Each call starts the count at zero, so every list gets its own first, between and
			// last sequence.
			int numElementsIterated = 0;
			ForEachNode lastNode = ChainChildren(templateToCall, firstTemplate, betweenTemplate, ref numElementsIterated, fullTypeNames);
			// The last template runs only when at least one item was found. It receives the last
			// item's name and type, but _CurrentElement is not switched to that item; push and pop
			// keep the element stack balanced around it.
			if (lastNode != null) {
            PushElement();
            try {
               ExpandTemplate(lastTemplate, lastNode);
            } finally {
               PopElement();
            }
         }
		}

		ForEachNode ChainChildren(string templateToCall, string firstTemplate, string betweenTemplate, ref int numElementsIterated, List<ForEachNode> fullTypeNames) {
         // A null list, which an unresolved scope produces, yields null, so no last template runs.
         if (fullTypeNames == null)
            return null;
         int count = fullTypeNames.Count;
         ForEachNode lastNode = null;
         for (int i = 0; i < count; i++) {
            lastNode = fullTypeNames[i];
				ChainTemplate(lastNode, templateToCall, firstTemplate, betweenTemplate, ref numElementsIterated);
			}
			return lastNode;
		}

      INamespaceElement GetNamespaces(string name) {
         ProjectElement activeProject = CodeRush.Source.ActiveProject;
         if (activeProject == null)
            return null;

         // Returns null when there is no active project or the element found isn't a namespace.
         return activeProject.FindElementByFullName(name) as INamespaceElement;
      }

      private void ChainTemplateThroughAncestors(MemberVisibility memberVisibility, LanguageElementType targetElementType, TargetType targetType, string templateToCall, string firstTemplate, string betweenTemplate, string lastTemplate) {
         // Works only when the active type is a TypeDeclaration with base types; otherwise nothing
         // expands.
         TypeDeclaration activeType = CodeRush.Source.ActiveType as TypeDeclaration;
         if (activeType == null)
            return;

         ITypeElement[] baseTypes = activeType.GetBaseTypes();
         if (baseTypes == null)
            return;

         Dictionary<ITypeElement, List<ForEachNode>> fullTypeNameCollection = new Dictionary<ITypeElement, List<ForEachNode>>();

			// All base types are scanned before any template expands. Each base type's items are
			// then chained separately, in base-type order, each list with its own first, between
			// and last templates.
			foreach (ITypeElement typeElement in baseTypes) {
            List<ForEachNode> fullTypeNames = GetFullTypeNames(typeElement, memberVisibility, targetElementType, targetType);

            if (fullTypeNames != null)
               fullTypeNameCollection[typeElement] = fullTypeNames;
			}

			foreach (ITypeElement typeElement in baseTypes) {
            List<ForEachNode> fullTypeNames = fullTypeNameCollection[typeElement];

            ChainTemplate(templateToCall, firstTemplate, betweenTemplate, lastTemplate, fullTypeNames);
			}
		}

      private void ChainTemplateThroughNamespaces(MemberVisibility memberVisibility, LanguageElementType targetElementType, TargetType targetType, string templateToCall, string firstTemplate, string betweenTemplate, string lastTemplate) {
         Namespace activeNamespace = CodeRush.Source.ActiveNamespace;
         if (activeNamespace == null)
            return;

         // The active namespace is resolved by its full name through the active project, and the
         // children of that project element are iterated.
         string fullName = activeNamespace.FullName;
         INamespaceElement namespaces = GetNamespaces(fullName);
         if (namespaces == null)
            return;

         List<ForEachNode> fullTypeNames = GetFullTypeNames(namespaces, memberVisibility, targetElementType, targetType);
         ChainTemplate(templateToCall, firstTemplate, betweenTemplate, lastTemplate, fullTypeNames);
		}

      void EventNexus_AfterTemplateExpand(AfterTemplateExpandEventArgs ea) {
         // Runs for every template expansion, nested ones included, and grows one range that
         // covers all inserted code; the command resets the range to empty before it starts.
         _TemplateExpandRange = SourceRange.Union(_TemplateExpandRange, ea.Range);
      }

      SourceRange _TemplateExpandRange;

      void txtCmdForEach_Execute(ExecuteTextCommandEventArgs ea) {

         string iterationBounds = txtCmdForEach.Parameters.GetString("iterationBounds");
			string template = txtCmdForEach.Parameters.GetString("template");
			string firstTemplate = txtCmdForEach.Parameters.GetString("firstTemplate");
			string betweenTemplate = txtCmdForEach.Parameters.GetString("betweenTemplate");
			string lastTemplate = txtCmdForEach.Parameters.GetString("lastTemplate");

			string scope;
         string filter;
			string targetItem;

			// A malformed expression, one that starts with "in", ends the command before any state
			// changes or source update begins.
			if (!GetIterationParameters(iterationBounds, out scope, out filter, out targetItem))
				return;

         // Reset here so an abstract filter from an earlier run doesn't carry over.
         _LookingForAbstractMembers = false;

         LanguageElementType targetElementType;
			TargetType targetType;
			GetTargetDetails(targetItem, out targetElementType, out targetType);

			MemberVisibility memberVisibility = GetMemberVisibility(filter);

			// Abstract and MustOverride aren't visibilities, so they arrive as Any and switch on
			// the abstract-only test in VisibilityMatches instead.
			if (memberVisibility == MemberVisibility.Any){
				if (IgnoreCaseMatch(filter, "Abstract") || IgnoreCaseMatch(filter, "MustOverride"))
               _LookingForAbstractMembers = true;
         }

         // Source updates are batched until the EndUpdate in the finally block.
         CodeRush.Source.BeginUpdate();

         _Active = CodeRush.Source.Active; // cache this for subsequent calls. e.g., GetQualifiedTypeName
         _TemplateExpandRange = SourceRange.Empty;

			// The caller's setting is saved so the finally block can restore it; formatting is
			// suppressed only in the single-scope branch.
			bool suppressFormatting = CodeRush.Templates.SuppressFormattingForTemplateExpansion;

			try {
				_Expansion = new StringBuilder();
				// Namespace and base/inherited scopes have their own iteration paths; any other
				// scope word resolves to a single element.
				if (IgnoreCaseMatch (scope, "Namespace")) {
               ChainTemplateThroughNamespaces(memberVisibility, targetElementType, targetType, template, firstTemplate, betweenTemplate, lastTemplate);
				} else if (IgnoreCaseMatch (scope, "base") || IgnoreCaseMatch (scope, "inherited")) {
               ChainTemplateThroughAncestors(memberVisibility, targetElementType, targetType, template, firstTemplate, betweenTemplate, lastTemplate);
				} else {
               IElement scopeElement = GetScopeElement(scope);
					if (!suppressFormatting)
						CodeRush.Templates.SuppressFormattingForTemplateExpansion = true;
					List<ForEachNode> fullTypeNames = GetFullTypeNames(scopeElement, memberVisibility, targetElementType, targetType);
					ChainTemplate(template, firstTemplate, betweenTemplate, lastTemplate, fullTypeNames);
				}
				ea.TextDocument.ExpandText(SourcePoint.Empty,_Expansion.ToString());

            // only format if the TemplateExpandRange form the top-level containing mult^l iterations is non-empty
            // we have to do this now since the top-level (outermost) template may be empty, thinking it's the last or first template
            // and hence having an empty range but a nested template may do something which expands code and needs formatting
            if (!suppressFormatting && !_TemplateExpandRange.IsEmpty)
               ea.TextDocument.Format(_TemplateExpandRange);

         } finally {
				_Active = null; // null this out as it goes out of scope
				CodeRush.Templates.SuppressFormattingForTemplateExpansion = suppressFormatting;
				CodeRush.Source.EndUpdate();
			}
		}

      LanguageElementCollection GetPartialClasses (Class activeClass) {
         // Only partial classes are considered, and a class without a project also yields null.
         if ((activeClass == null) || !activeClass.IsPartial)
				return null;

         IProjectElement project = activeClass.Project;
         if (project == null)
            return null;

         IElement theType = null;

         // Symbol syncing is disabled only for the lookup and is turned back on in finally, even
         // if the lookup throws.
         project.SourceModel.DisableSymbolsSync();
         try {
            theType = project.FindElementByFullName(activeClass.FullName);
         } finally {
            project.SourceModel.EnableSymbolsSync();
         }

         if (theType == null)
            return null;

			// Converts every part of the found type into a language element so each part's nodes
			// can be walked.
			LanguageElementCollection partialClasses = LanguageElementRestorer.ConvertToLanguageElements(theType);

			if ((partialClasses == null) || (partialClasses.Count == 0))
				return null;

         LanguageElementCollection partialClassesToIterate = new LanguageElementCollection();
         // The scope part itself is excluded because GetFullTypeNames already collected its
         // children, and parts with no nodes are skipped.
         foreach (LanguageElement le in partialClasses) {
            if ((le != activeClass) && (le.NodeCount > 0))
               partialClassesToIterate.Add(le);
			}
         return partialClassesToIterate;
		}
		
      List<ForEachNode> GetFullTypeNames(IElement scopeElement, MemberVisibility memberVisibility, LanguageElementType targetElementType, TargetType targetType) {
			// A null scope returns null rather than an empty list, and ChainChildren treats that
			// as nothing to iterate.
			if (scopeElement == null)
            return null;

         IElementCollection nodes = scopeElement.Children;

         List<ForEachNode> result = new List<ForEachNode>();

			// Only direct children of the scope are examined, with no descent into nested blocks;
			// for a partial class, matches from the other parts follow the scope's own matches.
			AddChild (result, scopeElement, nodes, memberVisibility, targetElementType, targetType);
         CheckForPartial(result, scopeElement, memberVisibility, targetElementType, targetType);

			return result;
		}

      void CheckForPartial(List<ForEachNode> result, IElement scopeElement, MemberVisibility memberVisibility, LanguageElementType targetElementType, TargetType targetType) {
         // Tests the element type rather than the runtime type, so only class scopes pull in the
         // other partial parts.
         if (scopeElement.ElementType != LanguageElementType.Class)
            return;

         LanguageElementCollection partialClasses = GetPartialClasses(scopeElement as Class);

         if ((partialClasses == null) || (partialClasses.Count == 0))
            return;

         foreach (LanguageElement le in partialClasses) {
            NodeList nodeList = le.Nodes;
            // Each part is passed as the parent, so the field and type-name checks see that part's
            // own class.
            AddChild(result, le, nodeList, memberVisibility, targetElementType, targetType);
         }
		}

      void AddChild(List<ForEachNode> result, IElement scopeElement, NodeList scopeElementNodes, MemberVisibility memberVisibility, LanguageElementType targetElementType, TargetType targetType) {
         foreach (IElement node in scopeElementNodes) {
            // Visibility is tested before the target kind; each passing node records its type
            // name, its name and the node itself for the templates.
            if (VisibilityMatches(memberVisibility, node) && TargetMatches(node, scopeElement, targetElementType, targetType)) {
               string memberTypeName = GetMemberTypeName(node, scopeElement);
               result.Add(new ForEachNode(memberTypeName, node.Name, node));
            }
			}
		}

      void PopElement() {
         // An empty stack means no outer run is active, so the current element becomes null.
         if (_ElementStack.Count > 0)
            _CurrentElement = (IElement)_ElementStack.Pop();
         else
            _CurrentElement = null;

         // Kept in step with _CurrentElement so providers read the restored outer item.
         CodeRush.Templates.ForEachElement = _CurrentElement;
      }

      void PushElement() {
         // Null is never pushed: at the top level nothing is pushed, and the matching pop then
         // resets the current element to null.
         if (_CurrentElement != null)
            _ElementStack.Push(_CurrentElement);
      }

      private void strDeclareOverrideItem_GetString(GetStringEventArgs ea) {
         // Reads the item published by ChainTemplate, and sets no value when that item isn't a
         // member. The override code is generated for the active type, with the flag passed as the
         // negation of the member's IsAbstract.
         IElement CurrentMember = CodeRush.Templates.ForEachElement;
         ITypeElement CurrentType = CodeRush.Source.ActiveType as ITypeElement;

         if (CurrentMember is IMemberElement) {
            IMemberElement member = (IMemberElement)CurrentMember;
            ea.Value = SourceModelUtils.GetOverrideCode(member, CurrentType, !member.IsAbstract, string.Empty, string.Empty);
         }
      }
	}
}
