/*
 * Wraps one IFilterRule for display. The rule's Name becomes DisplayText, and KeyChar, read as an
 * index into that name, marks the shortcut letter. That letter is shown as a one-character
 * highlight span and drives the case-insensitive key matching in IsKey.
 */
using DevExpress.CodeRush.Foundation.Intellisense.SmartTag;
using DevExpress.Mvvm;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.Intellisense.SmartTag.UI
{
    public class FilterItemViewModel : PresenterPropertiesOwner
    {
        bool isActive;
        IEnumerable<TextSpan> spans;
        /// <summary>
        /// Leaves Item and DisplayText null and Spans unset. Such an entry has no key character, so
        /// IsKey returns false.
        /// </summary>
        public FilterItemViewModel()
        {
        }

        public FilterItemViewModel(IFilterRule item)
        {
            Item = item;
            Init();
        }

        bool HasKeyChar()
        {
            // KeyChar counts only when it lies inside 0 to Name.Length - 1. For the Name Methods,
            // KeyChar 0 is valid and 7 is not.
            return Item != null && Item.KeyChar >= 0 && !string.IsNullOrEmpty(Item.Name) && Item.KeyChar < Item.Name.Length;
        }

        void Init()
        {
            DisplayText = Item?.Name;
            var emptySpans = new TextSpan[] { };
            if (!HasKeyChar())
            {
                this.Spans = emptySpans;
                return;
            }
            this.Spans = new TextSpan[] { new TextSpan(Item.KeyChar, 1) };
        }

        internal virtual bool IsKey(char ch)
        {
            if (!HasKeyChar())
                return false;
            var textChar = DisplayText[Item.KeyChar];
            var strChar = ch.ToString();
            // Compares case-insensitively with the invariant culture, so if the key letter is the
            // M of Methods, both m and M match.
            return string.Compare(textChar.ToString(), strChar, StringComparison.InvariantCultureIgnoreCase) == 0;
        }

        public string DisplayText { get; set; }

        public bool IsActive
        {
            get { return isActive; }
            set { SetProperty(ref isActive, value, () => IsActive); }
        }

        public IFilterRule Item { get; set; }

        public IEnumerable<TextSpan> Spans
        {
            get { return spans; }
            protected set
            {
                SetProperty(ref spans, value, () => Spans);
            }
        }
    }
}
