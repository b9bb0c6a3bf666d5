namespace DevExpress.CodeRush.Formatting.Core {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.CodeAnalysis;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;

    /// <summary>The name, id and enabled flag of a rule on the options page.</summary>
    [Serializable, CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed partial class FormattingOptionInfo {
        public FormattingOptionInfo(string name, string id, bool enabled) {
            Name = name;
            Id = id;
            Enabled = enabled;
        }
        public string Name { get; }
        public string Id { get; }
        public bool Enabled { get; }
    }

    public partial class FormattingOptionWithInfo {
        public FormattingOptionWithInfo(FormattingOptionInfo info, FormattingOption option) {
            this.info = info;
            this.option = option;
        }
        public FormattingOption Option => option;
        public FormattingOptionInfo Info => info;
    }

    public partial class SpacesOptionWithInfo {
        public SpacesOptionWithInfo(FormattingOptionInfo info, SpacesOption option) {
            this.info = info;
            this.option = option;
        }
    }

    public partial class FormattingOptions {
        /// <summary>The rules in effect: only the enabled ones are applied.</summary>
        public FormattingOptions(int rightMargin, IEnumerable<FormattingOptionWithInfo> options, IEnumerable<SpacesOptionWithInfo> spacesOptions) {
            this.rightMargin = rightMargin;
            this.options = options;
            enabledOptions = ListModule.OfSeq(options.Where(o => o.info.Enabled));
            enabledSpacingOptions = ListModule.OfSeq(spacesOptions.Where(o => o.info.Enabled));
        }
    }

    /// <summary>
    /// What a rule asks of one token: the token kind it matched, the node that kind belongs to (whose
    /// length decides a WrapIfLong), the trivia before and after the token, and the indent the rule adds.
    /// </summary>
    [Serializable, CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class TokenOptions {
        public TokenOptions(TokenKind kind, SyntaxNode node, FSharpFunc<bool, Tuple<FSharpList<UserTrivia>, FSharpList<UserTrivia>>> getTrivia, bool wrapIfLong, int indent) {
            Kind = kind;
            Node = node;
            GetTrivia = getTrivia;
            WrapIfLong = wrapIfLong;
            kq = indent;
        }
        public TokenKind Kind { get; }
        public SyntaxNode Node { get; }
        public FSharpFunc<bool, Tuple<FSharpList<UserTrivia>, FSharpList<UserTrivia>>> GetTrivia { get; }
        public bool WrapIfLong { get; }
        internal readonly int kq;
    }
}
