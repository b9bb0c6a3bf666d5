/*
 * Supplies description text parts in two ways: for a completion, asynchronously with a
 * cancellation token, and for a method, synchronously. It also builds the call hint descriptor for
 * a method.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.TextFormatting;
using DevExpress.CodeRush.Foundation.CodeCompletion;
using System.Threading.Tasks;
using System.Threading;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.Intellisense {
    public interface ITextPartsService {
        Task<IEnumerable<ITextPart>> GetDescriptionItems(ICompletion completion, CancellationToken cancellationToken);
        IEnumerable<ITextPart> GetDescriptionItems(IMethod methodElement);
        CallHintDescriptor GetCallHintDescriptor(IMethod methodElement);
    }
}
