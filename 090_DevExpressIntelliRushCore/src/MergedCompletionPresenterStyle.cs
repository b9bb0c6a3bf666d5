/*
 * Merges a sequence of presenter styles into one by taking, for each brush and text-run property,
 * the first non-null value in sequence order. Later styles only fill properties that every earlier
 * style left null, so the style listed first has priority. A property that no style sets stays
 * unset.
 */
using System.Collections.Generic;
using Microsoft.VisualStudio.Language.Intellisense;

namespace DevExpress.IntelliRush.Core
{
    public class MergedCompletionPresenterStyle : CompletionPresenterStyle
    {
        /// <summary>
        /// The styles sequence and each of its elements must be non-null, since both are
        /// dereferenced; an empty sequence sets no property.
        /// </summary>
        public MergedCompletionPresenterStyle(IEnumerable<CompletionPresenterStyle> styles)
        {
            foreach (var style in styles)
            {
                // Because each check reads this object's own current value, once a property is
                // filled no later style can replace it.
                if (this.CompletionTextRunProperties == null && style.CompletionTextRunProperties != null)
                {
                    this.CompletionTextRunProperties = style.CompletionTextRunProperties;
                }
                if (this.BorderBrush == null && style.BorderBrush != null)
                {
                    this.BorderBrush = style.BorderBrush;
                }
                if (this.BackgroundBrush == null && style.BackgroundBrush != null)
                {
                    this.BackgroundBrush = style.BackgroundBrush;
                }
                if (this.SelectionBorderBrush == null && style.SelectionBorderBrush != null)
                {
                    this.SelectionBorderBrush = style.SelectionBorderBrush;
                }
                if (this.SelectionBackgroundBrush == null && style.SelectionBackgroundBrush != null)
                {
                    this.SelectionBackgroundBrush = style.SelectionBackgroundBrush;
                }
                if (this.SelectionTextRunProperties == null && style.SelectionTextRunProperties != null)
                {
                    this.SelectionTextRunProperties = style.SelectionTextRunProperties;
                }
                if (this.TooltipBorderBrush == null && style.TooltipBorderBrush != null)
                {
                    this.TooltipBorderBrush = style.TooltipBorderBrush;
                }
                if (this.TooltipBackgroundBrush == null && style.TooltipBackgroundBrush != null)
                {
                    this.TooltipBackgroundBrush = style.TooltipBackgroundBrush;
                }
                if (this.TooltipTextRunProperties == null && style.TooltipTextRunProperties != null)
                {
                    this.TooltipTextRunProperties = style.TooltipTextRunProperties;
                }
                if (this.TabPanelBackgroundBrush == null && style.TabPanelBackgroundBrush != null)
                {
                    this.TabPanelBackgroundBrush = style.TabPanelBackgroundBrush;
                }
                if (this.TabItemHotBorderBrush == null && style.TabItemHotBorderBrush != null)
                {
                    this.TabItemHotBorderBrush = style.TabItemHotBorderBrush;
                }
                if (this.TabItemHotTextRunProperties == null && style.TabItemHotTextRunProperties != null)
                {
                    this.TabItemHotTextRunProperties = style.TabItemHotTextRunProperties;
                }
                if (this.TabItemHotBackgroundBrush == null && style.TabItemHotBackgroundBrush != null)
                {
                    this.TabItemHotBackgroundBrush = style.TabItemHotBackgroundBrush;
                }
                // AreGradientsAllowed is a nullable bool, so false counts as a value: the first
                // style that sets it to true or false decides it. Example: styles holding null,
                // false and true in that order give false.
                if (this.AreGradientsAllowed.HasValue == false)
                {
                    if (style.AreGradientsAllowed.HasValue)
                    {
                        this.AreGradientsAllowed = style.AreGradientsAllowed;
                    }
                }
            }
        }

    }
}
