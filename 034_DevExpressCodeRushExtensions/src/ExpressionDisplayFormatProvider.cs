/*
 * Lets event handlers reformat a value shown by expression preview while debugging. IsAvailable
 * first checks the active language and then raises CheckAvailability. FormatDisplayValue raises
 * Apply with the formattable value, which the handler changes in place. Every event goes through a
 * wrapper that catches and logs handler exceptions and reports Success or Failure, so handler
 * exceptions do not leave the provider.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.Core;
using FormattableString = DevExpress.CodeRush.Core.FormattableString;

namespace DevExpress.CodeRush.Extensions
{
	public class ExpressionDisplayFormatProvider : ExpressionPreviewDisplayFormatProviderBase
	{
		public ExpressionDisplayFormatProvider(System.ComponentModel.IContainer container)
			: base(container)
		{
		}
		public ExpressionDisplayFormatProvider()
		{
		}

		protected override string ExtensionCategory
		{
			get { return "Expression Preview - Display Format"; }
		}

		public override bool IsAvailable(RuntimeContext context, string displayText)
		{
			if (!IsLanguageSupported(DevExpress.CodeRush.Core.CodeRush.Language.Active))
				return false;
			CheckExpressionPreviewAvailabilityEventArgs args = GetCheckExpressionPreviewAvailabilityArgs(context, displayText);
			// True only when the handler ran without throwing and left Available true. With no
			// handler the trigger counts as Success, so the answer is the initial Available from
			// the args.
			return OnCheckAvailability(args) == TriggerResult.Success && args.Available;
		}

		public override void FormatDisplayValue(RuntimeContext context, FormattableString formattedValue)
		{
			GetExpressionDisplayFormatEventArgs args = GetExpressionFormatEventArgs(context, formattedValue);
			// The trigger result is not checked, so a missing or throwing Apply handler just ends
			// the call.
			OnApply(args);
		}

		[Category("Content"), Description("Occurs when the availability of this provider in the current context is being tested. Handle this event to indicate what conditions this provider is available or recommended under.")]
		public event CheckExpressionPreviewAvailabilityEventHandler CheckAvailability;
		[Category("Content"), Description("Occurs when the provider needs to be applied. Handle this event to apply this provider to the value evaluated by debugger. NOTE: This event will never fire if the provider is not available so code that checks for provider availability is not necessary in a handler for this event.")]
		public event GetExpressionDisplayFormatEventHandler Apply;
		[Category("Content"), Description("Handle this optional event if you want to restrict your provider to one or more programming languages. If you do not handle this event, your provider will be available in all programming languages.")]
		public event LanguageSupportedEventHandler LanguageSupported;

		public override bool IsLanguageSupported(String languageID)
		{
			// Handled starts true, so a handler must clear it to refuse a language. Trace: with no
			// handler the result is Success and true. A handler that sets false gives false. A
			// handler that throws gives Failure, and the first operand then makes the result true.
			var ea = GetLanguageSupportedArgs(languageID);
			ea.Handled = true;
			return OnLanguageSupported(ea) != TriggerResult.Success || ea.Handled;
		}

		private TriggerResult OnLanguageSupported(LanguageSupportedEventArgs ea)
		{
			var handler = LanguageSupported;
			if (handler == null)
				return TriggerResult.Success;
			try
			{
				handler(ea);
				return TriggerResult.Success;
			}
			catch (Exception ex)
			{
				LogEventTriggerException("LanguageSupported", ex);
				return TriggerResult.Failure;
			}
		}

		private TriggerResult OnCheckAvailability(CheckExpressionPreviewAvailabilityEventArgs ea)
		{
			var handler = CheckAvailability;
			if (handler == null)
				return TriggerResult.Success;
			try
			{
				handler(ea);
				return TriggerResult.Success;
			}
			catch (Exception ex)
			{
				LogEventTriggerException("CheckAvailability", ex);
				return TriggerResult.Failure;
			}
		}

		private TriggerResult OnApply(GetExpressionDisplayFormatEventArgs ea)
		{
			var handler = Apply;
			// Unlike the other two wrappers, a missing Apply handler counts as Failure.
			if (handler == null)
				return TriggerResult.Failure;
			try
			{
				handler(ea);
				return TriggerResult.Success;
			}
			catch (Exception ex)
			{
				LogEventTriggerException("Apply", ex);
				return TriggerResult.Failure;
			}
		}

		/// <summary>
		/// The message names both the event and the provider, so the failing handler can be traced.
		/// </summary>
		private void LogEventTriggerException(String eventName, Exception ex)
		{
			Log.SendException(String.Format("Exception raised while invoking \"{0}\" event for \"{1}\"", eventName, ProviderName), ex);
		}

		private enum TriggerResult
		{
			Success,
			Failure
		}
	}
}
