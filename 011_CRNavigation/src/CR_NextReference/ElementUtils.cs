/*
 * Turns parsed code elements into file source ranges that cover their names, so that navigation
 * can jump to references and declarations. The public entry points CanNavigateToName,
 * AddNameRanges and GetNameRanges resolve each file part through GetNameRange or
 * GetFileSourceRange. For method calls the range is taken from the call's source, destructor
 * ranges skip the leading tilde, and ranges inside macros can be dropped. Elements split over
 * several files take the plain per-file range, without the call, destructor or macro handling.
 * GetDeclaration maps an element to its declaration, preferring alias declarations and lifting
 * overrides to their base member.
 */
namespace CR_NextReference {
	using System;
	using System.Collections;

	using DevExpress.CodeRush.Core;
	using DevExpress.CodeRush.PlugInCore;
	using DevExpress.CodeRush.StructuralParser;

	public class ElementUtils {
		// private ctor
		private ElementUtils() {}

		#region ForOutside

		#region GetFileSourceRange
		/// <summary>
		/// Reads NameRanges and Files at the same index partNumber, treating them as parallel
		/// lists. It returns null when that index is past the last name range.
		/// </summary>
		private static FileSourceRange GetFileSourceRange(IElement element, int partNumber) {
			if(element == null)
				return null;
			if(element.NameRanges == null || partNumber >= element.NameRanges.Count)
				return null;
			SourceRange nameRange = (SourceRange)element.NameRanges[partNumber];
			// For an aliased namespace reference, the alias name range replaces the indexed name
			// range, but the file still comes from Files[partNumber].
			if(element is NamespaceReference) {
				NamespaceReference nr = element as NamespaceReference;
				if (nr.IsAlias)
					nameRange = nr.AliasNameRange;
			}
			return new FileSourceRange((SourceFile)element.Files[partNumber], nameRange);
		}

		// filter out file source ranges that are located inside macros
		private static bool IsRangeInMacro(FileSourceRange range) {
			if (range == null)
				return false;
			MacroInfo mi = SourceModelUtils.GetMacroInfo(range.File, range.Range);
			return mi != null;
		}
		private static bool IsDestructor(IElement element) {
			if(element == null)
				return false;
			if(element is IMethodElement || element is IMethodPrototypeElement) {
				if(element.Name != null)
					return element.Name.StartsWith("~");
			}
			return false;
		}
		private static FileSourceRange CorrectDestructorRange(FileSourceRange range) {
			if(range == null)
				return null;
			SourceRange correctedSourceRange = range.Range;
			// Moves the start one column right so the range begins after the tilde. For example,
			// "~Foo" at offsets 8 to 12 becomes 9 to 12 and covers just "Foo".
			correctedSourceRange = new SourceRange(correctedSourceRange.Start.Line, correctedSourceRange.Start.Offset + 1, correctedSourceRange.End.Line, correctedSourceRange.End.Offset);
			return new FileSourceRange(range.File, correctedSourceRange);
		}
		// returns file source range containing a reference name of the element, 
		// null otherwise (also when the name range is located in a macro)
		// if getMacroRanges is false, the ranges located in macros are not returned
		private static FileSourceRange GetNameRange(IElement element, int partNumber, bool getMacroRanges) {
			FileSourceRange res = null;
			// For a call, the name range comes from the called Source element rather than from the
			// call itself. If Source is null, res stays null.
			if(element is IMethodCallExpression) {
				IMethodCallExpression me = element as IMethodCallExpression;
				if(me.Source != null)
					res = GetFileSourceRange(me.Source, partNumber);
			}
			else if(element is IMethodCallStatement) {
				IMethodCallStatement me = element as IMethodCallStatement;
				if(me.Source != null)
					res = GetFileSourceRange(me.Source, partNumber);
			}
			else if(IsDestructor(element)) {
				FileSourceRange nameRange = GetFileSourceRange(element, partNumber);
				if(nameRange != null)
					res = CorrectDestructorRange(nameRange);
			}
			else
				res = GetFileSourceRange(element, partNumber);
			// The macro filter runs after whichever branch produced res. A null res passes
			// through, because IsRangeInMacro returns false for null.
			if(!getMacroRanges && IsRangeInMacro(res))
				return null;
			return res;
		}
		private static IElement GetAliasDeclaration(LanguageElement active) {
			if (active == null)
				return null;
			SourceTreeResolver res = ParserServices.SourceTreeResolver as SourceTreeResolver;
			// Switches alias resolution on for the shared resolver only for this lookup. The
			// finally block restores the previous setting even if the lookup throws. The "as" cast
			// gives null when the declaration found is not an alias declaration.
			bool prevResolveAliases = res.Options.ResolveAliases;
			res.Options.ResolveAliases = true;
			try {
				return res.FindFirstElementDeclaration(active) as IAliasDeclaration;
			} finally {
				res.Options.ResolveAliases = prevResolveAliases;
			}
		}
		#endregion

		#region CanNavigateToName
		// returns false if element or all its name ranges are in macros and getMacroRanges is false 
		public static bool CanNavigateToName(IElement element, bool getMacroRanges) {
			return CanNavigateToName(element, getMacroRanges, true);
		}
		public static bool CanNavigateToName(IElement element, bool getMacroRanges, bool navigateIntoDesignerCode) {
			if(element == null)
				return false;
			if(element.Files == null)
				return false;
			int count = element.Files.Count;
			// A single-file element gets the full GetNameRange handling, including the macro
			// filter. A multi-file element is accepted at the first part that is not a skipped
			// designer file and has a name range, with no macro check.
			if (count == 1) {
				if (!navigateIntoDesignerCode && SourceModelUtils.IsDesignerFile(element.FirstFile))
					return false;
				if(GetNameRange(element, 0, getMacroRanges) != null)
					return true;
			} else {
				for (int i = 0; i < count; i++) {
					if (!navigateIntoDesignerCode && SourceModelUtils.IsDesignerFile(element.Files[i]))
						continue;
					if(GetFileSourceRange(element, i) != null)
						return true;
				}
			}
			return false;
		}
		// returns true if at least one element in the collection has at least one reference name out of macro range
		public static bool CanNavigateToName(IElementCollection elements, bool getMacroRanges) {
			return CanNavigateToName(elements, getMacroRanges, true);
		}
		/// <summary>
		/// Returns true at the first element that can be navigated to. A null or empty collection
		/// gives false.
		/// </summary>
		public static bool CanNavigateToName(IElementCollection elements, bool getMacroRanges, bool navigateIntoDesignerCode) {
			if(elements == null)
				return false;
			int count = elements.Count;
			for(int i = 0; i < count; i++) {
				IElement curElement = elements[i];
				if(CanNavigateToName(curElement, getMacroRanges, navigateIntoDesignerCode))
					return true;
			}
			return false;
		}
		#endregion

		#region AddRanges
		public static void AddNameRanges(FileSourceRangeCollection coll, IElement element, bool getMacroRanges) {
			AddNameRanges(coll, element, getMacroRanges, true);
		}
		public static void AddNameRanges(FileSourceRangeCollection coll, IElement element, bool getMacroRanges, bool navigateIntoDesignerCode) {
			if(coll == null || element == null)
				return;
			if(element.Files == null)
				return;
			FileSourceRange range = null;
			int count = element.Files.Count;
			// Uses the same split as CanNavigateToName. A single-file element adds at most one
			// range, while a multi-file element adds one range for each non-designer part that has
			// a name range.
			if (count == 1) {
				if (!navigateIntoDesignerCode && (SourceModelUtils.IsDesignerFile(element.FirstFile)))
					return;
				range = GetNameRange(element, 0, getMacroRanges);
				if(range != null) {
					coll.Add(range);
					return;
				}
			} else {
				for (int i = 0; i < count; i++) {
					if (!navigateIntoDesignerCode && (SourceModelUtils.IsDesignerFile(element.Files[i])))
						continue;
					range = GetFileSourceRange(element, i);
					if (range != null)
						coll.Add(range);
				}
			}
		}

		public static void AddNameRanges(Hashtable elementsCache, FileSourceRangeCollection coll, IElementCollection elements, bool getMacroRanges) {
			AddNameRanges(elementsCache, coll, elements, getMacroRanges, true);
		}
		public static void AddNameRanges(Hashtable elementsCache, FileSourceRangeCollection coll, IElementCollection elements, bool getMacroRanges, bool navigateIntoDesignerCode) {
			if(coll == null || elements == null)
				return;
			int count = elements.Count;
			for(int i = 0; i < count; i++) {
				IElement element = elements[i];
				if(element != null) {
					// The cache records elements already handled, so an element that repeats
					// within the collection, or across calls sharing the cache, adds its ranges
					// once. With a null cache, every occurrence adds its ranges.
					if(elementsCache == null || !elementsCache.ContainsKey(element)) {
						if(elementsCache != null)
							elementsCache.Add(element, element);
						AddNameRanges(coll, element, getMacroRanges, navigateIntoDesignerCode);
					}
				}
			}
		}
		#endregion

		#region GetNameRanges
		/// <summary>
		/// Returns null for a null element or one without files. When every range is filtered out,
		/// it returns an empty collection instead.
		/// </summary>
		public static FileSourceRangeCollection GetNameRanges(IElement element, bool getMacroRanges, bool navigateIntoDesignerCode) {
			if(element == null || element.Files == null)
				return null;
			FileSourceRangeCollection res = new FileSourceRangeCollection();
			AddNameRanges(res, element, getMacroRanges, navigateIntoDesignerCode);
			return res;
		}
		#endregion

		#region GetDeclaration
		public static IMemberElement GetBaseMemberDeclaration(IMemberElement member) {
			// A non-override is returned unchanged. For an override, a new resolver with default
			// options finds the base member, and the member itself is returned when none is found.
			// member must not be null.
			if (!member.IsOverride)
				return member;
			IMemberElement baseMember = new SourceTreeResolver(new SourceTreeResolverOptions()).GetBaseMember(member);
			if (baseMember == null)
				return member;
			return baseMember;
		}

		public static IElement GetDeclaration(LanguageElement active) {
				// An HTML attribute is resolved by its value text rather than by the attribute
				// element.
				if (active is HtmlAttribute)
					return CodeRush.Source.GetDeclaration(active, ((HtmlAttribute)active).Value);

				IElement decl = GetAliasDeclaration(active);
				if (decl == null)
					decl = CodeRush.Source.GetDeclaration(active);

				// An implicit variable declaration that stands for a returned value is replaced by
				// the method that contains it.
				if (decl is IVariableDeclarationStatement) {
					IVariableDeclarationStatement ivd = decl as IVariableDeclarationStatement;
					if (ivd.IsImplicit && ivd.IsReturnedValue)
						decl = ivd.ParentMethod;
				}
				// Null and non-member declarations are returned as they are, while members are
				// lifted to their base declaration.
				if ((decl == null) || !(decl is IMemberElement))
					return decl;
				return GetBaseMemberDeclaration(decl as IMemberElement);
			}
		#endregion
		#endregion
	}
}
