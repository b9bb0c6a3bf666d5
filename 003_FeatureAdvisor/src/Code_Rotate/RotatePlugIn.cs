/*
 * Offers two code providers that rewrite selected code for a 90-degree turn or a mirror image in
 * two-dimensional coordinates. For a selection it finds ranges inside element names whose whole
 * name or camel-case parts match a word table (left/top, X/Y, Width/Height and so on). For
 * mirroring it also finds the +, -, ++, --, += and -= operators around those names.
 * CheckAvailability computes these ranges and caches them per direction, and PreparePreview draws
 * strikethroughs and replacement text from that cache. Apply recomputes the ranges and replaces
 * each one with its table value as a single named change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Interop;
using DevExpress.CodeRush.Common;
using DevExpress.Refactor;
using DevExpress.Refactor.Core;
using Replacement = DevExpress.CodeRush.Core.Replacement;

namespace Code_Rotate
{
	public class RotatePlugIn : StandardPlugIn
	{
		/// <summary>
		/// Built lazily by Rotate180Dictionary; pairs each word with its opposite in the same case
		/// and swaps + with - and ++ with --.
		/// </summary>
		private Dictionary<string, string> _Rotate180Dictionary;
		/// <summary>
		/// Built lazily by Rotate90Dictionary; exchanges horizontal and vertical terms such as X/Y,
		/// Width/Height, row/column and Sin/Cos.
		/// </summary>
		private Dictionary<string, string> _Rotate90Dictionary;
		/// <summary>
		/// Cached by IsAvailable for the 90-degree provider and read by GetStrikesRanges during
		/// preview; null until an availability check has run, or when nothing was selected.
		/// </summary>
		private SourceRangeCollection _90RotatebleRanges;
		/// <summary>
		/// The same cache for the mirror provider.
		/// </summary>
		private SourceRangeCollection _180RotatebleRanges;
		/// <summary>
		/// Written only by PreparePreview, to choose which cache the strikethrough pass reads.
		/// </summary>
		private bool _Is180Rotate;
		private IContainer components;
		private CodeProvider rpRotate90;
		private CodeProvider rpRotate180;

		public RotatePlugIn()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			this.rpRotate90 = new CodeProvider(this.components);
			this.rpRotate180 = new CodeProvider(this.components);
			((ISupportInitialize)(this.rpRotate90)).BeginInit();
			((ISupportInitialize)(this.rpRotate180)).BeginInit();
			((ISupportInitialize)(this)).BeginInit();
			// 
			// rpRotate90
			// 
			this.rpRotate90.ActionHintText = "Rotate90Degrees";
			this.rpRotate90.AutoActivate = true;
			this.rpRotate90.AutoUndo = false;
			this.rpRotate90.Description = "Modifies code working in two-dimensional coordinate space so it operates at a 90-degree shift.";
			this.rpRotate90.DisplayName = "Rotate 90 Degrees";
			this.rpRotate90.ProviderName = "Rotate 90 Degrees";
			this.rpRotate90.Register = true;
			this.rpRotate90.Apply += new ApplyRefactoringEventHandler(this.rpRotate90_Apply);
			this.rpRotate90.CheckAvailability += new CheckAvailabilityEventHandler(this.rpRotate90_CheckAvailability);
			this.rpRotate90.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpRotate90_PreparePreview);
			// 
			// rpRotate180
			// 
			this.rpRotate180.ActionHintText = "Mirror Code";
			this.rpRotate180.AutoActivate = true;
			this.rpRotate180.AutoUndo = false;
			this.rpRotate180.Description = "Modifies code working in two-dimensional coordinate space so it operates at a 180-degree shift.";
			this.rpRotate180.DisplayName = "Mirror Code";
			this.rpRotate180.ProviderName = "Mirror Code";
			this.rpRotate180.Register = true;
			this.rpRotate180.Apply += new ApplyRefactoringEventHandler(this.rpRotate180_Apply);
			this.rpRotate180.CheckAvailability += new CheckAvailabilityEventHandler(this.rpRotate180_CheckAvailability);
			this.rpRotate180.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpRotate180_PreparePreview);
			((ISupportInitialize)(this.rpRotate90)).EndInit();
			((ISupportInitialize)(this.rpRotate180)).EndInit();
			((ISupportInitialize)(this)).EndInit();
		}

		#region InitializePlugIn & FinalizePlugIn

		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}

		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Built on first use and reused afterward; keys are case-sensitive, so lower- and
		/// upper-case forms are listed separately.
		/// </summary>
		private Dictionary<string, string> Rotate180Dictionary
		{
			get
			{
				if (_Rotate180Dictionary == null)
				{
					_Rotate180Dictionary = new Dictionary<string, string>();
					_Rotate180Dictionary.Add("left",  "right");
					_Rotate180Dictionary.Add("Left",  "Right");
					_Rotate180Dictionary.Add("right", "left");
					_Rotate180Dictionary.Add("Right", "Left");
					_Rotate180Dictionary.Add("top",   "bottom");
					_Rotate180Dictionary.Add("Top",   "Bottom");
					_Rotate180Dictionary.Add("Bottom", "Top");
					_Rotate180Dictionary.Add("bottom", "top");
					_Rotate180Dictionary.Add("+", "-");
					_Rotate180Dictionary.Add("-", "+");
					_Rotate180Dictionary.Add("++", "--");
					_Rotate180Dictionary.Add("--", "++");
				}
				return _Rotate180Dictionary;
			}
		}
		private Dictionary<string, string> Rotate90Dictionary
		{
			get
			{
				if (_Rotate90Dictionary == null)
				{
					_Rotate90Dictionary = new Dictionary<string, string>();
					_Rotate90Dictionary.Add("leftRight",  "topBottom");
					_Rotate90Dictionary.Add("LeftRight",  "TopBottom");
					_Rotate90Dictionary.Add("X",   "Y");
					_Rotate90Dictionary.Add("Y",   "X");
					_Rotate90Dictionary.Add("x",   "y");
					_Rotate90Dictionary.Add("y",   "x");
					_Rotate90Dictionary.Add("left",   "top");
					_Rotate90Dictionary.Add("Left",   "Top");
					_Rotate90Dictionary.Add("top",    "left");
					_Rotate90Dictionary.Add("Top",    "Left");
					_Rotate90Dictionary.Add("right",  "bottom");
					_Rotate90Dictionary.Add("Right",  "Bottom");
					_Rotate90Dictionary.Add("Bottom", "Right");
					_Rotate90Dictionary.Add("bottom", "right");
					_Rotate90Dictionary.Add("column", "row");
					_Rotate90Dictionary.Add("Column", "Row");
					_Rotate90Dictionary.Add("row", "column");
					_Rotate90Dictionary.Add("Row", "Column");
					_Rotate90Dictionary.Add("Rows", "Columns");
					_Rotate90Dictionary.Add("rows", "columns");
					_Rotate90Dictionary.Add("Columns", "Rows");
					_Rotate90Dictionary.Add("columns", "rows");
					_Rotate90Dictionary.Add("vertical", "horizontal");
					_Rotate90Dictionary.Add("Vertical", "Horizontal");
					_Rotate90Dictionary.Add("Horizontal", "Vertical");
					_Rotate90Dictionary.Add("horizontal", "vertical");
					_Rotate90Dictionary.Add("width", "height");
					_Rotate90Dictionary.Add("height", "width");
					_Rotate90Dictionary.Add("Height", "Width");
					_Rotate90Dictionary.Add("Width", "Height");
					_Rotate90Dictionary.Add("Sin", "Cos");
					_Rotate90Dictionary.Add("Cos", "Sin");
				}
				return _Rotate90Dictionary;
			}
        }

		#endregion

		#region DataSource

		/// <summary>
		/// Returns only cached ranges whose start is on a visible line of the active view; returns
		/// an empty collection when IsAvailable has cached nothing for this direction.
		/// </summary>
		private SourceRangeCollection GetStrikesRanges(bool is180Rotate)
		{
			TextView textView = CodeRush.TextViews.Active;
			SourceRangeCollection strikesRanges = null;
			SourceRangeCollection visibleRanges = new SourceRangeCollection();

			if (is180Rotate)
				strikesRanges = _180RotatebleRanges;
			else
				strikesRanges = _90RotatebleRanges;
			if (strikesRanges == null)
				return visibleRanges;
			foreach (SourceRange range in strikesRanges)
			{
				if (textView.LineOffsetIsVisible(range.Start))
					visibleRanges.Add(range);
			}
			return visibleRanges;
		}

		private Dictionary<string, string> GetDictionary(bool is180Rotate)
		{
			if (is180Rotate)
				return Rotate180Dictionary;
			return Rotate90Dictionary;
		}

		#endregion DataSource
		#region Helpers

		/// <summary>
		/// Splits before each upper-case letter unless the current part is empty, so "leftRight"
		/// gives ["left","Right"], "XPos" gives ["X","Pos"] and "ABC" gives one part per letter.
		/// The last part is always added.
		/// </summary>
		private string[] GetCamelParts(string elementName)
		{
			List<string> elements = new List<string>();
			string camelPart = string.Empty;
			for (int i = 0; i < elementName.Length; i++)
			{
				if (char.IsUpper(elementName, i) && !string.IsNullOrEmpty(camelPart))
				{
					elements.Add(camelPart);
					camelPart = string.Empty;
				}
				camelPart += elementName[i];
			}
			elements.Add(camelPart);
			return elements.ToArray();
		}

		/// <summary>
		/// A part must equal a key exactly, case included. The first matching key ends the search.
		/// The range is placed on the last occurrence that stands as a whole camel part, so a word
		/// that occurs twice in a name marks its last occurrence. Example: name "leftRight" starting
		/// at offset 10 with part "Right" gives offset 10+4 to 10+9.
		/// </summary>
		private void AddMatchingRanges(SourceRangeCollection collection, SourceRange nameRange, string elementName, string part, bool is180Rotate)
		{
			foreach (KeyValuePair<string, string> kvp in GetDictionary(is180Rotate))
			{
				if (string.Compare(kvp.Key, part, false) == 0)
				{
					int start = FindPartIndex(elementName, kvp.Key);
					if (start < 0)
						break;
					// Both ends are offset from the name's start offset, with start as the index
					// inside elementName, so the name is treated as lying on one line.
					SourceRange range = new SourceRange(nameRange.Start.Line, start + nameRange.Start.Offset, nameRange.End.Line, start + kvp.Key.Length + nameRange.Start.Offset);
					if (range.IsEmpty)
						break;
					collection.Add(range);
					break;
				}
			}
		}

		/// <summary>
		/// Keeps the last occurrence that starts at index 0 or on an upper-case letter and ends at
		/// the string end or before an upper-case letter. For "leftRight" and "Right", index 4
		/// passes. For "maxX" and "x", index 2 fails because 'x' is lower case, giving -1. A
		/// lower-case key can therefore match only at index 0.
		/// </summary>
		private static int FindPartIndex(string elementName, string part)
		{
			int found = -1;
			for (int i = elementName.IndexOf(part, StringComparison.Ordinal); i >= 0; i = elementName.IndexOf(part, i + 1, StringComparison.Ordinal))
			{
				int end = i + part.Length;
				if ((i == 0 || char.IsUpper(elementName, i)) && (end == elementName.Length || char.IsUpper(elementName, end)))
					found = i;
			}
			return found;
		}

		/// <summary>
		/// The whole name is tried before its camel parts, so in the 90-degree table "leftRight"
		/// yields a range 0..9 ahead of the "left" and "Right" part ranges, which overlap it and
		/// are dropped on merging through AddRangeIfPossible. Returns null for a missing element,
		/// an empty name range or an empty name.
		/// </summary>
		private SourceRangeCollection GetRotatebleRangesInName(LanguageElement element, bool is180Rotate)
		{
			if (element == null)
				return null;
			SourceRange nameRange = element.NameRange;
			if (nameRange.IsEmpty)
				return null;
			string elementName = element.Name;
			if (string.IsNullOrEmpty(elementName))
				return null;
			SourceRangeCollection collection = new SourceRangeCollection();
			AddMatchingRanges(collection, nameRange, elementName, elementName, is180Rotate);
			string[] parts = GetCamelParts(elementName);
			foreach (string part in parts)
				AddMatchingRanges(collection, nameRange, elementName, part, is180Rotate);
			return collection;
		}

		/// <summary>
		/// Only + and - are mirrored; any other binary operator adds no range.
		/// </summary>
		private bool ValidBinaryOperatorType(BinaryOperatorExpression element)
		{
			if (element == null)
				return false;
			return element.BinaryOperator == BinaryOperatorType.Add || element.BinaryOperator == BinaryOperatorType.Subtract;
		}

		/// <summary>
		/// Compared by operator text, so only ++ and -- qualify.
		/// </summary>
		private bool ValidUnaryOperatorType(UnaryOperatorExpression element)
		{
			if (element == null)
				return false;
			return element.OperatorText == "++" || element.OperatorText == "--";
		}

		/// <summary>
		/// Only += and -= qualify.
		/// </summary>
		private bool ValidAssignmentType(Assignment assignment)
		{
			if (assignment == null)
				return false;
			return assignment.AssignmentOperator == AssignmentOperatorType.PlusEquals ||
				   assignment.AssignmentOperator == AssignmentOperatorType.MinusEquals;
		}

		/// <summary>
		/// Skips empty ranges and any range that intersects one already collected, so kept ranges
		/// never overlap, each piece of text gets at most one replacement, and the first range
		/// added for a region wins.
		/// </summary>
		private static void AddRangeIfPossible(SourceRangeCollection collection, SourceRange range)
		{
			if (collection == null)
				return;
			if (!range.IsEmpty)
			{
				if (!collection.Intersects(range))
					collection.Add(range);
			}
		}

		/// <summary>
		/// Merges the element's own name matches into the shared collection under the same overlap
		/// rule.
		/// </summary>
		private void AddElementRange(LanguageElement element, SourceRangeCollection mainCollection, bool is180Rotate)
		{
			if (element == null || mainCollection == null)
				return;
			SourceRangeCollection nameCollection = GetRotatebleRangesInName(element, is180Rotate);
			AddElementRange(mainCollection, nameCollection, is180Rotate);
		}

		private void AddElementRange(SourceRangeCollection mainCollection, SourceRangeCollection nameCollection, bool is180Rotate)
		{
			if (mainCollection == null || nameCollection == null)
				return;
			foreach (SourceRange range in nameCollection)
				AddRangeIfPossible(mainCollection, range);
		}

		private void AddParentAssignmentRange(Assignment assignment, SourceRangeCollection collection)
		{
			if (assignment == null || collection == null)
				return;
			if (!ValidAssignmentType(assignment))
				return;
			// Only the operator token's range is recorded, so "a += b" changes just "+=" into
			// "-=".
			SourceRange range = assignment.Operator.Range;
			AddRangeIfPossible(collection, range);
		}

		private void AddParentBinaryOperatorRange(BinaryOperatorExpression binaryOperator, SourceRangeCollection collection)
		{
			if (binaryOperator == null || collection == null)
				return;
			if (!ValidBinaryOperatorType(binaryOperator))
				return;
			SourceRange range = binaryOperator.OperatorRange;
			AddRangeIfPossible(collection, range);
		}

		private void AddParentUnaryOperatorRange(UnaryOperatorExpression unaryOperator, SourceRangeCollection collection)
		{
			if (unaryOperator == null || collection == null)
				return;
			if (!ValidUnaryOperatorType(unaryOperator))
				return;
			SourceRange range = unaryOperator.OperatorRange;
			AddRangeIfPossible(collection, range);
		}
		#endregion

		/// <summary>
		/// Nodes of kinds not listed are skipped. A listed node is kept only if its name matches
		/// the 90-degree table, since false is passed whatever the direction. When mirroring,
		/// enclosing operator ranges are added before the node's name ranges. Example: selecting
		/// Left in "offset = Left + 1" records "+" and "Left", which become "-" and "Right".
		/// Returns null when nothing is selected; otherwise the result can be empty.
		/// </summary>
		private SourceRangeCollection GetRotatableRanges(LanguageElement[] selectedNodes, bool is180Rotate)
		{
			if (selectedNodes == null || selectedNodes.Length == 0)
				return null;
			SourceRangeCollection mainCollection = new SourceRangeCollection();
			foreach (LanguageElement selectedNode in selectedNodes)
			{
				if (selectedNode is ElementReferenceExpression || selectedNode is TypeReferenceExpression ||
					selectedNode is BinaryOperatorExpression || selectedNode is MethodCall || selectedNode is MethodReferenceExpression ||
					selectedNode is Member || selectedNode is InitializedVariable)
				{
					SourceRangeCollection nameCollection = GetRotatebleRangesInName(selectedNode, false);
					if (nameCollection == null || nameCollection.Count <= 0)
						continue;
				}
				else if (!(selectedNode is BinaryOperatorExpression))
					continue;
				if (is180Rotate)
				{
					AddParentAssignmentRange(selectedNode.GetParent(LanguageElementType.Assignment) as Assignment, mainCollection);
					AddParentBinaryOperatorRange(selectedNode.GetParent(LanguageElementType.BinaryOperatorExpression) as BinaryOperatorExpression, mainCollection);
					AddParentUnaryOperatorRange(selectedNode.GetParent(LanguageElementType.UnaryOperatorExpression, LanguageElementType.ParentUnaryOperatorExpression)
						as UnaryOperatorExpression, mainCollection);
				}
				AddElementRange(selectedNode, mainCollection, is180Rotate);
			}
			return mainCollection;
		}

		#region Update action
		/// <summary>
		/// Selections taller than 500 are refused before any range search. The ranges found are
		/// cached for the preview only, because Apply recomputes its own.
		/// </summary>
		private bool IsAvailable(CheckContentAvailabilityEventArgs ea, bool is180Rotate)
		{
			if (ea.TextView.Selection.Height > 500)
				return false;
			if (!is180Rotate)
			{
				_90RotatebleRanges = new SourceRangeCollection();
				_90RotatebleRanges = GetRotatableRanges(ea.SelectedNodes, is180Rotate);
				return _90RotatebleRanges != null && _90RotatebleRanges.Count > 0;
			}
			else
			{
				_180RotatebleRanges = new SourceRangeCollection();
				_180RotatebleRanges = GetRotatableRanges(ea.SelectedNodes, is180Rotate);
				return _180RotatebleRanges != null && _180RotatebleRanges.Count > 0;
			}
		}

		/// <summary>
		/// Replaces every occurrence of the first table key found anywhere in the text; for
		/// mirroring, "+=" becomes "-=" and "++" becomes "--" whichever of "+" or "++" is tried
		/// first. Returns empty when no key occurs.
		/// </summary>
		private string GetChangedText(string originalText, bool is180Rotate)
		{
			foreach (KeyValuePair<string, string> kvp in GetDictionary(is180Rotate))
			{
				if (originalText.Contains(kvp.Key))
					return originalText.Replace(kvp.Key, kvp.Value);
			}
			return string.Empty;
		}

		/// <summary>
		/// Skips ranges whose text is empty or contains no table key, so only real replacements
		/// enter the change set; returns null only for missing input.
		/// </summary>
		private Replacement.FileChangeCollection GetFileChanges(SourceRangeCollection rotateRanges, TextDocument doc, bool is180Rotate)
		{
			if (rotateRanges == null || doc == null)
				return null;
			Replacement.FileChangeCollection fileChanges = new Replacement.FileChangeCollection();
			Replacement.FileChange fileChange = null;
			string originalText = string.Empty;
			string changedText = string.Empty;
			foreach (SourceRange range in rotateRanges)
			{
				originalText = doc.GetText(range);
				if (!string.IsNullOrEmpty(originalText))
				{
					changedText = GetChangedText(originalText, is180Rotate);
					if (!string.IsNullOrEmpty(changedText))
					{
						fileChange = new Replacement.FileChange(doc.FileNode.Name, range, changedText);
						if (fileChange != null)
							fileChanges.Add(fileChange);
					}
				}
			}
			return fileChanges;
		}

		/// <summary>
		/// Uses the current selection rather than the cached ranges and applies all replacements as
		/// one change named after the provider's display name; nothing happens when no change was
		/// produced.
		/// </summary>
		private void RotateSelection(ApplyContentEventArgs ea, bool is180Rotate)
		{
			SourceRangeCollection rotateRanges = GetRotatableRanges(ea.SelectedNodes, is180Rotate);
			if (rotateRanges == null)
				return;
			Replacement.FileChangeCollection fileChanges = GetFileChanges(rotateRanges, ea.TextDocument, is180Rotate); if (fileChanges == null || fileChanges.Count <= 0)
				return;
			string rotateAction = is180Rotate ? this.rpRotate180.DisplayName : this.rpRotate90.DisplayName;
			CodeRush.File.ApplyChanges(fileChanges, rotateAction, true);
		}

		/// <summary>
		/// Depends on the availability check having cached ranges for this direction. For each
		/// visible range it shows the replacement text at the range's top line, then strikes the
		/// range out and marks an insert point there.
		/// </summary>
		private void PreparePreview(PrepareContentPreviewEventArgs ea, bool is180Rotate)
		{
			TextDocument doc = ea.TextDocument;
			SourceRangeCollection strikesRanges = GetStrikesRanges(is180Rotate);
			if (is180Rotate)
				_Is180Rotate = true;
			else
				_Is180Rotate = false;

			foreach (SourceRange range in strikesRanges)
			{
				if (!range.IsEmpty)
				{
					string previewText = doc.GetText(range);
					previewText = GetChangedText(previewText, is180Rotate);
					ea.AddCodePreview(range.Top, previewText);
				}
			}
			SourceRangeCollection mainSourceRange = GetStrikesRanges(_Is180Rotate);
			foreach (SourceRange range in mainSourceRange)
			{
				ea.AddStrikethrough(range);
				ea.AddInsertSymbol(range.Top);
			}
		}
		#endregion Update action

		#region Rotate90
		private void rpRotate90_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			ea.Available = IsAvailable(ea, false);
		}

		private void rpRotate90_Apply(object sender, ApplyContentEventArgs ea)
		{
			RotateSelection(ea, false);
		}

		private void rpRotate90_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
		{
			PreparePreview(ea, false);
		}

		#endregion Rotate90

		#region Rotate180
		private void rpRotate180_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			ea.Available = IsAvailable(ea, true);
		}

		private void rpRotate180_Apply(object sender, ApplyContentEventArgs ea)
		{
			RotateSelection(ea, true);
		}

		private void rpRotate180_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
		{
			PreparePreview(ea, true);
		}
		#endregion Rotate180
	}
}
