/*
 * Static helpers for the move-method refactoring. They decide whether the command is offered at
 * the caret, turn a method or other language element back into source text through the CodeRush
 * language service, find the project item of a parsed file, and clear a file's read-only flag
 * before it is edited.
 */
using System.IO;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using EnvDTE;

namespace Refactor_MoveMethod {
	public sealed class MoveMethodHelper {
		/// <summary>
		/// The private constructor leaves only the static members usable.
		/// </summary>
		MoveMethodHelper() {
		}
		/// <summary>
		/// Passes only when nothing is selected and the caret lies inside the method's name range,
		/// so the command is offered on the name itself and not anywhere in the body.
		/// </summary>
		static bool IsValidSelection(Method method, TextViewSelection selection, SourcePoint caretPos) {
			if (method == null || selection == null)
				return false;
			if (selection.Exists)
				return false;
			return method.NameRange.Contains(caretPos);
		}
		public static ProjectItem FindProjectItem(SourceFile fileNode) {
			if (fileNode == null)
				return null;
			return CodeRush.Solution.Active.FindProjectItem(fileNode.Name);
		}
		public static string GenerateElementCode(LanguageElement element) {
			return GenerateElementCode(element, true);
		}
		public static string GenerateElementCode(LanguageElement element, bool removeLineTerminator) {
			if (element == null)
				return string.Empty;
			// The whole element is regenerated from the parse tree, so any changes made to the
			// element object are part of the emitted code.
			string result = CodeRush.Language.GenerateElement(element);
			if (removeLineTerminator)
				return CodeRush.StrUtil.RemoveLastLineTerminator(result);
			return result;
		}
		public static string GetMethodCode(Method method) {
			return GetMethodCode(method, true);
		}
		public static string GetMethodCode(Method method, bool removeLineTerminator) {
			if (method == null)
				return string.Empty;
			return GenerateElementCode(method, removeLineTerminator);
		}
		public static void MakeFileWritableIfNeeded(string path) {
			FileInfo fileInfo = new FileInfo(path);
			// Only the ReadOnly bit is cleared and every other attribute is kept; Refresh then
			// reloads the FileInfo's cached state.
			if ((fileInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) {
				fileInfo.Attributes &= ~FileAttributes.ReadOnly;
				fileInfo.Refresh();
			}
		}
		public static bool MoveMethodAvailable(Method method, TextViewSelection selection, SourcePoint caretPos) {
			if (method == null || selection == null)
				return false;
			// Abstract methods and bare prototypes have no body to move, so they are rejected
			// before the caret test runs.
			if (method.IsAbstract)
				return false;
			if (method is MethodPrototype)
				return false;
			if (!IsValidSelection(method, selection, caretPos))
				return false;
			return true;
		}
	}
}
