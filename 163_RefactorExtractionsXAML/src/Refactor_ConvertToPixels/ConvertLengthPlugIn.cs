/*
 * A plug-in with two refactorings that rewrite a CSS length literal under the caret, one into
 * pixels and one into points. Each provider event calls a shared method with the target unit.
 * CheckAvailability finds the enclosing CssLengthLiteral and accepts or rejects it. PreparePreview
 * and Apply both run ConvertLiteral, so the preview text is the same as the text that is applied.
 * Apply replaces the old literal's source range with the generated code in one file change.
 */
using System;
using System.Collections.Generic;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;

namespace Refactor_ConvertToPixels
{
	public partial class ConvertLengthPlugIn : StandardPlugIn
	{
		/// <summary>
		/// LoadUserInterfaceText must run after InitializeComponent, because it writes to the
		/// providers created there and overwrites the designer's placeholder text.
		/// </summary>
		public ConvertLengthPlugIn()
		{
			InitializeComponent();
			LoadUserInterfaceText();
		}
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}
		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}
		/// <summary>
		/// Any conversion failure reads as 0 instead of throwing.
		/// </summary>
		private double GetLengthValue(CssLengthLiteral lengthLiteral)
		{
			if (lengthLiteral == null)
				return 0;
			try
			{
				return Convert.ToDouble(lengthLiteral.Value); 
			}
			catch
			{
				return 0;
			}
		}
		/// <summary>
		/// Asks the active language to generate the literal's text, falling back to its Name (such
		/// as "38px") when nothing is produced.
		/// </summary>
		private string GetNewCode(CssLengthLiteral literal)
		{
			string code = CodeRush.Language.GenerateElement(literal);
			if (string.IsNullOrEmpty(code))
				code = literal.Name;
			return code;
		}
		/// <summary>
		/// Abandons the change quietly when the file, its path or a non-empty range is missing.
		/// Otherwise it submits a single replacement of the old range.
		/// </summary>
		private void UpdateLiteral(CssLengthLiteral oldLiteral, CssLengthLiteral newLiteral)
		{
			if (oldLiteral == null || newLiteral == null)
				return;
			DevExpress.CodeRush.Core.Replacement.FileChangeCollection changeCollection = new DevExpress.CodeRush.Core.Replacement.FileChangeCollection();
			SourceFile fileNode = oldLiteral.FileNode;
			if (fileNode == null)
				return;
			string filePath = fileNode.Name;
			if (string.IsNullOrEmpty(filePath))
				return;
			SourceRange sourceRange = oldLiteral.Range;
			if (sourceRange.IsPoint || sourceRange.IsEmpty)
				return;
			string newCode = GetNewCode(newLiteral);
			if (string.IsNullOrEmpty(newCode))
				return;
			DevExpress.CodeRush.Core.Replacement.FileChange fileChange = new DevExpress.CodeRush.Core.Replacement.FileChange(filePath, sourceRange, newCode);
			changeCollection.Add(fileChange);
			CodeRush.File.ApplyChanges(changeCollection, "Convert Length", true);
		}
		/// <summary>
		/// Example: 1cm to px uses PixelDictionary[cm] = 96/2.54 ≈ 37.795. Floor gives 37, and the
		/// remainder 0.795 is at least 0.5, so the result is 38 and the name is "38px". Halves
		/// round upward. A source unit that is not in the table, including the target unit itself,
		/// gives null.
		/// </summary>
		private CssLengthLiteral ConvertLiteral(CssLengthLiteral lengthLiteral, CssMeasureUnit unit)
		{
			if (lengthLiteral == null)
				return null;
			CssLengthLiteral result = new CssLengthLiteral();
			result.Unit = unit;
			double newValue = 1;
			// Any target other than px uses the point table.
			Dictionary<CssMeasureUnit, double> dictionary = (unit == CssMeasureUnit.px ? PixelDictionary : PointDictionary);
			if (!dictionary.TryGetValue(lengthLiteral.Unit, out newValue))
				return null;
			decimal newValueExact = Convert.ToDecimal(GetLengthValue(lengthLiteral) * newValue);
			decimal newValueRounded = decimal.Floor(newValueExact);
			if (newValueExact - newValueRounded >= 0.5m)
				newValueRounded = newValueRounded + decimal.One;
			result.Value = newValueRounded;
			string literalName = string.Format("{0}{1}", newValueRounded, unit);
			result.Name = literalName;
			return result;
		}
		private void Apply(LanguageElement codeActive, CssMeasureUnit unit)
		{
			CssLengthLiteral oldLiteral = AspHelper.GetHtmlElementOrParent(codeActive, typeof(CssLengthLiteral)) as CssLengthLiteral;
			if (oldLiteral == null)
				return;
			CssLengthLiteral newLiteral = ConvertLiteral(oldLiteral, unit);
			if (newLiteral == null)
				return;
			UpdateLiteral(oldLiteral, newLiteral);
		}
		/// <summary>
		/// With no selection the caret position alone is enough. Otherwise the whole selection must
		/// lie inside the literal.
		/// </summary>
		private bool IsValidSelection(TextViewSelection selection, CssLengthLiteral lengthLiteral)
		{
			if (!selection.Exists)
				return true;
			return lengthLiteral.Range.Contains(selection.Range);
		}
		private bool CanConvertTo(TextViewSelection selection, LanguageElement codeActive, CssMeasureUnit unit, double minValue)
		{
			CssLengthLiteral lengthLiteral = AspHelper.GetHtmlElementOrParent(codeActive, typeof(CssLengthLiteral)) as CssLengthLiteral;
			if (lengthLiteral == null)
				return false;
			if (!IsValidSelection(selection, lengthLiteral))
				return false;
			// Both providers pass 0, so negative lengths and literals already in the target unit
			// are not offered.
			if (GetLengthValue(lengthLiteral) < minValue || lengthLiteral.Unit == unit)
				return false;

			return true;
		}
		private void PreparePreview(PrepareContentPreviewEventArgs ea, CssMeasureUnit unit)
		{
			CssLengthLiteral literal = AspHelper.GetHtmlElementOrParent(ea.CodeActive, typeof(CssLengthLiteral)) as CssLengthLiteral;
			if (literal == null)
				return;
			CssLengthLiteral newLiteral = ConvertLiteral(literal, unit);
			if (newLiteral == null)
				return;
			string text = GetNewCode(newLiteral);
			if (string.IsNullOrEmpty(text))
				return;
			SourceRange sourceRange = literal.Range;
			// The new text is shown at the literal's start and the old range is struck through, so
			// both appear side by side.
			ea.AddCodePreview(sourceRange.Start, text);
			ea.AddStrikethrough(sourceRange);
		}
		#region RefactoringProvider events
		private void rpConvertToPoints_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
		{
			PreparePreview(ea, CssMeasureUnit.pt);
		}
		private void rpConvertToPoints_Apply(object sender, ApplyRefactoringEventArgs ea)
		{
			Apply(ea.CodeActive, CssMeasureUnit.pt);
		}
		private void rpConvertToPoints_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
		{
			ea.Available = CanConvertTo(ea.Selection, ea.CodeActive, CssMeasureUnit.pt, 0);
		}
		private void rpConvertToPixels_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
		{
			ea.Available = CanConvertTo(ea.Selection, ea.CodeActive, CssMeasureUnit.px, 0);
		}
		private void rpConvertToPixels_Apply(object sender, ApplyRefactoringEventArgs ea)
		{
			Apply(ea.CodeActive, CssMeasureUnit.px);
		}
		private void rpConvertToPixels_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
		{
			PreparePreview(ea, CssMeasureUnit.px);
		}
		/// <summary>
		/// Both providers are enabled for HTMLX, HTML, JavaScript and CSS only, not for XML or
		/// XAML.
		/// </summary>
		private void rpConvertToPixels_LanguageSupported(LanguageSupportedEventArgs ea)
		{
			ea.Handled = AspHelper.IsWebLanguage(ea.LanguageID);
		}
		private void rpConvertToPoints_LanguageSupported(LanguageSupportedEventArgs ea)
		{
			ea.Handled = AspHelper.IsWebLanguage(ea.LanguageID);
		}
		#endregion
		/// <summary>
		/// Maps a source unit to the number of points in one of it, for example 16px × 0.75 = 12pt.
		/// A new dictionary is built on every read.
		/// </summary>
		protected internal Dictionary<CssMeasureUnit, double> PointDictionary
		{
			get
			{
				return new Dictionary<CssMeasureUnit, double> { 
					{CssMeasureUnit.cm, (1 / 2.54) * 72}, 
					{CssMeasureUnit.em, 12}, 
					{CssMeasureUnit.@in, 72},
					{CssMeasureUnit.mm, (1 / 2.54) * 7.2 },
					{CssMeasureUnit.pc, 12},
					{CssMeasureUnit.px, 0.75}
				};
			}
		}
		/// <summary>
		/// Maps a source unit to the number of pixels in one of it, for example 12pt × 4/3 = 16px.
		/// It has no px key, so px to px is rejected.
		/// </summary>
		private Dictionary<CssMeasureUnit, double> PixelDictionary
		{
			get
			{
				return new Dictionary<CssMeasureUnit, double> { 
					{CssMeasureUnit.cm, 1d / 2.54 * 96},
					{CssMeasureUnit.em, 16d},
					{CssMeasureUnit.@in, 96d}, 
					{CssMeasureUnit.mm, 1d / 2.54 * 9.6},
					{CssMeasureUnit.pc, 16},
					{CssMeasureUnit.pt, 4d / 3}
				};
			}
		}
	}
}
