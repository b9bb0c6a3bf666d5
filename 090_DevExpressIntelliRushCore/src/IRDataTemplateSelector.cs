/*
 * Picks the list template for an IntelliRushViewModel: the single-set template when it has exactly
 * one completion set, otherwise the many-set template. The many-set template is also used whenever
 * the design-mode override is true, and any other item falls back to the base selector.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Mvvm.Native;

namespace DevExpress.IntelliRush.Core {
    internal class IRDataTemplateSelector : DataTemplateSelector {
        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            IntelliRushViewModel intConnsole = item as IntelliRushViewModel;
            if(intConnsole == null)
                return base.SelectTemplate(item, container);
            if(IsInDesignMode)
                return ManyCompletionSetDataTemplate;
            if(intConnsole.CompletionSets.Count() == 1)
                return OnlyOneCompletionSetDataTemplate;
            return ManyCompletionSetDataTemplate;
        }
        /// <summary>
        /// An unset override counts as not in design mode.
        /// </summary>
        bool IsInDesignMode { get { return ViewModelDesignHelper.IsInDesignModeOverride.HasValue && ViewModelDesignHelper.IsInDesignModeOverride.Value; } }
        public DataTemplate ManyCompletionSetDataTemplate { get; set; }
        public DataTemplate OnlyOneCompletionSetDataTemplate { get; set; }

   }
}
