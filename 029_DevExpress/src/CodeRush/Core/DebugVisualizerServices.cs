/*
 * Produces the styled text shown as a debugger expression preview. GetFormattedValue loads the
 * value into one reused RuntimeContext, asks the display-text providers in ascending Priority
 * order for a replacement string, then lets every applicable display-format provider style that
 * string in turn. If that yields nothing, it returns a supplied fallback or an empty sequence.
 * Provider lists are rebuilt from the registered plug-in extensions on every call, and expression
 * evaluation goes to a single static engine assigned through the Engine setter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Core;
using DevExpress.CodeRush.StructuralParser;
using Colors = DevExpress.ZenmeRix.Platform.Drawing.Color;
using Coordinate = DevExpress.ZenmeRix.Platform.Drawing.Coordinate;
using FontStyle = DevExpress.ZenmeRix.Platform.Drawing.FontStyle;
using Size = DevExpress.ZenmeRix.Platform.Drawing.Size;

namespace DevExpress.CodeRush.Core
{
	///<summary>
	///Services associated with the DebugVisualizer feature
	///</summary>
	public sealed class DebugVisualizerServices : Service, IDebugVisualizerEngine
	{
		/// <summary>
		/// The single context given to providers; GetContext overwrites it on every formatting
		/// call, so providers shouldn't keep it past the call.
		/// </summary>
		private RuntimeContext _Context;
		private static IDebugVisualizerEngine _Engine;

		internal DebugVisualizerServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "DebugVisualizer"; }
		}

		internal static IDebugVisualizerEngine Engine
		{
			get
			{
				// With no engine set, the getter asks the loader to demand a service and logs an
				// error on a NotLoaded result, then returns _Engine anyway, which may still be
				// null.
				if (_Engine == null)
				{
					DemandResult result = CodeRush.LoaderEngine.DemandService("Expansions");
					if ((result & DemandResult.NotLoaded) == DemandResult.NotLoaded)
						Log.SendErrorWithStackTrace("Attempt to demand DebugVisualizerServices has failed.");
				}
				return _Engine;
			}
			set
			{
				// Setting null, or setting a value while none is held, is allowed; replacing one
				// engine with another throws, so clear it first.
				if (_Engine != null && value != null)
					throw new InvalidOperationException("DebugVisualizerServices.Engine is already set.");
				_Engine = value;
			}
		}

		#region IDebugVisualizerEngine Members
		public string CurrentLanguage
		{
			get
			{
				// Empty when there is no debugger or no active stack frame.
				if (CodeRush.Debugger == null)
					return string.Empty;
				if (CodeRush.Debugger.ActiveStackFrame == null)
					return string.Empty;
				return DebuggerServices.TranslateLanguage(CodeRush.Debugger.ActiveStackFrame.Language);
			}
		}

		public ExpressionPreviewDisplayValueProviderBase[] DisplayValueProviders
		{
			get
			{
				// A fresh array each call; every extension under this category must be an
				// ExpressionPreviewDisplayValueProviderBase or CopyTo throws InvalidCastException.
				PlugInExtension[] extensions = CodeRush.PlugInExtensions["Expression Preview - Display Text"];
				ExpressionPreviewDisplayValueProviderBase[] result = new ExpressionPreviewDisplayValueProviderBase[extensions.Length];
				extensions.CopyTo(result, 0);
				// Ascending Priority, so Priority 10 comes before the default 100; Array.Sort
				// isn't stable, so equal priorities have no fixed order.
				Array.Sort(result, _Comparer);
				return result;
			}
		}

		public ExpressionPreviewDisplayFormatProviderBase[] DisplayFormatProviders
		{
			get
			{
				PlugInExtension[] extensions = CodeRush.PlugInExtensions["Expression Preview - Display Format"];
				ExpressionPreviewDisplayFormatProviderBase[] result = new ExpressionPreviewDisplayFormatProviderBase[extensions.Length];
				extensions.CopyTo(result, 0);
				Array.Sort(result, _Comparer);
				return result;
			}
		}

		public ExpressionPreviewDisplayValueProviderBase[] DisplayValueProvidersByLanguage(string languageID)
		{
			PlugInExtension[] extensions = CodeRush.PlugInExtensions["Expression Preview - Display Text", languageID];
			ExpressionPreviewDisplayValueProviderBase[] result = new ExpressionPreviewDisplayValueProviderBase[extensions.Length];
			extensions.CopyTo(result, 0);
			Array.Sort(result, _Comparer);
			return result;
		}


		public ExpressionPreviewDisplayFormatProviderBase[] DisplayFormatProvidersByLanguage(string languageID)
		{
			PlugInExtension[] extensions = CodeRush.PlugInExtensions["Expression Preview - Display Format", languageID];
			ExpressionPreviewDisplayFormatProviderBase[] result = new ExpressionPreviewDisplayFormatProviderBase[extensions.Length];
			extensions.CopyTo(result, 0);
			Array.Sort(result, _Comparer);
			return result;
		}

		public IEvaluationResult EvaluateExpression(string code, bool evaluateSideEffects, bool skipQuotes)
		{
			if (Engine == null)
				return null;
			return Engine.EvaluateExpression(code, evaluateSideEffects, skipQuotes);
		}

		public IEnumerable<FormattedString> GetFormattedValue(IRuntimeValue runtimeValue, bool isModified, bool isConclusiveBoolean, bool hasSideEffects, FormattedStringFont defaultFont, Colors defaultColor)
		{
			return GetFormattedValue(runtimeValue, isModified, isConclusiveBoolean, hasSideEffects, defaultFont, defaultColor, null);
		}

		/// <summary>
		/// A null runtimeValue, empty display text or formatting with no runs falls through to
		/// fallbackValue, or to an empty sequence when that is null.
		/// </summary>
		public IEnumerable<FormattedString> GetFormattedValue(IRuntimeValue runtimeValue, bool isModified, bool isConclusiveBoolean, bool hasSideEffects, FormattedStringFont defaultFont, Colors defaultColor, FormattedString fallbackValue)
		{
			if (runtimeValue != null)
			{
				RuntimeContext context = GetContext(CurrentLanguage, runtimeValue, isModified, isConclusiveBoolean, hasSideEffects);
				string displayValue = GetDisplayValue(context);
				if (!string.IsNullOrEmpty(displayValue))
				{
					IEnumerable<FormattedString> result = Format(context, displayValue, defaultFont, defaultColor);
					if (result != null && result.Any())
						return result;
				}
			}
			if (fallbackValue != null)
				return new FormattedString[] { fallbackValue };
			return Enumerable.Empty<FormattedString>();
		}

		/// <summary>
		/// Widens the text by 3 and keeps its height: 120 by 16 gives 123 by 16.
		/// </summary>
		public Size CalculateSize(double minWidth, double codeWidth, double maxWidth, Size textSize)
		{
			return new Size((Coordinate)((double)textSize.Width + 3), textSize.Height);
		}

		/// <summary>
		/// The first available provider returning non-empty text wins; e.g. if the Priority 50
		/// provider isn't available and the 100 one returns "3 items", that is the result.
		/// Otherwise the raw debugger value is used.
		/// </summary>
		private string GetDisplayValue(RuntimeContext context)
		{
			if (context == null)
				throw new ArgumentNullException("context");
			ExpressionPreviewDisplayValueProviderBase[] providers = DisplayValueProviders;
			if (providers == null || providers.Length == 0)
				return context.RuntimeValue.Value;
			foreach (ExpressionPreviewDisplayValueProviderBase displayValueProvider in providers)
				if (displayValueProvider.IsAvailable(context))
				{
					string value = displayValueProvider.GetDisplayValue(context);
					if (!string.IsNullOrEmpty(value))
						return value;
				}
			return context.RuntimeValue.Value;
		}

		/// <summary>
		/// Every available format provider runs on the same FormattableString in priority order, so
		/// later ones can override earlier styling. The empty-text check is why GetFormattedValue
		/// skips empty display values.
		/// </summary>
		private IEnumerable<FormattedString> Format(RuntimeContext context, string displayText, FormattedStringFont defaultFont, Colors defaultColor)
		{
			if (context == null)
				throw new ArgumentNullException("context");
			if (string.IsNullOrEmpty(displayText))
				throw new ArgumentException("displayText");

			FormattableString result = new FormattableString(displayText, defaultFont, defaultColor);
			ExpressionPreviewDisplayFormatProviderBase[] providers = DisplayFormatProviders;
			if (providers == null || providers.Length == 0)
				return result.FormattedValues;
			foreach (ExpressionPreviewDisplayFormatProviderBase pluginProvider in providers)
			{
				if (!pluginProvider.IsAvailable(context, displayText))
					continue;
				pluginProvider.FormatDisplayValue(context, result);
			}
			return result.FormattedValues;
		}

		/// <summary>
		/// A RuntimeValue is stored as is; any other IRuntimeValue is wrapped in one.
		/// </summary>
		private RuntimeContext GetContext(string language, IRuntimeValue runtimeValue, bool isModified, bool isConclusiveBoolean, bool hasSideEffects)
		{
			if (_Context == null)
				_Context = new RuntimeContext();
			RuntimeValue value = runtimeValue as RuntimeValue;
			if (value != null)
				_Context.SetValues(language, value, isModified, isConclusiveBoolean, hasSideEffects);
			else
				_Context.SetValues(language, new RuntimeValue(runtimeValue), isModified, isConclusiveBoolean, hasSideEffects);
			return _Context;
		}

		private static IComparer<ExpressionPreviewProviderBase> _Comparer = new ExtensionComparer();
		private class ExtensionComparer : IComparer<ExpressionPreviewProviderBase>
		{
			#region IComparer<ExpressionPreviewProviderBase> Members
			/// <summary>
			/// Nulls sort first; otherwise Priority alone decides.
			/// </summary>
			public int Compare(ExpressionPreviewProviderBase x, ExpressionPreviewProviderBase y)
			{
				if (x == null && y == null)
					return 0;
				if (x == null)
					return -1;
				if (y == null)
					return 1;
				return Comparer<int>.Default.Compare(x.Priority, y.Priority);
			}
			#endregion
		}

		#endregion
	}
}
