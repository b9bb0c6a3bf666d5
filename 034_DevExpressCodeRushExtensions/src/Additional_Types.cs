using System;
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Extensions
{
	/// <summary>
	/// A EventHandler that uses <see cref="T:DuplicateLineEventArgs">DuplicateLineEventArgs</see> as arguement
	/// </summary>
	public delegate void GetDuplicateLineEventHandler(object aSender, DuplicateLineEventArgs ea);

	/// <summary>
	/// A delegate used to collect Intellassist suggestions; it receives no sender.
	/// </summary>
	public delegate void GetIntellassistSuggestionsEventHandler(GetIntellassistSuggestionsEventArgs e);

	/// <summary>
	/// A delegate that supplies a comparer for metric values.
	/// </summary>
	public delegate void GetMetricComparerEventHandler(object sender, GetMetricComparerEventArgs e);

	/// <summary>
	/// A delegate that supplies the value of a metric.
	/// </summary>
	public delegate void GetMetricValueEventHandler(object sender, GetMetricValueEventArgs e);

	/// <summary>
	/// A delegate that supplies Smart Paste suggestions.
	/// </summary>
	public delegate void GetSmartPasteSuggestionsHandler(object aSender,GetSmartPasteSuggestionsEventArgs ea);

	/// <summary>
	/// A delegate that decides whether a metric is valid.
	/// </summary>
	public delegate void IsValidMetircEventHandler(object sender, ValidMetricEventArgs e);


	/// <summary>
	/// A delegate used by <SelectionInversionProvider> to specify selection inversion routine.
	/// </summary>
	public delegate void SelectionInversionEventHandler(object sender, SelectionInversionEventArgs e);

	/// <summary>
	/// A template for events that merely inform of a change in state
	/// </summary>
	public delegate void StateEventHandler(object sender,EventArgs ea);

	/// <summary>
	/// Accepted key in IntelAssist
	/// </summary>
	public enum AcceptKey { 
		/// <summary>
		/// Dot key
		/// </summary>
		Dot ,
		/// <summary>
		/// Parenthesis key
		/// </summary>
		Paren, 
		/// <summary>
		/// Enter key
		/// </summary>
		Enter, 
		/// <summary>
		/// Unknown key
		/// </summary>
		Unknown,
		/// <summary>Parenthesis key (the name Intellassist's engine gives it).</summary>
		Parenthesis = Paren,
		/// <summary>No key named (the name Intellassist's engine gives it).</summary>
		Undefined = Unknown};

	/// <summary>
	/// A delegate raised with the suggestion that was accepted in Intellassist.
	/// </summary>
	public delegate void SuggestionAcceptedEventHandler(SuggestionAcceptedEventArgs e);

	/// <summary>
	/// Sort order for Intellassist suggestions: alphabetic or by length.
	/// </summary>
	public enum IntellassistOrder { Alpha, Length,
		/// <summary>The names of the older settings, which kept a flag: alphabetical or not (by the providers' length order).</summary>
		Alphabetical = Alpha, Provider = Length };

	/// <summary>
	/// A EventHandler that uses <see cref="T:TutorialContentEventArgs">TutorialContentEventArgs</see> as arguement
	/// </summary>
	public delegate void TutorialContentEventHandler(object aSender, TutorialContentEventArgs ea);
}
