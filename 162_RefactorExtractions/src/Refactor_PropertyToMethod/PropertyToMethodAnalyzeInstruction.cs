/*
 * Checks whether a property-to-method conversion can apply to each analyzed target and gathers the
 * non-property targets as references. AnalyzeTarget routes each target: property declarations
 * narrow one shared operation value, and other targets go into a reference list. Operation and
 * References expose the combined result once all targets have been analyzed.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using System;
using System.Linq;

namespace Refactor_PropertyToMethod
{
    class PropertyToMethodAnalyzeInstruction : ElementInstruction, IElementAnalyzeInstruction
    {
        /// <summary>
        /// Stays null until the first property is checked, so the first operation is stored as is
        /// rather than intersected with an empty start value.
        /// </summary>
        private PropertyOperation? _PropertyOperation;

        IElementCollection _References = new IElementCollection();
        PropertyToMethodOptions _Options;
        ActiveElementType _ElementType;

        #region Construction
        public PropertyToMethodAnalyzeInstruction(ActiveElementType elementType, PropertyToMethodOptions options)
            : base()
        {
            _Options = options;
            _ElementType = elementType;
            ProcessReferences = true;
        }
        #endregion

        #region Private methods
        bool CheckProperty(IPropertyElement property)
        {
            PropertyOperation propertyOperation = AvailabilityHelper.GetPropertyOperation(_ElementType, property, _Options);
            return CanApplyOperation(propertyOperation);
        }

        /// <summary>
        /// Merges one property's allowed operations into the running value with a bitwise AND. Once
        /// the result reaches None it stays None, because AND can only clear bits.
        /// </summary>
        private bool CanApplyOperation(PropertyOperation propertyOperation)
        {
            if (_PropertyOperation.HasValue)
                _PropertyOperation = _PropertyOperation.Value & propertyOperation;
            else
                _PropertyOperation = propertyOperation;
            return _PropertyOperation != PropertyOperation.None;
        }

        /// <summary>
        /// Records a non-property target once (duplicates are skipped) and reports false when the
        /// target sits inside a property.
        /// </summary>
        bool CheckReference(IElement target)
        {
            // A null target counts as acceptable and is not recorded.
            if (target == null)
                return true;
            if (!_References.Contains(target))
                _References.Add(target);
            return target.GetParent(LanguageElementType.Property) == null;
        }
        #endregion

        #region IElementAnalyzeInstruction Members

        /// <summary>
        /// Property targets narrow the allowed operation; any other non-null target is treated as a
        /// reference.
        /// </summary>
        public bool AnalyzeTarget(SourceTreeResolver resolver, DevExpress.CodeRush.StructuralParser.IElement declaration, IElement target)
        {
            if (target == null)
                return true;
            if (target is IPropertyElement)
                return CheckProperty((IPropertyElement)target);
            return CheckReference(target);
        }

        #endregion

        #region Public properties
        public PropertyOperation Operation
        {
            // If no property was ever checked, reports None instead of throwing on the empty
            // nullable.
            get { return _PropertyOperation != null ? _PropertyOperation.Value : PropertyOperation.None; }
        }

        public IElementCollection References
        {
            get { return _References; }
        }
        #endregion

    }
}
