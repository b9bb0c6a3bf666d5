/*
 * Read-only enumerable collection contract for reference types, with a count, a membership test
 * and visitor support.
 */
using System.Collections.Generic;

namespace DevExpress.Xpf.Layout.Core {
    public interface IReadOnlyCollection<T> : IEnumerable<T>, ISupportVisitor<T> where T : class {
        int Count { get; }
        bool Contains(T element);
    }
}
