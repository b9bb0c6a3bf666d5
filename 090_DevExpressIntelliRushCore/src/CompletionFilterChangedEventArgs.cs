/*
 * Carries the previous and the new CompletionType filter for the CompletionFilterChanged event;
 * both are fixed at construction because the setters are private.
 */
using System;

namespace DevExpress.IntelliRush.Core
{
    public class CompletionFilterChangedEventArgs : EventArgs
    {

        public CompletionType OldFilter { get; private set; }
        public CompletionType NewFilter { get; private set; }

        public CompletionFilterChangedEventArgs(CompletionType oldFilter, CompletionType newFilter)
        {
            this.OldFilter = oldFilter;
            this.NewFilter = newFilter;
        }
    }
}
