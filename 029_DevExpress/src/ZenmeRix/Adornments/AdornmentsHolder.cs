/*
 * Named holder of one view's adornments, grouped under each adornment's feature string, which
 * tells adornments when they join or leave it and works out whether each one overlaps the view's
 * selection. Adding and removing go through the base dictionary, whose change notifications pass
 * through OnChanged. UpdateSelection walks all adornments and sets IsSelected using the binding
 * manager of the global adornment service.
 */
using System.Collections.Generic;

using DevExpress.ZenmeRix.Adornments;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.ZenmeRix.Adornments
{
    public class AdornmentsHolder : NamedDataDictionary<TextViewAdornment>, IAdornmentsHolder
    {
        public AdornmentsHolder(string name) : base(name)
        {
        }

        void IAdornmentsHolder.ResetUpdate()
        {
            ResetUpdate();
        }

        /// <summary>
        /// Adornments that do not opt in through CheckSelection are never selected. A binding that
        /// carries a source range is compared with the selection as text ranges; any other binding
        /// is compared by geometry, after the selection is turned into a range binding.
        /// </summary>
        private bool IsSelected(TextViewAdornment adornment, TextView view, BindingManager manager)
        {
            if (view == null || adornment == null || !adornment.CheckSelection)
                return false;
            if (!view.Selection.Exists)
                return false;
            SourceRange selectionRange = view.Selection.LogicalRange;
            IElementFrameWithRange range = adornment.Binding as IElementFrameWithRange;
            if (range != null)
            {
                return selectionRange.IntersectsWith(range.Range);
            }
            IElementFrame frame = manager.CreateRangeBinding(view, selectionRange);
            ElementFrameGeometry geometry1 = frame.CalculateGeometry();
            ElementFrameGeometry geometry2 = adornment.CalculateGeometry();
            return geometry1.IntersectsWith(geometry2);
        }

        /// <summary>
        /// Added adornments are notified before removed ones, and both before the base
        /// implementation runs.
        /// </summary>
        protected override void OnChanged(NamedDataDictionaryChangedEventArgs<TextViewAdornment> args)
        {
            IEnumerable<TextViewAdornment> addedAdornments = args.AddedItems;
            foreach(TextViewAdornment adornment in addedAdornments)
            {
                adornment.HandleAddedToHolder(this);
            }
            IEnumerable<TextViewAdornment> removedAdornments = args.RemovedItems;
            foreach (TextViewAdornment adornment in removedAdornments)
            {
                adornment.HandleRemovedFromHolder(this);
            }
            base.OnChanged(args);
        }

        public void AddAdornment(TextViewAdornment adornment)
        {
            if (adornment == null)
                return;
            AddItem(adornment.Feature, adornment);
        }

        public void RemoveAdornment(TextViewAdornment adornment)
        {
            if (adornment == null)
                return;
            RemoveItem(adornment.Feature, adornment);
        }

        /// <summary>
        /// Owners are collected into a dictionary used as a set, skipping repeats so Add never sees
        /// a duplicate key; then every adornment whose non-null owner is in that set is removed.
        /// </summary>
        public void RemoveAdornments(IEnumerable<IAdornmentOwner> owners)
        {
            if (owners == null)
                return;
            Dictionary<IAdornmentOwner, IAdornmentOwner> ownerMap = new Dictionary<IAdornmentOwner, IAdornmentOwner>();
            foreach(IAdornmentOwner owner in owners)
            {
                if (!ownerMap.ContainsKey(owner))
                {
                    ownerMap.Add(owner, owner);
                }
            }

            IEnumerable<TextViewAdornment> adornments = this.GetAllItems();
            foreach (TextViewAdornment adornment in adornments)
            {
                IAdornmentOwner owner = adornment.Owner;
                if (owner != null && ownerMap.ContainsKey(owner))
                {
                    RemoveAdornment(adornment);
                }
            }
        }

        public IEnumerable<TextViewAdornment> GetAllAdornments()
        {
            return GetAllItems();
        }

        /// <summary>
        /// Default adornments are the ones stored under the empty feature name.
        /// </summary>
        public IEnumerable<TextViewAdornment> GetDefaultAdornments()
        {
            return GetAdornments("");
        }

        public IEnumerable<TextViewAdornment> GetAdornments(string feature)
        {
            return GetItems(feature);
        }


        /// <summary>
        /// Does nothing until the service has an engine, because the binding manager comes from it.
        /// </summary>
        public void UpdateSelection(TextView view)
        {
            if (view == null)
                return;
            BindingManager bm = DevExpress.CodeRush.Core.CodeRush.Adornments.BindingManager;
            if (bm == null)
                return;
            IEnumerable<TextViewAdornment> adornments = GetAllAdornments();
            foreach (TextViewAdornment adornment in adornments)
            {
                adornment.IsSelected = IsSelected(adornment, view, bm);
            }
        }
    }
}
