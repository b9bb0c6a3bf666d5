/*
 * Underlines a call's source range, registered under the "Debug Visualizer" feature name, with one
 * EpseCallUnderlineViewAdornment per text view. All of them share one tree-node state object. Each
 * gets its view after base registration and has its events unregistered when the document
 * adornment leaves its holder.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;

namespace CR_DebuggerVisualizer
{
	class EpseCallUnderlineAdornment : TextDocumentAdornment, IEpseAdornment
	{
		private readonly IElementLocation _Location;
		private readonly ExpressionTreeNodeState _State;

		public EpseCallUnderlineAdornment(IElementLocation epseCallLocation, ExpressionTreeNodeState state)
			: base("Debug Visualizer", epseCallLocation.Range)
		{
			_Location = epseCallLocation;
			_State = state;
		}

		protected override TextViewAdornment NewAdornment(string feature, IElementFrame frame)
		{
			return new EpseCallUnderlineViewAdornment(feature, frame, _State);
		}

		protected override void OnRegisterAdornmentForView(TextViewAdornment adornment, TextView view)
		{
			base.OnRegisterAdornmentForView(adornment, view);
			((EpseCallUnderlineViewAdornment)adornment).View = view;
		}

		protected override void OnRemovedFromHolder(DocumentAdornmentsHolder holder)
		{
			foreach (TextViewAdornment adornment in Adornments)
			{
				((EpseCallUnderlineViewAdornment)adornment).UnregisterEvents();
			}
			base.OnRemovedFromHolder(holder);
		}

		/// <summary>
		/// Read from the stored location on every access rather than from the range passed to the
		/// base constructor.
		/// </summary>
		SourceRange IEpseAdornment.Range { get { return _Location.Range; } }
	}
}
