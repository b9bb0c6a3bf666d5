/*
 * Offers three editor refactorings for CSS color values in ASP-language documents: convert to a
 * hex literal, to a known color name, or to an rgb() function. Each provider wires four handlers.
 * LanguageSupported limits it to ASP languages, CheckAvailability tests the element under the
 * caret, PreparePreview draws the change, and Apply rewrites the text. The availability checks
 * store the element's range in _StrikethroughRange, and CreatePreviewElements stores the insertion
 * point. The preview handlers then read both fields, so they depend on an availability check
 * having run first for the same element.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.ASP;

namespace Refactor_ConvertColor
{
    /// <summary>
    /// Builds three refactoring providers in the constructor and keeps the ranges shared between
    /// availability checks and previews in instance fields.
    /// </summary>
    public class Refactor_ConvertColorPlugIn : StandardPlugIn
    {

        /// <summary>
        /// Color.FromName gives an all-zero RGB both for real black and for any name it does not
        /// recognise, so this literal separates the two cases.
        /// </summary>
        const string STR_Black = "Black";

        #region InitializePlugIn
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        #endregion
        #region FinalizePlugIn
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion

        /// <summary>
        /// Replaces the designer's "$"-prefixed placeholder texts with the UI resource strings; the
        /// providers must already exist, so this runs after InitializeComponent.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            rpConvertColorToHex.Description = UI.ConvertColorToHEX.Description;
            rpConvertColorToHex.DisplayName = UI.ConvertColorToHEX.Name;
            rpConvertColorToHex.ActionHintText = UI.ConvertColorToHEX.ActionHintText;

            rpConvertColorToName.Description = UI.ConvertColorToName.Description;
            rpConvertColorToName.DisplayName = UI.ConvertColorToName.Name;
            rpConvertColorToName.ActionHintText = UI.ConvertColorToName.ActionHintText;

            rpConvertColorToRGB.Description = UI.ConvertColorToRGB.Description;
            rpConvertColorToRGB.DisplayName = UI.ConvertColorToRGB.Name;
            rpConvertColorToRGB.ActionHintText = UI.ConvertColorToRGB.ActionHintText;
        }

        /// <summary>
        /// InitializeComponent must come first because it creates the providers that
        /// LoadUserInterfaceText writes to; reversing the calls would dereference null fields.
        /// </summary>
        public Refactor_ConvertColorPlugIn() : base()
        {
            InitializeComponent();
            LoadUserInterfaceText();
        }

        private RefactoringProvider rpConvertColorToHex;
        private RefactoringProvider rpConvertColorToName;
        private System.ComponentModel.IContainer components;

        private RefactoringProvider rpConvertColorToRGB;

        /// <summary>
        /// Start of the previewed replacement, set only by CreatePreviewElements and read by each
        /// PreparePreview handler.
        /// </summary>
        SourcePoint _InsertionPoint;
        /// <summary>
        /// Range of the color text to be struck through in the preview, set by whichever
        /// IsCaretInValid method last returned true.
        /// </summary>
        SourceRange _StrikethroughRange;

        /// <summary>
        /// Creates the providers inside one container, sets their names and flags, and attaches
        /// handlers, all between BeginInit and EndInit so the settings are applied as a batch. The
        /// name provider is the only one with AutoUndo off.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.rpConvertColorToHex = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.rpConvertColorToName = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.rpConvertColorToRGB = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpConvertColorToHex)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpConvertColorToName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpConvertColorToRGB)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpConvertColorToHex
            // 
            this.rpConvertColorToHex.ActionHintText = "$";
            this.rpConvertColorToHex.AutoActivate = true;
            this.rpConvertColorToHex.AutoUndo = true;
            this.rpConvertColorToHex.Description = "$Converts a color to the equivalent hexadecimal representation.";
            this.rpConvertColorToHex.ProviderName = "Convert Color to HEX";
            this.rpConvertColorToHex.Register = true;
            this.rpConvertColorToHex.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpConvertColorToHex_CheckAvailability);
            this.rpConvertColorToHex.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpConvertColorToHex_PreparePreview);
            this.rpConvertColorToHex.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpConvertColorToHex_LanguageSupported);
            this.rpConvertColorToHex.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpConvertColorToHex_Apply);
            // 
            // rpConvertColorToName
            // 
            this.rpConvertColorToName.ActionHintText = "$";
            this.rpConvertColorToName.AutoActivate = true;
            this.rpConvertColorToName.AutoUndo = false;
            this.rpConvertColorToName.Description = "$Converts a color to the equivalent named color representation.";
            this.rpConvertColorToName.ProviderName = "Convert Color to Named Color";
            this.rpConvertColorToName.Register = true;
            this.rpConvertColorToName.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpConvertColorToName_CheckAvailability);
            this.rpConvertColorToName.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpConvertColorToName_PreparePreview);
            this.rpConvertColorToName.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpConvertColorToName_LanguageSupported);
            this.rpConvertColorToName.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpConvertColorToName_Apply);
            // 
            // rpConvertColorToRGB
            // 
            this.rpConvertColorToRGB.ActionHintText = "$";
            this.rpConvertColorToRGB.AutoActivate = true;
            this.rpConvertColorToRGB.AutoUndo = true;
            this.rpConvertColorToRGB.Description = "$Converts a color to the equivalent rgb representation.";
            this.rpConvertColorToRGB.ProviderName = "Convert Color to RGB";
            this.rpConvertColorToRGB.Register = true;
            this.rpConvertColorToRGB.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpConvertColorToRGB_CheckAvailability);
            this.rpConvertColorToRGB.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpConvertColorToRGB_PreparePreview);
            this.rpConvertColorToRGB.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpConvertColorToRGB_LanguageSupported);
            this.rpConvertColorToRGB.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpConvertColorToRGB_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.rpConvertColorToHex)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpConvertColorToName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpConvertColorToRGB)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        /// <summary>
        /// Accepts an rgb() call when the element is the function itself or one of its direct
        /// children. All three of its first parameters must be numeric or percent literals.
        /// </summary>
        private bool IsCaretInValidRGBValue(LanguageElement element, TextViewSelection selection)
        {
            if (element == null)
                return false;

            CssFunctionReference rgb = element as CssFunctionReference;
            if (rgb == null)
                rgb = element.Parent as CssFunctionReference;

            if (rgb == null)
                return false;

            // Any parameter that is neither a number nor a percent gives -1 and rejects the call,
            // so rgb(10, x, 5) is not offered.
            int Red = GetNumericValue(rgb.Parameters[0]);
            int Green = GetNumericValue(rgb.Parameters[1]);
            int Blue = GetNumericValue(rgb.Parameters[2]);

            if (Red == -1 || Green == -1 || Blue == -1)
                return false;

            // With no selection, the caret must lie inside the call; with a selection, the whole
            // selection must lie inside it.
            if (selection == null || !selection.Exists)
            {
                if (!rgb.Range.Contains(CodeRush.Caret.SourcePoint))
                    return false;
            }
            else
            {
                if (!rgb.Range.Contains(selection.Range))
                    return false;
            }

            // Recorded here so the later preview can strike out exactly the text this check
            // accepted.
            _StrikethroughRange = rgb.Range;
            return true;
        }

        /// <summary>
        /// Accepts a bare CSS identifier only when System.Drawing knows it as a color name.
        /// </summary>
        private bool IsCaretInValidNamedValue(LanguageElement element, TextViewSelection selection)
        {
            if (element == null)
                return false;

            CssIdentifierReference id = element as CssIdentifierReference;
            if (id == null)
                return false;

            Color color = Color.FromName(id.Name);
            // For example, "banana" maps to R=G=B=0 and is rejected, while "black" also maps to
            // zero but passes the case-insensitive comparison.
            if (color.R == 0 && color.G == 0 && color.B == 0)
            {
                if (string.Compare(STR_Black, id.Name, true) != 0)
                    return false;
            }

            if (selection == null || !selection.Exists)
            {
                if (!id.Range.Contains(CodeRush.Caret.SourcePoint))
                    return false;
            }
            else
            {
                if (!id.Range.Contains(selection.Range))
                    return false;
            }

            _StrikethroughRange = id.Range;
            return true;
        }

        /// <summary>
        /// Accepts any CSS color literal under the caret or around the selection, without checking
        /// whether it maps to a named color.
        /// </summary>
        private bool IsCaretInValidHEXValue(LanguageElement element, TextViewSelection selection)
        {
            if (element == null)
                return false;

            CssColorReference color = element as CssColorReference;
            if (color == null)
                return false;

            if (selection == null || !selection.Exists)
            {
                if (!color.Range.Contains(CodeRush.Caret.SourcePoint))
                    return false;
            }
            else
            {
                if (!color.Range.Contains(selection.Range))
                    return false;
            }

            _StrikethroughRange = color.Range;
            return true;
        }

        /// <summary>
        /// The name conversion is offered only when ColorConverter returns a non-empty name,
        /// whether the source is an rgb() call or a hex literal.
        /// </summary>
        private bool IsKnownColor(LanguageElement element)
        {
            CssFunctionReference rgb = GetRGBElement(element);
            if (rgb != null)
                return !CodeRush.StrUtil.IsNullOrEmpty(GetNamedColorFromRGB(rgb));

            CssColorReference color = element as CssColorReference;
            if (color == null)
                return false;
            return !CodeRush.StrUtil.IsNullOrEmpty(GetNamedColorFromHEX(color.Name));
        }

        /// <summary>
        /// Maps one rgb() argument to 0–255, or to -1 when it is missing or of another literal
        /// type.
        /// </summary>
        private int GetNumericValue(CssTerm rgbParameter)
        {
            if (rgbParameter == null)
                return -1;

            if (rgbParameter.ElementType == LanguageElementType.CssNumberLiteral)
            {
                // Plain numbers are clamped, so 300 becomes 255 and -4 becomes 0.
                int result = Convert.ToInt32((rgbParameter as CssNumberLiteral).Value);
                if (result < 0)
                    return 0;
                else if (result > 255)
                    return 255;
                else
                    return result;
            }

            if (rgbParameter.ElementType == LanguageElementType.CssPercentLiteral)
            {
                // Percentages are truncated toward an integer and scaled. For 50%, 50 / 100 * 255
                // = 127.5, which Convert.ToInt32 rounds to the even value 128. Values over 100%
                // give 255, and negative values give 0.
                float fPercent = Convert.ToInt32((rgbParameter as CssPercentLiteral).Value);
                if (fPercent < 0)
                    return 0;
                else if (fPercent > 100)
                    return 255;
                else
                    return Convert.ToInt32((fPercent / 100) * 255);
            }
            return -1;
        }

        /// <summary>
        /// Same lookup as IsCaretInValidRGBValue: the element itself, else its parent, so a caret
        /// on an argument still finds the enclosing call.
        /// </summary>
        private CssFunctionReference GetRGBElement(LanguageElement element)
        {
            if (element == null)
                return null;

            CssFunctionReference rgb = element as CssFunctionReference;
            if (rgb == null)
                rgb = element.Parent as CssFunctionReference;

            return rgb;
        }

        /// <summary>
        /// The clamped channel values are passed to ColorConverter, and a leading "#" is prepended
        /// to make a CSS hex literal.
        /// </summary>
        private string GetHEXValueFromRGB(CssFunctionReference rgb)
        {
            if (rgb == null)
                return string.Empty;

            int Red = GetNumericValue(rgb.Parameters[0]);
            int Green = GetNumericValue(rgb.Parameters[1]);
            int Blue = GetNumericValue(rgb.Parameters[2]);

            return "#" + ColorConverter.GetHexFromRGB(Red, Green, Blue);
        }

        /// <summary>
        /// An unknown name yields Color.FromName's all-zero color, so callers should have checked
        /// the name first, as the availability checks do.
        /// </summary>
        private string GetHEXValueFromName(string name)
        {
            if (CodeRush.StrUtil.IsNullOrEmpty(name))
                return string.Empty;

            Color color = Color.FromName(name);
            return  "#" + ColorConverter.GetHexFromColor(color);
        }

        private string GetNamedColorFromRGB(CssFunctionReference rgb)
        {
            if (rgb == null)
                return string.Empty;

            int Red = GetNumericValue(rgb.Parameters[0]);
            int Green = GetNumericValue(rgb.Parameters[1]);
            int Blue = GetNumericValue(rgb.Parameters[2]);

            return ColorConverter.GetKnownColorNameFromRGB(Red, Green, Blue);
        }

        private string GetNamedColorFromHEX(string hex)
        {
            if (CodeRush.StrUtil.IsNullOrEmpty(hex))
                return string.Empty;

            return ColorConverter.GetKnownColorNameFromHEX(hex);
        }

        /// <summary>
        /// Does nothing when there is no text view, no start point or an empty replacement;
        /// _InsertionPoint then keeps whatever value it held before.
        /// </summary>
        private void CreatePreviewElements(PrepareContentPreviewEventArgs ea, SourcePoint insertPoint, string newColorRepresentation)
        {
            if ((ea.TextView == null) || (insertPoint == SourcePoint.Empty) || (CodeRush.StrUtil.IsNullOrEmpty(newColorRepresentation)))
                return;

            _InsertionPoint = insertPoint;
            ea.AddCodePreview(insertPoint, newColorRepresentation);
        }

        private void rpConvertColorToHex_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            ea.Handled = AspHelper.IsAspLanguage(ea.LanguageID);
        }

        /// <summary>
        /// Sets Available when the caret is in an rgb() call or a known color name; RGB is tested
        /// first, so its range wins the strikethrough when both match.
        /// </summary>
        private void rpConvertColorToHex_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            if (IsCaretInValidRGBValue(ea.Element, ea.TextView.Selection) || IsCaretInValidNamedValue(ea.Element, ea.TextView.Selection))
                ea.Availability = RefactoringAvailability.Available;
        }

        /// <summary>
        /// Replaces the whole rgb() call or identifier with the hex literal; the string argument
        /// labels the change.
        /// </summary>
        private void rpConvertColorToHex_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            CssFunctionReference rgb = GetRGBElement(ea.Element);
            if (rgb != null)
            {
                string newHex = GetHEXValueFromRGB(rgb);
                ea.TextDocument.Replace(rgb.Range, newHex, "RGBColorConvertedToHEX");
                return;
            }

            CssIdentifierReference id = ea.Element as CssIdentifierReference;
            if (id != null)
            {
                string newHex = GetHEXValueFromName(id.Name);
                ea.TextDocument.Replace(id.Range, newHex, "NamedColorConvertedToHEX");
                return;
            }
        }

        /// <summary>
        /// Both branches can run without an else; the strikethrough and insert marker come from the
        /// shared fields rather than from this element.
        /// </summary>
        private void rpConvertColorToHex_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            CssFunctionReference rgb = GetRGBElement(ea.Element);
            if (rgb != null)
                CreatePreviewElements(ea, rgb.Range.Start, GetHEXValueFromRGB(rgb));

            CssIdentifierReference id = ea.Element as CssIdentifierReference;
            if (id != null)
                CreatePreviewElements(ea, id.Range.Start, GetHEXValueFromName(id.Name));

            ea.AddStrikethrough(_StrikethroughRange);
            ea.AddInsertSymbol(_InsertionPoint);
        }

        private void rpConvertColorToName_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            ea.Handled = AspHelper.IsAspLanguage(ea.LanguageID);
        }

        /// <summary>
        /// Requires an rgb() call or hex literal that also resolves to a known name, so #123457
        /// with no matching name shows no action.
        /// </summary>
        private void rpConvertColorToName_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            if (IsCaretInValidRGBValue(ea.Element, ea.TextView.Selection) || IsCaretInValidHEXValue(ea.Element, ea.TextView.Selection))
            {
                if (IsKnownColor(ea.Element))
                    ea.Availability = RefactoringAvailability.Available;
            }
        }

        /// <summary>
        /// Resolves the same name that IsKnownColor tested during availability, so the replacement
        /// should not be empty in normal use.
        /// </summary>
        private void rpConvertColorToName_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            CssFunctionReference rgb = GetRGBElement(ea.Element);
            if (rgb != null)
            {
                string newName = GetNamedColorFromRGB(rgb);
                ea.TextDocument.Replace(rgb.Range, newName, "RGBColorConvertedToName");
                return;
            }

            CssColorReference color = ea.Element as CssColorReference;
            if (color != null)
            {
                string newName = GetNamedColorFromHEX(color.Name);
                ea.TextDocument.Replace(color.Range, newName, "HEXColorConvertedToName");
                return;
            }
        }

        /// <summary>
        /// Mirrors the apply step: the preview text starts at the element's first character and
        /// replaces the struck range.
        /// </summary>
        private void rpConvertColorToName_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            CssFunctionReference rgb = GetRGBElement(ea.Element);
            if (rgb != null)
                CreatePreviewElements(ea, rgb.Range.Start, GetNamedColorFromRGB(rgb));

            CssColorReference color = ea.Element as CssColorReference;
            if (color != null)
                CreatePreviewElements(ea, color.Range.Start, GetNamedColorFromHEX(color.Name));

            ea.AddStrikethrough(_StrikethroughRange);
            ea.AddInsertSymbol(_InsertionPoint);
        }

        private void rpConvertColorToRGB_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            ea.Handled = AspHelper.IsAspLanguage(ea.LanguageID);
        }

        /// <summary>
        /// Offers conversion from hex literals and recognised color names; rgb() calls are not
        /// candidates here.
        /// </summary>
        private void rpConvertColorToRGB_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            if (IsCaretInValidHEXValue(ea.Element, ea.TextView.Selection) || IsCaretInValidNamedValue(ea.Element, ea.TextView.Selection))
                ea.Availability = RefactoringAvailability.Available;
        }

        /// <summary>
        /// ea.ActiveLanguage is passed through so ColorConverter can choose the rgb() text for the
        /// current language.
        /// </summary>
        private void rpConvertColorToRGB_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            CssColorReference color = ea.Element as CssColorReference;
            if (color != null)
            {
                string result = ColorConverter.GetRGBFunctionFromHex(color.Name, ea.ActiveLanguage);
                ea.TextDocument.Replace(color.Range, result, "HEXColorConvertedToRGB");
                return;
            }

            CssIdentifierReference id = ea.Element as CssIdentifierReference;
            if (id != null)
            {
                // Named colors go through hex first: "red" becomes its "#" hex string, which is
                // then turned into an rgb() call.
                string result = ColorConverter.GetRGBFunctionFromHex(GetHEXValueFromName(id.Name), ea.ActiveLanguage);
                ea.TextDocument.Replace(id.Range, result, "NamedColorConvertedToRGB");
                return;
            }
        }

        /// <summary>
        /// Builds the same rgb() text as the apply step, so the preview and the final edit match
        /// for a given element.
        /// </summary>
        private void rpConvertColorToRGB_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            CssColorReference color = ea.Element as CssColorReference;
            if (color != null)
                CreatePreviewElements(ea, color.Range.Start, ColorConverter.GetRGBFunctionFromHex(color.Name, ea.ActiveLanguage));

            CssIdentifierReference id = ea.Element as CssIdentifierReference;
            if (id != null)
                CreatePreviewElements(ea, id.Range.Start, ColorConverter.GetRGBFunctionFromHex(GetHEXValueFromName(id.Name), ea.ActiveLanguage));

            ea.AddStrikethrough(_StrikethroughRange);
            ea.AddInsertSymbol(_InsertionPoint);
        }
    }
}
