/*
 * Pairs an element location, built from a tracking span, with a settable adornment model of type
 * T.
 */
using DevExpress.CodeRush.DebugVisualizer.UI;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

namespace DevExpress.CodeRush.DebugVisualizer.Core
{
	class ElementLocationWithModel<T>: ElementLocation, IElementLocationWithModel<T> where T: ITextRelativeAdornmentModel
	{
		public ElementLocationWithModel(ITrackingSpan binding) : base(binding) { }		

		public T Model { get; set; }
	}
}
