using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.TextFormatting;
using DevExpress.CodeRush.Foundation.CodeCompletion;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.VisualStudio.CodeCompletion {
    /// <summary>
    /// The description of a list entry as display parts (for 061's TextPartsService): an entry over
    /// the IDE's completion gives the parts its language service describes it with; any other entry, its description text.
    /// </summary>
    public static class CompletionDescriptionExtensions {
        public static async Task<IEnumerable<SymbolDisplayPart>> GetDescriptionPartsAsync(this ICompletion completion, TextRunProperties textRunProperties, CancellationToken cancellationToken = default(CancellationToken)) {
            if (completion == null)
                return null;
            CRCompletion ideCompletion = completion as CRCompletion;
            if (ideCompletion != null) {
                var parts = await ideCompletion.GetDescriptionParts(cancellationToken).ConfigureAwait(false);
                if (!parts.IsDefaultOrEmpty)
                    return parts;
            }
            if (string.IsNullOrEmpty(completion.Description))
                return Enumerable.Empty<SymbolDisplayPart>();
            return new[] { new SymbolDisplayPart(SymbolDisplayPartKind.Text, null, completion.Description) };
        }
    }
}
