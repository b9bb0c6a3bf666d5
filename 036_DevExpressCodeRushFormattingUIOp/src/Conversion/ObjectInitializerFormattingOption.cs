/*
 * Formatting option for object initializers that differs from its initializer-expression base only
 * by supplying an ObjectInitializerFactory; From is shorthand for the two-argument constructor.
 */
using DevExpress.CodeRush.Formatting.Core;

namespace DevExpress.CodeRush.Formatting.UI.Options.Conversion {
    public class ObjectInitializerFormattingOption : InitializerExpressionFormattingOption {
		public ObjectInitializerFormattingOption() { }
		public ObjectInitializerFormattingOption(FormattingOptionInfo info, InitializerExpressionOptions options) : base(info, options) { }
		public static ObjectInitializerFormattingOption From(FormattingOptionInfo info, InitializerExpressionOptions options) {
			return new ObjectInitializerFormattingOption(info, options);
		}
		/// <summary>
		/// Builds a new factory on every call rather than caching one.
		/// </summary>
		protected override OptionFactory CreateFactory() {
			return new ObjectInitializerFactory();
		}
	}
}
