/*
 * Converts initializer-expression formatting settings between the core options model and an
 * editable object whose properties carry [Option]. The internal constructor copies a core
 * InitializerExpressionOptions into seven properties, converting each wrap and align value through
 * the OptionsExt extension methods. To() reverses that conversion and passes the rebuilt core
 * options to a factory chosen by the concrete subclass. CreateFactory is called on the first To()
 * and its result is kept, so one shared set of properties can produce an array, collection or
 * object initializer option depending on the subclass.
 */
using DevExpress.CodeRush.Platform.Options;

namespace DevExpress.CodeRush.Formatting.UI.Options.Conversion {
    public abstract class InitializerExpressionFormattingOption : WrappingOptionBase {
        public InitializerExpressionFormattingOption() {
        }

        internal InitializerExpressionFormattingOption(Core.FormattingOptionInfo info, Core.InitializerExpressionOptions options)
            : base(info.Id, info.Name,info.Enabled) {
            // The tolerance is a plain integer and is copied unchanged; only the wrap and align
            // values need converting.
            ExprCountTolerance = options.ExprCountTolerance;
            WrapOpenBrace = options.WrapOpenBrace.From();
            AlignOpenBrace = options.AlignOpenBrace.From();
            WrapInitSeparator = options.WrapInitSeparator.From();
            AlignInitSeparator = options.AlignInitSeparator.From();
            WrapCloseBrace = options.WrapCloseBrace.From();
            AlignCloseBrace = options.AlignCloseBrace.From();
        }

        [Option]
        public int ExprCountTolerance { get; set; }

        [Option]
        public WrapOptionWithKind WrapOpenBrace { get; set; }
        [Option]
        public AlignOption AlignOpenBrace { get; set; }

        [Option]
        public WrapOptionWithKind WrapInitSeparator { get; set; }
        [Option]
        public AlignOption AlignInitSeparator { get; set; }

        [Option]
        public WrapOptionWithKind WrapCloseBrace { get; set; }
        [Option]
        public AlignOption AlignCloseBrace { get; set; }

        /// <summary>
        /// Stays null until the Factory getter first runs.
        /// </summary>
        OptionFactory factory;
        /// <summary>
        /// CreateFactory runs only when factory is still null, so on one instance it normally runs
        /// once and later calls reuse the same factory.
        /// </summary>
        OptionFactory Factory {
            get {
                if (factory == null)
                    factory = CreateFactory();
                return factory;
            }
        }

        protected abstract OptionFactory CreateFactory();

        /// <summary>
        /// Core options are rebuilt in the order the constructor reads them. A null wrap property
        /// becomes NoWrap through OptionsExt.To, and the subclass's factory then selects the
        /// FormattingOption case.
        /// </summary>
        public override Core.FormattingOptionWithInfo To() {
            return new Core.FormattingOptionWithInfo(new Core.FormattingOptionInfo(OptionName, ItemId, OptionEnabled), Factory.CreateOption(new Core.InitializerExpressionOptions(ExprCountTolerance, WrapOpenBrace.To(), AlignOpenBrace.To(), WrapInitSeparator.To(), AlignInitSeparator.To(), WrapCloseBrace.To(), AlignCloseBrace.To())));
        }

        /// <summary>
        /// Each nested factory maps the same InitializerExpressionOptions to a different
        /// FormattingOption case.
        /// </summary>
        public abstract class OptionFactory {
            public abstract Core.FormattingOption CreateOption(Core.InitializerExpressionOptions options);
        }
        public class ArrayInitializerFactory : OptionFactory {
            public override Core.FormattingOption CreateOption(Core.InitializerExpressionOptions options) {
                return Core.FormattingOption.NewArrayInitializer(options);
            }
        }
        public class CollectionInitializerFactory : OptionFactory {
            public override Core.FormattingOption CreateOption(Core.InitializerExpressionOptions options) {
                return Core.FormattingOption.NewCollectionInitializer(options);
            }
        }
        public class ObjectInitializerFactory : OptionFactory {
            public override Core.FormattingOption CreateOption(Core.InitializerExpressionOptions options) {
                return Core.FormattingOption.NewObjectInitializer(options);
            }
        }
    }
}
