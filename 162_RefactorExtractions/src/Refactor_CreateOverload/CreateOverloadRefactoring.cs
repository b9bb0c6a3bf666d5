using System;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.ZenmeRix.TextBuffers;
using TextView = DevExpress.CodeRush.Core.TextView;
using TextDocument = DevExpress.CodeRush.Core.TextDocument;
using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Diagnostics;
using System.Collections;

namespace Refactor_CreateOverload
{
	/// <summary>
	/// Builds a method overload from an existing method, pastes and formats it in the active
	/// document, and tracks which parameter is active while it is edited.
	/// </summary>
	public class CreateOverloadRefactoring
	{
		// language of refactoring (csharp, vb, sql, etc.)
		// initialized in the constructor
		private readonly string _LanguageID;
		// method's description
		// initialized in the constructor
		private readonly MethodDescription _MethodDescription;
		// the active text view
		// initialized in the constructor
		private readonly TextView _ActiveTextView;
		// the active document
		// initialized in the constructor
		private readonly TextDocument _ActiveDocument;

		#region Constructors
		///<summary>
		///common constructor
		///</summary>
		///<param name="method">method to create overload from it</param>
		///<param name="languageID">current language</param>
		///<param name="activeView">current text view</param>
		///<param name="activeDocument">current text document</param>
		public CreateOverloadRefactoring(Method method, string languageID, TextView activeView, TextDocument activeDocument)
		{
			if (method == null)
				throw new ArgumentNullException("method");

			_LanguageID = languageID;

			_ActiveTextView = activeView;
			_ActiveDocument = activeDocument;

			_MethodDescription = new MethodDescription(method, _LanguageID);
		}
		#endregion

		#region FindingMethods

		/// <summary>
		/// True when the range encloses the method or overlaps it partly at either end; a range
		/// that only touches the method's start or end does not count.
		/// </summary>
		private static bool IsMethodInRange(Method method, SourceRange range)
		{
			// Sanity check
			if (method == null || range == SourceRange.Empty)
				return false;

			// Check if the range contains the method
			// and range contains entirely the method
			if (range.Contains(method.Range))
				return true;

			// Range first, method second. Where range.end == method.start
			if (range.Start < method.Range.Start)
			{
				// Range end is in the method
				// Note that if range exactly after the method  (not intercepted)
				// range.End = method.End is > from this test
				if (method.Range.Contains(range.End) && range.End > method.Range.Start)
					return true;
			}

			// method first, range second. Where method.end == range.start
			// and method.start < range.end < method.end
			// and range.end > method.end
			// Note that if range exactly after the method  (not intercepted)
			// range.Start = method.End is > from this test
			if (method.Range.Contains(range.Start) && range.Start < method.Range.End && range.End > method.Range.End)
				return true;

			return false;
		}

		#endregion

		#region PasteToSource

		/// <summary>
		/// Builds the text to insert at the point: the trimmed expansion, with the method start
		/// marker replaced by the current line's indent, plus line breaks before and after as
		/// needed.
		/// </summary>
		private static string GetTotalExpansion(SourcePoint point,
												 MethodDescription description, bool useAllDeclaraions)
		{
			TextDocument activeDocument = CodeRush.Documents.ActiveTextDocument;

			string expansion = description.GetExpansion(useAllDeclaraions);

			if (expansion != null)
				expansion = expansion.Trim();

			string currentLine = activeDocument.GetLine(point.Line);
			string leadingWhiteSpace = CodeRush.StrUtil.GetLeadingWhiteSpace(currentLine);
			// Throws if GetExpansion returned null, since only the Trim step checks for it.
			expansion = expansion.Replace("<<:Method Start Marker:>>", leadingWhiteSpace);

			bool startLineTerminatorNeeded = CodeRush.StrUtil.IsStartLineTerminatorNeeded(activeDocument, point);
			bool endLineTerminatorNeeded = CodeRush.StrUtil.IsEndLineTerminatorNeeded(activeDocument, point);

			if (startLineTerminatorNeeded)
				expansion = "\r\n" + expansion;

			if (endLineTerminatorNeeded)
			{
				expansion = expansion + "\r\n";

				// add whitespace
				int column = activeDocument.OffsetToTabColumn(point.Line, point.Offset);
				// Pads continuation lines to the insertion column; for example, column 5 gives a
				// prefix of 4 spaces after every line break.
				if (column > 1)
				{
					string prefix = " ".PadRight(column - 1);
					expansion = expansion.Replace("\r\n", "\r\n" + prefix);
				}
			}

			return expansion;
		}

		/// <summary>
		/// Link tags are removed before insertion and restored afterwards at the matching document
		/// positions, so the pasted text holds no tag markup.
		/// </summary>
		private static SourceRange PasteExpansion(SourcePoint point, string expansion)
		{
			TextDocument activeDocument = CodeRush.Documents.ActiveTextDocument;

			// Sanity check
			if (activeDocument == null || point.IsEmpty || expansion == null || expansion == string.Empty)
				return SourceRange.Empty;

			// Keep background links
			// Remove html tags
			ArrayList backgroundLinkTags = ExpansionUtils.RemoveLinkTags(ref expansion);

			// Save link in a hash table
			Hashtable linkAtPoint = ExpansionUtils.SaveTagsAsLinks(expansion, backgroundLinkTags, point);

			// Paste expansion to the document
			SourceRange expansionRange = activeDocument.InsertText(point, expansion);

			// Restore background links from stored data
			ExpansionUtils.RestoreLinksToDocument(linkAtPoint);

			return expansionRange;
		}

		private static Union GetActiveUnion()
		{
			LanguageElement activeElement = CodeRush.Source.Active;
			if (activeElement == null) return null;

			if (activeElement is Union) return activeElement as Union;
			return activeElement.GetParent(LanguageElementType.Union) as Union;
		}

		// A function to get the scope in which to look for methods
		//
		// Private

		private static LanguageElement GetMethodScope()
		{
			// Try to get the class
			LanguageElement scope = CodeRush.Source.ActiveClassInterfaceStructOrModule;
			if (scope != null)
				return scope;

			// Try to get the union
			scope = GetActiveUnion();
			if (scope != null)
				return scope;

			// Try to get the namespace
			scope = CodeRush.Source.ActiveNamespace;
			if (scope != null)
				return scope;

			// Try to get the enclosing class
			LanguageElement active = CodeRush.Source.Active;
			if (active != null)
				scope = active.GetParent(LanguageElementType.Structure);
			if (scope != null)
				return scope;

			// Get directly the file node
			return CodeRush.Source.ActiveFileNode;
		}

		// A function to set code into text buffer and adjust method range
		//
		// This fucntion is used during paste expansion
		//
		// Public

		public static SourceRange SetExpansion(MethodDescription description, bool useAllDeclaraions, SourcePoint point)
		{
			SourceRange pasteRange = new SourceRange(point, point);
			return SetExpansion(description, useAllDeclaraions, pasteRange);
		}

		/// <summary>
		/// Everything runs inside one compound action, so a single undo reverts the removed
		/// selection, the paste and the formatting together.
		/// </summary>
		public static SourceRange SetExpansion(MethodDescription description, bool useAllDeclaraions, SourceRange pasteRange)
		{
			TextDocument activeDocument = CodeRush.Documents.ActiveTextDocument;

			// Sanity check
			if (activeDocument == null || description == null || pasteRange.IsEmpty)
				return SourceRange.Empty;

			// Handle to the new expansion
			SourceRange expansionRange = SourceRange.Empty;

			// Create a new undo engine to manage the change
			ICompoundAction compoundAction = activeDocument.NewCompoundAction("Create Overload refactoring");
			try
			{
				// If selection : remove it before paste
				if (pasteRange.End > pasteRange.Start)
				{
					// A non-empty range is treated as a selection and removed before the paste.
					activeDocument.SetText(pasteRange, string.Empty);
				}

				// Get the total expansion
				string expansion = GetTotalExpansion(pasteRange.Start, description, useAllDeclaraions);

				// Do the expansion
				expansionRange = PasteExpansion(pasteRange.Start, expansion);
				// Format the expansion
				if (!expansionRange.IsEmpty)
				{
					// Binding makes the range follow the edits made by Format; it is removed
					// afterwards so it stops tracking the document.
					expansionRange.BindToCode(activeDocument);
					activeDocument.Format(expansionRange, false, true);
					expansionRange.RemoveBinding();
				}
			}
			catch (Exception e)
			{
				// Errors are logged instead of thrown; the range returned may then be empty or
				// cover only part of the work.
				Log.SendMsg(string.Format("Create Overload has failed {0}", e.Message));
			}
			finally
			{
				// Close the undo engine and terminate the action 
				compoundAction.Close();
				// Force current document refresh 
				CodeRush.Source.ParseIfTextChanged();
			}

			return expansionRange;
		}

		///<summary>
		///Set code into activedocument and adjust method range
		///<param name="point">point to paste code to</param>
		///<param name="useAllDeclaraions">flag indicates paste all expansions</param>
		///</summary>
		public SourceRange SetExpansion(bool useAllDeclaraions, SourcePoint point)
		{
			return SetExpansion(_MethodDescription, useAllDeclaraions, point);
		}

		///<summary>
		///Set code into method range
		///<param name="useAllDeclaraions">flag indicates paste all expansions</param>
		///</summary>
		public SourceRange SetExpansion(bool useAllDeclaraions)
		{
			if (_MethodDescription == null)
				return SourceRange.Empty;
			// Pastes over the described method's own range, which replaces that text.
			return SetExpansion(_MethodDescription, useAllDeclaraions, _MethodDescription.Range);
		}
		#endregion

		#region Formatting
		// Format the active interface
		//
		// This function is used during interface Expansion
		//
		// Public
		public static void FormatActiveInterface()
		{
			if (CodeRush.Source == null ||
				CodeRush.Source.ActiveInterface == null ||
				CodeRush.Documents.ActiveTextDocument == null)
				return;

			Interface activeInterface = CodeRush.Source.ActiveInterface;
			CodeRush.Documents.ActiveTextDocument.Format(activeInterface.Range);
		}

		#endregion

		#region GetMethodFromRange
		public static Method GetMethodFromRange(SourceRange range)
		{
			return GetMethodFromRange(range, true);
		}

		/// <summary>
		/// Only direct children of the scope are checked, plus methods wrapped in a template
		/// modifier; the first match is returned.
		/// </summary>
		public static Method GetMethodFromRange(SourceRange range, bool moveCaretToMethod)
		{
			// Sanity check
			if (range == SourceRange.Empty)
				return null;

			// Get the method scope
			LanguageElement scope = GetMethodScope();

			// Sanity check
			if (scope == null)
			{
				Log.SendError("CreateOverload : can not get scope to find");
				return null;
			}

			// Try to look to the active scope and found the range belongs to a method
			for (int nodeIndex = 0; nodeIndex < scope.NodeCount; nodeIndex++)
			{
				// Get the node - try to cast to a method
				Method methodAtCurrentIndex = scope.Nodes[nodeIndex] as Method;

				// The node is a template
				// Try to cast to a method
				TemplateModifier templateAtCurrentIndex = scope.Nodes[nodeIndex] as TemplateModifier;
				if (templateAtCurrentIndex != null)
				{
					// A template wraps the method, so the method node is looked up one level down.
					methodAtCurrentIndex =
						templateAtCurrentIndex.FindChildByElementType(LanguageElementType.Method) as Method;
				}

				// Check if the method is in the range
				if (methodAtCurrentIndex != null && IsMethodInRange(methodAtCurrentIndex, range))
				{
					if (moveCaretToMethod)
						CodeRush.Caret.MoveTo(methodAtCurrentIndex.Range.Start);
					return methodAtCurrentIndex;
				}
			}

			return null;
		}
		#endregion

		#region RefreshByPaste

		// Function to refresh parameters range after paste
		// because after paste (especially after formatting expansion)
		// parameter's range is not correct

		public bool RefreshParamRanges(SourceRange newMethodRange)
		{
			// Try to find the method from the range
			Method method = GetMethodFromRange(newMethodRange);
			if (method == null)
			{
				Log.SendError(string.Format("CreateOverload : can not find method in range {0}", newMethodRange));
				return false;
			}

			_MethodDescription.RefreshParamRanges(method);
			return true;
		}

		#endregion

		#region Editing

		public void ChangeActiveParameter(MoveDirection direction)
		{
			_MethodDescription.ChangeActiveParam(direction);
		}

		/// <summary>
		/// Negative numbers are ignored; the upper bound is left to the method description.
		/// </summary>
		public void SetActiveParameter(int paramNumber)
		{
			if (paramNumber < 0)
				return;
			_MethodDescription.SetActiveParam(paramNumber);
		}

		public void InvertActiveParamSelection()
		{
			if (_MethodDescription == null ||
				_MethodDescription.ActiveParameter == null)
				return;

			_MethodDescription.ActiveParameter.InvertSelection();
		}

		public void RedrawParameters()
		{
			_MethodDescription.RedrawParameters(_ActiveTextView);
		}

		public void InvalidateDrawingParameters()
		{
			_MethodDescription.InvalidateDrawingParameters(_ActiveTextView);
		}
		#endregion

		#region Destructor
		/// <summary>
		/// Cancels the method description so it can release what it holds.
		/// </summary>
		public void FreeDatas()
		{
			if (_MethodDescription != null)
				_MethodDescription.Cancel();
		}
		#endregion

		#region Properties
		public MethodPrototype GetMethodPrototype()
		{
			if (_MethodDescription == null)
				return null;

			return _MethodDescription.GetMethodPrototype();
		}

		#region Accessors

		public TextView ActiveTextView
		{
			get { return _ActiveTextView; }
		}

		public TextDocument ActiveDocument
		{
			get { return _ActiveDocument; }
		}

		public ParamDeclaration ActiveParameter
		{
			get { return _MethodDescription.ActiveParameter; }
		}

		public SourceRange ActiveParameterRange
		{
			get
			{
				if (_MethodDescription == null)
					return SourceRange.Empty;
				return _MethodDescription.ActiveParameterRange;
			}
		}
		#endregion
		#endregion
	}
}
