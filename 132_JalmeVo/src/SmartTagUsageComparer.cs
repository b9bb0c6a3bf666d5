/*
 * Changes what the usage comparer compares: a smart-tag item is replaced by the context
 * SmartTagHistory gives for it, while other objects use the base conversion.
 */
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;

namespace JalmeVo
{
    public class SmartTagUsageComparer : ObjectUsageComparer
    {
        public SmartTagUsageComparer(ObjectUsageHistoryWithContext history, string context)
            : base(history, context)
        {
        }

        public override object ToComparableItem(object obj)
        {
            if (!(obj is ISmartTagItem))
                return base.ToComparableItem(obj);
            return SmartTagHistory.GetContext((ISmartTagItem)obj);
        }
    }
}
