/*
 * Holds invocation argument list wrapping settings as editable [Option] properties and converts
 * them to and from core InvocationArgumentListOptions. From takes a core info and options pair,
 * converts each wrap and align value through OptionsExt and calls the internal constructor. To
 * builds core options from the current property values and wraps them with a FormattingOptionInfo
 * as an invocation-argument-list case. The parameterless constructor leaves the wrap and align
 * properties null, and To maps a null wrap value to NoWrap.
 */
using DevExpress.CodeRush.Platform.Options;

namespace DevExpress.CodeRush.Formatting.UI.Options.Conversion {
    public class InvocationArgumentListFormattingOption : WrappingOptionBase {
        public InvocationArgumentListFormattingOption() {
        }

        internal InvocationArgumentListFormattingOption(string id, string name, bool enabled, int argCountTolerance, WrapOptionWithKind wrapOpenParen, AlignOption alignOpenParen, WrapOptionWithKind wrapArgSeparator, AlignOption alignArgSeparator)
            : base(id, name, enabled) {
            // The tolerance is the only plain integer and is stored unchanged.
            ArgCountTolerance = argCountTolerance;
            WrapOpenParen = wrapOpenParen;
            AlignOpenParen = alignOpenParen;
            WrapArgSeparator = wrapArgSeparator;
            AlignArgSeparator = alignArgSeparator;
        }

        [Option]
        public int ArgCountTolerance { get; set; }

        [Option]
        public WrapOptionWithKind WrapOpenParen { get; set; }
        [Option]
        public AlignOption AlignOpenParen { get; set; }

        [Option]
        public WrapOptionWithKind WrapArgSeparator { get; set; }
        [Option]
        public AlignOption AlignArgSeparator { get; set; }

        /// <summary>
        /// Id, name and enabled come from info; every wrap and align value is converted from its
        /// core type first.
        /// </summary>
        public static InvocationArgumentListFormattingOption From(Core.FormattingOptionInfo info, Core.InvocationArgumentListOptions options) {
            return new InvocationArgumentListFormattingOption(info.Id, info.Name, info.Enabled, options.ArgCountTolerance, options.WrapOpenParen.From(), options.AlignOpenParen.From(), options.WrapArgSeparator.From(), options.AlignArgSeparator.From());
        }

        public override Core.FormattingOptionWithInfo To() {
            // Arguments go to InvocationArgumentListOptions in the same order that From reads
            // them.
            return new Core.FormattingOptionWithInfo(new Core.FormattingOptionInfo(OptionName, ItemId, OptionEnabled), Core.FormattingOption.NewInvocationArgumentList(new Core.InvocationArgumentListOptions(ArgCountTolerance, WrapOpenParen.To(), AlignOpenParen.To(), WrapArgSeparator.To(), AlignArgSeparator.To())));
        }
    }
}
