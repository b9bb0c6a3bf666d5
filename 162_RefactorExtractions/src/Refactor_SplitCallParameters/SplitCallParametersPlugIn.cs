/*
 * Registers a refactoring that puts each parameter or argument of a declaration, call or
 * initializer on its own line, indented as the options say. The availability check resets the
 * cached document and walks from the element at the caret up through its parents to the first one
 * whose parameters qualify. It keeps a clone of that element in _Active, and the preview reads
 * from it. Apply repeats the walk from the element it is given. It then either inserts line breaks
 * and indentation before the parameters, working from last to first, or, for some array and object
 * initializers, regenerates the text of the whole enclosing element under altered formatting
 * rules. Options are loaded on first use and reloaded when their page changes.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;

namespace Refactor_SplitCallParameters {
	// This plugin provides functionality to split call parameters (method call, etc.)
	// on a per-parameter basis.
	public class SplitCallParametersPlugIn : StandardPlugIn {
		public SplitCallParametersPlugIn()	{
			InitializeComponent();
			LoadUserInterfaceText();
		}
		public void LoadUserInterfaceText() {
			// Initialize captions, menu text, etc.
			rpSplitParameters.ActionHintText = DevExpress.Refactor.Core.UI.SplitCallParameters.ActionHintText;
			rpSplitParameters.Description = DevExpress.Refactor.Core.UI.SplitCallParameters.Description;
			rpSplitParameters.DisplayName = DevExpress.Refactor.Core.UI.SplitCallParameters.Name;
		}
		public override void InitializePlugIn() {
			base.InitializePlugIn();
		}
		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}
		private void InitializeComponent() {
			components = new System.ComponentModel.Container();

			rpSplitParameters = new RefactoringProvider(components);

			((System.ComponentModel.ISupportInitialize)(rpSplitParameters)).BeginInit();
			((System.ComponentModel.ISupportInitialize)this).BeginInit();

			rpSplitParameters.ActionHintText = "$Split Call Parameters";
			rpSplitParameters.AutoActivate = true;
			rpSplitParameters.AutoUndo = true;
			rpSplitParameters.Description = "$Splits call parameters into several strings.";
			rpSplitParameters.ProviderName = "Break Apart Parameters";
			rpSplitParameters.Register = true;

			rpSplitParameters.CheckAvailability += new CheckAvailabilityEventHandler(rpSplitParameters_CheckAvailability);
			rpSplitParameters.PreparePreview += new PrepareRefactoringPreviewEventHandler(rpSplitParameters_PreparePreview);
			rpSplitParameters.Apply += new ApplyRefactoringEventHandler(rpSplitParameters_Apply);

			this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(SplitCallParametersPlugIn_OptionsChanged);

			((System.ComponentModel.ISupportInitialize)(rpSplitParameters)).EndInit();
			((System.ComponentModel.ISupportInitialize)this).EndInit();
		}

		/// <summary>
		/// Returns true at the first pair of neighbouring parameters that start on the same line,
		/// so there is still a break to add. For example, "f(a, b,\n c)" qualifies through a and b,
		/// while one parameter per line gives false.
		/// </summary>
		private bool AreValidParametersLocations(LanguageElementCollection parameters)
		{
			if (parameters == null || parameters.Count == 0)
				return false;

			int prevLine = 0;
			bool validLocations = false;

			foreach (LanguageElement param in parameters)
			{
				int currLine = param.StartLine;
				if (prevLine == currLine)
				{
					validLocations = true;
					break;
				}

				prevLine = currLine;
			}
			return validLocations;
		}

		/// <summary>
		/// Each check can veto. The element needs a valid selection for the caret, at least
		/// Options.ParamsCount parameters and two parameters sharing a line, and ParamsHelper must
		/// accept the caret for the parameter under it.
		/// </summary>
		private bool IsPossibleToSplitParameters(LanguageElement active, SourcePoint caretPos)
		{
			if (active == null)
				return false;

			if (!ParamsHelper.IsValidSelection(active, caretPos))
				return false;

			LanguageElementCollection parameters = ParamsHelper.GetParametersCollection(active);
			if (parameters == null || parameters.Count < Options.ParamsCount)
				return false;

			if (!AreValidParametersLocations(parameters))
				return false;

			if (!ParamsHelper.IsCaretPositionValid(ParamsHelper.GetActiveParameter(parameters, caretPos), caretPos))
				return false;
			return true;
		}

		/// <summary>
		/// A Member gets the Split Call Parameters texts, and any other element gets the Break
		/// Apart Arguments texts. The provider's ActionHintText is switched as well, so it follows
		/// the element found last.
		/// </summary>
		private void SetupDisplayMenu(CheckAvailabilityEventArgs ea, LanguageElement active) {
			if (active == null)
				return;
			if (active is Member) {
				ea.MenuCaption = DevExpress.Refactor.Core.UI.SplitCallParameters.Name;
				ea.HintCaption = DevExpress.Refactor.Core.UI.SplitCallParameters.Name;
				ea.HintText = DevExpress.Refactor.Core.UI.SplitCallParameters.Description;

				rpSplitParameters.ActionHintText = DevExpress.Refactor.Core.UI.SplitCallParameters.Name;
			} else {
				ea.MenuCaption = DevExpress.Refactor.Core.UI.BreakApartArguments.Name;
				ea.HintCaption = DevExpress.Refactor.Core.UI.BreakApartArguments.Name;
				ea.HintText = DevExpress.Refactor.Core.UI.BreakApartArguments.Description;

				rpSplitParameters.ActionHintText = DevExpress.Refactor.Core.UI.BreakApartArguments.Name;
			}
		}
		/// <summary>
		/// An existing text selection disables the refactoring. Otherwise the walk climbs through
		/// the parents, so a caret inside a nested call can still offer an outer call when the
		/// inner one does not qualify. The first match wins.
		/// </summary>
		private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
			TextViewSelection selection = ea.TextView.Selection;
			if (selection != null && selection.Exists)
				return RefactoringAvailability.Never;

			LanguageElement element = ParamsHelper.GetActiveElement(ea.Element);
			while (element != null)	{
				if (IsPossibleToSplitParameters(element, ea.Caret)) {
					_Active = (LanguageElement)element.Clone();
					SetupDisplayMenu(ea, element);
					return RefactoringAvailability.SatisfiedByContext;
				}

				// look up for possible available parameters
				element = ParamsHelper.GetActiveElement(element.Parent);
			}

			bool inMacroCall = ea.InMacroCall;
			return RefactoringAvailability.Never;
		}
		/// <summary>
		/// Builds the text placed before a parameter: an optional line break followed by
		/// indentation. In Basic, a "_" continuation goes before the break when Visual Studio is
		/// older than 2010, when there is no active project, or when a web site project has a
		/// target framework value below 6. That "_" gets a leading space for the first parameter,
		/// or when the preceding text does not end in a space or tab.
		/// </summary>
		private string GetLineSplitter(SourceRange nextParamRange, SourceRange activeRange, SourceRange firstParamRange, bool isFirstParam, bool addCarriageReturn)
		{
			string lineBreak = string.Empty;
			if (addCarriageReturn)
			{
				lineBreak = Environment.NewLine;
				if (CodeRush.Language.Active == "Basic") {
					ProjectElement project = CodeRush.Source.ActiveProject;
					if (!CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.v2010) ||
						project == null || ((int)project.TargetFramework < 6 && project.IsWebSite)) {
						string prevText, nextText;
						TextDocument.GetSurroundingText(nextParamRange.Start, out prevText, out nextText);
						if (isFirstParam || (!prevText.EndsWith(" ") && !prevText.EndsWith("\t")))
							lineBreak = " _" + lineBreak;
						else
							lineBreak = "_" + lineBreak;
					}
				}
			}

			// Worked example: an element at tab column 9 with tab size 4 under BlockIndentation
			// gives 8 + 4 = 12 spaces. Aligning to a first parameter at tab column 15 gives 14
			// spaces instead.
			int activeColumn = TextDocument.OffsetToTabColumn(activeRange.Start.Line, activeRange.Start.Offset) - 1;
			// The first parameter's offset is measured on its own line, so alignment
			// follows where the first argument sits on that line.
			int firstParamColumn = TextDocument.OffsetToTabColumn(firstParamRange.Start.Line, firstParamRange.Start.Offset) - 1;
			string spaces = string.Empty;
			if (Options.ParameterAlignment == ParameterAlignment.BlockIndentation)
				spaces = new string(' ', activeColumn + TextDocument.TabSize);
			else
				spaces = new string(' ', firstParamColumn);
			return lineBreak + spaces;
		}
		/// <summary>
		/// A parameter preceded by an attribute section moves together with that section, so the
		/// break goes before the attribute rather than between the attribute and the parameter.
		/// </summary>
		private SourceRange GetNextParamRange(LanguageElement param) {
			if (param == null)
				return SourceRange.Empty;
			if (param.PreviousCodeSibling is AttributeSection)
				return new SourceRange(param.PreviousCodeSibling.Range.Start, param.Range.End);
			return param.Range;
		}
		private bool NeedToInsertLineSplitter(LanguageElement param, LanguageElement prevParam)
		{
			if (param == null)
				return false;
			if (prevParam == null)
				return Options.IndentFirst && IsOnTheSameLineWithOpenParen(param);

			int paramLine = param.StartLine;
			int prevParamLine = prevParam.StartLine;
			int prevParamEndLine = prevParam.EndLine;
			if (paramLine == prevParamLine || paramLine == prevParamEndLine)
				return true;
			return false;
		}
		/// <summary>
		/// Uses the parent's parens range when the parent has parens. In Basic, a member
		/// initializer is compared with the first range of its object initializer instead. Any
		/// other case counts as not on that line.
		/// </summary>
		private bool IsOnTheSameLineWithOpenParen(LanguageElement param)
		{
			if (param == null)
				return false;
			IHasParens parensParent = param.Parent as IHasParens;
			if (parensParent != null) {
				SourceRange range = parensParent.ParensRange;
				return range.Start.Line == param.StartLine;
			}
			if (CodeRush.Language.IsBasic) {
				var initializerExpression = param as IMemberInitializerExpression;
				if (initializerExpression != null) {
					var objectInitializer = initializerExpression.Parent as IObjectInitializerExpression;
					if (objectInitializer != null) {
						TextRange range = objectInitializer.FirstRange;
						return range.Start.Line == param.StartLine;
					}
				}
			}
			return false;
		}
		private void InsertLineSplitter(SourceRange nextParamRange, SourceRange activeRange, SourceRange firstParamRange, bool isFirstParam, bool addCarriageReturn)
		{
			if (addCarriageReturn) {
				// The broken line ends at the separator: the white space before the parameter goes.
				string before, after;
				TextDocument.GetSurroundingText(nextParamRange.Start, out before, out after);
				// The trailing white space of the preceding text is cut from the start point. For
				// "f(a,   " the point moves back three columns, and the range collapses there.
				SourcePoint lineEnd = new SourcePoint(nextParamRange.Start.Line, nextParamRange.Start.Offset - before.Length + before.TrimEnd().Length);
				TextDocument.DeleteText(lineEnd, nextParamRange.Start);
				nextParamRange = new SourceRange(lineEnd, lineEnd);
			}
			string lineSplitter = GetLineSplitter(nextParamRange, activeRange, firstParamRange, isFirstParam, addCarriageReturn);
			if (addCarriageReturn)
				TextDocument.InsertText(nextParamRange.Start, lineSplitter);
			else {
				// Without a break the parameter already starts its own line, so everything from
				// column 1 up to it is replaced by the computed indentation.
				TextDocument.DeleteText(new SourcePoint(nextParamRange.Start.Line, 1), nextParamRange.Start);
				TextDocument.InsertText(nextParamRange.Start.Line, 1, lineSplitter);
			}
		}
		/// <summary>
		/// Regenerates an element's source text. For an ASP code embedding, a parent named
		/// "FictiveMethod" is replaced by the parent that follows it in the list. The code is
		/// generated in the page's language, set into a cloned embedding, and that embedding is
		/// generated as HTML. Any other element is cloned and reattached to the original parent
		/// before generation. Leading white space is trimmed in both cases.
		/// </summary>
		private static string GetText(LanguageElement parent)
		{
			AspCodeEmbedding aspCodeEmbedding = parent as AspCodeEmbedding;
			LanguageElement clone;
			if (aspCodeEmbedding != null) {
				LanguageElement codeElement = SourceModelUtils.GetCodeActiveElement(aspCodeEmbedding);
				DotNetLanguageType language = parent.FileNode.AspPageLanguage;
				LanguageExtensionBase languageExtension = CodeRush.Language.GetLanguageExtensionFromDotNetLanguageType(language);
				var parents = SourceModelUtils.GetParents(codeElement, false);
				for (int i = 0; i + 1 < parents.Count; ++i) {
					if (parents[i].Name == "FictiveMethod") {
						codeElement = parents[i + 1] as LanguageElement;
						break;
					}
				}
				string text = CodeRush.Language.GenerateElement(codeElement, languageExtension);
				AspCodeEmbedding newEmbedding = aspCodeEmbedding.Clone() as AspCodeEmbedding;
				newEmbedding.Code = text;
				return CodeRush.Language.GenerateElement(newEmbedding, "HTML", true).TrimStart();
			}

			clone = parent.Clone() as LanguageElement;
			clone.SetParent(parent.Parent);
			return CodeRush.Language.GenerateElement(clone, CodeRush.Language.GetActiveLanguageID(parent), true, false).TrimStart();
		}
		/// <summary>
		/// For array and object initializers outside a Basic object initializer and outside
		/// JavaScript, the nearest enclosing non-detail element is regenerated under ParamsHelper's
		/// rule changer. Its range is then replaced with the new text and the method returns.
		/// </summary>
		private void SplitCallParameters(LanguageElement active, LanguageElementCollectionBase parameters) {
			if (active == null || parameters == null)
				return;
            ObjectCollectionInitializer collectionInitializer = active as ObjectCollectionInitializer;
            if (collectionInitializer == null || collectionInitializer.Initializers == null || collectionInitializer.Initializers.Count == 0)
            {
				if (active is ArrayInitializerExpression || active is ObjectInitializerExpression) {
					ObjectInitializerExpression initializerExpression = active as ObjectInitializerExpression;
					if (initializerExpression != null && CodeRush.Language.Active == "Basic") {
						SplitElementsCore(initializerExpression, initializerExpression.Initializers, true);
					} else {
						if(CodeRush.Language.Active == "JavaScript") {
							SplitElementsCore(active, parameters);
						} else {
							LanguageElement enclosingElement = active.Parent;
							while (enclosingElement != null && enclosingElement.IsDetailNode)
								enclosingElement = enclosingElement.Parent;
							if (enclosingElement != null) {
								using (ParamsHelper.GetRuleChanger(active, Options)) {
									var text = GetText(enclosingElement);
									text = CodeRush.StrUtil.RemoveLastLineTerminator(text);
									DevExpress.CodeRush.Core.TextDocument.Active.SetText(enclosingElement.Range, text);
								}
								return;
							}
						}
					}
				}
			}
			SplitElementsCore(active, parameters);
		}
		/// <summary>
		/// In Basic, an object initializer measures its indentation from its nearest enclosing
		/// non-detail element, or from itself when there is none.
		/// </summary>
		private void SplitElementsCore(LanguageElement active, LanguageElementCollectionBase parameters, bool forAllParameters = false) {
			if (CodeRush.Language.Active == "Basic") {
				ObjectInitializerExpression oe = active as ObjectInitializerExpression;
				if (oe != null) {
					active = oe.Parent;
					while (active != null && active.IsDetailNode)
						active = active.Parent;
					if (active == null)
						active = oe;
				}
			}
			// Ranges are captured before any edit. The loop runs from the last parameter to the
			// first, so each insertion only shifts text after the parameters still waiting. The
			// first parameter is touched only when IndentFirst is on.
			SourceRange activeRange = active.Range.Clone();
			SourceRange firstParamRange = ParamsHelper.GetFirstParamRange(parameters);

			int start = Options.IndentFirst ? 0 : 1;
			for (int i = parameters.Count - 1; i >= start; --i) {
				LanguageElement param = parameters[i] as LanguageElement;
				LanguageElement prevParam = (i > 0) ? parameters[i - 1] as LanguageElement : null;
				bool isFirstParam = prevParam == null;
				bool addCarriageReturn = NeedToInsertLineSplitter(param, prevParam);
				SourceRange nextParamRange = GetNextParamRange(param);
				InsertLineSplitter(nextParamRange, activeRange, firstParamRange, isFirstParam, addCarriageReturn);
			}
			TextDocument.ActiveView.MakeVisible(firstParamRange);
		}

		/// <summary>
		/// Apply receives an element rather than _Active, so the same upward walk is repeated on
		/// the current tree. Failures are logged, and the document is left unchanged.
		/// </summary>
		private void ApplyRefactoring(LanguageElement element, SourcePoint caret)		{
			LanguageElement active = ParamsHelper.GetActiveElement(element);
			while (active != null) {
				if (IsPossibleToSplitParameters(active, caret))
					break;
				// look up for possible available parameters
				active = ParamsHelper.GetActiveElement(active.Parent);
			}
			if (active == null) {
				DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active element is null.");
				return;
			}
            LanguageElementCollection parameters = ParamsHelper.GetParametersCollection(active);
			if (parameters == null || parameters.Count == 0) {
				DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Couldn't get parameters collection.");
				return;
			}
			SplitCallParameters(active, parameters);
		}
		public void InitializeFields() {
			_Active = null;
			_TextDocument = null;
		}
		private void LoadOptions() {
			_Options = OptSplitCallParameters.LoadOptions();
		}
		/// <summary>
		/// The active document is cached until the next availability check clears it, so the
		/// preview and the edits of one run use the same document.
		/// </summary>
		private TextDocument TextDocument
		{
			get
			{
				if (_TextDocument == null)
					_TextDocument = CodeRush.Documents.ActiveTextDocument;
				return _TextDocument;
			}
		}
		private SplitCallParametersOptions Options {
			get {
				if (_Options == null)
					LoadOptions();
				return _Options;
			}
		}

		private DevExpress.Refactor.Core.RefactoringProvider rpSplitParameters;
		private System.ComponentModel.IContainer components;
		private TextDocument _TextDocument;
		private SplitCallParametersOptions _Options;
		private LanguageElement _Active;

		private void rpSplitParameters_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
			InitializeFields();
			ea.Availability = GetAvailability(ea);
		}
		private void rpSplitParameters_Apply(object sender, ApplyRefactoringEventArgs ea) {
			ApplyRefactoring(ea.Element, ea.Caret);
		}
		private void SplitCallParametersPlugIn_OptionsChanged(DevExpress.CodeRush.Core.OptionsChangedEventArgs ea) {
			var pages = ea.OptionsPages;
			if (pages.Contains(typeof(OptSplitCallParameters)))
				LoadOptions();
		}

		/// <summary>
		/// Mirrors the loop in SplitElementsCore on the cloned element. Each parameter that would
		/// get a line break is marked with an arrow at its end, and its range is highlighted
		/// together with any attribute in front of it. Parameters that would only be re-indented
		/// are not marked.
		/// </summary>
		private void rpSplitParameters_PreparePreview(object sender, DevExpress.CodeRush.Core.PrepareContentPreviewEventArgs ea) {
			LanguageElementCollection parameters = ParamsHelper.GetParametersCollection(_Active);
			if (parameters == null || parameters.Count == 0)
				return;

			int start = Options.IndentFirst ? 0 : 1;
			for (int i = parameters.Count - 1; i >= start; --i) {
				LanguageElement param = parameters[i];
				LanguageElement prevParam = (i > 0) ? parameters[i - 1] : null;
				bool addCarriageReturn = NeedToInsertLineSplitter(param, prevParam);
				if (addCarriageReturn) {
					ea.AddArrow90(param.Range.End);
					ea.AddBrushStrokeHighlighter(GetNextParamRange(param));
				}
			}
		}
	}
}
