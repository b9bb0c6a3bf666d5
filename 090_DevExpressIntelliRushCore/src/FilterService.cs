/*
 * Holds the completion filter for one session, starting at CompletionType.All with IsActive true
 * and IsShow false.
 */
using Microsoft.VisualStudio.Language.Intellisense;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.TextFormatting;

namespace DevExpress.IntelliRush.Core
{
    public class FilterService
    {
        private CompletionType _Value;
        private IIntelliRushSessionContext _Context;

        public FilterService(IIntelliRushSessionContext context)
        {
            _Context = context;
            this.IsActive = true;
            this.IsShow = false;
            _Value = CompletionType.All;
        }

        public bool IsActive { get; set; }
        public bool IsShow { get; set; }

        public CompletionType Value
        {
            get { return _Value; }
            // Every assignment raises CompletionFilterChanged through EventService, even when the
            // new value equals the old one; the args capture the old value before it is
            // overwritten.
            set
            {
                var args = new CompletionFilterChangedEventArgs(_Value, value);
                _Value = value;
                EventService.OnCompletionFilterChanged(this, args);
            }
        }

    }
}
