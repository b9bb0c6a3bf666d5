/*
 * Sorts and optionally relocates the namespace reference directives of a parsed document, then
 * applies the result as file changes. SortReferences is the entry point: it reparses changed text
 * and collects the reference groups. When moving is requested and possible, it queues a removal
 * change with Order 0 for each group that yields one and merges those groups into a single group.
 * Each group then becomes at most one rewrite change with Order 1: the references are regenerated
 * in sorted order together with their attached comments, either over the group's own span or at a
 * file or namespace insertion point. All changes are applied together with one formatting rule
 * switched off. TypeReferenceFilter separately records whether type names, qualified with a given
 * namespace, resolve to exactly that full name.
 */
namespace Refactor_OptimizeUsings
{
	using DevExpress.Refactor.Core;

	using DevExpress.CodeRush.Core;
	using DevExpress.CodeRush.PlugInCore;
	using DevExpress.CodeRush.StructuralParser;

	using System.Collections;
	using System.Windows.Forms;
	using System.Text;

	using ParserLanguage = DevExpress.CodeRush.StructuralParser.ParserLanguage;
	using ParserLanguageID = DevExpress.CodeRush.StructuralParser.ParserLanguageID;

	using System;
	using System.Collections.Generic;

	using StringBuilder = System.Text.StringBuilder;

	using FileChange = DevExpress.CodeRush.Core.Replacement.FileChange;
	using FileChangeCollection = DevExpress.CodeRush.Core.Replacement.FileChangeCollection;

	using LanguageElement = DevExpress.CodeRush.StructuralParser.LanguageElement;

	using LanguageElementCollection = DevExpress.CodeRush.StructuralParser.LanguageElementCollection;

	using SourcePoint = DevExpress.CodeRush.StructuralParser.SourcePoint;
	using SourceRange = DevExpress.CodeRush.StructuralParser.SourceRange;

	using TextDocument = DevExpress.CodeRush.Core.TextDocument;

	using SR = DevExpress.CodeRush.StructuralParser;

	using DevExpress.CodeRush.StructuralParser.CodeStyle;

	/// <summary>
	/// Holds only static helpers; the protected constructor blocks direct instantiation but still
	/// allows derived classes.
	/// </summary>
	public class SortReferencesHelper
	{
		protected SortReferencesHelper()
		{
		}

		/// <summary>
		/// Получить полный диапазон ссылки или Empty если ссылка равна null.
		/// </summary>
		private static SourceRange GetFullReferenceRange(TextDocument document, CodeElement reference)
		{
			if (reference == null)
				return SourceRange.Empty;

			// Вычисляем полное смещение ссылки, с комментариями расположеными на той же строке справа.
			SourceRange fullRange = reference.Range;
			Comment rightLinkedComment = null;
			SourcePoint referenceEndPoint = reference.Range.End;
			// Есть комментарии у элемента
			if (reference.CommentCount > 0)
			{
				int count = reference.CommentCount;
				for (int i = 0; i < count; ++i)
				{
					Comment comment = reference.Comments[i];
					SourcePoint commentStartPoint = comment.Range.Start;
					// Комментарий расположен справа и на той же строке
					if (commentStartPoint.Line == referenceEndPoint.Line && commentStartPoint.Offset > referenceEndPoint.Offset)
					{
						rightLinkedComment = comment;
					}
				}
			}

			if (rightLinkedComment != null) fullRange = new SourceRange(fullRange.Start, rightLinkedComment.Range.End);
			return fullRange;
		}

		/// <summary>
		/// Checks only the entries of the given collection: an element counts as inside when one
		/// directive's range wholly contains the element's range.
		/// </summary>
		private static bool InCompilerDirective(CompilerDirectiveCollection directives, LanguageElement element)
		{
			if (directives == null || directives.Count == 0 || element == null)
				return false;
			int directivesCount = directives.Count;
			for (int i = 0; i < directivesCount; ++i)
			{
				if (directives[i].Range.Contains(element.Range))
					return true;
			}
			return false;
		}

		/// <summary>
		/// A reference counts as movable only if it exists, has no parent region and lies in none
		/// of the file's compiler directives.
		/// </summary>
		private static bool CanMoveReference(SourceFile fileNode, NamespaceReference reference)
		{
			if (reference == null || reference.ParentRegion != null)
				return false;

			if (InCompilerDirective(fileNode.CompilerDirectives, reference))
				return false;

			return true;
		}

		/// <summary>
		/// Lines holding only whitespace count as empty. The loop runs from the last line to the
		/// first, so deleting a line does not shift the numbers of lines still to be visited.
		/// </summary>
		private static void DeleteEmptyLines(TextDocument document, SourceRange range)
		{
			if (range.IsEmpty) return;

			range = range.LogicalRange;
			for (int line = range.End.Line; line >= range.Start.Line; --line)
			{
				string txt = document.GetLine(line);
				if (txt != null) txt = txt.Trim();
				if (CodeRush.StrUtil.IsNullOrEmpty(txt))
					document.DeleteLine(line);
			}
		}

		/// <summary>
		/// All deletions go into one DocChangeElement, each replacing a reference's full range,
		/// including its trailing same-line comment, with empty text, and they run in one
		/// ExecuteAllChanges call. An entry that is not a NamespaceReference yields an empty range.
		/// </summary>
		private static void DeleteReferences(TextDocument document, LanguageElementCollection references)
		{
			CodeReplacer replacer = new CodeReplacer();
			DevExpress.CodeRush.Core.Replacement.DocChangeElement parentElement = new DevExpress.CodeRush.Core.Replacement.DocChangeElement(document);
			int count = references.Count;
			for (int i = 0; i < count; ++i)
			{
				NamespaceReference reference = references[i] as NamespaceReference;
				SourceRange range = GetFullReferenceRange(document, reference);
				DevExpress.CodeRush.Core.Replacement.SetTextChange change = new DevExpress.CodeRush.Core.Replacement.SetTextChange(parentElement, range, string.Empty);
				parentElement.AddChange(change);
			}
			replacer.AddChangeElement(parentElement);
			if (replacer != null)
				replacer.ExecuteAllChanges();
		}

		/// <summary>
		/// Unions the full ranges of all references, so the result spans from the first reference's
		/// start to the last one's trailing comment. An empty collection gives SourceRange.Empty.
		/// </summary>
		private static SourceRange GetTotalRange(TextDocument document, LanguageElementCollection references)
		{
			int count = references.Count;
			if (count == 0) return SourceRange.Empty;

			SourceRange range = GetFullReferenceRange(document, references[0] as CodeElement);
			for (int i = 1; i < count; ++i)
			{
				SourceRange subRange = GetFullReferenceRange(document, references[i] as CodeElement);
				range = SourceRange.Union(range, subRange);
			}
			return range;
		}

		/// <summary>
		/// startPoint is taken before any text is removed. The total range is bound to the document
		/// before deleting, and the finally block cleans up blank lines in it even if deletion
		/// throws. That cleanup and the removal of the binding happen only for a non-empty,
		/// non-degenerate range.
		/// </summary>
		private static void DeleteReferences(TextDocument document, LanguageElementCollection references,
			out SourcePoint startPoint)
		{
			int count = references.Count;

			SourceRange totalRange = GetTotalRange(document, references);
			startPoint = totalRange.Start;
			totalRange.BindToCode(document);
			try
			{
				DeleteReferences(document, references);
			}
			finally
			{
				if (!totalRange.IsEmpty && totalRange.Start != totalRange.End)
				{
					DeleteEmptyLines(document, totalRange);
					totalRange.RemoveBinding();
				}
			}
		}

		/// <summary>
		/// Only comments that start on lines above the element or below its last line are
		/// collected; same-line comments are skipped because GetFullReferenceRange already includes
		/// the one on the right. A non-empty scopeRange keeps only comments inside it. Clones are
		/// rendered through the active language. A null document or element leaves both outputs
		/// empty.
		/// </summary>
		private static void GetCommets(TextDocument document, SourceRange scopeRange, CodeElement element, out string prevLinesComments, out string nextLinesComments)
		{
			prevLinesComments = string.Empty;
			nextLinesComments = string.Empty;

			if (document == null || element == null) return;
			ElementList prevLinesCommentsList = new ElementList();
			ElementList nextLinesCommentsList = new ElementList();
			int count = element.CommentCount;
			for (int i = 0; i < count; ++i)
			{
				Comment comment = element.Comments[i];
				if (scopeRange.IsEmpty || scopeRange.Contains(comment.Range))
				{
					if (comment.Range.Start.Line < element.Range.Start.Line)
						prevLinesCommentsList.AddNode((comment.Clone() as LanguageElement));
					else if (comment.Range.Start.Line > element.Range.End.Line)
						nextLinesCommentsList.AddNode((comment.Clone() as LanguageElement));
				}
			}

			prevLinesComments = CodeRush.Language.GenerateElement(prevLinesCommentsList);
			nextLinesComments = CodeRush.Language.GenerateElement(nextLinesCommentsList);
		}

		/// <summary>
		/// Produces the preceding-line comments, then the reference text with its trailing comment,
		/// a CRLF, then the following-line comments. A null reference gives an empty full range and
		/// therefore an empty string.
		/// </summary>
		private static string GetReferenceExpansion(TextDocument document, SourceRange scopeRange, NamespaceReference reference)
		{
			SourceRange fullRange = GetFullReferenceRange(document, reference);
			if (fullRange.IsEmpty) return string.Empty;

			string refStr = document.GetText(fullRange);

			string prevLinesComments = null;
			string nextLinesComments = null;
			GetCommets(document, scopeRange, reference, out prevLinesComments, out nextLinesComments);

			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			if (!string.IsNullOrEmpty(prevLinesComments))
			{
				sb.Append(prevLinesComments);
			}
			sb.Append(refStr);
			sb.Append("\r\n");
			if (!string.IsNullOrEmpty(nextLinesComments))
			{
				sb.Append(nextLinesComments);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Concatenates expansions in the collection's current order, so calling this after the
		/// in-place sort writes the references out sorted.
		/// </summary>
		private static string GenerateReferences(TextDocument document, SourceRange scopeRange, LanguageElementCollection references)
		{
			StringBuilder referencNames = new StringBuilder();
			int count = references.Count;
			for (int i = 0; i < count; ++i)
			{
				NamespaceReference reference = references[i] as NamespaceReference;

				string namespaceName = GetReferenceExpansion(document, scopeRange, reference);

				referencNames.Append(namespaceName);
			}
			return referencNames.ToString();
		}

		/// <summary>
		/// In ByLength mode only the name lengths at each position are compared, so swapping two
		/// names of equal length counts as unchanged. Other modes compare the elements themselves,
		/// position by position.
		/// </summary>
		private static bool CollectionsAreEqual(LanguageElementCollection first, LanguageElementCollection second, NamespaceReferencesSortMode sortMode)
		{
			if (first == null || second == null)
				return false;
			if (first.Count != second.Count)
				return false;
			int count = first.Count;
			for (int i = 0; i < count; ++i)
			{
				LanguageElement element1 = (LanguageElement)first[i];
				LanguageElement element2 = (LanguageElement)second[i];
				if (element1 == null || element2 == null)
					return false;
				if (sortMode == NamespaceReferencesSortMode.ByLength)
				{
					int firstLength = !string.IsNullOrEmpty(element1.Name) ? element1.Name.Length : 0;
					int secondLength = !string.IsNullOrEmpty(element2.Name) ? element2.Name.Length : 0;
					if (firstLength != secondLength) return false;
				}
				else
				{
					if (element1 != element2)
						return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Sorts the caller's collection in place as a side effect and compares it with a snapshot
		/// taken before the sort. A null comparer returns false and leaves the order untouched.
		/// </summary>
		private static bool NeedSortReferences(LanguageElementCollection references, IComparer comparer, NamespaceReferencesSortMode sortMode)
		{
			if (comparer == null) return false;

			LanguageElementCollection compareNodes = new LanguageElementCollection();
			compareNodes.AddRange(references);

			references.Sort(comparer);

			return !CollectionsAreEqual(compareNodes, references, sortMode);
		}

		/// <summary>
		/// Namespace location: a move is needed when the file has a top-level namespace and the
		/// reference's parent is not the first one. File location: a move is needed when the parent
		/// is not the source file. Any other location never needs a move.
		/// </summary>
		private static bool NeedMoveReference(LanguageElement reference, NamespaceReferencesLocation location)
		{
			if (location == NamespaceReferencesLocation.Namespace)
			{
				Namespace firstNamespace = GetFirstNamespace(reference.GetSourceFile());
				return (firstNamespace != null) && (reference.Parent != firstNamespace);
			}
			else if (location == NamespaceReferencesLocation.File)
			{
				if (!(reference.Parent is SourceFile))
					return true;
			}
			return false;
		}

		/// <summary>
		/// The first line is left alone because it is inserted where the original indentation
		/// already stands. Example: "using A;\r\nusing B;" with "\t" becomes "using A;\r\n\tusing
		/// B;". Single-line code is returned unchanged.
		/// </summary>
		private static string AddLeadingWhiteSpaceToReferences(string code, string whiteSpace)
		{
			if (string.IsNullOrEmpty(code)) return string.Empty;
			string[] lines = CodeRush.StrUtil.SplitLines(code);
			if (lines.Length <= 1) return code;
			for (int i = 1; i < lines.Length; ++i)
				lines[i] = whiteSpace + lines[i];
			return CodeRush.StrUtil.JoinLines(lines, false);
		}
		/// <summary>
		/// Replaces the group's whole span with empty text. Returns null when the document, file or
		/// references are missing, or when a compiler directive lies within that span.
		/// </summary>
		private static FileChange GetNamespaceGroupRemoveChange(TextDocument document, NamespaceReferenceGroup group)
		{
			if (document == null || group == null) return null;

			SourceFile file = document.FileNode as SourceFile;
			if (file == null) return null;

			LanguageElementCollection references = group.References;
			if (references == null || references.Count == 0) return null;

			if (CompilerDirectivesExist(document, references)) return null;

			SourceRange fullRange = GetTotalRange(document, references);
			return new FileChange(file.FilePath, fullRange, "");
		}

		/// <summary>
		/// Returns the start of the file's first child that is a LanguageElement, and (1,1) when
		/// there is none.
		/// </summary>
		private static SourcePoint GetFileInsertionPoint(SourceFile file)
		{
			foreach (object child in file.Nodes) //-V3089
			{
				LanguageElement element = child as LanguageElement;
				if (element != null)
					return (element.Range.Start);
			}
			return new SourcePoint(1, 1);
		}

		private static Namespace GetFirstNamespace(SourceFile file)
		{
			if (file == null) return null;
			foreach (object child in file.Nodes) //-V3089
			{
				Namespace element = child as Namespace;
				if (element != null)
					return (element);
			}
			return null;
		}

		/// <summary>
		/// Inserts inside the first top-level namespace, before its first child, or at the start of
		/// its block when it is empty. Without a namespace, falls back to the file insertion point.
		/// </summary>
		private static SourcePoint GetNamespaceInsertionPoint(SourceFile file)
		{
			Namespace element = GetFirstNamespace(file);
			if (element == null) return GetFileInsertionPoint(file);
			if (element.FirstChild != null)
				return element.FirstChild.Range.Start;
			return element.BlockCodeRange.Start;
		}

		/// <summary>
		/// NeedSortReferences leaves references sorted, and GenerateReferences relies on that
		/// order. When moving, the target becomes an empty range at the insertion point, so the
		/// text is inserted there while the separate Order 0 change removes the original span. Any
		/// exception makes the group yield no change.
		/// </summary>
		private static FileChange GetNamespaceGroupChange(TextDocument document, NamespaceReferenceGroup group, NamespaceReferencesSortMode sortMode, bool sortSystemReferences, bool moveReferences, NamespaceReferencesLocation location)
		{
			if (document == null || group == null) return null;

			SourceFile file = document.FileNode as SourceFile;
			if (file == null) return null;

			LanguageElementCollection references = group.References;
			if (references == null || references.Count == 0) return null;

			if (CompilerDirectivesExist(document, references)) return null;

			NamespaceReferenceComparer referenceCompaper = new NamespaceReferenceComparer(sortMode);
			referenceCompaper.SortSystemReferences = sortSystemReferences;
			bool needSortRefs;
			bool needMoveRefs;
			needSortRefs = NeedSortReferences(references, referenceCompaper, sortMode) && ((references.Count > 1) || (sortMode == NamespaceReferencesSortMode.ByLength));
			needMoveRefs = moveReferences && CanMoveReferences(references, location);
			if (!needSortRefs && !needMoveRefs)
				return null;
			try
			{
				SourceRange fullRange = GetTotalRange(document, references);
				if (needMoveRefs)
				{
					SourcePoint pt = GetFileInsertionPoint(file);
					if (location == NamespaceReferencesLocation.Namespace)
					{
						pt = GetNamespaceInsertionPoint(file);
					}
					fullRange = new SourceRange(pt);
				}

				// The scope range limits which comments are carried along; an empty scope takes
				// every attached comment. The range ends at the last reference's end, before its
				// line break, so the text ends there too.
				string referenceCode = CodeRush.StrUtil.RemoveLastLineTerminator(GenerateReferences(document, fullRange, references));
				// The indentation of the target line is reused for every line after the first.
				// When moving, a line break plus that indentation is appended so the code that
				// followed keeps its line and indent. Example: inserting before "\tclass C" yields
				// "using A;\r\n\tusing B;\r\n\t" ahead of "class C".
				string endOfFullRange = document.GetLine(fullRange.Start.Line);
				string endOfFullRangeTrimStart = CodeRush.StrUtil.GetLeadingWhiteSpace(endOfFullRange);
				referenceCode = AddLeadingWhiteSpaceToReferences(referenceCode, endOfFullRangeTrimStart);
				if (needMoveRefs)
				{
					referenceCode = CodeRush.StrUtil.AddLineTerminatorIfNecessery(referenceCode);
					referenceCode += endOfFullRangeTrimStart;
				}
				return new FileChange(file.FilePath, fullRange, referenceCode);
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// While changes are applied, the rule changer turns "Adjust code style on autoformat" off
		/// for the active language, and the using block disposes it afterwards.
		/// </summary>
		private static void ApplyChanges(FileChangeCollection changes, ArrayList formatRanges)
		{
			if (changes == null || changes.Count == 0) return;
			using (DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting.IRuleChanger formatOff = CodeRush.CodeStyle.Formatting.GetRuleChanger(ParserLanguage.FromString(CodeRush.Language.Active)))
			{
				formatOff.AddRuleValue("Adjust code style on autoformat", false);
				CodeRush.File.ApplyChanges(changes, true, false);
			}
		}

		/// <summary>
		/// Returns true when a directive under the document's directive root lies wholly within the
		/// references' total span. Such groups get neither a removal change nor a rewrite change.
		/// </summary>
		internal static bool CompilerDirectivesExist(TextDocument document, LanguageElementCollection references)
		{
			if (document == null || references == null) return false;
			CompilerDirective root = document.CompilerDirectiveRootNode;
			if (root == null) return false;
			SourceRange range = GetTotalRange(document, references);
			foreach (CompilerDirective directive in root)
			{
				if (range.Contains(directive.Range))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Returns true as soon as one reference needs moving to the given location; an empty
		/// collection returns false.
		/// </summary>
		public static bool CanMoveReferences(LanguageElementCollection references, NamespaceReferencesLocation namespaceReferencesLocation)
		{
			foreach (LanguageElement reference in references)
			{
				if (NeedMoveReference(reference, namespaceReferencesLocation))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Fewer than two references never need sorting. When sortPassedReferences is false a copy
		/// is sorted, which keeps the caller's order; when it is true the caller's collection
		/// itself ends up sorted.
		/// </summary>
		public static bool CanSortReferences(LanguageElementCollection references, NamespaceReferencesSortMode sortMode, bool sortSystemReferences, bool sortPassedReferences)
		{
			if (references == null || references.Count <= 1)
				return false;
			LanguageElementCollection collection;
			if (!sortPassedReferences)
			{
				collection = new LanguageElementCollection();
				collection.AddRange(references);
			}
			else
				collection = references;
			NamespaceReferenceComparer referenceCompaper = new NamespaceReferenceComparer(sortMode);
			referenceCompaper.SortSystemReferences = sortSystemReferences;
			return NeedSortReferences(collection, referenceCompaper, sortMode);
		}

		/// <summary>
		/// Returns true when any group in the file holds a reference that needs moving; a file with
		/// no groups returns false.
		/// </summary>
		public static bool CanMoveReferences(SourceFile fileNode, NamespaceReferencesLocation location)
		{
			NamespaceReferenceGroup[] groups = NamespaceReferencesHelper.GetNamespaceReferenceGroupsFromFile(fileNode);
			if (groups == null || groups.Length == 0)
				return false;
			foreach (NamespaceReferenceGroup group in groups)
			{
				if (CanMoveReferences(group.References, location))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Returns true when sortingMode is not None and at least one group would change order.
		/// Each check sorts a copy, so the groups keep their order.
		/// </summary>
		public static bool CanMoveReferences(SourceFile fileNode, NamespaceReferencesSortMode sortingMode, bool sortSystemReferences)
		{
			if (sortingMode == NamespaceReferencesSortMode.None)
				return false;
			NamespaceReferenceGroup[] groups = NamespaceReferencesHelper.GetNamespaceReferenceGroupsFromFile(fileNode);
			if (groups == null || groups.Length == 0)
				return false;
			foreach (NamespaceReferenceGroup group in groups)
			{
				if (CanSortReferences(group.References, sortingMode, sortSystemReferences, false))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Returns early when there is nothing to sort or move, when the file node is not a
		/// SourceFile, or when the file has no groups. Removal changes get Order 0 and rewrite
		/// changes Order 1.
		/// </summary>
		public static void SortReferences(TextDocument document, NamespaceReferencesSortMode sortMode, bool sortSystemReferences, bool moveReferences, NamespaceReferencesLocation namespaceReferencesLocation)
		{
			if (document == null || ((sortMode == NamespaceReferencesSortMode.None) && !moveReferences))
				return;

			CodeRush.Source.ParseIfTextChanged();
			SourceFile fileNode = document.FileNode as SourceFile;
			if (fileNode == null) return;

			NamespaceReferenceGroup[] groups = NamespaceReferencesHelper.GetNamespaceReferenceGroupsFromFile(fileNode);
			if (groups == null || groups.Length == 0)
				return;
			ArrayList formatRanges = new ArrayList();
			FileChangeCollection changes = new FileChangeCollection();
			if (moveReferences && CanMoveReferences(fileNode, namespaceReferencesLocation))
			{
				List<NamespaceReferenceGroup> configMovedGroups = new List<NamespaceReferenceGroup>();
				for (int i = 0; i < groups.Length; ++i)
				{
					NamespaceReferenceGroup group = groups[i];
					FileChange change = GetNamespaceGroupRemoveChange(document, group);
					if (change != null)
					{
						change.Order = 0;
						changes.Add(change);
						configMovedGroups.Add(group);
					}
				}
				// Only groups that produced a removal change go into the merge. A group skipped
				// because of compiler directives is neither removed nor rewritten.
				groups = new NamespaceReferenceGroup[] { NamespaceReferenceGroup.Merge(configMovedGroups.ToArray()) };
			}

			for (int i = 0; i < groups.Length; ++i)
			{
				NamespaceReferenceGroup group = groups[i];
				FileChange change = GetNamespaceGroupChange(document, group, sortMode, sortSystemReferences, moveReferences, namespaceReferencesLocation);
				if (change != null)
				{
					change.Order = 1;
					changes.Add(change);
					formatRanges.Add(new FormatRange(document, change.Range));
				}
			}

			ApplyChanges(changes, formatRanges);
		}
	}

	/// <summary>
	/// Walks elements and, for each distinct simple type name, checks that the name qualified with
	/// _NameSpace resolves to an element whose full name matches exactly. The first mismatch clears
	/// _Valid, after which the walk stops descending and accepts nothing.
	/// </summary>
	internal class TypeReferenceFilter : ElementFilterBase
	{
		private SourceTreeResolver _Resolver;
		private string _NameSpace;
		/// <summary>
		/// Names already examined, so each distinct name is resolved at most once.
		/// </summary>
		private Hashtable _Names = new Hashtable();
		/// <summary>
		/// Starts true and is only ever set to false.
		/// </summary>
		private bool _Valid = true;
		public TypeReferenceFilter(SourceTreeResolver resolver, string name)
		{
			_Resolver = resolver;
			_NameSpace = name;
		}

		/// <summary>
		/// The walk does not descend into namespace references, alias declarations, type references
		/// or enum elements, nor below anything once a mismatch has been found.
		/// </summary>
		public override bool SkipChildren(IElement element)
		{
			return element is INamespaceReference ||
				element is IAliasDeclaration ||
				element is ITypeReferenceExpression ||
				element is IEnumElement ||
				!_Valid;
		}

		/// <summary>
		/// Only type references without a BaseType are considered. The name is recorded before
		/// resolving, so names that fail to resolve are not retried. Example: _NameSpace "N" and
		/// name "Foo" give "N.Foo"; a resolved FullName of "M.Foo" fails the case-sensitive
		/// comparison and clears _Valid. If the qualified lookup returns null, _Valid keeps its
		/// value.
		/// </summary>
		public override bool Apply(IElement element)
		{
			if (!_Valid || element == null) return false;
			ITypeReferenceExpression typeRef = element as ITypeReferenceExpression;
			if (typeRef == null || typeRef.BaseType != null) return false;

			string nm = element.Name;
			if (_Names.Contains(nm))
				return false;
			_Names.Add(nm, null);
			if (_Resolver.ResolveType(element as ITypeReferenceExpression) == null)
				return false;
			string fullName = _NameSpace + "." + nm;
			IElement resolvedElement = _Resolver.ResolveType(element, fullName);
			if (resolvedElement != null)
				_Valid = string.Compare(fullName, resolvedElement.FullName, false) == 0;
			return true;
		}

		/// <summary>
		/// Stays true until some qualified name resolves to an element with a different full name.
		/// </summary>
		public bool AmbiguityValidated { get { return _Valid; } }
	}
}
