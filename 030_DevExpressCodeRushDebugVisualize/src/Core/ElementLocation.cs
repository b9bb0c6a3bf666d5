/*
 * Wraps a tracking span so that a code location can be compared by position. Span and LineSpan are
 * read from the binding on each access, and equality and hashing both use only the Span property.
 */
using System;
using Microsoft.CodeAnalysis.Text;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.CallStack;
using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.DebugVisualizer.Core
{
    public class ElementLocation : IElementLocation, IEquatable<ElementLocation>
    {
        public ElementLocation(ITrackingSpan binding)
        {
            // A null binding is rejected here because every property below reads through it.
            if (binding == null)
                throw new ArgumentNullException(nameof(binding));

            Binding = binding;
        }

        public ITrackingSpan Binding { get; }
        public virtual TextSpan Span => Binding.Span;
        public virtual LinePositionSpan LineSpan => Binding.LineSpan;

        public override bool Equals(object obj) => Equals(obj as ElementLocation);

        public bool Equals(ElementLocation other)
        {
            if (other != null)
                return other.Span.Equals(Span);

            return false;
        }

        public override int GetHashCode()
        {
            return Span.GetHashCode();
        }
    }
}
