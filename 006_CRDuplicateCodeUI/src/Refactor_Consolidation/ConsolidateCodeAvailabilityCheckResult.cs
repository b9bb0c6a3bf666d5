/*
 * Carries the result of checking whether code consolidation can be offered: whether it is
 * available, the duplicate blocks, which block is selected, the consolidation result, and the
 * submenu items built for it.
 */
namespace Refactor_Consolidation
{
    #region Using Directives

    using System.Collections.Generic;

    using DevExpress.Refactor.Core;

    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.Core.Replacement;
    using DevExpress.CodeRush.StructuralParser;
    using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;
    #endregion

    public class ConsolidateCodeAvailabilityCheckResult
    {
        private List<SubMenuItem> _SubMenuItems;

        public ConsolidateCodeAvailabilityCheckResult()
        {
            this._SubMenuItems = new List<SubMenuItem>();
        }

        public bool Available { get; set; }

        public List<DuplicateCodeBlock> DuplicateBlocks { get; set; }

        public int SelectedBlockIndex { get; set; }

        public ConsolidationFileChangeResult ConsolidationResult { get; set; }

        /// <summary>
        /// Returns a new array of the added items plus a trailing "to another position..." entry;
        /// the stored list is not changed, so each call adds a fresh trailing item only to its
        /// copy.
        /// </summary>
        public SubMenuItem[] GetSubMenuItems()
        {
            List<SubMenuItem> arr = new List<SubMenuItem>(this._SubMenuItems);
            SubMenuItem item = new SubMenuItem("to another position...", "to another position...", "Shows code consolidation wizard with other available positions.");
            arr.Add(item);
            return arr.ToArray();
        }

        public SubMenuItem AddSubMenuItem(string name)
        {
            SubMenuItem item = new SubMenuItem(name);
            this._SubMenuItems.Add(item);
            return item;
        }

        /// <summary>
        /// Returns an empty string when no consolidation result is set; otherwise the reason comes
        /// from the result's source side.
        /// </summary>
        public string GetUnavailableReasonDescription(DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.ConsolidationOptions options)
        {
            if (this.ConsolidationResult == null)
                return string.Empty;
            else
                return this.ConsolidationResult.SourceResult.GetUnavailableReasonDescription(options);
        }
    }
}
