/*
 * Wraps a context check as a component whose answer comes from event handlers. Each
 * IsContextSatisfied call loads the parameter text into the shared Parameters collection and
 * raises ContextSatisfied. It then raises AfterContextSatisfied with the same args, so that
 * handler can still change the result before Satisfied is read.
 */
using System.ComponentModel;

using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Extensions
{
	[System.ComponentModel.DefaultEvent("ContextSatisfied")]
	public class ContextProvider : ContextProviderBase
	{
		public ContextProvider(System.ComponentModel.IContainer container)
		{
			container.Add(this);
		}
		public ContextProvider()
		{
		}
		protected override string ExtensionCategory
		{
			get { return "Context"; }
		}
		[Category("CodeRush")]
		[Description("Parameters for this context provider. Users can specify parameters right-clicking the context picker.")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		[Localizable(true)]
		public ParameterCollection Parameters
		{
			get { return this.parameters; }
		}
		/// <summary>
		/// One collection per provider, refilled on every check, so handlers see the parameters of
		/// the current call.
		/// </summary>
		private ParameterCollection parameters = new ParameterCollection();

		public override bool IsContextSatisfied(string parameters)
		{
			this.parameters.Assign(parameters);
			// With no ContextSatisfied handler the context is never satisfied, and
			// AfterContextSatisfied is not raised either.
			bool satisfied = false;
			if (ContextSatisfied != null)
			{
				ContextSatisfiedEventArgs ea = GetContextSatisfiedArgs(this.parameters);
				ContextSatisfied(ea);
				if (AfterContextSatisfied != null)
					AfterContextSatisfied(ea);
				satisfied = ea.Satisfied;
			}
			return satisfied;
		}
		[Description("Handle this event to specify whether your context or state is satisfied (true or false).")]
		[Category("CodeRush")]
		public event ContextSatisfiedEventHandler ContextSatisfied;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public event ContextSatisfiedEventHandler AfterContextSatisfied;

		/// <summary>
		/// Without a handler all languages are supported; with one, the Handled value left by the
		/// handler is the answer.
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
		[Description("Handle this optional event if you want to restrict your context to one or more programming languages. If you do not handle this event, the ZenmeRix makes your context available in all programming languages.")]
		[Category("ZenmeRix")]
		public event LanguageSupportedEventHandler LanguageSupported;
	}
}
