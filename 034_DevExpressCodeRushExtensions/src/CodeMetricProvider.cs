/*
 * Exposes a code metric as a designer component whose numbers come from event handlers. The host
 * calls the ICodeMetricProvider members, which raise IsValidMetric and GetMetricValue with a fresh
 * args object for each element and read the handler's answer back from it. Each read of Comparer
 * asks the GetMetricComparer handler for a comparer and falls back to DefaultCodeMetricComparer.
 * The default comparer ranks elements by calling GetValue on this same provider, so sorting raises
 * GetMetricValue once for each of the two elements in every comparison.
 */
using System;
using System.Collections;
using System.ComponentModel;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Extensions
{
	[System.ComponentModel.DefaultEvent("GetMetricValue")]
	public class CodeMetricProvider : ProviderBase, ICodeMetricProvider
	{
		private int _WarningValue;
		private CalculateOption _CalculateOption;
		private MetricGoal _MetricGoal = MetricGoal.Default;

		[Description("Handle this optional event to provide comparer for the code metric provider. The comparer should contain implementation dependent operations for the code metric provider.")]
		[Category("ZenmeRix")]
		public event GetMetricComparerEventHandler GetMetricComparer;

		#region CodeMetricProvider(IContainer container)

		/// <summary>
		/// Adding to the container makes the container the owner of this component; a null
		/// container throws at the Add call.
		/// </summary>
		public CodeMetricProvider(System.ComponentModel.IContainer container)
		{
			container.Add(this);
		}

		#endregion
		#region CodeMetricProvider()

		public CodeMetricProvider()
		{
		}

		#endregion

		/// <summary>
		/// A missing handler, or a handler that leaves Comparer null, falls back to the default
		/// comparer, so callers never get null. A new comparer is built on every call and none is
		/// cached.
		/// </summary>
		private IComparer OnGetMetricComparer()
		{
			if (GetMetricComparer == null)
				return new DefaultCodeMetricComparer(this);
			GetMetricComparerEventArgs eventArgs = new GetMetricComparerEventArgs();
			GetMetricComparer(this, eventArgs);
			IComparer result = eventArgs.Comparer;
			if (result == null)
				return new DefaultCodeMetricComparer(this);
			else
				return result;
		}

		protected override string ExtensionCategory
		{
			get { return "Code Metrics"; }
		}

		public event GetMetricValueEventHandler GetMetricValue;
		public event IsValidMetircEventHandler IsValidMetric;
		[Description("Handle this optional event if you want to restrict your code metric provider to one or more programming languages. If you do not handle this event, the ZenmeRix makes your code metric provider available in all programming languages.")]
		[Category("ZenmeRix")]
		public event LanguageSupportedEventHandler LanguageSupported;

		/// <summary>
		/// With no handler the args keep IsValid at its initial false, so every element counts as
		/// invalid until a handler sets it true.
		/// </summary>
		bool ICodeMetricProvider.IsValidMetric(LanguageElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			ValidMetricEventArgs eventArgs = new ValidMetricEventArgs(element);
			if (IsValidMetric == null)
				return eventArgs.IsValid;
			IsValidMetric(this, eventArgs);
			return eventArgs.IsValid;
		}
		/// <summary>
		/// Returns 0 when nobody handles GetMetricValue; with a handler, the result also stays 0
		/// unless the handler sets Value.
		/// </summary>
		int ICodeMetricProvider.GetValue(LanguageElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			if (GetMetricValue == null)
				return 0;
			GetMetricValueEventArgs eventArgs = new GetMetricValueEventArgs(element);
			GetMetricValue(this, eventArgs);
			return eventArgs.Value;
		}
		/// <summary>
		/// Without a handler every language counts as supported; with one, the answer is whatever
		/// Handled holds after the handler returns.
		/// </summary>
		public override bool IsLanguageSupported(string languageID)
		{
			bool supported = true;
			if (LanguageSupported != null)
			{
				LanguageSupportedEventArgs ea = GetLanguageSupportedArgs(languageID);
				LanguageSupported(ea);
				supported = ea.Handled;
			}
			return supported;
		}

		[Description("A threshold value indicating an excessively complex member when measured by this metric. This value is used for graphing member metrics.")]
		[Category("ZenmeRix")]
		public int WarningValue
		{
			get { return _WarningValue; }
			set { _WarningValue = value; }
		}
		public CalculateOption CalculateOption
		{
			get { return _CalculateOption; }
			set { _CalculateOption = value; }
		}
		string ICodeMetricProvider.Description
		{
			get { return Description; }
		}
		string ICodeMetricProvider.DisplayName
		{
			get { return DisplayName; }
		}
		IComparer ICodeMetricProvider.Comparer
		{
			get { return OnGetMetricComparer(); }
		}

		int ICodeMetricProvider.WarningValue
		{
			get { return WarningValue; }
		}

		string ICodeMetricProvider.Name
		{
			get { return ProviderName; }
		}

		public MetricGoal MetricGoal
		{
			get { return _MetricGoal; }
			set { _MetricGoal = value; }
		}
	}
	/// <summary>
	/// Orders elements from highest to lowest metric value and puts nulls first.
	/// </summary>
	class DefaultCodeMetricComparer : ICodeMetricComparer
	{
		private const string STR_WrongElementException = @"This code metric comparer expects LanguageElement descendant.";
		private ICodeMetricProvider _Provider;
		public DefaultCodeMetricComparer(ICodeMetricProvider provider)
			: base()
		{
			_Provider = provider;
		}

		private int GetMetricValue(LanguageElement element)
		{
			return Provider.GetValue(element);
		}

		/// <summary>
		/// Example: metric values 7 and 3 give -1, placing the 7 element first, and equal values
		/// give 0. A null x against a non-null y gives -1. Non-null arguments that are not
		/// LanguageElement throw ArgumentException naming the bad parameter.
		/// </summary>
		public int Compare(object x, object y)
		{
			if (x == null && y == null)
				return 0;
			if (x == null)
				return -1;
			if (y == null)
				return 1;
			if (!(x is LanguageElement))
				throw new ArgumentException(STR_WrongElementException, "x");
			if (!(y is LanguageElement))
				throw new ArgumentException(STR_WrongElementException, "y");
			// Values are fetched again on every comparison; nothing is cached, so a sort raises
			// the metric event many times per element.
			int metricValueX = GetMetricValue((LanguageElement)x);
			int metricValueY = GetMetricValue((LanguageElement)y);
			if (metricValueX > metricValueY)
				return -1;
			else
				if (metricValueX < metricValueY)
				return 1;
			return 0;
		}
		public ICodeMetricProvider Provider
		{
			get { return _Provider; }
		}
	}
}
