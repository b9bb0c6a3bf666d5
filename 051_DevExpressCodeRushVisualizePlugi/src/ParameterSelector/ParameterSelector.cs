/*
 * Runs one interactive parameter-reordering session in the editor. The static Start builds the
 * session, marks it active and adds an adornment built from the marking provider. The focus and
 * move methods then act on the manipulator and scroll the focused parameter into view. Accept
 * applies a changed order through the applier and always ends with Stop. Stop removes the
 * feature's adornments, clears the provider and manipulator, and raises Stopped.
 */
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.CSharp;
using DevExpress.CodeAnalysis.LinkedIdentifiers;
using DevExpress.CodeAnalysis.ParameterSelector;
using DevExpress.CodeAnalysis.UI.CodeView;
using DevExpress.CodeRush.Foundation;
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Services;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace DevExpress.CodeRush.VisualizePlugins.ParameterSelector {
	public class ParameterSelector {
		const string FeatureName = "Parameter Selector";

		ISignatureMarkingProvider markingProvider;
		IParameterSelectorApplier applier;
		ISyntaxViewOptionServices optionServices;
		SignatureImageMarking marking;
		SignatureImageManipulator manipulator;

		/// <summary>
		/// Private, so sessions are created only through the static Start.
		/// </summary>
		ParameterSelector(ISignatureMarkingProvider markingProvider, IParameterSelectorApplier applier, ISyntaxViewOptionServices optionServices) {
			this.markingProvider = markingProvider;
			this.applier = applier;
			this.optionServices = optionServices;
		}

		/// <summary>
		/// Focus goes to the marking's target parameter when it is movable, and otherwise to the
		/// first movable one. If there is neither, the method returns before the adornment is
		/// added. The two bounds calls take the four edges in different orders, so the variables
		/// are rearranged between them.
		/// </summary>
		void AddAdornment() {
			if(markingProvider == null)
				return;
			ParameterSelectorAdornmentModel model = new ParameterSelectorAdornmentModel(FeatureName, markingProvider, optionServices);
			this.marking = model.Marking;
			this.manipulator = new SignatureImageManipulator(marking);
			SignatureImagePart toFocus = marking.FindMovableParameter(marking.TargetParameter);
			if(toFocus == null)
				toFocus = marking.GetFirstMovableParameter();
			if(toFocus == null)
				return;
			manipulator.Focus(toFocus);
			if(markingProvider != null) {
				int mainLeft, mainBottom, mainRight, mainTop;
				markingProvider.GetAdornmentBounds(out mainLeft, out mainBottom, out mainRight, out mainTop);
				ITextDocument document = markingProvider.Document;
				if(document == null)
					return;
				document.AddEditorAdornment(model, mainLeft, mainRight, mainBottom, mainTop, TextSpanTrackingMode.Grow);
			}
		}
		void RemoveAdornment() {
			var provider = this.markingProvider;
			if(provider == null)
				return;
			var document = provider.Document;
			if(document == null)
				return;
			document.RemoveFeatureAdornments(FeatureName);
		}
		/// <summary>
		/// Any exception while building or showing the adornment ends the session through Stop,
		/// which sets IsActive back to false and raises Stopped.
		/// </summary>
		void Start() {
			IsActive = true;
			try {
				AddAdornment();
			} catch {
				Stop();
			}
		}
		/// <summary>
		/// Scrolls from the start of the previous parameter to the end of the next so that the
		/// neighbours stay visible. At either end of the list, the focused parameter takes the
		/// place of the missing neighbour.
		/// </summary>
		void MakeVisibleParametersInView() {
			SignatureImagePart focused = manipulator.Focused;
			if(focused == null)
				return;
			SignatureImagePart prev = marking.GetPreviousParameter(focused, false);
			if(prev == null)
				prev = focused;
			SignatureImagePart next = marking.GetNextParameter(focused, false);
			if(next == null)
				next = focused;
			markingProvider.TextView?.MakeVisiblePosition(prev.Span.Start, next.Span.End);
		}
		protected virtual void OnStopped() {
			if(Stopped != null)
				Stopped(this, EventArgs.Empty);
		}

		public static ParameterSelector Start(ISignatureMarkingProvider locationProvider, IParameterSelectorApplier applier, ISyntaxViewOptionServices optionServices) {
			ParameterSelector result = new ParameterSelector(locationProvider, applier, optionServices);
			result.Start();
			return result;
		}
		/// <summary>
		/// After Stop, the focus and move methods do nothing and TextView returns null, because the
		/// provider and manipulator are cleared. RemoveAdornment removes every adornment registered
		/// under FeatureName in the document.
		/// </summary>
		public void Stop() {
			IsActive = false;
			RemoveAdornment();
			this.markingProvider = null;
			this.manipulator = null;
			OnStopped();
		}
		/// <summary>
		/// Collects each propagation group that has a link starting inside any declaration of the
		/// symbol, looking only at links in that declaration's file. Each group is broken once: two
		/// links of one group inside the declaration cause a single BreakGroup call. Exceptions are
		/// logged and not rethrown.
		/// </summary>
		void BreakLinkIfContainsIntersections(Microsoft.CodeAnalysis.ISymbol symbol) {
			try {
				if(symbol == null)
					return;
				var linkedIdentifierService = ServiceLocator.LinkedIdentifierService;
				if(linkedIdentifierService == null)
					return;
				List<string> toBreak = new System.Collections.Generic.List<string>();
				foreach(var symbolReference in symbol.DeclaringSyntaxReferences) {
					if(symbolReference == null || symbolReference.SyntaxTree == null)
						continue;
					var linkedIdentifiersInFile = linkedIdentifierService.GetLinksInFile(symbolReference.SyntaxTree.FilePath);
					if(linkedIdentifiersInFile == null)
						continue;
					foreach(var linkedIdentifier in linkedIdentifiersInFile) {
						if(!symbolReference.Span.Contains(linkedIdentifier.StartPosition))
							continue;
						if(!toBreak.Contains(linkedIdentifier.PropagationGroup))
							toBreak.Add(linkedIdentifier.PropagationGroup);
					}
				}
				foreach(var group in toBreak)
					linkedIdentifierService.BreakGroup(group);
			} catch(Exception e) {
				Log.SendException(e);
			}
		}
		/// <summary>
		/// An unchanged signature returns false without applying anything. Linked groups are broken
		/// before the declaration is rewritten. If ApplyForDeclaration reports failure, the
		/// argument order is applied to the active reference instead. The finally block runs Stop
		/// after these reads, which need markingProvider before Stop clears it.
		/// </summary>
		public bool Accept() {
			try {
				if(marking == null)
					return false;
				if(!marking.SignatureWasChanged())
					return false;
				IParameterSymbol[] symbols = marking.GetAllParameters();
				if(applier != null) {
					BreakLinkIfContainsIntersections(marking.Symbol);
					if(applier.ApplyForDeclaration(marking.Symbol, symbols))
						return true;
					int[] argIndexes = marking.GetArgumentIndexes();
					return applier.ApplyForActiveReference(markingProvider.ParameterOrArgument, argIndexes);
				}
				return false;
			}
			finally {
				Stop();
			}
		}
		public void FocusNext() {
			if(manipulator != null) {
				manipulator.FocusNext();
				MakeVisibleParametersInView();
			}
		}
		public void FocusPrevious() {
			if(manipulator != null) {
				manipulator.FocusPrevious();
				MakeVisibleParametersInView();
			}
		}
		public void MoveLeft() {
			if(manipulator != null) {
				manipulator.MoveLeft(true);
				MakeVisibleParametersInView();
			}
		}
		public void MoveRight() {
			if(manipulator != null) {
				manipulator.MoveRight(true);
				MakeVisibleParametersInView();
			}
		}
		public bool IsActive { get; private set; }
		public event EventHandler Stopped;
		public ITextView TextView {
			get { return markingProvider?.TextView; }
		}
	}
}
