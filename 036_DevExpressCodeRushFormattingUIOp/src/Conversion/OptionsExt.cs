/*
 * Defines UI-side alignment and wrapping enums and the extension methods that convert them to and
 * from the core types. Each From/To pair compares the value against every known case and falls
 * back to a default when none matches. Core wrap options are matched by case type, Wrap or
 * WrapIfLong, and their kind is read from Item. Core alignment is a tuple of kind and count. Every
 * formatting option class in this namespace relies on these methods in both its From and To
 * directions.
 */
using DevExpress.CodeRush.Platform.Options;
using System;

namespace DevExpress.CodeRush.Formatting.UI.Options.Conversion {
    public enum AlignKind {
        WithExpression,
        WithStatement,
        WithDeclaration,
        WithDeclarationName,
        WithFirstListItem
    }
    public enum WrapKind {
        WrapBefore,
        WrapAfter
    }
    public enum WrapOption {
        NoWrap,
        WrapIfLong,
        Wrap
    }
    /// <summary>
    /// Combines whether to wrap with where the break goes, so that one [Option] property can hold a
    /// core wrap value.
    /// </summary>
    public class WrapOptionWithKind : OptionsContainer {
        public WrapOptionWithKind() { }
        public WrapOptionWithKind(WrapOption option, WrapKind kind) {
            Option = option;
            Kind = kind;
        }
        [Option]
        public WrapOption Option { get; set; }
        [Option]
        public WrapKind Kind { get; set; }
    }

    public static class OptionsExt {
        public static AlignKind From(this Core.AlignKind kind) {
            if(kind == Core.AlignKind.WithExpression)
                return AlignKind.WithExpression;
            if(kind == Core.AlignKind.WithStatement)
                return AlignKind.WithStatement;
            if(kind == Core.AlignKind.WithDeclaration)
                return AlignKind.WithDeclaration;
            if(kind == Core.AlignKind.WithDeclarationName)
                return AlignKind.WithDeclarationName;
            if(kind == Core.AlignKind.WithFirstListItem)
                return AlignKind.WithFirstListItem;
            // Any core value outside the five listed cases maps to WithDeclaration.
            return AlignKind.WithDeclaration;
        }
        public static Core.AlignKind To(this AlignKind kind) {
            if(kind == AlignKind.WithExpression)
                return Core.AlignKind.WithExpression;
            if(kind == AlignKind.WithStatement)
                return Core.AlignKind.WithStatement;
            if(kind == AlignKind.WithDeclaration)
                return Core.AlignKind.WithDeclaration;
            if(kind == AlignKind.WithDeclarationName)
                return Core.AlignKind.WithDeclarationName;
            if(kind == AlignKind.WithFirstListItem)
                return Core.AlignKind.WithFirstListItem;
            // The same WithDeclaration fallback applies in this direction.
            return Core.AlignKind.WithDeclaration;
        }
        /// <summary>
        /// Item1 is the alignment kind and Item2 is the count; for example (WithStatement, 4)
        /// becomes AlignOption(WithStatement, 4).
        /// </summary>
        public static AlignOption From(this Tuple<Core.AlignKind, int> option) {
            return new AlignOption(option.Item1.From(), option.Item2);
        }
        public static Tuple<Core.AlignKind, int> To(this AlignOption option) {
            return new Tuple<Core.AlignKind, int>(option.Kind.To(), option.Count);
        }
        public static WrapKind From(this Core.WrapKind kind) {
            if(kind == Core.WrapKind.WrapBefore)
                return WrapKind.WrapBefore;
            // Any value other than WrapBefore maps to WrapAfter.
            return WrapKind.WrapAfter;
        }
        public static Core.WrapKind To(this WrapKind kind) {
            if(kind == WrapKind.WrapBefore)
                return Core.WrapKind.WrapBefore;
            return Core.WrapKind.WrapAfter;
        }
        /// <summary>
        /// For example, core WrapIfLong carrying WrapAfter becomes (WrapIfLong, WrapAfter). Any
        /// other case becomes NoWrap, and its kind is fixed to WrapBefore because the core NoWrap
        /// case carries no kind.
        /// </summary>
        public static WrapOptionWithKind From(this Core.WrapOption option) {
            if(option is Core.WrapOption.Wrap w)
                return new WrapOptionWithKind(WrapOption.Wrap, w.Item.From());
            if (option is Core.WrapOption.WrapIfLong wl)
                return new WrapOptionWithKind(WrapOption.WrapIfLong, wl.Item.From());
            return new WrapOptionWithKind(WrapOption.NoWrap, WrapKind.WrapBefore);
        }
        public static Core.WrapOption To(this WrapOptionWithKind option) {
            // A null or unset wrap property is treated as NoWrap, and the Kind is ignored whenever
            // the option is NoWrap.
            if (option == null) return Core.WrapOption.NoWrap;
            if (option.Option == WrapOption.Wrap)
                return Core.WrapOption.NewWrap(option.Kind.To());
            if (option.Option == WrapOption.WrapIfLong)
                return Core.WrapOption.NewWrapIfLong(option.Kind.To());
            return Core.WrapOption.NoWrap;
        }
    }
}
