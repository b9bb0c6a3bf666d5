/*
 * Mirrors the array variant for collection initializers: info and options pass straight to the
 * base class, and the single override picks CollectionInitializerFactory.
 */
using DevExpress.CodeRush.Formatting.Core;

namespace DevExpress.CodeRush.Formatting.UI.Options.Conversion
{
    public class CollectionInitializerFormattingOption : InitializerExpressionFormattingOption
    {
        public CollectionInitializerFormattingOption()
        {
        }

        public CollectionInitializerFormattingOption(FormattingOptionInfo info, InitializerExpressionOptions options)
            : base(info, options)
        {
        }

        /// <summary>
        /// Same as calling the two-argument constructor; a new instance is built on every call.
        /// </summary>
        public static CollectionInitializerFormattingOption From(FormattingOptionInfo info, InitializerExpressionOptions options)
        {
            return new CollectionInitializerFormattingOption(info, options);
        }

        /// <summary>
        /// Each call returns a fresh CollectionInitializerFactory rather than a shared one.
        /// </summary>
        protected override OptionFactory CreateFactory()
        {
            return new CollectionInitializerFactory();
        }
    }
}
