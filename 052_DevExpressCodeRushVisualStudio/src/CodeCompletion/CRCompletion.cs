/*
 * Wraps a Visual Studio completion entry in the CodeRush ICompletion interface. The completion
 * type is computed once in the constructor from the entry and the context language. Every other
 * member reads the wrapped entry live or delegates to CodeCompletionUtils.
 */
using System;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using DevExpress.CodeRush.Foundation.CodeCompletion;
using Microsoft.CodeAnalysis;
using Microsoft.VisualStudio.Language.Intellisense;

namespace DevExpress.CodeRush.VisualStudio.CodeCompletion
{
    class CRCompletion : ICompletion
    {
        Completion completion;
        CompletionType type;
        ImmutableArray<SymbolDisplayPart> descriptionParts;

        /// <summary>
        /// Both arguments are required. The context's language is used only here, to pick which
        /// type-detection path runs, so later changes to the context do not affect Type.
        /// </summary>
        internal CRCompletion(Completion completion, ICompletionContext context) {
            if(completion == null) throw new ArgumentNullException(nameof(completion));
            if(context == null) throw new ArgumentNullException(nameof(context));
            this.completion = completion;
            this.type = CodeCompletionUtils.GetCompletionType(completion, context.Language);
        }
        public  string Description => completion.Description;

        public string DisplayText => completion.DisplayText;

        public ImageSource IconSource => completion.IconSource;

        public object IconMoniker => CodeCompletionUtils.GetIconMoniker(completion as Completion3);

        public CompletionType Type => type;

        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public async Task<ImmutableArray<SymbolDisplayPart>> GetDescriptionParts(CancellationToken cancellationToken = default(CancellationToken))
        {
            // Returns an empty array when the entry has no description or no reachable
            // GetDescriptionAsync method. ConfigureAwait(false) means the continuation does not
            // return to the caller's context.
            return await CodeCompletionUtils.GetDescriptionParts(completion, cancellationToken).ConfigureAwait(false);        
        }
    }
}
