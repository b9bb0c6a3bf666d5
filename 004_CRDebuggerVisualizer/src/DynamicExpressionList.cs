/*
 * Holds display templates, each tied to a type name, as a bindable list. Inserting a default item,
 * or a change that leaves an item default, clears IsDefault on the other items of that type.
 * AddOrEnable, FindDefaultExpression and Contains look items up by type and template.
 * SaveToStorage and LoadFromStorage keep the list in a storage object as a count plus one section
 * per item.
 */
using System;
using System.ComponentModel;
using System.Linq;

using DevExpress.CodeRush.Core;

namespace CR_DebuggerVisualizer
{
    internal class DynamicExpressionList : BindingList<DynamicExpression>
    {
        #region Constants
        private const string STR_ExpressionsCount = "ExpressionsCount";
        private const string STR_Header = "Header";
        private const string STR_ExpressionType = "Type";
        private const string STR_ExpressionTemplate = "Template";
        private const string STR_ExpressionDefault = "IsDefault";
        private const string STR_ExpressionEnabled = "IsEnabled";
        #endregion

        #region Protected members
        /// <summary>
        /// BindingList raises ItemChanged for property changes only of items that implement
        /// INotifyPropertyChanged. Clearing IsDefault on another item raises ItemChanged again for
        /// that item, and the early return for non-default items ends the nested call.
        /// </summary>
        protected override void OnListChanged(ListChangedEventArgs e)
        {
            base.OnListChanged(e);

            if (e.ListChangedType != ListChangedType.ItemChanged)
                return;

            DynamicExpression changedExpression = this[e.NewIndex];

            if (!changedExpression.IsDefault)
                return;

            foreach (DynamicExpression expression in this)
            {
                if (changedExpression == expression)
                    continue;

                if (expression.Type == changedExpression.Type && expression.IsDefault)
                    expression.IsDefault = false;
            }
        }

        /// <summary>
        /// Add goes through here too, so during LoadFromStorage a later default for a type clears
        /// an earlier one.
        /// </summary>
        protected override void InsertItem(int index, DynamicExpression item)
        {
            base.InsertItem(index, item);

            if (!item.IsDefault)
                return;

            foreach (DynamicExpression expression in this)
            {
                if (item == expression)
                    continue;

                if (expression.Type == item.Type && expression.IsDefault)
                    expression.IsDefault = false;
            }
        }
        #endregion

        /// <summary>
        /// An existing type and template pair becomes default and enabled, which clears the other
        /// defaults of its type through OnListChanged. Otherwise a new default, enabled item is
        /// added.
        /// </summary>
        public void AddOrEnable(string type, string template)
        {
            var existing = this.FirstOrDefault(e => e.Type == type && e.Template == template);

            if (existing != null)
            {
                existing.IsDefault = true;
                existing.IsEnabled = true;
                return;
            }

            Add(new DynamicExpression { Type = type, Template = template, IsDefault = true, IsEnabled = true });
        }

        /// <summary>
        /// Returns null when the type has no default.
        /// </summary>
        public DynamicExpression FindDefaultExpression(string type)
        {
            return this.FirstOrDefault(e => e.Type == type && e.IsDefault);
        }

        public bool Contains(string type, string template)
        {
            return this.Any(e => e.Type == type && e.Template == template);
        }

        #region Save/Load Expressions
        /// <summary>
        /// Reads the section named "Expression" plus the index; missing keys yield empty strings
        /// and false.
        /// </summary>
        private static DynamicExpression ReadExpression(DecoupledStorage storage, int i)
        {
            string header = "Expression" + i.ToString();
            string type = storage.ReadString(header, STR_ExpressionType, string.Empty);
            string template = storage.ReadString(header, STR_ExpressionTemplate, string.Empty);
            bool isDefault = storage.ReadBoolean(header, STR_ExpressionDefault, false);
            bool isEnabled = storage.ReadBoolean(header, STR_ExpressionEnabled, false);
            return new DynamicExpression { Type = type, Template = template, IsDefault = isDefault, IsEnabled = isEnabled };
        }

        private static void WriteExpression(DecoupledStorage storage, int i, DynamicExpression expression)
        {
            string header = "Expression" + i.ToString();
            storage.WriteString(header, STR_ExpressionType, expression.Type);
            storage.WriteString(header, STR_ExpressionTemplate, expression.Template);
            storage.WriteBoolean(header, STR_ExpressionDefault, expression.IsDefault);
            storage.WriteBoolean(header, STR_ExpressionEnabled, expression.IsEnabled);
        }

        /// <summary>
        /// Writes the count under Header first, then sections Expression0 through
        /// Expression(Count-1) in list order.
        /// </summary>
        public void SaveToStorage(DecoupledStorage storage)
        {
            storage.WriteInt32(STR_Header, STR_ExpressionsCount, Count);

            int i = 0;

            foreach (var expression in this)
                WriteExpression(storage, i++, expression);
        }

        /// <summary>
        /// Clears the list before reading, then reads exactly the stored number of sections; a
        /// missing count gives an empty list.
        /// </summary>
        public void LoadFromStorage(DecoupledStorage storage)
        {
            int expressionsCount = storage.ReadInt32(STR_Header, STR_ExpressionsCount, 0);

            Clear();

            for (int i = 0; i < expressionsCount; ++i)
            {
                Add(ReadExpression(storage, i));
            }
        }
        #endregion
    }
}
