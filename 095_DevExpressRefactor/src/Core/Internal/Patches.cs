/*
 * Appends a generic type modifier, read as raw source text from a parsed element, to a CodeDom
 * method's name. GetGenericModifier returns null unless the element is a generic
 * AccessSpecifiedElement whose document is a TextDocument. The two-argument PatchGenericName
 * passes that result to the one-argument form, which leaves the name untouched when the method is
 * null or the modifier is null or empty.
 */
using System;
using System.CodeDom;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Text;

namespace DevExpress.Refactor.Core.Internal {
	public class Patches {
		public static void PatchGenericName(CodeMemberMethod method, string modifier) {
			if (method == null)
				return;
			if (modifier == null || modifier.Length == 0)
				return;
			method.Name += StringUtils.AddTypeTagsToText(modifier);
		}
		public static void PatchGenericName(LanguageElement target, CodeMemberMethod method) {
			string genericModifier = GetGenericModifier(target);
			PatchGenericName(method, genericModifier);
		}
		public static string GetGenericModifier(LanguageElement target) {
			if (target == null)
				return null;
			if (!(target is AccessSpecifiedElement))
				return null;
			AccessSpecifiedElement theElement = (AccessSpecifiedElement)target;
			if (!theElement.IsGeneric)
				return null;
			SourceRange range = theElement.GenericModifier.Range;
			TextDocument doc = theElement.Document as TextDocument;
			if (doc == null)
				return null;
			return doc.GetText(range);
		}
	}
}
