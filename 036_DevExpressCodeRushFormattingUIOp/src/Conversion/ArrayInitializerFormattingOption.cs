/*
 * Wraps an initializer-expression formatting option for array initializers; its only difference
 * from the collection-initializer variant is the factory it creates.
 */
using DevExpress.CodeRush.Formatting.Core;

namespace DevExpress.CodeRush.Formatting.UI.Options.Conversion
{
    public class ArrayInitializerFormattingOption : InitializerExpressionFormattingOption
    {
        public ArrayInitializerFormattingOption()
        {
        }

        public ArrayInitializerFormattingOption(FormattingOptionInfo info, InitializerExpressionOptions options)
            : base(info, options)
        {
        }

        /// <summary>
        /// Static shorthand for the two-argument constructor, giving a new instance on each call.
        /// </summary>
        public static ArrayInitializerFormattingOption From(FormattingOptionInfo info, InitializerExpressionOptions options)
        {
            return new ArrayInitializerFormattingOption(info, options);
        }

        /// <summary>
        /// Each call returns a new ArrayInitializerFactory rather than a shared one.
        /// </summary>
        protected override OptionFactory CreateFactory()
        {
            return new ArrayInitializerFactory();
        }
    }
}
