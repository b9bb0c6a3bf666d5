/*
 * Post-processes a line diff by pairing each Delete record with an Add record and merging the pair
 * into one ModifyRec when the two lines look alike. A pair looks alike if the lowercased deleted
 * text, or its first word, occurs in the added text, or if few characters differ. A static
 * CodeComparer diffs the two lines character by character, and that diff travels inside the
 * ModifyRec. Other records pass through in input order. The input collection is changed as well,
 * because each merged Add is removed from it.
 */
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	public class ChangeProcessor {
		/// <summary>
		/// Used with INT_MaxLineLength by HasLowChangesNumber: a line counts as lightly changed
		/// when changes * 100, integer-divided by its length, is under 50.
		/// </summary>
		const int INT_DifferecesCount = 50;
		const int INT_MaxLineLength = 100;
		/// <summary>
		/// Shared by every call. GetSymbolChanges does not ask it to process modified lines, so
		/// ChangeProcessor never re-enters itself.
		/// </summary>
		static CodeComparer _Comparer;
		static ChangeProcessor() {
			_Comparer = new CodeComparer( );
		}///////////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Returns the text before the first space, the whole text if there is no space, or an
		/// empty string if the text starts with a space.
		/// </summary>
		static string GetFirstWord(string text) {
			int spaceInd = text.IndexOf(" ");
			if (spaceInd < 0)
				return text;
			return text.Substring(0, spaceInd);
		}///////////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Deleted "int x" against added "int y = 0" fails the whole-line test but passes on "int".
		/// A deleted line without spaces has itself as its first word, so it can only match as a
		/// whole.
		/// </summary>
		static bool HasCommonText(string delStr, string addStr) {
			delStr = delStr.ToLower();
			addStr = addStr.ToLower();
			if (addStr.IndexOf(delStr) >= 0)
				return true;
			string firstWord = GetFirstWord(delStr);
			if (CodeRush.StrUtil.IsNullOrEmpty(firstWord))
				return false;
			return addStr.IndexOf(firstWord) >= 0;
		}///////////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Counts Add and Delete records separately, ignores other kinds and returns the larger
		/// count: 3 adds and 5 deletes give 5.
		/// </summary>
		static int GetChangesCount(CodeChangeCollection changes) {
			if (changes == null || changes.Count == 0)
				return 0;
			int dels = 0;
			int adds = 0;
			int changesCount = changes.Count;
			for (int i = 0; i < changesCount; i++) {
				CodeChangeKind changeKind = changes[i].ChangeKind;
				if (changeKind == CodeChangeKind.Add) {
					adds++;
					continue;
				}
				if (changeKind != CodeChangeKind.Delete)
					continue;
				dels++;
			}
			return System.Math.Max(adds, dels);
		}///////////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Empty code never counts as low; no changes always does. For a 40-character line, 15
		/// changes give 1500/40 = 37, which is under 50, so true; 20 changes give 50, so false.
		/// </summary>
		static bool HasLowChangesNumber(string code, CodeChangeCollection symbolChanges) {
			if (CodeRush.StrUtil.IsNullOrEmpty(code))
				return false;
			int changesCount = GetChangesCount(symbolChanges);
			if (changesCount == 0)
				return true;
			return (changesCount * INT_MaxLineLength) / code.Length < INT_DifferecesCount;
		}///////////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Turns each character into its own "line", so the line comparer diffs characters. In its
		/// default mode it trims every whitespace character to empty, so a tab matches a space.
		/// </summary>
		static string[] GetSymbols(string text) {
			if (CodeRush.StrUtil.IsNullOrEmpty(text))
				return new string[0];
			int len = text.Length;
			string[] symbols = new string[len];
			for (int i = 0; i < len; i++)
				symbols[i] = text[i].ToString();
			return symbols;
		}///////////////////////////////////////////////////////////////////////////////
		static CodeChangeCollection GetSymbolChanges(string del, string add) {
			string[] delChars = GetSymbols(del);
			string[] addChars = GetSymbols(add);
			return _Comparer.GetChanges(delChars, addChars);
		}///////////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// The character diff is computed before the likeness tests, so the caller receives it even
		/// when HasCommonText decides the result alone.
		/// </summary>
		static bool CanTransformToModifiedRec(ChangeRec deleteRec, ChangeRec addRec, out CodeChangeCollection symbolChanges) {
			symbolChanges = null;
			if (deleteRec == null || addRec == null)
				return false;
			string delLine = deleteRec.ModifiedCode;
			string addLine = addRec.ModifiedCode;
			if (CodeRush.StrUtil.IsNullOrEmpty(delLine) || CodeRush.StrUtil.IsNullOrEmpty(addLine))
				return false;
			symbolChanges = GetSymbolChanges(delLine, addLine);
			return HasCommonText(delLine, addLine) || HasLowChangesNumber(delLine, symbolChanges);
		}///////////////////////////////////////////////////////////////////////////////
		static ChangeRec TransformToModifyRec(ChangeRec del, ChangeRec add, CodeChangeCollection symbolChanges) {
			if (del == null || add == null)
				return null;
			return new ModifyRec(add.ModifiedLine, del.SourceLine, add.ModifiedCode, del.SourceCode, symbolChanges);
		}///////////////////////////////////////////////////////////////////////////////
		static int GetCorrectionNumber(CodeChangeCollection changes, ChangeRec rec) {
			if (changes == null || rec == null || rec.ChangeKind != CodeChangeKind.Delete)
				return 0;
			int srcLine = rec.SourceLine;
			int modLine = rec.ModifiedLine;
			if (modLine >= srcLine)
				return 0;
			int result = 0;
			int count = changes.Count;
			for (int i = 0; i < count; i++) {
				bool isSameModLine = changes[i].ModifiedLine == rec.ModifiedLine;
				bool isLessSrcLine = changes[i].SourceLine < rec.SourceLine;
				bool hasSameChangeKind = changes[i].ChangeKind == rec.ChangeKind;
				bool locationSuits = isSameModLine && isLessSrcLine && hasSameChangeKind;
				if (locationSuits)
					result++;
			}
			return result;
		}///////////////////////////////////////////////////////////////////////////////
		public static CodeChangeCollection ProcessModifiedChanges(CodeChangeCollection changes) {
			// Null or empty input comes back as the same object; otherwise a new collection is
			// built.
			if (changes == null || changes.Count == 0)
				return changes;
			CodeChangeCollection result = new CodeChangeCollection();
			for (int i = 0; i <= changes.Count - 1; i++) {
				ChangeRec delRec = changes[i];
				if (delRec.ChangeKind != CodeChangeKind.Delete) {
					result.AddChangeRec(delRec);
					continue;
				}
				CodeChangeCollection symbolChanges;
				int corrNum = GetCorrectionNumber(changes, delRec);
				ChangeRec addRec = changes.Find(delRec.ModifiedLine + corrNum, CodeChangeKind.Add);
				if (addRec != null && CanTransformToModifiedRec(delRec, addRec, out symbolChanges)) {
					ChangeRec modRec = TransformToModifyRec(delRec, addRec, symbolChanges);
					result.AddChangeRec(modRec);
					// Drops the paired Add from the list this loop is walking, so an Add placed
					// after its Delete is not copied on as a plain Add.
					changes.Remove(addRec);
				}
				else
					result.AddChangeRec(delRec);
			}
			return result;
		}///////////////////////////////////////////////////////////////////////////////
	}
}
