/*
 * Base for plug-ins that produce a string from a parameter collection: subclasses supply
 * StringValue, and callers fill Parameters first. The parameter collection is created once per
 * instance, and both the display text and the filter text are simply the provider name.
 */
using System.ComponentModel;
using DevExpress.ZenmeRix.MetaData;

namespace DevExpress.CodeRush.Core
{
    public abstract class StringProviderBase : ProviderBase, IFilterable, IFilterableDescription
    {
        private ParameterCollection parameters;
        private GetStringEventArgs getStringArgs;

        [Browsable(false)]
        public abstract string StringValue { get; }

        public StringProviderBase()
            : base()
        {
            parameters = new ParameterCollection();
        }

        /// <summary>
        /// Reuses one event-args object per provider and refreshes it from the current parameters
        /// on each call, so an object handed out earlier shows later values.
        /// </summary>
        protected GetStringEventArgs GetStringArgs()
        {
            if (getStringArgs == null)
                getStringArgs = new GetStringEventArgs();
            getStringArgs.SetValues(parameters);
            return getStringArgs;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("CodeRush"), Description("Parameters for this string provider.")]
        public ParameterCollection Parameters { get { return parameters; } }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string DisplayText { get { return ProviderName; } }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string FilterText { get { return ProviderName; } }
    }
}
