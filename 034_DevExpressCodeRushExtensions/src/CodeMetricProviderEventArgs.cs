/*
 * Argument types for the code metric events: each carries the element being measured or an empty
 * slot that a handler fills and the provider reads back after raising the event.
 */
using System;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Extensions
{

	#region GetMetricValueEventArgs

	public class GetMetricValueEventArgs : EventArgs
	{
		private LanguageElement _LanguageElement;
		/// <summary>
		/// Stays 0 unless a handler sets it, and the provider reports it as the metric value.
		/// </summary>
		private int _Value;

		public GetMetricValueEventArgs(LanguageElement element)
		{
			_LanguageElement = element;
		}

		public LanguageElement LanguageElement
		{
			get { return _LanguageElement; }
		}

		public int Value
		{
			get { return _Value; }
			set
			{
				if (_Value == value)
					return;
				_Value = value;
			}
		}
	}

	#endregion
	#region ValidMetricEventArgs

	public class ValidMetricEventArgs : EventArgs
	{
		private LanguageElement _LanguageElement;
		/// <summary>
		/// Public field the constructor leaves false; a handler must set it true for the element to
		/// count as valid.
		/// </summary>
		public bool IsValid;

		public ValidMetricEventArgs(LanguageElement element)
		{
			_LanguageElement = element;
		}
		public LanguageElement LanguageElement
		{
			get { return _LanguageElement; }
		}
	}

	#endregion
	#region GetMetricComparerEventArgs

	public class GetMetricComparerEventArgs : EventArgs
	{
		/// <summary>
		/// Null unless a handler assigns one, in which case the provider substitutes its default
		/// comparer.
		/// </summary>
		private System.Collections.IComparer _Comparer;

		#region GetMetricComparerEventArgs()
		public GetMetricComparerEventArgs()
			: base()
		{
		}
		#endregion

		public System.Collections.IComparer Comparer
		{
			get { return _Comparer; }
			set { _Comparer = value; }
		}
	}
	#endregion
}
